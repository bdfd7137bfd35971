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
            PasteLinksMenuItem = NewMenuItem("Paste links", OnPasteLinksClick);
            PasteLinksMenuItem.ShortcutKeys = Keys.Control | Keys.V;
            OpenLinkFileMenuItem = NewMenuItem("Open a file of links...", miOpenLinkFile_Click);
            ExportLinksMenuItem = NewMenuItem("Export links...", ExportUrlList);
            RestoreSavedListMenuItem = NewMenuItem("Restore the saved list", OnRestoreSavedListClick);
            HistoryMenuItem = NewMenuItem("History", OnHistoryClick);
            FileMenuSeparator = new ToolStripSeparator();
            ExitMenuItem = NewMenuItem("Exit", OnExitClick);
            FileMenuItem.DropDownItems.AddRange(new ToolStripItem[] { PasteLinksMenuItem, OpenLinkFileMenuItem, ExportLinksMenuItem,
                RestoreSavedListMenuItem, HistoryMenuItem, FileMenuSeparator, ExitMenuItem });

            EditMenuItem = NewMenuItem("Edit", null);
            EditMenuItem.DropDownOpening += UpdateItemMenus;
            AddSelectedAgainMenuItem = NewMenuItem("Add the selected links again", OnAddSelectedAgainClick);
            MoveUpMenuItem = NewMenuItem("Move up", moveUpItems);
            MoveDownMenuItem = NewMenuItem("Move down", moveDownItems);
            EditMenuSeparator = new ToolStripSeparator();
            ClearFinishedMenuItem = NewMenuItem("Clear the finished downloads", miClearListExceptDownloading_Click);
            RemoveAllMenuItem = NewMenuItem("Remove all", OnRemoveAllClicked);
            RemoveFirstLinkMenuItem = NewMenuItem("Remove the first link", OnRemoveFirstLinkClick);
            TagsMenuSeparator = new ToolStripSeparator();
            FinishedTagsMenuItem = NewMenuItem("Tags of finished downloads...", CollectCompletedAndTag);
            EditMenuItem.DropDownItems.AddRange(new ToolStripItem[] { AddSelectedAgainMenuItem, MoveUpMenuItem, MoveDownMenuItem, EditMenuSeparator,
                ClearFinishedMenuItem, RemoveAllMenuItem, RemoveFirstLinkMenuItem, TagsMenuSeparator, FinishedTagsMenuItem });

            DownloadsMenuItem = NewMenuItem("Downloads", null);
            DownloadsMenuItem.DropDownOpening += OnMenuDropDownOpening;
            ContinueAllMenuItem = NewMenuItem("Continue all", OnStartClick);
            PauseAllMenuItem = NewMenuItem("Pause all", OnPauseAllClick);
            ResumeAllMenuItem = NewMenuItem("Resume all", OnResumeAllClick);
            StopAllMenuItem = NewMenuItem("Stop all", OnStopAllClick);
            ViewMenuSeparator = new ToolStripSeparator();
            PauseSelectedMenuItem = NewMenuItem("Pause the selected", OnPauseSelectedClick);
            ResumeSelectedMenuItem = NewMenuItem("Resume the selected", OnResumeSelectedClick);
            ViewMenuSeparatorTwo = new ToolStripSeparator();
            StatisticsMenuItem = NewMenuItem("Statistics", OnStatisticsClick);
            DownloadsMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ContinueAllMenuItem, PauseAllMenuItem, ResumeAllMenuItem, StopAllMenuItem,
                ViewMenuSeparator, PauseSelectedMenuItem, ResumeSelectedMenuItem, ViewMenuSeparatorTwo, StatisticsMenuItem });

            OptionsMenuItem = NewMenuItem("Options", null);
            OptionsMenuItem.DropDownOpening += UpdateSettingsMenu;
            SettingsMenuItem = NewMenuItem("Settings...", ApplySettings);
            OutputFolderMenuItem = NewMenuItem("Output folder...", selectOutputFolder);
            OpenOutputFolderMenuItem = NewMenuItem("Open the output folder", OpenOutputFolder);
            ProxyMenuItem = NewMenuItem("Proxy...", OnProxyClick);
            LanguageMenuItem = NewMenuItem("Language", null);
            LanguageMenuSeparator = new ToolStripSeparator();
            AutoDownloadMenuItem = NewMenuItem("Download when detected", null);
            AutoDownloadMenuItem.CheckOnClick = true;
            AutoDownloadMenuItem.CheckedChanged += SetDownloadSettings;
            SkipDownloadedMenuItem = NewMenuItem("Skip files already downloaded", null);
            SkipDownloadedMenuItem.CheckOnClick = true;
            SkipDownloadedMenuItem.CheckedChanged += saveSkipDownSettings;
            subtitlesMenuItem = NewMenuItem("Download subtitles", null);
            subtitlesMenuItem.CheckOnClick = true;
            subtitlesMenuItem.CheckedChanged += OnSubtitlesChecked;
            fullDetectionMenuItem = NewMenuItem("Full detection", null);
            fullDetectionMenuItem.CheckOnClick = true;
            fullDetectionMenuItem.CheckedChanged += OnFullDetectionChecked;
            ShutDownWhenDoneMenuItem = NewMenuItem("Shut down when done", null);
            ShutDownWhenDoneMenuItem.CheckOnClick = true;
            ShutDownWhenDoneMenuItem.CheckedChanged += saveShutDownSettings;
            OptionsMenuItem.DropDownItems.AddRange(new ToolStripItem[] { SettingsMenuItem, OutputFolderMenuItem, OpenOutputFolderMenuItem,
                ProxyMenuItem, LanguageMenuItem, LanguageMenuSeparator, AutoDownloadMenuItem, SkipDownloadedMenuItem,
                subtitlesMenuItem, fullDetectionMenuItem, ShutDownWhenDoneMenuItem });

            // The popular lists are filled in code; ConfigurePopularMenuItem and its separator end the menu.
            popularMenuItem = NewMenuItem("Popular", null);
            DonateMenuSeparator = new ToolStripSeparator();
            ConfigurePopularMenuItem = NewMenuItem("Configure...", ShowPopularListDialog);

            ToolsMenuItem = NewMenuItem("Tools", null);
            TroubleshooterMenuItem = NewMenuItem("Troubleshooter...", OpenTroubleshooter);
            ViewLogMenuItem = NewMenuItem("View the log", RunLogReportClick);
            ReportProblemMenuItem = NewMenuItem("Report a problem", LaunchSysReport);
            ToolsMenuSeparator = new ToolStripSeparator();
            StartPageMenuItem = NewMenuItem("Start page", OnStartupLabelClick);
            WebsiteLinkLabel = NewMenuItem("Website", OnOpenWebsiteClick);
            SecondPageMenuItem = NewMenuItem("Second page", OnModeLabelClick);
            SecondSiteMenuItem = NewMenuItem("Second site", OnOpenForumClick);
            ToolsMenuItem.DropDownItems.AddRange(new ToolStripItem[] { TroubleshooterMenuItem, ViewLogMenuItem, ReportProblemMenuItem,
                ToolsMenuSeparator, StartPageMenuItem, WebsiteLinkLabel, SecondPageMenuItem, SecondSiteMenuItem });

            // Pages and lists the program offers; each adds its link to the list or opens it.
            LinksMenuItem = NewMenuItem("Links", null);
            Link01MenuItem = NewMenuItem("Link 1", OpenLink01);
            Link02MenuItem = NewMenuItem("Link 2", OpenLink02);
            Link03MenuItem = NewMenuItem("Link 3", OpenLink03);
            Link04MenuItem = NewMenuItem("Link 4", OpenLink04);
            Link05MenuItem = NewMenuItem("Link 5", OpenLink05);
            Link06MenuItem = NewMenuItem("Link 6", OpenLink06);
            Link07MenuItem = NewMenuItem("Link 7", OpenLink07);
            Link08MenuItem = NewMenuItem("Link 8", OpenLink08);
            Link09MenuItem = NewMenuItem("Link 9", OpenLink09);
            Link10MenuItem = NewMenuItem("Link 10", OpenLink10);
            Link11MenuItem = NewMenuItem("Link 11", OpenLink11);
            Link12MenuItem = NewMenuItem("Link 12", OpenLink12);
            Link13MenuItem = NewMenuItem("Link 13", OpenLink13);
            Link14MenuItem = NewMenuItem("Link 14", OpenLink14);
            Link15MenuItem = NewMenuItem("Link 15", OpenLink15);
            Link16MenuItem = NewMenuItem("Link 16", OpenLink16);
            Link17MenuItem = NewMenuItem("Link 17", OpenLink17);
            Link18MenuItem = NewMenuItem("Link 18", OpenLink18);
            Link19MenuItem = NewMenuItem("Link 19", OpenLink19);
            PlaylistMenuSeparator = new ToolStripSeparator();
            TwitterMenuItem = NewMenuItem("Twitter", OnTwitterClick);
            FacebookMenuItem = NewMenuItem("Facebook", OnFacebookClick);
            GooglePlusMenuItem = NewMenuItem("Google+", OnGooglePlusClick);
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
            LinksMenuItem.DropDownItems.AddRange(new ToolStripItem[] { Link01MenuItem, Link02MenuItem, Link03MenuItem,
                Link04MenuItem, Link05MenuItem, Link06MenuItem, Link07MenuItem, Link08MenuItem, Link09MenuItem,
                Link10MenuItem, Link11MenuItem, Link12MenuItem, Link13MenuItem, Link14MenuItem,
                Link15MenuItem, Link16MenuItem, Link17MenuItem, Link18MenuItem, Link19MenuItem, PlaylistMenuSeparator,
                TwitterMenuItem, FacebookMenuItem, GooglePlusMenuItem, ConvertMenuSeparator, pagesMenuItem });


            HelpMenuItem = NewMenuItem("Help", null);
            HelpMenuItem.DropDownOpening += OnHelpMenuOpening;
            UserGuideMenuItem = NewMenuItem("User guide", downloadGuide);
            ContactMenuItem = NewMenuItem("Contact", OpenContactPage);
            ForumMenuItem = NewMenuItem("Forum", OpenForumWebsite);
            CompanyWebsiteMenuItem = NewMenuItem("Company website", OpenCompanyWebsite);
            DonateMenuItem = NewMenuItem("Donate", OnDonateClick);
            ScaleMenuSeparator = new ToolStripSeparator();
            PremiumMenuItem = NewMenuItem("Premium...", ShowPremiumOptions);
            BuyPremiumMenuItem = NewMenuItem("Buy Premium", OpenStore);
            CheckFirstLinkMenuItem = NewMenuItem("Check the first link in the browser", OpenFirstItem);
            CloseMenuSeparator = new ToolStripSeparator();
            CheckForUpdatesMenuItem = NewMenuItem("Check for updates", checkForUpdate);
            CheckForUpdatesAgainMenuItem = NewMenuItem("Check for updates again", OnCheckForUpdateClick);
            DownloadUpdateMenuItem = NewMenuItem("Download the update", StartUpdateDownload);
            WindowMenuSeparator = new ToolStripSeparator();
            AboutMenuItem = NewMenuItem("About", OpenAboutPage);
            HelpMenuItem.DropDownItems.AddRange(new ToolStripItem[] { UserGuideMenuItem, ContactMenuItem, ForumMenuItem,
                CompanyWebsiteMenuItem, DonateMenuItem, ScaleMenuSeparator, PremiumMenuItem, BuyPremiumMenuItem, CheckFirstLinkMenuItem, CloseMenuSeparator,
                CheckForUpdatesMenuItem, CheckForUpdatesAgainMenuItem, DownloadUpdateMenuItem, WindowMenuSeparator, AboutMenuItem });

            MainMenuStrip.Items.AddRange(new ToolStripItem[] { FileMenuItem, EditMenuItem, DownloadsMenuItem, OptionsMenuItem,
                popularMenuItem, ToolsMenuItem, LinksMenuItem, HelpMenuItem });

            // The list's context menu acts on the selected rows.
            PlayMenuItem = NewMenuItem("Play", OpenDownloadedFiles);
            PlayMenuSeparator = new ToolStripSeparator();
            StartMenuItem = NewMenuItem("Start", OnStartClick);
            OpenFolderMenuItem = NewMenuItem("Open the folder", OnOpenFolderClick);
            OpenInBrowserMenuItem = NewMenuItem("Open in the browser", OpenSelectedInBrowser);
            CopyLinksMenuItem = NewMenuItem("Copy the links", CopySelectedUrls);
            CopyTitlesMenuItem = NewMenuItem("Copy the titles", CopySelectedTitles);
            RenameMenuItem = NewMenuItem("Rename", EditSelectedTitle);
            ItemOutputFolderMenuItem = NewMenuItem("Output folder...", OnBrowseFolderClick);
            FormatMenuItem = NewMenuItem("Format", null);
            DetectAgainMenuItem = NewMenuItem("Detect again", redetectSelectedItems);
            SelectAllMenuSeparator = new ToolStripSeparator();
            RetryFailedMenuItem = NewMenuItem("Retry the failed", OnRetryFailedClick);
            RemoveMenuItem = NewMenuItem("Remove", OnRemoveClick);
            RemoveUnfinishedMenuItem = NewMenuItem("Remove the unfinished", OnRemoveUnfinishedClick);
            HelpMenuSeparator = new ToolStripSeparator();
            ItemTagsMenuItem = NewMenuItem("Tags", null);
            EditTagsMenuItem = NewMenuItem("Edit the tags...", OnEditTagsClick);
            AllFinishedTagsMenuItem = NewMenuItem("Tags of all finished...", CollectCompletedAndTag);
            ItemMenuSeparator = new ToolStripSeparator();
            ItemContextMenu.Items.AddRange(new ToolStripItem[] { PlayMenuItem, PlayMenuSeparator, StartMenuItem,
                OpenFolderMenuItem, OpenInBrowserMenuItem, CopyLinksMenuItem, CopyTitlesMenuItem, RenameMenuItem, ItemOutputFolderMenuItem,
                FormatMenuItem, DetectAgainMenuItem, SelectAllMenuSeparator, RetryFailedMenuItem, RemoveMenuItem, RemoveUnfinishedMenuItem,
                HelpMenuSeparator, ItemTagsMenuItem, EditTagsMenuItem, AllFinishedTagsMenuItem, ItemMenuSeparator });
            ItemContextMenu.Opening += OnContextMenuOpening;
            ItemContextMenu.Opened += UpdateMenuState;
            ItemContextMenu.Closing += OnMenuClosing;

            TrayExitMenuItem = NewMenuItem("Exit", OnTrayExitClick);
            TrayMenu.Items.Add(TrayExitMenuItem);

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
            PasteButton = new Button();
            PasteButton.Text = "Paste";
            PasteButton.Location = new Point(12, 32);
            PasteButton.Size = new Size(90, 28);
            PasteButton.UseVisualStyleBackColor = true;
            PasteButton.Click += OnPasteLinksClick;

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
            ActionButton.Click += OnStartClick;

            cancelButton = new Button();
            cancelButton.Text = "Stop";
            cancelButton.Location = ActionButton.Location;
            cancelButton.Size = ActionButton.Size;
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Visible = false;
            cancelButton.Click += OnStopAllClick;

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
            HintToolTip.SetToolTip(PasteButton, "Paste the links from the clipboard");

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
            Controls.AddRange(new Control[] { overlayPanel, BannerPanel, BannerSubtitleLabel, StatusLabel, itemView, PasteButton,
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
