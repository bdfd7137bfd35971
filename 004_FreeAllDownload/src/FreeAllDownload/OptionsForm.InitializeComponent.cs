using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Controls;

namespace FreeAllDownload
{
    public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls: one tab page each for General, Output, File name, Tags, Advanced,
        /// Proxy, Accounts and Premium, with OK and Cancel below. The texts come from the form's
        /// resources under the control names.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsForm));
            void Put(Control parent, Control control, string name, int x, int y, int width)
            {
                control.Name = name;
                control.Location = new Point(x, y);
                control.Width = width;
                resources.ApplyResources(control, name);
                parent.Controls.Add(control);
            }

            HintTooltip = new ToolTip(components);
            folderBrowserDialog = new FolderBrowserDialog();
            contextMenu = new ContextMenuStrip(components);
            resetMenuItem = new ToolStripMenuItem();
            mainTabControl = new TabControl();
            pluginsTab = new TabPage();
            outputTab = new TabPage();
            advancedTab = new TabPage();
            connectionTab = new TabPage();
            downloadsTab = new TabPage();
            generalTab = new TabPage();
            advancedTab2 = new TabPage();
            aboutTab = new TabPage();
            footerPanel = new Panel();
            okButton = new Button();
            cancelButton = new Button();
            resetButton = new Button();
            hintLabel = new Label();
            TertiaryIconButton = new IconButton();
            // Declared for controls the window does not show.
            formatLabel = new Label();
            audioCodecLabel = new Label();
            scheduleDaysLabel = new Label();
            scheduleModeLabel = new Label();
            notifyCheck = new CheckBox();
            dpiCheck = new CheckBox();
            SuspendLayout();
            mainTabControl.SuspendLayout();

            contextMenu.Items.AddRange(new ToolStripItem[] { resetMenuItem });
            contextMenu.Name = "contextMenu";
            resetMenuItem.Name = "resetMenuItem";
            resources.ApplyResources(resetMenuItem, "resetMenuItem");
            resetMenuItem.Click += btnDefaultOutputFolder_Click;

            Put(this, TertiaryIconButton, "TertiaryIconButton", 400, 6, 150);
            TertiaryIconButton.Height = 20;
            TertiaryIconButton.Click += OnProductUpdateCheck;
            Put(this, mainTabControl, "mainTabControl", 8, 8, 544);
            mainTabControl.Height = 440;
            Put(mainTabControl, pluginsTab, "pluginsTab", 0, 0, 536);
            Put(mainTabControl, outputTab, "outputTab", 0, 0, 536);
            Put(mainTabControl, advancedTab, "advancedTab", 0, 0, 536);
            Put(mainTabControl, connectionTab, "connectionTab", 0, 0, 536);
            Put(mainTabControl, downloadsTab, "downloadsTab", 0, 0, 536);
            Put(mainTabControl, generalTab, "generalTab", 0, 0, 536);
            Put(mainTabControl, advancedTab2, "advancedTab2", 0, 0, 536);
            Put(mainTabControl, aboutTab, "aboutTab", 0, 0, 536);
            Put(this, resetButton, "resetButton", 8, 460, 120);
            resetButton.Click += OnLoadSettings;
            Put(this, hintLabel, "hintLabel", 140, 465, 240);
            Put(this, okButton, "okButton", 392, 460, 75);
            okButton.Click += OnOkClick;
            okButton.KeyDown += _btnOk_KeyDown;
            Put(this, cancelButton, "cancelButton", 477, 460, 75);
            cancelButton.CausesValidation = false;
            cancelButton.Click += OnCancelButtonClick;

            // General
            Put(pluginsTab, subtitleLabel = new Label(), "subtitleLabel", 12, 15, 120);
            Put(pluginsTab, LanguageCombo = new ComboBox(), "LanguageCombo", 140, 12, 200);
            LanguageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(pluginsTab, trayCheck = new CheckBox(), "trayCheck", 12, 40, 500);
            Put(pluginsTab, cookiesCheck = new CheckBox(), "cookiesCheck", 12, 64, 500);
            Put(pluginsTab, scriptsCheck = new CheckBox(), "scriptsCheck", 12, 88, 500);
            Put(pluginsTab, soundCheck = new CheckBox(), "soundCheck", 12, 112, 500);
            Put(pluginsTab, pluginsEnabledCheck = new CheckBox(), "pluginsEnabledCheck", 12, 136, 500);
            Put(pluginsTab, CaptionLabel = new Label(), "CaptionLabel", 12, 165, 230);
            Put(pluginsTab, MarginUpDown = new NumericUpDown(), "MarginUpDown", 266, 162, 70);
            MarginUpDown.Minimum = 1;
            MarginUpDown.Maximum = 10000;
            Put(pluginsTab, historyCheck = new CheckBox(), "historyCheck", 12, 188, 500);
            Put(pluginsTab, verifyCheck = new CheckBox(), "verifyCheck", 12, 212, 500);
            Put(pluginsTab, telemetryCheck = new CheckBox(), "telemetryCheck", 12, 236, 500);
            Put(pluginsTab, cacheCheck = new CheckBox(), "cacheCheck", 12, 260, 500);
            Put(pluginsTab, betaCheck = new CheckBox(), "betaCheck", 12, 284, 500);
            betaCheck.CheckedChanged += cbDownloadAndConv_CheckedChanged;
            Put(pluginsTab, EnableOutlineCheck = new CheckBox(), "EnableOutlineCheck", 30, 308, 150);
            EnableOutlineCheck.CheckedChanged += cb_CheckedChanged;
            Put(pluginsTab, EnableShadowCheck = new CheckBox(), "EnableShadowCheck", 210, 308, 150);
            EnableShadowCheck.CheckedChanged += cb_CheckedChanged;

            // Output
            Put(outputTab, scheduleTimeLabel = new Label(), "scheduleTimeLabel", 12, 12, 300);
            Put(outputTab, outputFolderTextBox = new TextBox(), "outputFolderTextBox", 12, 33, 380);
            Put(outputTab, scheduleSplitButton = new SplitButton(), "scheduleSplitButton", 400, 32, 110);
            scheduleSplitButton.ContextMenuStrip = contextMenu;
            scheduleSplitButton.Click += pbtnBrowseOutputFolder_Click;
            Put(outputTab, qualityLabel = new Label(), "qualityLabel", 12, 67, 120);
            Put(outputTab, ProviderCombo = new ComboBox(), "ProviderCombo", 140, 64, 170);
            ProviderCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ProviderCombo.SelectedIndexChanged += OnSourceComboChanged;
            Put(outputTab, LastIndexCombo = new ComboBox(), "LastIndexCombo", 320, 64, 190);
            LastIndexCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(outputTab, autoSaveCheck = new CheckBox(), "autoSaveCheck", 12, 96, 250);
            Put(outputTab, revocationCheck = new CheckBox(), "revocationCheck", 270, 96, 250);
            Put(outputTab, wakeCheck = new CheckBox(), "wakeCheck", 12, 120, 250);
            Put(outputTab, strictCheck = new CheckBox(), "strictCheck", 270, 120, 250);
            Put(outputTab, SecondaryCheckBox = new CheckBox(), "SecondaryCheckBox", 12, 144, 250);
            SecondaryCheckBox.CheckedChanged += UpdateCheckBoxStates;
            Put(outputTab, TertiaryCheckBox = new CheckBox(), "TertiaryCheckBox", 270, 144, 250);
            TertiaryCheckBox.CheckedChanged += UpdateSecondaryCheckBoxes;
            Put(outputTab, startupCheck = new CheckBox(), "startupCheck", 12, 168, 250);
            startupCheck.CheckedChanged += OnStartupNoOp;
            // The title limit shares the M3U row, so it stays in place when that option is hidden.
            Put(outputTab, weekendCheck = new CheckBox(), "weekendCheck", 12, 192, 250);
            Put(outputTab, EnableSubtitleCheck = new CheckBox(), "EnableSubtitleCheck", 270, 192, 130);
            EnableSubtitleCheck.CheckedChanged += cbTruncateFileNames_CheckedChanged;
            Put(outputTab, SpacingUpDown = new NumericUpDown(), "SpacingUpDown", 420, 189, 50);
            SpacingUpDown.Minimum = 1;
            SpacingUpDown.Maximum = 255;
            Put(outputTab, sizeLabel = new Label(), "sizeLabel", 474, 195, 60);
            Put(outputTab, tlsCheck = new CheckBox(), "tlsCheck", 12, 216, 250);
            Put(outputTab, privacyCheck = new CheckBox(), "privacyCheck", 12, 240, 250);

            // File name: the parts list has a one-pixel frame of four labels around it
            Put(advancedTab, presetListLabel = new Label(), "presetListLabel", 12, 12, 300);
            Put(advancedTab, StatusLabel = new Label(), "StatusLabel", 12, 32, 200);
            StatusLabel.Height = 1;
            Put(advancedTab, FooterLabel = new Label(), "FooterLabel", 12, 163, 200);
            FooterLabel.Height = 1;
            Put(advancedTab, SubtitleLabel = new Label(), "SubtitleLabel", 12, 32, 1);
            SubtitleLabel.Height = 132;
            Put(advancedTab, TitleLabel = new Label(), "TitleLabel", 211, 32, 1);
            TitleLabel.Height = 132;
            Put(advancedTab, PresetList = new ListView(), "PresetList", 12, 32, 200);
            PresetList.Height = 132;
            PresetList.BorderStyle = BorderStyle.None;
            PresetList.CheckBoxes = true;
            PresetList.FullRowSelect = true;
            PresetList.HideSelection = false;
            PresetList.HeaderStyle = ColumnHeaderStyle.None;
            PresetList.UseCompatibleStateImageBehavior = false;
            PresetList.View = View.Details;
            PresetList.Columns.Add(nameColumn = new ColumnHeader());
            nameColumn.Width = 180;
            Put(advancedTab, PrimaryIconButton = new IconButton(), "PrimaryIconButton", 220, 32, 80);
            PrimaryIconButton.Height = 22;
            PrimaryIconButton.Click += pbbtnUp_Click;
            Put(advancedTab, SecondaryIconButton = new IconButton(), "SecondaryIconButton", 220, 58, 80);
            SecondaryIconButton.Height = 22;
            SecondaryIconButton.Click += pbbtnDown_Click;
            Put(advancedTab, audioLabel = new Label(), "audioLabel", 320, 35, 90);
            Put(advancedTab, ProfileCombo = new ComboBox(), "ProfileCombo", 410, 32, 110);
            ProfileCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ProfileCombo.SelectedIndexChanged += OnResetSettingsClick;
            Put(advancedTab, presetDescriptionLabel = new Label(), "presetDescriptionLabel", 320, 63, 90);
            Put(advancedTab, presetPathBox = new TextBox(), "presetPathBox", 410, 60, 110);
            presetPathBox.TextChanged += OnResetSettingsClick;
            presetPathBox.KeyPress += tbPath_KeyPress;
            Put(advancedTab, videoCodecLabel = new Label(), "videoCodecLabel", 320, 91, 90);
            Put(advancedTab, prefixTextBox = new TextBox(), "prefixTextBox", 410, 88, 110);
            prefixTextBox.TextChanged += OnResetSettingsClick;
            prefixTextBox.KeyPress += tbPath_KeyPress;
            Put(advancedTab, dateFormatLabel = new Label(), "dateFormatLabel", 320, 119, 90);
            Put(advancedTab, DateFormatCombo = new ComboBox(), "DateFormatCombo", 410, 116, 110);
            DateFormatCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            DateFormatCombo.SelectedIndexChanged += OnResetSettingsClick;
            Put(advancedTab, ShowOptionCheckBox = new CheckBox(), "ShowOptionCheckBox", 12, 176, 500);
            Put(advancedTab, EnableCheckBox = new CheckBox(), "EnableCheckBox", 12, 200, 500);
            Put(advancedTab, defaultPresetCheck = new CheckBox(), "defaultPresetCheck", 12, 224, 500);
            defaultPresetCheck.CheckedChanged += cbChangeFileName_CheckedChanged;
            Put(advancedTab, frameRateLabel = new Label(), "frameRateLabel", 12, 256, 500);
            Put(advancedTab, fileNameLabel = new Label(), "fileNameLabel", 12, 278, 500);
            fileNameLabel.MaximumSize = new Size(500, 20);

            // Tags
            Put(connectionTab, keepAliveCheck = new CheckBox(), "keepAliveCheck", 12, 12, 500);
            Put(connectionTab, compressionCheck = new CheckBox(), "compressionCheck", 12, 36, 500);
            Put(connectionTab, ipv6Check = new CheckBox(), "ipv6Check", 12, 60, 500);
            Put(connectionTab, sslCheck = new CheckBox(), "sslCheck", 12, 84, 500);
            Put(connectionTab, useProxyCheck = new CheckBox(), "useProxyCheck", 12, 108, 500);
            Put(connectionTab, userAgentLabel = new Label(), "userAgentLabel", 12, 143, 120);
            Put(connectionTab, userAgentBox = new TextBox(), "userAgentBox", 140, 140, 370);

            // Advanced
            Put(downloadsTab, autoStartCheck = new CheckBox(), "autoStartCheck", 12, 12, 250);
            Put(downloadsTab, resumeCheck = new CheckBox(), "resumeCheck", 270, 12, 250);
            Put(downloadsTab, rememberChoiceCheck = new CheckBox(), "rememberChoiceCheck", 12, 36, 500);
            Put(downloadsTab, trayIconCheck = new CheckBox(), "trayIconCheck", 12, 60, 250);
            Put(downloadsTab, signCheck = new CheckBox(), "signCheck", 270, 60, 250);
            Put(downloadsTab, minimizeCheck = new CheckBox(), "minimizeCheck", 12, 84, 250);
            Put(downloadsTab, scaleCheck = new CheckBox(), "scaleCheck", 270, 84, 250);
            Put(downloadsTab, hostVerifyCheck = new CheckBox(), "hostVerifyCheck", 12, 108, 250);
            Put(downloadsTab, keyLengthLabel = new Label(), "keyLengthLabel", 12, 137, 250);
            Put(downloadsTab, MaxCountUpDown = new NumericUpDown(), "MaxCountUpDown", 270, 134, 90);
            Put(downloadsTab, overwriteCheck = new CheckBox(), "overwriteCheck", 12, 162, 250);
            Put(downloadsTab, ThresholdLabel = new Label(), "ThresholdLabel", 12, 191, 150);
            Put(downloadsTab, EncodingCombo = new ComboBox(), "EncodingCombo", 172, 188, 150);
            EncodingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(downloadsTab, PrimaryActionButton = new Button(), "PrimaryActionButton", 334, 187, 186);
            PrimaryActionButton.Click += OnApplyRequested;
            Put(downloadsTab, protocolLabel = new Label(), "protocolLabel", 12, 223, 150);
            Put(downloadsTab, protocolBox = new ComboBox(), "protocolBox", 172, 220, 150);
            protocolBox.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(downloadsTab, formatButton = new Button(), "formatButton", 334, 219, 120);
            formatButton.Click += OnCheckUpdatesRequested;
            Put(downloadsTab, loggingCheckBox = new CheckBox(), "loggingCheckBox", 12, 252, 150);
            loggingCheckBox.CheckedChanged += OnLoggingToggled;
            Put(downloadsTab, logLevelLabel = new Label(), "logLevelLabel", 172, 257, 60);
            Put(downloadsTab, LogLevelCombo = new ComboBox(), "LogLevelCombo", 232, 254, 100);
            LogLevelCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(downloadsTab, openFolderButton = new Button(), "openFolderButton", 12, 284, 186);
            openFolderButton.Click += OnOpenLogsClick;
            Put(downloadsTab, SecondaryActionButton = new Button(), "SecondaryActionButton", 210, 284, 186);
            SecondaryActionButton.Click += OnSendLogReportClick;

            // Proxy: with "use the system proxy" only the user name and password count
            Put(generalTab, speedLabel = new Label(), "speedLabel", 12, 15, 120);
            Put(generalTab, languageBox = new ComboBox(), "languageBox", 140, 12, 250);
            languageBox.DropDownStyle = ComboBoxStyle.DropDownList;
            languageBox.SelectedIndexChanged += cbSettings_CheckedChanged;
            Put(generalTab, proxyHostLabel = new Label(), "proxyHostLabel", 12, 47, 120);
            Put(generalTab, proxyHostBox = new TextBox(), "proxyHostBox", 140, 44, 250);
            Put(generalTab, languageLabel = new Label(), "languageLabel", 12, 75, 120);
            Put(generalTab, numberTextBox = new TextBox(), "numberTextBox", 140, 72, 80);
            numberTextBox.Validating += OnFormValidating;
            Put(generalTab, tempFolderLabel = new Label(), "tempFolderLabel", 12, 103, 120);
            Put(generalTab, tempFolderBox = new TextBox(), "tempFolderBox", 140, 100, 250);
            Put(generalTab, downloadFolderLabel = new Label(), "downloadFolderLabel", 12, 131, 120);
            Put(generalTab, downloadFolderBox = new TextBox(), "downloadFolderBox", 140, 128, 250);
            downloadFolderBox.UseSystemPasswordChar = true;
            Put(generalTab, OffsetLabel = new Label(), "OffsetLabel", 12, 167, 220);
            Put(generalTab, ShadowSizeUpDown = new NumericUpDown(), "ShadowSizeUpDown", 252, 164, 60);
            Put(generalTab, ShowHintCheck = new CheckBox(), "ShowHintCheck", 12, 196, 300);
            Put(generalTab, speedUnitLabel = new Label(), "speedUnitLabel", 12, 227, 120);
            Put(generalTab, cookiePolicyCombo = new ComboBox(), "cookiePolicyCombo", 140, 224, 250);
            cookiePolicyCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(generalTab, websiteLink = new LinkLabel(), "websiteLink", 12, 262, 300);
            websiteLink.LinkClicked += OnHomePageLinkClicked;

            // Accounts
            Put(advancedTab2, encryptionLabel = new Label(), "encryptionLabel", 12, 15, 120);
            Put(advancedTab2, encryptionBox = new ComboBox(), "encryptionBox", 140, 12, 200);
            encryptionBox.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(advancedTab2, certificateLabel = new Label(), "certificateLabel", 12, 47, 120);
            Put(advancedTab2, certificateBox = new TextBox(), "certificateBox", 140, 44, 200);
            Put(advancedTab2, passwordLabel = new Label(), "passwordLabel", 12, 75, 120);
            Put(advancedTab2, passwordBox = new TextBox(), "passwordBox", 140, 72, 200);
            passwordBox.UseSystemPasswordChar = true;

            // Premium: the subscription offer and the key field when not activated, the days left
            // when activated; the faster-download options below them
            Put(aboutTab, homepageLink = new LinkLabel(), "homepageLink", 12, 12, 390);
            homepageLink.Height = 40;
            homepageLink.LinkClicked += linkLabelRating_LinkClicked;
            Put(aboutTab, copyrightLabel = new Label(), "copyrightLabel", 12, 12, 390);
            Put(aboutTab, helpLink = new LinkLabel(), "helpLink", 410, 12, 110);
            helpLink.LinkClicked += OnSupportLinkClicked;
            Put(aboutTab, versionLabel = new Label(), "versionLabel", 12, 63, 120);
            Put(aboutTab, licenseKeyTextBox = new TextBox(), "licenseKeyTextBox", 140, 60, 260);
            Put(aboutTab, actionButton = new Button(), "actionButton", 410, 59, 100);
            actionButton.Click += pbtnExRegAct_Click;
            Put(aboutTab, footerPanel, "footerPanel", 0, 94, 536);
            footerPanel.Height = 300;
            Put(footerPanel, DelayLabel = new Label(), "DelayLabel", 12, 3, 150);
            Put(footerPanel, OutlineSizeUpDown = new NumericUpDown(), "OutlineSizeUpDown", 182, 0, 60);
            Put(footerPanel, licenseCheck = new CheckBox(), "licenseCheck", 12, 30, 300);
            Put(footerPanel, activationPicture = new PictureBox(), "activationPicture", 320, 30, 20);
            Put(footerPanel, accelerateEncodingCheck = new CheckBox(), "accelerateEncodingCheck", 12, 58, 300);
            Put(footerPanel, gpuStatusPicture = new PictureBox(), "gpuStatusPicture", 320, 56, 20);
            gpuStatusPicture.Cursor = Cursors.Hand;
            gpuStatusPicture.Click += pbtnAboutAti_Click;
            Put(footerPanel, forbidOptionLink = new LinkLabel(), "forbidOptionLink", 30, 84, 300);
            forbidOptionLink.LinkClicked += OnSupportLinkClicked;
            // Without activation the connections stay at the default limit. A first run saves 0
            // connections (the default count), so 0 must show.
            OutlineSizeUpDown.Minimum = 0;
            ShadowSizeUpDown.Minimum = 1;
            OutlineSizeUpDown.Maximum = ShadowSizeUpDown.Maximum = Main.DEFAULT_NR_OF_CONNECTIONS;

            AcceptButton = okButton;
            CancelButton = cancelButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(560, 496);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OptionsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += OptionsForm_Load;
            Load += OnLoadCompleted;
            // Each time the window shows: the page Main asked for, an empty key field.
            VisibleChanged += OnTabSelectionChanged;
            Shown += OnFormShown;
            FormClosing += OnFormClosing;
            HelpRequested += new HelpEventHandler(OpenHelpPage);
            mainTabControl.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
