namespace WIMCreator.Models
{
    /// <summary>
    /// Represents base class for any <see cref="Models"/>.
    /// </summary>
    public class BaseModel
    {
    }
}
