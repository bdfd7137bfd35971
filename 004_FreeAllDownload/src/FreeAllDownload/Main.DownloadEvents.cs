/*
 * Receives callbacks from the video download helper and applies them to the download list, and
 * also parses URL lists out of query-style text. Each callback handler first checks whether it
 * runs off the UI thread, and if so re-posts itself through Invoke with the same arguments and
 * returns, so all item changes happen on the UI thread. The handler then resolves its item, and
 * for playlists its sub-item, by id, and returns quietly if the lookup fails. Detection fills in
 * metadata and a preset and marks items Ready. Progress and speed events update the state and
 * progress shown, and playlist completion recomputes duration and estimated size.
 */
using System;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using System.Collections.Generic;
using AlnoZa.Utils;
using AlnoZa.Controls;
using System.Windows.Forms;
using AlnoZa.Resources;
using System.Xml.Serialization;
using static AlnoZa.Utils.VssHelpers;
using AlnoZa.DialogForms;
using Newtonsoft.Json;
using System.Diagnostics.Contracts;
using AlnoZa.VideoUtils;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;



namespace FreeAllDownload
{
    public partial class Main:BrareniaMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TryParseUrls(string text, out IList<string> urls)
        {
            // Splits on the url markers and drops empty pieces, so "app?url=a&url=&url=b" gives
            // "app", "a" and "b"; any text before the first marker is kept as a piece too.
            string[] parts = null;
            string url = null;
            urls = new List<string>();
            parts = text.Split(new string[] { "&urls=", "&url=", "?urls=", "?url=" }, System.StringSplitOptions.RemoveEmptyEntries);
            // False is returned only when splitting leaves nothing; a list whose pieces all decode
            // to empty text still returns true with no urls.
            if (parts.Length <= 0)
            {
                return false;
            }

            for (int index = 0; index < parts.Length; index++)
            {
                url = (string)DecodeUrl(parts[index]);
                if (IsTextEmpty(url))
                {
                    continue;
                }

                urls.Add(url);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleDetectCompleted(ulong itemId, ulong subItemId, object data)
        {
            VideoDownloadHelper.OnDetectCompletedEventHandler handler = null;
            DliItem item, subItem, detected;
            DliItemInfo info;
            TestResult result;
            if (IsInvokeRequired(this))
            {
                handler = new VideoDownloadHelper.OnDetectCompletedEventHandler(this.HandleDetectCompleted);
                this.Invoke(handler, new object[] { itemId, subItemId, data });
                return;
            }

            // The cast runs before the null check; a null data simply casts to null and the check
            // below returns.
            detected = (DliItem)data;
            if (!TryFindItemAndSubItem(itemId, subItemId, out item, out subItem))
            {
                return;
            }

            if (data == null)
            {
                return;
            }

            WriteExtraDebugLogDBG("UpdateItemList after complete", item);

            info = item.UserData as DliItemInfo;
            // A playlist updates only the reported sub-item, while a single video updates the item
            // itself and may start its download.
            if (item.IsMultiItem)
            {
                if (subItem != null)
                {
                    subItem.Duration = detected.Duration;
                    if (subItem.Thumbnail == null && detected.Thumbnail != null)
                    {
                        subItem.Thumbnail = detected.Thumbnail;
                    }

                    if (!IsTextEmpty(detected.ThumbnailUrl))
                    {
                        subItem.ThumbnailUrl = detected.ThumbnailUrl;
                        SaveThumbnailToTemp(subItem);
                    }

                    subItem.Title = detected.Title;
                    subItem.User = detected.User;
                    subItem.State = AlnoZa.Utils.DliItem.ItemState.Ready;
                    // Playlist entries take their preset from the playlist's default format rather
                    // than from the global desired quality setting used for single items.
                    MediaDownloader.DownloadHelpers.AssignPresetToItem(presets.Presets, info.DefaultFormatForPlaylist, subItem, GetProvider().getBool(PropertyNames.PreferMP4.ToString()));
                    // The parent's duration is refreshed from the selected videos' total after
                    // every sub-item, so it grows as entries are detected.
                    item.Duration = (int)info.SelectedVideosDuration;

                    if (!CommandLineHelper.AutoDownload)
                    {
                        WriteTestLog(subItem, TestResult.DetectionSuccess, false);
                    }

                    // Only the last entry in SubItems marks the playlist ready; entries detected
                    // out of order do not set the flag early.
                    if (info.SubItems.IndexOf(subItem) == info.SubItems.Count - 1)
                    {
                        info.ItemsReadyToDownload = true;
                    }

                    MediaDownloader.DownloadHelpers.UpdateEstimatedSize(item, true);
                }
            }
            else
            {
                item.Duration = detected.Duration;
                item.ThumbnailUrl = detected.ThumbnailUrl;
                if (item.Thumbnail == null && detected.Thumbnail != null)
                {
                    item.Thumbnail = detected.Thumbnail;
                }

                item.Title = detected.Title;
                item.User = detected.User;
                if (!IsTextEmpty(detected.YTArtworkPath))
                {
                    item.YTArtworkPath = detected.YTArtworkPath;
                }

                info.InfoDetectedSuccessfully = true;
                MediaDownloader.DownloadHelpers.AssignPresetToItem(presets.Presets, GetProvider().getInt(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString()), item, GetProvider().getBool(PropertyNames.PreferMP4.ToString()));
                // Stream definitions come from the detected item's own info object, which must be
                // a DliItemInfo, and are sorted with the active theme before use.
                info.StreamDefs = (detected.UserData as DliItemInfo).StreamDefs;
                info.StreamDefs.Sort(ActiveTheme);
                info.OutputFolder = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
                item.State = AlnoZa.Utils.DliItem.ItemState.Ready;

                RefreshStartupState();
                UpdateEmptyState();
                getBannerParamsAndShowBannerInThread(3000);

                // The download starts at once if the AutoDownload setting is on, if the command
                // line asked for auto download and supplied urls or a urls file, or if a download
                // is already busy.
                if (GetProvider().getBool(PropertyNames.AutoDownload.ToString())
                    || (CommandLineHelper.AutoDownload && (!IsTextEmpty(CommandLineHelper.Urls) || !IsTextEmpty(CommandLineHelper.UrlsFilePath)))
                    || IsBusy)
                {
                    insert(item);
                    ProcessSelectedItems(item);
                }
            }

            // The final test log runs once per item: always for a single video, and for a playlist
            // only when the reported sub-item is the last in the list.
            if (!CommandLineHelper.AutoDownload
                && (!item.IsMultiItem || info.SubItems.IndexOf(subItem) == info.SubItems.Count - 1))
            {
                result = item.IsMultiItem ? TestResult.PlaylistDetectionSuccess : TestResult.Success;

                // When the url should be removed after processing, the log records success only if
                // the removal did not throw.
                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    try
                    {
                        RemoveItems(new System.Collections.Generic.List<DliItem> { item });
                        WriteTestLog(item, result, true);
                    }
                    catch (Exception)
                    {
                        WriteTestLog(item, result, false);
                    }
                }
                else
                {
                    WriteTestLog(item, result, true);
                }

                // With the exit flag set, the application closes only after the last active item
                // is done.
                if (!HasActiveItems() && CommandLineHelper.Exit)
                {
                    ExitApplication();
                }
            }

            // A dummy extender gets no size update; any other extender is told the new estimated
            // download size in megabytes.
            if (this.m_pExtender is AlnoZa.AppFxApi.DummyExtender)
            {
                return;
            }

            this.m_pExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleDownloadProgress(ulong itemId, ulong subItemId, object data)
        {
            VideoDownloadHelper.OnProgressEventHandler handler = null;
            if (IsInvokeRequired(this))
            {
                handler = new VideoDownloadHelper.OnProgressEventHandler(this.HandleDownloadProgress);
                this.Invoke(handler, new object[] { itemId, subItemId, data });
                return;
            }

            double progress = 0d;
            double speed = 0d;
            float totalProgress;
            DliItem item, subItem;
            // A DownloadProgressData carries both progress and speed, with speed divided by 1024,
            // so 2048 becomes 2; any other data must be a boxed double holding progress alone.
            if (data is DownloadProgressData)
            {
                progress = (data as DownloadProgressData).dProgress;
                speed = (data as DownloadProgressData).dSpeed / 1024d;
            }
            else
            {
                progress = (double)data;
            }

            // Only values in the range (0, 100] are used: 0 and anything above 100 are dropped,
            // while exactly 100 is applied.
            if (progress <= 0d || progress > 100d)
            {
                return;
            }

            // Progress is ignored entirely while the action button is shown.
            if (IsControlShown(this.ActionButton))
            {
                return;
            }

            if (!TryFindItemAndSubItem(itemId, subItemId, out item, out subItem))
            {
                return;
            }

            if (item.IsMultiItem && subItem != null)
            {
                // A paused sub-item keeps its paused state and old progress, so late progress
                // events cannot resume it in the list.
                if (subItem.State != AlnoZa.Utils.DliItem.ItemState.Paused)
                {
                    subItem.State = AlnoZa.Utils.DliItem.ItemState.Downloading;
                    subItem.Progress = (float)progress;
                    // A speed of zero, including the plain-double case, leaves the last known
                    // speed in place.
                    if (speed > 0d)
                    {
                        (subItem.UserData as DliItemInfo).DownloadSpeed = speed;
                    }

                    // The playlist's total percent is recomputed from all sub-items, with the
                    // conversion setting passed in, and is mirrored into Status as plain text.
                    totalProgress = MediaDownloader.DownloadHelpers.GetProgressPercent(item, GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()));
                    item.Progress = totalProgress;
                    item.Status = string.Format("{0}", totalProgress);
                    item.State = AlnoZa.Utils.DliItem.ItemState.Processing;
                }
            }
            else if (!item.IsMultiItem && item.State != AlnoZa.Utils.DliItem.ItemState.Paused)
            {
                item.State = AlnoZa.Utils.DliItem.ItemState.Downloading;
                item.Progress = (float)progress;
                if (speed > 0d)
                {
                    (item.UserData as DliItemInfo).DownloadSpeed = speed;
                }
            }

            // The progress display is refreshed whenever the item was found, even if a paused item
            // skipped the updates above.
            UpdateProgress(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleCalcDownloadSpeed(ulong itemId, ulong subItemId, double speed)
        {
            VideoDownloadHelper.OnCalcDownloadSpeedEventHandler handler = null;
            DliItem item, subItem;
            DliItemInfo subItemInfo, itemInfo;
            if (IsInvokeRequired(this))
            {
                handler = new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(this.HandleCalcDownloadSpeed);
                this.Invoke(handler, new object[] { itemId, subItemId, speed });
                return;
            }

            if (!TryFindItemAndSubItem(itemId, subItemId, out item, out subItem))
            {
                return;
            }

            // A playlist event with a sub-item sets that sub-item's speed; one without a sub-item
            // is ignored; a single video sets its own speed, with zero stored as-is, unlike the
            // progress handler.
            if (item.IsMultiItem && subItem != null)
            {
                subItemInfo = subItem.UserData as DliItemInfo;
                subItemInfo.DownloadSpeed = speed;
                return;
            }

            if (item.IsMultiItem)
            {
                return;
            }

            itemInfo = item.UserData as DliItemInfo;
            itemInfo.DownloadSpeed = speed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessPlaylistCompletion(ulong itemId)
        {
            VideoDownloadHelper.OnPlaylistCompletedEventHandler handler = null;
            DliItem item;
            if (IsInvokeRequired(this))
            {
                handler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(this.ProcessPlaylistCompletion);
                this.Invoke(handler, new object[] { itemId });
                return;
            }

            // Unknown ids and non-playlist items are ignored, because only playlists have a
            // selected-videos duration to roll up.
            if (!TryLocateItemById(itemId, out item))
            {
                return;
            }

            if (!item.IsMultiItem)
            {
                return;
            }

            // Duration, readiness and estimated size are set together so the list shows a
            // consistent playlist once all entries are listed.
            item.Duration = (int)(item.UserData as DliItemInfo).SelectedVideosDuration;
            (item.UserData as DliItemInfo).ItemsReadyToDownload = true;
            MediaDownloader.DownloadHelpers.UpdateEstimatedSize(item, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleSubPlaylistCompleted(ulong itemId)
        {
            VideoDownloadHelper.OnPlaylistCompletedEventHandler handler = null;
            DliItem item;
            if (IsInvokeRequired(this))
            {
                handler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(this.HandleSubPlaylistCompleted);
                this.Invoke(handler, new object[] { itemId });
                return;
            }

            if (!TryLocateItemById(itemId, out item))
            {
                return;
            }

            if (!item.IsMultiItem)
            {
                return;
            }

            // The same roll-up as the full playlist completion is applied for a nested playlist.
            item.Duration = (int)(item.UserData as DliItemInfo).SelectedVideosDuration;
            (item.UserData as DliItemInfo).ItemsReadyToDownload = true;
            MediaDownloader.DownloadHelpers.UpdateEstimatedSize(item, true);

            // The playlist joins the completed items only once no sub-items remain pending;
            // otherwise it waits for later events.
            if (!HasPendingSubItems(item))
            {
                AddCompletedItem(item);
            }
        }
    }
}
