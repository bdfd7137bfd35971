/*
 * Keeps download items and their checked sub-items moving between Ready, Enqueued, Processing,
 * Downloading and Paused, and asks a download helper to pause or resume the transfers. QueueItem
 * first calls HasEnoughDiskSpace; on a shortage it stops there, otherwise it enqueues and starts a
 * ready item or resumes a paused one, then records the item in PendingItems. To pause, ApplyPause
 * marks the target Paused and PauseDownload asks the helper, cascading through PauseSubItems only
 * when the helper returns zero. To resume, StartDownload marks the target Downloading and
 * ResumeDownload asks the helper, then runs RequeueItem whatever the helper returned. All state
 * lives on the DliItem objects and on the info that DownloadHelpers.TryGetItemInfo returns for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.Presets;
using MediaDownloader;
using FreeAllDownload.Properties;

namespace FreeAllDownload
{
    public partial class Main
	{
        #region -- Check free space --
        /// <summary>
        /// Checks whether the output drive has more free space than the selected videos need.
        /// With no item, the sizes of all unfinished items in the list are summed.
        /// </summary>
        private bool HasEnoughDiskSpace(DliItem item, out ulong selectedVideosSize)
        {
            // Declared outside the branches so the folder choice below can use a single item's
            // info; after the list-wide loop it may hold the last info found, but that path
            // ignores it because item is null.
            DliItemInfo dli = null;
            selectedVideosSize = 0;

            // For the list-wide sum, items that are Completed, Failed or Cancelled are skipped,
            // and items without info add nothing. Example: one Completed item of 500 and two Ready
            // items of 100 and 200 give a sum of 300.
            if (item == null)
            {
                foreach (DliItem subItem in itemView.Items)
                {
                    if (subItem.State == DliItem.ItemState.Completed)
                        continue;
                    if (subItem.State == DliItem.ItemState.Failed)
                        continue;
                    if (subItem.State == DliItem.ItemState.Cancelled)
                        continue;

                    if (DownloadHelpers.TryGetItemInfo(subItem, out dli))
                    {
                        selectedVideosSize = selectedVideosSize + dli.SelectedVideosSize;
                    }
                }
            }
            else
            {
                if (!DownloadHelpers.TryGetItemInfo(item, out dli))
                {
                    // A single item without info counts as having enough space, so QueueItem goes
                    // on to queue it.
                    return true;
                }
                selectedVideosSize = dli.SelectedVideosSize;
            }

            ulong freeOutputFolderSpace;
            // A single item is measured on the drive of its own output folder; the list-wide sum
            // is measured on the folder currently set.
            if (item != null && dli != null)
            {
                freeOutputFolderSpace = FileUtils.GetFreeSpaceOnDriveEx(dli.OutputFolder);
            }
            else
            {
                freeOutputFolderSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }

            // Zero free space is treated as an unusable output folder. For the list-wide sum the
            // setting is reset to the default folder and the space is measured again there, so the
            // check and the later message refer to the default folder. A single item keeps the
            // measurement of its own output folder.
            if (freeOutputFolderSpace == 0 && item == null)
            {
                GetProvider().set(Defs.PN.OutputFolder.ToString(), defaultOutputFolder);

                freeOutputFolderSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }
            // The comparison is strict, so equal values fail. Example: 300 free and 300 needed
            // returns false.
            return freeOutputFolderSpace > selectedVideosSize;
        }
        #endregion -- Check free space --

        private bool ShouldProcessInfo(DliItemInfo item)
        {
            return true;
        }

        #region -- DliItem (Queue) --
        private void QueueItem(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17074));

            ulong selectedVideosSize;
            // On a shortage the user is warned and the item is cleared; it is neither queued nor
            // added to PendingItems.
            if (!HasEnoughDiskSpace(item, out selectedVideosSize))
            {
                // The size shown is the sum or the single item's need, as filled in by
                // HasEnoughDiskSpace. The folder shown is the current setting, even when a single
                // item was measured on its own output folder.
                MessageBox.Show(
                    string.Format(
                        Resources.downloadingManager_SpaceNotEnuogh.Replace(StringLookup.GetString(17108), StringLookup.GetString(17116)),
                        DownloadHelpers.FormatFileSize(selectedVideosSize, false),
                        FileUtils.AddSlashToPath(getOutputFolder())),
                    msgBoxCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);

                ClearDownloads(item);
                return;
            }

            // Items in PreReady or Ready are marked Enqueued and passed to QueueDownload with
            // false, and Paused items are resumed. Items in any other state change nothing here
            // but still reach the lines below.
            if ((item.State == DliItem.ItemState.PreReady)
                || (item.State == DliItem.ItemState.Ready))
            {
                EnqueueItem(item);
                QueueDownload(item, false);
            }
            else if (item.State == DliItem.ItemState.Paused)
            {
                ResumePausedDownloads(item);
            }

            // Every item that passed the space check is added and has its progress updated,
            // whatever its state.
            PendingItems.Add(item);
            UpdateConversionProgress(item);
        }

        /// <summary>
        /// Marks the item Enqueued. For a multi-item with info and sub-items, only checked
        /// sub-items in Ready become Enqueued. Checked sub-items in other states keep their state,
        /// and unchecked ones are left alone.
        /// </summary>
        private void EnqueueItem(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17122));

            item.State = DliItem.ItemState.Enqueued;

            if (item.IsMultiItem)
            {
                DliItemInfo dli;
                if (DownloadHelpers.TryGetItemInfo(item, out dli))
                {
                    if (dli.SubItems != null)
                    {
                        foreach (DliItem subItem in dli.CheckedSubItems)
                        {
                            if (subItem.State == DliItem.ItemState.Ready)
                            {
                                subItem.State = DliItem.ItemState.Enqueued;
                            }
                        }
                    }
                }
            }
        }
        #endregion -- DliItem (Queue) --

        #region -- DliItem (Pause) --
        private void PauseDownload(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17182));

            int result = CreateDownloadHelper().PauseItem(item);
            // Only a zero result leads to PauseSubItems. Any other result leaves the states as the
            // caller set them.
            if (result == 0)
            {
                PauseSubItems(item);
            }
        }

        private void ApplyPause(DliItem item, ulong subItemId)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17234));

            DliItemInfo dli;
            // A positive id on a multi-item with info targets that one sub-item and returns even
            // when the id is not found. An id of zero, or an item that fails these tests, falls
            // through to the item itself.
            if (subItemId > 0 && DownloadHelpers.TryGetItemInfo(item, out dli) && item.IsMultiItem)
            {
                DliItem subItem;
                if (DownloadHelpers.FindItemById(subItemId, dli.SubItems, out subItem))
                {
                    if (subItem.State == DliItem.ItemState.Downloading)
                    {
                        // The state is set before PauseDownload, so PauseSubItems finds it already
                        // Paused and leaves it as is. Only Downloading targets are paused.
                        subItem.State = DliItem.ItemState.Paused;
                        PauseDownload(subItem);
                    }
                }
                return;
            }

            if (item.State == DliItem.ItemState.Downloading)
            {
                item.State = DliItem.ItemState.Paused;
                PauseDownload(item);
            }
        }

        private void PauseSubItems(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17300));

            if ((item.State == DliItem.ItemState.Downloading)
                || (item.State == DliItem.ItemState.Processing)
                || (item.State == DliItem.ItemState.Enqueued))
            {
                item.State = DliItem.ItemState.Paused;
            }

            // Video items have no sub-items to cascade to, so the work ends after their own state.
            if (item.Kind == DliItem.ItemKind.Video)
                return;

            DliItemInfo dli;
            if (!DownloadHelpers.TryGetItemInfo(item, out dli))
                return;

            if (dli.SubItems != null)
            {
                foreach (DliItem subItem in dli.CheckedSubItems)
                {
                    // Checked sub-items that were Downloading become Paused. Those still waiting
                    // in Enqueued go back to Ready rather than Paused. Sub-items in other states
                    // are untouched.
                    if (subItem.State == DliItem.ItemState.Downloading)
                    {
                        subItem.State = DliItem.ItemState.Paused;
                    }
                    else if (subItem.State == DliItem.ItemState.Enqueued)
                    {
                        subItem.State = DliItem.ItemState.Ready;
                    }
                }
            }
        }
        #endregion -- DliItem (Pause) --

        #region -- DliItem (Resume) --
        private void ResumeDownload(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17354));

            int result = CreateDownloadHelper().ResumeItem(item);
            // Requeueing runs whatever ResumeItem returned; a nonzero result is only logged.
            RequeueItem(item);

            if (result != 0)
            {
                Log.Debug(StringLookup.GetString(17408) + result);
            }
        }

        private void StartDownload(DliItem item, ulong subItemId)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17458));

            DliItemInfo dli;
            // Follows the same targeting as ApplyPause, but only Paused targets become Downloading
            // and are resumed.
            if (subItemId > 0 && DownloadHelpers.TryGetItemInfo(item, out dli) && item.IsMultiItem)
            {
                DliItem subItem;
                if (DownloadHelpers.FindItemById(subItemId, dli.SubItems, out subItem))
                {
                    if (subItem.State == DliItem.ItemState.Paused)
                    {
                        subItem.State = DliItem.ItemState.Downloading;
                        ResumeDownload(subItem);
                    }
                }
                return;
            }

            if (item.State == DliItem.ItemState.Paused)
            {
                item.State = DliItem.ItemState.Downloading;
                ResumeDownload(item);
            }
        }

        private void RequeueItem(DliItem item)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringLookup.GetString(17526));

            // For a video, Paused becomes Downloading and Ready becomes Enqueued. Other states are
            // kept.
            if (item.Kind == DliItem.ItemKind.Video)
            {
                if (item.State == DliItem.ItemState.Paused)
                {
                    item.State = DliItem.ItemState.Downloading;
                }
                else if (item.State == DliItem.ItemState.Ready)
                {
                    item.State = DliItem.ItemState.Enqueued;
                }
                return;
            }

            // A non-video item is set to Processing before its info is looked up, so it keeps
            // Processing even when no info is found.
            item.State = DliItem.ItemState.Processing;

            DliItemInfo dli;
            if (!DownloadHelpers.TryGetItemInfo(item, out dli))
                return;

            if (dli.SubItems != null)
            {
                foreach (DliItem subItem in dli.CheckedSubItems)
                {
                    // Reverses PauseSubItems for checked sub-items: Paused becomes Downloading
                    // again, and Ready, including sub-items that a pause moved back from Enqueued,
                    // becomes Enqueued.
                    if (subItem.State == DliItem.ItemState.Paused)
                    {
                        subItem.State = DliItem.ItemState.Downloading;
                    }
                    else if (subItem.State == DliItem.ItemState.Ready)
                    {
                        subItem.State = DliItem.ItemState.Enqueued;
                    }
                }
            }
        }
        #endregion -- DliItem (Resume) --
	}
}
