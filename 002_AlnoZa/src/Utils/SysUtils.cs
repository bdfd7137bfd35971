using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>System settings and facts: keeping the computer awake, click sounds, disk serial number, installed programs.</summary>
    public static class SysUtils
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const int FEATURE_DISABLE_NAVIGATION_SOUNDS = 21;
        private const uint SET_FEATURE_ON_PROCESS = 0x2;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetVolumeInformation(string rootPath, StringBuilder volumeName, int volumeNameSize, out uint serialNumber,
            out uint maxComponentLength, out uint fileSystemFlags, StringBuilder fileSystemName, int fileSystemNameSize);

        [DllImport("urlmon.dll")]
        private static extern int CoInternetSetFeatureEnabled(int feature, uint flags, bool enable);

        /// <summary>Lets the computer sleep again; returns the previous state (0 on failure).</summary>
        public static int ActivateSystemSleep()
        {
            return (int)SetThreadExecutionState(ES_CONTINUOUS);
        }

        /// <summary>Keeps the computer from sleeping while downloads run; returns the previous state (0 on failure).</summary>
        public static int DeactivateSystemSleep()
        {
            return (int)SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }

        /// <summary>Silences the click sound of the embedded browser pages of this program.</summary>
        public static void DisableClickSounds()
        {
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_PROCESS, true);
        }

        /// <summary>The serial number of the volume holding path (an empty path: the current volume); 0 when it cannot be read.</summary>
        public static uint GetDiskSerialNumber(string path)
        {
            uint serial, maxComponentLength, flags;
            return GetVolumeInformation(string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(path), null, 0, out serial, out maxComponentLength, out flags, null, 0) ? serial : 0;
        }

        /// <summary>The maker's programs whose executable is installed.</summary>
        public static IList<Programs.ID> GetInstalledProgramms()
        {
            List<Programs.ID> installed = new List<Programs.ID>();
            foreach (Programs.ID id in Enum.GetValues(typeof(Programs.ID)))
            {
                if (id != Programs.ID.Unknown && File.Exists(Programs.GetAppPath(id.ToString())))
                    installed.Add(id);
            }
            return installed;
        }
    }
}
