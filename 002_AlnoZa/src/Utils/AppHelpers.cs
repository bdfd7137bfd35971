using System.Globalization;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Helpers of the program's settings.
    /// </summary>
    public static class AppHelpers
    {
        /// <summary>The culture name for a language name or code, e.g. "de" or "de-DE".</summary>
        public static string GetCultureString(string language)
        {
            return CultureInfo.GetCultureInfo(language).Name;
        }
    }
}
