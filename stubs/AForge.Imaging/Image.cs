// Stand-in for AForge.NET's Image helper: loads a bitmap from a file without keeping the file open.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    public static class Image
    {
        /// <summary>
        /// A 32 bpp ARGB copy of the file's image; the file is closed on return.
        /// </summary>
        public static Bitmap FromFile(string fileName)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
            using (var source = new Bitmap(stream))
            {
                var bounds = new Rectangle(0, 0, source.Width, source.Height);
                var copy = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
                var from = source.LockBits(bounds, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var to = copy.LockBits(bounds, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    var row = new byte[source.Width * 4];
                    for (var y = 0; y < source.Height; y++)
                    {
                        Marshal.Copy(from.Scan0 + y * from.Stride, row, 0, row.Length);
                        Marshal.Copy(row, 0, to.Scan0 + y * to.Stride, row.Length);
                    }
                }
                finally
                {
                    source.UnlockBits(from);
                    copy.UnlockBits(to);
                }
                return copy;
            }
        }
    }
}
