/*
 * Supplies English texts in two ways: constants for the texts used by name in code, and a private
 * dictionary read by resource key through GetString. The lookup is exact and case-sensitive, and a
 * key with no entry comes back unchanged, so a missing text shows its key instead of failing.
 */
using System.Collections.Generic;

namespace AlnoZa.Resources
{
    /// <summary>
    /// Texts of the framework's windows: by member, or by resource name ("Form_Control.Property" or a key)
    /// through GetString.
    /// </summary>
    public static class Strings
    {
        public const string AddToExceptions = "Add the program to the exceptions of your antivirus software.";
        public const string Check3rdPartySoftware = "Checking for third-party software...";
        public const string CheckInternetConnection = "Checking the internet connection...";
        public const string InternetConnectionOK = "The internet connection is OK.";
        public const string NoProblemFound = "No problem found.";
        public const string PlaylistForm_columnPresets_Header = "Formats";
        public const string TurnOffAVG = "Turn off the AVG link scanner.";

        /// <summary>
        /// The dictionary uses the default comparer for strings, which is ordinal, so a caller must
        /// pass a key exactly as written here.
        /// </summary>
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "InstallationProccessReason", "Another installation is in progress." },
            { "OptionsForm_AccelerateCheckBox.Text", "Accelerate encoding" },
            { "Original_New_OutputFolders_Differ", "The new output folder differs from the original one." },
            { "ProductName", "Free All Download" },
            { "TEXT_CHANGE_PROXY_SETTINGS", "Change the proxy settings." },
            { "TEXT_OPEN_VK_CONTEXT_MENU", "Open the context menu of the video." },
            { "TEXT_SELECT_FOR_DOWNLOADING", "Select it for downloading." },
            { "TEXT_USE_DISPLAY_LINK", "Use the link shown." },
            { "TEXT_WARNING_THANKS", "Thank you." },
            { "TEXT_WILL_BE_CANCELED_WARNING", "The downloads in progress will be cancelled. Continue?" },
            { "sSoftwareErrorT", "Third-party software" },
            { "third_party_notfy.text", "Third-party software that may disturb the downloads is running." },
            { "third_party_notfy.title", "Third-party software" },
        };

        /// <summary>The text of the resource name; the name itself when there is none.</summary>
        public static string GetString(string name)
        {
            string text;
            // GetString("ProductName") returns its text, while GetString("No.Such.Key") returns
            // "No.Such.Key"; a null name makes TryGetValue throw ArgumentNullException.
            return Texts.TryGetValue(name, out text) ? text : name;
        }
    }
}
