// Stand-in for Aspose.Words (a paid library that may not be used here): the options of a page image save.
// The stand-in renders nothing: a page image is a blank page of the page's size.
namespace Aspose.Words.Saving
{
    public class ImageSaveOptions
    {
        /// <summary>The project asks only for Png, the one image format the stand-in writes.</summary>
        public ImageSaveOptions(SaveFormat saveFormat)
        {
        }

        public int PageIndex { get; set; }

        public int PageCount { get; set; } = int.MaxValue;

        public float Resolution { get; set; } = 96;
    }
}
