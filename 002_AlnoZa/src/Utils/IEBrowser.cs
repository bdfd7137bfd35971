/*
 * Reads the cookie policy value from the current user's zone key in the registry and reports
 * cookies as enabled unless that value equals BlockAll.
 */
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>Internet Explorer's settings.</summary>
    public static class IEBrowser
    {
        private const string InternetZoneKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3";
        private const string CookiesPolicyValue = "1A10";
        private const int BlockAll = 3;

        /// <summary>False when cookies are blocked for internet sites.</summary>
        public static bool CookiesEnabled
        {
            get
            {
                // A missing key, or a missing or non-integer value, counts as enabled.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(InternetZoneKey))
                    return key == null || !Equals(key.GetValue(CookiesPolicyValue), BlockAll);
            }
        }
    }
}
