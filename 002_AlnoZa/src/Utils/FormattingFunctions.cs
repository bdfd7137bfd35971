using System;
using System.Text;
using System.Text.RegularExpressions;

namespace AlnoZa.Utils
{
    /// <summary>Reading values from their stored text, and checking or tidying text.</summary>
    public static class FormattingFunctions
    {
        private static readonly Regex SizePattern = new Regex(@"^\s*(?:(-?\d+)\s*[xX,;]\s*)?(-?\d+)\s*$");

        /// <summary>"1", "true", "yes" and "on" (any case) are true.</summary>
        public static bool IsTrueValue(object value)
        {
            string text = Convert.ToString(value).Trim();
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase)
                || text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        public static int StrToIntDef(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Reads "first x second" (or "first,second") into the two values; a lone number is the
        /// second one. Text of another form leaves both as they are.
        /// </summary>
        public static void ParseSizeString(string text, ref int first, ref int second)
        {
            Match match = SizePattern.Match(text ?? "");
            if (!match.Success)
                return;
            if (match.Groups[1].Success)
                first = int.Parse(match.Groups[1].Value);
            second = int.Parse(match.Groups[2].Value);
        }

        /// <summary>A host name or IP address a proxy can be reached under (an http:// prefix is allowed).</summary>
        public static bool IsProxyNameValid(string name)
        {
            if (name.StartsWith(BrareniaUrls.kHttpPrefix, StringComparison.OrdinalIgnoreCase))
                name = name.Substring(BrareniaUrls.kHttpPrefix.Length);
            return Uri.CheckHostName(name.TrimEnd('/')) != UriHostNameType.Unknown;
        }

        /// <summary>German umlauts and ß written out: "Größe" gives "Groesse".</summary>
        public static string ReplaceUmlauts(string text)
        {
            return new StringBuilder(text).Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("Ä", "Ae")
                .Replace("Ö", "Oe").Replace("Ü", "Ue").Replace("ß", "ss").ToString();
        }
    }
}
