/*
 * Handles subscription activation, shutdown cleanup, tag and track metadata on conversion items,
 * an extender cancel query and the autostart registry entry for the main form.
 * ActivateSubscription reads proxy settings from the provider and calls the subscription manager.
 * On success it records a registry flag and applies the result; on a hardware-ID limit it deletes
 * the subscription file. The tag methods reach each item's ConversionInfo through
 * DliItemInfo.ConvItem, descending into sub-items for multi-items. CollectConversionInfos gathers
 * infos in view order, AssignTrackNumbers numbers them in that order, and ApplyConversionInfos
 * hands a list back to the selected items in sub-item order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

namespace FreeAllDownload {
    public partial class Main : BrareniaMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ActivationResult ActivateSubscription(ActivationData e)
        {
            // When called from a non-UI thread, the call is re-run on the form's thread through
            // Invoke and its result returned, so the provider reads, dialogs and logging below
            // always happen on the UI thread.
            if (InvokeRequired)
            {
                ActivationHandler handler = new ActivationHandler(ActivateSubscription);
                return (ActivationResult)Invoke(handler, new object[] { e });
            }

            string proxyUserName;
            NetUtils.ProxyConfiguration proxyType;

            string proxyPassword;
            string proxyAddress;
            string proxyPort;

            int iPort;

            ActivationResult activationResult;

            // The proxy strings start empty, so with no proxy configured the server call receives
            // empty address and credentials.
            proxyUserName = "";

            proxyAddress = "";
            proxyPassword = "";
            proxyPort = "";

            proxyType = (NetUtils.ProxyConfiguration)GetProvider().getInt(Defs.CommonPN.UseProxy.ToString());

            string subFile = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData) +
                                         SubscriptionHelper.NewSubscriptionFileName;

            // The enum's zero value means no proxy; any other value reads one of two key sets,
            // system proxy keys for SystemProxy and the manually entered keys for every other
            // non-zero value.
            bool useProxy = proxyType != default(NetUtils.ProxyConfiguration);

            if (useProxy)
            {
                if (proxyType == NetUtils.ProxyConfiguration.SystemProxy)
                {
                    proxyUserName = GetProvider().getString(Defs.PN.SystemProxyUserName.ToString());
                }
                else
                {
                    proxyUserName = GetProvider().getString(Defs.PN.ProxyUserName.ToString());
                }

                if (proxyType == NetUtils.ProxyConfiguration.SystemProxy)
                {
                    proxyAddress = GetProvider().getString(Defs.PN.SystemProxyAddress.ToString());
                }
                else
                {
                    proxyAddress = GetProvider().getString(Defs.PN.ProxyAddress.ToString());
                }

                if (proxyType == NetUtils.ProxyConfiguration.SystemProxy)
                {
                    proxyPort = GetProvider().getString(Defs.PN.SystemProxyPort.ToString());
                }
                else
                {
                    proxyPort = GetProvider().getString(Defs.PN.ProxyPort.ToString());
                }

                if (proxyType == NetUtils.ProxyConfiguration.SystemProxy)
                {
                    proxyPassword = GetProvider().getString(Defs.PN.SystemProxyPassword.ToString());
                }
                else
                {
                    proxyPassword = GetProvider().getString(Defs.PN.ProxyPassword.ToString());
                }
            }

            iPort = 80;

            // TryParse overwrites iPort with 0 when it fails, so 80 is set again here; the empty
            // port used when no proxy is configured therefore becomes 80, while "8080" stays 8080.
            if (!int.TryParse(proxyPort, out iPort))
            {
                iPort = 80;
            }

            // subFile is the AppData path joined with the new subscription file name, the same
            // path the hardware-limit branch deletes below.
            activationResult = getSSManager().activateSubscriptionOnServer(SubscriptionHelper.ActivationAddress,
                e.sActivationKey, "", e.sHardwareId, e.sProductId, "", subFile, proxyAddress, iPort,
                proxyUserName, proxyPassword);

            // ErrorCode wins when non-zero and ExtendedErrorCode is consulted only otherwise:
            // ErrorCode 3 with extended 5 gives 3, ErrorCode 0 with extended 5 gives 5.
            int errorCode = activationResult.ErrorCode != 0
                ? activationResult.ErrorCode
                : activationResult.ExtendedErrorCode;

            if (errorCode == 0)
            {
                // State 1 is the accepted case. The flag is written before the result is applied,
                // so a throwing registry write also skips ApplyActivationResult. Both failures are
                // swallowed so the result is still shown, logged and returned.
                if (activationResult.WebServerActivationState == 1)
                {
                    try
                    {
                        Regedit.WriteValue(false, Programs.BRARENIA_REG_KEY, Defs.PN.RecentlyActivated.ToString(), 1);

                        ApplyActivationResult(activationResult);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (activationResult.WebServerActivationState == 0)
                {
                    SubscriptionMgrDefs.SActivationInfo activationInfo =
                        (SubscriptionMgrDefs.SActivationInfo)activationResult.WebServerActivationInfo;

                    // On the HidLimit info the subscription file is removed; any error from the
                    // delete is ignored.
                    if (activationInfo == SubscriptionMgrDefs.SActivationInfo.HidLimit)
                    {
                        try
                        {
                            string tmpFileName =
                                FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData) +
                                SubscriptionHelper.NewSubscriptionFileName;

                            File.Delete(tmpFileName);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // The result dialog is skipped while the options form is shown.
            if (!IsControlShown(GetOptionsForm()))
            {
                MediaDownloader.DownloadHelpers.ShowActivationResult(activationResult, this);
            }

            Log.Info(string.Format(StringTable.StringResources2.N1mX7xnWqy(19738), activationResult.ErrorCode,
                activationResult.ExtendedErrorCode,
                activationResult.WebServerActivationState, activationResult.WebServerActivationInfo,
                activationResult.WebServerErrorCode));

            // A second log entry marks every outcome that is not both error-free and in state 1,
            // including error-free results in state 0.
            if (errorCode != 0 || activationResult.WebServerActivationState != 1)
            {
                Log.Info(StringTable.StringResources2.N1mX7xnWqy(20036));
            }

            return activationResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDefaultOutputFolder()
        {
            return defaultOutputFolder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseResources()
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("CleanMemory() - Entered");
            }

            commandLineConsumed = true;

            if (downloadHelper != null)
            {
                downloadHelper.Close();
            }

            if (SecondaryDownloadHelper != null)
            {
                SecondaryDownloadHelper.Close();
            }

            // Helpers are closed and the timer stopped before waiting on the worker thread. Join
            // has no timeout, so shutdown blocks until the thread ends.
            CleanupTimer.Stop();

            if (workerThread != null)
            {
                if (workerThread.IsAlive)
                {
                    workerThread.Join();
                }
            }

            // The queue is saved before it is closed; closing first would leave nothing to
            // persist. The history file is read back first, so the saved list carries the history
            // to the next start (which moves it into the history file again).
            downloadQueue.PendingItems.Clear();
            downloadQueue.LoadPlaylist();
            downloadQueue.SaveOutput();

            SaveSession();

            // RefreshOperation runs after the queue and session have been saved.
            RefreshOperation(downloadQueue);

            // Both deletions read the current OutputFolder setting and pass true; secondary
            // matches are removed before primary ones.
            MediaDownloader.DownloadHelpers.DeleteMatchingFilesSecondary(GetProvider().getString(Defs.PN.OutputFolder.ToString()), true);
            MediaDownloader.DownloadHelpers.DeleteMatchingFilesPrimary(GetProvider().getString(Defs.PN.OutputFolder.ToString()), true);

            CheckInstalledVersion();

            // The value returned when system sleep is re-enabled is only logged.
            int sleepState = SysUtils.ActivateSystemSleep();

            Log.Debug(StringTable.StringResources2.N1mX7xnWqy(20152) + sleepState);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyTagsToItems()
        {
            // Walks every item in the view, not only selected or checked ones. Title takes the
            // item's own title when UseYTTitle is set, otherwise empty; Year takes the current
            // year when WriteCurrentYearToTags is set, otherwise empty; AttachPicture copies
            // AddArtwork.
            foreach (DliItem item in itemView.Items)
            {
                // A multi-item with sub-items updates only its sub-items and then skips its own
                // ConvItem. A multi-item whose SubItems is null falls through to the single-item
                // path. UserData is expected to be a DliItemInfo.
                if (item.IsMultiItem && (item.UserData as DliItemInfo).SubItems != null)
                {
                    foreach (DliItem curItem in (item.UserData as DliItemInfo).SubItems)
                    {
                        ConversionInfo info =
                        (curItem.UserData as DliItemInfo).ConvItem != null
                            ? (curItem.UserData as DliItemInfo).ConvItem.Info as ConversionInfo
                            : null;

                        if (null == info) continue;
                        info.Title = GetProvider().getBool(PropertyNames.UseYTTitle.ToString()) ? curItem.Title : "";
                        info.Year = GetProvider().getBool(Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Today.Year.ToString() : "";
                        info.AttachPicture = GetProvider().getBool(Defs.PN.AddArtwork.ToString());
                    }

                    continue;
                }

                if ((item.UserData as DliItemInfo).ConvItem != null)
                {
                    ConversionInfo info =
                        (item.UserData as DliItemInfo).ConvItem != null
                            ? (item.UserData as DliItemInfo).ConvItem.Info as ConversionInfo
                            : null;

                    if (null == info) continue;
                    info.Title = GetProvider().getBool(PropertyNames.UseYTTitle.ToString()) ? item.Title : "";
                    info.Year = GetProvider().getBool(Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Today.Year.ToString() : "";
                    info.AttachPicture = GetProvider().getBool(Defs.PN.AddArtwork.ToString());
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignTrackNumbers()
        {
            // Every view item is copied into the list, so the Completed/Ready and checked-sub-item
            // filtering is left to CollectConversionInfos.
            IList<DliItem> convItems = new List<DliItem>();

            foreach (DliItem item in itemView.Items)
            {
                convItems.Add(item);
            }

            IList<ConversionInfo> list;

            TagsFormStateData stateData;

            list = CollectConversionInfos(convItems, out stateData);

            // With AutoNumberTracks on, three collected infos get tracks 1, 2, 3; with it off, all
            // get 1. The setting is re-read for each info.
            int num = 1;

            foreach (ConversionInfo ci in list)
            {
                if (GetProvider().getBool(Defs.PN.AutoNumberTracks.ToString()))
                {
                    ci.Track = num++;
                }
                else
                {
                    ci.Track = 1;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<ConversionInfo> CollectConversionInfos(IList<DliItem> convItems, out TagsFormStateData stateData)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetCheckedConversionInfos() - Entered");
            }

            List<ConversionInfo> list = new List<ConversionInfo>();

            stateData = null;

            // Only when exactly one item is passed and it is a multi-item with a ConvItem is
            // stateData filled. It is that item's own StateData object, so the three settings
            // written here change it in place. In every other case stateData stays null.
            if (convItems.Count == 1 && convItems[0].IsMultiItem && (convItems[0].UserData as DliItemInfo).ConvItem != null)
            {
                stateData = (convItems[0].UserData as DliItemInfo).ConvItem.StateData;

                stateData.AutoNumberTracks = GetProvider().getBool(Defs.PN.AutoNumberTracks.ToString());
                stateData.UseYear = GetProvider().getBool(Defs.PN.WriteCurrentYearToTags.ToString());
                stateData.UseTitle = GetProvider().getBool(PropertyNames.UseYTTitle.ToString());

            }

            foreach (DliItem item in convItems)
            {
                // Items in any state other than Completed or Ready contribute nothing.
                if (item.State != DliItem.ItemState.Completed && item.State != DliItem.ItemState.Ready) continue;

                if (item.IsMultiItem)
                {
                    // Only checked sub-items are read. Entries without a ConvItem or whose Info is
                    // not a ConversionInfo are skipped, so the list can be shorter than the number
                    // of items.
                    foreach (DliItem curItem in (item.UserData as DliItemInfo).CheckedSubItems)
                    {
                        if ((curItem.UserData as DliItemInfo).ConvItem != null)
                        {
                            ConversionInfo info = (curItem.UserData as DliItemInfo).ConvItem.Info as ConversionInfo;

                            if (info != null) list.Add(info);
                        }
                    }

                    continue;
                }

                if ((item.UserData as DliItemInfo).ConvItem != null)
                {
                    ConversionInfo info = (item.UserData as DliItemInfo).ConvItem.Info as ConversionInfo;

                    if (info != null) list.Add(info);
                }

            }

            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyConversionInfos(IList<ConversionInfo> infos, TagsFormStateData stateData = null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("SetConversionInfo(IList<ConversionInfo> infos: enter... ");
            }

            int curInfoNumber = 0;

            // infos[0] is read before the loop, so at least one info is required; the first info's
            // AttachPicture becomes the global artwork setting.
            GetProvider().set(PropertyNames.AddArtWork.ToString(), infos[0].AttachPicture);

            // Infos are handed out in order across the selected items, with a multi-item's
            // sub-items consuming them in turn. Example: with three infos, a selected multi-item
            // with two sub-items followed by a single item, the sub-items get infos 0 and 1 and
            // the single item gets 2. Extra items are left unchanged once the infos run out.
            foreach (DliItem item in itemView.SelectedItems)
            {
                if (item.IsMultiItem)
                {
                    foreach (DliItem subItem in (item.UserData as DliItemInfo).SubItems)
                    {
                        // All sub-items with a ConvItem take part here, not only checked ones.
                        if (curInfoNumber < infos.Count && (subItem.UserData as DliItemInfo).ConvItem != null)
                        {
                            (subItem.UserData as DliItemInfo).ConvItem.Info = infos[curInfoNumber++];
                        }
                    }

                    // Each multi-item gets a new TagsFormStateData built from stateData rather
                    // than the passed object itself.
                    if (stateData != null)
                    {
                        (item.UserData as DliItemInfo).ConvItem.StateData = new TagsFormStateData(stateData);
                    }

                    continue;
                }

                // Single items are assumed to have a ConvItem.
                if (curInfoNumber < infos.Count)
                {
                    (item.UserData as DliItemInfo).ConvItem.Info = infos[curInfoNumber++];
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IsCancelRequested(out bool cancel)
        {
            // The extender's main action always runs first. A DummyExtender leaves cancel false
            // without reading the Cancel property.
            cancel = false;

            m_pExtender.DoAction(Defs.ACT.OnMainAction, this, null, null, null);

            if (m_pExtender is DummyExtender)
            {
                return;
            }

            object value = m_pExtender.Get(Defs.PN.Cancel);

            // Cancel is true only when the extender returns a non-null value that is boolean true.
            cancel = (value != null) && ((bool)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAutoStartSetting()
        {
            string output;
            bool autorun = false;

            Regedit reg = null;

            // The existing startup entry is looked up under the value name appAsmName, while the
            // write and delete below use Id.
            output = Regedit.ReadString(false, Programs.STARTUP_REG_KEY, appAsmName, "");

            autorun = GetProvider().get(Defs.PN.AutoStart.ToString(), false);

            // With no entry and autostart on, the path in the first command-line argument is
            // written. With an entry and autostart off, it is deleted. The other two combinations
            // leave the registry as it is.
            if (String.IsNullOrEmpty(output))
            {
                if (autorun)
                {
                    reg = new Regedit(Programs.STARTUP_REG_KEY);
                    reg.Open(true);
                    reg.SetValue(Id, Environment.GetCommandLineArgs()[0]);
                }
            }
            else
            {
                if (!autorun)
                {
                    reg = new Regedit(Programs.STARTUP_REG_KEY);
                    reg.Open(true);
                    reg.DeleteValue(Id, false);
                }
            }
        }
    }
}
