// Stand-in for the native stream joiner and audio converter: hands on to Debian's ffmpeg.
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace AlnoZa.VideoUtils
{
    public static class mmconv
    {
        /// <summary>
        /// Writes the video of one file with the audio of another into output; 0 on success. An output
        /// without extension gets the container of the video's extension.
        /// </summary>
        public static int uniteStreams(string video, string audio, string output)
        {
            string format = Path.GetExtension(output) == "" ? "-f " + Path.GetExtension(video).TrimStart('.') + " " : "";
            return Ffmpeg("-i \"" + video + "\" -i \"" + audio + "\" -map 0:v:0 -map 1:a:0 -c copy " + format + "\"" + output + "\"");
        }

        /// <summary>
        /// Puts the audio into the container the output's extension names: copied, else
        /// re-encoded; with an extension ffmpeg does not know, the file is taken as it is.
        /// </summary>
        public static int audioConvRaw(string input, string output)
        {
            if (Ffmpeg("-i \"" + input + "\" -vn -c:a copy \"" + output + "\"") == 0 || Ffmpeg("-i \"" + input + "\" -vn \"" + output + "\"") == 0)
                return 0;
            File.Copy(input, output, true);
            return 0;
        }

        private static int Ffmpeg(string arguments)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo("ffmpeg", "-y -v error " + arguments) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Win32Exception)
            {
                return -1;
            }
        }
    }
}
