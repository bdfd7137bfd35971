/*
 * Runs a download session over the rows of the main item list: starting it, queuing items,
 * numbering output files, cancelling, pausing and resuming. ProcessSelectedItems checks the proxy,
 * numbers output files and queues either one item or every eligible row with the download helper,
 * checking disk space first. It then blocks system sleep and sets IsSessionRunning. ClearDownloads
 * reverses this: it drops helper and converter tasks, deletes partial output files, resets
 * progress and allows sleep again once the cancel button is hidden. Output numbering continues
 * from SavedHeight under a lock on PendingSelection, so separate calls keep counting on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Utils;
using MediaDownloader;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Starts processing one item, or every eligible row when item is null; resets the retry
        /// limit and refreshes menus and buttons at the end.
        /// </summary>
        private void ProcessSelectedItems(DliItem item)
        {
            BrareniaMain.Log.Info(StringTable.StringResources2.N1mX7xnWqy(12052));
            // The proxy is checked and applied only when authentication is required; a failed
            // check ends the call before anything is numbered or queued.
            if (bAuthRequired)
            {
                if (!CheckProxy(false))
                    return;

                UpdateProxySettings();
            }
            LogItems(StringTable.StringResources2.N1mX7xnWqy(12090), item);
            LogCurrentPreset();

            List<DliItem> list = new List<DliItem>();
            // Numbering covers all Ready and PreReady rows before anything is queued, even when a
            // single item is passed in.
            AssignOutputIndexes();
            if (GetProvider().getBool(Defs.PN.TagsEditingEnabled.ToString()))
            {
                AssignTrackNumbers();
            }

            if (item != null)
            {
                // A rejected single item ends the call here, so sleep is not blocked and the
                // buttons are not refreshed.
                if (!CanProcessItem(item, true))
                    return;

                QueueItem(item);
            }
            else
            {
                // flag records whether any row was enqueued; the disk space check and the queuing
                // below run only in that case.
                bool flag = false;
                foreach (DliItem current in itemView.Items)
                {
                    // A paused row is continued, as QueueItem does, not started again.
                    if (current.State == DliItem.ItemState.Paused)
                    {
                        ResumePausedDownloads(current);
                    }
                    else if (CanProcessItem(current, false))
                    {
                        EnqueueItem(current);
                        flag = true;
                        PendingItems.Add(current);
                        UpdateConversionProgress(current);
                        list.Add(current);
                    }
                }
                if (flag)
                {
                    ulong num;
                    // num receives a size that the message shows, formatted, together with the
                    // root of the output folder.
                    if (!HasEnoughDiskSpace(null, out num))
                    {
                        string text1 = (string)FormatTwoValues(ReplaceText(Properties.Resources.downloadingManager_SpaceNotEnuogh, StringTable.StringResources2.N1mX7xnWqy(12110), StringTable.StringResources2.N1mX7xnWqy(12118)), DownloadHelpers.FormatFileSize(num, false), Path.GetPathRoot(getOutputFolder()));
                        MessageBox.Show(text1, (string)GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // Cancels the whole session, including the rows enqueued above, and sets
                        // IsSessionRunning from the cancel button's visibility.
                        ClearDownloads(null);
                        return;
                    }
                    // Tasks are handed to the helper while setSystemProxyLocker is held, so this
                    // does not overlap other code that locks the same object.
                    lock (setSystemProxyLocker)
                    {
                        if (list.Count > 0)
                        {
                            foreach (DliItem current2 in list)
                            {
                                QueueDownload(current2, false);
                            }
                        }
                    }
                }
            }

            // Sleep is only blocked when IsSessionRunning is false; IsSessionRunning is then set to
            // true, so a second call does not block it again.
            if (!IsSessionRunning)
            {
                int state = SysUtils.DeactivateSystemSleep();
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12124) + state);
            }
            IsSessionRunning = true;
            // Each start restores the retry limit to 3.
            RetryLimit = 3;
            UpdateMenuStates();
            UpdateButtonStates();
            BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12192));
        }

        private void QueueDownload(DliItem e, bool m = false)
        {
            // Adds the item to the download helper's task list in Download mode.
            CreateDownloadHelper().AddTask(e, VideoDownloadHelper.Mode.Download, -1);
        }

        /// <summary>
        /// Gives each unnumbered Ready or PreReady row a file name index, continuing from
        /// SavedHeight. Example: SavedHeight 5, a single row A at the bottom and a multi row B
        /// above it with 3 checked videos, no separate enumeration: A gets 5, B gets 6, the counter
        /// moves to 9, B's sub-items get 0, 1, 2, and 9 is saved.
        /// </summary>
        private void AssignOutputIndexes()
        {
            lock (PendingSelection)
            {
                if (!GetProvider().getBool(PropertyNames.EnumerateOutputFileNames.ToString()))
                {
                    return;
                }
                int num = SavedHeight;
                // Rows are visited from the last to the first, so lower rows receive smaller
                // numbers.
                for (int i = itemView.Items.Count - 1; i >= 0; i--)
                {
                    DliItem m = itemView.Items[i];
                    if (m.State == DliItem.ItemState.Ready || m.State == DliItem.ItemState.PreReady)
                    {
                        DliItemInfo dliItemInfo = m.UserData as DliItemInfo;
                        // A positive index means the row is already numbered; it keeps its index
                        // and does not advance the counter.
                        if (dliItemInfo.IndexToAddToFileName <= 0)
                        {
                            if (m.IsMultiItem)
                            {
                                // With separate enumeration a multi row gets 1 and uses no global
                                // numbers; otherwise it takes num and reserves one number for each
                                // checked video.
                                if (GetProvider().getBool(PropertyNames.SeparateEnumeration.ToString()))
                                {
                                    dliItemInfo.IndexToAddToFileName = 1;
                                }
                                else
                                {
                                    dliItemInfo.IndexToAddToFileName = num;
                                    num += m.CheckedVideoCount;
                                }
                                using (List<DliItem>.Enumerator enumerator = dliItemInfo.CheckedSubItems.GetEnumerator())
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        // Sub-items get their zero-based position among the
                                        // checked sub-items, or the mirrored position when reverse
                                        // enumeration is on: with 3 sub-items, 0, 1, 2 become 2,
                                        // 1, 0.
                                        DliItem current = enumerator.Current;
                                        (current.UserData as DliItemInfo).IndexToAddToFileName = (GetProvider().getBool(PropertyNames.ReverseEnumeration.ToString()) ? (dliItemInfo.CheckedSubItems.Count - dliItemInfo.CheckedSubItems.IndexOf(current) - 1) : dliItemInfo.CheckedSubItems.IndexOf(current));
                                    }
                                    // Moves to the next row so the multi row does not also take
                                    // num++ below.
                                    continue;
                                }
                            }
                            dliItemInfo.IndexToAddToFileName = num++;
                        }
                    }
                }
                // Stores the counter so the next call continues numbering after the values given
                // here.
                SavedHeight = num;
            }
        }

        /// <summary>
        /// Numbers one item with the same counter and rules, but without the state and
        /// already-numbered checks, so an item that already has an index gets a new one.
        /// </summary>
        private void AssignOutputIndex(DliItem e)
        {
            lock (PendingSelection)
            {
                if (!GetProvider().getBool(PropertyNames.EnumerateOutputFileNames.ToString()))
                {
                    return;
                }
                int num = SavedHeight;
                DliItemInfo dliItemInfo = e.UserData as DliItemInfo;
                if (e.IsMultiItem)
                {
                    if (GetProvider().getBool(PropertyNames.SeparateEnumeration.ToString()))
                    {
                        dliItemInfo.IndexToAddToFileName = 1;
                    }
                    else
                    {
                        dliItemInfo.IndexToAddToFileName = num;
                        num += e.CheckedVideoCount;
                    }
                    // Sub-items get ascending zero-based positions here; the reverse enumeration
                    // setting is not read in this method.
                    using (List<DliItem>.Enumerator enumerator = dliItemInfo.CheckedSubItems.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            DliItem current = enumerator.Current;
                            (current.UserData as DliItemInfo).IndexToAddToFileName = dliItemInfo.CheckedSubItems.IndexOf(current);
                        }
                    }
                }
                else
                {
                    dliItemInfo.IndexToAddToFileName = num++;
                }
                SavedHeight = num;
            }
        }

        /// <summary>
        /// Cancels one item, or the whole session when e is null, then updates controls and the
        /// sleep state.
        /// </summary>
        private void ClearDownloads(DliItem e)
        {
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12230));
            }
            LogItems(StringTable.StringResources2.N1mX7xnWqy(12260), e);
            if (e != null)
            {
                // A single item only has its own files handled by DeleteItemFiles; tasks and other
                // rows are left as they are.
                DeleteItemFiles(e, true);
            }
            else
            {
                // Download and conversion tasks are removed before any file is deleted, then the
                // thread waits one second before the deletions start.
                CreateDownloadHelper().RemoveAllTasks();
                CreateConverter().removeAllTasks();
                SleepThread(1000);
                foreach (DliItem current in itemView.Items)
                {
                    // Only rows still in progress lose their files and have their progress reset;
                    // finished rows keep their output.
                    if (DownloadHelpers.IsItemInProgress(current))
                    {
                        DliItemInfo dliItemInfo = current.UserData as DliItemInfo;
                        if (!current.IsMultiItem)
                        {
                            // Each deletion has its own empty catch, so a file that can't be
                            // deleted does not stop the other file or the remaining rows.
                            try
                            {
                                DeleteFile(dliItemInfo.OutputFileNameAfterDownloading);
                            }
                            catch
                            {
                            }
                            try
                            {
                                DeleteFile(dliItemInfo.OutputFileNameAfterConversion);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            foreach (DliItem subItem in dliItemInfo.CheckedSubItems)
                            {
                                if (DownloadHelpers.IsItemInProgress(subItem))
                                {
                                    DliItemInfo subItemInfo = subItem.UserData as DliItemInfo;
                                    try
                                    {
                                        DeleteFile(subItemInfo.OutputFileNameAfterDownloading);
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        DeleteFile(subItemInfo.OutputFileNameAfterConversion);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // For a multi row, matching files in that row's own output folder are
                            // also removed, after its in-progress sub-items are handled.
                            DownloadHelpers.DeleteMatchingFilesSecondary(dliItemInfo.OutputFolder, false);
                        }
                        // Progress goes back to zero so the row no longer counts as in progress.
                        ResetItemProgress(current, 0ul);
                    }
                }
                // A final sweep runs on the configured output folder, with true where the per-row
                // call above passes false.
                DownloadHelpers.DeleteMatchingFilesSecondary(GetProvider().getString(Defs.PN.OutputFolder.ToString()), true);
            }
            UpdateMenuStates();
            UpdateButtonStates();
            // IsSessionRunning follows whether the cancel button is still shown. Sleep is allowed
            // again only when it is hidden, which mirrors the blocking in ProcessSelectedItems.
            IsSessionRunning = IsControlShown(cancelButton);
            // The preset can be changed only while the cancel button is hidden, that is, when no
            // session is running.
            SetPresetComboEnabled(!IsControlShown(cancelButton));
            if (!IsSessionRunning)
            {
                int state = SysUtils.ActivateSystemSleep();
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12272) + state);
            }
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12336));
            }
        }

        /// <summary>
        /// Pauses every row that is downloading, paused, converting or processing, then stops the
        /// download helper.
        /// </summary>
        private void PauseActiveDownloads()
        {
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12366));
            }
            List<DliItem> list = new List<DliItem>();

            // The rows are collected first, so the set is fixed by state before SetItemState
            // changes any of them.
            foreach (DliItem current in itemView.Items)
            {
                if (current.State == DliItem.ItemState.Downloading || current.State == DliItem.ItemState.Paused || current.State == DliItem.ItemState.Converting || current.State == DliItem.ItemState.Processing)
                {
                    list.Add(current);
                }
            }

            foreach (DliItem current2 in list)
            {
                SetItemState(current2, true);
            }
            // The helper is stopped only after every collected row has been given its paused
            // state.
            CreateDownloadHelper().Stop();

            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12400));
            }
        }

        /// <summary>
        /// Continues one paused item, or every paused row when e is null; a non-null item that
        /// isn't paused is left unchanged.
        /// </summary>
        private void ResumePausedDownloads(DliItem e)
        {
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12434));
            }
            LogItems(StringTable.StringResources2.N1mX7xnWqy(12468), e);
            // Both branches pass only rows in the Paused state to ResumeDownload.
            if (e == null)
            {
                foreach (DliItem current in itemView.Items)
                {
                    if (current.State == DliItem.ItemState.Paused)
                    {
                        ResumeDownload(current);
                    }
                }
            }
            else if (e.State == DliItem.ItemState.Paused)
            {
                ResumeDownload(e);
            }
            UpdateMenuStates();
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.N1mX7xnWqy(12484));
            }
        }
    }
}
