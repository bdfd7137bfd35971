/*
 * Handles the options form's control events: key filtering for the path box, output-folder choice,
 * help and store links, linked check boxes, license activation and reordering of the preset list.
 * Activation reads the key and builds an ActivationData from it, two string-table values and a
 * disk serial number. It then hands that data to a worker thread, which calls
 * performRegistrationHandler and passes the result to AfterPerformRegistration. The xViRP3C8BI
 * flag is set before that thread starts and cleared when it ends, so clicks in between are
 * ignored. Both move handlers end by calling OnResetSettingsClick.
 */
using AlnoZa;
using AlnoZa.VideoFileToIPOD_EXTERN;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Presets;
 
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

using AlnoZa.Controls;
using PRM = AlnoZa.AppFxApi.Defs.PN;
using DWFGG = AlnoZa.dlhpr_extern.WebMediaFormatType;
using PSWBP = System.Runtime.InteropServices.UnmanagedType;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        #region Class functions

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void tbPath_KeyPress(object sender, KeyPressEventArgs e)
		{            
            #region Check for invalid path chars
            // Only characters with codes above 65 are looked up; lower codes always pass. Setting
            // Handled to true drops the keystroke, so a character found in FileNameInvalidChars
            // never reaches the text box.
            if (e.KeyChar > 65)
            {
                e.Handled = Defs.FileNameInvalidChars.IndexOf(e.KeyChar.ToString()) >= 0;
            }
            #endregion
		} // tbPath_KeyPress

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbChangeFileName_CheckedChanged(object sender, EventArgs e)
        {
        } // cbChangeFileName_CheckedChanged

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pbtnExRegAct_Click(object sender, System.EventArgs e)
        {
            ulong m_ulSysSerialNumber = 0;
            string strCustomerID;
            string strProgramVersion;
            string strKey;
            ActivationData activationData;

            strKey = (string)licenseKeyTextBox.Text;
            // An empty key returns before any flag is set or control disabled.
            if (string.IsNullOrEmpty(strKey))
            {
                return;
            }

            // Returns while an earlier activation is still running, because its thread has not yet
            // cleared xViRP3C8BI.
            if (xViRP3C8BI)
            {
                return;
            }

            // Set on the UI thread before the worker starts, so no second worker starts even if
            // the click arrives again before the thread runs.
            xViRP3C8BI = true;
            licenseKeyTextBox.Enabled = false;
            actionButton.Enabled = false;

            strCustomerID = StringTable.StringResources2.N1mX7xnWqy(46356);
            strProgramVersion = StringTable.StringResources2.N1mX7xnWqy(46364);
            // Passes the System folder path to GetDiskSerialNumber; the numeric result is sent as
            // a decimal string.
            m_ulSysSerialNumber = SysUtils.GetDiskSerialNumber(Environment.GetFolderPath(Environment.SpecialFolder.System));
            string strSysSerialNumber = m_ulSysSerialNumber.ToString();
            activationData = new ActivationData(strKey, strSysSerialNumber, "", strCustomerID, strProgramVersion, "", "");

            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // registration returns.
            Thread thActionInProgress = new Thread(new ParameterizedThreadStart(PerformRegistrationThreadFunction));
            thActionInProgress.Start(activationData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PerformRegistrationThreadFunction(object data)
        {
            // Data of any other type skips the whole body, including the clearing of xViRP3C8BI.
            if (data is ActivationData)
            {
                logger.Debug(StringTable.StringResources2.N1mX7xnWqy(46372));
                ActivationData activationData = data as ActivationData;

                // Default result used when performRegistrationHandler is null, so
                // AfterPerformRegistration still receives an object.
                ActivationResult activationResult = new ActivationResult();
                try
                {
                    if (performRegistrationHandler != null)
                    {
                        activationResult = performRegistrationHandler(activationData);
                    }
                }
                catch (SubscriptionMgrException exception)
                {
                    // A SubscriptionMgrException keeps its own SystemError and CustomError, while
                    // any other exception is reported as 100001 in both fields.
                    activationResult = new ActivationResult();
                    activationResult.ErrorCode = exception.SystemError;
                    activationResult.ExtendedErrorCode = exception.CustomError;
                    logger.Debug(StringTable.StringResources2.N1mX7xnWqy(46442) + exception.SystemError + StringTable.StringResources2.N1mX7xnWqy(46524) + exception.CustomError + StringTable.StringResources2.N1mX7xnWqy(46566) + exception.ToString());
                }
                catch (System.Exception exception)
                {
                    activationResult = new ActivationResult();
                    activationResult.ErrorCode = 100001;
                    activationResult.ExtendedErrorCode = 100001;
                    logger.Debug(StringTable.StringResources2.N1mX7xnWqy(46572) + exception.ToString());
                }
                // Cleared before the result is delivered, so new clicks are accepted even when the
                // handle check below fails.
                xViRP3C8BI = false;
                // Without a window handle, for example before the form is shown or after it is
                // destroyed, the result is not delivered.
                if (IsHandleCreated)
                {
                    AfterPerformRegistration(activationResult);
                }
                logger.Debug(StringTable.StringResources2.N1mX7xnWqy(46648));
            }
        }//private void PerformRegistrationThreadFunction(object data)
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnDefaultOutputFolder_Click(object sender, System.EventArgs e)
        {
            // parent must be a Main; otherwise the cast throws InvalidCastException.
            outputFolderTextBox.Text = ((Main)parent).GetDefaultOutputFolder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbTruncateFileNames_CheckedChanged(object sender, EventArgs e)
        {
            // Both controls follow EnableSubtitleCheck, whichever check box raised the event.
            SpacingUpDown.Enabled = EnableSubtitleCheck.Checked;
            sizeLabel.Enabled = EnableSubtitleCheck.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbSettings_CheckedChanged(object sender, EventArgs e)
        {
            ApplyCheckBoxSettings();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void pbtnBrowseOutputFolder_Click(object sender, System.EventArgs e)
		{
            // Only an existing folder seeds the dialog, so a typed but missing path is not handed
            // to it.
            if (Directory.Exists(outputFolderTextBox.Text))
            {
                folderBrowserDialog.SelectedPath = outputFolderTextBox.Text;
            }

            if ( folderBrowserDialog.ShowDialog() == DialogResult.OK )
            {
                // Cancel leaves the current folder unchanged.
                SetOutputFolder(folderBrowserDialog.SelectedPath);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pbtnAboutAti_Click(object sender, System.EventArgs e)
        {
            string strUrl = BrareniaUrls.AboutCuda;
            EGpuTranscoder eTestGpu;
            // A missing setting reads as 0; only kGpu_ATI switches to the ATI page, and every
            // other value keeps the CUDA page.
            eTestGpu = (EGpuTranscoder)provider.get<int>(PRM.TranscoderAvailableType.ToString(), 0);
            if (eTestGpu == EGpuTranscoder.kGpu_ATI)
            {
                strUrl = BrareniaUrls.AboutAti;
            }

            // A non-zero return from OpenUrlInBrowser counts as failure and is logged with the
            // URL.
            if (NetUtils.OpenUrlInBrowser(strUrl) != 0)
            {
                logger.Error(StringTable.StringResources2.N1mX7xnWqy(46720) + strUrl + StringTable.StringResources2.N1mX7xnWqy(46762));
                return;
            }
        }//		private void pbtnAboutAti_Click(object sender, System.EventArgs e)

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void linkLabelRating_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // LinkData goes through CIntSafe and is cast to LinkType; link types other than the
            // two below do nothing.
            LinkType eLinkType = (LinkType)AppUtils.CIntSafe(e.Link.LinkData);
            if (eLinkType == LinkType.BuySubscription)
            {
                if (NetUtils.OpenStoreUrl() != 0)
                {
                    logger.Error(StringTable.StringResources2.N1mX7xnWqy(46790));
                }
                return;
            }
            else if (eLinkType == LinkType.InstallToolbar)
            {
                // When installToolbarAction is unset the click does nothing.
                if (installToolbarAction != null)
                {
                    installToolbarAction();
                }
            }
        }//private void linkLabelRating_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)

		#region Social check logic

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void cbDownloadAndConv_CheckedChanged(object sender, EventArgs e)
		{
			// betaCheck drives both detail boxes to its own state.
			SetSocialCheckBoxesState(EnableOutlineCheck, betaCheck.Checked);
            SetSocialCheckBoxesState(EnableShadowCheck, betaCheck.Checked);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            // betaCheck becomes checked when either box is checked, and unchecked only when both
            // are clear.
            SetSocialCheckBoxesState(betaCheck, EnableOutlineCheck.Checked || EnableShadowCheck.Checked);
        }

        /// <summary>
        /// Sets the box without running its own handler, so the boxes do not set each other back.
        /// </summary>
        private void SetSocialCheckBoxesState(CheckBox checkBox, bool state)
        {
            // Detaching a freshly built delegate works because delegates with the same target and
            // method compare equal; any box other than betaCheck is treated as one of the two
            // detail boxes.
            EventHandler handler = checkBox == betaCheck ? new EventHandler(cbDownloadAndConv_CheckedChanged) : new EventHandler(cb_CheckedChanged);
            checkBox.CheckedChanged -= handler;
            checkBox.Checked = state;
            checkBox.CheckedChanged += handler;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pbbtnUp_Click(object sender, System.EventArgs e)
		{
			ListViewItem item;
			// Refuses when the first selected row is already at index 0; with nothing selected the
			// loop is skipped but settings still reset.
			if (PresetList.SelectedIndices.Count > 0 && PresetList.SelectedIndices[0] < 1)
			{
				PresetList.Focus();
				return;
			}

			PresetList.BeginUpdate();
			foreach (int curPos in PresetList.SelectedIndices)
			{
				// Each selected row swaps with the row above through clones; for example, a
				// selection at 2 puts that row at 1 and the old row 1 at 2, and selection and
				// focus follow the moved row.
				item = PresetList.Items[curPos].Clone() as ListViewItem;
				PresetList.Items[curPos] = PresetList.Items[curPos - 1].Clone() as ListViewItem;
				PresetList.Items[curPos - 1] = item;
				PresetList.Focus();
				PresetList.Items[curPos].Selected = false;
				PresetList.Items[curPos - 1].Focused = true;
				PresetList.Items[curPos - 1].Selected = true;
				PresetList.Items[curPos - 1].EnsureVisible();
			}
			PresetList.EndUpdate();
			// Runs after every click that passes the guard, including clicks with nothing
			// selected.
			OnResetSettingsClick(sender, e);
		} // pbbtnUp_Click

        [MethodImpl(MethodImplOptions.NoInlining)]
      	private void pbbtnDown_Click(object sender, System.EventArgs e)
		{		
			ListViewItem item;
			int count = PresetList.SelectedIndices.Count;
			// Refuses when the last selected row is already at the bottom; with 5 items, index 4
			// is above 3 and stops the move, while index 3 may move.
			if (count != 0 && PresetList.SelectedIndices[count - 1] > PresetList.Items.Count - 2)
			{
				PresetList.Focus();
				return;
			}

			PresetList.BeginUpdate();
			// Going bottom-up keeps a block together: with rows 2 and 3 selected, row 3 swaps with
			// 4 first, then row 2 swaps with the new 3, leaving the pair at 3 and 4.
			for (int i = count - 1; i >= 0; i--)
			{
				int curPos = PresetList.SelectedIndices[i];
				item = PresetList.Items[curPos].Clone() as ListViewItem;
				PresetList.Items[curPos] = PresetList.Items[curPos + 1].Clone() as ListViewItem;
				PresetList.Items[curPos + 1] = item;
				PresetList.Focus();
				PresetList.Items[curPos].Selected = false;
				PresetList.Items[curPos + 1].Focused = true;
				PresetList.Items[curPos + 1].Selected = true;
				PresetList.Items[curPos + 1].EnsureVisible();
			}
			PresetList.EndUpdate();
			OnResetSettingsClick(sender, e);
		} // pbbtnDown_Click
        #endregion
    }//public partial class OptionsForm : OptionsFormBase
}//namespace FreeAllDownload
