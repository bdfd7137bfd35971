using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Reports an error that stopped the program: the program's name as the caption, what kind of
    /// error it was, the message, and for an internal error a link to the program's page.
    /// </summary>
    public class ShowRetCodeForm : Form
    {
        public enum Mode { SystemError, InternalError }

        /// <summary>The program page's part of the address, after the company's web root.</summary>
        public string ProgramPageUrlSubstring;

        private readonly LinkLabel pageLink;

        public ShowRetCodeForm(string appName, string message, Mode mode)
        {
            Text = appName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(440, 210);

            Label header = new Label { Location = new Point(12, 12), AutoSize = true,
                Text = mode == Mode.SystemError ? "A system error occurred:" : "The program stopped because of an internal error:" };
            TextBox details = new TextBox { Location = new Point(12, 36), Size = new Size(416, 110), Multiline = true,
                ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = message };
            pageLink = new LinkLabel { Location = new Point(12, 160), AutoSize = true, Text = "Get the latest version", Visible = false };
            pageLink.LinkClicked += (s, e) => NetUtils.OpenUrlInBrowser(BrareniaUrls.CompanyWwwRoot + ProgramPageUrlSubstring);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(353, 175) };
            Controls.AddRange(new Control[] { header, details, pageLink, ok });
            AcceptButton = CancelButton = ok;
            ActiveControl = ok;
        }

        public DialogResult ShowModal(IWin32Window owner)
        {
            pageLink.Visible = !string.IsNullOrEmpty(ProgramPageUrlSubstring);
            return ShowDialog(owner);
        }
    }
}
