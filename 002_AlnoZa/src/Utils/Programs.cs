using System;
using System.Text.RegularExpressions;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The maker's programs and tools: their ids, names, registry keys and install paths.
    /// A program's name is its id (the assembly name), e.g. "FreeStudio".
    /// </summary>
    public static class Programs
    {
        public enum ID
        {
            Unknown = -1,
            FreeStudio,
            DiscBurner,
            FreeYTVDownloaderClassic,
            FreeYouTubeToMP3ConverterClassic,
            FreeYouTubeToDVDConverter,
            FreeYouTubeToiPodConverter,
            FreeYouTubeToiPhoneConverter,
            FreeDailymotionDownload,
            FreeNicoVideoDownload,
            FreeInstagramDownload,
            FreeCoubDownload,
            FreeAllDownload,
        }

        /// <summary>Helper programs of the common bin folder (the name is the file name without .exe).</summary>
        public enum ToolID
        {
            BRARENIASysReport,
            SettingsHelper,
            insthpr,
        }

        /// <summary>Value names under a program's registry key.</summary>
        public enum RVN
        {
            Version,
            ShowInBrowserCtxMenu,
        }

        public const string BRARENIA_REG_KEY = @"Software\Brarenia";
        public const string BRARENIA_REG_ROOT = BRARENIA_REG_KEY + @"\";
        /// <summary>Values named by program id whose data is the program's executable path (LOCAL_MACHINE).</summary>
        public const string APP_PATHS_REG_KEY = BRARENIA_REG_ROOT + "AppPaths";
        public const string STARTUP_REG_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string LogsSubDirName = "Logs";

        public static ID GetProgramID(string name)
        {
            ID id;
            return Enum.TryParse(name, out id) && Enum.IsDefined(typeof(ID), id) ? id : ID.Unknown;
        }

        public static string GetRegKey(ID id)
        {
            return BRARENIA_REG_ROOT + id;
        }

        /// <summary>The installed program's executable, or "" when it is not installed.</summary>
        public static string GetAppPath(string name)
        {
            return Regedit.ReadString(true, APP_PATHS_REG_KEY, name, "");
        }

        /// <summary>The name split into words: "FreeStudio" gives "Free Studio".</summary>
        public static string GetHumanName(string name)
        {
            return Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        public static string GetHumanName(ID id)
        {
            return GetHumanName(id.ToString());
        }

        /// <summary>The program's page on the site, relative to the site root: "Free-Studio.htm".</summary>
        public static string GetProgramPageUrlSubstring(string name)
        {
            return GetHumanName(name).Replace(' ', '-') + ".htm";
        }

        public static string GetProgramPageUrlSubstring(ID id)
        {
            return GetProgramPageUrlSubstring(id.ToString());
        }
    }
}
