/*
 * Keeps a list view of a playlist's sub-items in step with their DliItem models, and handles the
 * dialog that shows it. Each row is tagged with its DliItem, and the row is refreshed through that
 * item's field-updated event. The item-check events enforce which rows may change and push user
 * changes back into the model. The fields set by ShowDialog (currentItem, itemInfo, isRefreshing)
 * are read by the select-all, info label and search code. The search code filters sub-items by
 * title under a lock on itemInfo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.Presets;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FreeAllDownload
{
    public partial class PlaylistForm : AlnoZa.AppFx.LocalizableForm, IPlaylist
    {
        #region private functions

        /// <summary>
        /// Builds a four-column row: the title (or the URL when the title is empty), the duration,
        /// the estimated size and the state. A duration of 125 seconds shows as "00:02:05", and
        /// zero or less leaves the cell blank. Subscribing here is what later routes model changes
        /// to UpdateListViewItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ListViewItem CreateListViewItem(DliItem item)
        {
            ListViewItem lvi = new ListViewItem();
            lvi.Tag = item;
            lvi.Text = String.IsNullOrEmpty(item.Title) ? item.Url : item.Title;
            lvi.SubItems.Add(item.Duration > 0 ? TimeSpan.FromSeconds(item.Duration).ToString() : "");
            lvi.SubItems.Add(item.EstimatedSize);
            lvi.SubItems.Add(item.State.ToString());
            lvi.Checked = item.Checked;

            item.FieldUpdatedEventHandler += PlaylistItem_FieldUpdatedEventHandler;
            itemListView.Items.Add(lvi);
            return lvi;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlaylistItem_FieldUpdatedEventHandler(Object sender, FieldUpdatedEventArgs e)
        {
            UpdateListViewItem(sender as DliItem, e.FieldType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateListViewItem(DliItem it, DliItem.FieldType type)
        {
            // The id stays 0 when the item's UserData is not a DliItemInfo.
            ulong id = 0;
            string size;

            if (null != it.UserData as DliItemInfo)
            {
                id = (it.UserData as DliItemInfo).Id;
            }

            // Rows are matched by DliItemInfo.Id, not by reference, and rows whose tag carries no
            // DliItemInfo are skipped. Only the first matching row is updated, because of the
            // break after the switch.
            foreach (ListViewItem lvi in itemListView.Items)
            {
                DliItemInfo info = (lvi.Tag as DliItem).UserData as DliItemInfo;
                if (info == null || info.Id != id)
                {
                    continue;
                }

                // SubItems[0] is the row's own text, so the column indices here line up with the
                // order used in CreateListViewItem.
                switch (type)
                {
                    case DliItem.FieldType.Title:
                        lvi.SubItems[0].Text = String.IsNullOrEmpty(it.Title) ? it.Url : it.Title;
                        break;
                    case DliItem.FieldType.Duration:
                        lvi.SubItems[1].Text = it.Duration > 0 ? TimeSpan.FromSeconds(it.Duration).ToString() : "";
                        break;
                    case DliItem.FieldType.EstimatedSize:
                        lvi.SubItems[2].Text = it.EstimatedSize;
                        break;
                    case DliItem.FieldType.State:
                        {
                            size = it.State.ToString();

                            // For Downloading, the cast to int drops any fraction, so 42.7 shows
                            // as "Downloading : 42%". Converting and Processing append Progress
                            // uncast. Other states show the bare state name.
                            if (DliItem.ItemState.Downloading == it.State)
                            {
                                size = size + " : " + (int)it.Progress + "%";
                            }
                            else if ((DliItem.ItemState.Converting == it.State)
                                  || (DliItem.ItemState.Processing == it.State))
                            {
                                size = size + " : " + it.Progress + "%";
                            }
                            lvi.SubItems[3].Text = size;
                            break;
                        }
                    case DliItem.FieldType.Checked:

                        // The handler is detached while Checked is set in code, so the change does
                        // not run SetItemChecked and the select-all update again. Removing a fresh
                        // delegate works because delegates compare equal by target and method.
                        itemListView.ItemChecked -= new ItemCheckedEventHandler(OnItemChecked);
                        lvi.Checked = it.Checked;
                        itemListView.ItemChecked += new ItemCheckedEventHandler(OnItemChecked);

                        break;
                }
                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Runs after a row's check has changed. It copies the new value into the model, then
            // recomputes the select-all box.
            DliItem item = e.Item.Tag as DliItem;

            SetItemChecked(item, e.Item.Checked);
            UpdateSelectAllCheckState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Runs before a check changes. Setting NewValue back to CurrentValue cancels the
            // toggle for disabled items and for completed, cancelled or failed ones.
            DliItem item = itemListView.Items[e.Index].Tag as DliItem;
            if (item == null)
            {
                return;
            }

            if (!item.Enabled
                || (item.State == DliItem.ItemState.Completed)
                || (item.State == DliItem.ItemState.Cancelled)
                || (item.State == DliItem.ItemState.Failed))
            {
                e.NewValue = e.CurrentValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Only the title, duration and size columns sort; a click on the state column does
            // nothing.
            switch (e.Column)
            {
                case 0:
                    ApplySort(MediaFormatHelper.SortType.ByTitle);
                    break;

                case 1:
                    ApplySort(MediaFormatHelper.SortType.ByDuration);
                    break;

                case 2:
                    ApplySort(MediaFormatHelper.SortType.BySize);
                    break;

                default:
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DialogResult ShowDialog()
        {
            // This overload returns Ignore without showing the form, and the owner overload below
            // forwards to it.
            return DialogResult.Ignore;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DialogResult ShowDialog(DliItem item, string strOutputFolder, IList<Preset> presets, Preset convPreset = null)
        {
            // These fields are read later by UpdateVideosInfo, UpdateSearchResults and
            // UpdateSelectAllCheckState.
            currentItem = item;
            conversionPreset = convPreset;
            currentFilter = strOutputFolder;
            availablePresets = presets;

            itemInfo = currentItem.UserData as DliItemInfo;

            // The form is not shown for an item without a DliItemInfo or one that is not a
            // multi-item.
            if ((itemInfo == null) || (currentItem.IsMultiItem == false))
            {
                return DialogResult.Cancel;
            }

            // isRefreshing is later passed to UpdateEstimatedSize.
            isRefreshing = !itemInfo.FullDownloadMode;


            DialogResult dr = base.ShowDialog();
            // File-name indices are assigned after the modal dialog closes, whatever result it
            // returned.
            AssignFileNameIndices();

            return dr;
        }

        public bool Blind
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The property is write-only and only forwards to the playlist view.
                playlistView.Blind = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DialogResult ShowDialog(IWin32Window owner)
        {
            return ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSelectAllCheckState()
        {
            // Unchecked failed items are not counted as unchecked. So two checked items plus one
            // failed unchecked item give Checked, while one checked and one pending unchecked give
            // Indeterminate. An empty list gives Unchecked.
            bool hasUnchecked = false;
            bool hasChecked = false;
            foreach (DliItem it in itemInfo.SubItems)
            {
                if (it.Checked)
                {
                    hasChecked = true;
                }
                else if (it.State != DliItem.ItemState.Failed)
                {
                    hasUnchecked = true;
                }

                // Once both kinds are seen the result is Indeterminate, so the rest need not be
                // scanned.
                if (hasChecked && hasUnchecked)
                {
                    break;
                }
            }

            selectAllCheckBox.CheckState = (hasChecked && hasUnchecked)
                ? CheckState.Indeterminate
                : (hasChecked ? CheckState.Checked : CheckState.Unchecked);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableVideoItem(DliItem itemToDisable)
        {
            // Items that are not sub-items of the current playlist are left untouched.
            if (itemInfo.SubItems.Contains(itemToDisable))
            {
                itemToDisable.Enabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeItemStateToFailed(DliItem failedItem)
        {
            // Membership is tested against the view's items. The item is unchecked and disabled,
            // and its State is not changed here.
            if (playlistView.Items.Contains(failedItem))
            {
                failedItem.Checked = false;
                failedItem.Enabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<DliItem> GetSelectedVideoItems()
        {
            // For a playlist that is not large, the view's own selection is returned. Otherwise
            // the selection is rebuilt from the tags of the selected list-view rows.
            if (!HasLargePlaylist())
            {
                return playlistView.SelectedItems;
            }
            
            IList<DliItem> arrVideoItems = new List<DliItem>();

            foreach (ListViewItem lvi in itemListView.SelectedItems)
            {
                arrVideoItems.Add(lvi.Tag as DliItem);
            }
            return arrVideoItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatVideoFormatName(Preset preset)
        {
            string name;
            // An extension containing "mp3" is treated as audio and gets no "Video" suffix. The
            // description follows with no separator, so name "HD" and description "(720p)" give ",
            // HD Video(720p)".
            if (preset.Extension.Contains("mp3"))
            {
                name = preset.Name;
            }
            else
            {
                name = String.Concat(preset.Name, " ", "Video");
            }

            return String.Format(CultureInfo.CurrentCulture, ", {0}{1}", name, preset.Description);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateVideosInfo()
        {
            int index, checkedItem;

            // Layout is suspended while the size estimate and label change, and resumed at the
            // end.
            SuspendLayout();

            // The size estimate is left as it is for completed or cancelled items.
            if ((currentItem.State != DliItem.ItemState.Completed)
                && (currentItem.State != DliItem.ItemState.Cancelled))
            {
                MediaDownloader.DownloadHelpers.UpdateEstimatedSize(currentItem, isRefreshing);
            }

            index = itemInfo.SubItems.Count;

            // A null CheckedSubItems list counts as zero checked videos.
            if (itemInfo.CheckedSubItems != null)
            {
                checkedItem = itemInfo.CheckedSubItems.Count;
            }
            else
            {
                checkedItem = 0; ;
            }

            int numCheckedItems = checkedItem;

            // For 3 checked of 10 sub-items, the label reads "Videos: 3 of 10, size: " followed by
            // the item's estimated size.
            infoLabel.Text = String.Format(CultureInfo.CurrentCulture,
                "Videos: {0} of {2}, size: {4}{5}{6}",
                numCheckedItems, Environment.NewLine, index, Environment.NewLine, currentItem.EstimatedSize,
                Environment.NewLine, GetFreeSpaceText());

            ResumeLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSearchResults()
        {
            // If a search is already in progress, isDownloading is set; the loop checks that flag
            // after each item and stops on it.
            if (isFiltering)
            {
                isDownloading = true;
            }

            // The lock keeps the scan of SubItems exclusive against other code locking the same
            // itemInfo.
            lock (itemInfo)
            {
                List<DliItem> arrVideoItems = new List<DliItem>();

                isFiltering = true;

                foreach (DliItem item in itemInfo.SubItems)
                {
                    // The match keeps titles that contain the search text, compared in lower case;
                    // a title not yet known is empty.
                    if ((item.Title ?? String.Empty).ToLower().IndexOf(searchBox.Text.ToLower()) >= 0)
                    {
                        arrVideoItems.Add(item);
                        DisplayItemInView(item);
                    }

                    if (isDownloading)
                    {
                        break;
                    }
                }
                // The matches collected so far go to PopulateItems, even if the loop stopped
                // early.
                PopulateItems(arrVideoItems);
            }

            // Both flags are cleared on the way out, so the next call starts a fresh search.
            isFiltering = false;
            isDownloading = false;
        }

        /// <summary>
        /// A found item is put in the view at once; PopulateItems then lays out all found items.
        /// </summary>
        private void DisplayItemInView(DliItem item)
        {
            // The check keeps an item from being added to the view twice across repeated searches.
            if (!playlistView.Items.Contains(item))
            {
                playlistView.Items.Add(item);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnActivated(object sender, EventArgs e)
        {
            // Form activation is passed on to the playlist view.
            playlistView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectAllCheckBoxClick(object sender, EventArgs e)
        {
            // The box's new Checked value is applied to the items through SetItemsChecked.
            SetItemsChecked((sender as CheckBox).Checked, false);
        }
        #endregion
    }
}
