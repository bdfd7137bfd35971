/*
 * Handlers for the main window's menus: most read or write state on this form, open web pages, or
 * add URLs to the download list through AddUrls. Opening handlers for the settings, item and help
 * menus refresh check marks and enabled states from the settings provider, activation flag and
 * item view just before the menu shows. Action handlers work on itemView's selection or on
 * downloadQueue. Web links are built from culture-dependent templates and resource strings, and a
 * nonzero return from the NetUtils open calls is treated as failure and logged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Reads each toggle's current value from the provider every time the menu opens, so the
        /// check marks follow changes made elsewhere in the program.
        /// </summary>
        private void UpdateSettingsMenu(object sender, EventArgs e)
        {
            AutoDownloadMenuItem.Checked = GetProvider().getBool(PropertyNames.AutoDownload.ToString());
            ShutDownWhenDoneMenuItem.Checked = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString());
            subtitlesMenuItem.Checked = GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString());
            fullDetectionMenuItem.Checked = GetProvider().getBool(PropertyNames.FullDetection.ToString());
            SkipDownloadedMenuItem.Checked = GetProvider().getBool(PropertyNames.SkipDownloading.ToString());
        }

        private void OpenStore(object sender, EventArgs e)
        {
            // NetUtils reports success as 0, so any other value is logged as an error.
            if (NetUtils.OpenStoreUrl() != 0)
                Log.Error(StringTable.StringResources2.GetString(21638));
        }

        private void OpenHomePage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(21710), false, false, false, false, false);
        }

        private void OnExitClick(object sender, EventArgs e)
        {
            // Cleared before exiting so that code which checks minimizeToTray during shutdown sees
            // it turned off.
            minimizeToTray = false;
            Application.Exit();
        }

        private void OpenOutputFolder(object sender, EventArgs e)
        {
            FileUtils.OpenDirectory(getOutputFolder());
        }

        /// <summary>
        /// Once activated, the premium item is shown checked and disabled and the buy item is
        /// hidden. Before activation it is the other way round.
        /// </summary>
        private void OnHelpMenuOpening(object sender, EventArgs e)
        {
            PremiumMenuItem.Enabled = !m_bActivated;
            PremiumMenuItem.Checked = m_bActivated;
            BuyPremiumMenuItem.Visible = !m_bActivated;
            CheckFirstLinkMenuItem.Enabled = itemView.Items.Count > 0;
        }

        /// <summary>
        /// Each selected item is passed on its own, so a selection of N items makes N calls.
        /// </summary>
        private void OnPauseSelectedClick(object sender, EventArgs e)
        {
            foreach (var item in itemView.SelectedItems)
                PauseDownloadingItems(item);
        }

        private void OnResumeSelectedClick(object sender, EventArgs e)
        {
            foreach (var item in itemView.SelectedItems)
                ResumePausedDownloads(item);
        }

        /// <summary>
        /// Returns true as soon as any selected item is Completed. Returns false when nothing is
        /// selected or when no selected item is Completed.
        /// </summary>
        private bool AllItemsCompleted()
        {
            foreach (var item in itemView.SelectedItems)
                if (item.State == DliItem.ItemState.Completed)
                    return true;
            return false;
        }

        /// <summary>
        /// UpdateMenuStates runs first, so for any item it also sets, the assignments below are the
        /// ones that stay.
        /// </summary>
        private void UpdateItemMenus(object sender, EventArgs e)
        {
            UpdateMenuStates();
            RemoveAllMenuItem.Enabled = HasActiveItems();
            AddSelectedAgainMenuItem.Enabled = itemView.SelectedItems.Count > 0;
            ClearFinishedMenuItem.Enabled = IsOperationDone(downloadQueue);
            FinishedTagsMenuItem.Enabled = CanOperationRun(downloadQueue);
        }

        /// <summary>
        /// Tells the item view that its parent is active again once a menu drop-down closes.
        /// </summary>
        private void OnMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            itemView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        private void OnHistoryClick(object sender, EventArgs e)
        {
            // The playlist is reloaded before the lists are read, so PendingItems reflects what
            // was loaded.
            downloadQueue.LoadPlaylist();
            // Finished items go in first and pending items after them, so the history form gets
            // that order.
            List<DliItem> recentlyCompleted = new List<DliItem>();
            foreach (var completedItem in FinishedItems)
                recentlyCompleted.Add(completedItem);
            
            foreach (var item in downloadQueue.PendingItems)
                recentlyCompleted.Add(item);

            // OnHistoryClosing is hooked to the history form's closing event before the form is
            // shown.
            GetHistoryForm().FormClosing += OnHistoryClosing;
            GetHistoryForm().ShowHistory(recentlyCompleted, GetProvider());
        }

        private void OpenFeaturedPage(object sender, EventArgs e)
        {
            // Unlike the page handlers further down, the featured, weekly and billboard list
            // handlers pass true as the third AddUrls flag. All the other flags are false.
            AddUrls(StringTable.StringResources2.GetString(21782), false, false, true, false, false);
        }

        private void OpenWeeklyTopList(object sender, EventArgs e)
        {
            // The date string for the given list type is appended to the resource base string to
            // make the final URL.
            AddUrls(StringTable.StringResources2.GetString(21868) + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.WeeklyTop), false, false, true, false, false);
        }

        private void OpenBillboardList(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(21956) + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.Billboard20), false, false, true, false, false);
        }

        /// <summary>
        /// The dialog is modal. While it is open, any proxy change it raises runs
        /// ApplyProxySettings.
        /// </summary>
        private void OpenTroubleshooter(object sender, EventArgs e)
        {
            AlnoZa.Troubleshooter.Troubleshooter troubleshooter;
            troubleshooter = new AlnoZa.Troubleshooter.Troubleshooter(GetProvider(), Log);
            troubleshooter.OnProxyChanged += new VoidDelegate(ApplyProxySettings);
            troubleshooter.ShowDialog(this);
        }

        /// <summary>
        /// Writes the settings to the registry first, then applies them through
        /// UpdateProxySettings.
        /// </summary>
        private void ApplyProxySettings()
        {
            WriteProxySettingsToRegistry();
            UpdateProxySettings();
        }

        private void OpenCompanyWebsite(object sender, EventArgs e)
        {
            // If the UI culture name matches any of three resource strings, it is replaced by a
            // fourth before the URL template is filled in.
            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            if (cultureName == StringTable.StringResources2.GetString(22038)
                || cultureName == StringTable.StringResources2.GetString(22052)
                || cultureName == StringTable.StringResources2.GetString(22066))
                cultureName = StringTable.StringResources2.GetString(22080);

            string rootUrl = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            // Appends a suffix only when the root does not already end with the checked string, so
            // the suffix is never doubled.
            if (!rootUrl.EndsWith(StringTable.StringResources2.GetString(22094)))
                rootUrl = rootUrl + StringTable.StringResources2.GetString(22100);

            string pageUrl = rootUrl + StringTable.StringResources2.GetString(22106);
            if (NetUtils.OpenUrlInBrowser(pageUrl) != 0)
            {
                // The full URL is included in the logged error message.
                Log.Error(StringTable.StringResources2.GetString(22124) + pageUrl + StringTable.StringResources2.GetString(22166));
            }
        }

        /// <summary>
        /// Builds the URL the same way as OpenCompanyWebsite, with its own resource strings for the
        /// culture names, suffix check and page path.
        /// </summary>
        private void OpenForumWebsite(object sender, EventArgs e)
        {
            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            if (cultureName == StringTable.StringResources2.GetString(22194)
                || cultureName == StringTable.StringResources2.GetString(22208)
                || cultureName == StringTable.StringResources2.GetString(22222))
                cultureName = StringTable.StringResources2.GetString(22236);

            string rootUrl = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            if (!rootUrl.EndsWith(StringTable.StringResources2.GetString(22250)))
                rootUrl = rootUrl + StringTable.StringResources2.GetString(22256);

            string pageUrl = rootUrl + StringTable.StringResources2.GetString(22262);
            if (NetUtils.OpenUrlInBrowser(pageUrl) != 0)
            {
                Log.Error(StringTable.StringResources2.GetString(22338) + pageUrl + StringTable.StringResources2.GetString(22380));
            }
        }

        /// <summary>
        /// Edits only the first selected item. The method needs at least one item to be selected.
        /// </summary>
        private void EditSelectedTitle(object sender, EventArgs e)
        {
            this.itemView.SelectedItems[0].EditTitle();
        }

        /// <summary>
        /// This handler and the page handlers after it add a single resource URL with every AddUrls
        /// flag false.
        /// </summary>
        private void OpenDownloadsPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(22408), false, false, false, false, false);
        }

        private void OpenWeeklyTopPage(object sender, EventArgs e)
        {
            // The weekly top date string is appended in the same way as in OpenWeeklyTopList, but
            // here all flags are false.
            AddUrls(StringTable.StringResources2.GetString(22494)
                + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.WeeklyTop),
                false, false, false, false, false);
        }

        private void OpenBillboardPage(object sender, EventArgs e)
        {
            // Works like OpenBillboardList but with a different base string and all flags false.
            AddUrls(StringTable.StringResources2.GetString(22582)
                + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.Billboard20),
                false, false, false, false, false);
        }

        private void OpenAboutPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(22664), false, false, false, false, false);
        }

        private void OpenFaqPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(22726), false, false, false, false, false);
        }

        private void OpenContactPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(22832), false, false, false, false, false);
        }

        private void OpenPrivacyPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(22926), false, false, false, false, false);
        }

        private void OpenTermsPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(23008), false, false, false, false, false);
        }

        private void OpenUninstallPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(23104), false, false, false, false, false);
        }

        private void OpenDonatePage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(23210), false, false, false, false, false);
        }

        private void OpenTutorialPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(23304), false, false, false, false, false);
        }

        private void OpenNewsPage(object sender, EventArgs e)
        {
            AddUrls(StringTable.StringResources2.GetString(23400), false, false, false, false, false);
        }

        private void OpenSupportForumPage(object sender, EventArgs e)
        {
            // This is the last page handler in the file. It follows the same all-false AddUrls
            // pattern as the ones above.
            AddUrls(StringTable.StringResources2.GetString(23508), false, false, false, false, false);
        }
    }
}
