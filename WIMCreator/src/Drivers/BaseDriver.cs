namespace WIMCreator.Drivers
{
    /// <summary>
    /// Represents base class for all <see cref="Drivers"/>.
    /// </summary>
    public class BaseDriver
    {
    }
}
