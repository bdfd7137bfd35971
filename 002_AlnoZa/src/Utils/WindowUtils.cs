using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>Placing windows.</summary>
    public static class WindowUtils
    {
        /// <summary>Puts the window in the middle of the parent window (before or after it is shown).</summary>
        public static void CenterToParent(Form form, Form parent)
        {
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(parent.Left + (parent.Width - form.Width) / 2, parent.Top + (parent.Height - form.Height) / 2);
        }
    }
}
