/*
 * Shows a modal box with a marquee bar at a caller-given place and closes it when CloseForm is
 * called or the timer ticks. ShowModal starts the timer, blocks in ShowDialog and stops the timer
 * once the box closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A small modal "Please wait" box at a given place; it closes when told to (from any thread)
    /// or when its time runs out. The same instance can be shown again.
    /// </summary>
    public class PleaseWaitForm : Form
    {
        private readonly Form owner;
        private readonly Timer timeout = new Timer();

        public PleaseWaitForm(Form owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(220, 70);
            Controls.Add(new Label { Location = new Point(12, 12), AutoSize = true, Text = "Please wait..." });
            Controls.Add(new ProgressBar { Location = new Point(12, 38), Size = new Size(196, 16), Style = ProgressBarStyle.Marquee });
            timeout.Tick += (s, e) => CloseForm();
        }

        public DialogResult ShowModal(int timeoutMs, Point location)
        {
            Location = location;
            // Timer.Interval rejects values below 1, so a timeout of 0 throws here.
            timeout.Interval = timeoutMs;
            timeout.Start();
            try
            {
                return ShowDialog(owner);
            }
            finally
            {
                // Stopping in finally keeps a tick from a closed showing from reaching a later
                // one.
                timeout.Stop();
            }
        }

        public void CloseForm()
        {
            if (InvokeRequired)
            {
                // BeginInvoke returns at once, so the calling thread does not wait for the UI
                // thread to close the box.
                BeginInvoke(new MethodInvoker(CloseForm));
                return;
            }
            // A late tick or a second call after the box has closed does nothing.
            if (Visible)
                Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timeout.Dispose();
            base.Dispose(disposing);
        }
    }
}
