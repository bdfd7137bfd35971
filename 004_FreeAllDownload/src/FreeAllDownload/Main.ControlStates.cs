/*
 * Keeps the main form's controls in step with the download list and the preset choice.
 * RestoreActionSelection rebuilds the preset combo box through SetActionComboItems, restores a
 * valid selection and then calls ApplyQualityPreset for the first entry. UpdateButtonStates,
 * RefreshStartupState, UpdateMenuStates and UpdateEmptyState each scan itemView's items to decide
 * which buttons, menu items and panels are visible or enabled. The three methods that start with
 * an InvokeRequired check re-run themselves on the control's thread before touching any control.
 */
using System;
using System.Collections.Generic;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using BrareniaMain = AlnoZa.AppFx.BrareniaMain;
using ResourceManager = System.Resources.ResourceManager;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RestoreActionSelection()
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace(StringTable.StringResources2.GetString(3088));
            }

            // This program gets a freshly loaded preset list instead of the rebuild below, and
            // returns before the selection is read or the combo box is cleared.
            if (Programs.GetProgramID(Id) == Programs.ID.FreeInstagramDownload)
            {
                LoadPresetList();
                return;
            }

            // The selection is captured before Clear, because clearing the items resets
            // SelectedIndex.
            int selectedIndex = presetComboBox.SelectedIndex;

            new ResourceManager(StringTable.StringResources2.GetString(3138), typeof (CommonData).Assembly);

            presetComboBox.Items.Clear();

            // Only these four programs get a leading entry with a null preset and the
            // download-only text, so for them index 0 is that entry and the presets start at index
            // 1.
            if (Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic ||
                Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload ||
                Programs.GetProgramID(Id) == Programs.ID.FreeCoubDownload ||
                Programs.GetProgramID(Id) == Programs.ID.FreeAllDownload)
            {
                presetComboBox.Items.Add(new ComboBoxItem<Preset>(null, (string) GetDownloadOnlyText()));
            }

            SetActionComboItems(presets2.Presets);

            // With nothing selected before the rebuild, the persisted LastPresetIndex is used; its
            // fallback is read after Clear, so it is normally -1.
            if (selectedIndex == -1)
            {
                selectedIndex = GetProvider().@get<int>(Defs.PN.LastPresetIndex.ToString(), presetComboBox.SelectedIndex);
            }

            // The index is clamped to the rebuilt list: with no items it is -1, and -1 or a stale
            // index falls back to 0. For example, a saved 5 with three items gives 0.
            if (presetComboBox.Items.Count <= 0)
            {
                selectedIndex = -1;
            }
            else if (selectedIndex == -1 || selectedIndex > presetComboBox.Items.Count - 1)
            {
                selectedIndex = 0;
            }

            presetComboBox.SelectedIndex = selectedIndex;

            ApplyQualityPreset();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyQualityPreset()
        {
            Preset preset = null;

            // Only the first combo entry is rewritten here; any other selection leaves every item
            // as it is.
            if (presetComboBox.SelectedIndex != 0)
            {
                return;
            }

            if (Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic || Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload)
            {
                // A stored quality index is used only when it is in range. With five presets, 2
                // picks presets.Presets[2], while 7 or a negative value leaves preset null, so the
                // entry is reset to null rather than keeping an old value.
                int desiredQualityPresetIndex = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());

                if (desiredQualityPresetIndex >= 0)
                {
                    if (desiredQualityPresetIndex < GetPresetCount(presets.Presets))
                    {
                        preset = presets.Presets[desiredQualityPresetIndex];
                    }
                }

                (presetComboBox.Items[0] as ComboBoxItem<Preset>).Value = preset;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetActionComboItems(IList<Preset> presets)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("SetActionComboItems");
            }

            // The handler is detached while items are added and attached again afterwards, so
            // filling the list does not run it for each entry.
            presetComboBox.SelectedIndexChanged -= OnFormShown;

            ResourceManager rm = new ResourceManager("FreeAllDownload.Localizations.SSLVFDStrings", typeof (CommonData).Assembly);

            foreach (Preset p in presets)
            {
                // This raw key is the fallback label, shown when the resource has no text for the
                // key built below.
                string defaultString = String.Format("@{0}:{1}:{2}", "PR", p.Category, p.Name);

                // The lookup key depends only on the category and whether the name contains "MP3".
                // For example, Category "Audio" with Name "MP3 320" looks up "@PR:Audio:CV:0", and
                // with Name "HD" it looks up "@PR:Audio:MW:0".
                string i18NSuffix = p.Name.Contains("MP3") ? "CV:0" : "MW:0";
                string i18NKey = String.Format("@PR:{0}:{1}", p.Category, i18NSuffix);

                string i18NValue = rm.GetString(i18NKey);

                // Each item keeps its Preset as its value, so callers read the chosen preset from
                // the item rather than from its label.
                presetComboBox.Items.Add(new ComboBoxItem<Preset>(p, String.IsNullOrEmpty(i18NValue) ? defaultString : i18NValue));
            }

            presetComboBox.SelectedIndexChanged += OnFormShown;

            if (Log.IsTraceEnabled)
            {
                Log.Trace("SetActionComboItems: Done.");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateButtonStates()
        {
            if (InvokeRequired)
            {
                InvokeOnControl(this, new RefreshCallback(UpdateButtonStates));
                return;
            }

            // The whole state update runs while holding a lock on SelectedItem.
            lock (SelectedItem)
            {
                // The earlier Cancel visibility is kept so UpdateProgress can tell whether Cancel
                // has just been hidden or shown.
                bool cancelWasShown = IsControlShown(cancelButton);

                bool atLeastOneProcessableItem = false;
                bool atLeastOneActiveItem = false;
                bool atLeastOneOpeningItem = false;

                foreach (DliItem item in itemView.Items)
                {
                    if (CanProcessItem(item, false))
                    {
                        atLeastOneProcessableItem = true;
                    }

                    if (MediaDownloader.DownloadHelpers.IsItemActive(item))
                    {
                        atLeastOneActiveItem = true;
                    }

                    if (item.State == DliItem.ItemState.Opening)
                    {
                        atLeastOneOpeningItem = true;
                    }

                    // The scan stops early once all three flags are set, since no later item can
                    // change the outcome.
                    if (atLeastOneProcessableItem && atLeastOneActiveItem && atLeastOneOpeningItem)
                    {
                        break;
                    }
                }

                // Cancel is shown for any active item, or for an item still opening while IsBusy
                // is set. For example, a single Opening item with IsBusy false still shows
                // ActionButton.
                bool showCancel = atLeastOneActiveItem || (atLeastOneOpeningItem && IsBusy);

                if (showCancel)
                {
                    SetControlVisible(cancelButton, true);
                    // Cancel and ActionButton are toggled as a pair so exactly one of them is
                    // visible.
                    SetControlVisible(ActionButton, false);
                }
                else
                {
                    SetControlVisible(ActionButton, true);
                    SetControlVisible(cancelButton, false);
                }

                // ActionButton is enabled only when at least one item can be processed, whichever
                // of the two buttons ended up visible.
                SetControlEnabled(ActionButton, atLeastOneProcessableItem);

                // When ActionButton is shown no work is running, so the busy flag is cleared before
                // pending items are processed.
                if (IsControlShown(ActionButton))
                {
                    IsBusy = false;
                }

                // Pending items are cleared only when ActionButton is visible.
                if (IsControlShown(ActionButton))
                {
                    ClearDliCollection(PendingItems);
                }

                // The preset choice is locked while Cancel is visible, so it cannot be changed
                // while work is running.
                SetPresetComboEnabled(!IsControlShown(cancelButton));

                // The size estimate is sent to the extender each time the states are recomputed.
                m_pExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);

                UpdateProgress(cancelWasShown);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshStartupState()
        {
            if (InvokeRequired)
            {
                InvokeOnControl(this, new CompletionCallback(RefreshStartupState));
                return;
            }

            if (Log != null && Log.IsTraceEnabled)
            {
                Log.Trace(StringTable.StringResources2.GetString(3560));
            }

            // The enable state only matters while ActionButton is visible; otherwise it is left as
            // it is.
            if (!IsControlShown(ActionButton))
            {
                return;
            }

            // The button is enabled by the first item that can be processed, or by one that is
            // still opening but already has a title; if none qualifies, it is disabled after the
            // loop.
            foreach (DliItem item in itemView.Items)
            {
                if (CanProcessItem(item, false) || (item.State == DliItem.ItemState.Opening && !IsTextEmpty(item.Title)))
                {
                    SetControlEnabled(ActionButton, true);
                    return;
                }
            }

            SetControlEnabled(ActionButton, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateMenuStates()
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace(StringTable.StringResources2.GetString(3616));
            }

            bool atLeastOneDownloadingItem = false;
            bool atLeastOnePausedItem = false;

            foreach (DliItem item in itemView.Items)
            {
                // Enqueued and Processing items count as downloading, so Pause and Stop also apply
                // to work that is waiting or being post-processed.
                if (item.State == DliItem.ItemState.Downloading ||
                    item.State == DliItem.ItemState.Processing ||
                    item.State == DliItem.ItemState.Enqueued)
                {
                    atLeastOneDownloadingItem = true;
                }
                else if (item.State == DliItem.ItemState.Paused)
                {
                    atLeastOnePausedItem = true;
                }

                if (atLeastOneDownloadingItem && atLeastOnePausedItem)
                {
                    break;
                }
            }

            SetToolStripItemEnabled(PauseAllMenuItem, atLeastOneDownloadingItem);
            SetToolStripItemEnabled(StopAllMenuItem, atLeastOneDownloadingItem);
            SetToolStripItemEnabled(ResumeAllMenuItem, atLeastOnePausedItem);
            SetToolStripItemEnabled(ContinueAllMenuItem, atLeastOnePausedItem);

            // The flags are reset so the second pass reflects only the selected items, which drive
            // the per-selection menu entries.
            atLeastOneDownloadingItem = false;
            atLeastOnePausedItem = false;

            foreach (DliItem item in itemView.SelectedItems)
            {
                if (item.State == DliItem.ItemState.Downloading ||
                    item.State == DliItem.ItemState.Processing ||
                    item.State == DliItem.ItemState.Enqueued)
                {
                    atLeastOneDownloadingItem = true;
                }
                else if (item.State == DliItem.ItemState.Paused)
                {
                    atLeastOnePausedItem = true;
                }

                if (atLeastOneDownloadingItem && atLeastOnePausedItem)
                {
                    break;
                }
            }

            SetToolStripItemEnabled(PauseSelectedMenuItem, atLeastOneDownloadingItem);
            SetToolStripItemEnabled(ResumeSelectedMenuItem, atLeastOnePausedItem);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateEmptyState()
        {
            if (InvokeRequired)
            {
                InvokeOnControl(this, new SimpleCallback(UpdateEmptyState));
                return;
            }

            if (Log != null)
            {
                Log.Trace(StringTable.StringResources2.GetString(3698));
            }

            // The startup control is hidden before the overlay test below, so a non-empty list
            // never leaves it counted as shown.
            if (itemView.Items.Count != 0)
            {
                SetControlVisible(startupControl, false);
            }

            // The overlay appears only when the list is empty, the form is visible, the startup
            // control is hidden and any wait form is absent or not shown.
            SetControlVisible(overlayPanel,
                              itemView.Items.Count == 0 &&
                              IsControlVisible(this) &&
                              !IsControlShown(startupControl) &&
                              (waitForm == null || !IsControlShown(waitForm)));

            // Layout is refreshed after the visibility changes, so the sizes account for the
            // panels that were just shown or hidden.
            RefreshLayout();

            LayoutControls2();

            SetControlVisible(StatusLabel, itemView.Items.Count == 0 && IsControlVisible(this));
        }
    }
}
