/*
 * Lets the user edit program settings through a modal options dialog and applies the results,
 * keeping all values in the shared property store returned by GetProvider(). ApplySettings first
 * records the values it will later compare, then normalizes the download slot and connection
 * counts and adds display-only values before showing the dialog. On OK it reads the edited values
 * back from the same store and acts only on what changed: clipboard auto-paste, quality preset and
 * browser context-menu registration. It also pushes the connection count, speed and conversion
 * options to the native downloader and converter. The other handlers open fixed links in the
 * browser and log failures, queue URLs, or apply the current preset once the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using static AlnoZa.AppFxApi.Defs;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Builds one line per key in StorableKeys order, as "key = value" followed by a terminator
        /// string from the resource table. For keys A and B with values 1 and 2 it returns "A = 1",
        /// the terminator, "B = 2", the terminator. An empty key list returns "".
        /// </summary>
        private string SerializeStorableProps(PropsProvider props)
        {
            string content = "";

            IList<string> keys = props.StorableKeys;
            for (var i = 0; i < keys.Count; ++i)
            {
                var val = props.getAsString(keys[i]);
                var str = keys[i] + " = " + val + StringTable.StringResources2.N1mX7xnWqy(14328);
                content += str;
            }
            return content;
        }


        private void ApplySettings(object sender, EventArgs e)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("executing Control_Load ... ");
            }

            // These values are read before the dialog opens, so that after OK they can be compared
            // with the edited ones to detect changes.
            var bAutoPasteDefUrl = GetProvider().getBool(PN.AutoPasteUrl.ToString());
            var selPresetIdx = GetProvider().getInt(PN.DesiredVideoQuality.ToString());
            GetProvider().getString(PN.OutputFolder.ToString());
            var addToIeCtxMenu = GetProvider().getBool(PropertyNames.AddToIECtxMenu.ToString());
            var addToFfCtxMenu = GetProvider().getBool(PropertyNames.AddToFFCtxMenu.ToString());

            // Reads the cookie flag from the registry under the shared program root, defaulting to
            // 1 when absent. Any positive value counts as enabled.
            var useCookies = Regedit.ReadInt(false, Programs.BRARENIA_REG_ROOT + Programs.ID.FreeStudio.ToString(),
                CommonPN.UseCookies.ToString(), 1) > 0;
            GetProvider().set(CommonPN.UseCookies.ToString(), useCookies);

            new PropsBuffer(GetProvider());

            // With acceleration off, the dialog sees a single content-download slot.
            if (!GetProvider().get<bool>(PropertyNames.EnableAcceleratedDownload.ToString(), false))
            {
                GetProvider().set(PropertyNames.SlotsForContentDownload.ToString(), 1);
            }

            // The slot count defaults to ItemCounter when unset and is then passed through MinInt
            // with ActiveConnections before being stored.
            var desConn = GetProvider().get<int>(PropertyNames.SlotsForContentDownload.ToString(), ItemCounter);
            GetProvider().set(PropertyNames.SlotsForContentDownload.ToString(), MinInt(desConn, ActiveConnections));

            // The connection count is bounded the same way, by
            // MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION.
            desConn = GetProvider().getInt(PropertyNames.NumberOfConnections.ToString());
            GetProvider().set(PropertyNames.NumberOfConnections.ToString(),
                MinInt(desConn, MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION));

            // The update-check result, log level (registry default 5) and versioned title are
            // placed in the store for the dialog to show.
            GetProvider().set(PN.CheckUpdateResult.ToString(), updateChecker.Result);

            GetProvider().set(PN.LogLevel.ToString(),
                Regedit.ReadInt(false, Programs.BRARENIA_REG_ROOT + PN.Logger.ToString(), PN.LogLevel.ToString(), 5));

            GetProvider().set(PN.AppTitleWithVersion.ToString(), getAppTitleWithVersion());

            // Everything below reads the values back from the same provider the dialog was given.
            DialogResult res = GetOptionsForm().ShowModal(GetProvider());

            if (res == DialogResult.OK)
            {
                // When both conditions hold, the user's connection count is replaced by
                // NR_OF_CONNECTIONS_IF_AVG_RUNNING before it reaches the native downloader.
                if (Functions.checkForAVG() && GetProvider().getBool(PropertyNames.LimitDownloadTo3threads.ToString()))
                {
                    GetProvider().set(PropertyNames.NumberOfConnections.ToString(), NR_OF_CONNECTIONS_IF_AVG_RUNNING);
                }

                var slots = ItemCounter;
                var connections = GetProvider().get<int>(PropertyNames.NumberOfConnections.ToString(), FailureCount);
                // Only a positive count is sent, so a zero or negative count leaves the native
                // thread setting as it was.
                if (connections > 0)
                {
                    NativeDownloader.setProperty(NativeDownloader.s_pszConfig_downloadThreadCount, connections.ToString());
                }

                // The speed limit is always sent, with 0 used when the value is unset.
                var maxDownloadSpeed = (ulong)GetProvider().get<int>(PropertyNames.DownloadMaxSpeed.ToString(), 0);

                NativeDownloader.setProperty(NativeDownloader.s_pszConfig_maxDownloadSpeed, maxDownloadSpeed.ToString());

                // This overwrites the slot value bounded before the dialog: it becomes
                // ItemCounter, or 1 when acceleration is off.
                if (!GetProvider().get<bool>(PropertyNames.EnableAcceleratedDownload.ToString(), false))
                {
                    slots = 1;
                }
                GetProvider().set(PropertyNames.SlotsForContentDownload.ToString(), slots);

                // Runs after the slot count is set, so the written values include it.
                WriteProviderValues();

                SetToolStripItemVisible(popularMenuItem, GetProvider().getBool(PropertyNames.ShowPopularMenu.ToString()));

                SetOutputFolder(null, GetProvider().getString(PN.OutputFolder.ToString()));

                // Only a change of auto-paste from off to on pastes the clipboard text
                // immediately.
                if (!bAutoPasteDefUrl && GetProvider().getBool(PN.AutoPasteUrl.ToString()) && ClipboardHasText())
                {
                    AddUrls((string)GetClipboardText(), true, false, true, false, false);
                }

                // A different preset index reapplies the quality preset and then collects pending
                // items again.
                if (selPresetIdx != GetProvider().getInt(PN.DesiredVideoQuality.ToString()))
                {
                    ApplyQualityPreset();
                    CollectPendingItems();
                }

                // Context-menu registration is changed only for the browser whose flag actually
                // changed in the dialog.
                var addToCtxMenu = GetProvider().getBool(PropertyNames.AddToIECtxMenu.ToString());
                if (addToIeCtxMenu != addToCtxMenu)
                {
                    BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.IEBrowser, appAsmName, addToCtxMenu);
                }

                addToCtxMenu = GetProvider().getBool(PropertyNames.AddToFFCtxMenu.ToString());
                if (addToFfCtxMenu != addToCtxMenu)
                {
                    BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.Firefox, appAsmName, addToCtxMenu);
                }

                IsAutoStart = true;
                minimizeToTray = GetProvider().getBool(PropertyNames.MinimizeToSystemTray.ToString());

                CheckProxy(true);

                // Polls the exit event with a zero timeout. If exit was requested, the proxy,
                // credential, tag, history, tray and converter steps below are all skipped.
                if (IsSignaled(appExitRequestedEvent, 0))
                    return;

                UpdateProxySettings();

                ApplyNicoVideoCredentials();
                ApplyTagsToItems();
                ApplyHistoryClearInterval();

                SetNotifyIconVisible(trayIcon, GetProvider().getBool(PropertyNames.MinimizeToSystemTray.ToString()));
                SetPresetComboEnabled(true);

                CreateConverter().overrideExistingFiles = GetProvider().getBool(PropertyNames.OverrideExistingFiles.ToString());
                MediaConverter.convPriority = GetProvider().getInt(PropertyNames.ConversionPriority.ToString());

                // Maps the option to the converter's numeric flag, 1 for on and 0 for off.
                if (GetProvider().getBool(PN.AccelerateEncoding.ToString()))
                {
                    MediaConverter.acceleratorActivated = 1;
                }
                else
                {
                    MediaConverter.acceleratorActivated = 0;
                }
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringResources2.N1mX7xnWqy(14378));
            }
        }



        /// <summary>
        /// With no argument the combo box is enabled.
        /// </summary>
        private void SetPresetComboEnabled(bool e = true)
        {

            presetComboBox.Enabled = e;
        }



        private void OnTwitterClick(object sender, EventArgs e)
        {
            // The link is built from a template with the culture name. A nonzero result from
            // OpenUrlInBrowser is logged with the URL between two resource strings, and the same
            // pattern repeats in the link handlers below.
            var url = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.TwitterRedirectUrlTemplate, true, 0);

            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error(StringTable.StringResources2.N1mX7xnWqy(14422) + url + StringTable.StringResources2.N1mX7xnWqy(14464));
        }

        private void OnFacebookClick(object sender, EventArgs e)
        {
            var url = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.FacebookRedirectUrlTemplate, true, 0);
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error(StringTable.StringResources2.N1mX7xnWqy(14492) + url + StringTable.StringResources2.N1mX7xnWqy(14534));
        }

        private void OnGooglePlusClick(object sender, EventArgs e)
        {
            var url = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.GooglePlusRedirectUrlTemplate, true, 0);
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error(StringTable.StringResources2.N1mX7xnWqy(14562) + url + StringTable.StringResources2.N1mX7xnWqy(14604));
        }

        private void OnDonateClick(object sender, EventArgs e)
        {
            var url = BrareniaUrls.DonateUrl;
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error(StringTable.StringResources2.N1mX7xnWqy(14632) + url + StringTable.StringResources2.N1mX7xnWqy(14674));
        }

        /// <summary>
        /// StartupLabel is queued as a URL here, while OnOpenWebsiteClick opens the same value in
        /// the browser. ModeLabel is used the same way with OnOpenForumClick.
        /// </summary>
        private void OnStartupLabelClick(object sender, EventArgs e)
        {
            AddUrls((string)MediaDownloader.DownloadHelpers.StartupLabel, false, false, true, false, false);
        }

        private void OnModeLabelClick(object sender, EventArgs e)
        {
            AddUrls((string)MediaDownloader.DownloadHelpers.ModeLabel, false, false, true, false, false);
        }

        private void OnOpenWebsiteClick(object sender, EventArgs e)
        {
            string url;
            url = (string)MediaDownloader.DownloadHelpers.StartupLabel;

            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error(StringTable.StringResources2.N1mX7xnWqy(14702) + url + StringTable.StringResources2.N1mX7xnWqy(14744));
        }

        private void OnOpenForumClick(object sender, EventArgs e)
        {
            string url;
            url = (string)MediaDownloader.DownloadHelpers.ModeLabel;

            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error(StringTable.StringResources2.N1mX7xnWqy(14772) + url + StringTable.StringResources2.N1mX7xnWqy(14814));
        }

        private void OnFormShown(object sender, EventArgs e)
        {
            // In playlist mode none of the preset handling runs.
            if (IsPlaylistMode)
                return;
            if (Log.IsDebugEnabled)
                Log.Debug(StringTable.StringResources2.N1mX7xnWqy(14842));

            // A selected index of -1 means no selection, so 0 is kept.
            var presetIdx = 0;
            if (GetListSelectedIndex(presetComboBox) > -1)
            {
                presetIdx = GetListSelectedIndex(presetComboBox);
            }

            // For the classic program ID, with a nonzero selection and the desired quality at the
            // last preset index, quality is reset to the default preset. For example, with 5
            // presets a stored quality of 4 is reset and pending items are collected again.
            if (Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic && presetIdx > 0
                && GetProvider().getInt(PN.DesiredVideoQuality.ToString()) == GetPresetCount(presets.Presets) - 1)
            {
                GetProvider().set(PN.DesiredVideoQuality.ToString(), presets.DefaultPreset);
                CollectPendingItems();
            }

            // The preset is applied before its index is recorded. ConversionNeeded is then taken
            // from IsPlaylistAllowed, and the extender receives the estimated download size in MB.
            ApplyPreset();
            GetProvider().set(PN.LastPresetIndex.ToString(), presetIdx);
            GetProvider().set(PropertyNames.ConversionNeeded.ToString(), IsPlaylistAllowed());
            m_pExtender.DoAction(ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);
        }

        /// <summary>
        /// Empty handler: wiring an event to it makes that event do nothing.
        /// </summary>
        private void OnNoOp(object sender, EventArgs e)
        {
        }
    }
}
