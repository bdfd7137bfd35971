/*
 * Fills the options dialog's controls from values stored in the settings provider. The work is
 * split into six try blocks, and each one logs its exception and lets the later blocks still run.
 * A failure skips only the remaining assignments inside its own block. Order matters: providers
 * and video presets load before any values are set, the name-pattern rows load before their check
 * states, and LoadOptions runs last.
 */
namespace FreeAllDownload
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using AlnoZa.DialogForms;
    using AlnoZa.AppFxApi;
    using AlnoZa.Utils;
    public partial class OptionsForm : OptionsFormBase 
    {
        protected override void DoSetControlValues()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("enter DoSetControlValues");
            }

            // Every line from here to the catch is skipped once any single getter or control
            // setter throws.
            try 
            {                
                this.LoadProviders();
                this.FillAdvancedVideoPresets();
                this.trayCheck.Checked = provider.getBool(Defs.PN.AutoPasteUrl.ToString());
                this.signCheck.Checked = provider.getBool(Main.PropertyNames.AutoRedownloadFailedVideos.ToString());
                this.scriptsCheck.Checked = provider.getBool(Main.PropertyNames.AskToPastePlaylist.ToString());
                this.cookiesCheck.Checked = provider.getBool(Main.PropertyNames.AskToPasteAddedUrls.ToString());
                cacheCheck.Checked = provider.getBool(Main.PropertyNames.AskAboutItunesUnsupportedFiles.ToString());
                this.telemetryCheck.Checked = provider.getBool(Defs.PN.ShutDown.ToString());
                this.soundCheck.Checked = provider.getBool(Main.PropertyNames.AutoDownload.ToString());
                this.overwriteCheck.Checked = provider.getBool(Main.PropertyNames.SaveHistory.ToString());
                this.resumeCheck.Checked = provider.getBool(Main.PropertyNames.NonVisualAccessSupport.ToString());
                this.TertiaryCheckBox.Checked = provider.getBool(Main.PropertyNames.SkipDownloading.ToString());
                this.scaleCheck.Checked = provider.getBool(Main.PropertyNames.ParseDMPlaylists.ToString());
                revocationCheck.Checked = (provider.getBool(Main.PropertyNames.ConversionAfterDownload.ToString()));
                // The get<T>(key, default) overloads supply a fallback when the key is missing.
                // getBool and getInt give no explicit default here.
                this.ShowHintCheck.Checked = provider.get<bool>(Defs.CommonPN.UseCookies.ToString(), false);
                this.pluginsEnabledCheck.Checked = provider.get<bool>(Main.PropertyNames.FullDetection.ToString(), false);
                this.verifyCheck.Checked = provider.get<bool>(Main.PropertyNames.MinimizeToSystemTray.ToString(), false);
                this.autoStartCheck.Checked = provider.getBool(Main.PropertyNames.Show3DFormats.ToString());
                this.autoSaveCheck.Checked = provider.getBool(Main.PropertyNames.PreferMP4.ToString());
                this.privacyCheck.Checked = provider.getBool(Main.PropertyNames.SaveCover.ToString());
                this.tlsCheck.Checked = provider.getBool(Main.PropertyNames.DownloadSubtitles.ToString());
                this.historyCheck.Checked = provider.getBool(Defs.PN.EnableSounds.ToString());
                this.rememberChoiceCheck.Checked = provider.getBool(Main.PropertyNames.SimplifiedPlaylist.ToString());

                // Without activation, the combo is forced to index 0 and disabled, whatever index
                // is stored. With activation, the stored index is used as is; an out-of-range
                // value throws and ends this block.
                bool isActivated = provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
                this.protocolBox.SelectedIndex = isActivated ? provider.getInt(Defs.PN.CheckForUpdatesIndex.ToString()) : 0;
                this.protocolBox.Enabled = isActivated;

                // A NumericUpDown's Value setter throws when the value is outside Minimum and
                // Maximum. Stored counts outside that range therefore end the block.
                this.OutlineSizeUpDown.Value = provider.get<int>(Main.PropertyNames.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS);                
                this.ShadowSizeUpDown.Value = provider.get<int>(Main.PropertyNames.NumberOfConnectionsThroughProxy.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
                this.MarginUpDown.Value = provider.getInt(Main.PropertyNames.MaxVideoCountForPlaylist.ToString());
                // Only a stored value of exactly 1 checks the box; any other value leaves it
                // unchecked.
                this.hostVerifyCheck.Checked = provider.getInt(Main.PropertyNames.ConversionPriority.ToString()) == 1;
                this.MaxCountUpDown.Value = provider.get<int>(Main.PropertyNames.DownloadMaxSpeed.ToString(), 0);
                this.EnableOutlineCheck.Checked = provider.getBool(Main.PropertyNames.AddToIECtxMenu.ToString());
                this.EnableShadowCheck.Checked = provider.getBool(Main.PropertyNames.AddToFFCtxMenu.ToString());
                // The box is derived from, not stored, so it must follow both context-menu
                // assignments: it is checked when either of them is on.
                this.betaCheck.Checked = this.EnableOutlineCheck.Checked || this.EnableShadowCheck.Checked;
                this.EnableSubtitleCheck.Checked = provider.getBool(Main.PropertyNames.LimitTitleSize.ToString());
                this.SpacingUpDown.Value = provider.get<int>(Main.PropertyNames.MaxTitleLength.ToString(), Main.DEFAULT_MAX_TITLE_SIZE);
                // The length spinner is editable only while title limiting is checked.
                this.SpacingUpDown.Enabled = this.EnableSubtitleCheck.Checked;
                this.trayIconCheck.Checked = provider.getBool(Main.PropertyNames.FIFOProcessing.ToString());

                // The forbid flag takes priority over the stored value: the box is unchecked and
                // disabled.
                if (provider.get<bool>(Defs.PN.ForbidITunesOption.ToString()))
                {
                    this.startupCheck.Checked = false;
                    this.startupCheck.Enabled = false;
                }
                else
                {
                    this.startupCheck.Checked = provider.getBool(Defs.PN.CreateITunesPlaylist.ToString());
                }

                // When the option is off, weekendCheck is hidden and the controls below shift up
                // into its place. Example: weekendCheck.Top of 120 puts EnableSubtitleCheck at 120
                // and SpacingUpDown at 117. privacyCheck goes 10 pixels below tlsCheck.
                if (provider.get<bool>(Defs.PN.EnableM3UOption.ToString()))
                {
                    this.weekendCheck.Checked = provider.getBool(Defs.PN.CreateM3UPlaylist.ToString());
                }
                else
                {
                    this.weekendCheck.Checked = false;
                    this.weekendCheck.Enabled = false;
                    this.weekendCheck.Visible = false;
                    this.EnableSubtitleCheck.Top = this.weekendCheck.Top;
                    this.SpacingUpDown.Top = this.EnableSubtitleCheck.Top - 3;
                    this.privacyCheck.Top = this.tlsCheck.Top + this.tlsCheck.Height + 10;
                }

                this.minimizeCheck.Checked = (provider.getBool(Main.PropertyNames.LimitDownloadTo3threads.ToString()));
                // Checked only when the stored flag and activation are both true. Without
                // activation the box is also disabled.
                this.licenseCheck.Checked = (provider.get<bool>(Main.PropertyNames.EnableAcceleratedDownload.ToString(), false) && provider.get<bool>(Defs.PN.IsActivated.ToString(), false));
                this.licenseCheck.Enabled = provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception. " + ex.ToString());
            }
            // Kept separate so that output-folder settings still load if the first block fails.
            try {
                wakeCheck.Checked = provider.getBool(Defs.PN.SaveOriginalFiles.ToString());
                SecondaryCheckBox.Checked = provider.getBool(Main.PropertyNames.OverrideExistingFiles.ToString());
                SetOutputFolder(provider.getString(Defs.PN.OutputFolder.ToString()));
                this.strictCheck.Checked = provider.getBool(Main.PropertyNames.CreateFolderForPlaylist.ToString());
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception. " + ex.ToString());
            }

            try
            {
                int index;
                index = provider.get<int>(Defs.CommonPN.UseProxy.ToString(), 0);
                // An index outside 0 to Count minus 1 falls back to 0. Example: stored 5 with 3
                // items gives 0.
                this.languageBox.SelectedIndex = (index >= 0) && (index < this.languageBox.Items.Count) ? index : 0;
                
                // A missing key defaults to 1, which is still range-checked against the combo's
                // items.
                index = provider.get<int>(Main.PropertyNames.ClearHistoryIndex.ToString(), 1);
                EncodingCombo.SelectedIndex = index >= 0 && index < EncodingCombo.Items.Count ? index : 0;
                this.proxyHostBox.Text = provider.getString(Defs.PN.ProxyAddress.ToString());
                this.numberTextBox.Text = provider.getString(Defs.PN.ProxyPort.ToString());
                this.tempFolderBox.Text = provider.getString(Defs.PN.ProxyUserName.ToString());
                String pass = ecdc.make(provider.getString(Defs.PN.ProxyPassword.ToString()), Defs.PN.ProxyPassword.ToString(), false);
                this.downloadFolderBox.Text = pass;
                ApplyCheckBoxSettings();
                
                this.presetPathBox.Text = provider.getString(Defs.PN.NamePrefix.ToString());
                this.prefixTextBox.Text = provider.getString(Defs.PN.NamePostfix.ToString());
                // OnListItemChecked runs for every check change made by LoadNamePattern and the
                // loop below. It is detached right after the loop.
                this.PresetList.ItemChecked += new ItemCheckedEventHandler(this.OnListItemChecked);
                this.LoadNamePattern(provider.getString(Main.PropertyNames.NameFormatOrder.ToString()));

                    foreach (ListViewItem lvi in this.PresetList.Items)
                    {
                        // Every row's Tag must hold a NamePart. Each known part sets both the row
                        // and a matching check box from the same key. Parts not listed keep their
                        // current state.
                        OptionsForm.NamePart np = (OptionsForm.NamePart)lvi.Tag;
                        switch (np)
                        {
                            case OptionsForm.NamePart.DownloadDate:
                                lvi.Checked = provider.getBool(Defs.PN.IncludeDownloadDate.ToString());
                                this.ListItemSecondary.Checked = provider.getBool(Defs.PN.IncludeDownloadDate.ToString());
                                break;
                            case OptionsForm.NamePart.UploadDate:
                                lvi.Checked = provider.getBool(Defs.PN.IncludeUploadDate.ToString());
                                this.FourthListItem.Checked = provider.getBool(Defs.PN.IncludeUploadDate.ToString());
                                break;
                            case OptionsForm.NamePart.Title:
                                lvi.Checked = provider.getBool(Defs.PN.IncludeOriginalFileName.ToString());
                                this.ListItemMiddle.Checked = provider.getBool(Defs.PN.IncludeOriginalFileName.ToString());
                                break;
                            case OptionsForm.NamePart.Author:
                                lvi.Checked = provider.getBool(Main.PropertyNames.IncludeAuthorName.ToString());
                                this.FifthListItem.Checked = provider.getBool(Main.PropertyNames.IncludeAuthorName.ToString());
                                break;
                            case OptionsForm.NamePart.ResolutionStandard:
                                lvi.Checked = provider.getBool(Main.PropertyNames.IncludeResolutionStandard.ToString());
                                this.ListItemLast.Checked = provider.getBool(Main.PropertyNames.IncludeResolutionStandard.ToString());
                                break;
                            case OptionsForm.NamePart.Numbering:
                                lvi.Checked = provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                                FirstListItem.Checked = provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                                break;
                        }

                    }
                    this.PresetList.ItemChecked -= new ItemCheckedEventHandler(this.OnListItemChecked);
                    // The path label is refreshed only after all name-part checks are known.
                    this.UpdateDownloadPathLabel();

                ShowOptionCheckBox.Checked = provider.getBool(Main.PropertyNames.SeparateEnumeration.ToString());
                // The separate and reverse numbering options are enabled only while numbering is
                // on.
                ShowOptionCheckBox.Enabled = provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                EnableCheckBox.Enabled = provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
                EnableCheckBox.Checked = provider.getBool(Main.PropertyNames.ReverseEnumeration.ToString());
                defaultPresetCheck.Checked = provider.getBool(Main.PropertyNames.ReplaceUmlauts.ToString());
                {
                    var ind = provider.getInt(Defs.PN.SeparatorIndex.ToString());
                    // Out-of-range values fall back to 0 when items exist and to -1 (no selection)
                    // otherwise. Example: stored 7 with an empty combo gives -1.
                    ProfileCombo.SelectedIndex = ind >= 0 && ind < ProfileCombo.Items.Count ? ind : ProfileCombo.Items.Count > 0 ? 0 : -1;
                }

                //  make up the password from its masked form
                var newPass = ecdc.make(provider.getString(Main.PropertyNames.NicoVideoPasswd.ToString()), Main.PropertyNames.NicoVideoPasswd.ToString(), false);
                this.passwordBox.Text = newPass;
                this.certificateBox.Text = provider.getString(Main.PropertyNames.NicoVideoLogin.ToString());
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception. " + ex.ToString());
            }

            try
            {
                // The language index is captured before the refresh calls below run.
                this.initialLanguageIndex = this.LanguageCombo.SelectedIndex;
                this.ApplyUpdateCheckResult();
                this.SetupSubscriptionLinks();
                this.RefreshControlStates();
                this.RestoreSelectedIndex();
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception. " + ex.ToString());
            }

            try
            {
                // A missing key uses the form's default index. Any level above 0 checks logging.
                // OnLoggingToggled is called directly rather than through a change event, so
                // dependent controls stay in step even if Checked did not change. The combo index
                // is then mapped from the level.
                int logLevel = provider.get<int>(Defs.PN.LogLevel.ToString(), this.defaultLogLevelIndex);
                this.loggingCheckBox.Checked = (logLevel > 0);
                this.OnLoggingToggled(this, null);
                this.LogLevelCombo.SelectedIndex = GetComboIndexByLogLevel(logLevel);
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception. " + ex.ToString());
            }
            
            try
            {
                // When tag editing is off, the tab is removed and the field cleared. The Contains
                // and null checks make a repeat call harmless.
                if (provider.getBool(Defs.PN.TagsEditingEnabled.ToString()))
                {
                    keepAliveCheck.Checked = provider.getBool(Defs.PN.AutoCompleteTags.ToString());
                    ipv6Check.Checked = provider.getBool(Defs.PN.WriteCurrentYearToTags.ToString());

                    userAgentBox.Text = provider.getString(Defs.PN.DefaultComment.ToString());

                    compressionCheck.Checked = provider.getBool(Defs.PN.AutoNumberTracks.ToString());
                    sslCheck.Checked = provider.getBool(Main.PropertyNames.UseYTTitle.ToString());

                    useProxyCheck.Checked = provider.getBool(Defs.PN.AddArtwork.ToString());
                }
                else if (connectionTab != null && mainTabControl.TabPages.Contains(connectionTab))
                {
                    mainTabControl.TabPages.Remove(connectionTab);
                    connectionTab = null;
                }

                // LoadOptions runs last, and is skipped if any tag-control assignment above
                // throws.
                this.LoadOptions();
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception. " + ex.ToString());
            }
                        
            logger.Debug("exit DoSetControlValues");
        }
    }
}
