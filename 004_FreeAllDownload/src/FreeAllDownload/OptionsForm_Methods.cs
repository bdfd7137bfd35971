/*
 * Drives the options dialog: it builds a sample file name from the checked name parts and handles
 * tab changes, link and button clicks, validation, loading, applying and closing. MakeName walks
 * the checked PresetList items in list order and joins the parts with the separator held by the
 * selected ProfileCombo item. Applying and loading go through the applyAction and loadAction
 * delegates when they are set, and loading then refreshes the controls with SetControlValues. OK
 * checks the output folder and closes the dialog only when the checked folder matches what was
 * typed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace FreeAllDownload
{


    #region class OptionsForm

    public partial class OptionsForm : OptionsFormBase
    {
        #region Public Methods

        /// <summary>
        /// Builds the name from presetPathBox, then each checked part, then the prefix text, and
        /// finally replaces one substring with another. For example, with preset path "C:\out",
        /// separator "_", Title checked with title "Clip" and Numbering checked, the result before
        /// replacement is "C:\out_Clip_1".
        /// </summary>
        public string MakeName(string title, bool addExtension)
        {
            // With nothing selected in ProfileCombo (index -1) there is no separator to use, so
            // the result is an empty string.
            if (ProfileCombo.SelectedIndex < 0 || ProfileCombo.SelectedIndex > ProfileCombo.Items.Count) return string.Empty;
            string separator = ((NamedStr)ProfileCombo.SelectedItem).Value;
            string name = presetPathBox.Text;
            foreach (ListViewItem i in PresetList.Items)
            {
                if (i != null && i.Checked)
                {
                    // The separator goes before every part once name is non-empty, so an empty
                    // preset path gives no leading separator. A checked Title with an empty title
                    // still adds a separator.
                    if (!string.IsNullOrEmpty(name)) name += separator;
                    switch ((NamePart)i.Tag)
                    {
                        case NamePart.DownloadDate:
                            // Any exception from formatting with the selected DateFormatCombo item
                            // falls back to Main.DEFAULT_DATE_FORMAT. This includes an invalid
                            // format and an item that is not a string.
                            try
                            {
                                name += DateTime.Now.ToString((string)DateFormatCombo.SelectedItem);
                            }
                            catch (System.Exception)
                            {
                                name += DateTime.Now.ToString(Main.DEFAULT_DATE_FORMAT);
                            }
                            break;
                        case NamePart.Title:
                            if (!string.IsNullOrEmpty(title)) name += title;
                            break;
                        case NamePart.Numbering:
                            // Numbering, UploadDate, Author and ResolutionStandard use fixed
                            // placeholder values, so the result shows how a name will be laid out
                            // rather than real download data.
                            name += "1";
                            break;
                        case NamePart.UploadDate:
                            try
                            {
                                name += new DateTime(2000, 1, 1).ToString((string)DateFormatCombo.SelectedItem);
                            }
                            catch (System.Exception)
                            {
                                name += new DateTime(2000, 1, 1).ToString(Main.DEFAULT_DATE_FORMAT);
                            }
                            break;
                        case NamePart.Author:
                            name += "Author";
                            break;
                        case NamePart.ResolutionStandard:
                            name += "ResolutionStandard";
                            break;
                    }
                }
            }
            // The prefix text is added after all checked parts, with the separator only when
            // something came before it.
            if (!string.IsNullOrEmpty(prefixTextBox.Text))
            {
                if (!string.IsNullOrEmpty(name)) name += separator;
                name += prefixTextBox.Text;
            }
            // When no part and no prefix produced text, the raw title is used as the whole name.
            if (string.IsNullOrEmpty(name))
            {
                name = title;
            }
            return name.Replace(StringTable.StringResources2.N1mX7xnWqy(45978), StringTable.StringResources2.N1mX7xnWqy(45984));
        }

        #endregion

        #region OnEvent handlers
        


        void OptionsForm_Load(object sender, EventArgs e)
        {
            // Applies the culture that matches the stored language each time the form loads.
            SetCulture(AppHelpers.GetCultureString(Functions.GetLanguage()));
        }

        void OnTabSelectionChanged(object sender, EventArgs e)
        {
            // Every tab change clears the license key box and resets the hint to the application
            // title. It then forces the tab that GetNecessaryTabPage chooses.
            licenseKeyTextBox.Text = "";
            hintLabel.Text = provider.getString(Defs.PN.AppTitleWithVersion.ToString());
            mainTabControl.SelectedTab = GetNecessaryTabPage();
            if (mainTabControl.SelectedTab.Equals(outputTab))
            {
                outputFolderTextBox.Focus();
            }
            else if (!mainTabControl.SelectedTab.Equals(generalTab) && mainTabControl.SelectedTab.Equals(advancedTab2))
            {
                certificateBox.Focus();
            }
            mainTabControl.Focus();
        }

        void _btnOk_KeyDown(object sender, KeyEventArgs e)
        {
        }

        void OnFormClosing(object sender, FormClosingEventArgs e)
        {
        }

        void OnLaunchToolClick(object sender, EventArgs e)
        {
            // The tool is started only if its file exists in the common bin folder; otherwise the
            // click does nothing.
            string path = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin, StringTable.StringResources2.N1mX7xnWqy(45992));
            if (File.Exists(path))
            {
                ProcessStartInfo ps = new ProcessStartInfo(path);
                Process.Start(ps);
            }
        }

        void OnHomePageLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The "as" cast gives null when LinkData is not a string. A non-zero result from
            // OpenUrlInBrowser is treated as failure and logged.
            string url = (e.Link.LinkData as string);
            if (NetUtils.OpenUrlInBrowser(url) != 0) logger.Error(string.Format(StringTable.StringResources2.N1mX7xnWqy(46022), url, StringTable.StringResources2.N1mX7xnWqy(46064)));
        }

        void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url = (e.Link.LinkData as string);
            // Same handling as the home page link, with its own log message.
            if (NetUtils.OpenUrlInBrowser(url) != 0) logger.Error(string.Format(StringTable.StringResources2.N1mX7xnWqy(46092), url, StringTable.StringResources2.N1mX7xnWqy(46134)));
        }

        void OnFocusRunningInstanceClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string path = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin, "FreeYTDownloader.exe");
            // If a process with this name is running, the main window of the first match is
            // brought to the front and nothing is launched. Otherwise the executable is started if
            // it exists.
            Process[] pro = Process.GetProcessesByName("FreeYTDownloader2");
            if (pro.Length > 0)
            {
                IntPtr p = pro[0].MainWindowHandle;
                WinApi.SetForegroundWindow(p);
                return;
            }
            if (File.Exists(path))
            {
                ProcessStartInfo ps = new ProcessStartInfo(path);
                Process.Start(ps);
            }
        }

        void OnSendLogReportClick(object sender, EventArgs e)
        {
            Functions.RunLogReport();
        }

        void OnFormValidating(object sender, CancelEventArgs e)
        {
            int day;
            // An empty number box is accepted. Text that is not an integer, such as "1a", sets
            // Cancel; "12" passes.
            if (string.IsNullOrEmpty(numberTextBox.Text))
            {
                return;
            }
            if (!int.TryParse(numberTextBox.Text, out day))
            {
                e.Cancel = true;
            }
        }

        void OnApplyRequested(object sender, EventArgs e)
        {
            if (applyAction != null)
            {
                // Applying is a no-op when no apply delegate was supplied.
                applyAction();
            }
        }

        void OnLoadSettings(object sender, EventArgs e)
        {
            if (loadAction != null)
            {
                loadAction();
            }
            // Runs even without a load delegate, so the controls are always refreshed from the
            // current settings.
            SetControlValues();
        }

        void OnProductUpdateCheck(object sender, EventArgs e)
        {
            // The app id is read with -1 as its default. When it equals Programs.ID.Unknown, an
            // error is logged and no page is opened.
            Programs.ID appId = (Programs.ID)provider.get<int>(Defs.PN.AppId.ToString(), -1);
            if (appId == Programs.ID.Unknown)
            {
                logger.Error(StringTable.StringResources2.N1mX7xnWqy(46246));
                return;
            }
            string appName;
            // One id uses a fixed download name; every other id uses its enum name in the download
            // URL.
            if (appId == Programs.ID.FreeYTVDownloaderClassic)
            {
                appName = StringTable.StringResources2.N1mX7xnWqy(46288);
            }
            else
            {
                appName = appId.ToString();
            }
            NetUtils.OpenUrlInBrowser(string.Format(BrareniaUrls.DownloadUrlForApps, appName, StringTable.StringResources2.N1mX7xnWqy(46344)));
        }

        void SetOutputFolder(string folder)
        {
            outputFolderTextBox.Text = folder;
        }

        void OnLoadCompleted(object sender, EventArgs e)
        {
        }

        void OnOkClick(object sender, EventArgs e)
        {
            // If the product is not activated and a key was typed, activation is attempted before
            // the output folder is checked.
            if (!provider.get<bool>(Defs.PN.IsActivated.ToString(), false) && !string.IsNullOrEmpty(licenseKeyTextBox.Text))
            {
                pbtnExRegAct_Click(actionButton, new EventArgs());
            }
            string folder = FileUtils.VerifyOutputFolder(outputFolderTextBox.Text, provider.getString(Defs.PN.OutputFolder.ToString()));
            // The comparison ignores case and trailing backslashes, so "C:\Out\" matches "c:\out"
            // and the dialog closes with OK.
            if (string.Compare(folder.TrimEnd(new char[] { '\\' }), outputFolderTextBox.Text.TrimEnd(new char[] { '\\' }), true) == 0)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            // On a mismatch the box shows the checked folder, the output tab is selected and the
            // dialog stays open.
            outputFolderTextBox.Text = folder;
            mainTabControl.SelectedTab = outputTab;
            outputFolderTextBox.Focus();
        }

        void OnOpenLogsClick(object sender, EventArgs e)
        {
            string folder = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, Programs.LogsSubDirName);
            // Creating the folder first lets the open call succeed on first use; nothing changes
            // if it already exists.
            Directory.CreateDirectory(folder);
            FileUtils.OpenDirectory(folder);
        }

        void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Restores the language chosen when the dialog opened, so a changed selection is
            // undone before Cancel closes it.
            if (initialLanguageIndex != LanguageCombo.SelectedIndex)
            {
                LanguageCombo.SelectedIndex = initialLanguageIndex;
            }
            DialogResult = DialogResult.Cancel;
        }

        void OnCheckUpdatesRequested(object sender, EventArgs e)
        {
            OnCheckUpdatesClick();
        }

        void OnResetSettingsClick(object sender, EventArgs e)
        {
            // Resetting only refreshes the download path label.
            UpdateDownloadPathLabel();
        }

        void OnLoggingToggled(object sender, EventArgs e)
        {
            logLevelLabel.Enabled = loggingCheckBox.Checked;
            LogLevelCombo.Enabled = loggingCheckBox.Checked;
            // Picks the default log level when logging is switched on with items available and
            // none selected.
            if (LogLevelCombo.Enabled && LogLevelCombo.Items.Count > 0 && LogLevelCombo.SelectedIndex == -1)
            {
                LogLevelCombo.SelectedIndex = GetComboIndexByLogLevel(defaultLogLevelIndex);
            }
        }

        #endregion
    }

    #endregion
}
