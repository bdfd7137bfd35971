using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The notice shown when AVG antivirus is running, with a "do not show again" box.
    /// </summary>
    public class AVGDialogForm : LocalizableForm
    {
        private readonly Label messageLabel = new Label();
        private readonly CheckBox dontShowCheckBox = new CheckBox();
        private readonly Button okButton = new Button();
        private readonly Form owner;

        public AVGDialogForm()
            : this(null)
        {
        }

        public AVGDialogForm(Form owner)
        {
            this.owner = owner;
            Text = "AVG";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 130);
            messageLabel.Text = "AVG antivirus is running. It can slow down or block downloads: "
                + "turn it off while downloading, or add this program to its exceptions.";
            messageLabel.Bounds = new Rectangle(12, 12, 376, 54);
            dontShowCheckBox.Text = "Do not show again";
            dontShowCheckBox.Bounds = new Rectangle(12, 94, 250, 24);
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Bounds = new Rectangle(313, 94, 75, 24);
            AcceptButton = okButton;
            CancelButton = okButton;
            Controls.AddRange(new Control[] { messageLabel, dontShowCheckBox, okButton });
        }

        /// <summary>Shows the notice; dontShow carries the box's tick in and out.</summary>
        public DialogResult ShowModal(ref bool dontShow)
        {
            dontShowCheckBox.Checked = dontShow;
            DialogResult result = owner != null ? ShowDialog(owner) : ShowDialog();
            dontShow = dontShowCheckBox.Checked;
            return result;
        }
    }
}
