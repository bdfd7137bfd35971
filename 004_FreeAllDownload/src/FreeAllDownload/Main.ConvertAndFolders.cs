/*
 * Handles the main window's commands for editing tags, opening and choosing output folders,
 * showing statistics, owner-drawing the preset list, laying out controls, reporting overall
 * progress and opening the website. Tag editing runs in a fixed order: every selected item must
 * already be completed, the tags dialog collects and applies conversion data, and then a worker
 * thread writes the metadata for the chosen items. Folder commands read each item's output paths
 * from its DliItemInfo. When no item fits, they fall back to the configured output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;

using LocaleUtils = AlnoZa.Utils.LocaleUtils;
using NetUtils = AlnoZa.Utils.NetUtils;
using DliItem = AlnoZa.Utils.DliItem;
using DliItemInfo = AlnoZa.Utils.DliItemInfo;
using UIProgressState = AlnoZa.Utils.UIProgressState;
using TagsFormStateData = AlnoZa.Utils.TagsFormStateData;
using ConversionInfo = AlnoZa.Utils.ConversionInfo;
using ConversionItem = AlnoZa.Utils.ConversionItem;
using FileUtils = AlnoZa.Utils.FileUtils;
using BrareniaUrls = AlnoZa.Utils.BrareniaUrls;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertSelectedItems(object data)
		{
			Log.Debug(StringTable.StringResources2.N1mX7xnWqy(14918));
			IList<DliItem> items = data as IList<DliItem>;
			foreach (DliItem item in items)
			{
				if (item.IsMultiItem)
				{
					foreach (DliItem sitem in (item.UserData as DliItemInfo).SubItems)
					{
						ConversionItem ptItem = (sitem.UserData as DliItemInfo).ConvItem;
						if (ptItem != null)
						{
							WriteConversionMetadata(ptItem);
						}
					}
				}
				else
				{
					ConversionItem ptItem = (item.UserData as DliItemInfo).ConvItem;
					if (ptItem != null)
					{
						WriteConversionMetadata(ptItem);
					}
				}
			}
			Log.Debug("ConvertSelectedItems exiting...");
		}//end method

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnEditTagsClick(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Starting ConvertSelectedItems...");
			}

			// Tagging is allowed only if every selected item is Completed. The first item in any
			// other state stops the loop, and the user is told to wait. An empty selection leaves
			// this true, so the dialog still opens.
			bool execute_conversion = true;

			foreach (DliItem item in itemView.SelectedItems)
			{
				if (item.State == DliItem.ItemState.Completed)
				{
					continue;
				}

				execute_conversion = false;
				break;

			}

			if (!execute_conversion)
			{
				MessageBox.Show(AlnoZa.Resources.CommonData.BeAbleSetTagsAfterDownloadComplete, (string)GetInformationText(), MessageBoxButtons.OK);
				return;
			}

			IList<ConversionInfo> convs;
			TagsFormStateData defaultTag;
			TagsFormStateData tags;

			// defaultTag comes from the selection and seeds the dialog. The tags are applied to
			// convs before the thread starts, so the worker sees the edited values.
			convs = CollectConversionInfos(itemView.SelectedItems, out defaultTag);
			if (GetTagsForm().ShowModal(this, convs, out tags, defaultTag, true))
			{
				ApplyConversionInfos(convs, tags);
				// The conversion runs on a separate thread so the modal tags dialog closes and the
				// UI stays responsive; a copy of the selection is handed over, so changing
				// the selection while it runs does not change what the thread enumerates.
				Thread convert_thread = new Thread(new ParameterizedThreadStart(ConvertSelectedItems));
				convert_thread.Start(new List<DliItem>(itemView.SelectedItems));
			}
		}//end method

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOpenFolderClick(object sender, EventArgs e)
		{
			DliItem item;
			DliItemInfo info;
			string path = string.Empty;
			bool file_exists = false;

			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.N1mX7xnWqy(15066));
			}

			// With nothing selected, the configured output folder is opened.
			if (itemView.SelectedItems.Count == 0)
			{
				FileUtils.OpenDirectory(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
				return;
			}

			// Only the first selected item is used.
			item = itemView.SelectedItems[0];
			if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(item, out info))
			{
				return;
			}

			// The converted file is preferred, and the downloaded file is the fallback. If neither
			// exists, the folder branch below runs.
			path = info.OutputFileNameAfterConversion;
			if (!File.Exists(path))
			{
				path = info.OutputFileNameAfterDownloading;
			}

			file_exists = File.Exists(path);
			if (file_exists)
			{
				try
				{
					FileUtils.OpenContainingFolder(path);
				}
				catch (Exception ex)
				{
					Log.Error(StringTable.StringResources2.N1mX7xnWqy(15142) + path + StringTable.StringResources2.N1mX7xnWqy(15282) + ex.Message);
					// Marking the file as missing here sends a failed open to the same folder
					// fallback as an absent file.
					file_exists = false;
				}
			}

			if (!file_exists)
			{
				// The item's own folder is used if it still exists, otherwise the configured
				// default.
				string output_folder = Directory.Exists(info.OutputFolder)
					? info.OutputFolder
					: GetProvider().getString(Defs.PN.OutputFolder.ToString());
				FileUtils.OpenDirectory(output_folder);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBrowseFolderClick(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("btnOutputDir_Click entering...");
			}

			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

			// The dialog starts in the first selected item's folder, but only when that folder
			// exists.
			if (itemView.SelectedItems.Count > 0)
			{
				DliItemInfo info = itemView.SelectedItems[0].UserData as DliItemInfo;
				if (info != null && Directory.Exists(info.OutputFolder))
				{
					folderBrowserDialog.SelectedPath = info.OutputFolder;
				}
			}

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				// The chosen folder is applied to the whole selection, not only to the first item.
				SetOutputFolder(itemView.SelectedItems, folderBrowserDialog.SelectedPath);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnStatisticsClick(object sender, EventArgs e)
		{
			using (StatisticsForm frm = new StatisticsForm(this))
			{
				frm.ShowForm(GetDownloadStatistics());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDrawPresetItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			e.DrawFocusRectangle();

			// Row e.Index draws preset e.Index + 1, so row 0 shows Presets[1] and the entry at
			// index 0 never appears in this list.
			string text = string.Format(StringTable.StringResources2.N1mX7xnWqy(15376),
										StringTable.StringResources2.N1mX7xnWqy(15406),
										presets2.Presets[e.Index + 1].Category,
										presets2.Presets[e.Index + 1].Name);

			e.Graphics.DrawString(text, Font, new SolidBrush(GetControlTextColor()), e.Bounds);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lstFiles_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Every row of the owner-drawn list gets the same fixed height of 21 pixels.
			e.ItemHeight = 21;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFeedbackLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ShowPremiumOffer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void UpdateProgress(bool _aop_marker = false)
		{
			float fd = GetOverallProgress();
			int ci, cc;

			// Counts are computed only while a run is active (cancel button shown) and the overall
			// progress is non-negative. Otherwise the progress display is reset.
			if (cancelButton.Visible && fd >= 0f)
			{
				ci = 0;
				cc = 0;

				foreach (DliItem item in itemView.Items)
				{
					// Only items that are in progress or queued count toward the totals.
					if (!MediaDownloader.DownloadHelpers.IsItemInProgress(item) && !PendingItems.Contains(item))
					{
						continue;
					}

					if (item.IsMultiItem)
					{
						DliItemInfo info = item.UserData as DliItemInfo;
						if (info != null)
						{
							// A multi item counts each checked sub-item rather than itself. For
							// example, three checked sub-items with one Completed and one Failed,
							// plus one single item still downloading, give ci = 4 and cc = 2.
							ci += info.CheckedSubItems.Count;

							foreach (DliItem subItem in info.CheckedSubItems)
							{
								if (subItem.State == DliItem.ItemState.Completed || subItem.State == DliItem.ItemState.Failed)
								{
									cc++;
								}
							}
						}
					}
					else
					{
						ci++;
						// Failed items count as finished alongside Completed ones, so cc measures
						// items done, not items that succeeded.
						if (item.State == DliItem.ItemState.Completed || item.State == DliItem.ItemState.Failed)
						{
							cc++;
						}
					}
				}

				// A value above 100 leaves the display unchanged for this call.
				if (fd <= 100f)
				{
					displayProgress(fd, cc, ci);
				}
			}
			else
			{
				changeProgressState(UIProgressState.NoProgress);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetOutputFolder(IEnumerable<DliItem> items, string folder)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.N1mX7xnWqy(15430) + folder);
			}

			// A non-generic IEnumerable lets either the given items or the whole itemView.Items
			// collection be walked. Passing null targets every item in the view.
			System.Collections.IEnumerable targets = items;
			if (items == null)
			{
				targets = itemView.Items;
			}

			foreach (DliItem item in targets)
			{
				DownloadAsSinglefiles(item, folder);
			}

			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.N1mX7xnWqy(15502));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LayoutControls()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.N1mX7xnWqy(15566));
			}

			// With a DummyExtender, the saved action selection is restored locally. Otherwise the
			// extender is told the preset changed.
			if (m_pExtender is DummyExtender)
			{
				RestoreActionSelection();
			}
			else
			{
				m_pExtender.DoAction(Defs.ACT.OnPresetChanged, this, presets2, null, null);
			}

			cancelButton.Location = ActionButton.Location;
			// The icon buttons are right-aligned from the client width. The link sits 17 pixels
			// from the edge, Stop is 17 pixels left of it, and Play and Pause follow with 6-pixel
			// gaps.
			ProductLinkLabel.Left = ClientSize.Width - ProductLinkLabel.Width - 17;
			StopIconButton.Left = ProductLinkLabel.Left - StopIconButton.Width - 17;
			PlayIconButton.Left = StopIconButton.Left - PlayIconButton.Width - 6;
			PauseIconButton.Left = PlayIconButton.Left - PauseIconButton.Width - 6;
			DonateLinkLabel.Location = supportLink.Location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PauseProgress()
		{
			// Switches the progress display to the paused state.
			changeProgressState(UIProgressState.Paused);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string page = StringTable.StringResources2.N1mX7xnWqy(15668);

			// The culture segment is added only when the current culture is one the site supports.
			// The segment itself is built from the thread's UI culture name.
			if (LocaleUtils.CulturesSupportedOnSite.Contains(locMgr.CurrentCulture))
			{
				page = page + LocaleUtils.FormatBrareniaStringWithCultureID(StringTable.StringResources2.N1mX7xnWqy(15674), Thread.CurrentThread.CurrentUICulture.Name, false, 0, false);
			}

			string url = BrareniaUrls.CompanyWwwRoot + page + BrareniaUrls.FromBrareniaAppPart;

			// A non-zero result from OpenUrlInBrowser is treated as a failure and only logged. The
			// user is not notified.
			if (NetUtils.OpenUrlInBrowser(url) != 0)
			{
				Log.Error(StringTable.StringResources2.N1mX7xnWqy(15686) + url + StringTable.StringResources2.N1mX7xnWqy(15728));
			}
		}
	}
}
