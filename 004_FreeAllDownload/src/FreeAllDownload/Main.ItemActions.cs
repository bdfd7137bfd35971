using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.Presets;
using AlnoZa.DialogForms;
using AlnoZa.Controls;
using AlnoZa.RockIdHelper;
using MediaDownloader;
using MessageBox = AlnoZa.DialogForms.LinkedMessageBox;
#if ADS_HELPER
using AlnoZa.AdsHelper;
#endif
#if RTMP_DOWNLOADER
using RtmpDownloader;
#endif

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {

#region Playlist

        private IPlaylist GetOrCreatePlaylistForm()
        {
            if (playlistForm == null)
            {
                playlistForm = new PlaylistForm(GetProvider());
                playlistForm.Blind = GetProvider().getBool(PropertyNames.NonVisualAccessSupport.ToString());
                playlistForm.Icon = Icon;
                playlistForm.RedownloadActionClick += new VoidStringDelegate(OnRedownloadClick);
                playlistForm.CancelActionClick += new TaskActionClickDelegate(OnCancelActionClick);
                playlistForm.LearnMoreActionClick += new TaskActionClickDelegate(OnLearnMoreClick);
                playlistForm.TagsButtonClick += new TagsClickDelegate(OnTagsButtonClick);
                playlistForm.showAllFormatsClick += new TaskActionClickDelegate(OnShowAllFormatsClick);
                playlistForm.setDefaultFormatClick += new VoidDelegate(OnSetDefaultFormatClick);
            }

            return playlistForm;
        }

        void OnSetDefaultFormatClick()
        {
            ApplyQualityPreset();
            CollectPendingItems();
        }

        void OnShowAllFormatsClick(DliItem e, ulong m)
        {
            DliItem di = null;
            if (e.IsMultiItem)
            {
                foreach (DliItem item in (e.UserData as DliItemInfo).SubItems)
                {
                    if ((item.UserData as DliItemInfo).Id == m)
                    {
                        di = item;
                        break;
                    }
                }
            }

            if (di != null)
                CreateDetectHelper().AddTask(di, VideoDownloadHelper.Mode.ReDetect, 0 );
        }

        private void OnTagsButtonClick(IList<DliItem> items)
        {
            bool allCompleted = true;
            foreach (DliItem item in items)
            {
                if (item.State != DliItem.ItemState.Completed)
                {
                    allCompleted = false;
                    break;
                }
            }

            if (!allCompleted)
            {
                System.Windows.Forms.MessageBox.Show(CommonData.BeAbleSetTagsAfterDownloadComplete, CommonData.Information, MessageBoxButtons.OK);
                return;
            }

            TagsFormStateData stateIn, stateOut;
            IList<ConversionInfo> infos = CollectConversionInfos(items, out stateIn);
            if (GetTagsForm().ShowModal(this, infos, out stateOut, stateIn, true))
            {
                ApplyConversionInfos(infos, stateOut);
                Thread thread = new Thread(new ParameterizedThreadStart(ConvertSelectedItems));
                thread.Start(items);
            }
        }

        private void UpdateItemCounts(DliItem e)
        {
            DliItemInfo detInfo;

            if (GetOrCreatePlaylistForm().ShowDialog(e, GetProvider().getString(Defs.PN.OutputFolder.ToString()), presets.Presets, GetSelectedPreset()) == DialogResult.OK)
            {
                if (!DownloadHelpers.TryGetItemInfo(e, out detInfo))
                    return;

                e.Duration = (int)detInfo.SelectedVideosDuration;

                if (detInfo.SubItems == null)
                    return;

                int checkedCount = detInfo.CheckedSubItems != null ? detInfo.CheckedSubItems.Count : 0;
                e.VideoCount = detInfo.SubItems.Count;
                e.CheckedVideoCount = checkedCount;
                UpdateButtonStates();
            }

            playlistForm.Dispose();
            playlistForm = null;
        }

        private void OnLearnMoreClick(DliItem e, ulong m)
        {
            HandleItemError(e);
        }

        private void OnCancelActionClick(DliItem e, ulong m)
        {
            if (Log.IsDebugEnabled)
                Log.Debug((string)ConcatObjects(StringTable.StringResources2.GetString(16588), m));

            SetItemState(e, false);
        }

        private void OnRedownloadClick(string e)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringTable.StringResources2.GetString(16700));

            AddUrls(e, false, true, false, false, false);
        }

#endregion Playlist

#region Dl2View

        private void HandleItemError(DliItem e)
        {
            uint err = 1;
            string errMessage = "";
            bool showDetails = false;
            DliItemInfo detInfo = null;
            MessageBox msgBox;
            DialogResult detRes;

            msgBox = new MessageBox(this);
            Log.Debug((string)ConcatObjects(StringTable.StringResources2.GetString(16164), err));

            if (DownloadHelpers.TryGetItemInfo(e, out detInfo))
            {
                errMessage = detInfo.LastErrorMessage;
                err = detInfo.LastError;
                showDetails = detInfo.LastError == 1006 || detInfo.LastError == 3000;
            }

            if (err == 4002) // network connection error
            {
                string networkMsg = (string)GetInternetConnectionErrorText();
                detRes = System.Windows.Forms.MessageBox.Show(networkMsg, CommonData.Error, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                if (detRes == DialogResult.OK)
                {
                    try
                    {
                        RunExternalTool(StringTable.StringResources2.GetString(16184), DownloadHelpers.ExtraLabel);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug((string)ConcatText(StringTable.StringResources2.GetString(16212), GetExceptionMessage(ex)));
                    }
                }
                return;
            }

            if (err >= VssErrCodes.WinInetErrorCodeBase)
            {
                ReportProxyError(err, e.Url);
                return;
            }

            if (err == 1001)
            {
                ShowOedWarningMsg();
                return;
            }

            if (err == 4001)
            {
                ProgressTimer.Tag = 1;
                StartTimer(ProgressTimer);
                sendBrareniaAnalyticsEvent(new List<string> {
                    StringTable.StringResources2.GetString(16260),
                    StringTable.StringResources2.GetString(16278),
                    StringTable.StringResources2.GetString(16290) });
                return;
            }

            string cultureName = (string)GetCultureName(GetThreadUICulture(GetCurrentThread()));
            string uiCulture = (string)GetCultureName(GetThreadUICulture(GetCurrentThread()));
            if (uiCulture != null
                && (AreStringsEqual(uiCulture, StringTable.StringResources2.GetString(16312))
                    || AreStringsEqual(uiCulture, StringTable.StringResources2.GetString(16326))
                    || AreStringsEqual(uiCulture, StringTable.StringResources2.GetString(16340))))
            {
                cultureName = StringTable.StringResources2.GetString(16354);
            }

            string siteUrl = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            if (!siteUrl.EndsWith(StringTable.StringResources2.GetString(16368)))
                siteUrl = (string)ConcatText(siteUrl, StringTable.StringResources2.GetString(16374));

            string faqUrl = (string)ConcatText(siteUrl, BrareniaUrls.FaqErrDldPart);

            if (err == 825)
            {
                System.Windows.Forms.MessageBox.Show(this, StringTable.StringResources2.GetString(16380), CommonData.Error, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (err == 3000)
            {
                if (System.Windows.Forms.MessageBox.Show(this, errMessage, CommonData.Error, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    string url = e.Url;
                    if (NetUtils.OpenUrlInBrowser(url) != 0)
                        Log.Error(StringTable.StringResources2.GetString(16518) + url + StringTable.StringResources2.GetString(16560));
                }
                return;
            }

            if (err == 3001)
            {
                if (ShowUpdatePrompt())
                {
                    urlTimer.Tag = e.Url;
                    StartTimer(urlTimer);
                    RemoveItems(new List<DliItem> { e });
                    ShowWaitForm();
                }
                return;
            }

            string status = e.Status ?? "";

            if (!showDetails)
            {
                if (IsTextEmpty(status)
                    || AreStringsEqual(status, GetDownloadingErrorMessage())
                    || AreStringsEqual(status, GetNoVideoToDownloadMessage())
                    || AreStringsEqual(status, GetUrlNotSupportedMessage()))
                {
                    NetUtils.OpenUrlInBrowser(faqUrl);
                    return;
                }
            }

            string linkText = CommonData.FAQ;
            string msgText = IsTextEmpty(errMessage) ? status : errMessage;

            if (showDetails)
                detRes = msgBox.Show(CommonData.Error, msgText, true);
            else
                detRes = msgBox.Show(CommonData.Error, msgText, linkText, faqUrl);

            if (err == 2005
                || (err == 10003 && detRes == DialogResult.OK))
            {
                GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Output);
                ApplySettings(this, null);
            }
        }

        void ShowStreamContextMenu(DliItem di)
        {
            DliItemInfo detInfo = null;

            if (!DownloadHelpers.TryGetItemInfo(di, out detInfo))
                return;

            bool mpc_TargetsExist = detInfo.StreamDefs != null
                                    && detInfo.StreamDefs.Count != 0;

            if (mpc_TargetsExist)
            {
                BuildStreamMenu(detInfo);
                TrayContextMenu.Show(itemView.GetRowSpecialPoint(di));
            }
        }

        private void EditSelectedConversion()
        {
            ConversionItem ci = IsControlShown(GetOrCreatePlaylistForm() as PlaylistForm)
                ? ((GetOrCreatePlaylistForm() as PlaylistForm).GetSelectedVideoItems()[0].UserData as DliItemInfo).ConvItem
                : (itemView.SelectedItems[0].UserData as DliItemInfo).ConvItem;
            StartTagLookup(ci);
        }

#endregion Dl2View

        #region Updates

        void OnCheckForUpdateClick(object sender, EventArgs e)
        {
            updateChecker.checkForUpdate(true, true);
        }

#endregion _Support routine_

        private void RunDefaultAction()
        {
            OnClearHistory();
        }

        private void ShowPremiumOffer()
        {
            LaunchPremiumMembershipOffer();
        }
    }
}
