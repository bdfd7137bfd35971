/*
 * Builds the format-preset submenu from the presets that pass CanApplyPreset, and applies a
 * clicked preset to the selected items by its position in presets.Presets. The rest of the partial
 * class works around the item list. Some methods answer questions about the current selection.
 * Others turn URLs, typed in or taken from selected items, into AddUrls calls, reload the list
 * from the queue's temp file, or wipe every item from the view, the queue and the stored history
 * time. Everything shares itemView, downloadQueue and presets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Linq;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;

using MediaDownloader;
using PlaylistPersistence;


namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasUnqueuedSelection()
		{
			// The result turns true when a selected item is missing from downloadQueue.Items. Any
			// busy item returns false at once, even if an earlier item already set the result. An
			// empty selection gives false.
			bool result = false;

			foreach (DliItem item in itemView.SelectedItems)
			{
				if (item.IsBusy)
				{
					return false;
				}

				if (downloadQueue.Items.Contains(item) == false)
				{
					result = true;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool AllSelectedItemsReady()
		{
			// Returns true as soon as any one selected item is PreReady, Ready or Opening. An
			// empty selection gives false.
			foreach (DliItem item in itemView.SelectedItems)
			{
				switch (item.State)
				{
				case DliItem.ItemState.PreReady:
				case DliItem.ItemState.Ready:
				case DliItem.ItemState.Opening:
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RebuildPresetMenu()
		{
			// Clearing first means each rebuild starts from an empty submenu.
			FormatMenuItem.DropDownItems.Clear();

			List<Preset> formatPreset = new List<Preset>();

			foreach (Preset mPreset in presets.Presets)
			{
				if (!CanApplyPreset(mPreset))
				{
					continue;
				}

				// A preset listed twice in presets.Presets gets only one menu item.
				if (formatPreset.IndexOf(mPreset) != -1)
				{
					continue; 
				}

				formatPreset.Add(mPreset);

				var text = mPreset.Name;

				ToolStripMenuItem mi;
				CreatePresetMenuItem(text, out mi);
				// The Tag holds the preset so OnPresetMenuItemClick can get it back.
				mi.Tag = mPreset;
				mi.Click += OnPresetMenuItemClick;

				FormatMenuItem.DropDownItems.Add(mi);
			}

			// With no applicable preset the submenu is disabled.
			if (FormatMenuItem.DropDownItems.Count == 0)
			{
				FormatMenuItem.Enabled = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string FormatPresetLabel(object e)
		{
			string text;
			// The case-insensitive check also matches "FLV". For example, Name "HD" with extension
			// "flv" becomes "HD (H.264)", which is then formatted together with the description.
			if (String.Equals(((Preset)e).Extension, "flv", StringComparison.InvariantCultureIgnoreCase))
			{
				text = ((Preset)e).Name;
				text += " (H.264)";
			}
			else
			{
				text = ((Preset)e).Name;
			}

			return String.Format(StringTable.StringResources2.N1mX7xnWqy(13308), text, ((Preset)e).Description);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPresetMenuItemClick(object o, EventArgs e)
		{
			Preset preset = (o as ToolStripMenuItem).Tag as Preset;
			if (preset == null)
			{
				return;
			}

			// If the preset is no longer in the list, IndexOf gives -1 and ApplyPresetToItems does
			// nothing.
			int iIndex = presets.Presets.IndexOf(preset);

			ApplyPresetToItems(itemView.SelectedItems, iIndex);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyPresetToItems(IList<DliItem> items, int iIndex)
		{
			if (iIndex >= 0)
			{
				DliItemInfo itemItemInfo;
				foreach (DliItem mItem in items)
				{
					// Items that are in progress keep their current format.
					if (!DownloadHelpers.IsItemInProgress(mItem))
					{
						DownloadHelpers.AssignPresetToItem(presets.Presets, iIndex, mItem, GetProvider().getBool(PropertyNames.PreferMP4.ToString()));
						// For a multi item, the preset index also becomes the playlist default,
						// and the estimated size is recomputed.
						if (mItem.IsMultiItem && DownloadHelpers.TryGetItemInfo(mItem, out itemItemInfo))
						{
							itemItemInfo.DefaultFormatForPlaylist = iIndex;
							DownloadHelpers.UpdateEstimatedSize(mItem, false);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreatePresetMenuItem(string text, out ToolStripMenuItem menuItem)
		{
			menuItem = new ToolStripMenuItem();
			// Numbering starts at Count + 1 because the item is added only after it is created, so
			// the first item gets 1.
			menuItem.Name = String.Format(UPDATE_URL_STUB, FormatMenuItem.DropDownItems.Count + 1);
			menuItem.Size = new Size(164, 22);
			menuItem.Text = text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MatchesPreset(Preset preset, DliItemInfo itemInfo)
		{
			// Missing item info or an empty stream list never matches.
			if (itemInfo == null || itemInfo.StreamDefs == null || itemInfo.StreamDefs.Count == 0)
			{
				return false;
			}

			foreach (var mStreamDef in itemInfo.StreamDefs)
			{
				// A stream matches only when both the resolution standard derived from VideoHeight
				// and the format derived from the extension are equal.
				if (VssHelpers.GetDRStandard((uint)preset.VideoHeight) == mStreamDef.DRStandard &&
					MediaFormatHelper.GetFormatByExt(preset.Extension) == mStreamDef.VideoFormat)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartDownloadFromUrl(string url, bool showAd = false, bool checkVersion = false)
		{
			Log.Debug(StringTable.StringResources2.N1mX7xnWqy(13332) + url);

			// Only a non-empty extraction result reaches AddUrls.
			string urls = ExtractDownloadUrls(url);
			if (!String.IsNullOrEmpty(urls))
			{
				AddUrls(urls, showAd, checkVersion, true, false, false);
			}

			Log.Debug(StringTable.StringResources2.N1mX7xnWqy(13368));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshItemList(bool reloadItems = true)
		{
			if (Log.IsInfoEnabled)
			{
				Log.Info(StringTable.StringResources2.N1mX7xnWqy(13396));
			}

			downloadQueue.LoadTempFile();

			// Count-change refreshes are suppressed while DownloadNextListedUrl adds items, and a
			// single full Refresh(true) follows.
			itemView.RefreshUpdateOnItemCountChanged = false;
			if (reloadItems)
			{
				DownloadNextListedUrl();
			}
			itemView.RefreshUpdateOnItemCountChanged = true;

			itemView.Refresh(true);

			if (Log.IsInfoEnabled)
			{
				Log.Info(StringTable.StringResources2.N1mX7xnWqy(13430));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRemoveAllClicked(object sender, EventArgs e)
		{
			ClearAllItems();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearAllItems()
		{
			foreach (DliItem item in downloadQueue.Items)
			{
				// The state is reset for every queued item, including items not shown in the view.
				SetItemState(item, false);

				if (itemView.Items.IndexOf(item) < 0)
				{
					continue;
				}

				ClearThumbnailInFormatsFormIfNeed(item);
				itemView.Items.Remove(item, false);
				FinishedItems.Remove(item);
				PendingItems.Remove(item);
			}

			ClearDliList(downloadQueue.Items);

			foreach (DliItem item in downloadQueue.PendingItems)
			{
				SetItemState(item, false);
			}

			// The clear time is stored as ticks before ApplyHistoryClearInterval runs.
			GetProvider().set(PropertyNames.LastClearHistoryTme.ToString(), GetCurrentTime().Ticks);
			ApplyHistoryClearInterval();

			itemView.Refresh();

			// Resetting and then saving writes the emptied queue to storage.
			downloadQueue.Reset();
			downloadQueue.SaveItems(true);

			UpdateEmptyState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnContextMenuOpening(object sender, CancelEventArgs e)
		{
			// Selecting the row under the cursor first lets UpdateMenuState reflect the
			// right-clicked item.
			itemView.SelectItemAtPoint(WinApi.GetCursorPos());
			UpdateMenuState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMenuDropDownOpening(object sender, EventArgs e)
		{
			UpdateMenuStates();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAddSelectedAgainClick(object sender, EventArgs e)
		{
			if (itemView.SelectedItems.Count == 0)
			{
				return;
			}

			string urls = String.Empty;
			foreach (DliItem item in itemView.SelectedItems)
			{
				if (!String.IsNullOrEmpty(urls))
				{
					// A separator string is placed between URLs only, never before the first one.
					urls += StringTable.StringResources2.N1mX7xnWqy(13464);
				}
				urls += item.Url;
			}

			AddUrls(urls, false, false, false, false, false);
		}
	}
}
