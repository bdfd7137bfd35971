/*
 * Lays out and toggles the controls of the options dialog. LayoutPanelControls refreshes the GPU
 * status and file-name label, places controls, and sets the footer's top from the activation flag
 * read through provider. RefreshControlStates reads the same flag, plus the days left before the
 * stored expiry date, to choose which subscription controls show and where the homepage link sits.
 * SetupSubscriptionLinks fills the link targets and the buy text. GetNecessaryTabPage maps the tab
 * stored by SetNecessaryTab to a page.
 */
using FreeAllDownload.Locale;
using AlnoZa.AppFxApi;
using System;

namespace FreeAllDownload
{
	public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
	{
		/// <summary>
		/// Passing true moves OutlineSizeUpDown so its right edge sits 18 pixels left of
		/// gpuStatusPicture, but never closer than 16 pixels to DelayLabel's right edge.
		/// </summary>
		private void LayoutPanelControls(bool a_alignOutlineSize = false)
		{
			UpdateGpuStatus();
			UpdateDownloadPathLabel();
			TertiaryIconButton.Left = mainTabControl.Right - TertiaryIconButton.Width;
			if (a_alignOutlineSize)
			{
				int minX = DelayLabel.Right + 16;
				int alignedX = gpuStatusPicture.Left - OutlineSizeUpDown.Width - 18;
				// Example: DelayLabel.Right 100 gives minX 116; gpuStatusPicture.Left 200 with
				// width 60 gives alignedX 122, so 122 is used; with Left 180, alignedX is 102 and
				// 116 wins.
				OutlineSizeUpDown.Location = new System.Drawing.Point(Math.Max(minX, alignedX), OutlineSizeUpDown.Top);
			}
			LayoutControls();
			// Replays the source-combo handler with LastIndexCombo as sender, so dependent
			// controls match that combo's current state.
			OnSourceComboChanged(LastIndexCombo, null);
			// With the M3U option off, the subtitle check moves to weekendCheck's row and the
			// spacing spinner sits 3 pixels above it.
			if (!provider.get<bool>(Defs.PN.EnableM3UOption.ToString()))
			{
				EnableSubtitleCheck.Top = weekendCheck.Top;
				SpacingUpDown.Top = weekendCheck.Top - 3;
			}
			bool activated = provider.getBool(Defs.PN.IsActivated.ToString());
			if (activated)
			{
				// Sizes the link height to its measured text in the current font, plus 2 pixels.
				System.Drawing.Graphics g = aboutTab.CreateGraphics();
				homepageLink.Height = (int)g.MeasureString(homepageLink.Text, homepageLink.Font).Height + 2;
			}
			footerPanel.Top = activated
				? homepageLink.Top + homepageLink.Height + 10
				: licenseKeyTextBox.Top + licenseKeyTextBox.Height + 14;
		}


		/// <summary>
		/// TimeSpan.Days truncates toward zero, so an expiry 2.9 days ahead gives 2 and one 0.5
		/// days past gives 0; default(DateTime) is passed as the fallback value.
		/// </summary>
		private int GetDaysUntilExpiry()
		{
			DateTime expiryDate;
			int res;
			TimeSpan diff;
			expiryDate = provider.get<DateTime>(Defs.PN.ExpiryDate.ToString(), default(DateTime));
			diff = expiryDate - DateTime.Now;
			res = (int)diff.Days;
			return res;
		}

		private void RefreshControlStates()
		{
			bool activated;
			int daysLeft;
			int ydelta;
			System.Drawing.Graphics g;

			// A zero subscriptionLinkTop means it is not captured yet; keeping the first Top makes
			// each call offset from the same base instead of adding ydelta again.
			if (subscriptionLinkTop == 0)
			{
				subscriptionLinkTop = homepageLink.Top;
			}

			activated = provider.getBool(Defs.PN.IsActivated.ToString());
			daysLeft = GetDaysUntilExpiry();

			if (activated)
			{
				// daysLeft of 0 or less shows the expired text, so less than one full day left
				// already counts as expired.
				copyrightLabel.Text = (daysLeft > 0) ? String.Format(StringResources.remaining_period_N, daysLeft) : StringResources.subscription_expired;
			}

			ydelta = 3;
			if (this.dpiX > 96f)
			{
				homepageLink.Font = DelayLabel.Font;
			}

			if (!activated)
			{
				// When not activated, link text of 137 characters or more moves up 9 pixels, and
				// shorter text moves up 3; when activated it moves down 3.
				ydelta = (homepageLink.Text.Length >= 137) ? -9 : -3;
			}

			homepageLink.Top = subscriptionLinkTop + ydelta;

			copyrightLabel.Visible = activated;
			homepageLink.Visible = !activated;
			actionButton.Visible = !activated;
			licenseKeyTextBox.Visible = !activated;
			versionLabel.Visible = !activated;

			if (activated)
			{
				g = aboutTab.CreateGraphics();
				homepageLink.Height = (int)g.MeasureString(homepageLink.Text, homepageLink.Font).Height + 2;
			}

			footerPanel.Top = activated
				? homepageLink.Top + homepageLink.Height + 10
				: licenseKeyTextBox.Top + licenseKeyTextBox.Height + 14;

			if (activated)
			{
				// Only activation raises the spinner's maximum to the acceleration connection
				// limit.
				OutlineSizeUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
			}
		}

		private void SetupSubscriptionLinks()
		{
			string siteUrl;
			string guidesUrl;
			string helpUrl;
			string linkPart;
			string subscriptionText;
			int separatorIndex;
			string textBefore;
			string textAfter;

			websiteLink.Links.Clear();
			siteUrl = AlnoZa.Utils.LocaleUtils.FormatBrareniaStringWithCultureName(AlnoZa.Utils.BrareniaUrls.CompanyWwwRootUrlLangTemplate, false, 0);
			// A site URL not ending in '/' gets a string-table suffix before the guides path is
			// appended.
			if (siteUrl[siteUrl.Length - 1] != '/')
			{
				siteUrl = siteUrl + StringTable.StringResources2.GetString(45718);
			}
			guidesUrl = siteUrl + AlnoZa.Utils.BrareniaUrls.GuidesUrlPart + StringTable.StringResources2.GetString(45724);
			websiteLink.Links.Add(0, guidesUrl.Length, guidesUrl);

			helpLink.Links.Clear();
			helpUrl = AlnoZa.Utils.LocaleUtils.FormatBrareniaStringWithCultureID(AlnoZa.Utils.BrareniaUrls.CompanyWwwRootUrlLangTemplate, System.Threading.Thread.CurrentThread.CurrentUICulture.Name, false, 0, false);
			if (!helpUrl.EndsWith(StringTable.StringResources2.GetString(45846)))
			{
				helpUrl = helpUrl + StringTable.StringResources2.GetString(45852);
			}
			// The app title, with one string-table substring replaced by another, becomes part of
			// the help path.
			helpUrl = helpUrl + AlnoZa.Utils.BrareniaUrls.GuidesUrlPart
				+ provider.getString(Defs.PN.AppTitle.ToString()).Replace(StringTable.StringResources2.GetString(45858), StringTable.StringResources2.GetString(45864))
				+ StringTable.StringResources2.GetString(45870);
			helpLink.Links.Add(0, helpUrl.Length, helpUrl);

			forbidOptionLink.Links.Clear();
			forbidOptionLink.Links.Add(0, helpUrl.Length, helpUrl);

			homepageLink.Links.Clear();
			linkPart = StringTable.StringResources2.GetString(45882);
			subscriptionText = String.Format(StringResources.buy_subscription_text, Main.SUBSCRIPTION_PRICE).Replace(StringTable.StringResources2.GetString(45888), StringTable.StringResources2.GetString(45896));
			// Example: "Buy | now" gives textBefore "Buy", a link starting at 3 plus
			// linkPart.Length with length 4 (" now"). Without '|' the label text stays unchanged
			// and has no links.
			separatorIndex = subscriptionText.IndexOf('|');
			if (separatorIndex != -1)
			{
				textBefore = subscriptionText.Substring(0, separatorIndex).Trim();
				textAfter = subscriptionText.Substring(separatorIndex + 1);
				homepageLink.Text = textBefore + linkPart + textAfter;
				homepageLink.Links.Add(textBefore.Length + linkPart.Length, textAfter.Length, LinkType.BuySubscription);
			}
		}

		private void ApplyCheckBoxSettings()
		{
			// Index 0 disables both groups, 1 enables only the folder controls, and 2 enables
			// both.
			bool foldersEnabled = languageBox.SelectedIndex > 0;
			bool proxyEnabled = languageBox.SelectedIndex == 2;

			languageLabel.Enabled = proxyEnabled;
			numberTextBox.Enabled = proxyEnabled;
			proxyHostLabel.Enabled = proxyEnabled;
			proxyHostBox.Enabled = proxyEnabled;

			downloadFolderLabel.Enabled = foldersEnabled;
			downloadFolderBox.Enabled = foldersEnabled;
			tempFolderLabel.Enabled = foldersEnabled;
			tempFolderBox.Enabled = foldersEnabled;
		}

		private void UpdateDownloadPathLabel()
		{
			string txt;
			txt = AlnoZa.DialogForms.StringResources.OriginalName;
			txt = TruncateTextToWidth(MakeName(txt, true));
			fileNameLabel.Text = String.Format(StringTable.StringResources2.GetString(45902), txt);
			RestoreSelectedIndex();
			HintTooltip.SetToolTip(fileNameLabel, fileNameLabel.Text.Replace(StringTable.StringResources2.GetString(45916), StringTable.StringResources2.GetString(45924)));
		}

		/// <summary>
		/// Drops one more trailing character of the original text per pass and appends a
		/// string-table suffix, until the measured width fits the label width minus 40; a
		/// 10-character text tries 9 characters plus the suffix, then 8.
		/// </summary>
		private string TruncateTextToWidth(string a_txt)
		{
			string txt;
			int maxWdth;
			int curWidth;
			int cutIndex;
			System.Drawing.SizeF tmpSize;
			txt = a_txt;
			maxWdth = fileNameLabel.Size.Width - 40;
			cutIndex = 0;
			tmpSize = this.GetGraphics().MeasureString(txt, fileNameLabel.Font);
			curWidth = (int)tmpSize.Width;
			while (curWidth > maxWdth)
			{
				txt = a_txt.Substring(0, a_txt.Length - cutIndex++ - 1);
				txt = txt + StringTable.StringResources2.GetString(45930);
				tmpSize = this.GetGraphics().MeasureString(txt, fileNameLabel.Font);
				curWidth = (int)tmpSize.Width;
			}
			return txt;
		}

		private System.Windows.Forms.TabPage GetNecessaryTabPage()
		{
			System.Windows.Forms.TabPage page;
			switch (selectedTab)
			{
				case TabType.Premium:
					page = aboutTab;
					break;
				case TabType.General:
					page = pluginsTab;
					break;
				case TabType.Output:
					page = outputTab;
					break;
				case TabType.Filename:
					page = advancedTab;
					break;
				case TabType.Tags:
					// Tags falls back to pluginsTab when connectionTab is not in the tab control,
					// and unknown values also map to pluginsTab.
					page = mainTabControl.TabPages.Contains(connectionTab) ? connectionTab : pluginsTab;
					break;
				case TabType.Advanced:
					page = downloadsTab;
					break;
				case TabType.Proxy:
					page = generalTab;
					break;
				case TabType.Accounts:
					page = advancedTab2;
					break;
				default:
					page = pluginsTab;
					break;
			}
			return page;
		}

		/// <summary>
		/// Only stores the choice; GetNecessaryTabPage reads it later to pick the page.
		/// </summary>
		public void SetNecessaryTab(TabType tab)
		{
			selectedTab = tab;
		}

		public void SetFocusToProxyOptions()
		{
		}
	}
}
