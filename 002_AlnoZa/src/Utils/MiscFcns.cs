using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>Small helpers of the windows.</summary>
    public static class MiscFcns
    {
        /// <summary>Puts the text on the clipboard; it stays there after the program ends.</summary>
        public static void CopyTextToClipboard(string text)
        {
            Clipboard.SetDataObject(text, true);
        }
    }
}
