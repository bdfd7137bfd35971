using System;
using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The user32 monitor functions: which monitor a window is on, and that monitor's area.
    /// </summary>
    public static class WinApiGraphics
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        /// <summary>flags 2 (MONITOR_DEFAULTTONEAREST) gives the nearest monitor; zero means none.</summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint flags);

        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);
    }
}
