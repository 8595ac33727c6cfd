// Stand-in for Aspose.Words (a paid library that may not be used here): the options of a page image save.
// The stand-in renders nothing: a page image is a blank page of the page's size.
namespace Aspose.Words.Saving
{
    public class ImageSaveOptions
    {
        public ImageSaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; }

        public int PageIndex { get; set; }

        public int PageCount { get; set; } = int.MaxValue;

        public float Resolution { get; set; } = 96;
    }
}
