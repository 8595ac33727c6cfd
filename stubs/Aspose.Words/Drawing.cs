// Stand-in for Aspose.Words (a paid library that may not be used here): image shapes of the node tree,
// holding the image bytes and a size in points, with only the members Lie.Legacy calls.
using System.Drawing;
using System.IO;

namespace Aspose.Words.Drawing
{
    public enum ShapeType
    {
        Image = 75
    }

    public abstract class ShapeBase : Node
    {
        internal ShapeBase(Document doc) : base(doc)
        {
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public string Name { get; set; } = string.Empty;

        public string AlternativeText { get; set; } = string.Empty;

        public Paragraph ParentParagraph => parent as Paragraph;

        public ImageData ImageData { get; } = new ImageData();

        public bool HasImage => ImageData.ImageBytes != null && ImageData.ImageBytes.Length > 0;
    }

    public class Shape : ShapeBase
    {
        public Shape(Document doc, ShapeType shapeType) : base(doc)
        {
            ShapeType = shapeType;
        }

        public override NodeType NodeType => NodeType.Shape;

        public ShapeType ShapeType { get; private set; }
    }

    /// <summary>A DrawingML picture: only a loaded document can hold one.</summary>
    public class DrawingML : ShapeBase
    {
        internal DrawingML(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.DrawingML;
    }

    public class ImageData
    {
        internal byte[] ImageBytes { get; set; }

        /// <summary>The pixel size read from the image bytes, or null without an image.</summary>
        public ImageSize ImageSize
        {
            get
            {
                if (ImageBytes == null || ImageBytes.Length == 0) return null;
                using (var stream = new MemoryStream(ImageBytes))
                using (Image image = Image.FromStream(stream))
                {
                    return new ImageSize(image.Width, image.Height);
                }
            }
        }

        public void SetImage(string fileName)
        {
            ImageBytes = File.ReadAllBytes(fileName);
        }
    }

    public class ImageSize
    {
        internal ImageSize(int widthPixels, int heightPixels)
        {
            WidthPixels = widthPixels;
            HeightPixels = heightPixels;
        }

        public int WidthPixels { get; }

        public int HeightPixels { get; }
    }
}
