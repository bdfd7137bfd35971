using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    /// <summary>
    /// The main window's constructor and designer code (lost with the original, written again):
    /// the plainest layout that shows every control, menu and timer main.cs declares, each
    /// handler wired to the event its name and signature say.
    /// </summary>
    public partial class Main : BrareniaMain
    {
        public Main()
        {
            InitializeComponent();

            syncLock = new object();
            SelectedItem = new object();
            ActiveItem = new object();
            PendingSelection = new object();
            PendingFilter = new object();
            PendingTag = new object();
            pendingState = new object();
            PauseSignal = new ManualResetEvent(false);
            StopSignal = new ManualResetEvent(false);
            PendingItems = new List<DliItem>();
            FinishedItems = new List<DliItem>();
            DownloadList = new List<DliItem>();
            ProcessedList = new List<DliItem>();
            ActiveTheme = new FreeNicoVideoDownload.StreamDefComparer();
            // Three automatic retry passes (see ProcessDownloads); output numbering starts at 1.
            RetryLimit = 3;
            SavedHeight = 1;
            DpiHelper = CurrentProgressState = new DisplaySettings(this);
            InitWebBanner();
        }

        private static ToolStripMenuItem NewMenuItem(string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (click != null)
                item.Click += click;
            return item;
        }

        private void InitializeComponent()
        {
            Components = new Container();

            // Menus: the menu bar, the list's context menu, the tray menu, the progress menu and
            // the format menu (filled in code).
            MainMenuStrip = new MenuStrip();
            ItemContextMenu = new ContextMenuStrip(Components);
            TrayContextMenu = new ContextMenuStrip(Components);
            TrayMenu = new ContextMenuStrip(Components);
            ProgressContextMenu = new ContextMenuStrip(Components);

            FileMenuItem = NewMenuItem("File", null);
            GoToMenuItem = NewMenuItem("Paste links", OnOutputFolderClick);
            GoToMenuItem.ShortcutKeys = Keys.Control | Keys.V;
            ScaleMenuItem = NewMenuItem("Open a file of links...", miOpenLinkFile_Click);
            NewPlaylistMenuItem = NewMenuItem("Export links...", ExportUrlList);
            SavePlaylistMenuItem = NewMenuItem("Restore the saved list", SetBusyState);
            HistoryMenuItem = NewMenuItem("History", OnHistoryClick);
            FileMenuSeparator = new ToolStripSeparator();
            ZoomOutMenuItem = NewMenuItem("Exit", OnExitClick);
            FileMenuItem.DropDownItems.AddRange(new ToolStripItem[] { GoToMenuItem, ScaleMenuItem, NewPlaylistMenuItem,
                SavePlaylistMenuItem, HistoryMenuItem, FileMenuSeparator, ZoomOutMenuItem });

            EditMenuItem = NewMenuItem("Edit", null);
            EditMenuItem.DropDownOpening += UpdateItemMenus;
            CopyMenuItem = NewMenuItem("Add the selected links again", OnCopyUrlsClicked);
            RedoMenuItem = NewMenuItem("Move up", moveUpItems);
            SelectMenuItem = NewMenuItem("Move down", moveDownItems);
            EditMenuSeparator = new ToolStripSeparator();
            ClearCacheMenuItem = NewMenuItem("Clear the finished downloads", miClearListExceptDownloading_Click);
            DeleteAllMenuItem = NewMenuItem("Remove all", OnRemoveAllClicked);
            EditTagsMenuItem = NewMenuItem("Remove the first link", OnListChanged);
            TagsMenuSeparator = new ToolStripSeparator();
            TagsMenuItem = NewMenuItem("Tags of finished downloads...", CollectCompletedAndTag);
            EditMenuItem.DropDownItems.AddRange(new ToolStripItem[] { CopyMenuItem, RedoMenuItem, SelectMenuItem, EditMenuSeparator,
                ClearCacheMenuItem, DeleteAllMenuItem, EditTagsMenuItem, TagsMenuSeparator, TagsMenuItem });

            ViewMenuItem = NewMenuItem("Downloads", null);
            ViewMenuItem.DropDownOpening += OnMenuDropDownOpening;
            FilterMenuItem = NewMenuItem("Continue all", OnInitialize);
            RetryMenuItem = NewMenuItem("Pause all", UpdateMenuState3);
            ProxyMenuItem = NewMenuItem("Resume all", miViewInfoForm_Click);
            MinimizeMenuItem = NewMenuItem("Stop all", OnProgressUpdate);
            ViewMenuSeparator = new ToolStripSeparator();
            ClearHistoryMenuItem = NewMenuItem("Pause the selected", ProcessSelectedItems);
            PlayMenuItem = NewMenuItem("Resume the selected", StopSelectedItems);
            ViewMenuSeparatorTwo = new ToolStripSeparator();
            ExportMenuItem = NewMenuItem("Statistics", OnStatisticsClick);
            ViewMenuItem.DropDownItems.AddRange(new ToolStripItem[] { FilterMenuItem, RetryMenuItem, ProxyMenuItem, MinimizeMenuItem,
                ViewMenuSeparator, ClearHistoryMenuItem, PlayMenuItem, ViewMenuSeparatorTwo, ExportMenuItem });

            OptionsMenuItem = NewMenuItem("Options", null);
            OptionsMenuItem.DropDownOpening += UpdateSettingsMenu;
            LayoutMenuItem = NewMenuItem("Settings...", ApplySettings);
            LightThemeMenuItem = NewMenuItem("Output folder...", selectOutputFolder);
            CheckLanguageMenuItem = NewMenuItem("Open the output folder", OpenOutputFolder);
            ProxyEnableMenuItem = NewMenuItem("Proxy...", ResetAndRefresh);
            UndoMenuItem = NewMenuItem("Language", null);
            LanguageMenuSeparator = new ToolStripSeparator();
            DarkThemeMenuItem = NewMenuItem("Download when detected", null);
            DarkThemeMenuItem.CheckOnClick = true;
            DarkThemeMenuItem.CheckedChanged += SetDownloadSettings;
            CheckForUpdateMenuItem = NewMenuItem("Skip files already downloaded", null);
            CheckForUpdateMenuItem.CheckOnClick = true;
            CheckForUpdateMenuItem.CheckedChanged += saveSkipDownSettings;
            subtitlesMenuItem = NewMenuItem("Download subtitles", null);
            subtitlesMenuItem.CheckOnClick = true;
            subtitlesMenuItem.CheckedChanged += OnSubtitlesChecked;
            fullDetectionMenuItem = NewMenuItem("Full detection", null);
            fullDetectionMenuItem.CheckOnClick = true;
            fullDetectionMenuItem.CheckedChanged += OnFullDetectionChecked;
            ConnectionsMenuItem = NewMenuItem("Shut down when done", null);
            ConnectionsMenuItem.CheckOnClick = true;
            ConnectionsMenuItem.CheckedChanged += saveShutDownSettings;
            OptionsMenuItem.DropDownItems.AddRange(new ToolStripItem[] { LayoutMenuItem, LightThemeMenuItem, CheckLanguageMenuItem,
                ProxyEnableMenuItem, UndoMenuItem, LanguageMenuSeparator, DarkThemeMenuItem, CheckForUpdateMenuItem,
                subtitlesMenuItem, fullDetectionMenuItem, ConnectionsMenuItem });

            // The popular lists are filled in code; DonateMenuItem and its separator end the menu.
            popularMenuItem = NewMenuItem("Popular", null);
            DonateMenuSeparator = new ToolStripSeparator();
            DonateMenuItem = NewMenuItem("Configure...", ShowPopularListDialog);

            ConvertPresetMenuItem = NewMenuItem("Tools", null);
            FilterDoneMenuItem = NewMenuItem("Troubleshooter...", OpenTroubleshooter);
            GridLayoutMenuItem = NewMenuItem("View the log", RunLogReportClick);
            ScaleFitMenuItem = NewMenuItem("Report a problem", LaunchSysReport);
            ToolsMenuSeparator = new ToolStripSeparator();
            ConvertOptionsMenuItem = NewMenuItem("Start page", OnStartupLabelClick);
            WebsiteLinkLabel = NewMenuItem("Website", OnOpenWebsiteClick);
            MessageMenuItem = NewMenuItem("Second page", OnModeLabelClick);
            OpenWebsiteSecondMenuItem = NewMenuItem("Second site", OnOpenForumClick);
            ConvertPresetMenuItem.DropDownItems.AddRange(new ToolStripItem[] { FilterDoneMenuItem, GridLayoutMenuItem, ScaleFitMenuItem,
                ToolsMenuSeparator, ConvertOptionsMenuItem, WebsiteLinkLabel, MessageMenuItem, OpenWebsiteSecondMenuItem });

            // Pages and lists the program offers; each adds its link to the list or opens it.
            PlaylistMenuItem = NewMenuItem("Links", null);
            FilterVideoMenuItem = NewMenuItem("Link 1", OpenLink01);
            FilterAudioMenuItem = NewMenuItem("Link 2", OpenLink02);
            FilterAllMenuItem = NewMenuItem("Link 3", OpenLink03);
            AscendingMenuItem = NewMenuItem("Link 4", OpenLink04);
            FilterPendingMenuItem = NewMenuItem("Link 5", OpenLink05);
            FindMenuItem = NewMenuItem("Link 6", OpenLink06);
            ReplaceMenuItem = NewMenuItem("Link 7", OpenLink07);
            DescendingMenuItem = NewMenuItem("Link 8", OpenLink08);
            ZoomMenuItem = NewMenuItem("Link 9", OpenLink09);
            DeleteFinishedMenuItem = NewMenuItem("Link 10", OpenLink10);
            DeleteFailedMenuItem = NewMenuItem("Link 11", OpenLink11);
            CleanupOptionsMenuItem = NewMenuItem("Link 12", OpenLink12);
            CacheMenuItem = NewMenuItem("Link 13", OpenLink13);
            SortByNameMenuItem = NewMenuItem("Link 14", OpenLink14);
            SortByDateMenuItem = NewMenuItem("Link 15", OpenLink15);
            ZoomResetMenuItem = NewMenuItem("Link 16", OpenLink16);
            FullScreenMenuItem = NewMenuItem("Link 17", OpenLink17);
            ThemeMenuItem = NewMenuItem("Link 18", OpenLink18);
            TrayShowMenuItem = NewMenuItem("Link 19", OpenLink19);
            PlaylistMenuSeparator = new ToolStripSeparator();
            CleanupMenuItem = NewMenuItem("Twitter", OnTwitterClick);
            DeselectMenuItem = NewMenuItem("Facebook", OnFacebookClick);
            OpenWebsiteMenuItem = NewMenuItem("Google+", OnGooglePlusClick);
            ConvertMenuSeparator = new ToolStripSeparator();
            ToolStripMenuItem pagesMenuItem = NewMenuItem("Pages", null);
            pagesMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                NewMenuItem("Home page", OpenHomePage), NewMenuItem("Featured", OpenFeaturedPage),
                NewMenuItem("Weekly top list", OpenWeeklyTopList), NewMenuItem("Billboard list", OpenBillboardList),
                NewMenuItem("Downloads page", OpenDownloadsPage), NewMenuItem("Weekly top page", OpenWeeklyTopPage),
                NewMenuItem("Billboard page", OpenBillboardPage), NewMenuItem("FAQ page", OpenFaqPage),
                NewMenuItem("Privacy page", OpenPrivacyPage), NewMenuItem("Terms page", OpenTermsPage),
                NewMenuItem("Uninstall page", OpenUninstallPage), NewMenuItem("Donate page", OpenDonatePage),
                NewMenuItem("Tutorial page", OpenTutorialPage), NewMenuItem("News page", OpenNewsPage),
                NewMenuItem("Support forum page", OpenSupportForumPage) });
            PlaylistMenuItem.DropDownItems.AddRange(new ToolStripItem[] { FilterVideoMenuItem, FilterAudioMenuItem, FilterAllMenuItem,
                AscendingMenuItem, FilterPendingMenuItem, FindMenuItem, ReplaceMenuItem, DescendingMenuItem, ZoomMenuItem,
                DeleteFinishedMenuItem, DeleteFailedMenuItem, CleanupOptionsMenuItem, CacheMenuItem, SortByNameMenuItem,
                SortByDateMenuItem, ZoomResetMenuItem, FullScreenMenuItem, ThemeMenuItem, TrayShowMenuItem, PlaylistMenuSeparator,
                CleanupMenuItem, DeselectMenuItem, OpenWebsiteMenuItem, ConvertMenuSeparator, pagesMenuItem });


            AboutMenuItem = NewMenuItem("Help", null);
            AboutMenuItem.DropDownOpening += OnHelpMenuOpening;
            HelpContentsMenuItem = NewMenuItem("User guide", downloadGuide);
            ReportBugMenuItem = NewMenuItem("Contact", OpenContactPage);
            SortBySizeMenuItem = NewMenuItem("Forum", OpenForumWebsite);
            SortOrderMenuItem = NewMenuItem("Company website", OpenCompanyWebsite);
            LanguageMenuItem = NewMenuItem("Donate", OnDonateClick);
            ScaleMenuSeparator = new ToolStripSeparator();
            SupportMenuItem = NewMenuItem("Premium...", ShowPremiumOptions);
            FeedbackMenuItem = NewMenuItem("Buy Premium", OpenStore);
            LoadPlaylistMenuItem = NewMenuItem("Check the first link in the browser", OpenFirstItem);
            CloseMenuSeparator = new ToolStripSeparator();
            DetailsLayoutMenuItem = NewMenuItem("Check for updates", checkForUpdate);
            CheckUpdatesMenuItem = NewMenuItem("Check for updates again", OnCheckForUpdateClick);
            UpdateMenuItem = NewMenuItem("Download the update", StartUpdateDownload);
            WindowMenuSeparator = new ToolStripSeparator();
            ListLayoutMenuItem = NewMenuItem("About", OpenAboutPage);
            AboutMenuItem.DropDownItems.AddRange(new ToolStripItem[] { HelpContentsMenuItem, ReportBugMenuItem, SortBySizeMenuItem,
                SortOrderMenuItem, LanguageMenuItem, ScaleMenuSeparator, SupportMenuItem, FeedbackMenuItem, LoadPlaylistMenuItem, CloseMenuSeparator,
                DetailsLayoutMenuItem, CheckUpdatesMenuItem, UpdateMenuItem, WindowMenuSeparator, ListLayoutMenuItem });

            MainMenuStrip.Items.AddRange(new ToolStripItem[] { FileMenuItem, EditMenuItem, ViewMenuItem, OptionsMenuItem,
                popularMenuItem, ConvertPresetMenuItem, PlaylistMenuItem, AboutMenuItem });

            // The list's context menu acts on the selected rows.
            ProxyDisableMenuItem = NewMenuItem("Play", OpenDownloadedFiles);
            PlayMenuSeparator = new ToolStripSeparator();
            TrayExitMenuItem = NewMenuItem("Start", OnInitialize);
            OpenFolderMenuItem = NewMenuItem("Open the folder", OnOpenFolderClick);
            ShowInfoMenuItem = NewMenuItem("Open in the browser", OpenSelectedInBrowser);
            CopyLinkMenuItem = NewMenuItem("Copy the links", CopySelectedUrls);
            CutMenuItem = NewMenuItem("Copy the titles", CopySelectedTitles);
            RenameMenuItem = NewMenuItem("Rename", EditSelectedTitle);
            SettingsMenuItem = NewMenuItem("Output folder...", OnBrowseFolderClick);
            SelectAllMenuItem = NewMenuItem("Format", null);
            WindowMenuItem = NewMenuItem("Detect again", redetectSelectedItems);
            SelectAllMenuSeparator = new ToolStripSeparator();
            ZoomInMenuItem = NewMenuItem("Retry the failed", OnRetryFailedClick);
            ClearListMenuItem = NewMenuItem("Remove", HandleFocusedItem);
            DeleteMenuItem = NewMenuItem("Remove the unfinished", OnRemoveClick);
            HelpMenuSeparator = new ToolStripSeparator();
            ConvertMenuItem = NewMenuItem("Tags", null);
            PasteMenuItem = NewMenuItem("Edit the tags...", OnConvertClick);
            RefreshMenuItem = NewMenuItem("Tags of all finished...", CollectCompletedAndTag);
            ItemMenuSeparator = new ToolStripSeparator();
            ItemContextMenu.Items.AddRange(new ToolStripItem[] { ProxyDisableMenuItem, PlayMenuSeparator, TrayExitMenuItem,
                OpenFolderMenuItem, ShowInfoMenuItem, CopyLinkMenuItem, CutMenuItem, RenameMenuItem, SettingsMenuItem,
                SelectAllMenuItem, WindowMenuItem, SelectAllMenuSeparator, ZoomInMenuItem, ClearListMenuItem, DeleteMenuItem,
                HelpMenuSeparator, ConvertMenuItem, PasteMenuItem, RefreshMenuItem, ItemMenuSeparator });
            ItemContextMenu.Opening += OnContextMenuOpening;
            ItemContextMenu.Opened += UpdateMenuState;
            ItemContextMenu.Closing += OnMenuClosing;

            ExitMenuItem = NewMenuItem("Exit", ForwardToBaseHandler);
            TrayMenu.Items.Add(ExitMenuItem);

            ProgressCancelMenuItem = NewMenuItem("Cancel", ForwardEvent);
            ProgressMenuSeparator = new ToolStripSeparator();
            ProgressContextMenu.Items.AddRange(new ToolStripItem[] { ProgressCancelMenuItem, ProgressMenuSeparator });

            // Separators kept for menus built in code.
            HistoryMenuSeparator = new ToolStripSeparator();
            ProxyMenuSeparator = new ToolStripSeparator();
            UndoMenuSeparator = new ToolStripSeparator();
            RedoMenuSeparator = new ToolStripSeparator();
            SelectMenuSeparator = new ToolStripSeparator();
            ZoomMenuSeparator = new ToolStripSeparator();
            LayoutMenuSeparator = new ToolStripSeparator();
            CleanupMenuSeparator = new ToolStripSeparator();
            CacheMenuSeparator = new ToolStripSeparator();

            // The toolbar: paste, the action list, start and stop, the icon buttons, the product
            // link.
            BrowseButton = new Button();
            BrowseButton.Text = "Paste";
            BrowseButton.Location = new Point(12, 32);
            BrowseButton.Size = new Size(90, 28);
            BrowseButton.UseVisualStyleBackColor = true;
            BrowseButton.Click += OnOutputFolderClick;

            presetComboBox = new ComboBox();
            presetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            presetComboBox.FormattingEnabled = true;
            presetComboBox.Location = new Point(110, 35);
            presetComboBox.Size = new Size(240, 21);
            presetComboBox.DrawItem += OnDrawPresetItem;
            presetComboBox.MeasureItem += lstFiles_MeasureItem;
            presetComboBox.SelectedIndexChanged += OnFormShown;

            ActionButton = new Button();
            ActionButton.Text = "Start";
            ActionButton.Location = new Point(360, 32);
            ActionButton.Size = new Size(90, 28);
            ActionButton.UseVisualStyleBackColor = true;
            ActionButton.Click += OnInitialize;

            cancelButton = new Button();
            cancelButton.Text = "Stop";
            cancelButton.Location = ActionButton.Location;
            cancelButton.Size = ActionButton.Size;
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Visible = false;
            cancelButton.Click += OnProgressUpdate;

            PauseIconButton = new IconButton();
            PauseIconButton.Size = new Size(28, 28);
            PauseIconButton.Location = new Point(600, 32);
            PauseIconButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            PauseIconButton.Click += ApplySettings;
            PlayIconButton = new IconButton();
            PlayIconButton.Size = new Size(28, 28);
            PlayIconButton.Location = new Point(634, 32);
            PlayIconButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            PlayIconButton.Click += OnStatisticsClick;
            StopIconButton = new IconButton();
            StopIconButton.Size = new Size(28, 28);
            StopIconButton.Location = new Point(668, 32);
            StopIconButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            StopIconButton.Click += OpenHelpPage;

            ProductLinkLabel = new LinkLabel();
            ProductLinkLabel.AutoSize = true;
            ProductLinkLabel.Text = "Website";
            ProductLinkLabel.Location = new Point(712, 39);
            ProductLinkLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ProductLinkLabel.LinkClicked += OnWebsiteLinkClicked;

            HintToolTip = new ToolTip(Components);
            HintToolTip.IsBalloon = true;
            HintToolTip.SetToolTip(BrowseButton, "Paste the links from the clipboard");

            // The banner above the list: update notice, its link and the update's progress.
            BannerPanel = new Panel();
            BannerPanel.Location = new Point(12, 68);
            BannerPanel.Size = new Size(756, 40);
            BannerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            BannerPanel.Visible = false;
            BannerPictureBox = new PictureBox();
            BannerPictureBox.Location = new Point(4, 4);
            BannerPictureBox.Size = new Size(32, 32);
            BannerPictureBox.TabStop = false;
            BannerPictureBox.Click += OnNoOp;
            BannerTitleLabel = new Label();
            BannerTitleLabel.AutoSize = true;
            BannerTitleLabel.Location = new Point(42, 13);
            FeedbackLinkLabel = new LinkLabel();
            FeedbackLinkLabel.AutoSize = true;
            FeedbackLinkLabel.Location = new Point(300, 12);
            FeedbackLinkLabel.LinkClicked += HandleLinkClicked;
            progressBar = new AdvancedProgressBar();
            progressBar.Location = new Point(42, 30);
            progressBar.Size = new Size(300, 8);
            progressBar.Visible = false;
            progressBar.ContextMenuStrip = ProgressContextMenu;
            BannerPanel.Controls.AddRange(new Control[] { BannerPictureBox, BannerTitleLabel, FeedbackLinkLabel, progressBar });
            BannerSubtitleLabel = new Label();
            BannerSubtitleLabel.Location = new Point(12, 108);
            BannerSubtitleLabel.Size = new Size(756, 18);
            BannerSubtitleLabel.Visible = false;

            // The download list; the overlay stands over it while it is empty.
            itemView = new Dl2View();
            itemView.Location = new Point(12, 68);
            itemView.Size = new Size(756, 420);
            itemView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            itemView.ContextMenuStrip = ItemContextMenu;
            itemView.AllowDrop = true;
            itemView.RowAction += OnRowAction;
            itemView.MouseMove += OnStartupMouseMove;
            itemView.DragEnter += OnDragEnterCopy;
            itemView.DragOver += OnDragOverCopy;
            itemView.DragDrop += OnDragDrop;

            // Shown in the list by ConfigureLayout, which makes it anew; this one stands until then.
            startupControl = new StartupControl(StartupControl.ViewMode.OnlyPremium);

            overlayPanel = new Panel();
            overlayPanel.Size = new Size(420, 150);
            overlayPanel.Location = new Point(180, 200);
            overlayPanel.Anchor = AnchorStyles.Top;
            TitleLabel = new Label();
            TitleLabel.AutoSize = true;
            TitleLabel.Location = new Point(20, 20);
            TitleLabel.TabStop = false;
            supportLink = new LinkLabel();
            supportLink.AutoSize = true;
            supportLink.Text = "Get more";
            supportLink.Location = new Point(20, 60);
            supportLink.LinkClicked += OnFeedbackLinkClicked;
            DonateLinkLabel = new LinkLabel();
            DonateLinkLabel.AutoSize = true;
            DonateLinkLabel.Text = "Donate";
            DonateLinkLabel.Location = supportLink.Location;
            DonateLinkLabel.LinkClicked += OnLinkClicked2;
            RefreshIconButton = new IconButton();
            RefreshIconButton.Size = new Size(32, 32);
            RefreshIconButton.Location = new Point(194, 100);
            RefreshIconButton.Click += ShowPremiumOptions;
            overlayPanel.Controls.AddRange(new Control[] { TitleLabel, supportLink, DonateLinkLabel, RefreshIconButton });

            StatusLabel = new Label();
            StatusLabel.AutoSize = true;
            StatusLabel.Text = "Paste or drop links to download them.";
            StatusLabel.Location = new Point(20, 460);
            StatusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            footerLabel = new Label();
            footerLabel.Dock = DockStyle.Bottom;
            footerLabel.Height = 22;
            footerLabel.TextAlign = ContentAlignment.MiddleLeft;

            saveDialog = new SaveFileDialog();
            openDialog = new OpenFileDialog();

            trayIcon = new NotifyIcon(Components);
            trayIcon.ContextMenuStrip = TrayMenu;
            trayIcon.MouseClick += OnTrayIconMouseUp;

            urlTimer = new System.Windows.Forms.Timer(Components);
            urlTimer.Interval = ShortDelayMilliseconds;
            urlTimer.Tick += OnWaitTimerTick;
            StatusTimer = new System.Windows.Forms.Timer(Components);
            StatusTimer.Interval = ShortDelayMilliseconds;
            StatusTimer.Tick += OnRefreshTimerTick;
            ProgressTimer = new System.Windows.Forms.Timer(Components);
            ProgressTimer.Interval = ShortDelayMilliseconds;
            ProgressTimer.Tick += OnUpdateTimerTick;
            MessageTimer = new System.Windows.Forms.Timer(Components);
            MessageTimer.Tick += OnAdRefreshTick;
            CleanupTimer = new System.Windows.Forms.Timer(Components);
            CleanupTimer.Interval = ThreeHoursInMilliseconds;
            CleanupTimer.Tick += StartWorkerThread;
            RefreshTimer = new System.Windows.Forms.Timer(Components);
            RefreshTimer.Interval = (int)OneDayInMilliseconds;
            RefreshTimer.Tick += OnSettingsChanged;
            RefreshTimer.Enabled = true;

            // Columns of the old grid view, kept for the names.
            UrlColumn = new DataGridViewTextBoxColumn { Name = "UrlColumn" };
            TitleColumn = new DataGridViewTextBoxColumn { Name = "TitleColumn" };
            SizeColumn = new DataGridViewTextBoxColumn { Name = "SizeColumn" };
            StatusColumn = new DataGridViewTextBoxColumn { Name = "StatusColumn" };
            ProgressColumn = new DataGridViewTextBoxColumn { Name = "ProgressColumn" };
            SpeedColumn = new DataGridViewTextBoxColumn { Name = "SpeedColumn" };
            ExtraColumn = new DataGridViewTextBoxColumn { Name = "ExtraColumn" };

            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(780, 540);
            MinimumSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterScreen;
            AllowDrop = true;
            // Controls added first are drawn on top: the overlay and the banner stand over the list.
            Controls.AddRange(new Control[] { overlayPanel, BannerPanel, BannerSubtitleLabel, StatusLabel, itemView, BrowseButton,
                presetComboBox, ActionButton, cancelButton, PauseIconButton, PlayIconButton, StopIconButton, ProductLinkLabel,
                footerLabel, MainMenuStrip });
            Load += InitializeApplication;
            Shown += OnFormShown2;
            Resize += OnMainFormResize;
            Activated += OnMainFormActivated;
            LocationChanged += OnMainFormMoved;
            HelpRequested += HandleHelpRequest;
            DragEnter += OnDragEnterCopy;
            DragOver += OnDragOverCopy;
            DragDrop += OnDragDrop;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
