using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Facts about the engines the program runs with.</summary>
    public static class Helper
    {
        /// <summary>True when the conversion engine (ffmpeg) is installed beside the download engine.</summary>
        public static bool isEngineFullFeatured()
        {
            return File.Exists(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin, FileUtils.ffmpegexe));
        }
    }
}
