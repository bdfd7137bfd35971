using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>A point as the Windows API lays it out (two 32-bit integers).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
