// Stand-in for the RTMP (live stream) download manager: hands a live stream on to Debian's ffmpeg, which records it to the output file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace RtmpDownloadDotNet
{
    public class RtmpDownloadMgr
    {
        public delegate void DownloadProgressEventHandler(ulong id, long bytes, float progress, float speed, float timeLeft);
        public delegate void DownloadStartedEventHandler(ulong id);
        public delegate void DownloadFailedEventHandler(ulong id, int reason, int error);
        public delegate void DownloadCompleteEventHandler(ulong id);
        public delegate void DownloadOptionsChangedEventHandler(ulong id, int changed);

        public event DownloadProgressEventHandler DownloadProgressEvent;
        public event DownloadStartedEventHandler DownloadStartedEvent;
        public event DownloadFailedEventHandler DownloadFailedEvent;
        public event DownloadCompleteEventHandler DownloadCompleteEvent;
        public event DownloadOptionsChangedEventHandler DownloadOptionsChangedEvent;

        private readonly Dictionary<ulong, Process> downloads = new Dictionary<ulong, Process>();
        private readonly Dictionary<ulong, string> outputs = new Dictionary<ulong, string>();
        private bool initialized;
        private ulong lastId;

        public void initialize(string pluginDirectory)
        {
            initialized = true;
        }

        public void uninitialize()
        {
            stopDownloadAll();
            initialized = false;
        }

        public bool isInitialized()
        {
            return initialized;
        }

        /// <summary>The recording tool is ffmpeg: installed when it is on the PATH.</summary>
        public bool is3rdPluginInstalled()
        {
            foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                if (File.Exists(Path.Combine(folder, "ffmpeg")))
                    return true;
            return false;
        }

        /// <summary>Starts recording the stream into outPath; the complete or failed event follows when ffmpeg ends.</summary>
        public ulong startDownload(string kind, string url, string title, string outPath, int formatId)
        {
            Process process = new Process { StartInfo = new ProcessStartInfo("ffmpeg", "-y -v error -i \"" + url + "\" -c copy \"" + outPath + "\"") { UseShellExecute = false, RedirectStandardInput = true }, EnableRaisingEvents = true };
            ulong id;
            lock (downloads)
            {
                id = ++lastId;
                downloads[id] = process;
                outputs[id] = outPath;
            }
            process.Exited += (sender, e) =>
            {
                lock (downloads)
                    downloads.Remove(id);
                if (process.ExitCode == 0 && DownloadCompleteEvent != null)
                    DownloadCompleteEvent(id);
                else if (process.ExitCode != 0 && DownloadFailedEvent != null)
                    DownloadFailedEvent(id, 0, process.ExitCode);
            };
            process.Start();
            if (DownloadStartedEvent != null)
                DownloadStartedEvent(id);
            return id;
        }

        /// <summary>Ends the recording as ffmpeg does on 'q', so the file is closed properly.</summary>
        public void stopDownload(ulong id)
        {
            Process process;
            lock (downloads)
                downloads.TryGetValue(id, out process);
            if (process != null)
                process.StandardInput.Write('q');
        }

        public void stopDownloadAll()
        {
            List<ulong> ids;
            lock (downloads)
                ids = new List<ulong>(downloads.Keys);
            foreach (ulong id in ids)
                stopDownload(id);
        }

        public bool existsDownload(ulong id)
        {
            lock (downloads)
                return downloads.ContainsKey(id);
        }

        public string getDownloadOutput(ulong id)
        {
            lock (downloads)
                return outputs.ContainsKey(id) ? outputs[id] : null;
        }
    }
}
