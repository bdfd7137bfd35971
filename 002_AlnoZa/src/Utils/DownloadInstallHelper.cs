/*
 * Runs one asynchronous WebClient download of the installer into the temp folder and turns the
 * client's events into three plain callbacks. Start creates the client, and IsRunning stays true
 * until the completion event disposes it. Stop only asks the client to cancel, and a cancelled
 * download ends with no callback at all. The installer's file name is the program ID plus
 * "Setup.exe", and the same name is appended to the update folder's address.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Downloads the update installer of a program (from the update folder of the maker's server)
    /// into the temp folder, reporting progress (0 to 100), completion or an error code (the HTTP
    /// status, or -1 when no answer came). The caller starts the installer from OutputFilename.
    /// </summary>
    public class DownloadInstallHelper
    {
        public delegate void OnProgressEventHandler(double progress);
        public delegate void OnCompletedEventHandler();
        public delegate void OnErrorEventHandler(int code);

        /// <summary>
        /// Public fields that the caller sets before Start; each is checked for null before use.
        /// WebClient raises its events through the synchronization context of the thread that
        /// called Start, such as a Windows Forms UI thread.
        /// </summary>
        public OnProgressEventHandler progressEventHandler;
        public OnCompletedEventHandler completedEventHandler;
        public OnErrorEventHandler errorEventHandler;

        private readonly ILogWriter log;
        private readonly string installerName;
        private WebClient client;

        public DownloadInstallHelper(ILogWriter log, Programs.ID appId)
        {
            this.log = log;
            installerName = appId + "Setup.exe";
            // Every download writes to the same path in the temp folder, replacing the file from
            // an earlier run.
            OutputFilename = Path.Combine(Path.GetTempPath(), installerName);
        }

        public string OutputFilename { get; private set; }

        public bool IsRunning
        {
            get { return client != null; }
        }

        public void Start()
        {
            string url = BrareniaUrls.UpdateDirectoryUrl + installerName;
            if (log.IsDebugEnabled)
                log.Debug("Downloading the installer " + url + " to " + OutputFilename);
            client = new WebClient();
            client.DownloadProgressChanged += OnProgressChanged;
            client.DownloadFileCompleted += OnCompleted;
            client.DownloadFileAsync(new Uri(url), OutputFilename);
        }

        public void Stop()
        {
            if (client != null)
                client.CancelAsync();
        }

        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (progressEventHandler != null)
                progressEventHandler(e.ProgressPercentage);
        }

        private void OnCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Disposed and cleared before any callback, so IsRunning is already false inside the
            // handlers.
            client.Dispose();
            client = null;
            if (e.Cancelled)
                return;
            if (e.Error == null)
            {
                if (completedEventHandler != null)
                    completedEventHandler();
                return;
            }
            log.Error("Downloading the installer failed: " + e.Error.Message);
            // Only an HTTP error answer yields a code, e.g. 404 when the file is not on the
            // server; a failed connection or any other error gives -1.
            HttpWebResponse response = (e.Error as WebException)?.Response as HttpWebResponse;
            if (errorEventHandler != null)
                errorEventHandler(response == null ? -1 : (int)response.StatusCode);
        }
    }
}
