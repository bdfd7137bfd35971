/*
 * Main-window event handlers that turn dropped files or text into downloads, edit the
 * popular-formats menu, rotate the ad banner, restore the window from the tray and start a
 * background update check. The popular-list editor reads its items from the menu's item tags and
 * writes the edited list back to both the menu and the download queue. Before conversion, the item
 * scan analyzes each output file on disk with the analyzer and feeds the resulting checksum to the
 * lookup handler. The banner refresh keeps the combined height of the item view and the banner
 * constant, so the view shrinks or grows as the banner's height changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using MediaDownloader;
using PlaylistPersistence;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		private void ShowPopularListDialog(object sender, EventArgs e)
		{
			// The menu is the source of truth here: only tagged, non-separator entries reach the
			// dialog, in menu order.
			IList<MediaFormatHelper.PopularListItem> list = GetPopularListFromMenu();
			PopularListConfigWindow = new ConfigurePopularListForm(this);
			// The reset handler only pushes rebuilt defaults while the dialog is on screen.
			PopularListConfigWindow.ResetToDefaultClick += new VoidDelegate(RefreshPopularList);
			list = PopularListConfigWindow.ShowModal(list);
			PopulatePopularMenu(list);
			// This cast requires the dialog to return a List<PopularListItem>; any other IList
			// implementation throws here.
			downloadQueue.popularItems = (List<MediaFormatHelper.PopularListItem>)list;
			CompleteOperation(downloadQueue);
		}
		private void ApplyHistoryClearInterval()
		{
			int clearHistory = GetProvider().get<int>(PropertyNames.ClearHistoryIndex.ToString(), 1);
			// A stored index of 1 (also the default when nothing is saved) selects 604800000, 0
			// selects OneDayInMilliseconds, and any other value selects 1728000000.
			RefreshTimer.Interval = (int)((clearHistory == 1) ? 604800000L : ((clearHistory == 0) ? OneDayInMilliseconds : 1728000000L));
		}
		private void OnSettingsChanged(object sender, EventArgs e)
		{
			OnClearHistory();
		}
		private void ScanDownloadItems(object objectToScan)
		{
			Log.Debug(StringTable.StringResources2.GetString(25490));
			IList<DliItem> items = objectToScan as IList<DliItem>;
			if (items != null)
			{
				DictHelper dictHelper = new DictHelper();
				AlnoZa.RockIdHelper.RockIdHelper rockId = new AlnoZa.RockIdHelper.RockIdHelper();
				foreach (DliItem item in items)
				{
					DliItemInfo itemInfo = item.UserData as DliItemInfo;
					// Prefers the converted file and falls back to the downloaded one; items with
					// neither on disk are skipped.
					string scannedFileName = FileExists(itemInfo.OutputFileNameAfterConversion) ? itemInfo.OutputFileNameAfterConversion : itemInfo.OutputFileNameAfterDownloading;
					if (!FileExists(scannedFileName))
					{ continue; }
					gettingTagsForm.SetScannedFileName(Path.GetFileName(scannedFileName));
					int checksum = rockId.Analyze(scannedFileName, dictHelper);
					HandleLookupResult((item.UserData as DliItemInfo).ConvItem.Info, checksum, dictHelper, true);
					// The same dictionary is reused across items, so it is cleared after each
					// lookup to keep results from leaking into the next file.
					dictHelper.Clear();
				}
				if (gettingTagsForm != null && IsControlShown(gettingTagsForm))
				{
					gettingTagsForm.CloseForm();
				}
			}
			// Conversion runs after the scan loop, whether or not the argument was a list of
			// items.
			ConvertSelectedItems(items);
			Log.Debug(StringTable.StringResources2.GetString(25578));
		}
		private void StartWorkerThread(object sender, EventArgs e)
		{
			// Only one update-check thread may run at a time; a click while it is still alive does
			// nothing.
			if (workerThread != null && workerThread.IsAlive)
			{
				return;
			}
			workerThread = new Thread(new ParameterizedThreadStart(CheckForUpdates));
			workerThread.Start(true);
		}

		private void OnLinkClicked2(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string str;
			if (Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload)
			{
				str = (string)DownloadHelpers.ModeLabel;
				if (NetUtils.OpenUrlInBrowser(str) != 0)
				{
					Log.Error(StringTable.StringResources2.GetString(25668) + DownloadHelpers.ModeLabel + StringTable.StringResources2.GetString(25710));
				}
				return;
			}
			str = StringTable.StringResources2.GetString(25738);
			// A nonzero return from the browser call is treated as failure and logged together
			// with the URL.
			if (NetUtils.OpenUrlInBrowser(str) == 0)
				return;
			Log.Error(StringTable.StringResources2.GetString(25822) + str + StringTable.StringResources2.GetString(25864));
		}
		private IList<MediaFormatHelper.PopularListItem> GetPopularListFromMenu()
		{
			IList<MediaFormatHelper.PopularListItem> popularList = new List<MediaFormatHelper.PopularListItem>();
			foreach (ToolStripItem item in popularMenuItem.DropDownItems)
			{
				if (!(item is ToolStripSeparator) && item.Tag != null)
				{
					popularList.Add(item.Tag as MediaFormatHelper.PopularListItem);
				}
			}
			return popularList;
		}
		private void RefreshPopularList()
		{
			if (IsControlShown(PopularListConfigWindow))
			{
				PopularListConfigWindow.UpdatePopularList(BuildPopularItems());
			}
		}
		private void HandleFileDrop(object sender, DragEventArgs e)
		{
			string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop);
			string url;

			// File drops take priority; text is read only when the drop carries no file list.
			if (fileList != null)
			{
				foreach (string fileName in fileList)
				{
					StartDownloadFromUrl(fileName, true, false);
				}
				return;
			}

			url = (string)e.Data.GetData(DataFormats.Text);
			AddUrls(url, false, false, true, false, false);
		}
		private void OnDragEnterCopy(object sender, DragEventArgs e)
		{
			// Every drag is accepted as a copy, with no check of the data format.
			e.Effect = DragDropEffects.Copy;
		}
		private void OnDragOverCopy(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Copy;
		}
		private void OnDragDrop(object sender, DragEventArgs e)
		{
			HandleFileDrop(sender, e);
		}
		private void OnStartupMouseMove(object sender, MouseEventArgs e)
		{
			if (startupControl != null && IsControlShown(startupControl))
			{
				startupControl.OnMouseMove();
			}
		}

		private void RefreshAdBanner(bool newOnly = false, bool isReposted = false)
		{
			int height = 0;
			string adsResult = "";
			if (webBanner == null || !IsControlShown(webBanner))
			{
			   return;
			}
			Log.Debug(StringTable.StringResources2.GetString(25892));
			// The total is captured before the banner changes, so the item view later absorbs any
			// height difference: view 400 plus banner 100 gives 500, and a new banner of 150
			// leaves the view at 350.
			height = itemView.Height + webBanner.Height;
			AlnoZa.Utils.AdsHelper.CommonAdsUrl adsLink;

			if (newOnly)
				LastSelectedIndex++;
			else
				LastSelectedIndex = 0;
			int adsResultInt = -1;
			// With newOnly set, the counter rises on each call; the fourth such call (index 4)
			// switches to a whitelist link and resets the count.
			if (newOnly && LastSelectedIndex > 3)
			{
				adsLink = AlnoZa.Utils.AdsHelper.getRandomLinkFromWhiteList();
				LastSelectedIndex = 0;
				adsResultInt = webBanner.UpdateBanner(adsLink, out adsResult, false);
			}
			else
			{
				if (isReposted)
					adsLink = AlnoZa.Utils.AdsHelper.getRandomBrareniaLink();
				else
					adsLink = AlnoZa.Utils.AdsHelper.getRandomBannerLink();
				if (adsLink == null)
				{
					adsResultInt = -1;
					adsResult = StringTable.StringResources2.GetString(25934);
				}
				else
					adsResultInt = webBanner.UpdateBanner(adsLink, out adsResult, true);
			}
			if (adsResultInt != 0)
			{
				Log.Error(StringTable.StringResources2.GetString(25972) + adsResult);
				if (!isReposted)
				{
					// The retry passes isReposted as true, so a failure is retried once with a
					// different link source and never recurses further.
					RefreshAdBanner(newOnly, true);
				}
			}
			// The banner is anchored just above the footer label.
			webBanner.Location = new Point(0, footerLabel.Top - webBanner.Height);
			itemView.Height = height - webBanner.Height;
		}
		private void OnAdRefreshTick(object sender, EventArgs e)
		{
			RefreshAdBanner(false, false);
		}
		private void OnTrayExitClick(object sender, EventArgs e)
		{
			OnExitClick(sender, e);
		}
		private void OnTrayIconMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Show();
				// Show alone does not restore a minimized window, so the state is also reset to
				// Normal.
				WindowState = FormWindowState.Normal;
			}
		}
		private void OnDownloadFinished(object sender, EventArgs e)
		{
			BannerPanel.Visible = false;
			BannerSubtitleLabel.Visible = false;
			progressBar.Visible = false;
			// Layout is redone after the banner and progress controls are hidden, so the remaining
			// controls fill the freed space.
			LayoutControls2();
			GetDownloadHelper().Stop();
		}
	}
}
