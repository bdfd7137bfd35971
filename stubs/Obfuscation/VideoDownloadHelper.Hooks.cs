// Stand-in for the obfuscator's start hooks of VideoDownloadHelper (they do nothing); compiled into FreeAllDownload.
namespace FreeAllDownload
{
    public partial class VideoDownloadHelper
    {
        private void WomC5C0DRKGN02DJ2sp(object e)
        {
        }

        private partial class TaskEntry
        {
            private static void njrekpeSBUWoKo83qFu(object e)
            {
            }
        }
    }
}
