/*
 * Sets up the playlist window when it loads. It decides whether the current download item is still
 * running, configures the controls from that, and fills one of two views with the item's
 * sub-items: itemListView for large playlists, playlistView otherwise. Each sub-item's enabled and
 * checked flags are then set from its download state. The rest builds the per-video format context
 * menu and a shared "quality for all videos" preset menu. It also exposes a lock-free event whose
 * handlers are stored in refreshHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;


namespace FreeAllDownload {

	public partial class PlaylistForm : LocalizableForm, IPlaylist {

		/// <summary>
		/// An item counts as running unless it is Completed, Cancelled or Failed, or is still
		/// Opening and so locked.
		/// </summary>
		private bool IsItemRunning()
		{
			if (currentItem.State == DliItem.ItemState.Completed ||
				currentItem.State == DliItem.ItemState.Cancelled ||
				currentItem.State == DliItem.ItemState.Failed)
				return false;

			return !IsItemLocked(currentItem);
		}

		/// <summary>
		/// An item is locked while it is being opened (detected): its videos are not known yet.
		/// </summary>
		private bool IsItemLocked(DliItem item)
		{
			return item.State == DliItem.ItemState.Opening;
		}

		private void OnFormLoad(object obj0, EventArgs obj1)
		{
			// Stopped before any work, and it is not re-enabled anywhere in this method.
			refreshTimer.Enabled = false;

			bool running = IsItemRunning();

			// With null sub-items the method returns before touching any controls, so the check
			// below only adds the empty-list case.
			if (itemInfo.SubItems == null)
				return;

			UpdateControls(running);

			if (itemInfo.SubItems == null || itemInfo.SubItems.Count == 0) {
				// An empty playlist has nothing to select, so it is treated as not running, which
				// disables item checks further down.
				running = false;
				UpdateVideosInfo();
			} else {
				LoadItems(itemInfo.SubItems);
			}

			if (!running)
				EnableItemChecks(false);

			UpdateSelectAllCheckState();

			// The handler is attached only for the large-playlist view, and only after the items
			// have been loaded.
			if (HasLargePlaylist())
				itemListView.ItemChecked += new ItemCheckedEventHandler(OnItemChecked);
		}

		/// <summary>
		/// Fills window with just loaded items
		/// </summary>
		/// <param name="items"></param>
		private void LoadItems(IList<DliItem> items)
		{
			PopulateItems(items);
			UpdateVideosInfo();
		}

		private void PopulateItems(IList<DliItem> items)
		{
			logWriter.Debug(StringTable.StringResources2.GetString(39944));
			#region Making titles and refreshing list
			playlistView.Items.Clear();
			itemListView.Items.Clear();
			// Automatic refreshing is paused while items are added in bulk and switched back on
			// after the loop.
			playlistView.RefreshUpdateOnItemCountChanged = false;
			for (int i = 0; i < items.Count; ++i)
			{
				DliItem itm = items[i];

				if (!HasLargePlaylist())
				{
					playlistView.Items.Add(itm);

					// Repaints once when the first screenful is filled. With VisibleCount 10 this
					// happens at i = 9; with only 4 items it happens at i = 3, because that is the
					// last item and 3 < 10.
					if (i == playlistView.VisibleCount - 1 ||
						i == items.Count - 1 && i < playlistView.VisibleCount)
						playlistView.Refresh(true);
				}
				else
				{
					CreateListViewItem(itm);
					itemListView.Refresh();
				}

				UpdateItemState(itm);
				// Stops filling if the form was hidden or a dialog result was set during loading;
				// items already added stay in the views.
				if (!this.Visible || this.DialogResult == DialogResult.OK ||
					this.DialogResult == DialogResult.Cancel)
					return;
			}
			playlistView.RefreshUpdateOnItemCountChanged = true;

			playlistView.Refresh(true);
			itemListView.Refresh();
			logWriter.Debug(StringTable.StringResources2.GetString(39998));
			#endregion
		}

		private void UpdateItemState(DliItem obj0)
		{
			DliItemInfo iteminfo;

			// Items without item info keep their current flags.
			if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(obj0, out iteminfo))
				return;

			switch (obj0.State)
			{
				// Items in a terminal state are locked: failed or cancelled items are unchecked,
				// and completed items below are checked.
				case DliItem.ItemState.Failed:
				case DliItem.ItemState.Cancelled:
					obj0.Enabled = false;
					obj0.Checked = false;
					break;

				case DliItem.ItemState.Completed:
					obj0.Enabled = false;
					obj0.Checked = true;
					break;

				default:
					// Items in any other state can be toggled only while the current item is
					// running.
					obj0.Enabled = IsItemRunning();
					break;
			}
		}

		private string GetFreeSpaceText()
		{
			double freeSpace = 0;
			try {
				// Divided by 1024 three times, so 3221225472 becomes 3.
				freeSpace = FileUtils.GetFreeSpaceOnDriveEx(currentFilter) / 1024UL / 1024UL / 1024UL;
			} catch (Exception) {
				// Any exception produces the alternative message, formatted with no arguments.
				return string.Format(StringTable.StringResources2.GetString(40050), new object[0]);
			}
			return string.Format(StringTable.StringResources2.GetString(40062), freeSpace);
		}

		private void UpdateControls(bool e)
		{
			Text = currentItem.Title;
			// controlsEnabled is the inverse of the running flag, while UpdateQualityControls gets
			// the flag itself.
			controlsEnabled = !e;

			itemListView.Visible = HasLargePlaylist();
			playlistView.Visible = !HasLargePlaylist();

			UpdateQualityControls(e);
			UpdateVideosInfo();
			UpdateSelectAllCheckState();

			RefreshSelectedPresets();

			listViewMenuItem.Visible = propsProvider.getBool(Defs.PN.TagsEditingEnabled.ToString());
			helpMenuSeparator.Visible = propsProvider.getBool(Defs.PN.TagsEditingEnabled.ToString());

			CreateFormatsMenu();
			CreateShowAllFormatsMenuItem();
		}

		private void EnableItemChecks(bool boolV)
		{
			playlistView.SetChecksEnabled(boolV);
		}

		private void UpdateQualityControls(bool e)
		{
			selectAllCheckBox.Enabled = e;
			selectAllCheckBox.Visible = e;
			infoLabel.Visible = e;

			// The active view starts at the top when controlsEnabled is true, otherwise
			// fallbackPadding lower, and always stretches down to footerLabel.
			GetActiveView().Top = controlsEnabled ? 0 : fallbackPadding;
			GetActiveView().Height = footerLabel.Top - GetActiveView().Top;
		}

		private void SetControlsEnabled(bool e)
		{
			// Calling this with false sets controlsEnabled to true, disables checks and hides the
			// select-all controls.
			controlsEnabled = !e;
			EnableItemChecks(e);
			UpdateQualityControls(e);
		}

		public void DisableControls(ulong taskId)
		{
			// Only acts when the task id matches this form's item.
			if (itemInfo.Id == taskId)
				SetControlsEnabled(false);
		}

		public event VoidDelegate setDefaultFormatClick
		{
			add {
				// Lock-free update: combine with a snapshot and swap it in only if refreshHandler
				// is unchanged, retrying if another thread changed it first.
				VoidDelegate objSetHandler = refreshHandler;
				VoidDelegate objRefHandler;
				do {
					objRefHandler = objSetHandler;
					VoidDelegate objNewHandler = (VoidDelegate)Delegate.Combine(objRefHandler, value);
					objSetHandler = Interlocked.CompareExchange<VoidDelegate>(ref refreshHandler, objNewHandler, objRefHandler);
				} while (objSetHandler != (object)objRefHandler);
			}
			remove {
				VoidDelegate objSetHandler = refreshHandler;
				VoidDelegate objRefHandler;
				do {
					objRefHandler = objSetHandler;
					VoidDelegate objNewHandler = (VoidDelegate)Delegate.Remove(objRefHandler, value);
					objSetHandler = Interlocked.CompareExchange<VoidDelegate>(ref refreshHandler, objNewHandler, objRefHandler);
				} while (objSetHandler != (object)objRefHandler);
			}
		}

		private void BuildContextMenu(DliItem lvi)
		{
			DliItemInfo etvii;

			if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(lvi, out etvii))
				return;

			// The menu is shown only when the item has at least one stream definition.
			if (etvii.StreamDefs == null)
				return;

			if (etvii.StreamDefs.Count == 0)
				return;

			BuildFormatMenu(etvii);

			Point pt = playlistView.GetRowSpecialPoint(lvi);

			contextMenu.Show(pt);

			UpdateVideosInfo();
		}

		private void BuildFormatMenu(DliItemInfo e)
		{
			contextMenu.Items.Clear();
			contextMenu.Tag = e;

			VssHelpers.StreamDef curStreamDef = e.GetSelectedFormat();

			foreach (VssHelpers.StreamDef v in e.StreamDefs) {
				ToolStripMenuItem newMenuItem =
					new ToolStripMenuItem(VssHelpers.StreamDefToLongString(v, 0UL));
				// Every format entry calls OnContextMenuOpening and carries its StreamDef in Tag.
				newMenuItem.Click += new EventHandler(OnContextMenuOpening);
				newMenuItem.Tag = v;

				// The format currently selected for the item gets the check mark.
				if (curStreamDef.Equals(v))
				{
					newMenuItem.Checked = true;
				}

				contextMenu.Items.Add(newMenuItem);
			}

			contextMenu.Items.Add(new ToolStripSeparator());
			// The shared formatsMenu instance from CreateFormatsMenu is reused under each
			// per-video list.
			contextMenu.Items.Add(formatsMenu);
			contextMenu.Items.Add(new ToolStripSeparator());
			contextMenu.Items.Add(extraMenuItem);
		}

		private ToolStripMenuItem CreateFormatsMenu()
		{
			// A new menu replaces formatsMenu each time UpdateControls runs.
			formatsMenu = new ToolStripMenuItem(GetFormatsMenuTitle());

			formatsMenu.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnQualityItemClicked);
			formatsMenu.DropDownOpening += new EventHandler(UpdateCheckedFormat);

			ResourceManager resources = new ResourceManager(StringTable.StringResources2.GetString(40084),
				typeof(CommonData).Assembly);

			foreach (Preset objPreset in availablePresets) {
				string ret = resources.GetString(objPreset.Name);
				// Uses the localized preset name, or the raw Name when the lookup returns null or
				// empty.
				ToolStripItem newItem = formatsMenu.DropDownItems.Add(string.IsNullOrEmpty(ret) ? objPreset.Name : ret);
				newItem.Tag = objPreset;
			}

			return formatsMenu;
		}

		private string GetFormatsMenuTitle()
		{
			return "Quality for all videos";
		}

		private void UpdateCheckedFormat(object obj0, EventArgs obj1)
		{
			foreach (ToolStripItem o in formatsMenu.DropDownItems) {
				(o as ToolStripMenuItem).Checked = false;
			}

			// The stored quality is used as an index into the dropdown, which follows the order of
			// availablePresets; an index past the end leaves nothing checked.
			int desiredFormat = propsProvider.getInt(Defs.PN.DesiredVideoQuality.ToString());

			if (formatsMenu.DropDownItems.Count > desiredFormat)
				(formatsMenu.DropDownItems[desiredFormat] as ToolStripMenuItem).Checked = true;
		}
	}
}
