/*
 * Handles the playlist's format, preset and sort menus. Choosing a quality entry stores its menu
 * position as the desired video quality and calls the refresh handler. Opening a menu entry tagged
 * with a stream definition changes one sub-item's chosen stream, along with its format text and
 * size, unless that sub-item is downloading, converting or paused. Sorting uses one lazily created
 * comparer under a lock on pendingState. It redraws the view from a sorted copy, then sorts
 * SubItems and CheckedSubItems in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.Presets;
using AlnoZa.Resources;
using DliItemSorting;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Subscribers are stored in closeActionClickHandler, so they are the handlers that
        /// OnShowAllFormatsItemClick invokes.
        /// </summary>
        public event TaskActionClickDelegate showAllFormatsClick
        {
            add { closeActionClickHandler += value; }
            remove { closeActionClickHandler -= value; }
        }

        /// <summary>
        /// A click on an already checked entry does nothing, and nothing is stored when no
        /// refreshHandler is set. The stored value is the entry's position in formatsMenu, so
        /// clicking the third entry stores 2.
        /// </summary>
        private void OnQualityItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if ((e.ClickedItem as ToolStripMenuItem).Checked)
                return;
            if (refreshHandler == null)
                return;
            propsProvider.set(Defs.PN.DesiredVideoQuality.ToString(), formatsMenu.DropDownItems.IndexOf(e.ClickedItem));
            refreshHandler();
        }

        /// <summary>
        /// Each call replaces the extraMenuItem field and attaches a new click handler to the new
        /// item.
        /// </summary>
        private ToolStripMenuItem CreateShowAllFormatsMenuItem()
        {
            extraMenuItem = new ToolStripMenuItem(Strings.PlaylistForm_columnPresets_Header);
            extraMenuItem.Click += new EventHandler(OnShowAllFormatsItemClick);
            return extraMenuItem;
        }

        /// <summary>
        /// Passes currentItem and the Id of the first selected row's DliItemInfo, so at least one
        /// row must be selected.
        /// </summary>
        private void OnShowAllFormatsItemClick(object sender, EventArgs e)
        {
            if (closeActionClickHandler != null)
                closeActionClickHandler(currentItem, (playlistView.SelectedItems[0].UserData as DliItemInfo).Id);
        }
        
        /// <summary>
        /// Does nothing unless contextMenu.Tag holds a DliItemInfo and the sender is a menu item
        /// whose Tag is a StreamDef. That definition's Id is then passed on as the chosen stream.
        /// </summary>
        private void OnContextMenuOpening(object sender, EventArgs e)
        {
            DliItemInfo info = contextMenu.Tag as DliItemInfo;
            ulong flags = 0;
            if (info == null)
                return;
            if (sender is ToolStripMenuItem)
            {
                if ((sender as ToolStripMenuItem).Tag != null)
                {
                    flags = ((sender as ToolStripMenuItem).Tag as VssHelpers.StreamDef).Id;
                    FillItemDetails(info, flags);
                }
            }
        }

        /// <summary>
        /// Returns true only when a sub-item with info.Id exists and its state is not Downloading,
        /// Converting or Paused.
        /// </summary>
        private bool CanModifyItem(DliItemInfo info, ulong id, out DliItem item)
        {
            if (!TryGetItem(info.Id, out item))
            {
                return false;
            }
            else if (item.State == DliItem.ItemState.Downloading)
            {
                return false;
            }
            else if (item.State == DliItem.ItemState.Converting)
            {
                return false;
            }
            else
            {
                return item.State != DliItem.ItemState.Paused;
            }
        }

        /// <summary>
        /// An id of 0 keeps the previous SelectedItemFileId, but the format and size strings are
        /// still rebuilt from the current selection.
        /// </summary>
        private void FillItemDetails(DliItemInfo info, ulong id)
        {
            DliItem item;

            if (CanModifyItem(info, id, out item))
            {
                if (id > 0)
                    info.SelectedItemFileId = id;
                item.SelectedFormat = VssHelpers.StreamDefToLongString(info.GetSelectedFormat(), 0);
                item.EstimatedSize = VssHelpers.GetStreamSizeStr(info.GetSelectedFormat(), 0);
            }
            // The duration refresh and UpdateVideosInfo run even when the item could not be
            // modified.
            currentItem.Duration = (int)itemInfo.SelectedVideosDuration;
            UpdateVideosInfo();
        }

        /// <summary>
        /// Searches SubItems in order and returns the first sub-item whose DliItemInfo has the
        /// given Id.
        /// </summary>
        private bool TryGetItem(ulong id, out DliItem item)
        {
            item = null;
            foreach (DliItem tmpItem in itemInfo.SubItems)
            {
                if ((tmpItem.UserData as DliItemInfo).Id == id)
                {
                    item = tmpItem;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first available preset is added whether or not it matches any stream. Later presets
        /// are added only if they match and are not already in presetList.
        /// </summary>
        private bool RefreshSelectedPresets()
        {
            presetList.Add(availablePresets[0]);
            foreach (Preset preset in availablePresets)
            {
                if (MatchesAnyStream(preset) && presetList.IndexOf(preset) < 0)
                {
                    presetList.Add(preset);
                }
            }
            return presetList.Count != 0;
        }

        /// <summary>
        /// A preset matches when any sub-item's stream has the video format mapped from the
        /// preset's extension and the DR standard mapped from its height. Sub-items without info or
        /// stream definitions are skipped.
        /// </summary>
        private bool MatchesAnyStream(Preset preset)
        {
            foreach (DliItem item in itemInfo.SubItems)
            {
                DliItemInfo info = item.UserData as DliItemInfo;
                if (info == null || info.StreamDefs == null)
                    continue;
                foreach (VssHelpers.StreamDef streamDef in info.StreamDefs)
                {
                    if (MediaFormatHelper.GetFormatByExt(preset.Extension) != streamDef.VideoFormat)
                        continue;
                    if (VssHelpers.GetDRStandard((uint)preset.VideoHeight) != streamDef.DRStandard)
                        continue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The comparer is created on first use and reused, so it keeps its sort type and order
        /// between calls.
        /// </summary>
        private DliItemComparer GetSortComparer()
        {
            if (playlistModel == null)
            {
                playlistModel = new DliItemComparer();
            }
            return playlistModel;
        }

        /// <summary>
        /// Checks the sort menu entry whose position equals the enum value. Choosing the same type
        /// again flips the order, while a new type or None resets it to Ascending. For example,
        /// choosing one type twice sorts ascending, then descending.
        /// </summary>
        private void ApplySort(MediaFormatHelper.SortType order)
        {
            foreach (ToolStripMenuItem menuItem in invertSelectionMenuItem.DropDownItems)
            {
                menuItem.Checked = invertSelectionMenuItem.DropDownItems.IndexOf(menuItem) == (int)order;
            }
            (currentItem.UserData as DliItemInfo).LastSortType = order;
            lock (pendingState)
            {
                if (GetSortComparer().GetSortType() != order || order == MediaFormatHelper.SortType.None)
                {
                    GetSortComparer().SetSortType(order);
                    GetSortComparer().SetSortOrder(SortOrder.Ascending);
                }
                else
                {
                    GetSortComparer().SetSortOrder(GetSortComparer().GetSortOrder() == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending);
                }
                logWriter.Debug("sort: " + order.ToString() + " order: " + GetSortComparer().GetSortOrder().ToString());
                // The view is filled from a sorted copy before the underlying lists are sorted in
                // place.
                List<DliItem> presortSubItems = CopySubItems();
                presortSubItems.Sort(GetSortComparer());
                PopulateItems(presortSubItems);
                itemInfo.SubItems.Sort(GetSortComparer());
                itemInfo.CheckedSubItems.Sort(GetSortComparer());
            }
        }

        /// <summary>
        /// Numbers only checked items, in SubItems order and starting at 0. For checked, unchecked,
        /// checked the indices are 0 and 1.
        /// </summary>
        private void AssignFileNameIndices()
        {
            int i = 0;
            foreach (DliItem item in itemInfo.SubItems)
            {
                if (!item.Checked)
                    continue;
                (item.UserData as DliItemInfo).IndexToAddToFileName = i++;
            }
        }

        /// <summary>
        /// The new list holds the same item references, so sorting it leaves SubItems' order
        /// unchanged.
        /// </summary>
        private List<DliItem> CopySubItems()
        {
            List<DliItem> list = new List<DliItem>();
            foreach (DliItem item in itemInfo.SubItems)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Restores the sort checkmarks from LastSortType and enables both download entries only
        /// when items are ready to download.
        /// </summary>
        private void OnDropDownOpening(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem menuItem in invertSelectionMenuItem.DropDownItems)
            {
                menuItem.Checked = invertSelectionMenuItem.DropDownItems.IndexOf(menuItem) == (int)(currentItem.UserData as DliItemInfo).LastSortType;
            }
            downloadSelectedMenuItem.Enabled = itemInfo.ItemsReadyToDownload;
            downloadAllMenuItem.Enabled = itemInfo.ItemsReadyToDownload;
        }
    }
}
