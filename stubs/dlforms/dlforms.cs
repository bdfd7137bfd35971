// Stand-in for the native forms library of the maker's programs: each form is a plain message box, its answer mapped to the form's return code.
using System.Windows.Forms;

public static class dlforms
{
    /// <summary>The error of a request with its help page: 0 (closed).</summary>
    public static int showInfoErrorForm(string language, string message, string url)
    {
        MessageBox.Show(message + "\n" + url);
        return 0;
    }

    /// <summary>The premium offer: 4 (go to the store) or 0.</summary>
    public static int showPremiumOfferForm(uint parentWindow, string language)
    {
        return MessageBox.Show("Open the store page of the premium membership?", "Premium", MessageBoxButtons.YesNo) == DialogResult.Yes ? 4 : 0;
    }

    /// <summary>A new version with what is new in it: 3 (download it) or 0.</summary>
    public static int showUpdateAvailable(string whatsNew, string programName)
    {
        return MessageBox.Show(whatsNew + "\n\nDownload the new version?", programName, MessageBoxButtons.YesNo) == DialogResult.Yes ? 3 : 0;
    }

    /// <summary>The update is downloaded: 2 (install now) or 1 (later).</summary>
    public static int showUpdateSelectionForm(uint parentWindow, string language, string title)
    {
        return MessageBox.Show("Install the update now?", title, MessageBoxButtons.YesNo) == DialogResult.Yes ? 2 : 1;
    }
}
