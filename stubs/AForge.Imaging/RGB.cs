// Stand-in for AForge.NET's RGB: a colour given by its red, green and blue bytes.
namespace AForge.Imaging
{
    public class RGB
    {
        public byte Red;
        public byte Green;
        public byte Blue;

        public RGB(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }
}
