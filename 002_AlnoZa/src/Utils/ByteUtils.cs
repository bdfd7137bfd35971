using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Writing data to files.</summary>
    public static class ByteUtils
    {
        /// <summary>Adds the text to the end of the file (UTF-8); the file and its folder are created when missing.</summary>
        public static void WriteTextFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, text);
        }
    }
}
