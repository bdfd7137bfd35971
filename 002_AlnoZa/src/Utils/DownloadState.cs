namespace AlnoZa.Utils
{
    /// <summary>The state of the downloads a program was started with, read as a number from its properties.</summary>
    public enum DownloadState { }
}
