/*
 * Handlers for the download list's menu commands, plus startup work for the main form. Most
 * handlers act on itemView, using its selected rows, its focused row or the whole list, and read
 * Title, Url or the DliItemInfo kept in each row's UserData. Remove, pause, resume and retry
 * commands pass items on to RemoveItems, PauseDownloadingItems, ResumePausedDownloads, EnqueueItem
 * and a download helper, and pass null where a command covers the whole list. Export and open-link
 * commands go through saveDialog and openDialog. InitializeApplication loads proxy settings,
 * starts an update check on a worker thread, can show a warning dialog and applies the stored form
 * height.
 */
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopySelectedTitles(object sender, EventArgs e)
        {
            if (this.itemView.SelectedItems.Count == 0)
            {
                return;
            }
            // Any exception, such as a clipboard failure, is swallowed, so the command then does
            // nothing.
            try
            {
                // The newline goes in only once the text is non-empty, so titles sit between
                // separators with none at the end; titles "A" and "B" give "A" + NewLine + "B".
                string url = string.Empty;
                foreach (DliItem di in this.itemView.SelectedItems)
                {
                    if (!string.IsNullOrEmpty(url))
                        url += Environment.NewLine;
                    url += di.Title;
                }
                MiscFcns.CopyTextToClipboard(url);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopySelectedUrls(object sender, EventArgs e)
        {
            if (this.itemView.SelectedItems.Count == 0)
            {
                return;
            }
            try
            {
                // URLs are joined the same way as titles in CopySelectedTitles, one per line with
                // no trailing newline.
                string url = string.Empty;
                foreach (DliItem di in this.itemView.SelectedItems)
                {
                    if (!string.IsNullOrEmpty(url))
                        url += Environment.NewLine;
                    url += di.Url;
                }
                MiscFcns.CopyTextToClipboard(url);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSelectedInBrowser(object sender, EventArgs e)
        {
            if (this.itemView.SelectedItems.Count == 0)
            {
                return;
            }
            foreach (DliItem di in this.itemView.SelectedItems)
            {
                string url = di.Url;
                // An item with no URL ends the whole loop, so later selected items are not opened.
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                // A nonzero return from OpenUrlInBrowser counts as failure and is only logged, and
                // the loop goes on to the next item.
                if (NetUtils.OpenUrlInBrowser(url) != 0)
                {
                    BrareniaMain.Log.Error("Failed to open url: " + url + " in browser. Fall back to ProcessStart.");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenDownloadedFiles(object sender, EventArgs e)
        {
            if (this.itemView.SelectedItems.Count == 0)
            {
                return;
            }
            foreach (DliItem di in this.itemView.SelectedItems)
            {
                // The output path comes from the DliItemInfo attached to the row as UserData.
                string path = (di.UserData as DliItemInfo).OutputFileNameAfterDownloading;
                if (string.IsNullOrEmpty(path))
                {
                    // An empty output path stops the loop, so files for later selected items are
                    // not opened. The start is not wrapped in a try, so a missing file throws
                    // out of the handler.
                    return;
                }
                ProcessStartInfo psi = new ProcessStartInfo(path);
                psi.WindowStyle = ProcessWindowStyle.Maximized;
                MediaDownloader.DownloadHelpers.StartProcess(psi);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRemoveClick(object sender, EventArgs e)
        {
            // Nothing is removed while the list is in edit mode.
            if (this.itemView.IsEditing)
            {
                return;
            }
            // A selection takes priority. Only with nothing selected is the focused row removed,
            // and a FocusedIndex of -1 means no row has focus.
            if (this.itemView.SelectedItems.Count != 0)
            {
                this.RemoveItems(this.itemView.SelectedItems);
                return;
            }
            int cachedFocusedIndex = this.itemView.FocusedIndex;
            if (cachedFocusedIndex != -1)
            {
                this.RemoveItem(this.itemView.Items[cachedFocusedIndex], false);
            }
            // UpdateEmptyState runs only on the focused-row path, because the selection path has
            // already returned.
            this.UpdateEmptyState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRemoveUnfinishedClick(object sender, EventArgs e)
        {
            // Null is passed instead of a list, so RemoveItems decides which items this covers.
            this.RemoveItems(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPauseAllClick(object sender, EventArgs e)
        {
            // With no selection, null makes every downloading item pause and ResumeQueuedItems
            // runs next. With a selection, this acts as the pause-selected command.
            if (this.itemView.SelectedItems.Count == 0)
            {
                this.PauseDownloadingItems(null);
                this.ResumeQueuedItems();
            }
            else
            {
                this.OnPauseSelectedClick(sender, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnResumeAllClick(object sender, EventArgs e)
        {
            // With nothing selected, all paused downloads are resumed; otherwise the selected
            // items are resumed.
            if (this.itemView.SelectedItems.Count == 0)
            {
                this.ResumePausedDownloads(null);
            }
            else
            {
                this.OnResumeSelectedClick(sender, e);
            }
        }

        // Exports urls of all items
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportUrlList(object sender, EventArgs e)
        {
            StringBuilder builder;
            if (this.saveDialog.ShowDialog(this) == DialogResult.OK)
            {
                int itemsCount = this.itemView.Items.Count;
                builder = new StringBuilder();
                for (int i = itemsCount - 1; i >= 0; i--)
                {
                    // Each item is written as "[InternetShortcut]" plus "URL=...", a line each.
                    // Items are written in reverse order, last list item first.
                    builder.Append("[InternetShortcut]\r\nURL=" + itemView.Items[i].Url + "\r\n");
                }
                // The chosen file is overwritten with the built text, using StreamWriter's default
                // encoding.
                StreamWriter sw = new StreamWriter(this.saveDialog.FileName);
                sw.Write(builder.ToString());
                sw.Close();
                // Clearing Length and Capacity empties the buffer before the reference is dropped.
                builder.Length = 0;
                builder.Capacity = 0;
                builder = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void miOpenLinkFile_Click(object sender, EventArgs e)
        {
            if (this.openDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The chosen file's path is passed where StartDownloadFromUrl takes a url, with
                // both flags false.
                this.StartDownloadFromUrl(this.openDialog.FileName, false, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRestoreSavedListClick(object sender, EventArgs e)
        {
            this.RefreshItemList(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void miClearListExceptDownloading_Click(object sender, EventArgs e)
        {
            this.removeBatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenFirstItem(object sender, EventArgs e)
        {
            // Items[0] needs at least one row in the list.
            DliItem item = this.itemView.Items[0];
            if (!this.ShowUpdatePrompt())
            {
                return;
            }
            // The URL is stored in urlTimer.Tag before the row is removed, so the timer still has
            // it once the item is gone.
            this.urlTimer.Tag = item.Url;
            this.urlTimer.Start();
            this.RemoveItems(new List<DliItem> { item });
            this.ShowWaitForm();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RetryFailedDownloads(bool redownloadAll = false)
        {
            // Every task added here uses ReDownloadOnlyFailed.
            VideoDownloadHelper.Mode mode = VideoDownloadHelper.Mode.ReDownloadOnlyFailed;
            foreach (DliItem item in this.itemView.Items)
            {
                DliItemInfo info = item.UserData as DliItemInfo;
                // A multi-item row is retried as a whole once any of its sub-items failed with a
                // LastError other than 0xfa3. The break stops at the first such sub-item, so the
                // parent is queued once.
                if (item.IsMultiItem)
                {
                    if (((info != null) && (info.SubItems != null)) && (info.SubItems.Count > 0))
                    {
                        foreach (DliItem subItem in info.SubItems)
                        {
                            if ((subItem.State == DliItem.ItemState.Failed) && ((subItem.UserData as DliItemInfo).LastError != 0xfa3))
                            {
                                this.EnqueueItem(item);
                                this.CreateDownloadHelper().AddTask(item, mode, -1);
                                break;
                            }
                        }
                    }
                    // The continue keeps multi-item rows out of the single-item check below, which
                    // looks at the row's own state.
                    continue;
                }
                if ((item.State == DliItem.ItemState.Failed) && (info.LastError != 0xfa3))
                {
                    this.EnqueueItem(item);
                    // Each failed item is enqueued first, then given to a new download helper as a
                    // task, with -1 as the last argument.
                    this.CreateDownloadHelper().AddTask(item, mode, -1);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRetryFailedClick(object sender, EventArgs e)
        {
            this.RetryFailedDownloads(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeApplication(object sender, EventArgs e)
        {
            this.ReadProxySettingsFromRegistry();
            // The update check runs on its own thread, started with true, so startup does not wait
            // for it.
            this.workerThread = new Thread(new ParameterizedThreadStart(this.CheckForUpdates));
            this.workerThread.Start(true);
            this.CleanupTimer.Start();
            BrowserHelper.SetLogger(BrareniaMain.Log);
            bool dontShow = this.GetProvider().getBool((Main.PropertyNames.DontShow3rdPartyWarning).ToString());
            // The warning appears only for this program id, when the user has not opted out and
            // another program is reported running. The splash is closed and the window shown first
            // so the dialog opens over it.
            if (this.appId == Programs.ID.FreeYTVDownloaderClassic && !dontShow && ProcUtils.Is3rdPartyRunning())
            {
                this.CloseSplash();
                this.ShowAndActivateWindow();
                CheckedMessageBox mb = new CheckedMessageBox(this);
                mb.Show(AlnoZa.Resources.Strings.GetString("third_party_notfy.text"), AlnoZa.Resources.Strings.GetString("sSoftwareErrorT"),
                    AlnoZa.Resources.Strings.GetString("third_party_notfy.title"), ref dontShow, CheckedMessageBox.BtnsMode.SingleBtn
                    );
                // dontShow is passed by ref, so the checkbox state the user leaves is saved back
                // to the same property.
                this.GetProvider().set((Main.PropertyNames.DontShow3rdPartyWarning).ToString(), dontShow);
            }
            // Width starts at 0 and height at the current height, and only the height is applied
            // afterwards.
            int selectedFormWidth = 0;
            int selectedFormHeight = this.Height;
            try
            {
                FormattingFunctions.ParseSizeString(
                    this.GetProvider().getString((AlnoZa.AppFxApi.Defs.PN.FormSize).ToString()),
                    ref selectedFormWidth, ref selectedFormHeight);

                // Suppose the parsed height is 600 on a 1080-pixel screen. The form becomes 600
                // high, keeps its X and moves to Y = (1080 - 600) / 2 = 240.
                if (selectedFormHeight != this.Height)
                {
                    this.Height = selectedFormHeight;
                    this.SetFormLocation(new Point(this.Location.X, 
                        (Screen.GetBounds(this).Height - selectedFormHeight) / 2));
                }
                ((IPropsSaveToHelper)this.GetProvider()).addStorableValue((PropertyNames.HistoryFormLocation).ToString(), 
                    new StorableValue("History_Form_Location", this.Location.X + 50, this.Location.Y + 120));
            }
            catch
            {
            }

            // The popular menu item's visibility follows a stored boolean setting.
            this.popularMenuItem.Visible = this.GetProvider().getBool((PropertyNames.ShowPopularMenu).ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleHelpRequest(object sender, HelpEventArgs hlpEvent)
        {
            this.OnHelpRequested();
        }
    }
}
