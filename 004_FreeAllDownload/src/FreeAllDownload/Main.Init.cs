/*
 * Runs the main window's startup and reacts to ad settings that arrive later. Init calls the base
 * initialisation, then sets up icons, registry-backed flags, theme and layout, and the extra-debug
 * and test log files. It ends by creating the download queue store and building the language menu.
 * InitProperties fills in default settings through EnsureDefaultOutputFolder. OnAdsParamsReceived
 * is set as the ads helper's callback during Init. It moves onto the UI thread, sets the banner
 * rotation timer, and decides whether the startup panel is shown and in which mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using Timer = System.Windows.Forms.Timer;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Init(bool configurationRequired, bool needToCreateDirs = true)
        {
            // The base is always asked to create directories, whatever needToCreateDirs says.
            base.Init(configurationRequired, true);
            InitPerformanceCounter();
            // The transcoder-availability flag stays false while the app extender initialises. It
            // is set back to true afterwards, even if that initialisation throws, because the
            // exception is caught below.
            GetProvider().set(AlnoZa.AppFxApi.Defs.PN.CheckTranscoderAvailability.ToString(), false);
            SystemThemeChangedEvent += ApplyMaximizedState;
            // Assigning the callback replaces any earlier handler, so this window alone receives
            // ad-parameter notifications.
            AlnoZa.Utils.AdsHelper.AdsParamsRecieved = OnAdsParamsReceived;
            AlnoZa.Utils.AdsHelper.SetLogger(Log);

            try
            {
                InitializeAppExtender();
            }
            catch (Exception e)
            {
                // A failing extender is only logged at debug level, and startup continues without
                // it.
                Log.Debug((string)ConcatText(StringTable.StringResources2.GetString(654), e.ToString()));
            }

            GetProvider().set(AlnoZa.AppFxApi.Defs.PN.CheckTranscoderAvailability.ToString(), true);
            SetFormIcon(this, FreeAllDownload.Properties.Resources.main_icon);
            SetNotifyIcon(trayIcon, FreeAllDownload.Properties.Resources.main_icon);
            SetNotifyIconText(trayIcon, getAppTitleWithVersion());
            SetNotifyIconVisible(trayIcon, GetProvider().getBool(Main.PropertyNames.MinimizeToSystemTray.ToString()));
            CurrentUrl = propman.GetObject(StringTable.StringResources2.GetString(712)) as string;
            CurrentTitle = propman.GetObject(StringTable.StringResources2.GetString(758)) as string;

            // The registry default is 1 when the value is absent, so the flag is true unless the
            // stored value is exactly 0.
            bool m = !(AlnoZa.Utils.Regedit.ReadInt(false, AlnoZa.Utils.Programs.GetRegKey(AlnoZa.Utils.Programs.ID.FreeStudio), Main.PropertyNames.ParseDMPlaylists.ToString(), 1) == 0);
            GetProvider().set(Main.PropertyNames.ParseDMPlaylists.ToString(), m);
            minimizeToTray = GetProvider().getBool(Main.PropertyNames.MinimizeToSystemTray.ToString());
            ApplyPrimaryState(ActiveTheme, true);
            ApplySecondaryState(ActiveTheme, true);
            ConfigureLayout();
            InitializeMainView();

            // The log level comes from the registry's logger key and defaults to 5 when that value
            // is missing.
            GetProvider().set(AlnoZa.AppFxApi.Defs.PN.LogLevel.ToString(), AlnoZa.Utils.Regedit.ReadInt(false, (string)ConcatText(AlnoZa.Utils.Programs.BRARENIA_REG_ROOT, AlnoZa.AppFxApi.Defs.PN.Logger.ToString()), AlnoZa.AppFxApi.Defs.PN.LogLevel.ToString(), 5));

            // A stored value of 2 or more is kept as is. Below 2 it is derived from the log level:
            // level 5 gives 1, level 0 gives 0.
            if (GetProvider().get<int>(Main.PropertyNames.EnableExtraDebugLogs.ToString(), 0) < 2)
            {
                GetProvider().set(Main.PropertyNames.EnableExtraDebugLogs.ToString(), GetProvider().getInt(AlnoZa.AppFxApi.Defs.PN.LogLevel.ToString()) > 0 ? 1 : 0);
            }

            // Both log file names sit in the logs folder under application data, each prefixed
            // with the program Id.
            s_sExtraDebugFileName = (string)CombinePaths(AlnoZa.Utils.FileUtils.GetBrareniaPath(AlnoZa.Utils.FileUtils.BrareniaFolderType.AppData, AlnoZa.Utils.Programs.LogsSubDirName), ConcatText(Id.ToString(), StringTable.StringResources2.GetString(802)));
            s_sTestLogFileName = (string)CombinePaths(AlnoZa.Utils.FileUtils.GetBrareniaPath(AlnoZa.Utils.FileUtils.BrareniaFolderType.AppData, AlnoZa.Utils.Programs.LogsSubDirName), ConcatText(Id.ToString(), StringTable.StringResources2.GetString(838)));

            if (GetProvider().get<int>(Main.PropertyNames.EnableExtraDebugLogs.ToString(), 0) > 0)
            {
                try
                {
                    // The extra debug log starts fresh on each launch: the old file is deleted,
                    // then a first entry is written at level 1. Any I/O error is swallowed so
                    // logging never stops startup.
                    if (FileExists(s_sExtraDebugFileName))
                    {
                        DeleteFile(s_sExtraDebugFileName);
                    }

                    WriteExtraDebugLog(StringTable.StringResources2.GetString(860), 1);
                }
                catch
                {
                }
            }

            if (GetProvider().get<int>(Main.PropertyNames.EnableTestLogs.ToString(), 0) > 0)
            {
                try
                {
                    // The test log is only seeded when the file is missing, so its contents carry
                    // over between runs.
                    if (!FileExists(s_sTestLogFileName))
                    {
                        WriteTestLog(StringTable.StringResources2.GetString(1106));
                    }
                }
                catch
                {
                }
            }

            // The queue store wraps the list view's item collection and the roaming application
            // path.
            downloadQueue = new PlaylistPersistence.PlaylistStore(itemView.Items, appRoamingPath);
            BuildLanguageMenu();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAdsParamsReceived()
        {
            // Ad parameters can arrive off the UI thread, so the method re-invokes itself on the
            // form's thread and exits.
            if (IsInvokeRequired(this))
            {
                InvokeOnControl(this, new AlnoZa.AppFxApi.VoidDelegate(OnAdsParamsReceived));
                return;
            }

            // On an ads error the timer, banner and startup panel are left untouched.
            if (AlnoZa.Utils.AdsHelper.LastError != null)
            {
                AlnoZa.AppFx.BrareniaMain.Log.Debug((string)ConcatText(StringTable.StringResources2.GetString(1344), GetExceptionMessage(AlnoZa.Utils.AdsHelper.LastError)));
                return;
            }

            // The rotation period is in seconds and the timer wants milliseconds, so 30 becomes
            // 30000.
            SetTimerInterval(MessageTimer, AlnoZa.Utils.AdsHelper.rotationPeriodInSec * 1000);
            webBanner.AddRangeToBlackList(AlnoZa.Utils.AdsHelper.blackListPatterns);

            bool e;
            // The startup panel is allowed for every program ID except these two and the one
            // checked below.
            if (AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeDailymotionDownload
                || AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeNicoVideoDownload)
            {
                e = false;
            }
            else
            {
                e = AlnoZa.Utils.Programs.GetProgramID(Id) != AlnoZa.Utils.Programs.ID.FreeInstagramDownload;
            }

            StartupControl.ViewMode m = (StartupControl.ViewMode)GetProvider().getInt(Main.PropertyNames.StartViewMode.ToString());

            // With the VPN offer hidden only premium is shown. Otherwise the stored mode
            // alternates: a stored VpnAndPremium yields PremiumAndVpn, and anything else yields
            // VpnAndPremium.
            if (!AlnoZa.Utils.AdsHelper.vpnOfferVisible)
            {
                startupControl.Mode = StartupControl.ViewMode.OnlyPremium;
            }
            else if (m != StartupControl.ViewMode.VpnAndPremium)
            {
                startupControl.Mode = StartupControl.ViewMode.VpnAndPremium;
            }
            else
            {
                startupControl.Mode = StartupControl.ViewMode.PremiumAndVpn;
            }

            // OnlyPremium is not persisted, so the stored alternation survives sessions where the
            // VPN offer is hidden.
            if (startupControl.Mode != StartupControl.ViewMode.OnlyPremium)
            {
                GetProvider().set(Main.PropertyNames.StartViewMode.ToString(), (int)startupControl.Mode);
            }

            // The panel appears only if the queue is empty, the form is visible, this is not the
            // first run after installation, the app is not activated, and the program ID allows
            // it.
            SetControlVisible(startupControl, itemView.Items.Count != 0 || !IsControlVisible(this) || m_bRunningFirstTimeAfterInstallation || m_bActivated ? false : e);
            if (IsControlShown(startupControl))
            {
                // The overlay is hidden whenever the startup panel is shown, so the two never
                // display together.
                SetControlVisible(overlayPanel, false);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitProperties()
        {
            AlnoZa.AppFx.BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(1432));
            base.InitProperties();

            // The iTunes playlist default is set only when no value exists yet. It is true for the
            // two converter IDs and left unset for any other program.
            if (!GetProvider().containsKey(AlnoZa.AppFxApi.Defs.PN.CreateITunesPlaylist.ToString()))
            {
                if (AreStringsEqual(Id, AlnoZa.Utils.Programs.ID.FreeYouTubeToiPodConverter.ToString())
                    || AreStringsEqual(Id, AlnoZa.Utils.Programs.ID.FreeYouTubeToiPhoneConverter.ToString()))
                {
                    GetProvider().set(AlnoZa.AppFxApi.Defs.PN.CreateITunesPlaylist.ToString(), true);
                }
            }

            // Only the classic MP3 converter ID counts as audio and gets the music folder.
            EnsureDefaultOutputFolder(AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeYouTubeToMP3ConverterClassic);

            // A missing or empty output folder setting falls back to the computed default. A
            // non-empty stored path is kept even if it does not exist.
            if (!GetProvider().containsKey(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString())
                || IsTextEmpty(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString())))
            {
                GetProvider().set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), defaultOutputFolder);
            }

            AlnoZa.AppFx.BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(1472));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnsureDefaultOutputFolder(bool isAudio)
        {
            // This branch reads the appId field, while the caller decides isAudio from Id.
            if (appId == AlnoZa.Utils.Programs.ID.FreeInstagramDownload)
            {
                defaultOutputFolder = AlnoZa.Utils.FileUtils.GetMyPicturesFolderPath();
            }
            else
            {
                defaultOutputFolder = isAudio ? AlnoZa.Utils.FileUtils.GetMyMusicFolderPath() : AlnoZa.Utils.FileUtils.GetMyVideoFolderPath();
            }

            // An existing folder needs no creation and nothing is logged.
            if (DirectoryExists(defaultOutputFolder))
            {
                return;
            }

            // If creation fails, the failure is logged and defaultOutputFolder still holds the
            // path that could not be created.
            try
            {
                CreateDirectory(defaultOutputFolder);
                if (AlnoZa.AppFx.BrareniaMain.Log.IsDebugEnabled)
                {
                    AlnoZa.AppFx.BrareniaMain.Log.Debug((string)ConcatText(StringTable.StringResources2.GetString(1512), defaultOutputFolder));
                }
            }
            catch
            {
                GetSpecialFolderPath(System.Environment.SpecialFolder.Personal);
                AlnoZa.AppFx.BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(1584));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildLanguageMenu()
        {
            AlnoZa.AppFx.BrareniaMain.Log.Trace(StringTable.StringResources2.GetString(1698));
            IList<string> availableLanguages = AlnoZa.AppFx.LocalizationManager.GetAvailableLanguages(null);

            // Each language gets an item showing its display name, the ApplyPresetFromMenu click
            // handler, and its language code as the tag. Reading the item back at index i assumes
            // the drop-down starts empty.
            for (int i = 0; i < GetStringCount(availableLanguages); i++)
            {
                AddDropDownItemText(GetDropDownItems(LanguageMenuItem), AlnoZa.Utils.LocaleUtils.GetLanguageNameNoCountry(availableLanguages[i]));
                AddItemClickHandler(GetDropDownItemAt(GetDropDownItems(LanguageMenuItem), i), new EventHandler(ApplyPresetFromMenu));
                SetItemTag(GetDropDownItemAt(GetDropDownItems(LanguageMenuItem), i), availableLanguages[i]);
            }

            // The current thread's UI culture name is matched against the item tags to find the
            // active language.
            string appLanguageCode = GetCultureName(GetThreadUICulture(GetCurrentThread())) as string;
            // If no tag matches, the first item is checked.
            int selectedIndex = 0;
            for (int i = 0; i < GetArrangedElementCount(GetDropDownItems(LanguageMenuItem)); i++)
            {
                if (AreStringsEqual(GetItemTag(GetDropDownItemAt(GetDropDownItems(LanguageMenuItem), i)) as string, appLanguageCode))
                {
                    selectedIndex = i;
                    break;
                }
            }

            SetMenuItemChecked(GetDropDownItemAt(GetDropDownItems(LanguageMenuItem), selectedIndex) as ToolStripMenuItem, true);
        }
    }
}
