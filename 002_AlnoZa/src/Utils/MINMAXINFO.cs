using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>The sizes a window may take, as WM_GETMINMAXINFO passes them in lParam.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }
}
