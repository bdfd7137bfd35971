/*
 * Shows the progress of a background job in a dialog driven from the job's own thread. Every
 * change to a control goes through OnUi, which posts it to the window's thread with BeginInvoke
 * when needed and drops it once the window is disposed. The job calls ShowProgressForm, then
 * SetProgress, SetTotalProgress and the AddProcessString overloads while it runs, and HideAndClear
 * at the end. Ready turns true only after the Shown event and false again in HideAndClear.
 * DisplayMode decides what the stop button and the close box do: in Hidden mode they hide and
 * clear the window, otherwise they run the stop handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The progress window of a background job: the file being worked on, the progress of the
    /// step and of the whole job, a list of process lines (coloured, some with an OK or error
    /// icon) and a button that stops the job, or closes the window once the job is over. Every
    /// member may be called from the job's thread.
    /// </summary>
    public class FormProgress : Form, IProgress
    {
        public delegate void StopProgressHandler();

        /// <summary>
        /// The values double as image indexes: OK is 0 and Error is 1, the order in which the
        /// constructor adds the information and error icons to the image list.
        /// </summary>
        public enum CommonIcons { OK, Error }

        /// <summary>Puts the step's percentage in front of the window's caption.</summary>
        public bool ShowProgressInCaption;

        /// <summary>
        /// Called by Stop when the window is not in Hidden mode; it may be null, and then Stop only
        /// logs.
        /// </summary>
        private readonly StopProgressHandler stopHandler;
        private readonly Form parent;
        private readonly ILogWriter log;
        /// <summary>
        /// The parent's caption at construction, empty without a parent; SetProgress puts the
        /// percentage in front of it and HideAndClear restores it.
        /// </summary>
        private readonly string caption;
        private readonly Label fileLabel;
        private readonly ProgressBar progressBar, totalBar;
        private readonly ListView lines;
        private readonly Button stopButton;
        /// <summary>
        /// Volatile because the Shown handler sets it on the UI thread while HideAndClear clears it
        /// on the job's thread.
        /// </summary>
        private volatile bool ready;
        /// <summary>
        /// Set at once on the calling thread, while its effect on the controls is posted; Stop and
        /// OnFormClosing read it on the UI thread.
        /// </summary>
        private ProgressDisplayMode displayMode;

        public FormProgress(StopProgressHandler stopHandler, Form parent, ILogWriter log)
        {
            this.stopHandler = stopHandler;
            this.parent = parent;
            this.log = log;
            caption = parent != null ? parent.Text : "";
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 260);

            fileLabel = new Label { Location = new Point(12, 12), Size = new Size(396, 18), AutoEllipsis = true };
            progressBar = new ProgressBar { Location = new Point(12, 34), Size = new Size(396, 16) };
            totalBar = new ProgressBar { Location = new Point(12, 56), Size = new Size(396, 16) };
            ImageList icons = new ImageList();
            icons.Images.Add(SystemIcons.Information.ToBitmap());
            icons.Images.Add(SystemIcons.Error.ToBitmap());
            lines = new ListView { Location = new Point(12, 80), Size = new Size(396, 140), View = View.Details,
                HeaderStyle = ColumnHeaderStyle.None, SmallImageList = icons, FullRowSelect = true };
            lines.Columns.Add("", 370);
            stopButton = new Button { Text = "Cancel", Location = new Point(333, 228) };
            // The button and a user close of the window both end in Stop.
            stopButton.Click += (s, e) => Stop();
            Controls.AddRange(new Control[] { fileLabel, progressBar, totalBar, lines, stopButton });
            Shown += (s, e) => ready = true;
        }

        public bool Ready
        {
            get { return ready; }
        }

        public ProgressDisplayMode DisplayMode
        {
            get { return displayMode; }
            set
            {
                // The field changes before the posted update runs, so a Stop that comes in between
                // already sees the new mode.
                displayMode = value;
                OnUi(delegate
                {
                    // Hidden mode leaves only the line list and the button; the button then reads
                    // Close, and Stop just hides the window.
                    fileLabel.Visible = progressBar.Visible = totalBar.Visible = value != ProgressDisplayMode.Hidden;
                    stopButton.Text = value == ProgressDisplayMode.Hidden ? "Close" : "Cancel";
                });
            }
        }

        /// <summary>Shows the window over its parent with the name of the file worked on.</summary>
        public void ShowProgressForm(string fileName, bool modal)
        {
            fileLabel.Text = fileName;
            // A modal call blocks the caller until the window closes; the non-modal one returns at
            // once.
            if (modal)
                ShowDialog(parent);
            else
                Show(parent);
        }

        public void SetProgress(double percent)
        {
            OnUi(delegate
            {
                // The value is truncated to an int and clamped to 0..100, so 57.9 shows as 57, 130
                // as 100 and -5 as 0.
                progressBar.Value = Math.Max(0, Math.Min(100, (int)percent));
                if (ShowProgressInCaption)
                    Text = progressBar.Value + "% - " + caption;
                // If the last line is a ProcessingString still marked Processing, its text is
                // rebuilt from the stored Text plus the percentage, e.g. "Converting 57%", so the
                // suffix never piles up over repeated calls.
                if (lines.Items.Count > 0)
                {
                    ListViewItem last = lines.Items[lines.Items.Count - 1];
                    ProcessingString line = last.Tag as ProcessingString;
                    if (line != null && line.Processing)
                        last.Text = line.Text + " " + progressBar.Value + "%";
                }
            });
        }

        public void SetTotalProgress(int percent)
        {
            // The same clamp as SetProgress, without truncation because the value is already
            // whole.
            OnUi(delegate { totalBar.Value = Math.Max(0, Math.Min(100, percent)); });
        }

        public void AddProcessString(ProcessingString line, bool replaceLast)
        {
            // With replaceLast the new line takes the place of the last one, if any, within one
            // posted step.
            Add(line, -1, replaceLast);
        }

        public void AddProcessString(string text)
        {
            // A line with no icon (index -1) in the Progress colour.
            Add(new ProcessingString(text, GetColor(ProgressColorKind.Progress)), -1, false);
        }

        public void AddProcessString(string text, CommonIcons icon, Color color)
        {
            // The enum's value is used directly as the icon index.
            Add(new ProcessingString(text, color), (int)icon, false);
        }

        public void RemoveLastProcessString()
        {
            OnUi(delegate
            {
                if (lines.Items.Count > 0)
                    lines.Items.RemoveAt(lines.Items.Count - 1);
            });
        }

        public Color GetColor(ProgressColorKind kind)
        {
            // Success is green, Error red, and every other kind the system's control text colour.
            return kind == ProgressColorKind.Success ? Color.Green : kind == ProgressColorKind.Error ? Color.Red : SystemColors.ControlText;
        }

        public void HideAndClear()
        {
            // Cleared at once on the calling thread, before the posted hide has run.
            ready = false;
            OnUi(delegate
            {
                Hide();
                lines.Items.Clear();
                // Both bars and the caption go back to their start, so the same window can show
                // the next job.
                progressBar.Value = totalBar.Value = 0;
                Text = caption;
            });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window by hand stops the job first, as the button does.
            if (e.CloseReason == CloseReason.UserClosing && displayMode != ProgressDisplayMode.Hidden && stopHandler != null)
                Stop();
            base.OnFormClosing(e);
        }

        private void Stop()
        {
            // In Hidden mode the stop handler is never called; the window is only hidden and
            // cleared.
            if (displayMode == ProgressDisplayMode.Hidden)
            {
                HideAndClear();
                return;
            }
            if (log != null && log.IsDebugEnabled)
                log.Debug("Progress window: stop requested");
            if (stopHandler != null)
                stopHandler();
        }

        private void Add(ProcessingString line, int imageIndex, bool replaceLast)
        {
            OnUi(delegate
            {
                if (replaceLast && lines.Items.Count > 0)
                    lines.Items.RemoveAt(lines.Items.Count - 1);
                // The ProcessingString kept in Tag is what SetProgress reads to find the base text
                // of the last line.
                ListViewItem item = new ListViewItem(line.Text, imageIndex) { ForeColor = line.Color, Tag = line };
                lines.Items.Add(item);
                // Scrolls the list so that the newest line is in view.
                item.EnsureVisible();
            });
        }

        private void OnUi(MethodInvoker action)
        {
            // Once the window is disposed, posted work is dropped without error, so progress calls
            // that come after closing do nothing.
            if (IsDisposed)
                return;
            // BeginInvoke posts without waiting, so the job's thread never blocks on the UI, and
            // posted calls run in the order they were made.
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
