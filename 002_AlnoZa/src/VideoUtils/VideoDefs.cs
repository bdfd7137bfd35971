using System.IO;

namespace AlnoZa.VideoUtils
{
    public static class VideoDefs
    {
        private static readonly string[] videoExtensions = { ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".flv", ".mkv", ".webm", ".3gp", ".mpg", ".mpeg", ".ts", ".vob", ".ogv" };

        /// <summary>Whether the file's extension is one of a video format.</summary>
        public static bool IsVideoFormat(string fileName)
        {
            return System.Array.IndexOf(videoExtensions, Path.GetExtension(fileName).ToLowerInvariant()) >= 0;
        }
    }
}
