namespace AlnoZa.TroubleShooter
{
    /// <summary>Texts of the error codes the download engine gives for a link.</summary>
    public static class BrareniaErrorDescription
    {
        /// <summary>The text for the code; "" for a code without one.</summary>
        public static string getErrorDescription(uint code)
        {
            switch (code)
            {
                case 1000: return "The video information could not be read";
                case 1001: return "You must be signed in to get this video";
                case 1002: return "The video is unavailable";
                case 1003: return "The video must be paid for";
                case 1005: return "The link is not supported";
                case 1006: return "The video is not available in your country";
                case 1007: return "The video was removed by its owner";
                case 1008: return "The video is private";
                case 1009: return "The video is no longer available";
                default: return "";
            }
        }
    }
}
