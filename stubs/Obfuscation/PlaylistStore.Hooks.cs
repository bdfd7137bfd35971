// Stand-in for the obfuscator's start hook of PlaylistStore (it does nothing); compiled into FreeAllDownload.
namespace PlaylistPersistence
{
    internal partial class PlaylistStore
    {
        private static void AttachInstance(object e)
        {
        }
    }
}
