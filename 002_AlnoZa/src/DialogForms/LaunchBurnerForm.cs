/*
 * Builds a fixed-size dialog of three radio buttons with OK and Cancel, and reports the checked
 * button's position through Index, which can also be set to preselect a choice.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Asks what to do with the DVD once it is made; Index is the chosen disc mode (0: open it in
    /// the disc burner, 1: burn it, 2: only make the DVD folder).
    /// </summary>
    public class LaunchBurnerForm : Form
    {
        private readonly RadioButton[] choices;

        public LaunchBurnerForm()
        {
            Text = "Create DVD";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 135);
            choices = new RadioButton[]
            {
                new RadioButton { Text = "Make the DVD and open it in the disc burner" },
                new RadioButton { Text = "Make the DVD and burn it" },
                new RadioButton { Text = "Only make the DVD folder" },
            };
            for (int i = 0; i < choices.Length; i++)
            {
                // Stacks the buttons 24 pixels apart, so their tops are at 12, 36 and 60.
                choices[i].Location = new Point(12, 12 + i * 24);
                choices[i].AutoSize = true;
                Controls.Add(choices[i]);
            }
            // A DialogResult on the button closes the dialog with that result when it is shown
            // through ShowDialog.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(172, 100) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 100) };
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Index
        {
            // Returns -1 when no button is checked.
            get { return System.Array.FindIndex(choices, c => c.Checked); }
            // Radio buttons with the same parent uncheck one another, so checking one is enough; a
            // value outside 0 to 2 throws IndexOutOfRangeException.
            set { choices[value].Checked = true; }
        }
    }
}
