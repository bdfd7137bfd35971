/*
 * Holds the main window's state: timing constants, static settings filled in elsewhere, helper and
 * dialog references, download counters and item lists, synchronization objects, and the menu and
 * control fields of the form. Its one method, CheckInstalledVersion, reads a file path stored in
 * the registry and compares that file's version with a registered version. It then either starts
 * that file and ends this process, or deletes the file and its registry value. Most fields carry
 * no initializer, so references start null, numbers zero and bools false until code in other parts
 * of the class assigns them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using System.Windows.Forms;

using System.Linq;

using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;


namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        #region private
        
        /// <summary>
        /// Computed at compile time as 1000*60*60*24 = 86,400,000. The product fits in int, so the
        /// Int64 type only widens the stored value and nothing overflows.
        /// </summary>
        private const Int64 OneDayInMilliseconds = 1000*60*60*24;
        private const int SingleConnectionCount = 1;
        /// <summary>
        /// 10,800,000 ms is 3 × 60 × 60 × 1000, or three hours, written as a literal rather than as
        /// a product like OneDayInMilliseconds.
        /// </summary>
        private const int ThreeHoursInMilliseconds = 10800000;
        /// <summary>
        /// 1200 ms, or 1.2 seconds.
        /// </summary>
        private const int ShortDelayMilliseconds = 1200;

        /// <summary>
        /// These static settings have no initializer, so each reads 0 or null until assigned.
        /// Because they are static, one value is shared by every Main instance.
        /// </summary>
        public static int DEFAULT_NR_OF_CONNECTIONS;
        public static int DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION;
        public static int MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
        public static int DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST;
        public static int NR_OF_CONNECTIONS_IF_AVG_RUNNING;
        public static int DEFAULT_MAX_TITLE_SIZE;
        public static int DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY;

        public static string SUBSCRIPTION_PRICE;

        public static string DEFAULT_DATE_FORMAT;
        public static string DownloadListFileName;

        /// <summary>
        /// Being static readonly, this can be assigned only in a static field initializer or a
        /// static constructor. No initializer appears here, so it stays null unless a static
        /// constructor sets it.
        /// </summary>
        static readonly string UPDATE_URL_STUB;
        static string InstalledVersionText;
        static BrowserType ActiveBrowserType;


        MediaConverter VideoConverter;

        VideoDownloadHelper downloadHelper;
        VideoDownloadHelper SecondaryDownloadHelper;
        PlaylistParser playlistParser;

        IMediaTagsWriter TagsWriter;

        IAppExtender m_pExtender;

        PlaylistForm playlistForm;
        AlnoZa.Controls.AVGDialogForm BaseDialog;

        OptionsForm OptionsWindow;
        TagsFormAdvanced AdvancedTagsWindow;
        GettingTagsForm gettingTagsForm;
        PleaseWaitForm waitForm;
        ConfigurePopularListForm PopularListConfigWindow;

        DisplaySettings CurrentProgressState;

        Thread workerThread;

        WebProxy ProxySettings;

        int ActiveConnections;
        int RetryCount;
        int PendingDownloads;
        int ItemCounter;
        int FailureCount;

        string CurrentUrl;
        string CurrentTitle;

        DownloadState CurrentDownloadState;

        bool IsBusy;
        bool IsSessionRunning;

        /// <summary>
        /// A private object used as a lock target. No code outside the class can take the same lock
        /// through it.
        /// </summary>
        object syncLock;
        object SelectedItem;
        object ActiveItem;

        /// <summary>
        /// A ManualResetEvent stays signaled after Set until Reset is called, and while signaled it
        /// releases every waiting thread rather than just one.
        /// </summary>
        ManualResetEvent PauseSignal;
        ManualResetEvent StopSignal;

        IntPtr WindowHandle;

        bool IsUpdating;
        bool minimizeToTray;

        AlnoZa.Presets.PresetCollection presets2;
        AlnoZa.Presets.PresetCollection presets;

        PlaylistPersistence.PlaylistStore downloadQueue;

        HistoryForm HistoryWindow;

        IList<DliItem> PendingItems;
        IList<DliItem> FinishedItems;

        FreeNicoVideoDownload.StreamDefComparer ActiveTheme;
        Random Randomizer;

        ToolStripMenuItem QualityMenuItem;
        ToolStripMenuItem SupportMenuItem;

        M3U PlaylistFileWriter;

        int SavedWidth;
        int SavedHeight;

        public static string s_sExtraDebugFileName;
        public static string s_sTestLogFileName;
        public static int MaximizedModeMaxWidth;
        public static int MaximizedModeLeft;
        public static int DefaultHeight;

        List<DliItem> DownloadList;
        List<DliItem> ProcessedList;

        object PendingSelection;
        object PendingFilter;

        /// <summary>
        /// Static, so the retry counts keyed by ulong are shared by all Main instances rather than
        /// kept per window.
        /// </summary>
        static Dictionary<ulong, int> ItemRetryCounts;

        bool IsPlaylistMode;
        bool IsAutoStart;

        System.Windows.Forms.Timer StatusTimer;
        AlnoZa.Controls.WebBanner webBanner;
        AlnoZa.Controls.StartupControl startupControl;

        DownloadInstallHelper InstallHelper;

        #region Command Line use

        /// <summary>
        /// Public, unlike the other command-line fields, so code outside this class can read or set
        /// the URL given on the command line.
        /// </summary>
        public string m_sUrlFromTheCommandLine;
        string commandLineText;

        bool commandLineConsumed;
        int LastSelectedIndex;
        string LastErrorMessage;
        DateTime LastUpdateTime;
        object PendingTag;

        #endregion

        /// <summary>
        /// Both fields are static, so one counter and one PerformanceCounter serve every instance
        /// of the form.
        /// </summary>
        static int ActiveCounter;
        static PerformanceCounter CpuCounter;

        int RetryLimit;
        string OutputFolder;
        object pendingState;

        #endregion

        #region URLs

        static string ProgramDataFolder;
        static string HomePageUrl;
        static string InstallerPath;
        static string AuxiliaryPath;
        static string SearchUrl;
        static bool AutoUpdateEnabled;

        #endregion //URLs

        #region controls

        /// <summary>
        /// Components, as an IContainer, can hold components that are disposed together with it.
        /// The fields below are the form's menu items, separators, timers, labels and buttons.
        /// </summary>
        IContainer Components;
        DataGridViewTextBoxColumn UrlColumn;
        DataGridViewTextBoxColumn TitleColumn;
        DataGridViewTextBoxColumn SizeColumn;
        DataGridViewTextBoxColumn StatusColumn;
        DataGridViewTextBoxColumn ProgressColumn;
        DataGridViewTextBoxColumn SpeedColumn;
        DataGridViewTextBoxColumn ExtraColumn;
        ContextMenuStrip ItemContextMenu;
        ToolStripMenuItem CopyLinksMenuItem;
        ToolStripMenuItem OpenFolderMenuItem;
        ToolStripMenuItem RemoveUnfinishedMenuItem;
        ToolStripSeparator ItemMenuSeparator;
        ToolStripMenuItem OpenInBrowserMenuItem;
        ToolStripMenuItem PauseAllMenuItem;
        ToolStripMenuItem RemoveMenuItem;
        ComboBox presetComboBox;
        ToolStripMenuItem ResumeSelectedMenuItem;
        ToolStripSeparator PlayMenuSeparator;
        ToolStripMenuItem RenameMenuItem;
        Button ActionButton;
        ToolStripSeparator SelectAllMenuSeparator;
        ToolStripMenuItem FormatMenuItem;
        ToolStripMenuItem StatisticsMenuItem;
        ToolStripSeparator ViewMenuSeparator;
        ToolStripSeparator FileMenuSeparator;
        SaveFileDialog saveDialog;
        OpenFileDialog openDialog;
        ToolStripSeparator LanguageMenuSeparator;
        ToolStripMenuItem ItemOutputFolderMenuItem;
        ToolStripMenuItem TrayExitMenuItem;
        ToolStripMenuItem HelpMenuItem;
        ToolStripMenuItem DonateMenuItem;
        ToolTip HintToolTip;
        Button cancelButton;
        ToolStripMenuItem ResumeAllMenuItem;
        ToolStripMenuItem DownloadUpdateMenuItem;
        ToolStripMenuItem CheckForUpdatesAgainMenuItem;
        ToolStripMenuItem OptionsMenuItem;
        ToolStripMenuItem DownloadsMenuItem;
        ToolStripMenuItem ContinueAllMenuItem;
        ToolStripMenuItem Link18MenuItem;
        ToolStripMenuItem OutputFolderMenuItem;
        ToolStripMenuItem AutoDownloadMenuItem;
        ToolStripMenuItem ShutDownWhenDoneMenuItem;
        ToolStripMenuItem ProxyMenuItem;
        ToolStripMenuItem PlayMenuItem;
        ToolStripSeparator ProxyMenuSeparator;
        ToolStripMenuItem HistoryMenuItem;
        ToolStripSeparator HistoryMenuSeparator;
        ToolStripMenuItem PauseSelectedMenuItem;
        ToolStripMenuItem FileMenuItem;
        ToolStripMenuItem FinishedTagsMenuItem;
        ToolStripMenuItem RemoveFirstLinkMenuItem;
        ToolStripMenuItem ItemTagsMenuItem;
        ToolStripMenuItem StartPageMenuItem;
        ToolStripMenuItem ToolsMenuItem;
        ToolStripMenuItem LinksMenuItem;
        ToolStripMenuItem ExportLinksMenuItem;
        ToolStripMenuItem CheckFirstLinkMenuItem;
        ToolStripMenuItem RestoreSavedListMenuItem;
        ToolStripSeparator PlaylistMenuSeparator;
        ToolStripSeparator TagsMenuSeparator;
        ToolStripSeparator ConvertMenuSeparator;
        ToolStripMenuItem UserGuideMenuItem;
        ToolStripMenuItem OpenOutputFolderMenuItem;
        ToolStripMenuItem PremiumMenuItem;
        AlnoZa.Controls.Dl2View itemView;
        ToolStripMenuItem DetectAgainMenuItem;
        MenuStrip MainMenuStrip;
        ToolStripSeparator WindowMenuSeparator;
        ToolStripMenuItem StopAllMenuItem;
        ToolStripSeparator CloseMenuSeparator;
        ToolStripSeparator EditMenuSeparator;
        ToolStripSeparator HelpMenuSeparator;
        ToolStripMenuItem EditMenuItem;
        ToolStripSeparator ToolsMenuSeparator;
        ToolStripMenuItem LanguageMenuItem;
        ToolStripSeparator UndoMenuSeparator;
        ToolStripMenuItem MoveUpMenuItem;
        ToolStripSeparator RedoMenuSeparator;
        ToolStripMenuItem AddSelectedAgainMenuItem;
        LinkLabel ProductLinkLabel;
        ContextMenuStrip TrayContextMenu;
        Label StatusLabel;
        Label footerLabel;
        ToolStripMenuItem EditTagsMenuItem;
        Button PasteButton;
        Panel overlayPanel;
        LinkLabel supportLink;
        Label TitleLabel;
        ToolStripMenuItem CopyTitlesMenuItem;
        ToolStripMenuItem MoveDownMenuItem;
        ToolStripSeparator SelectMenuSeparator;
        ToolStripMenuItem popularMenuItem;
        ToolStripMenuItem FacebookMenuItem;
        ToolStripMenuItem Link06MenuItem;
        ToolStripMenuItem Link07MenuItem;
        ToolStripMenuItem PasteLinksMenuItem;
        ToolStripMenuItem Link09MenuItem;
        ToolStripMenuItem Link16MenuItem;
        System.Windows.Forms.Timer urlTimer;
        ToolStripSeparator ZoomMenuSeparator;
        ToolStripSeparator ViewMenuSeparatorTwo;
        ToolStripMenuItem Link17MenuItem;
        AlnoZa.Controls.IconButton PlayIconButton;
        AlnoZa.Controls.IconButton PauseIconButton;
        AlnoZa.Controls.IconButton StopIconButton;
        ToolStripMenuItem RetryFailedMenuItem;
        ToolStripMenuItem ExitMenuItem;
        ToolStripMenuItem OpenLinkFileMenuItem;
        ToolStripMenuItem ReportProblemMenuItem;
        ToolStripSeparator ScaleMenuSeparator;
        ToolStripMenuItem SettingsMenuItem;
        ToolStripMenuItem ViewLogMenuItem;
        ToolStripMenuItem AboutMenuItem;
        ToolStripMenuItem CheckForUpdatesMenuItem;
        ToolStripSeparator LayoutMenuSeparator;
        ToolStripMenuItem Link14MenuItem;
        ToolStripMenuItem ForumMenuItem;
        ToolStripMenuItem Link15MenuItem;
        ToolStripMenuItem CompanyWebsiteMenuItem;
        ToolStripMenuItem Link04MenuItem;
        ToolStripMenuItem Link08MenuItem;
        ToolStripMenuItem Link03MenuItem;
        ToolStripMenuItem Link01MenuItem;
        ToolStripMenuItem Link02MenuItem;
        ToolStripMenuItem TroubleshooterMenuItem;
        ToolStripMenuItem Link05MenuItem;
        AlnoZa.Controls.IconButton RefreshIconButton;
        System.Windows.Forms.Timer RefreshTimer;
        ToolStripMenuItem AllFinishedTagsMenuItem;
        System.Windows.Forms.Timer CleanupTimer;
        ToolStripMenuItem TwitterMenuItem;
        ToolStripMenuItem Link12MenuItem;
        ToolStripSeparator CleanupMenuSeparator;
        ToolStripMenuItem RemoveAllMenuItem;
        ToolStripMenuItem Link10MenuItem;
        ToolStripMenuItem Link11MenuItem;
        ToolStripMenuItem Link13MenuItem;
        ToolStripMenuItem ClearFinishedMenuItem;
        ToolStripSeparator CacheMenuSeparator;
        LinkLabel DonateLinkLabel;
        ToolStripSeparator DonateMenuSeparator;
        ToolStripMenuItem ConfigurePopularMenuItem;
        System.Windows.Forms.Timer MessageTimer;
        ToolStripMenuItem SecondPageMenuItem;
        NotifyIcon trayIcon;
        ContextMenuStrip TrayMenu;
        ToolStripMenuItem Link19MenuItem;
        ToolStripMenuItem StartMenuItem;
        Panel BannerPanel;
        Label BannerTitleLabel;
        PictureBox BannerPictureBox;
        Label BannerSubtitleLabel;
        AlnoZa.Controls.AdvancedProgressBar progressBar;
        ContextMenuStrip ProgressContextMenu;
        ToolStripMenuItem ProgressCancelMenuItem;
        ToolStripMenuItem subtitlesMenuItem;
        ToolStripMenuItem fullDetectionMenuItem;
        System.Windows.Forms.Timer ProgressTimer;
        ToolStripSeparator ProgressMenuSeparator;
        ToolStripMenuItem GooglePlusMenuItem;
        ToolStripMenuItem SecondSiteMenuItem;
        ToolStripMenuItem SkipDownloadedMenuItem;
        ToolStripMenuItem WebsiteLinkLabel;
        LinkLabel FeedbackLinkLabel;
        ToolStripMenuItem BuyPremiumMenuItem;
        ToolStripMenuItem ContactMenuItem;

        #endregion

        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into its callers, so it always runs
        /// as its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckInstalledVersion()
        {
            // Reads the stored path from the registry value "dvdvsId", with null as the default
            // when that value is missing.
            string regMsStudioPath = Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.FreeStudio), "dvdvsId", null);

            // File.Exists returns false for a null or empty path, so a missing registry value also
            // ends the check here. Once the file or the value is removed further down, later calls
            // stop here as well.
            if (!File.Exists(regMsStudioPath))
                return;

            Regedit r = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.BRARENIA_REG_ROOT, false);

            r.Open(false);
            // Looks for a "Post_Update" subkey under the root key in HKEY_CURRENT_USER. If it is
            // present, the installed-program count below is skipped and singleProgramInstalled
            // stays false.
            bool brareniaSubKeyFound = r.GetSubkeyNames().Contains("Post_Update");

            bool singleProgramInstalled = false;

            if (!brareniaSubKeyFound)
            {
                IList<Programs.ID> progs = SysUtils.GetInstalledProgramms();

                // The installed-program list is consulted only when that subkey is absent. A null
                // list, an empty list, or one with two or more entries all count as not single.
                singleProgramInstalled = (progs != null) && (progs.Count == 1);
            }

            // FileVersion can be null or empty when the file has no version resource. The check
            // below then leaves installerVersion null, which rules out a launch in the version
            // branch.
            string curVersionMSEV = FileVersionInfo.GetVersionInfo(regMsStudioPath).FileVersion;

            Log.Debug("[CheckInstalledVersion] curVersionMSEV: " + curVersionMSEV);

            Version installerVersion = null;

            if (!String.IsNullOrEmpty(curVersionMSEV))
                installerVersion = new Version(curVersionMSEV);

            // With exactly one program installed, the comparison base is this executable's own
            // file version. Otherwise it is the "Version" value under BRARENIA_REG_ROOT, which may be
            // null.
            string regMSVersion = singleProgramInstalled
                ? FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath).FileVersion
                : Regedit.ReadString(true, Programs.BRARENIA_REG_ROOT, "Version", null);

            bool launchStudio;

            if (!brareniaSubKeyFound && !singleProgramInstalled)
                launchStudio = true;
            else
                launchStudio = installerVersion != null && regMSVersion != null && installerVersion > new Version(regMSVersion);

            if (launchStudio)
            {
                try
                {
                    // Starts the file at the stored path, then ends this process with exit code 0.
                    // On success nothing after Environment.Exit runs.
                    Process launchMS = new Process();
                    launchMS.StartInfo.FileName = regMsStudioPath;
                    launchMS.Start();

                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    // If starting fails, the error is only logged and the method returns just
                    // below. The file and the registry value are left in place, so the next call
                    // goes through the same decision again.
                    Log.Debug("[CheckInstalledVersion] " + ex.Message);
                }

                return;
            }

            // This is reached only when no launch was chosen. The file is deleted and any error is
            // ignored, so a locked or read-only file stays on disk.
            try
            {
                File.Delete(regMsStudioPath);
            }
            catch { }

            try
            {
                // Removes the "dvdvsId" value from the same key it was read from. With the value
                // gone, the first read returns null and File.Exists ends the next call early, even
                // if deleting the file failed.
                Regedit rr = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.GetRegKey(Programs.ID.FreeStudio), false);
                if (rr.Open(true))
                {
                    rr.DeleteValue("dvdvsId", false);
                }
            }
            catch { }
        }
    }
}
