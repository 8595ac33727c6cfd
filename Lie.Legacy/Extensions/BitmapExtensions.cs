/*
 * Serializes a bitmap to a byte array through ImageConverter's byte-array conversion.
 */
using System.Drawing;

namespace Lie.Legacy.Extensions
{
    public static class BitmapExtensions
    {
        public static byte[] GetBytes(this Bitmap bitmap)
        {
            return (byte[])new ImageConverter().ConvertTo(bitmap, typeof(byte[]));
        }
    }
}
