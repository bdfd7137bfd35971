using System.Collections.Generic;
using System.Diagnostics;

namespace AlnoZa.VideoUtils
{
    public static class VideoFunctions
    {
        /// <summary>Whether the file has a video stream (a cover picture does not count); asks ffprobe.</summary>
        public static bool containsVideoStream(string fileName)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo("ffprobe", "-v quiet -select_streams V -show_entries stream=index -of csv=p=0 \"" + fileName + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    string streams = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return streams.Trim().Length > 0;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        /// <summary>Adds the files to the iTunes playlist of that name.</summary>
        public static void CreateITunesPlaylist(IList<string> fileNames, string playlistName)
        {
            iTunesLib.iTunesApp.CreatePlaylist(playlistName, fileNames);
        }
    }
}
