/*
 * Copies the options dialog's control states into the settings provider, one key per control, when
 * the base form asks for them through RememberControlValues. Check boxes are stored as booleans,
 * combo boxes as selected indexes and up-down controls as integers, while a few keys get derived
 * values: the conversion priority and debug-log flags as 0 or 1, the log level, and a
 * cookie-policy code from GetCookiePolicy. Proxy settings go through SaveProxySettings, which may
 * first correct the proxy controls and then writes them. The name-part list is saved both as an
 * ordered string of part numbers and as one include flag per part. Small helpers look up a
 * separator key by position, show a button when the stored update-check result reports an update,
 * and align a label.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;

namespace FreeAllDownload
{
    public partial class OptionsForm: OptionsFormBase
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RememberControlValues()
		{
			provider.set(Defs.PN.OutputFolder.ToString(), outputFolderTextBox.Text);
			provider.set(Defs.PN.AutoPasteUrl.ToString(), trayCheck.Checked);
			provider.set(Main.PropertyNames.AskToPastePlaylist.ToString(), scriptsCheck.Checked);
			provider.set(Main.PropertyNames.AskToPasteAddedUrls.ToString(), cookiesCheck.Checked);
			provider.set(Main.PropertyNames.AskAboutItunesUnsupportedFiles.ToString(), cacheCheck.Checked);
			provider.set(Main.PropertyNames.FullDetection.ToString(), pluginsEnabledCheck.Checked);
			provider.set(Defs.PN.ShutDown.ToString(), telemetryCheck.Checked);
			provider.set(Main.PropertyNames.AutoDownload.ToString(), soundCheck.Checked);
			provider.set(Main.PropertyNames.ConversionAfterDownload.ToString(), revocationCheck.Checked);
			// SelectedIndex is stored as is, so a combo with nothing selected saves -1; the same
			// holds for the other index-based keys below.
			provider.set(Main.PropertyNames.ClearHistoryIndex.ToString(), EncodingCombo.SelectedIndex);
			provider.set(Main.PropertyNames.NonVisualAccessSupport.ToString(), resumeCheck.Checked);
			provider.set(Main.PropertyNames.SaveCover.ToString(), privacyCheck.Checked);
			provider.set(Defs.PN.SaveOriginalFiles.ToString(), wakeCheck.Checked);
			provider.set(Main.PropertyNames.OverrideExistingFiles.ToString(), SecondaryCheckBox.Checked);
			provider.set(Main.PropertyNames.SaveHistory.ToString(), overwriteCheck.Checked);
			provider.set(Defs.PN.DesiredVideoQuality.ToString(), LastIndexCombo.SelectedIndex);
			provider.set(Main.PropertyNames.MinimizeToSystemTray.ToString(), verifyCheck.Checked);
			provider.set(Main.PropertyNames.AutoRedownloadFailedVideos.ToString(), signCheck.Checked);
			provider.set(Main.PropertyNames.CreateFolderForPlaylist.ToString(), strictCheck.Checked);
			provider.set(Main.PropertyNames.DownloadSubtitles.ToString(), tlsCheck.Checked);
			provider.set(Defs.PN.CheckForUpdatesIndex.ToString(), protocolBox.SelectedIndex);
			provider.set(Main.PropertyNames.ConversionPriority.ToString(), hostVerifyCheck.Checked ? 1 : 0);
			// The checkbox can only switch this value between 0 and 1; a stored value of 2 or more
			// is never overwritten here. For example, with 2 stored, toggling the checkbox changes
			// nothing.
			if(provider.get<int>(Main.PropertyNames.EnableExtraDebugLogs.ToString(), 0) < 2)
				provider.set(Main.PropertyNames.EnableExtraDebugLogs.ToString(), (loggingCheckBox.Checked) ? 1 : 0);
			provider.set(Defs.PN.CreateITunesPlaylist.ToString(), startupCheck.Checked);
			provider.set(Defs.PN.CreateM3UPlaylist.ToString(), weekendCheck.Checked);
			provider.set(Defs.PN.EnableSounds.ToString(), historyCheck.Checked);
			provider.set(Main.PropertyNames.Show3DFormats.ToString(), autoStartCheck.Checked);
			provider.set(Defs.CommonPN.UseCookies.ToString(), ShowHintCheck.Checked);
			provider.set(Defs.PN.AccelerateEncoding.ToString(), accelerateEncodingCheck.Checked);
			provider.set(Main.PropertyNames.EnableAcceleratedDownload.ToString(), licenseCheck.Checked);
			provider.set(Main.PropertyNames.SkipDownloading.ToString(), TertiaryCheckBox.Checked);
			provider.set(Main.PropertyNames.SimplifiedPlaylist.ToString(), rememberChoiceCheck.Checked);
			// NumericUpDown.Value is a decimal, and Convert.ToInt32 rounds it to the nearest
			// integer with ties going to even, so 2.5 would be saved as 2.
			provider.set(Main.PropertyNames.NumberOfConnections.ToString(), Convert.ToInt32(OutlineSizeUpDown.Value));
			provider.set(Main.PropertyNames.DownloadMaxSpeed.ToString(), Convert.ToInt32(MaxCountUpDown.Value));
			provider.set(Main.PropertyNames.NumberOfConnectionsThroughProxy.ToString(), Convert.ToInt32(ShadowSizeUpDown.Value));
			provider.set(Main.PropertyNames.MaxVideoCountForPlaylist.ToString(), Convert.ToInt32(MarginUpDown.Value));
			provider.set(Programs.RVN.ShowInBrowserCtxMenu.ToString(), betaCheck.Checked);
			provider.set(Main.PropertyNames.AddToIECtxMenu.ToString(), EnableOutlineCheck.Checked);
			provider.set(Main.PropertyNames.AddToFFCtxMenu.ToString(), EnableShadowCheck.Checked);
			provider.set(Main.PropertyNames.PreferMP4.ToString(), autoSaveCheck.Checked);
			provider.set(Main.PropertyNames.LimitTitleSize.ToString(), EnableSubtitleCheck.Checked);
			provider.set(Main.PropertyNames.MaxTitleLength.ToString(), Convert.ToInt32(SpacingUpDown.Value));
			provider.set(Main.PropertyNames.FIFOProcessing.ToString(), trayIconCheck.Checked);

			// Runs after the general settings; it may reset the proxy mode combo or fill in the
			// port box before saving them.
			SaveProxySettings();

			// The ecdc.make result is computed in every case but stored only for NicoVideo. If the
			// selected item is not a string or nothing is selected, the as-cast yields null, the
			// comparison fails, and the previously stored login and password stay as they were.
			string passw = ecdc.make(passwordBox.Text, Main.PropertyNames.NicoVideoPasswd.ToString(), true);
			if((encryptionBox.SelectedItem as string) == VideoSite.NicoVideo.ToString())
			{
				provider.set(Main.PropertyNames.NicoVideoPasswd.ToString(), passw);
				provider.set(Main.PropertyNames.NicoVideoLogin.ToString(), certificateBox.Text);
			}

			provider.set(Defs.PN.SeparatorIndex.ToString(), ProfileCombo.SelectedIndex);
			provider.set(Defs.PN.NamePrefix.ToString(), presetPathBox.Text);
			provider.set(Defs.PN.NamePostfix.ToString(), prefixTextBox.Text);
			provider.set(Main.PropertyNames.LimitDownloadTo3threads.ToString(), minimizeCheck.Checked);

            // Worked example: items tagged 3, 1 and 0 in list order give "3", then "3", separator,
            // "1", then "3", separator, "1", separator, "0"; the first part gets no separator
            // because the string is still empty.
            string nameOrder = String.Empty;
            foreach(ListViewItem item in PresetList.Items)
            {
                // Items without a Tag are left out of the order string, integers joined by the
                // separator that DownloadHelpers.BuildOutputFileName splits on. The switch below
                // still unboxes the Tag, so an item with a null Tag would throw there.
                if(null != item.Tag)
                    nameOrder = String.Concat(nameOrder, (0 == nameOrder.Length ? "" : StringTable.StringResources2.N1mX7xnWqy(58506)), (int)item.Tag);

                // Sets the include flag for each recognised part from its check state; any other
                // NamePart value adds only its position to the order string.
                switch((NamePart)item.Tag)
                {
                    case NamePart.Title:
                        provider.set(Defs.PN.IncludeOriginalFileName.ToString(), item.Checked);
                        break;

                    case NamePart.Author:
                        provider.set(Main.PropertyNames.IncludeAuthorName.ToString(), item.Checked);
                        break;

                    case NamePart.ResolutionStandard:
                        provider.set(Main.PropertyNames.IncludeResolutionStandard.ToString(), item.Checked);
                        break;

                    case NamePart.DownloadDate:
                        provider.set(Defs.PN.IncludeDownloadDate.ToString(), item.Checked);
                        break;

                    case NamePart.Numbering:
                        provider.set(Main.PropertyNames.EnumerateOutputFileNames.ToString(), item.Checked);
                        break;

                    case NamePart.UploadDate:
                        provider.set(Defs.PN.IncludeUploadDate.ToString(), item.Checked);
                        break;
                }
            }
			// Saved as an empty string when no list item carries a Tag.
			provider.set(Main.PropertyNames.NameFormatOrder.ToString(), nameOrder);

			provider.set(Main.PropertyNames.SeparateEnumeration.ToString(), ShowOptionCheckBox.Checked);
			provider.set(Main.PropertyNames.ReverseEnumeration.ToString(), EnableCheckBox.Checked);
			// The explicit cast stores null when nothing is selected and throws
			// InvalidCastException if the selected item is not a string.
			provider.set(Main.PropertyNames.DateFormat.ToString(), (string)DateFormatCombo.SelectedItem);
			provider.set(Main.PropertyNames.ReplaceUmlauts.ToString(), defaultPresetCheck.Checked);

			int nLogLevel;
			// With logging unchecked, the level is saved as 0 whatever the combo shows.
			nLogLevel = loggingCheckBox.Checked ? GetLogLevelFromCombo() : 0;
			provider.set(Defs.PN.LogLevel.ToString(), nLogLevel);

			// When tag editing is disabled, these keys are not written and their earlier values
			// remain.
			if(provider.getBool(Defs.PN.TagsEditingEnabled.ToString()))
			{
				provider.set(Defs.PN.AutoNumberTracks.ToString(), compressionCheck.Checked);
				provider.set(Defs.PN.AutoCompleteTags.ToString(), keepAliveCheck.Checked);
				provider.set(Defs.PN.WriteCurrentYearToTags.ToString(), ipv6Check.Checked);
				provider.set(Defs.PN.DefaultComment.ToString(), userAgentBox.Text);
				provider.set(Defs.PN.AddArtwork.ToString(), useProxyCheck.Checked);
				provider.set(Main.PropertyNames.UseYTTitle.ToString(), sslCheck.Checked);
			}
			provider.set(Main.PropertyNames.ParseDMPlaylists.ToString(), scaleCheck.Checked);
			provider.set(Defs.CommonPN.CookiePolicy.ToString(), GetCookiePolicy());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetCookiePolicy()
		{
			switch(cookiePolicyCombo.SelectedIndex)
			{
				default:
				case 0:
					return 0;

				case 1:
					return 100;

				case 2:
					return 1;

				case 3:
					return 2;

				case 4:
					return 3;

				case 5:
					return 4;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveProxySettings()
		{
			// The order of these checks matters: if mode 2 is selected with a host name the
			// validator rejects, the mode is reset to 0 first, so the port default below is then
			// skipped.
			if((2 == languageBox.SelectedIndex) && !FormattingFunctions.IsProxyNameValid(proxyHostBox.Text))
				languageBox.SelectedIndex = 0;

			// Only in mode 2 is an empty port box filled with WebDefs.kDefaultProxyPort, and the
			// control itself is changed, so the user sees it next time.
			if((2 == languageBox.SelectedIndex) && String.IsNullOrEmpty(numberTextBox.Text))
				numberTextBox.Text = WebDefs.kDefaultProxyPort.ToString();

			provider.set(Defs.CommonPN.UseProxy.ToString(), languageBox.SelectedIndex);
			// The same ecdc.make result and the same user name are written under both the proxy
			// and the system-proxy keys.
			string passw = ecdc.make(downloadFolderBox.Text, Defs.PN.ProxyPassword.ToString(), true);
			provider.set(Defs.PN.ProxyAddress.ToString(), proxyHostBox.Text);
			provider.set(Defs.PN.ProxyPort.ToString(), numberTextBox.Text);
			provider.set(Defs.PN.ProxyUserName.ToString(), tempFolderBox.Text);
			provider.set(Defs.PN.ProxyPassword.ToString(), passw);
			provider.set(Defs.PN.SystemProxyUserName.ToString(), tempFolderBox.Text);
			provider.set(Defs.PN.SystemProxyPassword.ToString(), passw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnFormClosedByCancel()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSeparatorChar(int index)
		{
			int i = 0;
			foreach(KeyValuePair<string, string> pair in PropertyValues)
			{
				if(i++ == index)
					return pair.Key;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyUpdateCheckResult()
		{
			// Falls back to VersionIsUpToDate when nothing is stored, so in that case the button
			// stays hidden.
			UpdateCheckResult result = provider.get<UpdateCheckResult>(Defs.PN.CheckUpdateResult.ToString(), UpdateCheckResult.VersionIsUpToDate);
			TertiaryIconButton.Visible = (result == UpdateCheckResult.UpdateIsAvailable);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RestoreSelectedIndex()
		{
			// Places fileNameLabel 2 pixels below its label.
			fileNameLabel.Top = frameRateLabel.Bottom + 2;
		}
    }
}
