/*
 * Handles the options dialog's control events. A list item check is copied onto the matching item
 * and then the reset handler runs. Checkbox and combo changes enable, disable or clear related
 * controls, Apply passes the work on, and the help action starts a shell process. The handlers
 * share only the form's controls, so each result depends on the state of those controls when the
 * event fires.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using StringTable;
namespace FreeAllDownload
{
	/// <summary>
	/// Summary description for OptionsForm.
	/// </summary>
	public partial class OptionsForm : OptionsFormBase
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnListItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Only the first list item also gates two checkboxes. Indexes 0 to 5 each mirror onto
            // one named item, and any other index changes nothing before the reset call.
            if (e.Item.Index == 0)
            {
                ShowOptionCheckBox.Enabled = e.Item.Checked;
                EnableCheckBox.Enabled = e.Item.Checked;
                FirstListItem.Checked = e.Item.Checked;
            }
            else if (e.Item.Index == 1)
            {
                ListItemMiddle.Checked = e.Item.Checked;
            }
            else if (e.Item.Index == 2)
            {
                ListItemSecondary.Checked = e.Item.Checked;
            }
            else if (e.Item.Index == 3)
            {
                FourthListItem.Checked = e.Item.Checked;
            }
            else if (e.Item.Index == 4)
            {
                FifthListItem.Checked = e.Item.Checked;
            }
            else if (e.Item.Index == 5)
            {
                ListItemLast.Checked = e.Item.Checked;
            }

            // Runs for every check change, whatever the index, including indexes with no mirror.
            OnResetSettingsClick(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnApplyClicked(object sender, EventArgs e)
        {
            ApplyCheckBoxSettings();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenHelpPage(object sender, EventArgs e)
        {
            try
            {
                // Both process arguments come from the resource lookup. With UseShellExecute the
                // shell resolves the target, and any exception from the start is discarded.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(StringResources2.N1mX7xnWqy(46914), StringResources2.N1mX7xnWqy(46934));
                processStartInfo.UseShellExecute = true;
                Process.Start(processStartInfo);
            }
            catch { }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLimitCheckChanged(object sender, EventArgs e)
        {
            SpacingUpDown.Enabled = EnableSubtitleCheck.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFormShown(object sender, EventArgs e)
        {
            UpdateDownloadPathLabel();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSourceComboChanged(object sender, EventArgs e)
        {
            // Enabled only when the last entry is selected: with 4 items, index 3 enables it. With
            // an empty list and no selection, -1 equals 0 - 1, so it is enabled then too.
            LastIndexCombo.Enabled = ProviderCombo.SelectedIndex == ProviderCombo.Items.Count - 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCheckBoxStates(object sender, EventArgs e)
        {
            // Clearing the tertiary box raises its own change, but the pair is then no longer both
            // checked, so the chain stops there.
            if (SecondaryCheckBox.Checked && TertiaryCheckBox.Checked)
            {
                TertiaryCheckBox.Checked = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSecondaryCheckBoxes(object sender, EventArgs e)
        {
            // Same rule with the roles swapped: here the secondary box is the one cleared.
            if (TertiaryCheckBox.Checked && SecondaryCheckBox.Checked)
            {
                SecondaryCheckBox.Checked = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStartupNoOp(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAuxiliaryNoOp(object sender, EventArgs e)
        {
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components stays null when the designer added none, so it is checked before
                // disposal.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
