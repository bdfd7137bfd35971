/*
 * Handles what happens after a media download finishes, on the UI thread. OnDownloadCompleted
 * finds the item or sub item, records its download time, and then takes one of three paths: when
 * skipping is enabled and the converted file already exists, it marks the item completed; when
 * IsPlaylistAllowed is true, it queues a conversion task; otherwise it fetches subtitles, marks
 * the item completed and applies artwork. AddCompletedItem refreshes the list and progress views
 * for a finished top-level item. DownloadSubtitleFile turns each caption URL into an SRT file next
 * to the output. HasPendingSubItems, SetConvertedFileName and StartConversion read or write the
 * DliItemInfo kept in each item's UserData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

using AlnoZa.AdsHelper;
using AlnoZa.TroubleShooter;

using MediaDownloader;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool HasPendingSubItems(DliItem item)
        {
            if(item == null)
                return false;

            DliItemInfo itemInfo = item.UserData as DliItemInfo;
            if(itemInfo == null)
                return false;

            if(itemInfo.CheckedSubItems == null)
                return false;

            if(itemInfo.CheckedSubItems.Count == 0)
                return false;

            foreach(DliItem subItem in itemInfo.CheckedSubItems)
            {
                if(subItem.State == DliItem.ItemState.Completed)
                    continue;

                if(subItem.State == DliItem.ItemState.Failed)
                    continue;

                if(subItem.State == DliItem.ItemState.Cancelled)
                    continue;

                return true;
            }

            return false;
        } // HasPendingSubItems

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddCompletedItem(DliItem item)
        {
            ApplyItemState(item);
            RefreshItem(item);
            UpdateButtonStates();

            if(this.playlistForm != null)
                this.playlistForm.DisableControls((item.UserData as DliItemInfo).Id);

            if(item.State == DliItem.ItemState.Completed)
                FinishedItems.Add(item);

            itemView.Refresh(true);

            UpdateEmptyState();
            UpdateProgress();
        } // AddCompletedItem

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DownloadSubtitleFile(DliItem item)
        {
            DliItemInfo itemInfo = item.UserData as DliItemInfo;

            if(itemInfo.CcUrls == null)
                return;

            if(itemInfo.CcUrls.Length == 0)
                return;

            // Prefers the converted file when it exists on disk and falls back to the downloaded
            // file, so the captions are named after whichever output is really there.
            string sCcFileName = File.Exists(itemInfo.OutputFileNameAfterConversion) ? itemInfo.OutputFileNameAfterConversion : itemInfo.OutputFileNameAfterDownloading;
            sCcFileName = Path.ChangeExtension(sCcFileName, StringTable.StringResources2.GetString(10766));

            foreach(string sCcUrl in itemInfo.CcUrls)
            {
                // Every URL downloads to the same sCcFileName, and that file is converted and then
                // deleted within the loop, so each pass reuses one temporary path.
                WebClient webClient = new WebClient();
                if(GetWebProxy() != null)
                    webClient.Proxy = GetWebProxy();
                try
                {
                    webClient.DownloadFile(sCcUrl, sCcFileName);
                }
                catch(Exception ex)
                {
                    BrareniaMain.Log.Debug(sCcUrl + " " + ex.ToString());
                    // A failed download skips only this URL; the remaining caption URLs are still
                    // tried.
                    continue;
                }

                string sLanguage = "";
                try
                {
                    // The language text is taken between the end of one marker and the next
                    // occurrence of a second marker. The start is the first marker's index plus 5.
                    // If the first marker is missing, IndexOf gives -1 and the start becomes 4.
                    // Any bad range throws inside the try and leaves sLanguage empty.
                    int nStart = sCcUrl.IndexOf(StringTable.StringResources2.GetString(10776)) + 5;
                    int nEnd = sCcUrl.IndexOf(StringTable.StringResources2.GetString(10790), nStart);
                    sLanguage = sCcUrl.Substring(nStart, nEnd - nStart);
                }
                catch(Exception ex)
                {
                    BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(10796) + sCcUrl + StringTable.StringResources2.GetString(10900) + ex.ToString());
                }

                // An empty language part is replaced by a fixed resource string, so the SRT name
                // always has some text between the base name and the suffix.
                if(sLanguage == "")
                    sLanguage = StringTable.StringResources2.GetString(10906) + sLanguage;

                // For a caption file named clip and a language part en, this gives clipen plus the
                // resource suffix, in the caption file's folder.
                string sSrtFileName = Path.GetFileNameWithoutExtension(sCcFileName) + sLanguage;
                sSrtFileName = sSrtFileName + StringTable.StringResources2.GetString(10912);
                sSrtFileName = Path.Combine(Path.GetDirectoryName(sCcFileName), sSrtFileName);

                if(File.Exists(sSrtFileName))
                    sSrtFileName = FileUtils.AppendIndexToFileName(sSrtFileName);

                Google2SRTConverter.SaveToSrt(sCcFileName, sSrtFileName);

                try
                {
                    File.Delete(sCcFileName);
                }
                catch(Exception ex)
                {
                    BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(10924) + ex.ToString());
                }
            }
        } // DownloadSubtitleFile

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnDownloadCompleted(ulong id, ulong subId)
        {
            // Download events can arrive on a worker thread. Invoke re-enters this same method on
            // the UI thread and waits for it to finish before the worker returns.
            if(this.InvokeRequired)
            {
                VideoDownloadHelper.OnCompletedEventHandler objDownloadCompletedDelegate = new VideoDownloadHelper.OnCompletedEventHandler(OnDownloadCompleted);

                this.Invoke(objDownloadCompletedDelegate, new Object[2] { id, subId });
                return;
            }

            DliItem item, subItem;
            if(!TryFindItemAndSubItem(id, subId, out item, out subItem))
                return;

            DliItemInfo itemInfo = item.UserData as DliItemInfo;
            string sPresetExtension;

            // A multi item that arrives with a null subItem skips both branches and goes straight
            // to the logging tail below.
            if(item.IsMultiItem && subItem != null)
            {
                DliItemInfo subItemInfo = subItem.UserData as DliItemInfo;
                subItemInfo.DownloadTime = DateTime.Now - subItemInfo.StartDownloadTime;
                subItemInfo.DownloadSpeed = 0;
                SavedWidth++;

                // With SkipDownloading on and the converted file already present, the sub item is
                // marked completed and the method returns at once. The playlist and test-log tail
                // below is skipped for it.
                if(GetProvider().getBool(PropertyNames.SkipDownloading.ToString()) && File.Exists(subItemInfo.OutputFileNameAfterConversion))
                {
                    subItem.State = DliItem.ItemState.Completed;
                    StampDownloadDate(subItem);
                    m_bShowOfferScreen = true;
                    return;
                }

                // On this path the state is not set to Completed here; the item stays in its
                // current state while the converter task runs.
                if(IsPlaylistAllowed())
                {
                    sPresetExtension = GetSelectedPreset() != null ? GetSelectedPreset().Extension : "";
                    // Passes the parent's IndexToAddToFileName so the numbering of playlist
                    // entries goes into each sub item's file name.
                    string sFileName = DownloadHelpers.BuildOutputFileName(GetProvider(), subItem, sPresetExtension, itemInfo.IndexToAddToFileName, true);

                    // An empty per-item OutputFolder falls back to the global output folder
                    // setting.
                    string fileDir = string.IsNullOrEmpty(itemInfo.OutputFolder) ? GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()) : itemInfo.OutputFolder;
                    sFileName = Path.Combine(fileDir, sFileName);

                    // When overwriting is off and the name is taken, an index is appended rather
                    // than replacing the existing file.
                    if(!GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString()) && File.Exists(sFileName))
                        sFileName = FileUtils.AppendIndexToFileName(sFileName);

                    subItemInfo.OutputFileNameAfterConversion = FileUtils.MakeCorrectPathLenght(sFileName);
                    // The last argument is the negation of ConversionAfterDownload, and the fourth
                    // is true only when a preset is selected and its AudioFormat is -2.
                    CreateConverter().addTask(subItemInfo.OutputFileNameAfterDownloading, subItemInfo.OutputFileNameAfterConversion, subItemInfo, GetSelectedPreset() != null && GetSelectedPreset().AudioFormat == -2, !GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString()));
                }
                else
                {
                    WriteExtraDebugLog(subItem);

                    if(GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
                        DownloadSubtitleFile(subItem);

                    subItem.State = DliItem.ItemState.Completed;
                    StampDownloadDate(subItem);
                    ApplyArtwork(subItem);
                    m_bShowOfferScreen = true;
                    WriteTestLog(subItem, TestResult.DownloadingSuccess, true);
                }
            }
            else if(!item.IsMultiItem)
            {
                itemInfo.DownloadTime = DateTime.Now - itemInfo.StartDownloadTime;
                itemInfo.DownloadSpeed = 0;

                if(GetProvider().getBool(PropertyNames.SkipDownloading.ToString()) && File.Exists(itemInfo.OutputFileNameAfterConversion))
                {
                    m_bShowOfferScreen = true;
                    SavedWidth++;
                    item.State = DliItem.ItemState.Completed;
                    StampDownloadDate(item);
                    AddCompletedItem(item);
                    return;
                }

                // Items with UrlType 7600 or 7601 never go to the converter, even when
                // IsPlaylistAllowed is true. They take the direct-completion branch instead.
                if(IsPlaylistAllowed() && itemInfo.UrlType != 7601 && itemInfo.UrlType != 7600)
                {
                    sPresetExtension = GetSelectedPreset() != null ? GetSelectedPreset().Extension : "";
                    string sFileName = DownloadHelpers.BuildOutputFileName(GetProvider(), item, sPresetExtension, -1, true);

                    string fileDir = string.IsNullOrEmpty(itemInfo.OutputFolder) ? GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()) : itemInfo.OutputFolder;
                    sFileName = Path.Combine(fileDir, sFileName);

                    if(!GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString()) && File.Exists(sFileName))
                        sFileName = FileUtils.AppendIndexToFileName(sFileName);

                    itemInfo.OutputFileNameAfterConversion = FileUtils.MakeCorrectPathLenght(sFileName);
                    CreateConverter().addTask(itemInfo.OutputFileNameAfterDownloading, itemInfo.OutputFileNameAfterConversion, itemInfo, GetSelectedPreset() != null && GetSelectedPreset().AudioFormat == -2, !GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString()));
                }
                else
                {
                    WriteExtraDebugLog(item);

                    if(GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString()))
                        DownloadSubtitleFile(item);

                    m_bShowOfferScreen = true;
                    SavedWidth++;
                    item.State = DliItem.ItemState.Completed;
                    StampDownloadDate(item);
                    ApplyArtwork(item);
                    AddCompletedItem(item);
                }
            }

            // When IsPlaylistAllowed is true the method returns here, whether or not a conversion
            // was queued, so no test-log entry is written from this point.
            if(IsPlaylistAllowed())
                return;

            // For a multi item, only the last entry in SubItems carries on. With three sub items,
            // index 2 equals Count - 1 and continues, while indexes 0 and 1 return.
            if(item.IsMultiItem && itemInfo.SubItems.IndexOf(subItem) != itemInfo.SubItems.Count - 1)
                return;

            TestResult testResult = TestResult.DownloadingSuccess;

            if(item.IsMultiItem)
                testResult = TestResult.ProcessedByMultiDownload;

            // When the command line asks for removal, the item is removed from the list, and the
            // test log records success only if RemoveItems did not throw.
            if(CommandLineHelper.RemoveUrlAfterProcessing)
            {
                try
                {
                    RemoveItems(new List<DliItem>() { item });
                    WriteTestLog(item, testResult, true);
                }
                catch(Exception)
                {
                    WriteTestLog(item, testResult, false);
                }
            }
            else
                WriteTestLog(item, testResult, true);
        } // OnDownloadCompleted

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetConvertedFileName(object userData, string fileName)
        {
            DliItemInfo itemInfo = userData as DliItemInfo;
            itemInfo.OutputFileNameAfterConversion = fileName;
        } // SetConvertedFileName

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartConversion(ulong conversionId, object userData)
        {
            DliItemInfo itemInfo = userData as DliItemInfo;

            if(itemInfo != null)
            {
                itemInfo.ConversionId = conversionId;
                itemInfo.StartConversionTime = DateTime.Now;
            }
        } // StartConversion
    }
}
