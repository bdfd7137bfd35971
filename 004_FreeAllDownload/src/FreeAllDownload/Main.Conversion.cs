/*
 * Lazily builds and wires the media converter, the detect helper, the download helper and the
 * playlist parser for the main form. Each object is created on the first call, stored in a member
 * and returned unchanged on later calls. Builds the web proxy from the system or manual proxy
 * settings in the provider. Converter callbacks re-enter themselves on the UI thread before
 * touching list items. On completion they record timing, fetch subtitles, delete the
 * pre-conversion file, apply artwork, write test logs and, once all items are finished, call
 * ProcessDownloads again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;
using System.Net;

using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Handlers and settings are attached only when VideoConverter is first created. Later
        /// changes to ConversionPriority or OverrideExistingFiles in the provider do not reach a
        /// converter that already exists.
        /// </summary>
        private MediaConverter CreateConverter()
        {
            if (VideoConverter == null)
            {
                VideoConverter = new MediaConverter(Log);

                VideoConverter.conversionStartEventHandler = new MediaConverter.OnConversionStartEventHandler(StartConversion);

                // convPriority is assigned through the type rather than the instance, so the value
                // is shared by all MediaConverter instances.
                MediaConverter.convPriority = GetProvider().getInt(PropertyNames.ConversionPriority.ToString());

                VideoConverter.progressEventHandler = new MediaConverter.OnProgressEventHandler(OnConversionProgress);

                VideoConverter.completedEventHandler = new MediaConverter.OnCompletedEventHandler(OnConversionCompleted);

                VideoConverter.outputNameChanged = new MediaConverter.OnOutputNameChangedEventHandler(SetConvertedFileName);

                VideoConverter.errorEventHandler = new MediaConverter.OnErrorEventHandler(HandleConversionError);

                VideoConverter.overrideExistingFiles = GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString());
            }

            return VideoConverter;
        }
        /// <summary>
        /// This helper only wires detect, playlist-detect and error events. The preset extension is
        /// captured once at creation, and an empty string is passed when no preset is selected.
        /// Because the helper is cached, a later preset change does not update it.
        /// </summary>
        private VideoDownloadHelper CreateDetectHelper()
        {
            if (SecondaryDownloadHelper == null)
            {
                SecondaryDownloadHelper = new VideoDownloadHelper(
                    GetProvider(),
                    (GetSelectedPreset() != null) ? GetSelectedPreset().Extension : "",
                    Log
                );

                SecondaryDownloadHelper.detectCompletedEventHandler = new VideoDownloadHelper.OnDetectCompletedEventHandler(HandleDetectCompleted);

                SecondaryDownloadHelper.playlistDetectCompletedEventHandler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessPlaylistCompletion);

                // add error handler
                SecondaryDownloadHelper.errorEventHandler = new VideoDownloadHelper.OnErrorEventHandler(HandleDownloadError);
            }

            return SecondaryDownloadHelper;
        }
        /// <summary>
        /// Unlike the detect helper, this one also reports download completion, progress, speed and
        /// sub-playlist completion. Its full-completion event drives ProcessDownloads. It captures
        /// the preset extension only at creation, in the same way as the detect helper.
        /// </summary>
        private VideoDownloadHelper CreateDownloadHelper()
        {
            if (downloadHelper == null)
            {
                downloadHelper = new VideoDownloadHelper(
                    GetProvider(),
                    (GetSelectedPreset() != null) ? GetSelectedPreset().Extension : "",
                    Log
                );

                downloadHelper.downloadCompletedEventHandler = new VideoDownloadHelper.OnCompletedEventHandler(OnDownloadCompleted);

                downloadHelper.progressEventHandler = new VideoDownloadHelper.OnProgressEventHandler(HandleDownloadProgress);

                downloadHelper.fullCompleteEventHandler = new VideoDownloadHelper.OnFullCompleteEventHandler(ProcessDownloads);

                downloadHelper.calcDownloadSpeedEventHandler = new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(HandleCalcDownloadSpeed);

                downloadHelper.playlistDownloadCompletedEventHandler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(HandleSubPlaylistCompleted);

                downloadHelper.detectCompletedEventHandler = new VideoDownloadHelper.OnDetectCompletedEventHandler(HandleDetectCompleted);

                // add error handler
                downloadHelper.errorEventHandler = new VideoDownloadHelper.OnErrorEventHandler(HandleDownloadError); 
            }
            
            return downloadHelper;
        }

        /// <summary>
        /// The parser's completion event feeds ProcessCommandLineUrls, so parsed playlist URLs go
        /// through the command-line path.
        /// </summary>
        private PlaylistParser GetPlaylistParser()
        {
            if (playlistParser == null)
            {
                // create parser
                playlistParser = new PlaylistParser(Log);

                playlistParser.completedEventHandler = new PlaylistParser.OnCompletedEventHandler(ProcessCommandLineUrls);
            }

            return playlistParser;
        }

        protected override WebProxy GetWebProxy()
        {
            // Cleared first so that a missing address, or a failure in the WebProxy constructor,
            // returns null rather than an earlier proxy.
            ProxySettings = null;

            string adrStr = "";
            // If the configuration is neither system nor manual, adrStr stays empty, so no proxy
            // is built and this default port is never used.
            int port = WebDefs.kDefaultProxyPort;
            string user = "";
            string pass = "";

            // get configuration
            NetUtils.ProxyConfiguration pc = (NetUtils.ProxyConfiguration)
                GetProvider().get<int>(Defs.CommonPN.UseProxy.ToString(), 1);

            // get system proxy
            if (pc == NetUtils.ProxyConfiguration.SystemProxy)
            {
                // get settings
                adrStr = GetProvider().get<string>(Defs.PN.SystemProxyAddress.ToString(), "");
                // The stored port is text; StrToIntDef is given 80 as its default value, so a port
                // that cannot be read yields 80.
                port = FormattingFunctions.StrToIntDef(GetProvider().getString(Defs.PN.SystemProxyPort.ToString()), 80);
                user = GetProvider().getString(Defs.PN.SystemProxyUserName.ToString());
                pass = GetProvider().getString(Defs.PN.SystemProxyPassword.ToString());
            }
            // get manual proxy
            else if (pc == NetUtils.ProxyConfiguration.ManualProxy)
            {
                // get settings
                adrStr = GetProvider().getString(Defs.PN.ProxyAddress.ToString());
                port = FormattingFunctions.StrToIntDef(GetProvider().getString(Defs.PN.ProxyPort.ToString()), 80);
                user = GetProvider().getString(Defs.PN.ProxyUserName.ToString());
                pass = GetProvider().getString(Defs.PN.ProxyPassword.ToString());
            }

            // create proxy
            try
            {
                // A proxy is only built for a non-empty address. Credentials are only attached
                // when a user name is set, and the password may be empty.
                if (!StringFunctions.IsEmpty(adrStr))
                {
                    ProxySettings = new WebProxy(NetUtils.MakeFullAdress(adrStr, port.ToString()));

                    if (!StringFunctions.IsEmpty(user))
                        ProxySettings.Credentials = new NetworkCredential(user, pass);
                }
            }
            catch (Exception e)
            {
                // The failure is only logged, and the user name and password are left out of the
                // log line. The method then returns whatever ProxySettings holds.
                Log.Debug("System proxy configuration: " + pc.ToString()
                    + ", address='" + adrStr + "'" + ", port=" + port);
                Log.Debug(exceptionDescription(e));
            }

            return ProxySettings;
        }

        #region Converter events

        private void OnConversionProgress(ulong itemId, double progress)
        {
            // The handler can be raised off the UI thread, so it re-invokes itself synchronously
            // on the form's thread before reading or changing items.
            if (InvokeRequired)
            {
                Invoke(new MediaConverter.OnProgressEventHandler(OnConversionProgress), new object[] { itemId, progress });
            }
            else
            {
                // Progress is ignored while ActionButton is shown.
                if (IsControlShown(ActionButton))
                    return;

                // Only values in (0, 100] are applied. For example, 0 and 100.5 are dropped while
                // 100 is kept.
                if (progress <= 0)
                    return;
                if (progress > 100)
                    return;

                DliItem item;
                DliItem itemParent;
                if (TryFindItemByConversionId(itemId, out item, out itemParent))
                {
                    // A single item shows the converter's percentage directly, and UpdateProgress
                    // refreshes the overall display.
                    if (!item.IsMultiItem)
                    {
                        item.State = DliItem.ItemState.Converting;

                        item.Progress = (float)progress;

                        UpdateProgress(false);
                    }
                    else
                    {
                        // For a multi item, the raw conversion percentage goes to itemParent,
                        // while item shows a combined percentage computed by GetProgressPercent.
                        itemParent.State = DliItem.ItemState.Converting;

                        itemParent.Progress = (float)progress;

                        float fullProgress = MediaDownloader.DownloadHelpers.GetProgressPercent(item, GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()));

                        // A negative combined value is clamped to 0 for Progress, but Status shows
                        // the unclamped number. Item is set back to Processing because the
                        // conversion belongs to itemParent.
                        item.Progress = (fullProgress > 0) ? fullProgress : 0;
                        item.Status = "Progress: " + fullProgress;

                        item.State = DliItem.ItemState.Processing;
                    }
                }
            }
        }
        private void OnConversionCompleted(ulong itemId)
        {
            if (InvokeRequired)
            {
                // Re-enters on the UI thread like the progress handler. An id that matches no item
                // is ignored.
                Invoke(new MediaConverter.OnCompletedEventHandler(OnConversionCompleted), new object[] { itemId });
            }
            else
            {
                DliItem item;
                DliItem itemParent;
                if (!TryFindItemByConversionId(itemId, out item, out itemParent))
                    return;

                // The cast uses as, so info is null if UserData holds another type.
                DliItemInfo info = item.UserData as DliItemInfo;

                if (item.IsMultiItem)
                {
                    DliItemInfo infoParent = itemParent.UserData as DliItemInfo;

                    //update conversion time
                    infoParent.ConversionTime = DateTime.Now - infoParent.StartConversionTime;

                    WriteExtraDebugLog(itemParent);

                    if (GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
                        DownloadSubtitleFile(itemParent);

                    itemParent.State = DliItem.ItemState.Completed;

                    StampDownloadDate(itemParent);

                    // Unless SaveOriginalFiles is set, the downloaded pre-conversion file is
                    // deleted. A failed delete is only logged and does not stop completion.
                    if (GetProvider().getBool(Defs.PN.SaveOriginalFiles.ToString()) == false)
                    {
                        try
                        {
                            File.Delete(infoParent.OutputFileNameAfterDownloading);
                        }
                        catch (Exception e)
                        {
                            Log.Debug("Cleanup failed for: " + infoParent.OutputFileNameAfterDownloading 
                                          + ". Exception: " + e.ToString());
                        }
                    }

                    ApplyArtwork(itemParent);

                    WriteTestLog(itemParent, TestResult.ConversionSuccess, true);

                    // The multi item is only added to the completed list when itemParent is the
                    // last entry in CheckedSubItems. For example, with three checked sub-items,
                    // only the one at index 2 triggers it.
                    if (info.CheckedSubItems.IndexOf(itemParent) == info.CheckedSubItems.Count - 1)
                        AddCompletedItem(item);
                }
                else
                {
                    //update conversion time
                    info.ConversionTime = DateTime.Now - info.StartConversionTime;

                    WriteExtraDebugLog(item);

                    if (GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
                        DownloadSubtitleFile(item);

                    // SavedWidth is only incremented on the single-item path.
                    SavedWidth++;

                    item.State = DliItem.ItemState.Completed;

                    AddCompletedItem(item);

                    StampDownloadDate(item);

                    ApplyArtwork(item);

                    // remove item
                    if (GetProvider().getBool(Defs.PN.SaveOriginalFiles.ToString()) == false)
                    {
                        try
                        {
                            File.Delete(info.OutputFileNameAfterDownloading);
                        }
                        catch (Exception e)
                        {
                            Log.Debug("Cleanup failed for: " + info.OutputFileNameAfterDownloading 
                                          + ". Exception: " + e.ToString());
                        }
                    }
                }

                // This flag is set after every completed conversion, whether single or multi.
                m_bShowOfferScreen = true;

                // Test results and optional removal happen once per single item, or once per
                // playlist when its last checked sub-item finishes.
                if (!item.IsMultiItem || info.CheckedSubItems.IndexOf(itemParent) == info.CheckedSubItems.Count - 1)
                {
                    TestResult testResult = item.IsMultiItem ? TestResult.PlaylistSuccess : TestResult.ItemSuccess;

                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        try
                        {
                            // A failed removal is caught, logged and recorded as a failed test
                            // result instead of being thrown.
                            RemoveItems(new List<DliItem>() { item });

                            WriteTestLog(item, testResult, true);
                        }
                        catch (Exception e)
                        {
                            Log.Debug("Removing item failed. Exception: " + e.ToString());

                            WriteTestLog(item, testResult, false);
                        }
                    }
                    else
                    {
                        WriteTestLog(item, testResult, true);
                    }
                }

                // When every item has finished, ProcessDownloads runs again. This is the same
                // method the download helper calls on full completion.
                if (AllItemsFinished())
                    ProcessDownloads();
            }
        }
        #endregion
    }
}
