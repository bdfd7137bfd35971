namespace AlnoZa.Utils
{
    /// <summary>The outcome of a step, as written to the test log.</summary>
    public enum TestResult
    {
        Unknown, Success, ItemSuccess, DetectionSuccess, DetectionFailed, PlaylistDetectionSuccess, DownloadingSuccess,
        DownloadingFailed, DownloadFailed, NoStreamsFound, ProcessedByMultiDownload, ConversionSuccess, ConversionFailed,
        PlaylistSuccess, PlaylistFailed
    }
}
