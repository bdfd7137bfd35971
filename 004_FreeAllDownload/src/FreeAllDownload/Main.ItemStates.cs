/*
 * Derives download-list item states and the main menu's enabled states from the items in itemView.
 * ApplyItemState folds a multi-item's sub-item states into one parent state, while UpdateProgress
 * and UpdateConversionProgress write Progress. Scan helpers over itemView.Items or SelectedItems
 * feed UpdateMenuState, which turns menu entries on or off. ResumeQueuedItems calls PauseProgress
 * once nothing is running unpaused, and CollectPendingItems hands every unfinished item to
 * ApplyPresetToItems.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
		#region Events

		/// <summary>
		/// Does nothing unless item info is found, and only changes multi-items. For those, any
		/// Completed sub-item makes the parent Completed, otherwise any Failed one makes it Failed,
		/// and otherwise it is Cancelled. Sub-items still waiting are cancelled along the way.
		/// Example: sub-items Completed, Failed and Ready give a cancelled Ready sub-item and a
		/// Completed parent, and the failure status is not copied.
		/// </summary>
		private void ApplyItemState(DliItem e)
		{
			if (Log.IsDebugEnabled) Log.Debug("Start downloading");
			DliItemInfo diInfo;
			if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(e, out diInfo)) return;

			if (e.IsMultiItem == true)
			{
				bool isCompleted = false;
				bool isFailed = false;
				string status = "";
				foreach (DliItem subItem in diInfo.SubItems)
				{
					if (subItem.State == DliItem.ItemState.Completed)
					{
						isCompleted = true;
					}
					else if (subItem.State == DliItem.ItemState.Ready ||
						subItem.State == DliItem.ItemState.PreReady ||
						subItem.State == DliItem.ItemState.Opening)
					{
						(subItem.UserData as DliItemInfo).StreamDefs = null;
						// A waiting sub-item has its stream definitions cleared and gets a date
						// stamp before it is marked Cancelled.
						StampDownloadDate(subItem);
						subItem.State = DliItem.ItemState.Cancelled;
					}
					else if (subItem.State == DliItem.ItemState.Failed)
					{
						// With several failed sub-items, the last one's error, message and status
						// win.
						diInfo.LastError = (subItem.UserData as DliItemInfo).LastError;
						diInfo.LastErrorMessage = (subItem.UserData as DliItemInfo).LastErrorMessage;
						status = subItem.Status;
						isFailed = true;
					}
				}
				// The failure text replaces the parent status only when no sub-item completed.
				if (!isCompleted && isFailed)
					e.Status = status;

				if (isCompleted)
					e.State = DliItem.ItemState.Completed;
				else if (isFailed)
					e.State = DliItem.ItemState.Failed;
				else
					e.State = DliItem.ItemState.Cancelled;

				if (isCompleted)
					StampDownloadDate(e);
			}
			if (Log.IsDebugEnabled) Log.Debug("Start downloading END");

		}

		/// <summary>
		/// Set progress for an item that is downloading, converting or processing
		/// </summary>
		/// <param name="downloadedPartPercent">Part of downloading of current files in percents</param>
		private void UpdateProgress(DliItem e, float downloadedPartPercent, bool isSetMultiItemProgress = false)
		{
			// Progress is written in the Downloading, Converting and Processing states. In the
			// Opening state it is written only for a multi-item, and only when
			// isSetMultiItemProgress is false.
			if (e.State != DliItem.ItemState.Downloading &&
				e.State != DliItem.ItemState.Converting &&
				e.State != DliItem.ItemState.Processing)
			{
				if (e.State != DliItem.ItemState.Opening) return;
				if (!e.IsMultiItem || isSetMultiItemProgress) return;
			}

			// Floored at 1, so 0.4 becomes 1 and 37.5 stays 37.5.
			e.Progress = (downloadedPartPercent > 1 ? downloadedPartPercent : 1);
		}

		private void UpdateConversionProgress(DliItem e)
		{
			if (e.IsMultiItem)
			{
				// The combined percent depends on the ConversionNeeded setting. Progress clamps
				// negative values to 0, but Status appends the raw value.
				float allPercent = MediaDownloader.DownloadHelpers.GetProgressPercent(e, GetProvider().getBool(PropertyNames.ConversionNeeded.ToString()));
				e.Progress = (allPercent > 0 ? allPercent : 0);
				e.Status = "downloading" + allPercent;
			}
		}

		/// <summary>
		/// Returns at the first item that is active and not paused. PauseProgress runs only when no
		/// such item exists, including when the list is empty.
		/// </summary>
		void ResumeQueuedItems()
        {
			foreach (DliItem e in itemView.Items)
			{
				if (MediaDownloader.DownloadHelpers.IsItemActive(e) && e.State != DliItem.ItemState.Paused)
					return;
			}
			PauseProgress();
		}

        /// <summary>
        /// Gathers every item not in the Cancelled, Completed or Failed state, in list order.
        /// </summary>
        void CollectPendingItems()
		{
			List<DliItem> files = new List<DliItem>();
			foreach (DliItem dli in itemView.Items)
			{
				if (dli.State != DliItem.ItemState.Cancelled &&
					dli.State != DliItem.ItemState.Completed &&
					dli.State != DliItem.ItemState.Failed)
					files.Add(dli);
			}
			// The int read from the DesiredVideoQuality setting is what gets logged and passed as
			// the second argument.
			int conversionCount = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
			if (Log.IsDebugEnabled) Log.Debug("resume, work conversions count: " + conversionCount);

			ApplyPresetToItems(files, conversionCount);
		}

        /// <summary>
        /// Selected items already in downloadQueue are skipped. A skipped-in-order scan returns
        /// false at the first unqueued item without info, and true at the first match, checking
        /// sub-items for a multi-item and the item itself otherwise. An empty selection gives
        /// false.
        /// </summary>
        private bool CanApplyPreset(Preset param)
        {
            foreach (DliItem di in itemView.SelectedItems)
            {
                if (downloadQueue.Items.Contains(di))
                    continue;

                DliItemInfo itemInfo;
                if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(di, out itemInfo))
                    return false;

                if (di.IsMultiItem && itemInfo.SubItems != null)
                {
                    foreach (DliItem dli in itemInfo.SubItems)
                    {
                        DliItemInfo subInfo;
                        if (MediaDownloader.DownloadHelpers.TryGetItemInfo(dli, out subInfo))
                        {
                            if (MatchesPreset(param, subInfo))
                                return true;
                        }
                    }
                }
                else
                {
                    if (MatchesPreset(param, itemInfo))
                        return true;
                }
            }
            return false;
        }
        
		/// <summary>
		/// A multi-item counts as failed only through its sub-items, never through its own state.
		/// </summary>
		private bool HasFailedItems()
        {
            foreach (DliItem e in itemView.Items)
            {
                if (e.IsMultiItem)
                {
                    DliItemInfo diInfo = e.UserData as DliItemInfo;
                    if (diInfo != null && diInfo.SubItems != null)
                    {
                        foreach (DliItem dli in diInfo.SubItems)
                        {
                            if (dli.State == DliItem.ItemState.Failed)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (e.State == DliItem.ItemState.Failed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		private void UpdateMenuState()
        {
			int selectedItemsCount = itemView.SelectedItems.Count;

			CopyLinksMenuItem.Enabled = PasteButton.Enabled;
			RemoveUnfinishedMenuItem.Enabled = HasActiveItems();
			OpenFolderMenuItem.Enabled = selectedItemsCount > 0;
			ItemOutputFolderMenuItem.Enabled = selectedItemsCount > 0;
			// Retrying is blocked while a session runs, even when failed items exist.
			RetryFailedMenuItem.Enabled = HasFailedItems() && !IsSessionRunning;
			RemoveMenuItem.Enabled = selectedItemsCount > 0;
			OpenInBrowserMenuItem.Enabled = selectedItemsCount > 0;
			RenameMenuItem.Enabled = selectedItemsCount > 0;
			CopyTitlesMenuItem.Enabled = selectedItemsCount > 0;
			EditTagsMenuItem.Enabled = EditTagsMenuItem.Available && selectedItemsCount > 0;

			bool ready = false;
			// Play is shown only for a single selected, Completed item whose output name has an
			// extension. The icon is set by the video-format check whether or not the item is
			// completed.
			if (selectedItemsCount == 1)
			{
				DliItemInfo curInfo = itemView.SelectedItems[0].UserData as DliItemInfo;
				if (curInfo != null && !string.IsNullOrEmpty(Path.GetExtension(curInfo.OutputFileNameAfterDownloading)))
				{
					ready = itemView.SelectedItems[0].State == DliItem.ItemState.Completed;
					if (VideoDefs.IsVideoFormat(curInfo.OutputFileNameAfterDownloading))
						PlayMenuItem.Image = Properties.Resources.PlayVideo;
					else
						PlayMenuItem.Image = Properties.Resources.PlayAudio;
				}
			}
			PlayMenuItem.Visible = ready;

			DetectAgainMenuItem.Enabled = AllSelectedItemsReady();
			FormatMenuItem.Enabled = HasUnqueuedSelection();
			// The preset menu is rebuilt only while Format is enabled.
			if (FormatMenuItem.Enabled)
				RebuildPresetMenu();

			StartMenuItem.Enabled = AnySelectedReady();
		}

		/// <summary>
		/// Multi-items never count here. Only a plain item in the Ready state enables Start.
		/// </summary>
		private bool AnySelectedReady()
        {
            foreach (DliItem e in itemView.SelectedItems)
            {
                if (e.IsMultiItem == false)
                {
                    if (e.State == DliItem.ItemState.Ready)
                        return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Uses the same unfinished test as CollectPendingItems, so Remove Unfinished is enabled
		/// whenever any item is neither Cancelled, Completed nor Failed.
		/// </summary>
		private bool HasActiveItems()
        {
			foreach (DliItem e in itemView.Items)
			{
				if ((e.State != DliItem.ItemState.Cancelled && e.State != DliItem.ItemState.Completed && e.State != DliItem.ItemState.Failed))
				{
					return true;
				}
			}
            return false;
        }

		#endregion
	}
}
