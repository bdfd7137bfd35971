/*
 * Sets up a tabbed options dialog on top of OptionsFormBase, with its settings controls, preset
 * list, buttons and links declared here as fields. The static constructor runs once per type and
 * builds shared data: an empty property dictionary and an eleven-entry format table read through
 * StringLookup. Each instance then sets its colour palette and defaults, creates its controls,
 * attaches a DpiLayoutAdjuster, stores the caller's presets and fills the log-level combo before
 * calling Init and InitializeControls. Four public events keep their subscribers in private
 * delegate fields through custom add and remove accessors, so raising one means invoking its
 * field.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        const string PrerequisiteCheckName = "PrerequisiteCheck";
        const int DefaultPageSize = 6;
        /// <summary>
        /// These colours are per instance and get their values in the constructor, not here, so
        /// each form has its own palette.
        /// </summary>
        Color BorderColor; Color DisabledBorderColor; Color HoverBackColor; Color PressedBackColor; Color AccentColor; Color SelectedBackColor;
        VoidDelegate applyAction;
        VoidDelegate loadAction;
        PerformRegistrationDelegate performRegistrationHandler;
        VoidDelegate installToolbarAction;

        /// <summary>
        /// Handlers added to this event are stored in applyAction, not in a field named after the
        /// event, so invoking applyAction runs them. The field is null while nothing is subscribed.
        /// </summary>
        public event VoidDelegate ClearHistoryClicked
        {
            add { applyAction += value; }
            remove { applyAction -= value; }
        }
        /// <summary>
        /// Subscribers to this event are kept in loadAction, the field that has to be invoked to
        /// raise it.
        /// </summary>
        public event VoidDelegate ResetToDefaultsClicked
        {
            add { loadAction += value; }
            remove { loadAction -= value; }
        }
        /// <summary>
        /// The delegate type differs from the other events, so these handlers live in their own
        /// typed field.
        /// </summary>
        public event PerformRegistrationDelegate PerformRegistration
        {
            add { performRegistrationHandler += value; }
            remove { performRegistrationHandler -= value; }
        }
        /// <summary>
        /// Subscribers are kept in installToolbarAction; removing a handler that was never added
        /// leaves the field unchanged.
        /// </summary>
        public event VoidDelegate InstallToolbar
        {
            add { installToolbarAction += value; }
            remove { installToolbarAction -= value; }
        }

        ListViewItem FirstListItem;
        ListViewItem ListItemMiddle;
        ListViewItem FourthListItem;
        ListViewItem ListItemSecondary;
        ListViewItem FifthListItem;
        ListViewItem ListItemLast;

        /// <summary>
        /// The General tab is the selection until something changes this field.
        /// </summary>
        TabType selectedTab = TabType.General;
        /// <summary>
        /// Static, so every instance shares one logger. The first constructor to find it null
        /// creates it, so its name comes from that first form's runtime type.
        /// </summary>
        static ILogWriter logger;
        int initialLanguageIndex;
        int defaultLogLevelIndex;
        /// <summary>
        /// Static and filled by the static constructor, so every OptionsForm instance reads and
        /// writes the same dictionary. It starts out empty.
        /// </summary>
        static IDictionary<string, string> PropertyValues;
        IList<Preset> presets;
        static int instanceCounter;
        DpiLayoutAdjuster layoutHelper;
        IList<string> defaultTabNames;
        /// <summary>
        /// Shared by all instances; the static constructor fills it with eleven strings, at indexes
        /// 0 to 10.
        /// </summary>
        static string[] DefaultFormats;
        bool isInitialized;
        int subscriptionLinkTop;
        // Set while a licence key is being activated, so a second click waits for the first.
        bool xViRP3C8BI;

        IContainer components;
        Button okButton;
        Button cancelButton;
        ToolTip HintTooltip;
        Label hintLabel;
        LinkLabel helpLink;
        FolderBrowserDialog folderBrowserDialog;
        IconButton TertiaryIconButton;
        ContextMenuStrip contextMenu;
        ToolStripMenuItem resetMenuItem;
        TabPage generalTab;
        TextBox downloadFolderBox;
        TextBox tempFolderBox;
        TextBox proxyHostBox;
        TextBox numberTextBox;
        ComboBox languageBox;
        LinkLabel websiteLink;
        Label downloadFolderLabel;
        Label tempFolderLabel;
        Label proxyHostLabel;
        Label languageLabel;
        TabPage downloadsTab;
        CheckBox autoStartCheck;
        ComboBox LanguageCombo;
        Label qualityLabel;
        Label formatLabel;
        Button formatButton;
        CheckBox overwriteCheck;
        Button PrimaryActionButton;
        Button SecondaryActionButton;
        CheckBox resumeCheck;
        Button openFolderButton;
        Label speedLabel;
        Label speedUnitLabel;
        ComboBox LogLevelCombo;
        Label logLevelLabel;
        CheckBox loggingCheckBox;
        CheckBox notifyCheck;
        CheckBox soundCheck;
        CheckBox trayCheck;
        TabPage connectionTab;
        TextBox userAgentBox;
        Label userAgentLabel;
        CheckBox useProxyCheck;
        CheckBox ipv6Check;
        CheckBox keepAliveCheck;
        CheckBox sslCheck;
        CheckBox compressionCheck;
        TabPage advancedTab;
        IconButton PrimaryIconButton;
        IconButton SecondaryIconButton;
        Label TitleLabel;
        Label SubtitleLabel;
        Label FooterLabel;
        Label StatusLabel;
        Label presetListLabel;
        ListView PresetList;
        ColumnHeader nameColumn;
        TextBox prefixTextBox;
        TextBox presetPathBox;
        Label presetDescriptionLabel;
        CheckBox defaultPresetCheck;
        CheckBox EnableCheckBox;
        CheckBox ShowOptionCheckBox;
        Label frameRateLabel;
        Label fileNameLabel;
        Label videoCodecLabel;
        ComboBox ProfileCombo;
        Label audioLabel;
        Label audioCodecLabel;
        Label subtitleLabel;
        TabPage outputTab;
        CheckBox autoSaveCheck;
        CheckBox weekendCheck;
        ComboBox LastIndexCombo;
        CheckBox SecondaryCheckBox;
        CheckBox wakeCheck;
        TextBox outputFolderTextBox;
        Label scheduleTimeLabel;
        CheckBox TertiaryCheckBox;
        CheckBox startupCheck;
        Label scheduleDaysLabel;
        Label scheduleModeLabel;
        SplitButton scheduleSplitButton;
        TabPage pluginsTab;
        CheckBox pluginsEnabledCheck;
        NumericUpDown MarginUpDown;
        Label CaptionLabel;
        CheckBox cacheCheck;
        CheckBox historyCheck;
        CheckBox cookiesCheck;
        CheckBox scriptsCheck;
        CheckBox EnableShadowCheck;
        CheckBox EnableOutlineCheck;
        CheckBox betaCheck;
        CheckBox telemetryCheck;
        TabPage aboutTab;
        TextBox licenseKeyTextBox;
        Label versionLabel;
        LinkLabel homepageLink;
        NumericUpDown OutlineSizeUpDown;
        Label DelayLabel;
        CheckBox accelerateEncodingCheck;
        Label copyrightLabel;
        PictureBox activationPicture;
        CheckBox licenseCheck;
        LinkLabel forbidOptionLink;
        PictureBox gpuStatusPicture;
        TabControl mainTabControl;
        CheckBox rememberChoiceCheck;
        CheckBox minimizeCheck;
        NumericUpDown ShadowSizeUpDown;
        Label OffsetLabel;
        Button resetButton;
        NumericUpDown SpacingUpDown;
        CheckBox EnableSubtitleCheck;
        CheckBox trayIconCheck;
        ComboBox DateFormatCombo;
        Label dateFormatLabel;
        ComboBox EncodingCombo;
        Label ThresholdLabel;
        Label sizeLabel;
        Button actionButton;
        CheckBox scaleCheck;
        CheckBox dpiCheck;
        Panel footerPanel;
        TabPage advancedTab2;
        TextBox passwordBox;
        TextBox certificateBox;
        Label passwordLabel;
        Label certificateLabel;
        ComboBox encryptionBox;
        Label encryptionLabel;
        ComboBox ProviderCombo;
        CheckBox verifyCheck;
        CheckBox signCheck;
        ComboBox cookiePolicyCombo;
        CheckBox ShowHintCheck;
        CheckBox strictCheck;
        CheckBox revocationCheck;
        CheckBox tlsCheck;
        ComboBox protocolBox;
        Label protocolLabel;
        CheckBox hostVerifyCheck;
        NumericUpDown MaxCountUpDown;
        Label keyLengthLabel;
        CheckBox privacyCheck;

        /// <summary>
        /// Runs once, before the first instance is built or any static member is used. Each lookup
        /// result goes into the array in the order shown. BuildSeparatorMap is called only after
        /// DefaultFormats is assigned, so the table is complete by that point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static OptionsForm()
        {
            PropertyValues = new Dictionary<string, string>();
            string[] formats = new string[11];
            formats[0] = StringLookup.GetString(43528);
            formats[1] = StringLookup.GetString(43552);
            formats[2] = StringLookup.GetString(43572);
            formats[3] = StringLookup.GetString(43596);
            formats[4] = StringLookup.GetString(43616);
            formats[5] = StringLookup.GetString(43640);
            formats[6] = StringLookup.GetString(43664);
            formats[7] = StringLookup.GetString(43684);
            formats[8] = StringLookup.GetString(43708);
            formats[9] = StringLookup.GetString(43728);
            formats[10] = StringLookup.GetString(43752);
            DefaultFormats = formats;
            BuildSeparatorMap();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionsForm(Form parent, IList<Preset> presets) : base(parent)
        {
            // The palette is assigned before InitializeComponent, so the colours already hold
            // their values while the controls are being created.
            BorderColor = Color.FromArgb(226, 227, 234);
            DisabledBorderColor = Color.FromArgb(171, 173, 179);
            HoverBackColor = Color.FromArgb(227, 233, 239);
            PressedBackColor = Color.FromArgb(181, 207, 231);
            AccentColor = Color.FromArgb(61, 123, 173);
            SelectedBackColor = Color.FromArgb(183, 217, 237);

            // Instance default of 5, set separately from initialLanguageIndex, which stays 0
            // unless other code assigns it.
            defaultLogLevelIndex = 5;

            // Each new form gets its own three-entry list, so changes to it do not reach other
            // instances.
            defaultTabNames = new List<string>
            {
                "0-9", "a-z", "A-Z"
            };
            // The null check means a second form reuses the existing logger instead of asking
            // Logger for a new one.
            if (logger == null)
            {
                logger = Logger.GetLogger(this.GetType().Name);
            }

            // Creates the controls declared above. Every later step uses controls such as
            // LogLevelCombo, which are null until this call, so it must come first.
            InitializeComponent();
            // Built only after the controls exist, because the adjuster is handed the fully
            // populated form.
            layoutHelper = new DpiLayoutAdjuster(this);
            // Keeps the caller's list object itself, not a copy, so changes the caller makes to it
            // are visible here. It is stored before Init and InitializeControls run.
            this.presets = presets;
            // The levels from GetLogginLevels are appended to whatever InitializeComponent put in
            // the combo, and this happens before Init, so Init sees the filled list.
            LogLevelCombo.Items.AddRange(GetLogginLevels());
            Init();
            InitializeControls();
        }
    }
}
