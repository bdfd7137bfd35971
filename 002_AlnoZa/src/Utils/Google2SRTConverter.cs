using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace AlnoZa.Utils
{
    public static class Google2SRTConverter
    {
        /// <summary>
        /// Writes the captions of a timed-text file (text elements with start and dur in seconds)
        /// as SubRip: numbered cues with their times and text.
        /// </summary>
        public static void SaveToSrt(string xmlFileName, string srtFileName)
        {
            StringBuilder srt = new StringBuilder();
            int number = 0;
            foreach (XElement text in XDocument.Load(xmlFileName).Descendants("text"))
            {
                double start = (double?)text.Attribute("start") ?? 0;
                double end = start + ((double?)text.Attribute("dur") ?? 0);
                srt.AppendLine((++number).ToString()).AppendLine(Time(start) + " --> " + Time(end))
                    .AppendLine(WebUtility.HtmlDecode(text.Value)).AppendLine();
            }
            File.WriteAllText(srtFileName, srt.ToString());
        }

        private static string Time(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:00}:{1:00}:{2:00},{3:000}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds);
        }
    }
}
