/*
 * Handles the end of a download session in the main form and reacts to download failures.
 * ProcessDownloads moves itself onto the UI thread, may start queued conversions, and once every
 * item is finished it builds the iTunes download list, runs the session-end actions, shows a
 * banner and retries failed items. HandleItemError chooses a reaction from an item's error code:
 * cookie prompts, a timed re-add through urlTimer, a proxy report or a re-add of the URL. It then
 * marks the item Failed. ShowWaitForm and FinishWaitForSomeActions share the lazily created
 * waitForm, and FinishWaitForSomeActions re-adds failed items when m_bProxyIsChanged is set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.Controls;
using AlnoZa.DialogForms;

namespace FreeAllDownload
{
    /// <summary>
    /// Main form for FreeAllDownload
    /// </summary>
    public partial class Main : BrareniaMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDownloads()
        {
            // A call from a worker thread re-runs this method synchronously on the UI thread. The
            // return keeps the worker-thread call from repeating the itemView and dialog work.
            if (InvokeRequired)
            {
                Invoke(new VoidDelegate(ProcessDownloads));
                return;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringResources2.N1mX7xnWqy(6432));
            }

            Log.Debug(StringTable.StringResources2.N1mX7xnWqy(6470) + iTunesHelper.IsITtunesInstalled.ToString());

            Log.Debug("onExtendedParameterProcessed.DownloadQueueAndStart_CreateITunesPlaylist={0}", GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()));

            // This check comes before the AllItemsFinished gate, so queued conversions can start
            // while other items are still not final.
            if (CreateDownloadHelper().IsFinished
                && IsPlaylistAllowed()
                && GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString())
                && CreateConverter().isQueuedTasks())
            {
                CreateConverter().start();
            }

            if (!AllItemsFinished())
            {
                return;
            }

            if (iTunesHelper.IsITtunesInstalled
                && GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()))
            {
                HandleItunesUnsupportedFiles();

                // The list is rebuilt from nothing after unsupported files are handled, and it
                // keeps only items that are Completed, Cancelled or Failed.
                DownloadList.Clear();

                foreach (DliItem oItem in itemView.Items)
                {
                    if (oItem.State == DliItem.ItemState.Completed
                        || oItem.State == DliItem.ItemState.Cancelled
                        || oItem.State == DliItem.ItemState.Failed)
                    {
                        DownloadList.Add(oItem);
                    }
                }
            }

            // The finish sound, summary, M3U playlist and sleep steps run only when IsSessionRunning
            // is set; the flag is always cleared afterwards.
            if (IsSessionRunning)
            {
                PlayFinishSound(Functions.FinishSound.Success);

                if (GetProvider().getBool(PropertyNames.NonVisualAccessSupport.ToString()))
                {
                    ShowDownloadComplete();
                }

                if (GetProvider().getBool(Defs.PN.CreateM3UPlaylist.ToString()))
                {
                    BuildM3uPlaylist();
                }

                // Extensions receive the completed video files and the selected preset before the
                // output folder is read back from the extender.
                m_pExtender.DoAction(Defs.ACT.OnAllItemsComplete, this, GetCompletedVideoFiles(), GetSelectedPreset(), null);

                string outputFolder = m_pExtender.Get(Defs.PN.OutputFolder) as string;

                // If the extender returns an existing folder, each item's output folder and both
                // output file-name fields are set to that folder path. Each item's UserData must
                // be a DliItemInfo here.
                if (!string.IsNullOrEmpty(outputFolder) && Directory.Exists(outputFolder))
                {
                    foreach (DliItem oItem in itemView.Items)
                    {
                        DliItemInfo itemInfo = oItem.UserData as DliItemInfo;
                        itemInfo.OutputFolder = outputFolder;
                        itemInfo.OutputFileNameAfterConversion = outputFolder;
                        itemInfo.OutputFileNameAfterDownloading = outputFolder;
                    }
                }

                // The sleep result is only logged and changes no later step.
                int iSleepResult = SysUtils.ActivateSystemSleep();
                Log.Debug(StringTable.StringResources2.N1mX7xnWqy(6592) + iSleepResult);

                ShowShutdownWarning();
                UpdateButtonStates();
            }

            IsSessionRunning = false;

            bool bSomeItemCompleted = false;

            // A single Completed item is enough to show the banner.
            foreach (DliItem oItem in itemView.Items)
            {
                if (oItem.State == DliItem.ItemState.Completed)
                {
                    bSomeItemCompleted = true;
                }
            }

            if (bSomeItemCompleted)
            {
                getBannerParamsAndShowBannerInThread(100);
            }

            // RetryLimit is read, then decremented, so retries happen while the old value is above
            // zero; with a start value of 3, three retry passes run. Starting downloads sets it
            // back to 3 (ProcessSelectedItems).
            if (GetProvider().getBool(PropertyNames.AutoRedownloadFailedVideos.ToString()))
            {
                // The decrement happens before the check, so after the value reaches 0 each later
                // call leaves it at -1, -2 and so on, and no retry runs.
                int iRetries = RetryLimit;
                RetryLimit = iRetries - 1;

                if (iRetries > 0)
                {
                    RetryFailedDownloads(true);
                }
            }

            if (CommandLineHelper.Exit)
            {
                ExitApplication();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowDownloadComplete()
        {
            DownloadCompleteForm objForm = new DownloadCompleteForm(this);
            objForm.ShowModal(getOutputFolder());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleItemError(ulong itemId, DliItem dliItem)
        {
            DliItemInfo itemInfo;

            // Without item info, only the date stamp and the Failed state below apply.
            if (MediaDownloader.DownloadHelpers.TryGetItemInfo(dliItem, out itemInfo))
            {
                itemInfo.InfoDetectedSuccessfully = false;

                // The setting comes from the shared registry key. A missing value defaults to 1,
                // so cookies count as enabled.
                bool bUseCookies = Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio),
                        Defs.CommonPN.UseCookies.ToString(), 1) != 0;

                // For codes 3000 and 1001 the user is asked to enable cookies. If they answer Yes,
                // the URL is re-added after a 1.5 s pause and the old item is removed. The early
                // return skips the error message and the Failed state.
                if (itemInfo.LastError == 3000u || itemInfo.LastError == 1001u)
                {
                    if (!bUseCookies)
                    {
                        DialogResult result = MessageBox.Show(this,
                                ((string)GetUseCookiesMessage()).Replace(StringTable.StringResources2.N1mX7xnWqy(6656),
                                        StringTable.StringResources2.N1mX7xnWqy(6664)),
                                (string)GetInformationText(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

                        if (result == DialogResult.Yes)
                        {
                            SetUseCookies(true);
                            Thread.Sleep(1500);
                            AddUrls(dliItem.Url, true, false, false, false, false);
                            RemoveItemById(itemId);
                            return;
                        }
                    }
                }
                else if (itemInfo.LastError == 3001u)
                {
                    // Code 3001 takes the same cookie re-add path without asking. With cookies
                    // already on, the prompt is shown at most once per item, guarded by
                    // CaptchaDlgIsShown.
                    if (!bUseCookies)
                    {
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                        AddUrls(dliItem.Url, true, false, false, false, false);
                        RemoveItemById(itemId);
                        return;
                    }

                    if (!dliItem.CaptchaDlgIsShown)
                    {
                        dliItem.CaptchaDlgIsShown = true;

                        // If the prompt is accepted, the URL is stored in urlTimer's tag, the
                        // timer starts, the item is removed and the wait form opens. No return
                        // follows, so the error message and the Failed state are still applied.
                        if (ShowUpdatePrompt())
                        {
                            SetTimerTag(urlTimer, dliItem.Url);
                            urlTimer.Start();
                            RemoveItemById(itemId);
                            ShowWaitForm();
                        }
                    }
                }
                else if (itemInfo.LastError == 103007u)
                {
                    ReportProxyError(103007u, dliItem.Url);
                }

                // An empty lookup result falls back to the generic downloading error text.
                string errorMessage = MediaDownloader.DownloadHelpers.GetErrorMessage(itemInfo.LastError);

                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = (string)GetDownloadingErrorMessage();
                }

                // For a matching multi-item URL whose UrlType is not -5, cookies are enabled if
                // they are off. The URL is copied before RemoveItem and then re-added with
                // different flags. Execution continues, so the removed item still gets its message
                // and Failed state.
                if (dliItem.IsMultiItem
                    && StringContains(dliItem.Url, StringTable.StringResources2.N1mX7xnWqy(6670))
                    && itemInfo.UrlType != -5)
                {
                    if (!bUseCookies)
                    {
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                    }

                    string url = dliItem.Url;
                    RemoveItem(dliItem, false);
                    AddUrls(url, false, true, false, false, false);
                }

                itemInfo.LastErrorMessage = errorMessage;
            }

            // The date is stamped on every path that reaches here, with or without item info.
            StampDownloadDate(dliItem);

            if (itemInfo != null)
            {
                MediaDownloader.DownloadHelpers.ApplyErrorStatus(dliItem, itemInfo.LastError, GetDownloadingErrorMessage());
            }

            dliItem.State = DliItem.ItemState.Failed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void StartWaitForSomeActions()
        {
            ShowWaitForm();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void FinishWaitForSomeActions()
        {
            if (waitForm != null)
            {
                waitForm.CloseForm();
            }

            IList<string> urlsList = new List<string>();

            IList<DliItem> failed = new List<DliItem>();

            // URLs and items are collected first and removed as a batch, so itemView.Items is not
            // changed while it is enumerated. Each URL is then re-added. Clearing the flag stops
            // the next call from repeating this work.
            if (m_bProxyIsChanged)
            {
                foreach (DliItem item in itemView.Items)
                {
                    if (item.State == DliItem.ItemState.Failed)
                    {
                        urlsList.Add(item.Url);
                        failed.Add(item);
                    }
                }

                RemoveItems(failed);

                foreach (string psUrl in urlsList)
                {
                    AddUrls(psUrl, false, false, true, false, false);
                }

                m_bProxyIsChanged = false;
            }

            UpdateEmptyState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWaitForm()
        {
            Log.Debug(StringTable.StringResources2.N1mX7xnWqy(6688));

            // The form is created once and reused. If it is already visible, the method returns so
            // that a second modal display does not stack.
            if (waitForm == null)
            {
                waitForm = new PleaseWaitForm(this);
            }

            if (waitForm.Visible)
            {
                return;
            }

            overlayPanel.Visible = false;
            startupControl.Visible = false;

            // The position centres the form over itemView, and the window frame height comes from
            // Height minus ClientSize.Height. For example, Top 100, itemView.Top 50, frame 40,
            // itemView.Height 400 and form height 100 give 100+50+40+150=340.
            int iTop = Top + itemView.Top + (Height - ClientSize.Height) + (itemView.Height - waitForm.Height) / 2;
            int iLeft = Left + (itemView.Width - waitForm.Width) / 2;

            waitForm.ShowModal(30000, new Point(iLeft, iTop));
        }
    }
}
