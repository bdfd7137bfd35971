/*
 * Runs the playlist window's context menu. When the menu opens, it selects the row under the
 * cursor and enables each command from the selection count, the state of currentItem and the
 * contents of itemInfo.SubItems. Most click handlers re-read GetSelectedVideoItems() to copy,
 * open, export, re-download, remove or locate items. Removal edits itemListView when
 * HasLargePlaylist() holds and playlistView otherwise, then refreshes the counters and the
 * select-all box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
using MediaDownloader;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            // The row under the cursor is selected before counting, so right-clicking an
            // unselected row makes it part of the selection that the checks below use.
            playlistView.SelectItemAtPoint(WinApi.GetCursorPos());
            int selectedCount = GetSelectedVideoItems().Count;

            copyTitleMenuItem.Enabled = false;
            copyLinkMenuItem.Enabled = false;
            menuRename.Enabled = (selectedCount > 0);
            menuOpenUrl.Enabled = !currentItem.IsBusy && HasFailedItems();
            menuPauseDownload.Enabled = (currentItem.State == DliItem.ItemState.Processing);
            menuRemoveItems.Enabled = (selectedCount > 0);
            menuOpenFolder.Enabled = (selectedCount > 0);
            deleteMenuItem.Enabled = (selectedCount > 0);
            helpMenuItem.Enabled = (itemInfo.SubItems.Count > 0);
            menuCopyTitle.Enabled = (itemInfo.SubItems.Count > 0 && !string.IsNullOrEmpty(searchBox.Text));
            openLocationMenuItem.Enabled = IsSingleItemCompleted();

            // Open-file, retry and preview share this one condition, which requires currentItem to
            // be in the Ready state.
            bool isReady = (currentItem.State == DliItem.ItemState.Ready && itemInfo.SubItems.Count >= 0);
            menuOpenFile.Enabled = isReady;
            menuRetry.Enabled = isReady;
            menuPreview.Enabled = isReady;

            invertSelectionMenuItem.Enabled = !currentItem.IsBusy;

            // Because this reuses menuRetry.Enabled, moving also needs currentItem to be Ready,
            // and no selected item may be Completed, Failed or Cancelled.
            bool canMove = menuRetry.Enabled && HasOnlyFinishedItems();
            largeIconsMenuItem.Enabled = canMove;
            menuMoveDown.Enabled = canMove;
            menuMoveUp.Enabled = canMove;

            listViewMenuItem.Enabled = (selectedCount > 0);
        }

        /// <summary>
        /// Returns false at the first selected item that is Completed, Failed or Cancelled, and
        /// true for an empty selection or when every item is in another state.
        /// </summary>
        private bool HasOnlyFinishedItems()
        {
            foreach (DliItem vi in GetSelectedVideoItems())
            {
                if (vi.State == DliItem.ItemState.Completed)
                    return false;
                if (vi.State == DliItem.ItemState.Failed)
                    return false;
                if (vi.State == DliItem.ItemState.Cancelled)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True only for exactly one selected item in the Completed state. Zero or two selected
        /// items give false.
        /// </summary>
        private bool IsSingleItemCompleted()
        {
            if (GetSelectedVideoItems().Count != 1)
                return false;
            return GetSelectedVideoItems()[0].State == DliItem.ItemState.Completed;
        }

        /// <summary>
        /// Joins the selected titles into one clipboard string. The separator is added only once s
        /// is non-empty, so titles A, B and C become A, separator, B, separator, C with no trailing
        /// separator.
        /// </summary>
        private void CopyTitlesToClipboard(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
                return;

            try
            {
                string s = "";

                foreach (DliItem vi in GetSelectedVideoItems())
                {
                    if (!string.IsNullOrEmpty(s))
                        s = s + StringLookup.N1mX7xnWqy(39844);
                    s = s + vi.Title;
                }

                Clipboard.SetText(s);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like the title copy but joins URLs, using the separator that
        /// StringLookup.N1mX7xnWqy returns for key 39852.
        /// </summary>
        private void CopyUrlsToClipboard(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
                return;

            try
            {
                string s = "";

                foreach (DliItem vi in GetSelectedVideoItems())
                {
                    if (!string.IsNullOrEmpty(s))
                        s = s + StringLookup.N1mX7xnWqy(39852);
                    s = s + vi.Url;
                }

                Clipboard.SetText(s);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens each selected URL in the browser in turn. The first item with a null or empty Url
        /// ends the whole loop, so later items are not opened. A nonzero result from
        /// OpenUrlInBrowser logs the URL between two lookup strings.
        /// </summary>
        private void OpenSelectedUrls(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
                return;

            foreach (DliItem vi in GetSelectedVideoItems())
            {
                string url = vi.Url;
                if (string.IsNullOrEmpty(url))
                    return;

                if (NetUtils.OpenUrlInBrowser(url) != 0)
                    logWriter.Error(StringLookup.N1mX7xnWqy(39860) + url + StringLookup.N1mX7xnWqy(39902));
            }
        }

        /// <summary>
        /// Exports the URL of every entry in itemInfo.SubItems, whether selected or not, with each
        /// one formatted by the lookup string for key 39930. Cancelling the dialog writes nothing,
        /// and an existing file at the chosen path is overwritten.
        /// </summary>
        private void ExportUrlList(object sender, EventArgs e)
        {
            if (exportFileDialog.ShowDialog(this) != DialogResult.OK)
                return;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < itemInfo.SubItems.Count; i++)
                sb.AppendFormat(StringLookup.N1mX7xnWqy(39930), itemInfo.SubItems[i].Url);

            StreamWriter writer = new StreamWriter(exportFileDialog.FileName);
            writer.Write(sb.ToString());
            writer.Close();

            sb.Length = 0;
            sb.Capacity = 0;
            sb = null;
        }

        /// <summary>
        /// Passes each selected URL to redownloadActionClickHandler. When no handler is set,
        /// nothing happens.
        /// </summary>
        private void InvokeUrlHandlerForItems(object sender, EventArgs e)
        {
            foreach (DliItem vi in GetSelectedVideoItems())
            {
                if (redownloadActionClickHandler != null)
                    redownloadActionClickHandler(vi.Url);
            }
        }

        /// <summary>
        /// With a selection, each selected item is removed from the active view. With none, the
        /// focused row is removed instead, and the counters are refreshed in both cases.
        /// </summary>
        private void RemoveSelectedItems(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count != 0)
            {
                foreach (DliItem selected in GetSelectedVideoItems())
                {
                    for (int i = 0; i < GetSelectedVideoItems().Count; i++)
                    {
                        if (HasLargePlaylist())
                        {
                            // The item's position in itemInfo.SubItems is used as its row index in
                            // itemListView, so this depends on the two keeping the same order.
                            int index = itemInfo.SubItems.IndexOf(GetSelectedVideoItems()[i]);
                            itemListView.Items.RemoveAt(index);
                        }
                        else
                        {
                            playlistView.Items.Remove(GetSelectedVideoItems()[i], false);
                        }
                    }
                }
            }
            else
            {
                // A value of -1 means no row has focus, and then nothing is removed.
                int focusedIndex = HasLargePlaylist() ? (itemListView.FocusedItem != null ? itemListView.FocusedItem.Index : -1) : playlistView.FocusedIndex;
                if (focusedIndex != -1)
                {
                    if (HasLargePlaylist())
                        itemListView.Items.RemoveAt(focusedIndex);
                    else
                        playlistView.Items.Remove(playlistView.Items[focusedIndex], false);
                }
            }

            UpdateVideosInfo();
            UpdateSelectAllCheckState();
        }

        /// <summary>
        /// Both views are cleared whichever one is shown. An empty SubItems list returns before any
        /// refresh.
        /// </summary>
        private void RemoveAllItems(object sender, EventArgs e)
        {
            if (itemInfo.SubItems.Count == 0)
                return;

            playlistView.Items.Clear();
            itemListView.Items.Clear();
            UpdateSelectAllCheckState();
            UpdateVideosInfo();
        }

        private void OpenFirstItemLocation(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
                return;

            OpenItemLocation(GetSelectedVideoItems()[0]);
        }

        /// <summary>
        /// Returns silently when TryGetItemInfo fails. The converted file is tried first and the
        /// downloaded file second, and if either exists its containing folder opens with the file
        /// located.
        /// </summary>
        private void OpenItemLocation(DliItem item)
        {
            DliItemInfo info;
            if (!DownloadHelpers.TryGetItemInfo(item, out info))
                return;

            string fileName = info.OutputFileNameAfterConversion;
            if (!File.Exists(fileName))
                fileName = info.OutputFileNameAfterDownloading;

            if (File.Exists(fileName))
            {
                FileUtils.OpenContainingFolder(fileName);
                return;
            }

            // When neither file exists, the item's OutputFolder is used if present, then fileName
            // if it names a directory, and finally the configured OutputFolder property.
            string folder;
            if (Directory.Exists(info.OutputFolder))
                folder = info.OutputFolder;
            else if (Directory.Exists(fileName))
                folder = fileName;
            else
                folder = propsProvider.getString(Defs.PN.OutputFolder.ToString());

            FileUtils.OpenDirectory(folder);
        }

        private void OnMenuDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Sends the Activated event to playlistView when the menu closes.
            playlistView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        private void OnAutoStartCheckedChanged(object sender, EventArgs e)
        {
            // Copies the select-all box's checked state to the items, passing false as the second
            // argument.
            SetItemsChecked(selectAllCheckBox.Checked, false);
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The SimplifiedPlaylist property picks itemListView; otherwise playlistView is the active
        /// view.
        /// </summary>
        private Control GetActiveView()
        {
            if (propsProvider.getBool(Main.PropertyNames.SimplifiedPlaylist.ToString()))
            {
                return itemListView;
            }

            return playlistView;
        }
    }
}
