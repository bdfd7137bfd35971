using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The user32 window functions the programs call: handing the command line of a second copy to
    /// the running window (WM_COPYDATA), bringing it forward, and joining the clipboard viewer chain.
    /// </summary>
    public static class WinApi
    {
        /// <summary>The data of a WM_COPYDATA message; lpData is sent as an ANSI string.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>Adds the window to the clipboard viewer chain; returns the next window in the chain.</summary>
        [DllImport("user32.dll")]
        public static extern int SetClipboardViewer(int hWndNewViewer);

        /// <summary>Plays the system sound of the type (MB_ICONHAND, MB_ICONASTERISK, ...).</summary>
        [DllImport("user32.dll")]
        public static extern bool MessageBeep(uint uType);

        /// <summary>Ends the session (uFlags: EWX_SHUTDOWN, EWX_REBOOT, EWX_FORCE, ...).</summary>
        [DllImport("user32.dll")]
        public static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

        /// <summary>The mouse pointer's position in screen coordinates.</summary>
        public static Point GetCursorPos()
        {
            return Cursor.Position;
        }
    }
}
