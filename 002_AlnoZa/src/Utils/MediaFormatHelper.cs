using static AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    /// <summary>Media formats and file extensions; the sort orders of a list and the popular lists menu.</summary>
    public static class MediaFormatHelper
    {
        /// <summary>How a list of videos is sorted. The playlist window's Sort menu shows them in this order (None sorts nothing).</summary>
        public enum SortType { ById, ByTitle, ByDuration, BySize, ByUploadDate, ByDownloadDate, None }

        /// <summary>The kind of a popular list; 0 is a plain list.</summary>
        public enum PopularListCategory { Latest = 1, LatestFunny }

        /// <summary>An entry of the popular lists menu.</summary>
        public class PopularListItem
        {
            public PopularListItem(string url, string title, uint groupId, PopularListCategory category, string imageResourceName)
            {
                Url = url;
                Title = title;
                GroupId = groupId;
                Category = category;
                ImageResourceName = imageResourceName;
            }

            public string Url { get; private set; }
            public string Title { get; private set; }
            public uint GroupId { get; private set; }
            public PopularListCategory Category { get; private set; }
            public string ImageResourceName { get; private set; }
        }

        /// <summary>The stream format a file extension (without the dot) stands for.</summary>
        public static WebMediaFormatType GetFormatByExt(string ext)
        {
            switch (ext.ToLowerInvariant())
            {
                case "mp4":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4;
                case "m4a":
                case "aac":
                case "mp3":
                case "ogg":
                case "wav":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
                case "jpg":
                case "jpeg":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
                default:
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
            }
        }

        /// <summary>The file extension (without the dot) of a downloaded stream of that format.</summary>
        public static string fileExtensionByFormat(WebMediaFormatType format)
        {
            switch (format)
            {
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4:
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY:
                    return "mp4";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO:
                    return "m4a";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG:
                    return "jpg";
                default:
                    return "flv";
            }
        }
    }
}
