using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Shows a message with no owner window.
    /// </summary>
    public static class Core
    {
        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBoxEx.Show(text, caption, buttons, MessageBoxIcon.None);
        }
    }
}
