namespace AlnoZa.Utils
{
    /// <summary>Addresses of YouTube videos.</summary>
    public static class yt
    {
        /// <summary>The watch page of a video id (the short youtu.be form when asked); a link is returned as it is.</summary>
        public static string makeVideoUrl(string videoId, bool shortForm)
        {
            if (videoId.Contains("://"))
                return videoId;
            return (shortForm ? "https://youtu.be/" : "https://www.youtube.com/watch?v=") + videoId;
        }
    }
}
