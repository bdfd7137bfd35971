/*
 * Builds a connection-error dialog and opens help pages. BuildErrorDialog picks a header from the
 * numeric result code and fills a fixed column of labels and link labels with localized text. It
 * hooks each link to its own click handler and keeps the widest measured line. That width sets the
 * last label's width and the dialog's client width, and the control list then goes to
 * CommonLinkedMsgBox. ShowHelpTopic clears items before opening its help page, while
 * ShowSupportDetails opens its page directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main
    {
        /// <summary>
        /// result selects the header and is turned into text for the description, while
        /// site_url_local becomes the link data of the browser link, which OnLinkTagClicked
        /// receives.
        /// </summary>
        private void BuildErrorDialog(uint result, String site_url_local)
        {
            IList<Control> controls = new List<Control>();
            // Stays empty for any code outside the two case groups below, so the header label then
            // shows no text.
            String header_text = "";
            String result_text = ConnectedReportResult.resultToString(result);
            SizeF s;
            // maxWidth is the widest measured text among the lite, browser, disable-software and
            // proxy lines; the header, description, resolution and support lines are never
            // measured.
            float width = 0;
            float maxWidth = 0;

            // Two case groups choose between the connection-error and connection-refused header;
            // any other code leaves header_text empty.
            switch (result)
            {
                case 12002:
                case 103007:
                    header_text = (string)ConcatText(GetInternetConnectionErrorText(), StringLookup.Get(38290));
                    break;
                case 12015:
                case 12030:
                case 103006:
                    header_text = (string)ConcatText(GetNetworkConnectionRefusedText(), StringLookup.Get(38296));
                    break;
            }

            Label header = new Label();
            Label description = new Label();
            Label resolution = new Label();
            LinkLabel tryLiteLink = new LinkLabel();
            LinkLabel browserLink = new LinkLabel();
            Label disableSoftware = new Label();
            LinkLabel proxyLink = new LinkLabel();
            Label providerInfo = new Label();
            LinkLabel supportLink = new LinkLabel();

            header.AutoSize = true;
            header.Location = new Point(12, 15);
            header.Name = StringLookup.Get(38302);
            header.Size = new Size(126, 13);
            SetControlTabIndex(header, 0);
            SetControlText(header, header_text);
            controls.Add(header);

            description.AutoSize = true;
            description.Location = new Point(12, 41);
            description.Name = StringLookup.Get(38322);
            description.Size = new Size(278, 13);
            SetControlTabIndex(description, 1);
            SetControlText(description, ReplaceText(GetDescriptionText(), StringLookup.Get(38354), result_text));
            controls.Add(description);

            resolution.AutoSize = true;
            resolution.Location = new Point(12, 80);
            resolution.Name = StringLookup.Get(38360);
            resolution.Size = new Size(60, 13);
            SetControlTabIndex(resolution, 2);
            SetControlText(resolution, GetResolutionText());
            controls.Add(resolution);

            tryLiteLink.AutoSize = true;
            // The link area starts at character 3 and spans the lite text's length, so it covers
            // that phrase only when the prefix placed before it in the text below is three
            // characters long.
            SetLinkLabelLinkArea(tryLiteLink, new LinkArea(3, GetTextLength(GetTryYTDownloaderLiteText())));
            tryLiteLink.Location = new Point(12, 96);
            tryLiteLink.Name = StringLookup.Get(38390);
            tryLiteLink.Size = new Size(353, 17);
            SetControlTabIndex(tryLiteLink, 3);
            SetLabelTabStop(tryLiteLink, true);
            SetControlText(tryLiteLink, ConcatFourTexts(StringLookup.Get(38446), GetTryYTDownloaderLiteText(),
                StringLookup.Get(38456), GetToDownloadSingleLinkText()));
            SetLinkLabelUseCompatibleTextRendering(tryLiteLink, true);
            tryLiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnTryLiteLinkClicked);
            controls.Add(tryLiteLink);
            // The first measured line seeds maxWidth directly, and the later lines only raise it.
            s = this.GetGraphics().MeasureString(tryLiteLink.Text, tryLiteLink.Font);
            maxWidth = s.Width;

            browserLink.AutoSize = true;
            browserLink.Location = new Point(12, 122);
            browserLink.Name = StringLookup.Get(38462);
            browserLink.Size = new Size(389, 17);
            SetControlTabIndex(browserLink, 4);
            SetLabelTabStop(browserLink, true);
            SetControlText(browserLink, String.Concat(new string[] {
                StringLookup.Get(38522), (string)GetMakeSureYouCanSuccessfullyText(),
                StringLookup.Get(38532), (string)GetAccessVideoWithBrowserText(),
                StringLookup.Get(38538) }));
            SetLinkLabelUseCompatibleTextRendering(browserLink, true);
            // The link starts after the first phrase plus four characters, so the two separators
            // before the browser phrase must total four characters; e.g. a 20-character first
            // phrase puts the link at 24.
            AddLinkLabelLink(GetLinkLabelLinks(browserLink),
                4 + GetTextLength(GetMakeSureYouCanSuccessfullyText()),
                GetTextLength(GetAccessVideoWithBrowserText()), site_url_local);
            browserLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkTagClicked);
            s = this.GetGraphics().MeasureString(browserLink.Text, browserLink.Font);
            width = s.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            controls.Add(browserLink);

            disableSoftware.AutoSize = true;
            disableSoftware.Location = new Point(12, 148);
            disableSoftware.Name = StringLookup.Get(38548);
            disableSoftware.Size = new Size(388, 13);
            SetControlTabIndex(disableSoftware, 5);
            SetControlText(disableSoftware, ConcatText(StringLookup.Get(38588), GetTemporarilyDisableSoftwareText()));
            s = this.GetGraphics().MeasureString(disableSoftware.Text, disableSoftware.Font);
            width = s.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            controls.Add(disableSoftware);

            proxyLink.AutoSize = true;
            // The same offset rule applies here: the proxy link begins four characters past the
            // first phrase and spans only the configure phrase.
            SetLinkLabelLinkArea(proxyLink, new LinkArea(4 + GetTextLength(GetIfNetworkBehindProxyText()),
                GetTextLength(GetConfigureOurSoftwareText())));
            proxyLink.Location = new Point(12, 174);
            proxyLink.Name = StringLookup.Get(38598);
            proxyLink.Size = new Size(420, 17);
            SetControlTabIndex(proxyLink, 6);
            SetLabelTabStop(proxyLink, true);
            SetControlText(proxyLink, String.Concat(new string[] {
                StringLookup.Get(38650), (string)GetIfNetworkBehindProxyText(),
                StringLookup.Get(38660), (string)GetConfigureOurSoftwareText(),
                StringLookup.Get(38666), (string)GetToUseProxyText() }));
            s = this.GetGraphics().MeasureString(proxyLink.Text, proxyLink.Font);
            width = s.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            SetLinkLabelUseCompatibleTextRendering(proxyLink, true);
            proxyLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnOptionsLinkClicked);
            controls.Add(proxyLink);

            supportLink.AutoSize = true;
            // The area uses the length of the unreplaced support text, while the shown text has a
            // placeholder replaced, so the link spans the template's length.
            SetLinkLabelLinkArea(supportLink, new LinkArea(0, GetTextLength(GetContactSupportTeamText())));
            supportLink.Location = new Point(12, 200);
            supportLink.Name = StringLookup.Get(38672);
            supportLink.Size = new Size(265, 17);
            // Tab index 8 puts the support link after providerInfo (7) in tab order, although it
            // sits above it.
            SetControlTabIndex(supportLink, 8);
            SetLabelTabStop(supportLink, true);
            SetControlText(supportLink, ReplaceText(GetContactSupportTeamText(), StringLookup.Get(38718), GetDescribeProblemText()));
            SetLinkLabelUseCompatibleTextRendering(supportLink, true);
            supportLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnSupportLinkClicked);
            controls.Add(supportLink);

            // Without AutoSize the label keeps a fixed size, so its text wraps within the widest
            // measured line over a 28-pixel height.
            providerInfo.Location = new Point(12, 226);
            providerInfo.Name = StringLookup.Get(38724);
            providerInfo.Size = new Size((int)maxWidth, 28);
            SetControlTabIndex(providerInfo, 7);
            SetControlText(providerInfo, GetContactInternetProviderText());
            controls.Add(providerInfo);

            CommonLinkedMsgBox dlg = new CommonLinkedMsgBox(this);
            // Adds 30 pixels to the truncated width; e.g. maxWidth 412.6 gives a client width of
            // 442, and the height is fixed at 347.
            dlg.ClientSize = new Size((int)maxWidth + 30, 347);
            SetControlText(dlg, AlnoZa.Resources.CommonData.Error);
            // Controls are handed over in the order they were added above.
            dlg.Show(controls);
        }

        private void ShowHelpTopic()
        {
            // Items are removed before the help page opens; ShowSupportDetails skips this step.
            RemoveItems(null);
            ShowHelpPage(this, StringLookup.Get(38780), StringLookup.Get(39002));
        }

        private void ShowSupportDetails()
        {
            ShowHelpPage(this, StringLookup.Get(39036), StringLookup.Get(39274));
        }
    }
}
