/*
 * Starts the download helper when a link is clicked and it is idle, routes premium-options
 * requests through the settings handler, and releases components on disposal.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clicks are ignored while the helper reports it is running.
            if (!GetDownloadHelper().IsRunning)
            {
                RefreshLayout(true);
                GetDownloadHelper().Start();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPremiumOptions(object sender, EventArgs e)
        {
            // The premium tab is chosen before the shared settings handler runs.
            GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Premium);
            ApplySettings(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true, and base disposal runs either
            // way.
            if (disposing && Components != null)
            {
                DisposeObject(Components);
            }
            base.Dispose(disposing);
        }
    }
}
