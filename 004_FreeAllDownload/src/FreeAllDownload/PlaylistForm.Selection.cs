/*
 * Checks and unchecks a playlist's sub-items, and handles row buttons, search and sort menu
 * events. Every check path goes through IsItemEligible, which returns true only for items that are
 * neither busy nor finished; for busy items it may call PlayAction and StartAction around a yes/no
 * question. After marks change, the bulk methods refresh the active view and then call
 * UpdateVideosInfo and UpdateSelectAllCheckState, so the totals and the select-all box follow the
 * new marks. UpdateCheckedState can cancel the whole current item when an uncheck leaves no
 * sub-item active but some completed.
 */
using AlnoZa.AdsHelper;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.YouTubeResources;
using AlnoZa.RockIdHelper;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using MediaDownloader;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		/// <summary>
		/// Inverts the mark of every eligible sub-item in itemInfo.SubItems, not only the
		/// highlighted rows.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ToggleSelectedItems(object sender, EventArgs e)
		{
			foreach (DliItem item in itemInfo.SubItems)
			{
				if (IsItemEligible(item))
				{
					item.Checked = !item.Checked;
				}
			}
			GetActiveView().Refresh();
			UpdateVideosInfo();
			UpdateSelectAllCheckState();
		}

		/// <summary>
		/// Walks playlistView.Items rather than itemInfo.SubItems and only sets marks to true;
		/// ineligible items keep whatever mark IsItemEligible gave them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckAllListItems(object sender, EventArgs e)
		{
			foreach (DliItem item in playlistView.Items)
			{
				if (IsItemEligible(item))
				{
					item.Checked = true;
				}
			}
			GetActiveView().Refresh();
			UpdateVideosInfo();
			UpdateSelectAllCheckState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetItemsChecked(bool isChecked, bool selectedOnly = false)
		{
			// The ItemChecked handler is detached while marks change, so OnItemChecked does not
			// fire once per item, and it is reattached after the refresh under the same visibility
			// test.
			if (itemListView.Visible)
			{
				itemListView.ItemChecked -= OnItemChecked;
			}
			IList<DliItem> items;
			// With selectedOnly true, only the rows from GetSelectedVideoItems are touched; with
			// false, every sub-item is.
			if (selectedOnly)
			{
				items = GetSelectedVideoItems();
			}
			else
			{
				items = itemInfo.SubItems;
			}
			foreach (DliItem item in items)
			{
				if (IsItemEligible(item))
				{
					item.Checked = isChecked;
				}
			}
			GetActiveView().Refresh();
			if (itemListView.Visible)
			{
				itemListView.ItemChecked += OnItemChecked;
			}
			UpdateVideosInfo();
			UpdateSelectAllCheckState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRowAction(object sender, Dl2View.RowActionEventArgs e)
		{
			DliItemInfo info;
			switch (e.ActionType)
			{
			case ListItemActionType.PauseButtonClicked:
				// The pause button calls PlayAction with the current item and this row's id; rows
				// without item info are ignored.
				if (DownloadHelpers.TryGetItemInfo(e.Item, out info) && PlayAction != null)
				{
					PlayAction(currentItem, info.Id);
				}
				break;
			case ListItemActionType.LearnMoreButtonClicked:
				if (ResetAction != null)
				{
					// ResetAction receives the row itself with a zero id, not the current item.
					ResetAction(e.Item, 0ul);
				}
				break;
			case ListItemActionType.FormatButtonClicked:
				BuildContextMenu(e.Item);
				break;
			case ListItemActionType.StartButtonClicked:
				if (DownloadHelpers.TryGetItemInfo(e.Item, out info))
				{
					StartAction(currentItem, info.Id);
				}
				break;
			case ListItemActionType.PlayButtonClicked:
				if (DownloadHelpers.TryGetItemInfo(e.Item, out info))
				{
					// Opens the converted output if that file exists; otherwise it falls back to
					// the downloaded file and hands the path to Process.Start.
					string fileName = info.OutputFileNameAfterConversion;
					if (!File.Exists(fileName))
					{
						fileName = info.OutputFileNameAfterDownloading;
					}
					Process.Start(fileName);
				}
				break;
			case ListItemActionType.CheckClicked:
				// e.Param carries the new check value as a boxed bool.
				SetItemChecked(e.Item, (bool)e.Param);
				UpdateSelectAllCheckState();
				break;
			case ListItemActionType.OutputFolderButtonClicked:
				OpenItemLocation(e.Item);
				break;
			}
		}

		/// <summary>
		/// Returns true only for items that have info and are not Downloading, Converting, Paused,
		/// Completed, Failed or Cancelled. For the three busy states it always returns false, but
		/// first calls PlayAction (unless paused) and asks the user. Yes unchecks the item; No
		/// calls StartAction (again unless paused) and checks it. Callers can therefore see the
		/// mark change even when the result is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsItemEligible(DliItem e)
		{
			DliItemInfo info;
			if (!DownloadHelpers.TryGetItemInfo(e, out info))
			{
				return false;
			}
			if (e.State == DliItem.ItemState.Downloading || e.State == DliItem.ItemState.Converting || e.State == DliItem.ItemState.Paused)
			{
				bool pausedItem = e.State == DliItem.ItemState.Paused;
				if (!pausedItem && PlayAction != null)
				{
					PlayAction(currentItem, info.Id);
				}
				// The message is built from a string-table entry with two format arguments, and
				// the answer decides the item's mark.
				string text = string.Format(StringTable.StringResources2.GetString(39824), TaskTools.GetWatchLaterPlaylist(), ApplicationInfo.ApplicationName);
				if (ShowQuestion(text))
				{
					e.Checked = false;
					return false;
				}
				if (!pausedItem && StartAction != null)
				{
					StartAction(currentItem, info.Id);
				}
				e.Checked = true;
				return false;
			}
			if (e.State == DliItem.ItemState.Completed || e.State == DliItem.ItemState.Failed || e.State == DliItem.ItemState.Cancelled)
			{
				return false;
			}
			return true;
		}

		private bool ShowQuestion(string text)
		{
			return MessageBox.Show(this, text, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetItemChecked(DliItem item, bool selected)
		{
			if (IsItemEligible(item))
			{
				item.Checked = selected;
				// A newly checked Ready item under a parent already in progress takes the parent's
				// state: Paused if the parent is paused, otherwise Waiting.
				if (item.State == DliItem.ItemState.Ready && item.Checked && currentItem.IsInProgress)
				{
					item.State = (currentItem.State == DliItem.ItemState.Paused) ? DliItem.ItemState.Paused : DliItem.ItemState.Waiting;
				}
			}
			// Runs even when the item was not eligible, so the duration and cancel checks follow
			// every click.
			UpdateCheckedState(selected);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCheckedState(bool selected)
		{
			currentItem.Duration = (int)itemInfo.SelectedVideosDuration;
			bool hasActiveItems = false;
			bool hasCompletedItems = false;
			// The loop stops early once it has seen both an in-progress and a completed sub-item,
			// since neither flag can change after that.
			foreach (DliItem item in itemInfo.SubItems)
			{
				if (item.IsInProgress)
				{
					hasActiveItems = true;
				}
				else if (item.State == DliItem.ItemState.Completed)
				{
					hasCompletedItems = true;
				}
				if (hasActiveItems && hasCompletedItems)
				{
					break;
				}
			}
			// Example: after an uncheck, with no sub-item in progress and one completed,
			// CancelAction gets the current item with id 0 and the controls are disabled. If any
			// sub-item is still in progress, nothing is cancelled.
			if (!hasActiveItems && !selected && hasCompletedItems)
			{
				if (CancelAction != null)
				{
					CancelAction(currentItem, 0ul);
				}
				SetControlsEnabled(false);
			}
			UpdateVideosInfo();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectAllButtonClick(object e, EventArgs m)
		{
			SetItemsChecked(true, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDeselectAllButtonClick(object e, EventArgs m)
		{
			SetItemsChecked(false, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectAllMenuClick(object e, EventArgs m)
		{
			SetItemsChecked(true, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDeselectAllMenuClick(object e, EventArgs m)
		{
			SetItemsChecked(false, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSearchTextChanged(object e, EventArgs m)
		{
			// Updates run under a lock on the search box object, so concurrent calls to this
			// handler wait for each other.
			lock (searchBox)
			{
				UpdateSearchResults();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSearchKeyPress(object e, KeyPressEventArgs m)
		{
			// Backspace only repaints the box; the results are not updated here.
			if (m.KeyChar == '\b')
			{
				searchBox.Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSortByIdClick(object sender, EventArgs e)
		{
			// Each sort menu item passes one MediaFormatHelper.SortType to ApplySort.
			ApplySort(MediaFormatHelper.SortType.ById);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSortByTitleClick(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.ByTitle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSortByDurationClick(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.ByDuration);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSortBySizeClick(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.BySize);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSortByUploadDateClick(object sender, EventArgs e)
		{
			ApplySort(MediaFormatHelper.SortType.ByUploadDate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectSelectedClick(object e, EventArgs m)
		{
			SetItemsChecked(true, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDeselectSelectedClick(object e, EventArgs m)
		{
			SetItemsChecked(false, true);
		}

		/// <summary>
		/// Returns at the first Failed sub-item, and returns false for an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasFailedItems()
		{
			foreach (DliItem item in itemInfo.SubItems)
			{
				if (item.State == DliItem.ItemState.Failed)
				{
					return true;
				}
			}
			return false;
		}
	}
}
