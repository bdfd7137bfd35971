/*
 * Shows a proxy or connection error in an info-error form and acts on the code the form returns:
 * it selects the proxy options or runs the log report.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.Controls;
using AlnoZa.AdsHelper;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Return codes of showInfoErrorForm that this class acts on; any other value does nothing.
        /// </summary>
        private const int InfoErrorRetCodeShowLog = 8;
        private const int InfoErrorRetCodeCheckOptions = 13;

        private void ReportProxyError(uint result, String self_url)
        {
            int action;
            String msg;
            msg = ConnectedReportResult.resultToString(result);
            // Falls back to the numeric code when the code has no text.
            if (IsTextEmpty(msg))
                msg = result.ToString();
            action = dlforms.showInfoErrorForm(LocaleUtils.csharpLangToQtLang(locMgr.CurrentCulture), msg,
                self_url);
            switch (action)
            {
                case InfoErrorRetCodeCheckOptions:
                    // The proxy tab and focus are set before ApplySettings is called.
                    GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Proxy);
                    GetOptionsForm().SetFocusToProxyOptions();
                    ApplySettings(this, null);
                    break;
                case InfoErrorRetCodeShowLog:
                    Functions.RunLogReport();
                    break;
            }
        }
    }
}
