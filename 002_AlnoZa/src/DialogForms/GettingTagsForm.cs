/*
 * Shows a small modal box with a marquee bar. A tag lookup on another thread keeps its file name
 * up to date with SetScannedFileName and ends it with CloseForm. CloseForm may arrive before
 * ShowModal or before the window appears, so it sets closeRequested. ShowModal checks that flag
 * before showing, and the Shown handler checks it right after, closing the window at once if it is
 * set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Shown while tags are looked up for downloaded files: which file is being scanned. The
    /// lookup thread closes it with CloseForm, also before it has shown; unless it closes by
    /// itself only (IsAutoClosing), the user may close it too.
    /// </summary>
    public class GettingTagsForm : Form
    {
        /// <summary>
        /// Set before ShowModal; when true, the close button and the caption's control box are
        /// hidden.
        /// </summary>
        public bool IsAutoClosing;

        private readonly Form owner;
        private readonly Label fileLabel;
        private readonly Button closeButton;
        /// <summary>
        /// Volatile because the lookup thread writes it and the UI thread reads it.
        /// </summary>
        private volatile bool closeRequested;

        public GettingTagsForm(Form owner)
        {
            this.owner = owner;
            Text = "Getting tags";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 110);
            Controls.Add(new Label { Location = new Point(12, 12), AutoSize = true, Text = "Looking up tags for:" });
            fileLabel = new Label { Location = new Point(12, 32), Size = new Size(336, 18), AutoEllipsis = true };
            ProgressBar bar = new ProgressBar { Location = new Point(12, 55), Size = new Size(336, 14), Style = ProgressBarStyle.Marquee };
            // A DialogResult of Cancel lets a click end the modal window without a handler.
            closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(273, 78) };
            Controls.AddRange(new Control[] { fileLabel, bar, closeButton });
            // Handles a CloseForm that ran on the UI thread while the window was not yet visible.
            Shown += (s, e) => { if (closeRequested) Close(); };
        }

        public void ShowModal(string fileName)
        {
            fileLabel.Text = fileName;
            closeButton.Visible = !IsAutoClosing;
            ControlBox = !IsAutoClosing;
            if (!closeRequested)
                ShowDialog(owner);
        }

        public void SetScannedFileName(string fileName)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<string>(SetScannedFileName), fileName);
            else
                fileLabel.Text = fileName;
        }

        public void CloseForm()
        {
            closeRequested = true;
            // From another thread Close is posted; on the UI thread it runs only if the window is
            // already visible, and otherwise ShowModal's check or the Shown handler closes it.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(Close));
            else if (Visible)
                Close();
        }
    }
}
