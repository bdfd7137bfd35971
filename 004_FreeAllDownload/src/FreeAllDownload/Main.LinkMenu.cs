/*
 * Menu handlers for the main window. Fixed link entries pass a resource string to AddUrls with
 * every flag off. A quality submenu is built from the preset list and keeps the chosen index in
 * the settings provider. Help, report and tool entries open a page or launch helpers.
 * RefreshPresetChecks and SaveQualityChoice read QualityMenuItem, so BuildPresetMenu must run
 * before them. Completed items are collected on the UI thread and tagged by ScanDownloadItems on a
 * worker thread while a modal form shows the first item's title.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Controls;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		/// <summary>
		/// Each OpenLinkNN handler differs only in the resource id it reads; all five AddUrls flags
		/// are passed as false.
		/// </summary>
		private void OpenLink01(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(23606), false, false, false, false, false);
		}

		private void OpenLink02(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(23700), false, false, false, false, false);
		}

		private void OpenLink03(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(23798), false, false, false, false, false);
		}

		private void OpenLink04(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(23886), false, false, false, false, false);
		}

		private void OpenLink05(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(23984), false, false, false, false, false);
		}

		private void OpenLink06(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24092), false, false, false, false, false);
		}

		private void OpenLink07(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24182), false, false, false, false, false);
		}

		private void OpenLink08(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24264), false, false, false, false, false);
		}

		private void OpenLink09(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24356), false, false, false, false, false);
		}

		private void OpenLink10(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24446), false, false, false, false, false);
		}

		private void OpenLink11(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24540), false, false, false, false, false);
		}

		private void OpenLink12(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24644), false, false, false, false, false);
		}

		private void OpenLink13(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24790), false, false, false, false, false);
		}

		private void OpenLink14(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24838), false, false, false, false, false);
		}

		private void OpenLink15(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24898), false, false, false, false, false);
		}

		private void OpenLink16(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(24960), false, false, false, false, false);
		}

		private void OpenLink17(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(25018), false, false, false, false, false);
		}

		private void OpenLink18(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(25080), false, false, false, false, false);
		}

		private void OpenLink19(object sender, EventArgs e)
		{
			AddUrls(StringTable.StringResources2.GetString(25142), false, false, false, false, false);
		}

		/// <summary>
		/// Writes queue item names and history URLs to the file picked in saveDialog, each
		/// formatted with its own resource pattern; cancelling the dialog writes nothing.
		/// </summary>
		private void ExportUrlList()
		{
			StringBuilder text;
			StreamWriter writer;

			if (saveDialog.ShowDialog(this) != DialogResult.OK) return;

			text = new StringBuilder();

			// The file is built in two passes: every item name first, then every URL from
			// the history window's items, so names and URLs are not interleaved per item.
			foreach (string name in downloadQueue.GetItemNames())
			{
				text.AppendFormat(StringTable.StringResources2.GetString(25230), name);
			}

			foreach (DliItem item in GetHistoryForm().HistoryItems)
			{
				text.AppendFormat(StringTable.StringResources2.GetString(25244), item.Url);
			}

			// This StreamWriter constructor overwrites any existing file at that path rather than
			// appending.
			writer = new StreamWriter(saveDialog.FileName);
			writer.Write(text.ToString());
			writer.Close();

			text.Length = 0;
			text.Capacity = 0;
			text = null;
		}

		private void UpdateMenuState(object sender, EventArgs e)
		{
			// Each item is on while it is shown and there is a selection or a non-empty, valid
			// queue.
			EditTagsMenuItem.Enabled = EditTagsMenuItem.Available && itemView.SelectedItems.Count > 0;
			// Besides the Available check, the queue must be non-empty and every item completed;
			// the count check keeps an empty queue disabled whatever AllItemsCompleted reports for
			// it.
			AllFinishedTagsMenuItem.Enabled = AllFinishedTagsMenuItem.Available && downloadQueue.Items.Count > 0 && downloadQueue.AllItemsCompleted;
		}

		private void ApplyPresetFromMenu(object sender, EventArgs e)
		{
			// Tag is read as a string here, unlike the quality submenu items whose Tag is a
			// Preset; a tag that is not a string gives null.
			string tag = (sender as ToolStripMenuItem).Tag as string;

			UpdateMenuCheckState(tag);
		}

		/// <summary>
		/// Adds one item per preset in preset order, so an item's index in DropDownItems matches
		/// the stored DesiredVideoQuality value. Labels come from a resource lookup by preset name
		/// and fall back to the name itself when the lookup is null or empty.
		/// </summary>
		private ToolStripMenuItem BuildPresetMenu()
		{
			QualityMenuItem = new ToolStripMenuItem((string)GetBestQualityLabel());
			QualityMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(SaveQualityChoice);
			QualityMenuItem.DropDownOpening += new EventHandler(RefreshPresetChecks);

			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(StringTable.StringResources2.GetString(25258), typeof(CommonData).Assembly);

			foreach (Preset preset in presets.Presets)
			{
				string text = resources.GetString(preset.Name);

				ToolStripItem item = QualityMenuItem.DropDownItems.Add(
					string.IsNullOrEmpty(text) ? preset.Name : text);

				item.Tag = preset;
			}

			return QualityMenuItem;
		}

		private ToolStripMenuItem BuildSupportMenu()
		{
			SupportMenuItem = new ToolStripMenuItem(GetSupportMenuText());
			SupportMenuItem.Click += new EventHandler(OpenSupportPage);
			return SupportMenuItem;
		}

		/// <summary>
		/// Runs on DropDownOpening: clears every check, sets each item's Enabled state, then checks
		/// the item at the stored quality index.
		/// </summary>
		private void RefreshPresetChecks(object sender, EventArgs e)
		{
			foreach (ToolStripItem item in QualityMenuItem.DropDownItems)
			{
				(item as ToolStripMenuItem).Checked = false;

				// Items stay enabled for any other program ID. For this one ID, an item is enabled
				// when its preset has a nonzero VideoHeight or presetComboBox's selected index is
				// 0 or less. For example, a preset with VideoHeight 0 while index 2 is selected is
				// disabled.
				item.Enabled = Programs.GetProgramID(Id) != AlnoZa.Utils.Programs.ID.FreeYTVDownloaderClassic ||
					(item.Tag as Preset).VideoHeight != 0 || !(presetComboBox.SelectedIndex > 0);
			}

			int quality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());

			// A stored index of 3 with only 3 items fails this test and leaves nothing checked.
			if (QualityMenuItem.DropDownItems.Count > quality)
			{
				(QualityMenuItem.DropDownItems[quality] as ToolStripMenuItem).Checked = true;
			}
		}

		private void SaveQualityChoice(object sender, ToolStripItemClickedEventArgs e)
		{
			// Clicking the item that is already checked does nothing, so the preset is not
			// reapplied.
			if ((e.ClickedItem as ToolStripMenuItem).Checked) return;

			// Stores the clicked item's position rather than its label, so the setting relies on
			// menu order matching preset order.
			GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), QualityMenuItem.DropDownItems.IndexOf(e.ClickedItem));

			// The new value is saved before ApplyQualityPreset and CollectPendingItems run.
			ApplyQualityPreset();
			CollectPendingItems();
		}

		private void OpenHelpPage(object sender, EventArgs e)
		{
			String url;

			url = StringTable.StringResources2.GetString(25328);

			// A nonzero return from OpenUrlInBrowser counts as failure, and the URL is logged
			// between two resource strings.
			if (NetUtils.OpenUrlInBrowser(url) != 0)
			{
				Log.Error(StringTable.StringResources2.GetString(25404) + url + StringTable.StringResources2.GetString(25446));
				return;
			}
		}

		private void RunLogReportClick(object sender, EventArgs e)
		{
			Functions.RunLogReport();
		}

		private void LaunchSysReport(object sender, EventArgs e)
		{
			// Settings are saved and the log is flushed before the report tool is launched.
			SaveSettings();
			FlushLog();

			Functions.LaunchTool(Programs.ToolID.BRARENIASysReport, StringTable.StringResources2.GetString(25474), false);
		}

		private void CollectCompletedAndTag(object sender, EventArgs e)
		{
			IList<DliItem> completedItems;
			Thread tagThread;

			completedItems = new List<DliItem>();

			foreach (DliItem item in itemView.Items)
			{
				// A multi-item with sub-items contributes only its completed sub-items, never
				// itself; any other item counts when its own state is Completed.
				if (item.IsMultiItem && item.UserData != null && (item.UserData as DliItemInfo).SubItems.Count != 0)
				{
					foreach (DliItem subItem in (item.UserData as DliItemInfo).SubItems)
						if (subItem.State == DliItem.ItemState.Completed)
							completedItems.Add(subItem);

					continue;
				}

				if (item.State == DliItem.ItemState.Completed)
					completedItems.Add(item);
			}

			// When nothing is completed, no form or thread is created.
			if (completedItems.Count <= 0) return;

			gettingTagsForm = new GettingTagsForm(this);
			gettingTagsForm.IsAutoClosing = true;

			// The worker starts before ShowModal, which blocks until the form closes;
			// completedItems[0] exists because the list is non-empty at this point.
			tagThread = new Thread(new ParameterizedThreadStart(ScanDownloadItems));
			tagThread.Start(completedItems);

			gettingTagsForm.ShowModal(completedItems[0].Title);
		}
	}
}
