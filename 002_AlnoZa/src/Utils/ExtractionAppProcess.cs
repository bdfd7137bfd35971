namespace AlnoZa.Utils
{
    /// <summary>Names of the folders the programs' processing steps write into.</summary>
    public static class ExtractionAppProcess
    {
        /// <summary>The DVD folder made from the downloaded videos, inside the output folder.</summary>
        public const string YOUTUBE_TO_DVD = "YouTubeToDVD";
    }
}
