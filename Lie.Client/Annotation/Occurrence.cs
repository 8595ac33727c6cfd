using System.Drawing;
using System.Windows;
using Talsara.UI;

namespace Lie.Client.Annotation
{
    /// <summary>
    /// One area of a rendered page that belongs to a bookmark, found in the page's hit map. The
    /// area is kept relative to the hit map size (0..1 on both axes), so it fits the preview image
    /// whatever resolution that has.
    /// </summary>
    public class Occurrence : ObservableObject
    {
        private bool isVisible;

        public Occurrence(byte colorCode, int pageIndex, Rectangle rectangle, Vector imageSize)
        {
            ColorCode = colorCode;
            PageIndex = pageIndex;
            RelativeBounds = new Rect(rectangle.X / imageSize.X, rectangle.Y / imageSize.Y,
                                      rectangle.Width / imageSize.X, rectangle.Height / imageSize.Y);
        }

        /// <summary>
        /// The blue value the bookmark was painted with in the hit map.
        /// </summary>
        public int ColorCode { get; private set; }

        public int PageIndex { get; private set; }

        /// <summary>
        /// Left, top, width and height as fractions of the page.
        /// </summary>
        public Rect RelativeBounds { get; private set; }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value)
                {
                    return;
                }
                isVisible = value;
                OnPropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Tells whether a position given relative to the page (0..1 on both axes) lies in this
        /// area.
        /// </summary>
        public bool Contains(Vector relativePosition)
        {
            return RelativeBounds.Contains(new System.Windows.Point(relativePosition.X, relativePosition.Y));
        }
    }
}
