/*
 * Builds the main window's Popular menu and runs the startup sequence of the partial Main form.
 * RunStartupSequence executes the download queue, falls back to BuildPopularItems when the
 * operation's result file is missing, and hands the items to PopulatePopularMenu.
 * PopulatePopularMenu tags each menu entry with its PopularListItem so that OnPopularItemClick can
 * add its URL. The rest of startup applies command-line presets, the output folder and URLs
 * through the shared settings provider, then clipboard auto-paste and the connection limit tied to
 * checkForAVG. ApplyActivationResult consumes a one-time registry marker and then hides the
 * startup banners.
 */
using System;
using System.Collections.Generic;
using AlnoZa.Utils;
using BundleResources = AlnoZa.YouTubeResources.Strings;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.Controls;
using System.Windows.Forms;
using AlnoZa.Presets;
using System.Threading;
using AlnoZa.SubscriptionMgr2;
using PopularListItem = AlnoZa.Utils.MediaFormatHelper.PopularListItem;
using PopularListCategory = AlnoZa.Utils.MediaFormatHelper.PopularListCategory;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        #region Methods

        /// <summary>
        /// Collects the presets in presets2 whose Category string equals the category name at index
        /// id, keeping their original order. It returns an empty list when nothing matches, and an
        /// out-of-range id fails on the Categories lookup.
        /// </summary>
        private IList<AlnoZa.Presets.Preset> GetPresetsByCategory(int id)
        {
        	if (Log.IsTraceEnabled) Log.Trace("Inside OLD_GetPresetListQualities");
            IList<AlnoZa.Presets.Preset> ret = new List<AlnoZa.Presets.Preset>();
            String category = presets2.Categories[id];

            foreach (Preset preset in presets2.Presets)
            {
                if (preset.Category == category)
                    ret.Add(preset);
            }
            return ret;
        }

        /// <summary>
        /// Both buttons stay disabled until the whole sequence below has finished.
        /// </summary>
        private void RunStartupSequence()
        {
            PasteButton.Enabled = false;
            ActionButton.Enabled = false;
            SysUtils.DisableClickSounds();
            UpdateProxySettings();

            // The ads parameters are fetched on a separate thread with the caller's UI culture, so
            // localized resources used there match the window's language.
            Thread getAdsParamsThread = new Thread(AlnoZa.Utils.AdsHelper.getAdsParams);
            getAdsParamsThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            getAdsParamsThread.Start();

            ExecuteOperation(downloadQueue);
            // If the queue operation produced no result file, the built-in list is used so the
            // Popular menu is never filled from a missing file.
            if (!FileExists(GetOperationResult(downloadQueue)))
                downloadQueue.popularItems = BuildPopularItems();
            PopulatePopularMenu(downloadQueue.popularItems);
            itemView.Refresh();

            if (CommandLineHelper.ReadCmdArgs())
            {
                // PresetDIndex is 1-based: an argument of 3 stores index 2. An out-of-range value
                // only writes the default preset when no quality is stored yet, so an existing
                // choice survives.
                if (CommandLineHelper.PresetDIndex > 0 && CommandLineHelper.PresetDIndex <= presets.Presets.Count)
                    GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), CommandLineHelper.PresetDIndex - 1);
                else
                    if (!GetProvider().containsKey(Defs.PN.DesiredVideoQuality.ToString()))
                        GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), presets.DefaultPreset);

                // PresetCIndex is also 1-based against presets2. Zero selects the first combo
                // entry only with a DummyExtender, and larger out-of-range values are ignored.
                if (CommandLineHelper.PresetCIndex > 0)
                {
                    if (CommandLineHelper.PresetCIndex <= presets2.Presets.Count)
                        SelectPreset(CommandLineHelper.PresetCIndex - 1);
                }
                else
                    if (CommandLineHelper.PresetCIndex == 0 && m_pExtender is DummyExtender)
                        presetComboBox.SelectedIndex = 0;

                if (!string.IsNullOrEmpty(CommandLineHelper.OutputDir))
                {
                    GetProvider().set(Defs.PN.OutputFolder.ToString(), CommandLineHelper.OutputDir);
                    Log.Debug("Set default output directory: " + CommandLineHelper.OutputDir);
                }
            }

            // The paste-playlist prompt is switched off while command-line URLs are added and then
            // restored, so those URLs are added without asking.
            bool askToPastePlaylist = GetProvider().getBool(PropertyNames.AskToPastePlaylist.ToString());
            GetProvider().set(PropertyNames.AskToPastePlaylist.ToString(), false);

            if (!String.IsNullOrEmpty(CommandLineHelper.Urls))
                AddUrls(CommandLineHelper.Urls, true, false, true, false, false);

            if (!String.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
                StartDownloadFromUrl(CommandLineHelper.UrlsFilePath, true, false);

            GetProvider().set(PropertyNames.AskToPastePlaylist.ToString(), askToPastePlaylist);

            bool saveHistory = GetProvider().getBool(PropertyNames.SaveHistory.ToString());

            // The argument is true only when no URLs or URL file came from the command line.
            if (saveHistory)
                RefreshItemList(String.IsNullOrEmpty(CommandLineHelper.Urls) && String.IsNullOrEmpty(CommandLineHelper.UrlsFilePath));

            // Buttons are re-enabled only after command-line URLs and history are loaded.
            PasteButton.Enabled = true;
            PasteButton.Focus();
            UpdateButtonStates();
            UpdateEmptyState();

            bool autoPasteUrl = GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString());

            // Clipboard text is added the same way as command-line URLs, with the same flags.
            if (autoPasteUrl && Clipboard.ContainsText())
                AddUrls(Clipboard.GetText(), true, false, true, false, false);

            if (GetProvider().getBool(PropertyNames.NotifyAboutRunningAvg.ToString()) && Functions.checkForAVG())
            {
                ToggleRunningAvgNotice();

                // Lowering the connection count depends on both the notice setting and
                // LimitDownloadTo3threads. ToggleRunningAvgNotice runs first and may turn the
                // notice off for later starts.
                if (GetProvider().getBool(PropertyNames.LimitDownloadTo3threads.ToString()))
                    GetProvider().set(PropertyNames.NumberOfConnections.ToString(), NR_OF_CONNECTIONS_IF_AVG_RUNNING);
            }
        }

        /// <summary>
        /// Builds the fallback Popular entries from parallel lists: index i of titles, urls,
        /// groupIds, categories and imageResourceNames describes one item, so all five lists must
        /// stay the same length and order.
        /// </summary>
        private List<PopularListItem> BuildPopularItems()
        {
            var titles = new List<string>() {"Most Trending Music Videos",
                "Shown in the United States",
                "Hits of the Week",
                "Hot Charts",
                AlnoZa.YouTubeResources.Strings.Funny_Clips_UK,
                AlnoZa.YouTubeResources.Strings.Funny_Clips_US};

            var urls = new List<string>()
            {
                "http://www.youtube.com/watch?v=VwC34Rj7neA&list=PL55713C70BA91BD6E", 
                "http://www.youtube.com/watch?v=nNmAckxxxN8&list=PLDFFD8473E62FF95A",
                "http://www.youtube.com/watch?v=2wKARVdmaco&list=PL4rkPYQWXLU5IUbHAuDwjDEpOfIQOYXko",
                "http://www.youtube.com/watch?v=ri8g69fALsY&list=PLa3ZZJFCakxeQDcavO3nSGxXSCm3Ur9Ne",
                "http://www.youtube.com/watch?v=ED7Mg7VPmOs&playnext=1&list=PL4694E72754D20BEF&index=1",
                "http://www.youtube.com/watch?v=DDwSt0iDO2s&playnext=1&list=PL204B49E949BE39F1&index=1"
            };

            // Every group id is 0, so PopulatePopularMenu inserts no separators between these
            // entries.
            var groupIds = new List<uint>() { 0, 0, 0, 0, 0, 0 };
            var categories = new List<int>() { 0, 0, 0, 0, 0, 0 };
            var imageResourceNames = new List<string>()
            {
                "official_music_videos",
                "shown_usa",
                "hits_of_week",
                "hot_charts",
                "funny_videos_UK",
                "funny_videos_US"
            };
            var populatedItems = new List<PopularListItem>();
            bool isYouTubeConverter = Programs.GetProgramID(this.Id) == Programs.ID.FreeYouTubeToMP3ConverterClassic;
            for (int i = 0; i < titles.Count; i++)
            {
                // The last two titles are the funny-clip resources, so those two entries are
                // always skipped.
                if ((titles[i] == AlnoZa.YouTubeResources.Strings.Funny_Clips_UK) || (titles[i] == AlnoZa.YouTubeResources.Strings.Funny_Clips_US))
                    continue;

                if (isYouTubeConverter && ((titles[i] == BundleResources.YOUTUBE_TOP_WEEK_PREFIX + DateTime.Now.Year)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.WeeklyTop) || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Billboard20)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.WeeklyTop_Tech_AllPlatforms) || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Billboard20_Tech_AllPlatforms)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.WeeklyTop_Tech_COL) || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Billboard20_Tech_COL)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Billboard20_Tech_Mobile)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.WeeklyTop_Tech_Mobile) || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Official_Music_Videos_Tech)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Most_Popular_Frequent_in_the_last_hours) || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Most_Popular_Frequent_in_the_last_hours_1)
                                    || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Most_Popular_Life) || titles[i].Equals(AlnoZa.YouTubeResources.Strings.Most_Popular_Viral)))
                    continue;

                // Official_Music_Videos_Tech_AllPlatforms is excluded only when the program is not
                // the converter.
                if (!isYouTubeConverter && titles[i].Equals(AlnoZa.YouTubeResources.Strings.Official_Music_Videos_Tech_AllPlatforms))
                    continue;

                var item = new PopularListItem(urls[i], titles[i], groupIds[i], (PopularListCategory)categories[i], imageResourceNames[i]);
                populatedItems.Add(item);
            }

            return populatedItems;
        }

        /// <summary>
        /// Rebuilds the drop-down from scratch each call. With a null or empty list, only the
        /// configure entry is shown.
        /// </summary>
        private void PopulatePopularMenu(IList<PopularListItem> items)
        {
            popularMenuItem.DropDownItems.Clear();
            if (items == null || items.Count == 0)
            {
                popularMenuItem.DropDownItems.Add(ConfigurePopularMenuItem);
                return;
            }
            // Items must be ordered by ascending GroupId: a separator is added only when the group
            // id increases. For ids 0,0,1,1,2, separators go before the third and fifth entries.
            uint currentGroup = items[0].GroupId;

            try
            {
                foreach (PopularListItem item in items)
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    // Latest and LatestFunny items get their title inserted into a localized
                    // format string, and any other category shows the plain title.
                    menuItem.Text =
                        item.Category == PopularListCategory.Latest ?
                            string.Format(AlnoZa.YouTubeResources.Strings.LatestFrom, item.Title) :
                            item.Category == PopularListCategory.LatestFunny ?
                                string.Format(AlnoZa.YouTubeResources.Strings.LatestFunnyFrom, item.Title) :
                                item.Title;
                    // The Tag carries the item to OnPopularItemClick.
                    menuItem.Tag = item;
                    if (!string.IsNullOrEmpty(item.ImageResourceName))
                    {
                        menuItem.Image = MediaDownloader.DownloadHelpers.LoadResourceBitmap(item.ImageResourceName);
                    }
                    menuItem.Click += OnPopularItemClick;
                    if (currentGroup < item.GroupId)
                    {
                        popularMenuItem.DropDownItems.Add(new ToolStripSeparator());
                        currentGroup = item.GroupId;
                    }
                    popularMenuItem.DropDownItems.Add(menuItem);
                }
            }
            catch (Exception)
            {
            }

            // The trailing separator and configure entry are added even when the loop above
            // stopped on an exception.
            popularMenuItem.DropDownItems.Add(DonateMenuSeparator);
            popularMenuItem.DropDownItems.Add(ConfigurePopularMenuItem);
        }

        /// <summary>
        /// Handles clicks on every generated Popular entry. A Tag that is not a PopularListItem is
        /// ignored.
        /// </summary>
        private void OnPopularItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            PopularListItem item = menuItem.Tag as PopularListItem;

            if (item != null)
            {
                AddUrls(item.Url, false, false, false, false, false);
            }
        }
 
        /// <summary>
        /// The dialog edits the inverse of NotifyAboutRunningAvg through the ref flag. The result
        /// is inverted back, so ticking "don't show" stores false.
        /// </summary>
        private void ToggleRunningAvgNotice()
        {
            bool dontShow = !GetProvider().getBool(PropertyNames.NotifyAboutRunningAvg.ToString());
            AVGDialogForm dlg = new AVGDialogForm();
            dlg.ShowModal(ref dontShow);

            GetProvider().set(PropertyNames.NotifyAboutRunningAvg.ToString(), !dontShow);
        }
 
        /// <summary>
        /// Does nothing once m_bActivated is set. Otherwise it applies the post-activation settings
        /// only while the RecentlyActivated registry marker exists.
        /// </summary>
        void ApplyActivationResult(ActivationResult state)
        {
            if (m_bActivated)
                return;

            if(Log.IsDebugEnabled)
                Log.Debug("");

            try
            {
                // Opens the program's key under HKEY_CURRENT_USER. Any registry or settings
                // failure is swallowed, leaving the rest of the steps undone.
                Regedit key = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.BRARENIA_REG_KEY, true);
                key.Open(true);
                if (key.IsValueExists(Defs.PN.RecentlyActivated.ToString()))
                {
                    ReadSubscriptionInfo();
                    GetProvider().set(PropertyNames.EnableAcceleratedDownload.ToString(), true);
                    GetProvider().set(PropertyNames.NumberOfConnectionsThroughProxy.ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
                    // Deleting the marker after applying the settings makes these steps run once
                    // per activation.
                    key.DeleteValue(Defs.PN.RecentlyActivated.ToString(), false);
                    HideStartupBanners();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Closes the web banner and the startup control only when m_bActivated is true and each
        /// control exists and is shown. Otherwise it leaves both in place.
        /// </summary>
        private void HideStartupBanners()
        {
            if (m_bActivated)
            {
                if (webBanner != null)
                {
                    if (IsControlShown(webBanner))
                    {
                        webBanner.CloseBanner();
                    }
                }
            }

            if (m_bActivated)
            {
                if (startupControl != null)
                {
                    if (IsControlShown(startupControl))
                    {
                        OnStartupClosed();
                    }
                }
            }
        }
        #endregion
    }
}
