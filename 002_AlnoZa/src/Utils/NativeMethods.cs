using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>Functions of the Windows theme library.</summary>
    public static class NativeMethods
    {
        /// <summary>Nonzero when a visual style is active for the windows of this program.</summary>
        [DllImport("uxtheme.dll")]
        public static extern int IsThemeActive();
    }
}
