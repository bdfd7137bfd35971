using System;
using System.ComponentModel;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// A job run on a background thread (bgw_DoWork, given the worker as sender), showing its
    /// progress in a progress window; Complete is raised when it ends.
    /// </summary>
    public class WorkerBase
    {
        protected readonly BackgroundWorker bgw = new BackgroundWorker();
        protected IProgress iprogress;
        protected bool cancelled;

        public event EventHandler<RunWorkerCompletedEventArgs> Complete;

        public WorkerBase()
        {
            bgw.DoWork += (sender, e) => bgw_DoWork(this, e);
            bgw.RunWorkerCompleted += (sender, e) =>
            {
                if (Complete != null)
                    Complete(this, e);
            };
        }

        public ILogWriter Log { get; protected set; }

        public void SetIProgress(IProgress progress)
        {
            iprogress = progress;
        }

        protected virtual void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        public virtual void Cancel()
        {
            cancelled = true;
            bgw.CancelAsync();
        }
    }
}
