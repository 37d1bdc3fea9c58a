/*
 * Holds the source image path and the folder that exports go to.
 */
namespace WIMCreator.Models
{
    public class Windows10Model : BaseModel
    {
        public string ImagePath { get; set; }

        public string DestinationPath { get; set; }
    }
}
