/*
 * Shows a modal question or notice with a check box under it. Show builds all the controls on each
 * call: a message label wrapped at 420 pixels, the check box under the text, and one or two
 * buttons at the bottom right. It sizes the window from the measured text. The check box state
 * goes back through the ref argument whatever closed the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A question or notice with a check box under it (e.g. "Don't ask again"); the check box
    /// state comes back through the ref argument.
    /// </summary>
    public class CheckedMessageBox : Form
    {
        public enum BtnsMode { YesNo, SingleBtn }

        private readonly Form owner;

        public CheckedMessageBox(Form owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
        }

        public DialogResult Show(string caption, string text, string checkText, ref bool check, BtnsMode mode = BtnsMode.YesNo)
        {
            Text = caption;
            Label message = new Label { Location = new Point(12, 12), AutoSize = true, MaximumSize = new Size(420, 0), Text = text };
            // The height of 0 lets the text wrap at 420 pixels and grow downward. For example,
            // text measuring 300 wide gives a width of max(260, 300 + 24) = 324.
            Size textSize = message.GetPreferredSize(new Size(420, 0));
            CheckBox checkBox = new CheckBox { Location = new Point(12, textSize.Height + 24), AutoSize = true, Text = checkText, Checked = check };
            int width = System.Math.Max(260, textSize.Width + 24);
            int buttonsTop = checkBox.Top + 32;
            Controls.Add(message);
            Controls.Add(checkBox);
            if (mode == BtnsMode.SingleBtn)
            {
                AddButton("OK", DialogResult.OK, width - 87, buttonsTop);
            }
            else
            {
                AddButton("Yes", DialogResult.Yes, width - 168, buttonsTop);
                AddButton("No", DialogResult.No, width - 87, buttonsTop);
            }
            ClientSize = new Size(width, buttonsTop + 35);
            DialogResult result = ShowDialog(owner);
            // This is copied even after No or Escape, so the caller always gets the box's final
            // state.
            check = checkBox.Checked;
            return result;
        }

        private void AddButton(string text, DialogResult result, int left, int top)
        {
            Button button = new Button { Text = text, DialogResult = result, Location = new Point(left, top) };
            Controls.Add(button);
            // Only the first button added becomes AcceptButton, while every call replaces
            // CancelButton. In YesNo mode Enter picks Yes and Escape picks No; in SingleBtn mode
            // both pick OK.
            if (AcceptButton == null)
                AcceptButton = button;
            CancelButton = button;
        }
    }
}
