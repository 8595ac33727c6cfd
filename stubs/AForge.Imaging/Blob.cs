// Stand-in for AForge.NET's Blob: a connected region of object pixels with its bounding rectangle and the mean and standard deviation of its colour.
using System.Drawing;

namespace AForge.Imaging
{
    public class Blob
    {
        internal Blob(Rectangle rectangle, int area, Color colorMean, Color colorStdDev)
        {
            Rectangle = rectangle;
            Area = area;
            ColorMean = colorMean;
            ColorStdDev = colorStdDev;
        }

        public Rectangle Rectangle { get; }

        /// <summary>
        /// Per channel: mean of the blob's pixels.
        /// </summary>
        public Color ColorMean { get; }

        /// <summary>
        /// Per channel: standard deviation of the blob's pixels.
        /// </summary>
        public Color ColorStdDev { get; }

        internal int Area { get; }
    }
}
