// Stand-in for AForge.NET's IntRange: an inclusive range of integers.
namespace AForge
{
    public struct IntRange
    {
        public IntRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; }

        public int Max { get; }

        public bool IsInside(int x)
        {
            return x >= Min && x <= Max;
        }
    }
}
