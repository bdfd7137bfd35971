using Microsoft.Win32;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Adds the program to (or removes it from) a browser's link context menu. Internet Explorer
    /// takes it from the registry (MenuExt); the other browsers only take extensions, which the
    /// program does not bring, so for them the request is logged.
    /// </summary>
    public static class BrowserHelper
    {
        private const string IEMenuExtKey = @"Software\Microsoft\Internet Explorer\MenuExt\";
        private const int ContextLinks = 0x20;

        private static ILogWriter log;

        public static void SetLogger(ILogWriter logWriter)
        {
            log = logWriter;
        }

        public static void AddOrRemoveToBrowserCtxMenu(BrowserType browser, string appName, bool add)
        {
            if (browser != BrowserType.IEBrowser)
            {
                if (log != null && log.IsInfoEnabled)
                    log.Info("No context menu entry can be set for " + browser);
                return;
            }
            if (add)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(IEMenuExtKey + appName))
                {
                    key.SetValue("", Application.ExecutablePath);
                    key.SetValue("Contexts", ContextLinks, RegistryValueKind.DWord);
                }
            }
            else
            {
                Registry.CurrentUser.DeleteSubKeyTree(IEMenuExtKey + appName, false);
            }
        }
    }
}
