namespace AlnoZa.Utils
{
    /// <summary>Whether iTunes, which takes the downloaded files into its library, is installed.</summary>
    public static class iTunesHelper
    {
        public static bool IsITtunesInstalled
        {
            get { return iTunesLib.iTunesApp.IsInstalled; }
        }
    }
}
