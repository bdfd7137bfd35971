/*
 * Handles the main form's link clicks and warning dialogs. It asks before removing items while a
 * download is live, and it builds a five-label instruction dialog sized to its widest text. It
 * also opens support and other URLs in the browser, points the options form at proxy settings, and
 * starts a bundled executable. The dialog's OK button runs three steps in order: open the
 * selection in the browser, release resources, then show the proxy options. A nonzero result from
 * NetUtils.OpenUrlInBrowser is treated as failure and logged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using AlnoZa.VideoUtils;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.AppFx;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Controls;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
    {
        #region Methods

        /// <summary>
        /// Returns false only when some item is live-downloading and the user does not answer Yes.
        /// Otherwise it returns true. With no items or no live download, no prompt appears. When
        /// the user confirms, ClearDownloads(null) runs before returning true.
        /// </summary>
        private bool ConfirmAndRemoveItems()
        {
            bool bCancel = false;
            String strMsg = "";
            foreach (DliItem item in itemView.Items)
            {
                if (item.IsLiveDownloading())
                {
                    bCancel = true;
					// One live item is enough to require the prompt, so the scan stops at the
					// first.
					break;
				}
			}
			if (bCancel)
			{
				strMsg = AlnoZa.Resources.Strings.GetString("TEXT_WILL_BE_CANCELED_WARNING");
				DialogResult dialRes = MessageBoxEx.Show(this, strMsg, AlnoZa.Resources.Strings.GetString("ProductName"), 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				// Any answer other than Yes, including closing the box, leaves the downloads
				// untouched.
				if (dialRes != DialogResult.Yes)
					return false;
				ClearDownloads(null);
			}
			return true;
		}
		/// <summary>
		/// Five labels are stacked at x=12 with y values 15, 41, 67, 93 and 125. The first four are
		/// numbered steps and the last is a thank-you line.
		/// </summary>
		private void ShowOedWarningMsg()
        {
            List<Control> vControlsList = new List<Control>();
            float fWidth = 0.0f;
            SizeF szLbl = new SizeF();
            System.Windows.Forms.Label lblFirstSteps = new System.Windows.Forms.Label();
            lblFirstSteps.AutoSize = true;
            lblFirstSteps.Location = new System.Drawing.Point(12, 15);
            lblFirstSteps.Name = "lblFirstSteps";
            lblFirstSteps.Size = new System.Drawing.Size(353, 17);
            lblFirstSteps.TabStop = true;
            lblFirstSteps.Text = String.Format(@"1. {0}", AlnoZa.Resources.Strings.GetString("TEXT_OPEN_VK_CONTEXT_MENU"));
            vControlsList.Add(lblFirstSteps);
            // fWidth holds the widest measured text so far; the later labels fold into it through
            // Math.Max.
            szLbl = GetGraphics().MeasureString(lblFirstSteps.Text, lblFirstSteps.Font);
            fWidth = szLbl.Width;
            System.Windows.Forms.Label lblSecondStep = new System.Windows.Forms.Label();
            lblSecondStep.AutoSize = true;
            lblSecondStep.Location = new System.Drawing.Point(12, 41);
            lblSecondStep.Name = "lblSecondStep";
            lblSecondStep.Size = new System.Drawing.Size(389, 17);
            lblSecondStep.TabStop = true;
            lblSecondStep.Text = String.Format(@"2. {0}", AlnoZa.Resources.Strings.GetString("TEXT_SELECT_FOR_DOWNLOADING"));
            vControlsList.Add(lblSecondStep);
            szLbl = GetGraphics().MeasureString(lblSecondStep.Text, lblSecondStep.Font);
            fWidth = Math.Max(fWidth, szLbl.Width);
			System.Windows.Forms.Label lblThirdStep = new System.Windows.Forms.Label();
			lblThirdStep.AutoSize = true;
            lblThirdStep.Location = new System.Drawing.Point(12, 67);
            lblThirdStep.Name = "lblThirdStep";
            lblThirdStep.Size = new System.Drawing.Size(388, 13);
            lblThirdStep.TabStop = true;
			lblThirdStep.Text = String.Format(@"3. {0}", AlnoZa.Resources.Strings.GetString("TEXT_USE_DISPLAY_LINK"));
			vControlsList.Add(lblThirdStep);
			szLbl = GetGraphics().MeasureString(lblThirdStep.Text, lblThirdStep.Font);
			fWidth = Math.Max(fWidth, szLbl.Width);
            System.Windows.Forms.Label lblProxyOptions = new System.Windows.Forms.Label();
            lblProxyOptions.AutoSize = true;
            lblProxyOptions.Location = new System.Drawing.Point(12, 93);
            lblProxyOptions.Name = "lblProxyOptions";
            lblProxyOptions.Size = new System.Drawing.Size(420, 17);
            lblProxyOptions.TabStop = true;
            lblProxyOptions.Text = String.Format(@"4. {0}", AlnoZa.Resources.Strings.GetString("TEXT_CHANGE_PROXY_SETTINGS"));
            vControlsList.Add(lblProxyOptions);
            szLbl = GetGraphics().MeasureString(lblProxyOptions.Text, lblProxyOptions.Font);
            fWidth = Math.Max(fWidth, szLbl.Width);
            System.Windows.Forms.Label lblThanks = new System.Windows.Forms.Label();
            lblThanks.AutoSize = true;
            lblThanks.Location = new System.Drawing.Point(12, 125);
            lblThanks.Name = "lblThanks";
            lblThanks.Size = new System.Drawing.Size(420, 17);
            lblThanks.TabStop = true;
            lblThanks.Text = AlnoZa.Resources.Strings.GetString("TEXT_WARNING_THANKS");
            vControlsList.Add(lblThanks);
            szLbl = GetGraphics().MeasureString(lblThanks.Text, lblThanks.Font);
            fWidth = Math.Max(fWidth, szLbl.Width);
            CommonLinkedMsgBox form = new CommonLinkedMsgBox(this);
            // The width is the widest text plus 50 pixels, and the cast truncates. For example, a
            // longest label of 400.6 gives 400 + 50 = 450. The height is fixed at 235.
            form.Size = new System.Drawing.Size((int)fWidth + 50, 235);
            form.Text = AlnoZa.Resources.Strings.GetString("ProductName");
            // The handler is attached before Show, so the OK click reaches OnOkClicked.
            form.onBtnOkClicked += new EventHandler(OnOkClicked);
            form.Show(vControlsList, CommonLinkedMsgBox.Buttons.OkLater);
        }
        /// <summary>
        /// Runs the OK sequence in a fixed order: open the selection in the browser, release
        /// resources, then show the proxy options form.
        /// </summary>
        private void OnOkClicked(Object sender, EventArgs e)
        {
            OpenSelectedInBrowser(sender, e);
            ReleaseResources();
            ShowProxyOptionsForm();
		}
		/// <summary>
		/// Same as the OK path but without opening the selection in the browser.
		/// </summary>
		private void OnProxyClick(Object sender, EventArgs e)
		{
			ReleaseResources();
			ShowProxyOptionsForm();
		}
		void OnSupportLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
		{
			string strLink = BrareniaUrls.SupportUrl;
			// A nonzero return counts as failure and is logged with the URL and the calling
			// method's name.
			if (NetUtils.OpenUrlInBrowser(strLink) != 0)
				Log.Error(AlnoZa.VideoUtils.Strings.ERRMSG_BROWSE_URL, strLink, DebugHelper.CurrentMethod);
		}
		void OnOptionsLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Selects the Advanced tab and moves focus to the proxy options before ApplySettings
			// is called with this form as sender.
			GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Advanced);
			GetOptionsForm().SetFocusToProxyOptions();
			ApplySettings(this, null);
		}
		void OnLinkTagClicked(Object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The URL comes from the clicked link's LinkData, and "as" gives null when that data
			// is not a string.
			String strLink = e.Link.LinkData as string;
			if (NetUtils.OpenUrlInBrowser(strLink) != 0)
				Log.Error(AlnoZa.VideoUtils.Strings.ERRMSG_BROWSE_URL, strLink, DebugHelper.CurrentMethod);
		}
		private void OnTryLiteLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
		{
			string strLink = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin, FileUtils.ffmpegexe);
			// The executable is started only if the file exists; otherwise the click does nothing.
			if (File.Exists(strLink))
			{
				ProcessStartInfo fileInfo = new ProcessStartInfo(strLink);
				Process.Start(fileInfo);
			}
		}
		#endregion //Methods
	}
}
