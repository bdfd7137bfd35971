/*
 * Builds a fixed-size modal dialog that asks for the user name and password a proxy wants. It has
 * a host message, a user name box, a masked password box and a remember check box. The constructor
 * creates these controls, and ShowAuthenticationForm fills them from its ref arguments and shows
 * the dialog over the owner. It writes the typed values back only when the dialog closes with OK.
 * The same instance can be shown again, and each call refills the boxes from the caller's current
 * values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Asks for the user name and password a proxy server wants, and whether to remember them.
    /// </summary>
    public class AuthenticationForm : Form
    {
        private readonly Form owner;
        private readonly Label hostLabel;
        private readonly TextBox loginBox, passwordBox;
        private readonly CheckBox saveCheck;

        public AuthenticationForm(Form owner)
        {
            this.owner = owner;
            Text = "Proxy login";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            // With a null owner there is no parent window, so the dialog centres on the screen
            // instead.
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 170);

            hostLabel = new Label { Location = new Point(12, 12), Size = new Size(316, 32) };
            Label loginLabel = new Label { Location = new Point(12, 55), AutoSize = true, Text = "User name:" };
            loginBox = new TextBox { Location = new Point(100, 52), Width = 228 };
            Label passwordLabel = new Label { Location = new Point(12, 84), AutoSize = true, Text = "Password:" };
            // UseSystemPasswordChar masks the typed characters, so the password is never shown in
            // clear text.
            passwordBox = new TextBox { Location = new Point(100, 81), Width = 228, UseSystemPasswordChar = true };
            saveCheck = new CheckBox { Location = new Point(100, 108), AutoSize = true, Text = "Remember password" };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(172, 138) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 138) };
            Controls.AddRange(new Control[] { hostLabel, loginLabel, loginBox, passwordLabel, passwordBox, saveCheck, ok, cancel });
            // Enter clicks OK and Escape clicks Cancel, and each button's DialogResult then closes
            // the dialog with that result.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Shows the form filled with the given values; on OK they are replaced by what was typed.
        /// </summary>
        public DialogResult ShowAuthenticationForm(ref string login, ref string pwd, string proxyHostPort, ref bool save)
        {
            hostLabel.Text = "The proxy server " + proxyHostPort + " requires a user name and password.";
            loginBox.Text = login;
            passwordBox.Text = pwd;
            saveCheck.Checked = save;
            DialogResult result = ShowDialog(owner);
            // On Cancel, or when the window is closed, login, pwd and save keep exactly the values
            // the caller passed in.
            if (result == DialogResult.OK)
            {
                login = loginBox.Text;
                pwd = passwordBox.Text;
                save = saveCheck.Checked;
            }
            return result;
        }
    }
}
