// Stand-in for AForge.NET's ColorFiltering: keeps the pixels whose red, green and blue lie in the given ranges and paints the others with the fill colour (or the reverse).
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    public class ColorFiltering
    {
        public IntRange Red { get; set; } = new IntRange(0, 255);

        public IntRange Green { get; set; } = new IntRange(0, 255);

        public IntRange Blue { get; set; } = new IntRange(0, 255);

        public RGB FillColor { get; set; } = new RGB(0, 0, 0);

        /// <summary>
        /// True: pixels outside the ranges are filled; false: pixels inside them are.
        /// </summary>
        public bool FillOutsideRange { get; set; } = true;

        public void ApplyInPlace(Bitmap image)
        {
            var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                var row = new byte[image.Width * 4];
                for (var y = 0; y < image.Height; y++)
                {
                    var scan = data.Scan0 + y * data.Stride;
                    Marshal.Copy(scan, row, 0, row.Length);
                    for (var x = 0; x < row.Length; x += 4)
                    {
                        // Memory order of 32 bpp ARGB: blue, green, red, alpha.
                        var inside = Blue.IsInside(row[x]) && Green.IsInside(row[x + 1]) && Red.IsInside(row[x + 2]);
                        if (inside != FillOutsideRange)
                        {
                            row[x] = FillColor.Blue;
                            row[x + 1] = FillColor.Green;
                            row[x + 2] = FillColor.Red;
                        }
                    }
                    Marshal.Copy(row, 0, scan, row.Length);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
        }
    }
}
