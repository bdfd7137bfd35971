using System;
using System.Globalization;

namespace AlnoZa.Utils
{
    /// <summary>The dates of the weekly top lists whose pages the program opens.</summary>
    public static class YouTubeHelper
    {
        public enum YoutubeTopListType
        {
            WeeklyTop,
            Billboard20,
        }

        /// <summary>
        /// The date ("yyyy-MM-dd") of the latest published list: the weekly top of the last
        /// completed week (its Monday), the Billboard chart of the last Saturday.
        /// </summary>
        public static string GetYouTubeTopListsDateString(YoutubeTopListType type)
        {
            DateTime today = DateTime.Today;
            DateTime date = type == YoutubeTopListType.WeeklyTop
                ? today.AddDays(-((int)today.DayOfWeek + 6) % 7 - 7)
                : today.AddDays(-((int)today.DayOfWeek + 1) % 7);
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
