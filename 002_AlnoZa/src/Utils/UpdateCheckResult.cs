namespace AlnoZa.Utils
{
    /// <summary>What the last check for updates found.</summary>
    public enum UpdateCheckResult
    {
        VersionIsUpToDate,
        UpdateIsAvailable,
        NoConnection,
    }
}
