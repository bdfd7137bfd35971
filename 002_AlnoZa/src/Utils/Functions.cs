using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Assorted functions of the maker's programs: antivirus detection, the finish sounds, the
    /// helper tools, shutting the computer down, and the text encodings the native engine takes.
    /// </summary>
    public static class Functions
    {
        public enum FinishSound
        {
            Success,
            Common_Success,
            Common_Error,
        }

        private const uint EWX_SHUTDOWN = 0x1;
        private const uint EWX_REBOOT = 0x2;
        private const uint EWX_FORCE = 0x4;
        private const uint EWX_POWEROFF = 0x8;

        public static bool checkForAVG()
        {
            return IsProductPresent(new[] { "avgui", "avgsvc", "avgnt" }, "AVG");
        }

        public static bool checkForAvast()
        {
            return IsProductPresent(new[] { "AvastUI", "AvastSvc" }, @"AVAST Software\Avast");
        }

        public static bool checkForMcAffe()
        {
            return IsProductPresent(new[] { "mcshield", "McUICnt", "mfemms" }, "McAfee");
        }

        public static bool checkForWebRoot()
        {
            return IsProductPresent(new[] { "WRSA" }, "Webroot");
        }

        /// <summary>A product is present when one of its processes runs or its folder is under Program Files.</summary>
        private static bool IsProductPresent(string[] processNames, string programFilesFolder)
        {
            if (processNames.Any(name => Process.GetProcessesByName(name).Length > 0))
                return true;
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return programFiles.Length > 0 && Directory.Exists(Path.Combine(programFiles, programFilesFolder));
        }

        public static void PlayFinishSound(FinishSound sound)
        {
            // The sound goes through user32 as SystemSounds does on Windows: Mono's SystemSounds never end without
            // a sound card and keep a thread busy.
            WinApi.MessageBeep(sound == FinishSound.Common_Error ? 0x10u : 0x40u);
        }

        /// <summary>Starts a helper tool of the common bin folder; false when it is not there.</summary>
        public static bool LaunchTool(Programs.ToolID tool, string arguments, bool waitForExit)
        {
            string path = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin, tool + ".exe");
            if (!File.Exists(path))
                return false;
            using (Process process = Process.Start(path, arguments))
            {
                if (waitForExit)
                    process.WaitForExit();
            }
            return true;
        }

        /// <summary>Starts the report tool that collects the logs for support.</summary>
        public static void RunLogReport()
        {
            LaunchTool(Programs.ToolID.BRARENIASysReport, "", false);
        }

        /// <summary>Shuts the computer down (or restarts it), closing programs when forced.</summary>
        public static bool Shutdown(bool restart, bool force)
        {
            return WinApi.ExitWindowsEx((restart ? EWX_REBOOT : EWX_SHUTDOWN | EWX_POWEROFF) | (force ? EWX_FORCE : 0), 0);
        }

        /// <summary>The culture name of the language the program runs in ("en-US").</summary>
        public static string GetLanguage()
        {
            return Thread.CurrentThread.CurrentUICulture.Name;
        }

        /// <summary>The text as UTF-16LE bytes with a closing zero, as the native engine takes paths.</summary>
        public static byte[] UnicodeToByteArray(string text)
        {
            return Encoding.Unicode.GetBytes(text + "\0");
        }

        /// <summary>
        /// Text the engine returns as UTF-8 bytes, one byte a character, decoded; text that is not
        /// such bytes comes back as it is.
        /// </summary>
        public static string Utf8ToUnicode(string text)
        {
            if (text.Any(c => c > 0xFF))
                return text;
            try
            {
                return new UTF8Encoding(false, true).GetString(text.Select(c => (byte)c).ToArray());
            }
            catch (ArgumentException)
            {
                return text;
            }
        }
    }
}
