using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Culture names: the short language code, the language's own name, and the language put into
    /// a site address template (BrareniaUrls: "{lang}" stands for it).
    /// </summary>
    public static class LocaleUtils
    {
        private const string LangMark = "{lang}";

        /// <summary>The cultures the site has its own pages for; the others are shown the English pages.</summary>
        public static readonly IList<string> CulturesSupportedOnSite = new List<string>
        {
            "en-US", "de-DE", "fr-FR", "es-ES", "it-IT", "pt-BR", "ru-RU", "ja-JP",
        }.AsReadOnly();

        /// <summary>"de-DE" gives "de"; an empty name gives "en".</summary>
        public static string getShortCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return "en";
            int dash = cultureName.IndexOf('-');
            return (dash > 0 ? cultureName.Substring(0, dash) : cultureName).ToLowerInvariant();
        }

        /// <summary>The language's name in that language, without the country ("Deutsch").</summary>
        public static string GetLanguageNameNoCountry(string cultureName)
        {
            try
            {
                CultureInfo culture = new CultureInfo(getShortCulture(cultureName));
                string name = culture.NativeName;
                return name.Length > 0 ? char.ToUpper(name[0], culture) + name.Substring(1) : cultureName;
            }
            catch (CultureNotFoundException)
            {
                return cultureName;
            }
        }

        /// <summary>The language code the native forms take ("pt-BR" gives "pt_BR").</summary>
        public static string csharpLangToQtLang(string cultureName)
        {
            return string.IsNullOrEmpty(cultureName) ? "en" : cultureName.Replace('-', '_');
        }

        /// <summary>
        /// Puts the language of cultureName into the template. With englishAtRoot, English pages
        /// stand at the site's root, so "{lang}/" is dropped for them. The index, when above 0, is
        /// added as the page number.
        /// </summary>
        public static string FormatBrareniaStringWithCultureName(string template, string cultureName, bool englishAtRoot, int index)
        {
            string lang = getShortCulture(cultureName);
            string result = englishAtRoot && lang == "en"
                ? template.Replace(LangMark + "/", "").Replace(LangMark, "")
                : template.Replace(LangMark, lang);
            return index > 0 ? result + index : result;
        }

        public static string FormatBrareniaStringWithCultureName(string template, bool englishAtRoot, int index)
        {
            return FormatBrareniaStringWithCultureName(template, Thread.CurrentThread.CurrentUICulture.Name, englishAtRoot, index);
        }

        /// <summary>As FormatBrareniaStringWithCultureName; withCountry keeps the whole culture name ("pt-BR").</summary>
        public static string FormatBrareniaStringWithCultureID(string template, string cultureName, bool englishAtRoot, int index, bool withCountry)
        {
            if (withCountry && !string.IsNullOrEmpty(cultureName))
                return template.Replace(LangMark, cultureName);
            return FormatBrareniaStringWithCultureName(template, cultureName, englishAtRoot, index);
        }

        public static string FormatBrareniaStringWithCultureID(string template, bool englishAtRoot, int index, bool withCountry)
        {
            return FormatBrareniaStringWithCultureID(template, Thread.CurrentThread.CurrentUICulture.Name, englishAtRoot, index, withCountry);
        }
    }
}
