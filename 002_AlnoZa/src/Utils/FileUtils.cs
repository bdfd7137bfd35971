using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Files and folders: the maker's folders, the user's media folders, safe and unique file
    /// names, free space, and showing a folder in the file manager.
    /// </summary>
    public static class FileUtils
    {
        public enum BrareniaFolderType
        {
            /// <summary>The user's data folder of the maker's programs (settings, logs, lists).</summary>
            AppData,
            /// <summary>The helper programs shared by the maker's programs.</summary>
            CommonBin,
        }

        public const string ffmpegexe = "ffmpeg.exe";
        private const int MaxPath = 259;
        private static readonly char[] InvalidNameChars = "\\/:*?\"<>|".ToCharArray().Concat(Enumerable.Range(0, 32).Select(c => (char)c)).ToArray();

        /// <summary>The folder holding the folders of the maker's installed programs (the parent of this program's folder).</summary>
        public static string InstallDir
        {
            get { return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); }
        }

        /// <summary>The folder, ending with a separator; AppData is created when missing.</summary>
        public static string GetBrareniaPath(BrareniaFolderType type)
        {
            string folder;
            if (type == BrareniaFolderType.AppData)
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brarenia");
                Directory.CreateDirectory(folder);
            }
            else
            {
                folder = Path.Combine(InstallDir, "Common");
            }
            return AddSlashToPath(folder);
        }

        public static string GetBrareniaPath(BrareniaFolderType type, string subPath)
        {
            return Path.Combine(GetBrareniaPath(type), subPath);
        }

        public static string GetMyVideoFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
        }

        public static string GetMyMusicFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        }

        public static string GetMyPicturesFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        }

        public static string AddSlashToPath(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>The name with the characters a Windows file name may not hold replaced by '_'.</summary>
        public static string MakeSafeName(string name)
        {
            return string.Join("_", (name ?? "").Split(InvalidNameChars));
        }

        /// <summary>"a.mp4" gives "a (1).mp4", or the first such index no file has yet.</summary>
        public static string AppendIndexToFileName(string path)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, name + " (" + i + ")" + extension);
                if (!File.Exists(candidate))
                    return candidate;
            }
        }

        /// <summary>Shortens the file name (keeping its extension) so the whole path fits MAX_PATH.</summary>
        public static string MakeCorrectPathLenght(string path)
        {
            if (path.Length <= MaxPath)
                return path;
            string name = Path.GetFileNameWithoutExtension(path);
            name = name.Substring(0, Math.Max(1, name.Length - (path.Length - MaxPath)));
            return Path.Combine(Path.GetDirectoryName(path), name + Path.GetExtension(path));
        }

        /// <summary>
        /// A new name in folder for a temporary file, without a file behind it: the base name
        /// (title when empty) plus a random part and ".tmp", so a changed extension still gives a
        /// name of its own.
        /// </summary>
        public static string GetTempFileName(string title, string folder, string baseName)
        {
            string name = MakeSafeName(string.IsNullOrEmpty(baseName) ? title : baseName);
            return Path.Combine(folder, name + "." + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".tmp");
        }

        /// <summary>Bytes free to the user on the drive holding path; 0 when it cannot be told.</summary>
        public static ulong GetFreeSpaceOnDriveEx(string path)
        {
            try
            {
                string full = AddSlashToPath(Path.GetFullPath(path));
                DriveInfo drive = DriveInfo.GetDrives()
                    .Where(d => full.StartsWith(AddSlashToPath(d.RootDirectory.FullName), StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length)
                    .FirstOrDefault();
                return drive == null ? 0 : (ulong)drive.AvailableFreeSpace;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The folder to save into: the wanted folder when it can be created and written to,
        /// otherwise the current one.
        /// </summary>
        public static string VerifyOutputFolder(string wanted, string current)
        {
            try
            {
                Directory.CreateDirectory(wanted);
                string probe = Path.Combine(wanted, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return wanted;
            }
            catch (Exception)
            {
                return current;
            }
        }

        /// <summary>Deletes the files (matching searchPattern, all when null) and subfolders in folder; the folder stays.</summary>
        public static void EmptyDirectory(string folder, string searchPattern)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, searchPattern ?? "*"))
                File.Delete(file);
            foreach (string subFolder in Directory.GetDirectories(folder))
                Directory.Delete(subFolder, true);
        }

        /// <summary>Shows the folder in the file manager.</summary>
        public static void OpenDirectory(string folder)
        {
            ShellOpen(folder);
        }

        /// <summary>Opens a file, folder or address with the desktop's program for it (on Linux and BSD: xdg-open).</summary>
        public static void ShellOpen(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + target + "\"");
            else
                Process.Start(target);
        }

        /// <summary>Shows the file's folder with the file selected (on Windows; elsewhere just the folder).</summary>
        public static void OpenContainingFolder(string file)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start("explorer.exe", "/select,\"" + file + "\"");
            else
                OpenDirectory(Path.GetDirectoryName(file));
        }
    }
}
