namespace AlnoZa.Utils
{
    /// <summary>
    /// Names of the lists a task can be put on.
    /// </summary>
    public static class TaskTools
    {
        /// <summary>The name of the list of videos kept to watch later.</summary>
        public static string GetWatchLaterPlaylist()
        {
            return "Watch later";
        }
    }
}
