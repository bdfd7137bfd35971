/*
 * Fills the option form's combo boxes and a separator map with localized entries, and handles the
 * background activation request and its result. Each Load method keeps the combo's current
 * selection when there is one, falls back to the stored provider setting otherwise, and drops any
 * out-of-range index to zero. Activation runs in a worker's DoWork handler that turns failures
 * into an ActivationResult, and AfterPerformRegistration then applies that result on the UI
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using System.ComponentModel;
using AlnoZa.AppFxApi;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        private static void BuildSeparatorMap()
        {
            // Clearing first makes a repeated call rebuild the map instead of adding to it.
            PropertyValues.Clear();

            PropertyValues.Add("_", StringResources.Underline);
            PropertyValues.Add(".", StringResources.Dot);
            PropertyValues.Add(",", StringResources.Comma);
            PropertyValues.Add("-", StringResources.Dash);
            PropertyValues.Add(" ", StringResources.Space);
            // The empty key is paired with the None resource.
            PropertyValues.Add("", StringResources.None);
        }

        private void ResetVideoSiteCombo()
        {
            encryptionBox.Items.Clear();
            // The combo offers a single entry, so index 0 is always a valid selection.
            encryptionBox.Items.Add(VideoSite.NicoVideo.ToString());
            encryptionBox.SelectedIndex = 0;
        }

        private void LoadUpdateCheckSettings()
        {
            // A selection of -1 means the combo has not been filled yet. In that case the stored
            // index is read; otherwise the user's current choice survives the rebuild.
            int iIndex = protocolBox.SelectedIndex;
            if (iIndex == -1)
            {
                iIndex = provider.get<int>(Defs.PN.CheckForUpdatesIndex.ToString(), 0);
            }
            protocolBox.Items.Clear();
            protocolBox.Items.Add(StringResources.Yes);
            protocolBox.Items.Add(StringResources.No);
            protocolBox.SelectedIndex = (iIndex >= 0 && iIndex < protocolBox.Items.Count) ? iIndex : 0;
            // The Yes/No choice can be changed only when the provider reports the product as
            // activated.
            protocolBox.Enabled = provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
        }

        /// <summary>
        /// Converts a stored cookie policy value into a combo index. Values 0–4 become 0, 2, 3, 4,
        /// 5, and 100 becomes 1, so for example a stored 2 selects the fourth item. Anything else
        /// selects index 0.
        /// </summary>
        private int MapCookiePolicy(int policy)
        {
            switch (policy)
            {
                case 0:
                    return 0;

                case 1:
                    return 2;

                case 2:
                    return 3;

                case 3:
                    return 4;

                case 4:
                    return 5;

                case 100:
                    return 1;

                default:
                    return 0;
            }

        }

        private void LoadCookiePolicyCombo()
        {
            int iValue = cookiePolicyCombo.SelectedIndex;
            if (iValue == -1)
            {
                // Only the stored value goes through MapCookiePolicy. An existing SelectedIndex is
                // already a combo index.
                iValue = MapCookiePolicy(provider.get<int>(Defs.CommonPN.CookiePolicy.ToString(), 0));
            }
            cookiePolicyCombo.Items.Clear();
            cookiePolicyCombo.Items.Add(StringLookup.GetString(43892));
            cookiePolicyCombo.Items.Add(StringLookup.GetString(43926));
            cookiePolicyCombo.Items.Add(StringLookup.GetString(43968));
            cookiePolicyCombo.Items.Add(StringLookup.GetString(43986));
            cookiePolicyCombo.Items.Add(StringLookup.GetString(44002));
            cookiePolicyCombo.Items.Add(StringLookup.GetString(44010));
            // The six items match the six indexes MapCookiePolicy can return.
            cookiePolicyCombo.SelectedIndex = (iValue >= 0 && iValue < cookiePolicyCombo.Items.Count) ? iValue : 0;
        }

        private void LoadProxyCombo()
        {
            int iUseProxy = languageBox.SelectedIndex;
            if (iUseProxy == -1)
            {
                iUseProxy = provider.get<int>(Defs.CommonPN.UseProxy.ToString(), 0);
            }
            languageBox.Items.Clear();
            languageBox.Items.Add(StringResources.DontUseProxy);
            languageBox.Items.Add(StringResources.UseSystemProxy);
            languageBox.Items.Add(StringResources.UseManualProxy);
            this.languageBox.SelectedIndex = (iUseProxy >= 0 && iUseProxy < languageBox.Items.Count) ? iUseProxy : 0;
        }

        private void LoadClearHistoryCombo()
        {
            int iIndex = EncodingCombo.SelectedIndex;
            if (iIndex == -1)
            {
                // The stored value defaults to 1 here, unlike the other combos, which selects the
                // second item (Never) when nothing is saved.
                iIndex = provider.get<int>(Main.PropertyNames.ClearHistoryIndex.ToString(), 1);
            }
            EncodingCombo.Items.Clear();
            EncodingCombo.Items.Add(StringResources.OnExit);
            EncodingCombo.Items.Add(StringResources.Never);
            EncodingCombo.Items.Add(StringResources.Manually);
            this.EncodingCombo.SelectedIndex = (iIndex >= 0 && iIndex < EncodingCombo.Items.Count) ? iIndex : 0;
        }

        /// <summary>
        /// DoWork handler for the registration worker. Arguments that are null or not
        /// ActivationData leave Result unset.
        /// </summary>
        private void OnRegistrationDoWork(object sender, DoWorkEventArgs args)
        {
            if (args.Argument == null)
            {
                return;
            }
            if (!(args.Argument is ActivationData))
            {
                return;
            }
            ActivationData data = (ActivationData)args.Argument;
            try
            {
                // With no handler set, Result stays null and no exception is raised.
                if (performRegistrationHandler != null)
                {
                    args.Result = performRegistrationHandler(data);
                }
            }
            catch (SubscriptionMgrException ex)
            {
                // Subscription errors keep both the system and custom error codes, so the caller
                // can tell the two apart.
                ActivationResult res = new ActivationResult();
                res.ErrorCode = ex.SystemError;
                res.ExtendedErrorCode = ex.CustomError;
                args.Result = res;
                logger.Debug("Error = " + ex.SystemError + ", WebServerError = " + ex.CustomError + ", Message = " + ex.ToString());
            }
            catch (Exception ex)
            {
                ActivationResult res = new ActivationResult();
                // Any other exception is reported with the fixed code 100001 in both fields.
                res.ErrorCode = 100001;
                res.ExtendedErrorCode = 100001;
                args.Result = res;
                logger.Debug("Exception in the background process: " + ex.ToString());
            }
        }

        public void AfterPerformRegistration(ActivationResult res)
        {
            // The call can come from a worker thread, so it re-invokes itself on the UI thread and
            // returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new ActivationResultHandler(AfterPerformRegistration), new object[] { res });
                return;
            }

            UpdateControlValues();
            logger.Debug("WebServerActivationInfo: " + res.WebServerActivationInfo);

            // ErrorCode takes priority. ExtendedErrorCode is used only when ErrorCode is 0; for
            // example, ErrorCode 0 with ExtendedErrorCode 7 yields 7.
            int error = (res.ErrorCode == 0) ? res.ExtendedErrorCode : res.ErrorCode;
            MediaDownloader.DownloadHelpers.ShowActivationResult(res, this);
            string message = SubscriptionHelper.GetRegistrationResultString(error);

            if (error == 0 && res.WebServerActivationState == ActivationState.ACTIVATED)
            {
                protocolBox.Enabled = true;

                // Maximum is raised before Value is assigned, because a NumericUpDown rejects a
                // Value above its current Maximum.
                OutlineSizeUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                OutlineSizeUpDown.Value = Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                // Only this connection count is written to the provider. The second up-down
                // changes just on screen.
                provider.set(Main.PropertyNames.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION);

                ShadowSizeUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                ShadowSizeUpDown.Value = Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY;
            }

            // These controls are re-enabled whatever the outcome, so the user can retry.
            licenseKeyTextBox.Enabled = true;
            actionButton.Enabled = true;
        }
    }
}
