using System;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Chrome's settings, read from the default profile.</summary>
    public static class ChromeBrowser
    {
        /// <summary>False when the default profile blocks cookies for all sites.</summary>
        public static bool CookiesEnabled
        {
            get
            {
                string preferences = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Chrome\User Data\Default\Preferences")
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "google-chrome/Default/Preferences");
                return !File.Exists(preferences) || !File.ReadAllText(preferences).Replace(" ", "").Contains("\"default_content_setting_values\":{\"cookies\":2");
            }
        }
    }
}
