/*
 * Looks through every prefs.js under the browser's profile folder: the roaming application data on
 * Windows NT, or a hidden folder in the home directory elsewhere. It reports cookies as disabled
 * when any one of those files sets the cookie behaviour preference to 2.
 */
using System;
using System.IO;
using System.Linq;

namespace AlnoZa.Utils
{
    /// <summary>Firefox's settings, read from the user's profiles.</summary>
    public static class FirefoxBrowser
    {
        /// <summary>False when a profile blocks all cookies (network.cookie.cookieBehavior 2).</summary>
        public static bool CookiesEnabled
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string profiles = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? Path.Combine(appData, @"Mozilla\Firefox\Profiles")
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mozilla/firefox");
                // With no profile folder, e.g. no profile was ever created, cookies count as
                // enabled.
                if (!Directory.Exists(profiles))
                    return true;
                // The test is a literal substring, including the quotes, comma, space and closing
                // parenthesis; a file that cannot be read makes the property throw.
                return !Directory.GetFiles(profiles, "prefs.js", SearchOption.AllDirectories)
                    .Any(prefs => File.ReadAllText(prefs).Contains("\"network.cookie.cookieBehavior\", 2)"));
            }
        }
    }
}
