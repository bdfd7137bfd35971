/*
 * Runs queued ffmpeg conversions in order on one background thread. addTask appends under a lock
 * on the task list, and start launches ProcessTasks unless a worker already runs. The worker takes
 * each task, and Convert builds ffmpeg's arguments from the static preset strings, reads its
 * output for progress and returns the exit code. ProcessTasks turns that code into a completed or
 * error event. removeTask and removeAllTasks drop queued tasks and cancel the running one through
 * its Removed flag and Kill. The preset fields are static, so every instance uses the last preset
 * set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
    /// <summary>
    /// Converts files one after another on a worker thread by handing on to ffmpeg, with the
    /// settings of the selected preset. The codecs follow the target's extension; a target without
    /// one gets the extension of the preset's container or audio format (outputNameChanged tells
    /// of the new name). Ids start at 1.
    /// </summary>
    public class MediaConverter
    {
        /// <summary>
        /// Every event is raised on the worker thread, so a handler must do its own thread
        /// switching if it needs one.
        /// </summary>
        public delegate void OnConversionStartEventHandler(ulong id, object userData);
        public delegate void OnProgressEventHandler(ulong id, double progress);
        public delegate void OnCompletedEventHandler(ulong id);
        public delegate void OnErrorEventHandler(ulong id, int error);
        public delegate void OnOutputNameChangedEventHandler(object userData, string name);

        /// <summary>
        /// A null field means no listener; each call site checks for null first.
        /// </summary>
        public OnConversionStartEventHandler conversionStartEventHandler;
        public OnProgressEventHandler progressEventHandler;
        public OnCompletedEventHandler completedEventHandler;
        public OnErrorEventHandler errorEventHandler;
        public OnOutputNameChangedEventHandler outputNameChanged;

        /// <summary>Without it an existing target is kept and the output gets an indexed name.</summary>
        public bool overrideExistingFiles;

        /// <summary>1 runs the conversions at low priority.</summary>
        public static int convPriority;

        /// <summary>GPU encoding on or off: there is no GPU encoder here, so it changes nothing.</summary>
        public static int acceleratorActivated;

        /// <summary>
        /// Each string ends with a space when it is not empty, because Convert joins them directly
        /// to the arguments that follow.
        /// </summary>
        private static string audioArguments = "";
        private static string videoArguments = "";

        /// <summary>The preset's container number (setVideoPreset) as an extension: 1 mp4; 0 makes an audio file.</summary>
        private static readonly string[] containerExtensions = { "", "mp4" };
        /// <summary>The preset's audio format number (setAudioPreset) as an audio file's extension: 1 mp3.</summary>
        private static readonly string[] audioExtensions = { "", "mp3" };
        /// <summary>
        /// Read by Convert to pick a missing extension; a container in range takes precedence over
        /// audioFormat.
        /// </summary>
        private static int audioFormat;
        private static int container;

        private readonly ILogWriter log;
        /// <summary>
        /// Holds queued tasks only, since the running one moves to current. The list is also the
        /// lock for current, running, lastId and the hand-off of each task's Removed and Process.
        /// </summary>
        private readonly List<Task> tasks = new List<Task>();
        private Task current;
        private bool running;
        private ulong lastId;

        /// <summary>
        /// Removed is set by Cancel and suppresses the task's later events. Process is set only
        /// after ffmpeg has started, so Cancel has something to Kill.
        /// </summary>
        private class Task
        {
            public ulong Id;
            public string Source;
            public string Target;
            public object UserData;
            public bool CopyAudio;
            public bool Removed;
            public Process Process;
        }

        public MediaConverter(ILogWriter log)
        {
            this.log = log;
        }

        public bool isFinished
        {
            // current stays set from the moment a task is taken until the worker finds the queue
            // empty, so this never reads true between two tasks.
            get
            {
                lock (tasks)
                    return current == null && tasks.Count == 0;
            }
        }

        /// <summary>Bitrate in kbit/s; 0 leaves a value to ffmpeg. The format follows the target's extension.</summary>
        public static void setAudioPreset(int format, int bitrate, int sampleRate, int channels)
        {
            audioFormat = format;
            // For example, (1, 192, 44100, 2) gives "-b:a 192k -ar 44100 -ac 2 "; a bitrate of 0
            // drops "-b:a" entirely.
            audioArguments = Argument("-b:a {0}k", bitrate) + Argument("-ar {0}", sampleRate) + Argument("-ac {0}", channels);
        }

        /// <summary>Bitrate in kbit/s; 0 leaves a value to ffmpeg. The codec and container follow the target's extension.</summary>
        public static void setVideoPreset(int codec, int container, double frameRate, int bitrate, int width, int height, bool keepAspectRatio)
        {
            MediaConverter.container = container;
            // For example, frame rate 29.97, bitrate 0 and 1280x720 with keepAspectRatio give "-r
            // 29.97 -vf scale=1280:720:force_original_aspect_ratio=decrease:force_divisible_by=2
            // ". Scaling is added only when both sizes are positive.
            videoArguments = Argument("-r {0}", frameRate) + Argument("-b:v {0}k", bitrate)
                + (width > 0 && height > 0 ? string.Format("-vf scale={0}:{1}{2} ", width, height, keepAspectRatio ? ":force_original_aspect_ratio=decrease:force_divisible_by=2" : "") : "");
        }

        /// <summary>Queues a conversion; copyAudio keeps the audio as it is (the preset's audio format -2).</summary>
        public void addTask(string source, string target, object userData, bool copyAudio, bool startNow)
        {
            lock (tasks)
                tasks.Add(new Task { Id = ++lastId, Source = source, Target = target, UserData = userData, CopyAudio = copyAudio });
            // start returns at once if a worker runs; that worker still finds the new task because
            // it rechecks the queue under the lock before it exits.
            if (startNow)
                start();
        }

        public void removeTask(object userData)
        {
            lock (tasks)
            {
                // == on object compares references, so only this exact userData instance matches.
                tasks.RemoveAll(task => task.UserData == userData);
                // Cancel marks and kills the running task; ProcessTasks then skips its events and
                // moves on.
                if (current != null && current.UserData == userData)
                    Cancel(current);
            }
        }

        public void removeTasks(List<object> userData)
        {
            // Each item takes the lock separately, so the worker may take a task between two
            // removals.
            foreach (object data in userData)
                removeTask(data);
        }

        public void removeAllTasks()
        {
            lock (tasks)
            {
                tasks.Clear();
                if (current != null)
                    Cancel(current);
            }
        }

        public bool isQueuedTasks()
        {
            lock (tasks)
                return tasks.Count > 0;
        }

        /// <summary>Starts the worker unless it runs; it ends when the queue is empty.</summary>
        public void start()
        {
            lock (tasks)
            {
                if (running)
                    return;
                // running is set before the thread starts, so a second call in between cannot
                // start a second worker.
                running = true;
            }
            new Thread(ProcessTasks) { IsBackground = true }.Start();
        }

        private void ProcessTasks()
        {
            while (true)
            {
                Task task;
                lock (tasks)
                {
                    // The empty check and clearing running share one lock, so a concurrent addTask
                    // either lands before the check or sees running false and starts a new worker.
                    if (tasks.Count == 0)
                    {
                        current = null;
                        running = false;
                        return;
                    }
                    task = current = tasks[0];
                    tasks.RemoveAt(0);
                }
                int result = Convert(task);
                // A removed task raises neither completed nor error, whatever its exit code.
                if (task.Removed)
                    continue;
                // Only 0 counts as success; any other code, including -1 when ffmpeg could not
                // start, goes to errorEventHandler.
                if (result == 0 && completedEventHandler != null)
                    completedEventHandler(task.Id);
                else if (result != 0 && errorEventHandler != null)
                    errorEventHandler(task.Id, result);
            }
        }

        /// <summary>Runs ffmpeg for the task and reports its progress; returns its exit code.</summary>
        private int Convert(Task task)
        {
            if (conversionStartEventHandler != null)
                conversionStartEventHandler(task.Id, task.UserData);
            // The original name is kept so that a change made by either step below can be
            // reported.
            string target = task.Target;
            // Container 1 gives "mp4"; container 0 with audio format 1 gives "mp3"; out-of-range
            // values give "" and leave the target as it is.
            string extension = container > 0 && container < containerExtensions.Length ? containerExtensions[container]
                : audioFormat > 0 && audioFormat < audioExtensions.Length ? audioExtensions[audioFormat] : "";
            // Only a target with no extension is changed: "clip" with container 1 becomes
            // "clip.mp4".
            if (Path.GetExtension(task.Target) == "" && extension != "")
                task.Target += "." + extension;
            if (!overrideExistingFiles && File.Exists(task.Target))
                task.Target = FileUtils.AppendIndexToFileName(task.Target);
            if (task.Target != target && outputNameChanged != null)
                outputNameChanged(task.UserData, task.Target);
            // -y lets ffmpeg write over the target because existence was handled above, and
            // -nostdin stops it from reading input. -progress pipe:1 writes key=value lines to
            // stdout for the loop below. Targets that VideoDefs.IsVideoFormat rejects get -vn and
            // no video preset.
            string arguments = "-y -nostdin -hide_banner -i \"" + task.Source + "\" "
                + (VideoDefs.IsVideoFormat(task.Target) ? videoArguments : "-vn ")
                + (task.CopyAudio ? "-c:a copy " : audioArguments)
                + "-progress pipe:1 \"" + task.Target + "\"";
            log.Debug("ffmpeg " + arguments);
            // Both are written by the stderr callback on another thread and read by this one.
            double duration = 0;
            string lastMessage = "";
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo("ffmpeg", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        Match match = Regex.Match(e.Data ?? "", @"Duration: (\d+):(\d+):([\d.]+)");
                        // Only the first Duration line counts: "Duration: 00:02:00.50" gives
                        // 0*3600 + 2*60 + 120.5 - 120 = 120.5 seconds. Invariant culture keeps the
                        // decimal point.
                        if (match.Success && duration == 0)
                            duration = int.Parse(match.Groups[1].Value) * 3600 + int.Parse(match.Groups[2].Value) * 60 + double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
                        if (e.Data != null)
                            lastMessage = e.Data;
                    };
                    // Checking Removed and setting Process under Cancel's lock means a cancel
                    // either stops the task before ffmpeg starts or finds a Process to kill.
                    lock (tasks)
                    {
                        if (task.Removed)
                            return -1;
                        process.Start();
                        task.Process = process;
                    }
                    // stderr is drained asynchronously while stdout is read synchronously, so
                    // neither pipe can fill and stall ffmpeg.
                    process.BeginErrorReadLine();
                    try
                    {
                        // The priority is set after start; any failure, such as the process having
                        // already exited, is ignored.
                        if (convPriority == 1)
                            process.PriorityClass = ProcessPriorityClass.BelowNormal;
                    }
                    catch (Exception)
                    {
                    }
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        // out_time_us is in microseconds, so dividing by 1e4 and by the duration
                        // in seconds gives a percentage: 30000000 / 1e4 / 120 = 25. Math.Min caps
                        // the value at 100.
                        Match match = Regex.Match(line, @"^out_time_us=(\d+)");
                        if (match.Success && duration > 0 && !task.Removed && progressEventHandler != null)
                            progressEventHandler(task.Id, Math.Min(100, long.Parse(match.Groups[1].Value) / 1e4 / duration));
                    }
                    // When output is read asynchronously, this wait also lets the stderr handler
                    // finish, so lastMessage holds ffmpeg's final line.
                    process.WaitForExit();
                    // A killed task exits with a nonzero code but is not logged as a failure.
                    if (process.ExitCode != 0 && !task.Removed)
                        log.Error("ffmpeg failed (" + process.ExitCode + "): " + lastMessage);
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                // Reached when Process.Start throws, for example when ffmpeg cannot be found.
                log.Error("ffmpeg could not run: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Called while the task lock is held. Kill throws InvalidOperationException when the
        /// process has already exited, and that case is ignored.
        /// </summary>
        private static void Cancel(Task task)
        {
            task.Removed = true;
            try
            {
                if (task.Process != null)
                    task.Process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private static string Argument(string format, double value)
        {
            // Values of zero or below give "". For example, ("-r {0}", 29.97) gives "-r 29.97 ".
            return value > 0 ? string.Format(CultureInfo.InvariantCulture, format, value) + " " : "";
        }
    }
}
