// Stand-in for the obfuscator's start hooks of VideoDownloadHelper (they do nothing), and its playlist-link test; compiled into FreeAllDownload.
namespace FreeAllDownload
{
    public partial class VideoDownloadHelper
    {
        private void WomC5C0DRKGN02DJ2sp(object e)
        {
        }

        internal static bool IsPlaylistUrl(AlnoZa.dlhpr_extern.UrlType urlType)
        {
            return MediaDownloader.DownloadHelpers.IsPlaylistUrlType(urlType);
        }

        private partial class TaskEntry
        {
            private static void njrekpeSBUWoKo83qFu(object e)
            {
            }
        }
    }
}
