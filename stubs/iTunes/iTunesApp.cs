// Stand-in for the iTunes host program (its COM application, iTunesLib): installed when its library folder (Music/iTunes) exists; a playlist it is given is written there as "<name>.txt", its files one a line, added to what the list already holds.
using System;
using System.Collections.Generic;
using System.IO;

namespace iTunesLib
{
    public static class iTunesApp
    {
        private static string Library
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes"); }
        }

        public static bool IsInstalled
        {
            get { return Directory.Exists(Library); }
        }

        public static void CreatePlaylist(string name, IEnumerable<string> files)
        {
            File.AppendAllLines(Path.Combine(Library, name + ".txt"), files);
        }
    }
}
