// Stand-in for the obfuscator's start hook of Main's nested VersionInfo (it does nothing); compiled into FreeAllDownload.
namespace FreeAllDownload
{
    public partial class Main
    {
        private static void InitializeInstance(object e)
        {
        }
    }
}
