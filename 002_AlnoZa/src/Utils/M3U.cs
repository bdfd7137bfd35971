using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>An extended M3U playlist: tracks are added, then the list is written to a folder.</summary>
    public class M3U
    {
        private readonly StringBuilder content = new StringBuilder("#EXTM3U" + Environment.NewLine);
        private int count;

        /// <summary>A track: its title, its file, and its length in seconds (-1 when unknown).</summary>
        public void AddTrack(string title, string path, int seconds)
        {
            content.AppendLine("#EXTINF:" + seconds + "," + title);
            content.AppendLine(path);
            count++;
        }

        /// <summary>Writes "Playlist yyyy-MM-dd HH-mm-ss.m3u" (UTF-8) into folder and returns its path; nothing when no track was added.</summary>
        public string Save(string folder)
        {
            if (count == 0)
                return null;
            string path = Path.Combine(folder, "Playlist " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".m3u");
            File.WriteAllText(path, content.ToString(), new UTF8Encoding(false));
            return path;
        }
    }
}
