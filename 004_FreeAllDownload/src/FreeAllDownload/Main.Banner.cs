/*
 * Part of the main form that sums download progress, marks items as failed or dated, assigns a
 * quality preset to an item, opens the output folder, writes settings back to the registry, and
 * runs an in-window web banner. The banner is created hidden by InitWebBanner, and its events
 * resize the item list: OnBannerReady shrinks the list to make room above the footer, while
 * OnCloseBanner gives that height back or, before activation, restarts the progress timer.
 * Handlers that touch controls re-invoke themselves on the UI thread when called from another
 * thread. Per-item data is read from each item's UserData as a DliItemInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using static AlnoZa.Utils.AdsHelper;
using MediaDownloader;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Weighted total of every item that is in progress or pending: each item's progress (0 to
        /// 100) is multiplied by its share of the selected duration. Example: a 30 s item at 40%
        /// and another at 80%, with 60 s selected, give 40*0.5 + 80*0.5 = 60. Pending items that
        /// are not in progress count as 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetOverallProgress()
        {
            float totalProgress = 0f;
            try
            {
                float selectedDuration = (float)GetSelectedDuration();

                foreach (DliItem item in itemView.Items)
                {
                    if (!DownloadHelpers.IsItemInProgress(item) && !PendingItems.Contains(item))
                    {
                        continue;
                    }

                    // Multi-items are weighted by the duration of their selected videos only, not
                    // by the whole item's duration.
                    double duration = 0;

                    if (item.IsMultiItem)
                    {
                        duration = (item.UserData as DliItemInfo).SelectedVideosDuration;
                    }
                    else
                    {
                        duration = item.Duration;
                    }

                    // Duration is a double, so a selected duration of zero gives infinity or NaN
                    // here rather than throwing.
                    duration /= selectedDuration;

                    float progress;
                    if (!DownloadHelpers.IsItemInProgress(item))
                    {
                        progress = 100f;
                    }
                    else if (!item.IsMultiItem && GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()))
                    {
                        // When conversion is needed, downloading fills 0 to 50 and converting
                        // fills 50 to 100. Example: converting at Progress 40 gives 50*(1+0.4) =
                        // 70, while downloading at 40 gives 20.
                        progress = 50f * ((item.State == DliItem.ItemState.Converting ? 1 : 0) + item.Progress / 100f);
                    }
                    else
                    {
                        progress = item.Progress;
                    }

                    totalProgress += (float)(progress * duration);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged, and the sum built so far is returned.
                BrareniaMain.Log.Error(StringTable.StringResources2.GetString(9312) + e.Message);
            }
            return totalProgress;
        }

        /// <summary>
        /// Calls from a worker thread are re-run on the UI thread. A null or empty message falls
        /// back to the generic downloading error text, and the status is applied before the state
        /// becomes Failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportItemError(DliItem i, string message)
        {
            if (InvokeRequired)
            {
                Invoke(new ItemErrorCallback(ReportItemError), new object[] { i, message });
                return;
            }
            DownloadHelpers.ApplyErrorStatus(i, (i.UserData as DliItemInfo).LastError, string.IsNullOrEmpty(message) ? (string)GetDownloadingErrorMessage() : message);
            i.State = DliItem.ItemState.Failed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDownloadDate(DliItem i, DateTime downloadDate)
        {
            (i.UserData as DliItemInfo).DownloadDate = downloadDate;
        }

        /// <summary>
        /// Records the current time as the download date and shows it in the item's status,
        /// formatted with a resource format string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StampDownloadDate(DliItem i)
        {
            (i.UserData as DliItemInfo).DownloadDate = DateTime.Now;
            i.Status = (i.UserData as DliItemInfo).DownloadDate.ToString(StringTable.StringResources2.GetString(9378));
        }

        /// <summary>
        /// Reads the desired video quality and the MP4 preference from the provider and passes them
        /// to AssignPresetToItem with the loaded preset list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueueItemDownload(DliItem item)
        {
            int quality;

            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(9406));
            }

            quality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());

            DownloadHelpers.AssignPresetToItem(presets.Presets, quality, item, GetProvider().getBool(PropertyNames.PreferMP4.ToString()));
        }

        /// <summary>
        /// With exactly one selected item, this defers to the per-item open-folder handler.
        /// Otherwise it creates the configured output folder if needed and opens it through the
        /// shell. Any failure is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenOutputFolder()
        {
            ProcessStartInfo processStartInfo;

            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(9476));
            }
            if (itemView.SelectedItems.Count == 1)
            {
                OnOpenFolderClick(null, null);
                return;
            }
            try
            {
                Directory.CreateDirectory(GetProvider().getString(Defs.PN.OutputFolder.ToString()));

                if (!Directory.Exists(GetProvider().getString(Defs.PN.OutputFolder.ToString())))
                {
                    return;
                }
                processStartInfo = new ProcessStartInfo(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
                MediaDownloader.DownloadHelpers.StartProcess(processStartInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares each of the two flags with its current registry value and writes only those
        /// that differ. It then saves the proxy settings and the base values, and finally stores 0
        /// under ProgramTerminatedUnexpectedly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WriteProviderValues()
        {
            bool useCookiesInRegistry;
            bool parsePlaylistsInRegistry;

            // Registry integers greater than zero count as true; a missing value defaults to 1, so
            // it reads as true.
            useCookiesInRegistry = Regedit.ReadInt(false, Programs.BRARENIA_REG_ROOT + Programs.ID.FreeStudio.ToString(), Defs.CommonPN.UseCookies.ToString(), 1) > 0;
            parsePlaylistsInRegistry = Regedit.ReadInt(false, Programs.BRARENIA_REG_ROOT + Programs.ID.FreeStudio.ToString(), PropertyNames.ParseDMPlaylists.ToString(), 1) > 0;

            // The provider default is also true, so if both the provider and the registry lack a
            // value, nothing is written.
            bool useCookies = GetProvider().get<bool>(Defs.CommonPN.UseCookies.ToString(), true);
            if (useCookiesInRegistry != useCookies)
            {
                Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), (useCookies ? 1 : 0));
            }

            {
                bool parsePlaylists = GetProvider().get<bool>(PropertyNames.ParseDMPlaylists.ToString(), true);

                if (parsePlaylistsInRegistry != parsePlaylists)
                {
                    Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), PropertyNames.ParseDMPlaylists.ToString(), (parsePlaylists ? 1 : 0));
                }
            }

            this.WriteProxySettingsToRegistry();

            base.WriteProviderValues();

            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.PN.ProgramTerminatedUnexpectedly.ToString(), 0);
        }

        /// <summary>
        /// Must run before showBanner, which returns early while webBanner is null. The banner
        /// starts hidden and gets a regular-style copy of the form's font.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitWebBanner()
        {
            webBanner = new WebBanner(BrareniaMain.Log);
            webBanner.Parent = this;
            webBanner.Visible = false;

            webBanner.Font = new Font(this.Font, FontStyle.Regular);

            // The link click opens the store, and the ready and close events adjust the item view
            // height.
            webBanner.onLinkClicked += new EventHandler<LinkLabelLinkClickedEventArgs>(OnLinkClicked);
            webBanner.onCloseBanner += new EventHandler<EventArgs>(OnCloseBanner);
            webBanner.onBannerReady += new EventHandler<EventArgs>(OnBannerReady);
            webBanner.onPageLoaded += new VoidStringDelegate(OnPageLoaded);
            webBanner.onBlackLinkNavigation += new VoidDelegate(OnBlackLinkNavigation);
        }

        /// <summary>
        /// Refreshes the banner with MessageTimer stopped. Restarting the Windows Forms timer
        /// begins a full interval again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBlackLinkNavigation()
        {
            MessageTimer.Stop();
            RefreshAdBanner(true, false);
            MessageTimer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPageLoaded(string url)
        {
        }

        /// <summary>
        /// Shows the native offer dialog, passing the window handle and the UI culture converted to
        /// a Qt language name. Only results 4 or 5 go on to open the store page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPremiumOffer(bool fromBanner = false)
        {
            string cultureName;
            string url;
            int result;

            cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            result = -1;

            result = dlforms.showPremiumOfferForm((uint)this.Handle.ToInt32(), LocaleUtils.csharpLangToQtLang(cultureName));

            if (result != 4 && result != 5)
            {
                return;
            }

            // Builds the store URL for the culture. It removes the HTTP prefix, replaces one
            // resource substring with another, and puts the prefix back in front.
            url = BrareniaUrls.kHttpPrefix + LocaleUtils.FormatBrareniaStringWithCultureID(BrareniaUrls.StoreUrl, false, 0, false).Replace(BrareniaUrls.kHttpPrefix, "").Replace(StringTable.StringResources2.GetString(9524), StringTable.StringResources2.GetString(9532));

            if (fromBanner)
            {
                url = url + StringTable.StringResources2.GetString(9538);
            }
            try
            {
                var startInfo = new ProcessStartInfo(url);
                startInfo.WindowStyle = ProcessWindowStyle.Maximized;
                Process.Start(startInfo);
                // The analytics event is sent only when the call came from the banner and
                // Process.Start did not throw. Launch errors are swallowed.
                if (fromBanner)
                {
                    sendBrareniaAnalyticsEvent(new List<string>() { StringTable.StringResources2.GetString(9562), StringTable.StringResources2.GetString(9580), StringTable.StringResources2.GetString(9592) });
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBannerReady(object sender, EventArgs e)
        {
            // Places the banner directly above the footer label and takes its height from the item
            // view. OnCloseBanner adds that height back when the form is activated.
            webBanner.Location = new Point(0, footerLabel.Top - webBanner.Height);
            itemView.Height -= webBanner.Height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCloseBanner(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler<EventArgs>(OnCloseBanner), new object[] { sender, e });
                return;
            }
            // If the form is activated, the message timer is stopped and the layout is restored.
            // Otherwise ProgressTimer's Tag is reset to 0 and the timer is started.
            if (m_bActivated)
            {
                MessageTimer.Stop();

                itemView.Height += webBanner.Height;
                LayoutControls2();
            }
            else
            {
                ProgressTimer.Tag = 0;
                ProgressTimer.Start();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenStore(sender, null);
        }

        /// <summary>
        /// Does nothing when the banner was never created, is already visible, or has no link.
        /// Otherwise it sets the link text with the subscription price, shows the banner, starts
        /// MessageTimer and lays out the controls again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void showBanner(CommonAdsUrl lnk, int delayInMs = 100)
        {
            if (InvokeRequired)
            {
                Invoke(new AdDisplayCallback(showBanner), new object[] { lnk, delayInMs });
                return;
            }

            if (webBanner == null)
            {
                return;
            }

            if (webBanner.Visible)
            {
                return;
            }

            if (lnk == null)
            {
                return;
            }

            webBanner.LinkText = string.Format(AlnoZa.YouTubeResources.Strings.SubscriptionLinkText, SUBSCRIPTION_PRICE);
            webBanner.Parent = this;
            webBanner.Visible = true;
            webBanner.showBanner(lnk, delayInMs, 0);
            MessageTimer.Start();
            LayoutControls2();
        }

        /// <summary>
        /// Null or empty input is returned unchanged. If the folder does not end with one resource
        /// string, another is appended. The My Music path is returned only when all of these hold:
        /// a preset is selected, its lowercased category differs from a resource value, it is
        /// audio-only, and the folder equals the My Videos path. In every other case the folder is
        /// returned as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ResolveDownloadFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return folder;
            }

            if (!folder.EndsWith(StringTable.StringResources2.GetString(9616)))
            {
                folder = folder + StringTable.StringResources2.GetString(9622);
            }

            if (GetSelectedPreset() == null)
            {
                return folder;
            }

            if (AreStringsEqual(GetSelectedPreset().Category.ToLower(), StringTable.StringResources2.GetString(9628)))
            {
                return folder;
            }

            if (!GetSelectedPreset().IsAudioOnly())
            {
                return folder;
            }

            if (!StringsEqual(FileUtils.GetMyVideoFolderPath(), folder))
            {
                return folder;
            }

            return FileUtils.GetMyMusicFolderPath();
        }
    }
}
