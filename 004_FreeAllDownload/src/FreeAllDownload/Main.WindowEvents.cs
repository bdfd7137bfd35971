/*
 * Sets up and keeps in step the main window's header, startup prompts and layout for whichever
 * program variant is running. UpdateHeaderLabelText picks title text and which links and buttons
 * show from the program ID. OnFormShown2 runs the one-time startup chain in a fixed order, ending
 * with any URL passed on the command line. Resize and move handlers size the download list against
 * the footer and an optional web banner, then call LayoutControls2, which centres the overlay and
 * startup controls over the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.RockIdHelper;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;
using DownloadsResources = AlnoZa.YouTubeResources.Strings;
using FreeAllDownload.Properties;
using locMgr = AlnoZa.AppFx.LocalizationManager;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHeaderLabelText()
		{
			// Four variants are singled out by program ID; any other ID counts as the all-sites
			// build.
			bool dailymotion = Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload;
			bool nico = Programs.GetProgramID(Id) == Programs.ID.FreeNicoVideoDownload;
			bool instagram = Programs.GetProgramID(Id) == Programs.ID.FreeInstagramDownload;
			bool coub = Programs.GetProgramID(Id) == Programs.ID.FreeCoubDownload;

			bool bAllSites = !dailymotion && !nico && !instagram && !coub;

			// The Instagram culture check at the end rewrites this text, so it must stay after
			// this assignment.
			TitleLabel.Text = GetTitlePrefix() + (dailymotion ? ProgramDataFolder :
					nico ? InstallerPath :
					instagram ? AuxiliaryPath :
					coub ? SearchUrl : HomePageUrl);

			if (nico)
				DonateLinkLabel.Text = StringTable.StringResources2.GetString(13604);

			// Only the Dailymotion and Nico variants show the donate link; the support link is for
			// the all-sites build alone.
			DonateLinkLabel.Visible = !bAllSites && !instagram && !coub;
			supportLink.Visible = bAllSites;

			// Hidden once m_bActivated is set, even in the all-sites build.
			RefreshIconButton.Visible = bAllSites && !m_bActivated;

			if (!bAllSites && !coub)
				overlayPanel.Top = DonateLinkLabel.Top + DonateLinkLabel.Height + 20;

			if (instagram && AreStringsEqual(locMgr.CurrentCulture, StringTable.StringResources2.GetString(13638)))
				TitleLabel.Text = TitleLabel.Text.Replace(
					StringTable.StringResources2.GetString(13652),
					StringTable.StringResources2.GetString(13662));
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnFormShown2(object sender, EventArgs e)
		{
			if (Log.IsTraceEnabled)
				Log.Trace("MainForm is shown");

			// Steps run in this order: list notification, extender hook, startup sequence, the
			// first-run account prompt, the cookie check, the startup and prerequisite prompts,
			// then the command-line URL.
			itemView.NotifyParentEvent(Dl2View.ParentEvent.Activated);

			m_pExtender.DoAction(Defs.ACT.OnShown, this, null, null, null);

			RunStartupSequence();

			// Only on the first run after installation, and only when the provider's NeedAccount
			// flag is true.
			if (m_bRunningFirstTimeAfterInstallation && GetProvider().getBool(PropertyNames.NeedAccount.ToString()))
			{
				MessageBox.Show(
						DownloadsResources.strChooseAccount,
						DownloadsResources.strTitle,
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

				// Preselects the Accounts tab before ApplySettings runs.
				GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Accounts);

				ApplySettings(this, null);
			}

			CheckBrowserCookies();

			// The shared helper tools install or update what the programs need, when the installation
			// marked it so (ShowStartupPrompt reads the mark).
			ShowStartupPrompt();

			ShowPrerequisiteForm();

			if (!string.IsNullOrEmpty(m_sUrlFromTheCommandLine))
				AddUrls(m_sUrlFromTheCommandLine, true, false, true, false, false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CheckBrowserCookies()
		{
			string sMessage = StringTable.StringResources2.GetString(13736);
			bool bCookiesDisabled = false;

			// Browser types other than these three leave the flag false, so nothing is logged.
			if (ActiveBrowserType == BrowserType.Firefox)
				bCookiesDisabled = !FirefoxBrowser.CookiesEnabled;
			else if (ActiveBrowserType == BrowserType.Chrome)
				bCookiesDisabled = !ChromeBrowser.CookiesEnabled;
			else if (ActiveBrowserType == BrowserType.IEBrowser)
				bCookiesDisabled = !IEBrowser.CookiesEnabled;

			if (bCookiesDisabled)
				Log.Warning(sMessage + ActiveBrowserType);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LayoutControls2()
		{
			// Vertically centres the overlay on the list, e.g. list Top 50, Height 400, overlay
			// Height 100 gives 50 + 150 = 200.
			overlayPanel.Top = itemView.Top + (itemView.Height - overlayPanel.Height) / 2;

			// Unlike the overlay, this uses only the list's size, not its Top offset.
			startupControl.Top = (itemView.Height - startupControl.Height) / 2;
			startupControl.Left = (itemView.Width - startupControl.Width) / 2;

			if (BannerPanel.Visible && !progressBar.Visible)
				startupControl.Top += BannerPanel.Height;

			// Passes the list's position on screen, form location plus the list's offset, so the
			// startup control can place its global controls.
			startupControl.UpdateGlobalControlsLocation(
				Location.X + itemView.Left, Location.Y + itemView.Top);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnMainFormResize(object sender, EventArgs e)
		{
			// When minimized, sizing is skipped but LayoutControls2 still runs below.
			if (WindowState != FormWindowState.Minimized)
			{
				// The list stretches from its top down to the footer; a visible banner then takes
				// its height off the bottom.
				itemView.Height = footerLabel.Top - itemView.Top;

				if (webBanner != null && webBanner.Visible)
				{
					webBanner.Location = new Point(0, footerLabel.Top - webBanner.Height);

					itemView.Height -= webBanner.Height;

					overlayPanel.Top -= webBanner.Height / 2;

					startupControl.Top -= webBanner.Height / 2;
				}
			}

			LayoutControls2();
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnMainFormActivated(object sender, EventArgs e)
		{
			itemView.NotifyParentEvent(Dl2View.ParentEvent.Activated);

			// Activation only ever clears this flag; nothing here sets it again.
			if (AutoUpdateEnabled)
				AutoUpdateEnabled = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnMainFormMoved(object sender, EventArgs e)
		{
			if (WindowState != FormWindowState.Minimized)
				Math.DivRem(Left, Screen.PrimaryScreen.Bounds.Width, out MaximizedModeLeft);

			startupControl.UpdateGlobalControlsLocation(
				Location.X + itemView.Left, Location.Y + itemView.Top);
		}
	}
}
