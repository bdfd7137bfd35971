using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A message made of the caller's own controls (labels, links) placed where the caller put
    /// them, with the buttons along the bottom. The caller sizes the window.
    /// </summary>
    public class CommonLinkedMsgBox : Form
    {
        public enum Buttons { Ok, OkLater }

        /// <summary>Raised after the box closed with OK.</summary>
        public event EventHandler onBtnOkClicked;

        private readonly Form owner;

        public CommonLinkedMsgBox(Form owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
        }

        public DialogResult Show(IList<Control> controls, Buttons buttons = Buttons.Ok)
        {
            foreach (Control control in controls)
                Controls.Add(control);
            Button ok = AddButton("OK", DialogResult.OK, buttons == Buttons.OkLater ? 168 : 87);
            AcceptButton = CancelButton = ok;
            if (buttons == Buttons.OkLater)
                CancelButton = AddButton("Later", DialogResult.Cancel, 87);
            DialogResult result = ShowDialog(owner);
            if (result == DialogResult.OK && onBtnOkClicked != null)
                onBtnOkClicked(this, EventArgs.Empty);
            return result;
        }

        private Button AddButton(string text, DialogResult result, int fromRight)
        {
            Button button = new Button { Text = text, DialogResult = result, Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Location = new Point(ClientSize.Width - fromRight, ClientSize.Height - 35) };
            Controls.Add(button);
            return button;
        }
    }
}
