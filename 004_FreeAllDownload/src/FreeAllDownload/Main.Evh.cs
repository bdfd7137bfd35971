/*
 * Handles the main window's download-list and button events. OnRowAction receives each row action
 * from the list view and dispatches it by action type to item operations such as playing,
 * starting, pausing, stopping, removing, opening a folder or showing an error. For items with
 * several streams, the format button builds a context menu of streams. Clicking a menu entry
 * stores the chosen stream id on the item info and refreshes the row's format and size text. The
 * menu's Tag carries the item info from the time the menu is built until an entry is clicked. The
 * Start and Stop All buttons set IsBusy and then process the selected items or clear the
 * downloads.
 */
using AlnoZa;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using Resource = AlnoZa.YouTubeResources.Strings;
using AlnoZa.Presets;
using AlnoZa.Controls;
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using AlnoZa.AppFxApi;

namespace FreeAllDownload {
    public partial class Main : BrareniaMain {
        #region Button events handlers
        
        #region dl2View events handlers
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnRowAction(object sender, Dl2View.RowActionEventArgs args) {
            if (BrareniaMain.Log.IsTraceEnabled) {
                BrareniaMain.Log.Trace("Custom2 Event: " + args.ActionType.ToString());
            }
            switch (args.ActionType) {
                case ListItemActionType.DoubleClick: {
                    // The order of these checks decides the action. A failed item shows its error
                    // first. A multi-item that is not still opening gets its counts updated. Only
                    // a completed item reaching the last branch opens the output folder, so a
                    // completed multi-item goes to UpdateItemCounts instead.
                    if (args.Item.State == DliItem.ItemState.Failed) {
                        HandleItemError(args.Item);
                    } else if (args.Item.IsMultiItem && args.Item.State != DliItem.ItemState.Opening) {
                        UpdateItemCounts(args.Item);
                    } else if (args.Item.State == DliItem.ItemState.Completed) {
                        OnOpenFolderClick(sender, null);
                    }
                    break;
                }
                case ListItemActionType.PlayButtonClicked: {
                    // A multi-item has no single file to play, so the click is ignored.
                    if (args.Item.IsMultiItem) {
                        break;
                    }
                    // Prefers the converted output. If that file is not on disk, it falls back to
                    // the downloaded file and starts whichever was chosen in a maximized window.
                    string fileName = (args.Item.UserData as DliItemInfo).OutputFileNameAfterConversion;
                    if (!File.Exists(fileName)) {
                        fileName = (args.Item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
                    }
                    MediaDownloader.DownloadHelpers.StartProcessMaximized(fileName);
                    break;
                }
                case ListItemActionType.StartButtonClicked: {
                    // For the DVD converter program id, while the cancel button is hidden, a row's
                    // start takes the same path as the global Start button. Otherwise the banner
                    // is shown and only this row's item is processed.
                    if (Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToDVDConverter && !cancelButton.Visible) {
                        OnStartClick(sender, null);
                        break;
                    }
                    getBannerParamsAndShowBannerInThread(100);
                    ProcessSelectedItems(args.Item);
                    break;
                }
                case ListItemActionType.StopButtonClicked: {
                    ClearDownloads(args.Item);
                    break;
                }
                case ListItemActionType.PauseButtonClicked: {
                    PauseDownloadingItems(args.Item);
                    break;
                }
                case ListItemActionType.RemoveButtonClicked: {
                    // This is the only action here that checks for a missing item. After removal,
                    // the button states and the empty-list display are refreshed.
                    if (args.Item == null) {
                        break;
                    }
                    RemoveItem(args.Item, false);
                    UpdateButtonStates();
                    UpdateEmptyState();
                    break;
                }
                case ListItemActionType.FormatButtonClicked: {
                    // For a multi-item, the format button refreshes counts instead of opening a
                    // stream menu.
                    if (args.Item.IsMultiItem) {
                        UpdateItemCounts(args.Item);
                        break;
                    }
                    DliItemInfo itemInfo;
                    // The stream menu is offered only when the item info is found, it has more
                    // than one stream def, and at least one def has a known video format. noVideo
                    // starts from the first def and is ANDed over every def, so a single video
                    // stream clears it. Otherwise the view just receives an Activated
                    // notification.
                    if (MediaDownloader.DownloadHelpers.TryGetItemInfo(args.Item, out itemInfo) && itemInfo.StreamDefs != null && itemInfo.StreamDefs.Count > 1) {
                        bool noVideo = itemInfo.StreamDefs[0].VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
                        foreach (VssHelpers.StreamDef streamDef in itemInfo.StreamDefs) {
                            noVideo &= streamDef.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
                        }
                        if (!noVideo) {
                            ShowStreamContextMenu(args.Item);
                            break;
                        }
                    }
                    itemView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
                    break;
                }
                case ListItemActionType.LearnMoreButtonClicked: {
                    HandleItemError(args.Item);
                    break;
                }
                case ListItemActionType.OutputFolderButtonClicked: {
                    OpenOutputFolder();
                    break;
                }
                case ListItemActionType.CancelOpeningClick: {
                    // Playlist parsing is stopped only if the user answers Yes.
                    DialogResult dr = MessageBoxEx.Show(this, Resource.strStopOpening, (string)GetInformationText(), MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes) {
                        StopPlaylistParsing(args.Item);
                    }
                    break;
                }
                case ListItemActionType.TitleChanged: {
                    // Renaming a multi-item starts downloading its entries as single files into
                    // the current output folder.
                    if (args.Item.IsMultiItem) {
                        DownloadAsSinglefiles(args.Item, getOutputFolder());
                    }
                    break;
                }
                case ListItemActionType.DoubleClickCtrl: {
                    string url = args.Item.Url;
                    // Ctrl+double-click opens the item's URL in the browser and skips empty URLs.
                    // A nonzero return from OpenUrlInBrowser is logged as a failure.
                    if (!string.IsNullOrEmpty(url) && NetUtils.OpenUrlInBrowser(url) != 0) {
                        BrareniaMain.Log.Error("Open url '" + url + "' in browser failed");
                    }
                    break;
                }
            }
        }
        #endregion dl2View events handlers
        
        #region context menu events handlers
        /// <summary>
        /// Only playlist items with an existing parser are stopped. Any exception from Stop is
        /// caught so this UI handler does not throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void StopPlaylistParsing(DliItem item) {
            if (item.Kind == DliItem.ItemKind.Playlist && playlistParser != null) {
                try {
                    playlistParser.Stop();
                } catch (Exception ex) {
                    ex.ToString();
                }
            }
        }
        /// <summary>
        /// Rebuilds the shared TrayContextMenu from scratch for one item. The menu's Tag holds the
        /// info so OnStreamMenuItemClick can find it, each stream entry's Tag holds its StreamDef,
        /// and the entry equal to the selected format is checked. Labels include the best audio
        /// stream's size, or 0 when there is none. Quality and support entries follow after
        /// separators.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void BuildStreamMenu(DliItemInfo info) {
            TrayContextMenu.Items.Clear();
            TrayContextMenu.Tag = info;
            VssHelpers.StreamDef selectedFormat = info.GetSelectedFormat();
            VssHelpers.StreamDef bestAudio = info.GetBestAudioStream();
            ulong audioSize = bestAudio != null ? bestAudio.Size : 0;
            foreach (VssHelpers.StreamDef se in info.StreamDefs) {
                ToolStripMenuItem mi = new ToolStripMenuItem(VssHelpers.StreamDefToLongString(se, audioSize));
                mi.Click += new EventHandler(OnStreamMenuItemClick);
                mi.Tag = se;
                if (selectedFormat.Equals(se)) {
                    mi.Checked = true;
                }
                TrayContextMenu.Items.Add(mi);
            }
            TrayContextMenu.Items.Add(new ToolStripSeparator());
            TrayContextMenu.Items.Add(QualityMenuItem);
            TrayContextMenu.Items.Add(new ToolStripSeparator());
            TrayContextMenu.Items.Add(SupportMenuItem);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnStreamMenuItemClick(object sender, EventArgs e) {
            // Both the menu's Tag and the clicked entry's Tag must be set before the stream id is
            // passed to UpdateItemSizeInfo.
            DliItemInfo itemInfo = TrayContextMenu.Tag as DliItemInfo;
            if (itemInfo != null) {
                if (sender is ToolStripMenuItem menuItem && menuItem.Tag != null) {
                    ulong streamId = (menuItem.Tag as VssHelpers.StreamDef).Id;
                    UpdateItemSizeInfo(itemInfo, streamId);
                }
            }
        }
        /// <summary>
        /// Applies a new stream selection only if the item is still found in the list and is not in
        /// progress. Otherwise both the info and the row stay unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void UpdateItemSizeInfo(DliItemInfo info, ulong fileId) {
            if (BrareniaMain.Log.IsDebugEnabled) {
                BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(14154));
            }
            DliItem item;
            if (!TryLocateItemById(info.Id, out item)) {
                return;
            }
            VssHelpers.StreamDef bestAudio = info.GetBestAudioStream();
            ulong audioSize = bestAudio != null ? bestAudio.Size : 0;
            if (MediaDownloader.DownloadHelpers.IsItemInProgress(item)) {
                return;
            }
            // This must be set before the next two lines, because both read GetSelectedFormat and
            // so pick up the new stream.
            info.SelectedItemFileId = fileId;
            item.SelectedFormat = VssHelpers.StreamDefToLongString(info.GetSelectedFormat(), audioSize);
            item.EstimatedSize = VssHelpers.GetStreamSizeStr(info.GetSelectedFormat(), audioSize);
            if (BrareniaMain.Log.IsDebugEnabled) {
                BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(14232));
            }
        }
        #endregion context menu events handlers

        #region other events handlers
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnStartClick(object sender, EventArgs e) {
            if (BrareniaMain.Log.IsDebugEnabled) {
                BrareniaMain.Log.Debug("Form Activated Event");
            }
            bool cancelRequested;
            // A pending cancel request aborts the start. Otherwise the window is marked busy, the
            // banner is shown and the selected items are processed.
            IsCancelRequested(out cancelRequested);
            if (cancelRequested) {
                return;
            }
            IsBusy = true;
            getBannerParamsAndShowBannerInThread(100);
            ProcessSelectedItems(null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnPasteLinksClick(object sender, System.EventArgs e) {
            // Pasting happens only when the paste button is enabled and the clipboard holds text.
            // The whole text goes to AddUrls with fixed flags.
            if (IsButtonEnabled(PasteButton)) {
                if (ClipboardHasText()) {
                    string text = (string)GetClipboardText();
                    AddUrls(text, false, false, true, false, false);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnStopAllClick(object sender, System.EventArgs e) {
            if (BrareniaMain.Log.IsDebugEnabled) {
                BrareniaMain.Log.Debug("Form Deactivated Event");
            }
            // Clears the busy flag and resets the progress indicator before clearing downloads,
            // passing null instead of a single row's item.
            IsBusy = false;
            changeProgressState(UIProgressState.NoProgress);
            ClearDownloads(null);
        }
        /// <summary>
        /// Concatenates the parts as given, with nothing added between first and second. One
        /// string-table entry goes between second and third and another goes after third. For
        /// example, ("a", "b", "c") yields "ab", the first table string, "c", then the second table
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string JoinPathParts(string first, string second, string third) {
            return first + second + StringTable.StringResources2.GetString(14310) + third + StringTable.StringResources2.GetString(14316);
        }
        #endregion other events handlers
        #endregion Button events handlers
    }
}
