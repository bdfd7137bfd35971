/*
 * Runs the self-update flow of the main window. When the update check finishes, the code either
 * shows a dialog or a banner. A download starts through a DownloadInstallHelper that is created on
 * first use, and its progress, completion and error callbacks are marshalled back to the UI
 * thread. RefreshLayout switches the banner between a top-anchored notice layout and a
 * bottom-anchored progress layout. Once the download completes, the user chooses to keep the
 * installer path in the registry, run the installer and exit, or open a web page. The remaining
 * handlers save menu toggles to the settings provider, react to a timer tick, and remove the first
 * list item under the shared lock.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// True selects the download layout: the banner sits just above the footer, the progress
        /// bar is shown and the picture is hidden. False selects the notice layout, with a link at
        /// the top of the item view. Both branches finish with LayoutControls2 so the rest of the
        /// form re-flows around the banner.
        /// </summary>
        private void RefreshLayout(bool bUpdated = false)
        {
            if (bUpdated)
            {
                BannerPanel.Visible = true;
                BannerPanel.Top = footerLabel.Top - BannerPanel.Height;
                // The width subtracts the item view's scroller width, so the banner does not cover
                // the scrollbar.
                BannerPanel.Width = itemView.Width - itemView.ScrollerWidth + 2;
                BannerSubtitleLabel.Top = BannerPanel.Top - 1;
                BannerSubtitleLabel.Width = BannerPanel.Width;
                progressBar.Position = 1;
                progressBar.Visible = true;
                BannerPictureBox.Visible = false;
                BannerTitleLabel.Text = StringLookup.GetString(26040);
                FeedbackLinkLabel.Visible = false;
                // Bottom anchoring keeps the progress banner fixed above the footer when the form
                // is resized. The subtitle copies the anchor so the two controls move together.
                BannerPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                BannerSubtitleLabel.Anchor = BannerPanel.Anchor;
            }
            else
            {
                BannerTitleLabel.Text = GetThereIsNewVersionText() + Programs.GetHumanName(appId);
                FeedbackLinkLabel.Visible = true;
                FeedbackLinkLabel.Location = new Point(BannerTitleLabel.Left + BannerTitleLabel.Width, BannerTitleLabel.Top - 1);
                FeedbackLinkLabel.Text = (string)GetDownloadItNowText();
                BannerPanel.Top = itemView.Top;
                BannerPanel.Width = itemView.Width - itemView.ScrollerWidth;
                BannerSubtitleLabel.Width = BannerPanel.Width;
                BannerPictureBox.Visible = true;
                BannerSubtitleLabel.Top = BannerPanel.Top + BannerPanel.Height;
                // With no checker, banner and subtitle visibility are left unchanged.
                if (updateChecker != null)
                {
                    BannerPanel.Visible = updateChecker.Result == UpdateCheckResult.UpdateIsAvailable;
                    BannerSubtitleLabel.Visible = updateChecker.Result == UpdateCheckResult.UpdateIsAvailable;
                }
                BannerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                BannerSubtitleLabel.Anchor = BannerPanel.Anchor;
            }
            LayoutControls2();
        }

        /// <summary>
        /// An available update is ignored while a download is already running. A dialog result of 3
        /// starts the download at once. Any other result, including a throwing dialog, falls
        /// through to the notice banner. The enum's zero value shows the up-to-date message only
        /// while the form is visible. NoConnection reports the checker's last error code.
        /// </summary>
        protected override void OnUpdateCheckerComplete(UpdateCheckResult result, string sNewVersion)
        {
            if (result == UpdateCheckResult.UpdateIsAvailable)
            {
                if (GetDownloadHelper().IsRunning)
                {
                    return;
                }
                // If the dialog throws, this stays 0 and the code takes the banner path.
                int nResult = 0;
                try
                {
                    nResult = dlforms.showUpdateAvailable(updateChecker.sWhatsNew, Programs.GetHumanName(appId));
                }
                catch (Exception ex)
                {
                    Log.Error(StringLookup.GetString(26110) + ex.Message);
                }
                if (nResult == 3)
                {
                    StartUpdateDownload(this, null);
                    return;
                }
                RefreshLayout(false);
                // Set explicitly because RefreshLayout changes visibility only when updateChecker
                // is non-null.
                BannerPanel.Visible = true;
                BannerSubtitleLabel.Visible = true;
            }
            else if (result == default(UpdateCheckResult) && Visible)
            {
                MessageBox.Show((string)GetVersionUpToDateText(), (string)GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if (result == UpdateCheckResult.NoConnection)
            {
                // The error code is appended first, so the replacement runs over the whole
                // combined text.
                string strText = ((string)GetUpdateCheckFailedText() + updateChecker.LastErrorCode).Replace(StringLookup.GetString(26180), StringLookup.GetString(26188));
                MessageBox.Show(this, strText, AlnoZa.Resources.CommonData.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Every caller goes through this method, so the IsRunning checks, Start and OutputFilename
        /// all refer to one helper instance. Its three callbacks are wired once, at creation.
        /// </summary>
        private DownloadInstallHelper GetDownloadHelper()
        {
            if (InstallHelper == null)
            {
                InstallHelper = new DownloadInstallHelper(Log, appId);
                InstallHelper.progressEventHandler = new DownloadInstallHelper.OnProgressEventHandler(OnDownloadProgress);
                InstallHelper.completedEventHandler = new DownloadInstallHelper.OnCompletedEventHandler(OnDownloadCompleted);
                InstallHelper.errorEventHandler = new DownloadInstallHelper.OnErrorEventHandler(OnDownloadError);
            }
            return InstallHelper;
        }

        private void OnDownloadProgress(double progress)
        {
            // Callbacks may arrive on a worker thread. The method re-invokes itself synchronously
            // on the UI thread with the same argument, then returns.
            if (InvokeRequired)
            {
                VoidDoubleDelegate progressDelegate = new VoidDoubleDelegate(OnDownloadProgress);
                Invoke(progressDelegate, progress);
                return;
            }
            // Progress is dropped once the bar is hidden by completion or error. The double is
            // truncated, so 42.9 becomes 42.
            if (!IsControlShown(progressBar))
            {
                return;
            }
            progressBar.Position = (int)progress;
            progressBar.Refresh();
        }

        private void OnDownloadCompleted()
        {
            if (InvokeRequired)
            {
                VoidDelegate completedDelegate = new VoidDelegate(OnDownloadCompleted);
                Invoke(completedDelegate);
                return;
            }
            // Banner and progress bar are hidden before the modal choice dialog opens.
            BannerPanel.Visible = false;
            BannerSubtitleLabel.Visible = false;
            progressBar.Visible = false;

            int attempt = 0;
            string installerPath = GetDownloadHelper().OutputFilename;
            string cultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            string appTitle = getAppTitleWithShortVersion();
            int choice = dlforms.showUpdateSelectionForm((uint)Handle.ToInt32(), LocaleUtils.csharpLangToQtLang(cultureName), appTitle);

            // Choices 1 and 6 only store the installer path under the Programs.ID.FreeStudio key,
            // and the application keeps running.
            if (choice == 1 || choice == 6)
            {
                Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), StringLookup.GetString(26308), installerPath);
                return;
            }

            if (choice == 2)
            {
                // Each pass creates a fresh Process. On success, a registry value is deleted
                // (errors ignored) and the application exits. Each failure is logged and
                // increments attempt. Example: two failures then a success leaves attempt at 2;
                // six failures leave it at 6 and end the loop.
                for (; ; )
                {
                    try
                    {
                        Process installer = new Process();
                        installer.StartInfo.FileName = installerPath;
                        installer.Start();
                        try
                        {
                            Regedit regedit = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.GetRegKey(Programs.ID.FreeStudio), false);
                            if (regedit.Open(true))
                            {
                                regedit.DeleteValue(StringLookup.GetString(26346), false);
                            }
                        }
                        catch
                        {
                        }
                        Application.Exit();
                        break;
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(StringLookup.GetString(26384) + attempt + StringLookup.GetString(26450) + ex.ToString());
                        attempt++;
                        if (attempt > 5)
                        {
                            break;
                        }
                    }
                }

                // A value of 5 or less means the installer started. Only six consecutive failures
                // reach the fallback prompt.
                if (attempt <= 5)
                {
                    return;
                }
                if (MessageBox.Show(GetInstallFailedMessage(), AlnoZa.Resources.CommonData.Error, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                Process browser = new Process();
                string pageUrl = Programs.GetProgramPageUrlSubstring(appId);
                string languageCode = LocaleUtils.getShortCulture(locMgr.CurrentCulture);
                string url;
                // A language segment is inserted only when the culture yields a non-empty short
                // code.
                if (string.IsNullOrEmpty(languageCode))
                {
                    url = BrareniaUrls.CompanyRootUrl + pageUrl;
                }
                else
                {
                    url = BrareniaUrls.CompanyRootUrl + languageCode + StringLookup.GetString(26460) + pageUrl;
                }
                browser.StartInfo.FileName = url;
                browser.Start();
                return;
            }

            // Any choice not handled above does nothing.
            if (choice == 3)
            {
                Process.Start(BrareniaUrls.CompanyRootUrl);
            }
        }

        /// <summary>
        /// The helper is not reset here; the method only logs the code and hides the download UI.
        /// </summary>
        private void OnDownloadError(int code)
        {
            if (InvokeRequired)
            {
                VoidIntDelegate errorDelegate = new VoidIntDelegate(OnDownloadError);
                Invoke(errorDelegate, code);
                return;
            }
            Log.Error(StringLookup.GetString(26466) + code);
            BannerPanel.Visible = false;
            BannerSubtitleLabel.Visible = false;
            progressBar.Visible = false;
        }

        /// <summary>
        /// The guard stops a second click from restarting a running download. The progress layout
        /// is applied before Start because OnDownloadProgress ignores updates while the bar is
        /// hidden.
        /// </summary>
        private void StartUpdateDownload(object sender, EventArgs e)
        {
            if (GetDownloadHelper().IsRunning)
            {
                return;
            }
            RefreshLayout(true);
            GetDownloadHelper().Start();
        }

        private void ForwardEvent(object sender, EventArgs e)
        {
            OnDownloadFinished(sender, e);
        }

        private void OnSubtitlesChecked(object sender, EventArgs e)
        {
            // The new checked state is saved to the provider at once, keyed by the property name.
            GetProvider().set(Main.PropertyNames.DownloadSubtitles.ToString(), subtitlesMenuItem.Checked);
        }

        private void OnFullDetectionChecked(object sender, EventArgs e)
        {
            GetProvider().set(Main.PropertyNames.FullDetection.ToString(), fullDetectionMenuItem.Checked);
        }

        private void OnUpdateTimerTick(object sender, EventArgs e)
        {
            ProgressTimer.Stop();
            // The sender must be a Timer whose Tag holds an int; a Tag of 1 selects the updated
            // variant.
            bool bUpdated = (int)(sender as Timer).Tag == 1;
            ShowPremiumOffer(bUpdated);
        }

        private void OnRemoveFirstLinkClick(object sender, EventArgs e)
        {
            // syncLock makes the count check and the removal one step. An empty list does nothing.
            lock (syncLock)
            {
                if (itemView.Items.Count > 0)
                {
                    RemoveItem(itemView.Items[0], false);
                    UpdateEmptyState();
                }
            }
        }
    }
}
