/*
 * Counts down in a topmost dialog. ShowModal resets the count to 60 and starts a one-second timer.
 * Each tick lowers the count and refreshes the label; at zero it sets DialogResult to OK, which
 * ends the modal loop. The timer is stopped in a finally block however the dialog closes, so every
 * later showing starts again from the full count, and the timer is disposed with the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Counts down before the computer is shut down. It closes with OK when the time is up or the
    /// user chooses to shut down now, and with Cancel when the user stops it.
    /// </summary>
    public class ShutDownWarningForm : Form
    {
        private const int Seconds = 60;

        private readonly Form owner;
        private readonly Label message;
        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread and may change the label
        /// directly.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 1000 };
        private int secondsLeft;

        public ShutDownWarningForm(Form owner)
        {
            this.owner = owner;
            Text = "Shut down";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            TopMost = true;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 100);

            message = new Label { Location = new Point(12, 12), Size = new Size(316, 40) };
            Button now = new Button { Text = "Shut down now", DialogResult = DialogResult.OK, Location = new Point(132, 65), Width = 115 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 65) };
            Controls.AddRange(new Control[] { message, now, cancel });
            CancelButton = cancel;
            timer.Tick += OnTick;
        }

        public DialogResult ShowModal()
        {
            secondsLeft = Seconds;
            UpdateMessage();
            timer.Start();
            try
            {
                // Returns OK from Shut down now or the countdown, and Cancel from the Cancel
                // button, Escape or the close box.
                return ShowDialog(owner);
            }
            finally
            {
                timer.Stop();
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            secondsLeft--;
            UpdateMessage();
            // After 60 ticks the count reaches 0, and setting DialogResult closes the modal window
            // with OK.
            if (secondsLeft <= 0)
                DialogResult = DialogResult.OK;
        }

        private void UpdateMessage()
        {
            message.Text = "All jobs are done. The computer will shut down in " + secondsLeft + " seconds.";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
