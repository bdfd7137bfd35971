using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    /// <summary>
    /// Helpers of the main window that the other Main files call and that were lost with the
    /// designer code: one-line wrappers in the style of Main.Constructor, Main.Wrappers,
    /// Main.HandlerWrappers and Main.DisplaySettings, and the texts they show.
    /// </summary>
    public partial class Main : BrareniaMain
    {
        private delegate bool AskAboutProxyLoginDelegate(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer);

        /// <summary>
        /// The adjuster's own state: the window it adjusts, its width (the widest the window gets
        /// when maximized, see Get(1)) and the heights that Get(2) caches.
        /// </summary>
        private partial class DisplaySettings
        {
            object[] specificFlags;
            System.Collections.Generic.Dictionary<string, int> initialDimensionsWidth = new System.Collections.Generic.Dictionary<string, int>();

            public DisplaySettings(Main e)
            {
                owner = e;
                // Index 0 is not read by this window.
                specificFlags = new object[] { null, e.Width };
            }
        }

        internal static char CharAt(object e, int m)
        {
            return ((string)e)[m];
        }

        /// <summary>
        /// A wait of 0 only tests the handle, so the caller never blocks.
        /// </summary>
        internal static bool IsSignaled(object e, int m)
        {
            return ((WaitHandle)e).WaitOne(m);
        }

        internal static bool ClipboardHasText()
        {
            return Clipboard.ContainsText();
        }

        internal static bool IsButtonEnabled(object e)
        {
            return ((Control)e).Enabled;
        }

        internal static object DecodeUrl(object e)
        {
            return Uri.UnescapeDataString((string)e);
        }

        internal static void ActivateForm(object e)
        {
            ((Form)e).Activate();
        }

        internal static object GetTag(object e)
        {
            return ((System.Windows.Forms.Timer)e).Tag;
        }

        internal static void RunExternalTool(object e, object m)
        {
            System.Diagnostics.Process.Start((string)e, (string)m);
        }

        /// <summary>
        /// A file of links gives its text, in which AddUrls finds the links; anything that is not
        /// a file gives null, and nothing is added.
        /// </summary>
        private string ExtractDownloadUrls(string path)
        {
            return FileExists(path) ? File.ReadAllText(path) : null;
        }

        private Graphics GetGraphics()
        {
            return CreateGraphics();
        }

        /// <summary>
        /// The row of the item in the open playlist window shows its new state.
        /// </summary>
        private void RefreshItem(DliItem item)
        {
            if (playlistForm != null)
            {
                playlistForm.UpdateListViewItem(item, DliItem.FieldType.State);
            }
        }

        /// <summary>
        /// The format menu of an item that leaves the list is closed and forgets the item, so none
        /// of its entries acts on it afterwards.
        /// </summary>
        private void ClearThumbnailInFormatsFormIfNeed(DliItem item)
        {
            if (TrayContextMenu.Tag != null && TrayContextMenu.Tag == item.UserData)
            {
                TrayContextMenu.Close();
                TrayContextMenu.Tag = null;
            }
        }

        /// <summary>
        /// Once the list has been emptied, the picture drawn behind its rows is dropped.
        /// </summary>
        private void ClearLargeThumbnail()
        {
            itemView.ItemBackgroundImage = null;
        }

        private string GetConversionErrorMessage()
        {
            return AlnoZa.YouTubeResources.Strings.ConversionError;
        }

        internal static string GetPlaylistFormatName()
        {
            return AlnoZa.YouTubeResources.Strings.Playlist;
        }

        internal static string GetPasteAsPlaylistText()
        {
            return AlnoZa.YouTubeResources.Strings.PasteAsPlaylist;
        }

        internal static string GetMessageDetails()
        {
            return AlnoZa.YouTubeResources.Strings.LinkAlreadyAdded;
        }

        internal static string GetMessageHint()
        {
            return AlnoZa.YouTubeResources.Strings.AddLinkAgain;
        }

        internal static string GetTitlePrefix()
        {
            return AlnoZa.YouTubeResources.Strings.DownloadVideosFrom;
        }

        internal static string GetLookupFailedMessage()
        {
            return AlnoZa.YouTubeResources.Strings.TagsNotFound;
        }

        internal static string GetLookupErrorMessage()
        {
            return AlnoZa.YouTubeResources.Strings.TagsLookupFailed;
        }

        internal static string GetSupportMenuText()
        {
            return AlnoZa.YouTubeResources.Strings.Support;
        }

        internal static string GetInstallFailedMessage()
        {
            return AlnoZa.Resources.CommonData.InstallationFailed;
        }
    }
}
