/*
 * Shows a small modal notice, captioned with the owner's title, saying the download is complete.
 * ShowModal adds the message and the two buttons, then shows the notice. When Open folder closes
 * it with Yes, outputFolder is opened through FileUtils before the result is returned.
 */
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Says the downloads are complete and offers to open the folder they went to.
    /// </summary>
    public class DownloadCompleteForm : Form
    {
        private readonly Form owner;

        public DownloadCompleteForm(Form owner)
        {
            this.owner = owner;
            // With a null owner the caption is empty.
            Text = owner != null ? owner.Text : "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 90);
        }

        public DialogResult ShowModal(string outputFolder)
        {
            Label message = new Label { Location = new Point(12, 12), Size = new Size(276, 30), Text = "Download complete." };
            Button open = new Button { Text = "Open folder", DialogResult = DialogResult.Yes, Location = new Point(132, 55), Width = 85 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(223, 55), Width = 65 };
            Controls.AddRange(new Control[] { message, open, ok });
            // Enter and Escape both mean OK, so only a click on Open folder opens the folder.
            AcceptButton = CancelButton = ok;
            DialogResult result = ShowDialog(owner);
            if (result == DialogResult.Yes)
                FileUtils.OpenDirectory(outputFolder);
            return result;
        }
    }
}
