using System;
using System.Net;
using System.Threading;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Asks the update server for the newest version of the program: the file
    /// BrareniaUrls.UpdateDirectoryUrl + program id + ".txt" holds the version on its first line
    /// and what is new in it on the lines after. The result is kept in the settings
    /// (Defs.PN.CheckUpdateResult).
    /// </summary>
    public class UpdateChecker
    {
        private readonly string programId;
        private readonly Version installedVersion;
        private readonly PropsProvider settings;
        private readonly Action<UpdateCheckResult, string> onComplete;
        private readonly ILogWriter log;

        /// <param name="onComplete">Called (on the checking thread) with the result and the newest version.</param>
        public UpdateChecker(string programId, Version installedVersion, PropsProvider settings, ILogWriter log, Action<UpdateCheckResult, string> onComplete)
        {
            this.programId = programId;
            this.installedVersion = installedVersion;
            this.settings = settings;
            this.log = log;
            this.onComplete = onComplete;
        }

        public UpdateCheckResult Result { get; private set; }

        /// <summary>What is new in the newest version.</summary>
        public string sWhatsNew { get; private set; }

        /// <summary>Why the last check failed: the HTTP status, or else the WebExceptionStatus.</summary>
        public int LastErrorCode { get; private set; }

        /// <param name="reportAnyResult">Report an up-to-date version or a failure too, not only a new version.</param>
        /// <param name="inThread">Check on a thread of its own.</param>
        public void checkForUpdate(bool reportAnyResult, bool inThread)
        {
            if (inThread)
                new Thread(() => Check(reportAnyResult)) { IsBackground = true }.Start();
            else
                Check(reportAnyResult);
        }

        private void Check(bool reportAnyResult)
        {
            string newVersion = null;
            try
            {
                string[] lines;
                using (WebClient client = new WebClient())
                    lines = client.DownloadString(BrareniaUrls.UpdateDirectoryUrl + programId + ".txt").Split('\n');
                newVersion = lines[0].Trim();
                sWhatsNew = string.Join("\n", lines, 1, lines.Length - 1).Trim();
                Result = new Version(newVersion) > installedVersion ? UpdateCheckResult.UpdateIsAvailable : UpdateCheckResult.VersionIsUpToDate;
            }
            catch (Exception ex)
            {
                WebException webError = ex as WebException;
                HttpWebResponse response = webError == null ? null : webError.Response as HttpWebResponse;
                LastErrorCode = response != null ? (int)response.StatusCode : webError != null ? (int)webError.Status : 0;
                Result = UpdateCheckResult.NoConnection;
                log.Error("Update check failed: " + ex.Message);
            }
            settings.set(Defs.PN.CheckUpdateResult.ToString(), Result);
            if (reportAnyResult || Result == UpdateCheckResult.UpdateIsAvailable)
                onComplete(Result, newVersion);
        }
    }
}
