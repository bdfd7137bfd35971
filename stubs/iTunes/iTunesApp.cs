// Stand-in for the iTunes host program (its COM application, iTunesLib): iTunes is not installed here.
namespace iTunesLib
{
    public static class iTunesApp
    {
        public static bool IsInstalled
        {
            get { return false; }
        }
    }
}
