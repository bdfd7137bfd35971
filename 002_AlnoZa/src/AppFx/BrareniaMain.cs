using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The main window of the maker's programs. It knows the program (Id, folders, fixed
    /// properties), keeps its settings (GetProvider: saved in the program's settings file and read
    /// back on the next start), its language, proxy, licence and update check, and its splash.
    /// On Load it runs Init, then puts the texts of the chosen language (SetCulture); once shown,
    /// it closes the splash and runs doStartupCheck.
    /// </summary>
    public class BrareniaMain : LocalizableForm
    {
        public const string App_Title_PN = "App_Title";
        /// <summary>The fixed property that turns tag editing on: the key Main.LoadSettings reads it under.</summary>
        public static readonly string App_TagsEditingEnabled_EN = StringLookup.N1mX7xnWqy(1776) + Defs.PN.TagsEditingEnabled;

        private const string SettingsFileName = "Settings.txt";
        private const string PresetsFolder = "Presets";
        private const int WM_THEMECHANGED = 0x031A;

        /// <summary>The proxy settings; the maker's programs share them in the registry too.</summary>
        private static readonly string[] ProxyPNs =
        {
            Defs.CommonPN.UseProxy.ToString(), Defs.PN.ProxyAddress.ToString(), Defs.PN.ProxyPort.ToString(),
            Defs.PN.ProxyUserName.ToString(), Defs.PN.ProxyPassword.ToString(), Defs.PN.SystemProxyAddress.ToString(),
            Defs.PN.SystemProxyPort.ToString(), Defs.PN.SystemProxyUserName.ToString(), Defs.PN.SystemProxyPassword.ToString()
        };

        public static ILogWriter Log = Logger.GetLogger("BrareniaMain");
        public static BrareniaMain this_;

        /// <summary>The program's name: its assembly name, e.g. "FreeAllDownload".</summary>
        protected string Id;
        protected Programs.ID appId;
        protected string appAsmName;
        protected string ApplicationNamespace;
        protected string appRegKey;
        /// <summary>The program's own data folder.</summary>
        protected string appRoamingPath;
        protected string ProductFullName;
        protected string msgBoxCaption;
        protected string defaultOutputFolder;

        protected IPropMan propman;
        protected AppController controller;
        protected LocalizationManager locMgr;
        protected ThemeLoader themeLoader;
        protected LayoutAdjusterBase DpiHelper = new LayoutAdjusterBase();
        protected UpdateChecker updateChecker;
        protected MediaHandlersManager mediaHandlersManager;

        /// <summary>Where the window's actions go: the program's extender (property "Extender"), if it has one.</summary>
        protected IAppExtender actionDispatcher
        {
            get { return propman.GetCodeObject("Extender") as IAppExtender ?? new DummyExtender(); }
        }

        /// <summary>Set from the licence server's answer only (ReadSubscriptionInfo).</summary>
        protected bool m_bActivated;
        protected bool m_bRunningFirstTimeAfterInstallation;
        protected bool m_bShowOfferScreen;
        protected bool m_bProxyIsChanged;
        protected bool bRememberPasswd = true;
        protected bool bAuthRequired;
        protected readonly object setSystemProxyLocker = new object();
        /// <summary>Set once the program is closing.</summary>
        protected readonly ManualResetEvent appExitRequestedEvent = new ManualResetEvent(false);
        protected int numProc;
        protected int numPP;

        /// <summary>The system's visual theme changed: whether a theme is active now.</summary>
        public event Action<bool> SystemThemeChangedEvent;

        private readonly PropsFile settingsFile;
        private readonly PropsProvider provider;
        private readonly SubscriptionManager ssManager = new SubscriptionManager();
        private Splash splash;

        public BrareniaMain()
        {
            this_ = this;
            Id = appAsmName = GetType().Assembly.GetName().Name;
            appId = Programs.GetProgramID(Id);
            ApplicationNamespace = GetType().Namespace;
            appRegKey = Programs.BRARENIA_REG_ROOT + Id;
            appRoamingPath = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, Id);
            ProductFullName = msgBoxCaption = Programs.GetHumanName(Id);
            PropMan props = new PropMan(ProductFullName);
            propman = props;
            controller = new AppController(props);
            m_bRunningFirstTimeAfterInstallation = !File.Exists(GetSettingsFileName(Id));
            settingsFile = new PropsFile(GetSettingsFileName(Id));
            provider = new PropsProvider(settingsFile);
            locMgr = new LocalizationManager(provider);
            themeLoader = new ThemeLoader(this);
            mediaHandlersManager = new MediaHandlersManager(propman);
            updateChecker = new UpdateChecker(Id, GetType().Assembly.GetName().Version, provider, Log, OnUpdateCheckDone);
            FormClosing += OnFormClosing;
        }

        /// <summary>The settings the program of this id saved, with the shared ones (proxy, update check).</summary>
        public static PropsProvider ReadSettings(string id)
        {
            PropsProvider settings = new PropsProvider(new PropsFile(GetSettingsFileName(id)));
            AddSharedSettings(settings);
            return settings;
        }

        public static void LogException(Exception e)
        {
            Log.Error(exceptionDescription(e));
        }

        protected static string exceptionDescription(Exception e)
        {
            return e.ToString();
        }

        private static string GetSettingsFileName(string id)
        {
            return Path.Combine(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, id), SettingsFileName);
        }

        private static void AddSharedSettings(PropsProvider settings)
        {
            foreach (string name in ProxyPNs)
                settings.addStorableValue(name, name == Defs.CommonPN.UseProxy.ToString() ? (int)NetUtils.ProxyConfiguration.NoProxy : "");
            settings.addStorableValue(Defs.PN.CheckUpdateResult.ToString(), UpdateCheckResult.VersionIsUpToDate);
        }

        #region Start

        protected override void OnLoad(EventArgs e)
        {
            Init(true);
            locMgr.Add(this);
            locMgr.ApplyCultureForAll(locMgr.CurrentCulture);
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            CloseSplash();
            base.OnShown(e);
            doStartupCheck();
        }

        /// <summary>Makes the program's folder, reads the subscription and, if required, the presets.</summary>
        public virtual void Init(bool configurationRequired, bool needToCreateDirs = true)
        {
            if (needToCreateDirs)
                Directory.CreateDirectory(appRoamingPath);
            ReadSubscriptionInfo();
            if (configurationRequired)
                LoadPresets();
        }

        protected virtual void InitProperties()
        {
            provider.set(Defs.PN.AppId.ToString(), (int)appId);
            AddSharedSettings(provider);
        }

        /// <summary>Makes the folder of the user's presets (appRoamingPath\Presets).</summary>
        protected virtual bool LoadPresets()
        {
            Directory.CreateDirectory(Path.Combine(appRoamingPath, PresetsFolder));
            return true;
        }

        /// <summary>Lays out the main window once the derived window has placed its controls.</summary>
        protected void InitializeMainView()
        {
            PerformLayout();
        }

        /// <summary>Redraws the window's tool bar after its texts or states changed.</summary>
        protected void UpdateToolbar()
        {
            Invalidate(true);
        }

        protected string GetProfileXmlFileName()
        {
            return "Presets.xml";
        }

        protected virtual bool CheckForPrerequisites()
        {
            return true;
        }

        protected void ShowPrerequisiteForm()
        {
            if (!CheckForPrerequisites())
                MessageBox.Show(this, CommonData.PrerequisitesAreMissing, msgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected virtual void doStartupCheck()
        {
            CheckProxy(true);
            UpdateProxySettings();
            doStartupCheckForUpdates(true);
        }

        public void SetSplash(Splash splash)
        {
            this.splash = splash;
        }

        protected void CloseSplash()
        {
            if (splash != null)
            {
                splash.Close();
                splash = null;
            }
        }

        protected void SetFormLocation(Point location)
        {
            Location = location;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_THEMECHANGED && SystemThemeChangedEvent != null)
                SystemThemeChangedEvent(NativeMethods.IsThemeActive() != 0);
            base.WndProc(ref m);
        }

        #endregion

        #region Settings

        public PropsProvider GetProvider()
        {
            return provider;
        }

        protected IPropsSaveToHelper GetPropsSaver()
        {
            return provider;
        }

        /// <summary>Saves the settings to the program's settings file.</summary>
        protected virtual void WriteProviderValues()
        {
            settingsFile.save(provider);
        }

        protected void SaveSettings()
        {
            WriteProviderValues();
        }

        /// <summary>Keeps the language and saves the settings, as the program ends.</summary>
        protected void SaveSession()
        {
            locMgr.WriteCurrentCulture();
            SaveSettings();
        }

        /// <summary>Nothing waits: the log writes every line through at once.</summary>
        protected void FlushLog()
        {
        }

        protected string getOutputFolder()
        {
            string folder = provider.getString(Defs.PN.OutputFolder.ToString());
            return string.IsNullOrEmpty(folder) ? defaultOutputFolder : folder;
        }

        protected bool isConvertedFileExist(DliItem item)
        {
            DliItemInfo info = item.UserData as DliItemInfo;
            return info != null && File.Exists(info.OutputFileNameAfterConversion);
        }

        protected void PlayFinishSound(Functions.FinishSound sound)
        {
            if (provider.getBool(Defs.PN.EnableSounds.ToString()))
                Functions.PlayFinishSound(sound);
        }

        #endregion

        #region Proxy

        /// <summary>
        /// Whether the proxy lets the program through: with silent false, the user is asked for the
        /// proxy's login while it refuses. False when it still asks for one.
        /// </summary>
        protected bool CheckProxy(bool silent)
        {
            if ((NetUtils.ProxyConfiguration)provider.getInt(Defs.CommonPN.UseProxy.ToString()) == NetUtils.ProxyConfiguration.NoProxy
                || string.IsNullOrEmpty(provider.getString(ProxyPN(Defs.PN.ProxyAddress, Defs.PN.SystemProxyAddress))))
            {
                bAuthRequired = false;
                return true;
            }
            // The proxy is asked on a thread while the wait box shows; its answer closes the box.
            Thread check = new Thread(() =>
            {
                bAuthRequired = ProxyAuthenticationRequired();
                BeginInvoke(new MethodInvoker(FinishWaitForSomeActions));
            }) { IsBackground = true };
            check.Start();
            StartWaitForSomeActions();
            check.Join();
            while (bAuthRequired && !silent && AskProxyLogin())
                bAuthRequired = ProxyAuthenticationRequired();
            // A login given here is taken up as the box's end takes a changed proxy.
            if (m_bProxyIsChanged)
                FinishWaitForSomeActions();
            return !bAuthRequired;
        }

        protected void ShowProxyOptionsForm()
        {
            if (AskProxyLogin())
                UpdateProxySettings();
        }

        protected virtual bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
        {
            return new AuthenticationForm(this).ShowAuthenticationForm(ref userName, ref passwd, proxyServer, ref bRememberPasswd) != DialogResult.Cancel;
        }

        protected virtual void StartWaitForSomeActions()
        {
        }

        protected virtual void FinishWaitForSomeActions()
        {
        }

        /// <summary>Makes the proxy of GetWebProxy the one of every request.</summary>
        protected virtual void UpdateProxySettings()
        {
            lock (setSystemProxyLocker)
                WebRequest.DefaultWebProxy = GetWebProxy();
        }

        /// <summary>The proxy to use; null for none.</summary>
        protected virtual WebProxy GetWebProxy()
        {
            return null;
        }

        public void ReadProxySettingsFromRegistry()
        {
            foreach (string name in ProxyPNs)
            {
                string value = Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.FreeStudio), name, null);
                if (value != null)
                    provider.set(name, value);
            }
        }

        public void WriteProxySettingsToRegistry()
        {
            foreach (string name in ProxyPNs)
                Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), name, provider.getAsString(name));
        }

        /// <summary>The setting of the proxy mode chosen: the system's or the one set by hand.</summary>
        private string ProxyPN(Defs.PN manual, Defs.PN system)
        {
            bool systemProxy = (NetUtils.ProxyConfiguration)provider.getInt(Defs.CommonPN.UseProxy.ToString()) == NetUtils.ProxyConfiguration.SystemProxy;
            return (systemProxy ? system : manual).ToString();
        }

        private bool ProxyAuthenticationRequired()
        {
            return NetUtils.checkProxyAuthenticationRequired(provider.getString(ProxyPN(Defs.PN.ProxyAddress, Defs.PN.SystemProxyAddress)),
                provider.getString(ProxyPN(Defs.PN.ProxyPort, Defs.PN.SystemProxyPort)), provider.getString(ProxyPN(Defs.PN.ProxyUserName, Defs.PN.SystemProxyUserName)),
                provider.getString(ProxyPN(Defs.PN.ProxyPassword, Defs.PN.SystemProxyPassword)), Log);
        }

        /// <summary>Asks for the proxy's login and keeps it; false when the user cancels.</summary>
        private bool AskProxyLogin()
        {
            string userPN = ProxyPN(Defs.PN.ProxyUserName, Defs.PN.SystemProxyUserName);
            string passwordPN = ProxyPN(Defs.PN.ProxyPassword, Defs.PN.SystemProxyPassword);
            string user = provider.getString(userPN);
            string password = provider.getString(passwordPN);
            string server = provider.getString(ProxyPN(Defs.PN.ProxyAddress, Defs.PN.SystemProxyAddress)) + ":" + provider.getString(ProxyPN(Defs.PN.ProxyPort, Defs.PN.SystemProxyPort));
            if (!AskAboutProxyLogin(ref bRememberPasswd, ref user, ref password, server))
                return false;
            provider.set(userPN, user);
            provider.set(passwordPN, password);
            m_bProxyIsChanged = true;
            return true;
        }

        #endregion

        #region Closing

        protected virtual void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!e.Cancel)
                appExitRequestedEvent.Set();
        }

        /// <summary>Ends the program once the computer's shutdown is asked for.</summary>
        protected void FinishShutdown()
        {
            appExitRequestedEvent.Set();
            Environment.Exit(0);
        }

        #endregion

        #region Title, language, help

        protected string getAppTitleWithVersion()
        {
            return GetAppTitle() + " " + GetType().Assembly.GetName().Version;
        }

        protected string getAppTitleWithShortVersion()
        {
            return GetAppTitle() + " " + GetType().Assembly.GetName().Version.ToString(2);
        }

        /// <summary>The program's text of this id; null when it has none.</summary>
        protected virtual string GetLocalizedString(string id)
        {
            return null;
        }

        private string GetAppTitle()
        {
            string title = GetLocalizedString(App_Title_PN);
            return string.IsNullOrEmpty(title) ? propman[App_Title_PN] : title;
        }

        protected void OnHelpRequested()
        {
            ShowHelpPage(this, Programs.GetProgramPageUrlSubstring(Id), "");
        }

        /// <summary>Opens the page of the site in the user's language (the anchor, if any, ends the address).</summary>
        protected void ShowHelpPage(Form owner, string page, string anchor)
        {
            OpenPage(LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, locMgr.CurrentCulture, false, 0) + page + anchor);
        }

        protected void OpenSupportPage(object sender, EventArgs e)
        {
            OpenPage(BrareniaUrls.SupportUrl);
        }

        private void OpenPage(string url)
        {
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error("Couldn't open url (" + url + ") in browser");
        }

        #endregion

        #region Progress

        /// <summary>The progress shown outside the window, in its title: with none, the title alone.</summary>
        protected void changeProgressState(UIProgressState state)
        {
            if (state == UIProgressState.NoProgress)
                Text = getAppTitleWithVersion();
        }

        protected void displayProgress(float percent, int completed, int total)
        {
            Text = string.Format("{0:0}% ({1}/{2}) {3}", percent, completed, total, getAppTitleWithVersion());
        }

        #endregion

        #region Updates

        /// <summary>Checks for a newer version at start, unless the user turned it off (CheckForUpdatesIndex 1).</summary>
        protected void doStartupCheckForUpdates(bool inThread)
        {
            if (provider.getInt(Defs.PN.CheckForUpdatesIndex.ToString()) == 0)
                updateChecker.checkForUpdate(false, inThread);
        }

        protected virtual void OnUpdateCheckerComplete(UpdateCheckResult result, string sNewVersion)
        {
        }

        private void OnUpdateCheckDone(UpdateCheckResult result, string newVersion)
        {
            if (IsHandleCreated)
                BeginInvoke(new Action(() => OnUpdateCheckerComplete(result, newVersion)));
        }

        #endregion

        #region Licence, offers, banner

        protected SubscriptionManager getSSManager()
        {
            return ssManager;
        }

        /// <summary>Asks the licence server whether the subscription kept on this computer is valid: m_bActivated.</summary>
        protected void ReadSubscriptionInfo()
        {
            ActivationResult subscription = getSSManager().readSubscriptionInfo(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData) + SubscriptionHelper.NewSubscriptionFileName);
            m_bActivated = subscription.ErrorCode == 0 && subscription.WebServerActivationState == ActivationState.ACTIVATED;
            provider.set(Defs.PN.IsActivated.ToString(), m_bActivated);
        }

        protected void LaunchPremiumMembershipOffer()
        {
            if (NetUtils.OpenStoreUrl() != 0)
                Log.Error("Couldn't open the store page in browser");
        }

        /// <summary>There is no analytics server: the event goes to the log.</summary>
        protected void sendBrareniaAnalyticsEvent(List<string> values)
        {
            Log.Info("Analytics event: " + string.Join(" / ", values));
        }

        /// <summary>
        /// On a thread: reads the ads parameters (once) and, unless activated or ads are off, shows a
        /// banner after the delay.
        /// </summary>
        protected void getBannerParamsAndShowBannerInThread(int delayInMs)
        {
            if (m_bActivated)
                return;
            new Thread(() =>
            {
                if (Utils.AdsHelper.bannerLinks.Count == 0)
                    Utils.AdsHelper.getAdsParams();
                if (Utils.AdsHelper.adsVisible)
                    showBanner(Utils.AdsHelper.getRandomBannerLink(), delayInMs);
            }) { IsBackground = true }.Start();
        }

        protected virtual void showBanner(Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs = 100)
        {
        }

        #endregion
    }
}
