/*
 * Runs a queue of media download tasks on one background worker thread. Each task is first
 * detected through the native downloader, which returns stream information as JSON. The selected
 * stream is then downloaded and, when needed, merged with a separate audio stream or converted,
 * and results are reported through the public delegate fields. AddTask and ResumeItem queue
 * entries and call Start, which creates a worker running ProcessTasks; that worker sends items, or
 * a playlist's chosen sub-items, through ProcessItem, DetectItem and DownloadItem. Stop,
 * RemoveTask and PauseItem set isExiting and stopEvent so the worker ends; helper threads then
 * wait for it to die and restart the queue. Native calls are serialized on nativeLock, and the
 * static detectFinishedEvent lets only one detection run at a time across all instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;

using AlnoZa.AppFxApi;

using AlnoZa.Utils;

using AlnoZa.VideoUtils;

using RtmpDownloadDotNet;

namespace FreeAllDownload
{
    public partial class VideoDownloadHelper
    {
        /// <summary>
        /// Child id passed to every event. ProcessTasks sets it from the entry's or sub-item's Id,
        /// and AddJob overwrites it with a new job id for playlist members.
        /// </summary>
        private ulong childId;
        /// <summary>
        /// Top-level id passed to every event: the item's ParentId when nonzero, else its own Id,
        /// and AddJob's new job id for standalone items.
        /// </summary>
        private ulong taskId;

        /// <summary>
        /// Phase of the item being processed. DetectItem, TrackProgress and the RTMP callbacks
        /// write it, and ProcessItem, DownloadItem and ResumeDownload read it to decide the next
        /// step.
        /// </summary>
        public VideoDownloadHelper.State state;
        private PropsProvider props;
        /// <summary>
        /// Extension passed to BuildOutputFileName when output names are built.
        /// </summary>
        private string extension;
        /// <summary>
        /// Progress percentage seen at SpeedWorker's previous sample; each speed sample is computed
        /// from the difference.
        /// </summary>
        private float lastProgress;
        /// <summary>
        /// Milliseconds between speed samples. It is also the divisor that turns a byte delta into
        /// a per-second rate.
        /// </summary>
        private int speedUpdateInterval;
        /// <summary>
        /// Shared by all instances: receives getMediaUrlInfo output. The release timer may shrink
        /// it and set it to null, so callers go through GetInfoBuffer.
        /// </summary>
        private static StringBuilder infoBuffer;
        /// <summary>
        /// Shared by all instances: receives addJob_raw output. It is cleared before each call.
        /// </summary>
        private static StringBuilder jobBuffer;
        private const int InfoBufferSize = 16000;
        private const int JobBufferSize = 4000;
        /// <summary>
        /// FIFO queue of pending entries, guarded by tasksLock. AddTask may insert at a position,
        /// and ResumeItem uses position 0.
        /// </summary>
        private List<VideoDownloadHelper.TaskEntry> tasks;
        private object tasksLock;
        /// <summary>
        /// Serializes calls into NativeDownloader between the worker and callers such as
        /// RemoveTask, Stop and RemoveAllTasks.
        /// </summary>
        private object nativeLock;
        /// <summary>
        /// Makes Start's check for a live worker and the creation of a new one one step, so
        /// concurrent callers cannot start two workers.
        /// </summary>
        private object startLock;
        private Thread workerThread;
        /// <summary>
        /// Set by Stop and PauseWorker and cleared only by Start. The worker loops poll it, and
        /// every event is raised only while it is false, so a stopped run reports nothing more.
        /// </summary>
        private bool isExiting;
        /// <summary>
        /// Created disabled. DetectItem disables it while the info buffer is in use and afterwards
        /// arms it once for 30 seconds to run ReleaseInfoBuffer.
        /// </summary>
        private Timer bufferReleaseTimer;
        /// <summary>
        /// Entry the worker is handling, removed from tasks already; null when idle. Stop and
        /// RemoveTask use it to find the running native download.
        /// </summary>
        private VideoDownloadHelper.TaskEntry currentTask;
        /// <summary>
        /// Playlist sub-item being processed, or null for a standalone item. Stop prefers it over
        /// currentTask's item when picking download ids.
        /// </summary>
        private DliItem currentSubItem;
        private RtmpDownloadMgr rtmpManager;
        /// <summary>
        /// Set by DownloadItem when the selected stream has video only, which makes it fetch audio
        /// and merge after the video phase.
        /// </summary>
        private bool isVideoOnly;
        private ILogWriter logWriter;
        /// <summary>
        /// False while a worker run is in progress. It is true before any run, after
        /// RemoveAllTasks, and after a run ends or WaitAndRestart finds the queue empty.
        /// </summary>
        private bool isFinished;
        public VideoDownloadHelper.OnErrorEventHandler errorEventHandler;
        public VideoDownloadHelper.OnProgressEventHandler progressEventHandler;
        public VideoDownloadHelper.OnCalcDownloadSpeedEventHandler calcDownloadSpeedEventHandler;
        public VideoDownloadHelper.OnCompletedEventHandler downloadCompletedEventHandler;
        public VideoDownloadHelper.OnDetectCompletedEventHandler detectCompletedEventHandler;
        public VideoDownloadHelper.OnPlaylistCompletedEventHandler playlistDownloadCompletedEventHandler;
        public VideoDownloadHelper.OnPlaylistCompletedEventHandler playlistDetectCompletedEventHandler;
        public VideoDownloadHelper.OnFullCompleteEventHandler fullCompleteEventHandler;
        /// <summary>
        /// Shared by all instances: released by the RTMP completion and failure callbacks and by
        /// Stop, to end DownloadVideo's wait for a live-stream download.
        /// </summary>
        private static ManualResetEvent downloadFinishedEvent;
        /// <summary>
        /// Per-instance stop signal. Start resets it, and it is the first handle in DetectItem's
        /// wait so a stop ends that wait.
        /// </summary>
        private ManualResetEvent stopEvent;
        /// <summary>
        /// Shared by all instances and starts signaled. DetectItem resets it to claim the single
        /// detection slot, and every exit path of a detection sets it again.
        /// </summary>
        private static ManualResetEvent detectFinishedEvent;

        public VideoDownloadHelper(PropsProvider provider, string sExtention, ILogWriter log)
        {
            this.stopEvent = new ManualResetEvent(false);
            VideoDownloadHelper.InitializeDownloadLibrary();
            this.tasksLock = new object();
            this.nativeLock = new object();
            this.startLock = new object();
            this.logWriter = log;
            // A due time and period of -1 create the timer disabled, so the buffer is released
            // only after DetectItem arms it.
            this.bufferReleaseTimer = new Timer(new TimerCallback(this.ReleaseInfoBuffer), null, -1, -1);
            this.state = VideoDownloadHelper.State.Initialization;
            this.extension = sExtention;
            this.tasks = new List<VideoDownloadHelper.TaskEntry>();
            this.props = provider;
            this.isExiting = false;
            // Stays true until a worker actually starts, because ProcessTasks clears it at its
            // beginning.
            this.isFinished = true;
            // One-second sampling interval used by SpeedWorker and by its speed formula.
            this.speedUpdateInterval = 1000;
            this.WomC5C0DRKGN02DJ2sp(this);
        }

        /// <summary>
        /// Queues an entry and makes sure a worker runs. A position of zero or more inserts at that
        /// index, and a negative position appends. Start is called while tasksLock is held; if a
        /// worker is already alive it returns false, and the running worker's loop picks the entry
        /// up.
        /// </summary>
        public void AddTask(DliItem data, VideoDownloadHelper.Mode mode, int position = -1)
        {
            lock (tasksLock)
            {
                if (position >= 0)
                    tasks.Insert(position, new VideoDownloadHelper.TaskEntry(data, mode));
                else
                    tasks.Add(new VideoDownloadHelper.TaskEntry(data, mode));

                Start();
            }
        }

        /// <summary>
        /// Runs on its own thread after RemoveTask. If the worker was told to exit, it polls every
        /// 100 ms until that thread has died, then restarts processing for any entries left, or
        /// marks the helper finished when the queue is empty. An argument that is not a DliItem
        /// does nothing.
        /// </summary>
        private void WaitAndRestart(object e)
        {
            logWriter.Debug("Stopping cancelation thread");
            DliItem dliItem = e as DliItem;
            if (dliItem != null)
            {
                if (isExiting && workerThread != null)
                {
                    // Start only creates a worker when the old one is dead, so waiting here keeps
                    // the restart from being a no-op while the stopping worker winds down.
                    while (IsThreadAlive(workerThread))
                        SleepFor(100);
                }

                if (GetQueueCount(tasks) > 0)
                    Start();
                else
                    isFinished = true;
            }
            logWriter.Debug("Exit Stopping cancelation thread");
        }

        /// <summary>
        /// Finds an entry by reference equality of its Item and returns the first match, or null.
        /// Monitor locks are reentrant, so callers already holding tasksLock can call this.
        /// </summary>
        private VideoDownloadHelper.TaskEntry FindTask(DliItem e)
        {
            lock (tasksLock)
            {
                foreach (VideoDownloadHelper.TaskEntry current in tasks)
                {
                    if (current.Item == e)
                        return current;
                }
            }

            return null;
        }

        /// <summary>
        /// For a playlist item, removes each of its sub-items. RemoveTask is passed true so that no
        /// restart thread is started for each child.
        /// </summary>
        private void RemoveSubItems(DliItem e)
        {
            DliItemInfo userData;
            if (!e.IsMultiItem || (userData = e.UserData as DliItemInfo).SubItems == null)
                return;
            foreach (DliItem dliItem in userData.SubItems)
                RemoveTask(dliItem, true);
        }

        /// <summary>
        /// Removes an item from processing. If it is the entry being processed, that entry is
        /// stopped and its native job removed. Its queued entry is then dropped, or, for a playlist
        /// that is not queued itself, its sub-items are. Unless this is a child removal, a
        /// WaitAndRestart thread is then started outside the lock; it waits for the stopped worker
        /// and resumes the rest of the queue.
        /// </summary>
        public void RemoveTask(DliItem it, bool bRemoveChildItem = false)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(WaitAndRestart));
            lock (tasksLock)
            {
                // Compares by reference with the top-level entry being handled.
                if (currentTask != null && currentTask.Item == it)
                {
                    Stop();
                    lock (nativeLock)
                        NativeDownloader.dlhpr_removeJob((it.UserData as DliItemInfo).Id);
                }

                // The running entry was already taken off the queue by DequeueTask, so for it
                // FindTask normally returns null and the playlist branch below may run.
                var taskToRemove = FindTask(it);

                if (taskToRemove != null && tasks.Contains(taskToRemove))
                {
                    tasks.Remove(taskToRemove);
                }
                else if (it.IsMultiItem)
                {
                    RemoveSubItems(it);
                }
            }
            if (bRemoveChildItem)
                return;
            StartThread(thread, it);
        }

        /// <summary>
        /// Stops the current download and every RTMP download, then removes the native job of each
        /// queued entry. An Id of 0 means AddJob has not yet created a job, so those entries are
        /// skipped. The queue and currentTask are then cleared.
        /// </summary>
        public void RemoveAllTasks()
        {
            lock (tasksLock)
            {
                Stop();

                if (rtmpManager != null)
                {
                    rtmpManager.stopDownloadAll();
                }

                foreach (VideoDownloadHelper.TaskEntry current in tasks)
                {
                    var item = (DliItem)current.Item;
                    var itemInfo = item.UserData as DliItemInfo;
                    if (itemInfo.Id > 0)
                    {
                        lock (nativeLock)
                        {
                            NativeDownloader.dlhpr_removeJob(itemInfo.Id);
                        }
                    }
                }
                currentTask = null;
                tasks.Clear();
            }
            isFinished = true;
        }

        public bool IsFinished
        {
            get
            {
                return isFinished;
            }
        }

        /// <summary>
        /// Returns true only when a new worker thread was created. False means a worker is still
        /// alive and will drain the queue itself.
        /// </summary>
        public bool Start()
        {
            lock (startLock)
            {
                if (workerThread == null || !IsThreadAlive(workerThread))
                {
                    // Both stop signals are cleared before the thread starts; otherwise the new
                    // worker would see the previous stop and exit at once.
                    isExiting = false;
                    VideoDownloadHelper.ResetEvent(stopEvent);
                    workerThread = new Thread(new ThreadStart(ProcessTasks));
                    VideoDownloadHelper.StartWorker(workerThread);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops work, releases the RTMP manager so the next GetRtmpManager creates a fresh one,
        /// and aborts a worker that is still alive. It always returns true.
        /// </summary>
        public bool Close()
        {
            Stop();

            if (rtmpManager != null)
            {
                rtmpManager.uninitialize();
                rtmpManager = null;
                this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(60852));
            }

            if (workerThread != null && IsThreadAlive(workerThread))
            {
                VideoDownloadHelper.AbortThread(workerThread);
            }

            return true;
        }

        /// <summary>
        /// Stops the native video and audio downloads of the active item (the sub-item when one is
        /// set) and its RTMP download. Any exception from the RTMP manager is swallowed. It then
        /// sets isExiting and releases both events. It does not wait for the worker; callers that
        /// need that poll IsThreadAlive. It always returns true.
        /// </summary>
        public bool Stop()
        {
            if (currentTask != null)
            {
                object item = currentSubItem != null ? currentSubItem : currentTask.Item;
                DliItem dliItem = (DliItem)item;
                lock (nativeLock)
                {
                    if ((dliItem.UserData as DliItemInfo).DownloadVideoId > 0)
                    {
                        NativeDownloader.stop((dliItem.UserData as DliItemInfo).DownloadVideoId);
                    }

                    if ((dliItem.UserData as DliItemInfo).DownloadAudioId > 0)
                    {
                        NativeDownloader.stop((dliItem.UserData as DliItemInfo).DownloadAudioId);
                    }

                    try
                    {
                        // The RTMP download, when there is one, is keyed by DownloadVideoId,
                        // because DownloadVideo stores the id from startDownload there.
                        if (rtmpManager != null
                            && rtmpManager.existsDownload((dliItem.UserData as DliItemInfo).DownloadVideoId))
                        {
                            rtmpManager.stopDownload((dliItem.UserData as DliItemInfo).DownloadVideoId);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            isExiting = true;

            // Setting stopEvent ends DetectItem's wait. Setting downloadFinishedEvent ends
            // DownloadVideo's wait on an RTMP download.
            VideoDownloadHelper.SetEvent(this.stopEvent);
            VideoDownloadHelper.SetEvent(VideoDownloadHelper.downloadFinishedEvent);

            logWriter.Debug("1. bExiting == " + isExiting);

            return true;
        }

        /// <summary>
        /// Runs on its own thread after a successful native pause. It stops the worker and waits
        /// until it has died, drops the paused item's entry if it is still queued, and restarts the
        /// worker for the remaining entries. ResumeItem later queues the item again in Resume mode.
        /// </summary>
        private void PauseWorker(object e)
        {
            logWriter.Debug("Pausing...");
            DliItem dliItem = e as DliItem;
            if (dliItem != null)
            {
                isExiting = true;
                VideoDownloadHelper.SetEvent(stopEvent);
                while (IsThreadAlive(workerThread))
                    SleepFor(100);

                lock (tasksLock)
                {
                    VideoDownloadHelper.TaskEntry v = FindTask(dliItem);
                    if (v != null && this.tasks.Contains(v))
                        tasks.Remove(v);
                    if (GetQueueCount(tasks) > 0)
                        this.Start();
                }
            }
            logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61092));
        }

        /// <summary>
        /// Pauses the native download of an item. The audio id is preferred because for a
        /// video-only stream audio is fetched after the video, so a nonzero audio id marks the
        /// later phase. Example: video id 5 and audio id 0 pauses job 5. With both ids at 0 the
        /// result is -1 and nothing is called. Only a zero result starts PauseWorker. The return
        /// value is the native result or -1.
        /// </summary>
        public int PauseItem(DliItem it)
        {
            int result = 0;
            uint num;
            if ((it.UserData as DliItemInfo).DownloadAudioId > 0)
                num = (it.UserData as DliItemInfo).DownloadAudioId;
            else if ((it.UserData as DliItemInfo).DownloadVideoId > 0)
                num = (it.UserData as DliItemInfo).DownloadVideoId;
            else
                num = 0U;
            if (num <= 0U)
                result = -1;
            else
                result = NativeDownloader.pauseDownload(num);
            if (result == 0)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(PauseWorker));
                StartThread(thread, it);
            }
            else
            {
                logWriter.Debug((string)ConcatObjectArray(new object[] { StringTable.StringResources2.N1mX7xnWqy(61204), num, StringTable.StringResources2.N1mX7xnWqy(61262), result }));
            }
            return result;
        }

        /// <summary>
        /// Puts the item at the front of the queue in Resume mode and always returns 0. The native
        /// resume result is reported later through errorEventHandler by ResumeDownload.
        /// </summary>
        public int ResumeItem(DliItem it)
        {
            int result = 0;
            AddTask(it, VideoDownloadHelper.Mode.Resume, 0);
            return result;
        }

        private StringBuilder GetInfoBuffer()
        {
            // A buffer that is missing or emptied (shrunk by the release timer) is replaced with a
            // fresh one of full size. Callers must take it through this method, because the release
            // timer may have dropped it.
            if (VideoDownloadHelper.infoBuffer == null || VideoDownloadHelper.infoBuffer.Capacity < InfoBufferSize)
                VideoDownloadHelper.infoBuffer = new StringBuilder(InfoBufferSize);
            return VideoDownloadHelper.infoBuffer;
        }

        /// <summary>
        /// Timer callback that clears the shared info buffer, shrinks it to capacity 1, drops it
        /// and forces a collection. It locks the same builder that DetectItem locks, so it waits
        /// for a detection that holds it.
        /// </summary>
        private void ReleaseInfoBuffer(object timerState)
        {
            if (VideoDownloadHelper.infoBuffer == null)
                return;

            StringBuilder stringBuilder = VideoDownloadHelper.infoBuffer;
            lock (stringBuilder)
            {
                // Length must be zero first, because setting Capacity below the current Length
                // throws ArgumentOutOfRangeException.
                SetBuilderLength(VideoDownloadHelper.infoBuffer, 0);
                SetBuilderCapacity(VideoDownloadHelper.infoBuffer, 1);
                VideoDownloadHelper.infoBuffer = null;
                VideoDownloadHelper.CollectGarbage();
            }
        }

        /// <summary>
        /// Creates the RTMP manager on first use, subscribes its five events, and initializes it
        /// with the install folder combined with the application name read from the AppId property.
        /// An initialization failure is only logged, and the manager is still cached and returned,
        /// so DownloadVideo checks isInitialized before using it.
        /// </summary>
        private RtmpDownloadMgr GetRtmpManager()
        {
            if (this.rtmpManager == null)
            {
                this.rtmpManager = new RtmpDownloadMgr();
                this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61286));
                this.rtmpManager.DownloadProgressEvent += new RtmpDownloadMgr.DownloadProgressEventHandler(OnRtmpProgress);
                this.rtmpManager.DownloadStartedEvent += new RtmpDownloadMgr.DownloadStartedEventHandler(OnRtmpStarted);
                this.rtmpManager.DownloadFailedEvent += new RtmpDownloadMgr.DownloadFailedEventHandler(OnRtmpFailed);
                this.rtmpManager.DownloadCompleteEvent += new RtmpDownloadMgr.DownloadCompleteEventHandler(OnRtmpComplete);
                this.rtmpManager.DownloadOptionsChangedEvent += new RtmpDownloadMgr.DownloadOptionsChangedEventHandler(OnRtmpOptionsChanged);
                string pluginInstallPath =
                        Path.Combine(
                            FileUtils.InstallDir,
                            Programs.GetHumanName(
                                (Programs.ID)this.props.getInt(Defs.PN.AppId.ToString())
                            )
                        );
                try
                {
                    this.rtmpManager.initialize(pluginInstallPath);
                    this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61336) + pluginInstallPath);
                }
                catch (Exception ex)
                {
                    this.logWriter.Error(StringTable.StringResources2.N1mX7xnWqy(61384) + ex.ToString());
                }
            }

            return this.rtmpManager;
        }

        /// <summary>
        /// Forwards RTMP progress as a DownloadProgressData object, unlike TrackProgress, which
        /// passes a plain percentage. Nothing is sent after a stop.
        /// </summary>
        private void OnRtmpProgress(ulong downloadId, long bytes, float progress, float speed, float timeLeft)
        {
            if (this.progressEventHandler != null && !this.isExiting)
            {
                this.progressEventHandler(this.taskId, this.childId, new DownloadProgressData(progress, speed, timeLeft));
            }
        }

        private void OnRtmpStarted(ulong downloadId)
        {
        }

        /// <summary>
        /// Marks the video phase done and releases DownloadVideo's wait on downloadFinishedEvent.
        /// </summary>
        private void OnRtmpComplete(ulong downloadId)
        {
            this.state = VideoDownloadHelper.State.DownloadVideoSuccessful;
            VideoDownloadHelper.SetEvent(VideoDownloadHelper.downloadFinishedEvent);
        }

        /// <summary>
        /// Reports only the first failure. Further failures while the state is already
        /// DownloadVideoFailed are ignored, while the wait is still released on the first one.
        /// </summary>
        private void OnRtmpFailed(ulong downloadId, int reason, int error)
        {
            if (this.state == VideoDownloadHelper.State.DownloadVideoFailed)
                return;
            this.logWriter.Debug((string)ConcatObjectArray(new object[] { StringTable.StringResources2.N1mX7xnWqy(61432), reason, StringTable.StringResources2.N1mX7xnWqy(61480), error }));
            if (!this.isExiting && this.errorEventHandler != null)
                this.errorEventHandler(this.taskId, this.childId, error);
            this.state = VideoDownloadHelper.State.DownloadVideoFailed;
            VideoDownloadHelper.SetEvent(VideoDownloadHelper.downloadFinishedEvent);
        }

        /// <summary>
        /// When the RTMP manager reports changed options (any nonzero value), its current output
        /// path is stored on the info of the item being downloaded. For a playlist that is the
        /// sub-item. Later steps then work with the file that was actually written.
        /// </summary>
        private void OnRtmpOptionsChanged(ulong downloadId, int changed)
        {
            if (changed == 0)
                return;
            var item = currentTask.Item;
            DliItemInfo itemInfo = ((DliItem)(item)).IsMultiItem ? currentSubItem.UserData as DliItemInfo : (currentTask.Item as DliItem).UserData as DliItemInfo;
            string downloadOutput = this.GetRtmpManager().getDownloadOutput(downloadId);
            if (string.IsNullOrEmpty(downloadOutput))
                return;
            itemInfo.OutputFileNameAfterDownloading = downloadOutput;
        }

        /// <summary>
        /// Takes the front entry under tasksLock, or returns null when the queue is empty, for
        /// example when a concurrent removal emptied it after ProcessTasks checked the count.
        /// </summary>
        private VideoDownloadHelper.TaskEntry DequeueTask()
        {
            VideoDownloadHelper.TaskEntry v = null;
            lock (this.tasksLock)
            {
                if (VideoDownloadHelper.GetQueueCount(this.tasks) > 0)
                {
                    v = this.tasks[0];
                    this.tasks.Remove(v);
                }
            }

            return v;
        }

        /// <summary>
        /// Creates a native job for the item's URL, which returns the URL type and the job id. A
        /// nonzero result is logged and returned without changing the item. On success the id is
        /// stored, and it becomes childId for a playlist member or taskId otherwise, so the events
        /// that follow carry the new id.
        /// </summary>
        private int AddJob(DliItem e)
        {
            DliItemInfo userData = e.UserData as DliItemInfo;
            int urlType = 0;
            uint parentJobId = 0;
            uint jobId = 0;
            if (this.logWriter != null)
            {
                this.logWriter.Debug("Start Detecting " + e.Url);
            }
            // The job buffer is static and shared, so it is cleared before each call. JobBufferSize is
            // its allocated capacity.
            SetBuilderLength(VideoDownloadHelper.jobBuffer, 0);
            int result;
            lock (this.nativeLock)
            {
                result = NativeDownloader.addJob_raw(e.Url, VideoDownloadHelper.jobBuffer, JobBufferSize, ref urlType, ref parentJobId, ref jobId);
            }
            if (result != 0)
            {
                this.logWriter.Error("dlhprError " + result);
                return result;
            }
            userData.UrlType = urlType;
            userData.Id = jobId;

            if (userData.BelongsToPlaylist)
                this.childId = jobId;
            else
                this.taskId = jobId;

            return result;
        }

        /// <summary>
        /// Worker loop. It dequeues entries one at a time until the queue is empty or a stop is
        /// seen, and sends each item, or each selected playlist sub-item, through ProcessItem.
        /// Playlist completion events are raised per entry, and fullComplete once at the end.
        /// </summary>
        private void ProcessTasks()
        {
            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61618));
            this.isFinished = false;
            // The count is read without the lock; a queue emptied in between makes DequeueTask
            // return null, which ends the loop below.
            while (VideoDownloadHelper.GetQueueCount(this.tasks) > 0)
            {
                if (this.isExiting)
                {
                    this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61702));
                    break;
                }

                this.currentTask = this.DequeueTask();
                if (this.currentTask == null)
                    break;

                DliItem taskItem = (DliItem)this.currentTask.Item;
                DliItemInfo userData = taskItem.UserData as DliItemInfo;
                // Children report under their parent's id when they have one, so handlers can
                // group them.
                this.taskId = (userData.ParentId > 0U ? userData.ParentId : userData.Id);
                this.childId = userData.Id;
                this.currentSubItem = null;

                if (taskItem.IsMultiItem)
                {
                    // The copy is built only when CheckedSubItems is set, but it copies SubItems
                    // and filters them by each item's Checked flag. Iterating a copy means a
                    // concurrent RemoveTask cannot break the enumeration.
                    if (userData != null && userData.CheckedSubItems != null)
                    {
                        if (!this.IsDetectMode())
                            userData.StartDownloadTime = VideoDownloadHelper.GetNow();
                        List<DliItem> dliItemList = new List<DliItem>();
                        dliItemList.AddRange(userData.SubItems);

                        foreach (DliItem dliItem in dliItemList)
                        {
                            // A stop in the middle of a playlist returns from the worker directly
                            // and skips the completion events and the end-of-run bookkeeping
                            // below.
                            if (this.isExiting)
                            {
                                this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61762));
                                return;
                            }

                            // Checked sub-items are processed in every mode. Failed ones are
                            // processed too when the entry is in ReDownloadOnlyFailed mode.
                            if (dliItem.Checked || (dliItem.State == DliItem.ItemState.Failed && this.currentTask.TaskMode == VideoDownloadHelper.Mode.ReDownloadOnlyFailed))
                            {
                                // A sub-item without an id yet keeps the parent's id as child
                                // until AddJob assigns one during detection.
                                if ((dliItem.UserData as DliItemInfo).Id > 0U)
                                    this.childId = (dliItem.UserData as DliItemInfo).Id;
                                this.currentSubItem = dliItem;
                                this.ProcessItem(dliItem);
                            }
                        }
                    }

                    // Only one of the two playlist events fires, chosen by the mode: download
                    // completion outside detection, detection completion in Detect or ReDetect
                    // mode.
                    if (!this.isExiting && !this.IsDetectMode() && this.playlistDownloadCompletedEventHandler != null)
                        this.playlistDownloadCompletedEventHandler(this.taskId);

                    if (!this.isExiting && this.IsDetectMode() && this.playlistDetectCompletedEventHandler != null)
                        this.playlistDetectCompletedEventHandler(this.taskId);
                }
                else
                {
                    this.ProcessItem(taskItem);
                }

                // After a download entry, DeleteMatchingFilesPrimary is run on the item's output
                // folder, and a nonzero count is logged.
                if (!this.IsDetectMode())
                {
                    this.logWriter.Debug("Start downloaded " + userData.OutputFolder);
                    int deletedCount = MediaDownloader.DownloadHelpers.DeleteMatchingFilesPrimary(userData.OutputFolder, true);
                    if (deletedCount != 0)
                        this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61926));
                }
            }

            // fullComplete is raised only when the queue emptied without a stop and the last task
            // was not a detection. Tasks its handler queued (the retry pass) found this worker
            // alive, so it runs them.
            this.isFinished = true;
            if (!this.isExiting && !this.IsDetectMode() && fullCompleteEventHandler != null)
            {
                this.fullCompleteEventHandler();
                // The handler may queue more entries. Since this thread is still alive, Start
                // created no new worker, so the run recurses here to handle them.
                if (VideoDownloadHelper.GetQueueCount(this.tasks) > 0)
                    this.ProcessTasks();
            }
            this.currentTask = null;
            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(61986));
        }

        /// <summary>
        /// True for Detect and ReDetect, and false when no entry is being processed.
        /// </summary>
        private bool IsDetectMode()
        {
            return this.currentTask != null && (this.currentTask.TaskMode == VideoDownloadHelper.Mode.Detect || this.currentTask.TaskMode == VideoDownloadHelper.Mode.ReDetect);
        }

        /// <summary>
        /// Connection count. With a proxy, the proxy setting is used, with its default. Otherwise a
        /// configured count strictly between 0 and the default is used. For an activated product
        /// the configured value is used, defaulting to the accelerated count, and otherwise the
        /// plain default. Example: not activated and configured 0 gives DEFAULT_NR_OF_CONNECTIONS.
        /// </summary>
        private int GetConnectionCount()
        {
            int num = 0;
            if (this.IsProxyUsed())
                return this.props.@get<int>(Main.PropertyNames.NumberOfConnectionsThroughProxy.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
            num = this.props.@get<int>(Main.PropertyNames.NumberOfConnections.ToString(), 0);
            if (num > 0 && num < Main.DEFAULT_NR_OF_CONNECTIONS)
                return num;
            if (this.props.getBool(Defs.PN.IsActivated.ToString()))
                return this.props.@get<int>(Main.PropertyNames.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION);
            return Main.DEFAULT_NR_OF_CONNECTIONS;
        }

        /// <summary>
        /// Handles one item. Completed items and calls after a stop are skipped, and Resume mode
        /// goes straight to ResumeDownload without detection. Otherwise the item is detected, and
        /// downloaded only when the entry is not detection-only and the state says detection
        /// succeeded.
        /// </summary>
        private void ProcessItem(DliItem e)
        {
            if (e.State == DliItem.ItemState.Completed || this.isExiting)
                return;

            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(62072));

            if (this.currentTask.TaskMode == VideoDownloadHelper.Mode.Resume)
            {
                this.ResumeDownload(e);
                return;
            }

            this.DetectItem(e);
            // A playlist entry may get its id only while DetectItem waits for the other helper's
            // detection, so the child id is taken again once detection is done.
            if ((e.UserData as DliItemInfo).Id > 0U)
                this.childId = (e.UserData as DliItemInfo).Id;

            if (!this.IsDetectMode() && this.state == VideoDownloadHelper.State.DetectionSucceeded)
            {
                this.DownloadItem(e);
                return;
            }

            if (this.state != VideoDownloadHelper.State.DetectionSucceeded)
                this.logWriter.Debug("No longer wait detecting " + e.Url);
        }

        /// <summary>
        /// Raises the error event unless stopping, then marks detection as failed so ProcessItem
        /// will not download.
        /// </summary>
        private void ReportDetectError(int e)
        {
            if (this.errorEventHandler != null && !isExiting)
                this.errorEventHandler(this.taskId, this.childId, e);
            this.state = VideoDownloadHelper.State.DetectionFailed;
        }

        /// <summary>
        /// Detects one item and fills its DliItemInfo with streams, cookies, upload date and output
        /// name, then raises detectCompleted with a copy carrying the title, duration, user and
        /// thumbnail. It first waits for a stop or for the shared detection slot. Every failure
        /// reports an error and sets detectFinishedEvent again before returning.
        /// </summary>
        private void DetectItem(DliItem e)
        {
            WaitHandle[] waitHandles = new WaitHandle[2];
            waitHandles[0] = stopEvent;
            waitHandles[1] = detectFinishedEvent;
            // WaitAny returns the lowest index among the signaled handles, so a stop wins even
            // when the detection slot is free too. Resetting claims the slot, and other instances
            // wait here until it is set again.
            if (WaitAnyHandle(waitHandles) == 0)
                return;
            ResetEvent(detectFinishedEvent);
            logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(62200));

            DliItemInfo itemInfo = e.UserData as DliItemInfo;
            StringBuilder stringBuilder = GetInfoBuffer();

            lock (stringBuilder)
            {
                // Detection runs on ReDetect, for a playlist member without a job, or for a
                // standalone item with a job whose streams are not ready. In every other case,
                // such as a standalone item with Id 0 or one already marked ready, the block is
                // skipped and the state becomes DetectionSucceeded.
                if (currentTask.TaskMode == VideoDownloadHelper.Mode.ReDetect || (itemInfo.Id == 0 && itemInfo.BelongsToPlaylist || (itemInfo.Id > 0 && !itemInfo.BelongsToPlaylist && !itemInfo.ItemsReadyToDownload)))
                {
                    int val;
                    if (currentTask.TaskMode == Mode.ReDetect)
                    {
                        val = -10;
                        NativeDownloader.setProperty("speedUp.videoCountLimit", val.ToString());
                    }
                    else
                    {
                        // The limit is -10 for full detection, -2 for audio-only optimized
                        // detection and -3 otherwise. ReDetect always uses -10.
                        val = props.getBool(Main.PropertyNames.FullDetection.ToString()) ? -10 : (props.getBool(Main.PropertyNames.AudioOnlyOptimizedDetection.ToString()) ? -2 : -3);
                        NativeDownloader.setProperty("speedUp.videoCountLimit", val.ToString());
                    }

                    int contaminatedResult = 0;

                    // A new job is created only when the item has none or on ReDetect. On failure
                    // the item's stored LastError is reported, not the addJob code.
                    if ((itemInfo != null && itemInfo.Id == 0) || currentTask.TaskMode == Mode.ReDetect)
                    {
                        contaminatedResult = AddJob(e);

                        if (contaminatedResult != 0)
                        {
                            this.logWriter.Error("Error Detecting " + contaminatedResult);
                            this.ReportDetectError((int)itemInfo.LastError);

                            SetEvent(detectFinishedEvent);
                            return;
                        }
                    }

                    // The release timer is disabled so it cannot drop the shared buffer between
                    // the native call and the reads that follow.
                    ChangeTimer(bufferReleaseTimer, -1, -1);
                    // Fresh item with the same URL. It receives the detected metadata and shares
                    // itemInfo through UserData, and it is what detectCompleted handlers receive.
                    DliItem itemCopy = new DliItem(e.Url);
                    // The buffer is checked for this text to tell an error message from JSON
                    // stream information.
                    string errorMarker = "Error text";

                    // Step 3 - get stream description
                    try
                    {
                        Main.WriteExtraDebugLogDBG("getMediaUrlInfo", e);
                        lock (nativeLock)
                        {
                            this.logWriter.Debug("getMediaUrlInfo " + itemInfo.Id + " " + currentTask.TaskMode);
                            // The capacity passed here is InfoBufferSize, the size the buffer is
                            // created with in GetInfoBuffer and the static constructor.
                            contaminatedResult = NativeDownloader.getMediaUrlInfo_raw(itemInfo.Id,
                              GetInfoBuffer(),
                              InfoBufferSize);
                        }
                        Main.WriteExtraDebugLogDBG("", e);

                        // LastError is set even when the call succeeds; the component result is
                        // mapped to the internal error code.
                        itemInfo.LastError = VssErrCodes.ComponentErrorToInternalError((uint)contaminatedResult);
                        if (contaminatedResult != 0)
                        {
                            this.logWriter.Error(StringTable.StringResources2.N1mX7xnWqy(62516) + contaminatedResult);

                            if (StringContains(GetInfoBuffer().ToString(), errorMarker))
                            {
                                // TrimStart with a char array removes leading characters that
                                // occur anywhere in the marker, not the marker as a fixed prefix;
                                // the quotes are removed afterwards.
                                string text = GetInfoBuffer().ToString().TrimStart(errorMarker.ToCharArray()).TrimEnd(StringTable.StringResources2.N1mX7xnWqy(62584).ToCharArray());
                                text = text.TrimStart('"');
                                text = text.TrimEnd('"');
                                itemInfo.LastErrorMessage = Functions.Utf8ToUnicode(text); // Use actual error from back-end.
                            }

                            this.ReportDetectError((int)itemInfo.LastError);
                            VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logWriter.Error("Fatal Fatal fatal " + ex.ToString());
                        this.ReportDetectError(100);
                        VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                        return;
                    }

                    // Subtitle URLs are fetched only when subtitles are enabled. The result is
                    // split on semicolons with empty entries dropped, so "a;;b" gives two URLs. A
                    // nonzero result leaves CcUrls unchanged.
                    uint size = 20480U;
                    StringBuilder ccUrls = new StringBuilder((int)size);
                    if (props.getBool(Main.PropertyNames.DownloadSubtitles.ToString()))
                    {
                        int ccUrlsValue = NativeDownloader.getCcUrls(itemInfo.Id, ccUrls, size);
                        if (ccUrlsValue == 0)
                        {
                            itemInfo.CcUrls = ccUrls.ToString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        }
                    }

                    // Step 4 - deserialize the information into the structures
                    if (StringContains(GetInfoBuffer().ToString(), errorMarker))
                    {
                        string text = GetInfoBuffer().ToString().TrimStart(errorMarker.ToCharArray()).TrimEnd(StringTable.StringResources2.N1mX7xnWqy(62656).ToCharArray());
                        text = text.TrimStart('"');
                        text = text.TrimEnd('"');
                        itemInfo.LastErrorMessage = text; // Use actual error from back-end.
                        ReportDetectError(101);
                        VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                        return;
                    }

                    string detectJsonResult = GetInfoBuffer().ToString();

                    // The deserializer fills this new provider with the info fields and its
                    // m_vStreams list with the streams. A nonzero parse result is reported as 103.
                    PropsProvider provider = new PropsProvider(null);
                    var parser = new VideoInfoDeserializer(provider);
                    uint contNum = parser.parse(detectJsonResult);

                    if (contNum != 0U)
                    {
                        logWriter.Error(string.Concat("Error deserializing info, ", contNum.ToString(), ", ", parser.getLastError()));
                        ReportDetectError(103);
                        VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                        return;
                    }

                    int duration = 0;
                    string title = "";
                    string user = "";
                    string thumbnail = "";
                    string cookies = "";
                    string uploadDate = "";
                    bool isLiveStream = false;

                    // Each field is read only when present, so missing fields keep the defaults
                    // above.
                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_DURATION.ToString()))
                        duration = provider.@get<int>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_DURATION.ToString(), 0);

                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_THUMBNAIL_URL.ToString()))
                        thumbnail = provider.@get<string>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_THUMBNAIL_URL.ToString(), "");

                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_TITLE.ToString()))
                        title = provider.@get<string>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_TITLE.ToString(), "");

                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_CAPTION.ToString()))
                        user = provider.@get<string>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_CAPTION.ToString(), "");

                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_COOKIES.ToString()))
                        cookies = provider.@get<string>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_COOKIES.ToString(), "");

                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_UPLOAD_DATE.ToString()))
                        uploadDate = provider.@get<string>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_UPLOAD_DATE.ToString(), "");

                    // The live-stream flag counts only when its value is exactly 1.
                    if (provider.containsKey(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_IS_LIVE_STREAM.ToString()))
                        isLiveStream = provider.@get<int>(AlnoZa.dlhpr_extern.MediaUrlInfoField.MEDIA_URL_INFO_FIELD_IS_LIVE_STREAM.ToString(), 0) == 1;

                    // Live streams need both activation and the RTMP plugin. Activation is checked
                    // first: error 4001 when not activated, 4002 when the plugin is missing. A
                    // failing plugin check reports 1.
                    if (isLiveStream)
                    {
                        bool hasRtmpDumpPlugin = false;

                        try
                        {
                            hasRtmpDumpPlugin = this.GetRtmpManager().is3rdPluginInstalled();
                        }
                        catch (Exception e3)
                        {
                            logWriter.Error("Exception " + e3.ToString());
                            ReportDetectError(1);
                            VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                            return;
                        }

                        bool isActivated = props.getBool(Defs.PN.IsActivated.ToString());
                        if (!isActivated || !hasRtmpDumpPlugin)
                        {
                            string errorMessage = !isActivated ? "isLiveStream && MEDIA_URL_INFO_FIELD_IS_LIVE_STREAM && MEDIA_URL_PARSER_PLUGIN_SECONDARY_DOWNLOADING_TOOL_INSTALLED_ID 1" : "isLiveStream && MEDIA_URL_INFO_FIELD_IS_LIVE_STREAM && !MEDIA_URL_PARSER_PLUGIN_SECONDARY_DOWNLOADING_TOOL_INSTALLED_ID";
                            logWriter.Error(errorMessage);
                            ReportDetectError(!isActivated ? 4001 : 4002);
                            VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                            return;
                        }
                    }

                    DateTime uploadDateValue;
                    // An unparseable date is kept as text after unwrapping. Example:
                    // \/Date(123+0000)\/ becomes 123+0000 and then 123UTC.
                    if (MediaDownloader.DownloadHelpers.TryParseDate(uploadDate, out uploadDateValue))
                    {
                        itemInfo.UploadDate = uploadDateValue;
                    }
                    else
                    {
                        uploadDate = uploadDate.Replace("\\/Date(", "");
                        uploadDate = uploadDate.Replace(")\\/", "");
                        uploadDate = uploadDate.Replace("+0000", "UTC");
                        uploadDate = uploadDate.Replace("-0000", "GMT");
                        itemInfo.UploadDateStr = uploadDate;
                    }

                    itemInfo.Cookies = cookies;
                    itemInfo.StreamDefs = parser.m_vStreams;

                    // A detection without streams is reported as 103.
                    if (GetStreamCount(parser.m_vStreams) == 0)
                    {
                        this.logWriter.Error("5. No streams found");
                        ReportDetectError(103);
                        VideoDownloadHelper.SetEvent(VideoDownloadHelper.detectFinishedEvent);
                        return;
                    }

                    itemInfo.FullDownloadMode = true;

                    // Streams are numbered from 1 in list order; SelectedItemFileId is later
                    // resolved against these ids by GetStreamDefById.
                    uint i = 1;

                    foreach (var streamDef in itemInfo.StreamDefs)
                    {
                        streamDef.Id = i++;
                    }

                    itemCopy.Title = title;
                    itemCopy.Duration = duration;
                    itemCopy.User = user;
                    itemCopy.ThumbnailUrl = thumbnail;

                    itemCopy.UserData = itemInfo;
                    // Marking the item ready makes a later detection of this standalone item skip
                    // the native calls through the condition above.
                    itemInfo.ItemsReadyToDownload = true;
                    if (isLiveStream)
                    {
                        // A URL type of 70 makes DownloadVideo use the RTMP manager instead of the
                        // native download.
                        itemInfo.UrlType = 70;
                    }

                    try
                    {
                        Main.WriteExtraDebugLogDBG("getInfoFile", e);
                        this.logWriter.Debug("getInfoFile " + itemInfo.Id + " " + currentTask.TaskMode);
                        // The native job is removed once its information has been read. A failure
                        // is logged and detection continues.
                        NativeDownloader.dlhpr_removeJob(itemInfo.Id);
                        Main.WriteExtraDebugLogDBG("", e);
                    }
                    catch (Exception ex)
                    {
                        logWriter.Error("Error getInfoFile(): " + ex.ToString());
                    }

                    // The thumbnail is loaded into the copy only when the original item has none,
                    // and not after a stop.
                    if (!isExiting && e.Thumbnail == null)
                    {
                        ApplyThumbnail(itemCopy);
                    }

                    // Fills OutputFileNameAfterDownloading on the shared itemInfo. Its -1 result
                    // for a skipped existing file is not checked here, and in that case the
                    // download-completed event has already been raised.
                    PrepareOutputFileName(itemCopy);

                    if (this.detectCompletedEventHandler != null && !this.isExiting)
                        this.detectCompletedEventHandler(this.taskId, this.childId, itemCopy);
                }

                // Once this detection is done with the shared buffer, the release timer is armed
                // to fire once after 30 seconds.
                ChangeTimer(bufferReleaseTimer, 30000, -1);
            }

            // Also reached when the native steps were skipped, so an already detected item counts
            // as succeeded.
            state = VideoDownloadHelper.State.DetectionSucceeded;
            SetEvent(detectFinishedEvent);
            logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(63462));
        }

        /// <summary>
        /// Samples the download speed once per interval while an item downloads and reports it in
        /// KB/s. It waits while the item is enqueued or at 0 % and ends at 100 %, when the item
        /// leaves Downloading, on a stop, or when progress did not rise between samples. Example:
        /// size 10,485,760 bytes and progress 10 to 15 gives a delta of 524,288 bytes, which is 512
        /// KB per 1000 ms, so 512.
        /// </summary>
        private void SpeedWorker(object e)
        {
            logWriter.Debug("2. sending progress event thread started");
            DliItem dliItem = e as DliItem;
            if (dliItem != null)
            {
                lastProgress = 0f;
                while (true)
                {
                    if (isExiting)
                    {
                        logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(63614));
                        return;
                    }

                    if (dliItem.Progress >= 100f)
                        break;

                    if (dliItem.State == DliItem.ItemState.Enqueued || dliItem.Progress == 0f)
                    {
                        VideoDownloadHelper.SleepFor(300);
                        continue;
                    }

                    if (dliItem.State != DliItem.ItemState.Downloading)
                        break;

                    float progress = dliItem.Progress;
                    // Bytes fetched since the last sample, estimated from the selected format's
                    // size and the change in percentage.
                    double byteCountUpdateFrequency = (float)(dliItem.UserData as DliItemInfo).GetSelectedFormat().Size * (progress - lastProgress) / 100f;
                    if (byteCountUpdateFrequency <= 0d)
                        return;

                    double downloadSpeed = byteCountUpdateFrequency / 1024d / speedUpdateInterval * 1000d;
                    lastProgress = progress;

                    if (!isExiting && calcDownloadSpeedEventHandler != null)
                        calcDownloadSpeedEventHandler.Invoke(taskId, childId, downloadSpeed);

                    VideoDownloadHelper.SleepFor(speedUpdateInterval);
                }
            }
            logWriter.Debug("sending progress exits");
        }

        /// <summary>
        /// Resumes a paused native download, preferring the audio job as PauseItem does. A failed
        /// resume raises the error event and ends the item. After tracking to completion, a resumed
        /// video phase is followed by the same audio conversion or audio-and-merge steps as
        /// DownloadItem. The completed event fires only when not stopping, not failed, and the last
        /// step returned 0.
        /// </summary>
        private void ResumeDownload(DliItem e)
        {
            DliItemInfo userData = e.UserData as DliItemInfo;
            int result = 0;
            uint downloadId = userData.DownloadAudioId > 0U ? userData.DownloadAudioId : userData.DownloadVideoId;
            result = NativeDownloader.resumeDownload(downloadId);
            if (result != 0)
            {
                this.logWriter.Debug((string)ConcatObjectArray(new object[] { StringTable.StringResources2.N1mX7xnWqy(63864), downloadId, StringTable.StringResources2.N1mX7xnWqy(63930), result }));
                if (!this.isExiting && this.errorEventHandler != null)
                    this.errorEventHandler(this.taskId, this.childId, result);
                return;
            }

            userData.StartDownloadTime = VideoDownloadHelper.GetNow();
            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(63954));
            // TrackProgress reads the phase from the state, which the item before may have left:
            // it is set to the paused job's.
            this.state = userData.DownloadAudioId > 0U ? VideoDownloadHelper.State.DownloadVideoSuccessful : VideoDownloadHelper.State.DetectionSucceeded;
            this.TrackProgress(e);

            if (userData.DownloadAudioId == 0U)
            {
                VssHelpers.StreamDef streamDef = VssHelpers.GetStreamDefById(userData.StreamDefs, userData.SelectedItemFileId);
                bool bConversionNeeded = this.props.@get<bool>(Main.PropertyNames.ConversionNeeded.ToString());
                if (!bConversionNeeded && this.state == VideoDownloadHelper.State.DownloadVideoSuccessful && streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                    result = this.ConvertAudio(e);

                if (this.isExiting)
                    return;

                if (this.state == VideoDownloadHelper.State.DownloadVideoSuccessful && this.isVideoOnly)
                    result = this.DownloadAudioAndMerge(e);
            }

            if (this.isExiting || this.IsFailed(this.state))
                return;
            if (this.downloadCompletedEventHandler != null && result == 0)
                this.downloadCompletedEventHandler(this.taskId, this.childId);
        }

        /// <summary>
        /// Saves the thumbnail image next to the output. It is skipped when the chosen format is
        /// itself a JPEG or no thumbnail URL is known. The temp folder is used when no output
        /// folder is set, and folder creation errors are ignored. YTArtworkPath is set before the
        /// download and stays set when the download fails and is only logged, so DownloadVideo does
        /// not retry it.
        /// </summary>
        private void DownloadArtwork(DliItem e)
        {
            VssHelpers.StreamDef selectedFormat = (e.UserData as DliItemInfo).GetSelectedFormat();
            if (selectedFormat != null && selectedFormat.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG)
                return;

            if (IsNullOrEmptyString(e.ThumbnailUrl))
                return;

            Uri thumbnailUri = new Uri(e.ThumbnailUrl);
            WebClient webClient = new WebClient();
            string folder = (e.UserData as DliItemInfo).OutputFolder;
            if (IsNullOrEmptyString(folder))
                folder = (string)GetTempPath();

            if (!DirectoryExists(folder))
            {
                try
                {
                    CreateDirectory(folder);
                }
                catch (Exception)
                {
                }
            }

            string artworkPath = (string)ConcatStrings(FileUtils.GetTempFileName(e.Title, folder, (string)ConcatStrings(StringTable.StringResources2.N1mX7xnWqy(64022), e.Title)), StringTable.StringResources2.N1mX7xnWqy(64046));
            try
            {
                e.YTArtworkPath = artworkPath;
                DownloadFile2(webClient, thumbnailUri, e.YTArtworkPath);
            }
            catch (Exception ex)
            {
                logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64058) + ex.ToString());
            }
        }

        /// <summary>
        /// Downloads the selected stream. Normal URLs start a native download and block in
        /// TrackProgress until it is done or fails. Live streams (URL type 70) go through the RTMP
        /// manager and block on downloadFinishedEvent until a completion or failure callback, or
        /// Stop, sets it. An RTMP manager that did not initialize fails the item with error -1.
        /// </summary>
        private void DownloadVideo(DliItem e)
        {
            logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64110));
            if (IsNullOrEmptyString(e.YTArtworkPath))
                DownloadArtwork(e);

            DliItemInfo itemInfo = e.UserData as DliItemInfo;
            VssHelpers.StreamDef streamDef = VssHelpers.GetStreamDefById(itemInfo.StreamDefs, itemInfo.SelectedItemFileId);
            string streamUrl = streamDef.StreamUrl;

            if (itemInfo.UrlType != 70)
            {
                itemInfo.DownloadVideoId = NativeDownloader.download(streamUrl, Functions.UnicodeToByteArray(itemInfo.OutputFileNameAfterDownloading), itemInfo.Cookies);
                itemInfo.StartDownloadTime = GetNow();
                logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64232));
                TrackProgress(e);
            }
            else if (!GetRtmpManager().isInitialized())
            {
                logWriter.Error(StringTable.StringResources2.N1mX7xnWqy(64164));
                state = VideoDownloadHelper.State.DownloadVideoFailed;
                if (!isExiting && errorEventHandler != null)
                    errorEventHandler(taskId, childId, -1);
            }
            else
            {
                // The shared event is reset before the start, so a signal left over from an
                // earlier download or stop cannot end this wait at once. It is reset again
                // afterwards for the next download.
                ResetEvent(downloadFinishedEvent);
                itemInfo.DownloadVideoId = (uint)GetRtmpManager().startDownload(StringTable.StringResources2.N1mX7xnWqy(64148), e.Url, e.Title, itemInfo.OutputFileNameAfterDownloading, streamDef.FormatId);
                itemInfo.StartDownloadTime = GetNow();
                WaitOne2(downloadFinishedEvent);
                ResetEvent(downloadFinishedEvent);
            }

            logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64300));
        }

        /// <summary>
        /// For a video-only stream, downloads the first audio stream to a temporary .aac file. Once
        /// TrackProgress reports the audio as done, the video is moved to a temporary .mp4 path and
        /// both are united into the original output file. A nonzero unite result raises the error
        /// event. Temporary files are deleted afterwards. Without audio streams it returns 0 and
        /// does nothing.
        /// </summary>
        private int DownloadAudioAndMerge(DliItem e)
        {
            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64338));
            int num1 = 0;
            DliItemInfo userData = e.UserData as DliItemInfo;
            string str1 = "";
            try
            {
                str1 = Path.ChangeExtension(FileUtils.GetTempFileName(e.Title, userData.OutputFolder, ""), "aac");
                this.logWriter.Debug("Downloading to " + str1);
            }
            catch (Exception ex)
            {
                this.logWriter.Debug("Exception " + ex.ToString());
            }
            List<VssHelpers.StreamDef> audioStreams = userData.GetAudioStreams();
            if (GetStreamCount(audioStreams) > 0)
            {
                VssHelpers.StreamDef streamDef = audioStreams[0];
                string streamUrl = streamDef.StreamUrl;
                userData.DownloadAudioId = NativeDownloader.download(streamUrl, Functions.UnicodeToByteArray(str1), userData.Cookies);
                this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64466));
                this.TrackProgress(e);
                if (this.state == VideoDownloadHelper.State.DownloadAudioSucceeded)
                {
                    string str2 = Path.ChangeExtension(FileUtils.GetTempFileName(e.Title, userData.OutputFolder, ""), "mp4");
                    uint num2 = 0;
                    // A locked video file is retried every 300 ms, at most 800 times (about 240
                    // seconds), before giving up; uniteStreams still runs after giving up.
                    while (true)
                    {
                        try
                        {
                            if (VideoDownloadHelper.FileExists(str2))
                                VideoDownloadHelper.DeleteFile(str2);
                            VideoDownloadHelper.MoveFile(userData.OutputFileNameAfterDownloading, str2);
                            break;
                        }
                        catch (IOException ex)
                        {
                            if (this.logWriter != null)
                                this.logWriter.Warning("Attempting to kill " + userData.OutputFileNameAfterDownloading + ": " + VideoDownloadHelper.GetExceptionMessage(ex));
                            if ((num2 += 1U) > 800U)
                            {
                                if (this.logWriter != null)
                                    this.logWriter.Error("Unable to kill " + userData.OutputFileNameAfterDownloading + ": " + VideoDownloadHelper.GetExceptionMessage(ex));
                                break;
                            }
                            VideoDownloadHelper.SleepFor(300);
                        }
                    }
                    num1 = mmconv.uniteStreams(str2, str1, userData.OutputFileNameAfterDownloading);
                    this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64748));
                    if (num1 != 0 && !this.isExiting && this.errorEventHandler != null)
                        this.errorEventHandler(this.taskId, this.childId, num1);
                    try
                    {
                        if (VideoDownloadHelper.FileExists(str2))
                            VideoDownloadHelper.DeleteFile(str2);
                        if (VideoDownloadHelper.FileExists(str1))
                            VideoDownloadHelper.DeleteFile(str1);
                    }
                    catch (IOException ex)
                    {
                        if (this.logWriter != null)
                            this.logWriter.Error("Error attempting to kill intermediate output files: " + VideoDownloadHelper.GetExceptionMessage(ex));
                    }
                }
            }
            return num1;
        }

        /// <summary>
        /// Converts a downloaded raw audio file in place. The file is moved to a temporary .aac
        /// name, converted back to the original output name, and the temporary file is deleted. A
        /// nonzero conversion result is logged, raises the error event, and is returned.
        /// </summary>
        private int ConvertAudio(DliItem e)
        {
            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(64856));
            int num1 = 0;
            DliItemInfo userData = e.UserData as DliItemInfo;
            string str1 = "";
            try
            {
                str1 = Path.ChangeExtension(FileUtils.GetTempFileName(e.Title, userData.OutputFolder, ""), "aac");
            }
            catch (Exception ex)
            {
                this.logWriter.Debug("Exception " + ex.ToString());
            }
            try
            {
                if (VideoDownloadHelper.FileExists(str1))
                    VideoDownloadHelper.DeleteFile(str1);
                VideoDownloadHelper.MoveFile(userData.OutputFileNameAfterDownloading, str1);
                // After a successful move the original name normally no longer exists, so this
                // delete only acts when the move did not happen.
                if (VideoDownloadHelper.FileExists(userData.OutputFileNameAfterDownloading))
                    VideoDownloadHelper.DeleteFile(userData.OutputFileNameAfterDownloading);
            }
            catch (IOException ex)
            {
                if (this.logWriter != null)
                    this.logWriter.Error("Error deleting file " + VideoDownloadHelper.GetExceptionMessage(ex));
            }
            num1 = mmconv.audioConvRaw(str1, userData.OutputFileNameAfterDownloading);
            this.logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(65042));
            if (num1 != 0)
            {
                if (this.logWriter != null)
                    this.logWriter.Error(StringTable.StringResources2.N1mX7xnWqy(65096) + num1);
                if (!this.isExiting && this.errorEventHandler != null)
                    this.errorEventHandler(this.taskId, this.childId, num1);
            }
            try
            {
                if (VideoDownloadHelper.FileExists(str1))
                    VideoDownloadHelper.DeleteFile(str1);
            }
            catch (IOException ex)
            {
                if (this.logWriter != null)
                    this.logWriter.Error(StringTable.StringResources2.N1mX7xnWqy(65150) + VideoDownloadHelper.GetExceptionMessage(ex));
            }
            return num1;
        }

        /// <summary>
        /// Sets the output path for an item. Playlist members get the parent entry's index in the
        /// name, and others pass -1. When SkipDownloading is on and the converted name already
        /// exists, both output names point to it, completion is reported, and -1 is returned so
        /// DownloadItem stops. Otherwise an index is appended to an existing name unless
        /// overwriting is allowed, and the path length is adjusted.
        /// </summary>
        private int PrepareOutputFileName(DliItem e)
        {
            string renamed = "";
            DliItemInfo userData = e.UserData as DliItemInfo;
            int num = -1;

            if (userData.BelongsToPlaylist && currentTask != null)
                num = (((DliItem)currentTask.Item).UserData as DliItemInfo).IndexToAddToFileName;

            renamed = MediaDownloader.DownloadHelpers.BuildOutputFileName(props, e, extension, num, false);

            // An empty output folder, or one that cannot be created, falls back to the configured
            // OutputFolder property.
            if (IsNullOrEmptyString(userData.OutputFolder))
                userData.OutputFolder = props.getString(Defs.PN.OutputFolder.ToString());

            if (!DirectoryExists(userData.OutputFolder))
            {
                try
                {
                    CreateDirectory(userData.OutputFolder);
                }
                catch (Exception e_)
                {
                    logWriter.Debug("Can't create directory '" + userData.OutputFolder + "'. Exception: " + e_.ToString());
                    userData.OutputFolder = props.getString(Defs.PN.OutputFolder.ToString());
                }
            }

            renamed = Path.Combine(userData.OutputFolder, renamed);
            string converted = MediaDownloader.DownloadHelpers.BuildOutputFileName(props, e, extension, num, true);
            converted = Path.Combine(userData.OutputFolder, converted);

            if (props.getBool(Main.PropertyNames.SkipDownloading.ToString()) && FileExists(converted))
            {
                userData.OutputFileNameAfterDownloading = converted;
                userData.OutputFileNameAfterConversion = converted;

                if (!isExiting)
                {
                    if (downloadCompletedEventHandler != null)
                    {
                        downloadCompletedEventHandler(taskId, childId);
                    }
                }

                return -1;
            }

            if (!props.getBool(Main.PropertyNames.OverrideExistingFiles.ToString()) && FileExists(renamed))
                renamed = FileUtils.AppendIndexToFileName(renamed);

            renamed = FileUtils.MakeCorrectPathLenght(renamed);
            userData.OutputFileNameAfterDownloading = renamed;

            return 0;
        }

        /// <summary>
        /// A proxy counts as used only when the proxy setting is nonzero and an address is
        /// configured.
        /// </summary>
        private bool IsProxyUsed()
        {
            NetUtils.ProxyConfiguration proxyConfiguration = (NetUtils.ProxyConfiguration)this.props.getInt(Defs.CommonPN.UseProxy.ToString());
            if (proxyConfiguration != 0)
                return !VideoDownloadHelper.IsNullOrEmptyString(this.props.getString(Defs.PN.ProxyAddress.ToString()));
            return false;
        }

        /// <summary>
        /// Applies the connection and speed settings to the native downloader and downloads the
        /// detected item. Depending on the format, it then converts raw audio or fetches audio and
        /// merges. The completed event fires only when not stopping, not failed, and the last step
        /// returned 0. Any exception raises the error event with -1. Items without stream
        /// definitions do nothing.
        /// </summary>
        private void DownloadItem(DliItem e)
        {
            logWriter.Debug("clavis 1");

            try
            {
                // NUMBER OF CONNECTIONS
                int connectionCount = this.props.getInt(Main.PropertyNames.NumberOfConnections.ToString());
                // A count of 0 or less leaves the native thread count as it is.
                if (connectionCount > 0)
                {
                    NativeDownloader.setProperty(NativeDownloader.s_pszConfig_downloadThreadCount, connectionCount.ToString());
                }

                // DOWNLOAD MAX SPEED
                ulong maxSpeed = (ulong)this.props.@get<int>(Main.PropertyNames.DownloadMaxSpeed.ToString(), 0);
                NativeDownloader.setProperty(NativeDownloader.s_pszConfig_maxDownloadSpeed, maxSpeed.ToString());

                // PERFORM DOWNLOADING
                int contaminatedResult;

                DliItemInfo dliInfo = e.UserData as DliItemInfo;

                if (dliInfo.StreamDefs != null && GetStreamCount(dliInfo.StreamDefs) > 0)
                {
                    VssHelpers.StreamDef streamDef = VssHelpers.GetStreamDefById(dliInfo.StreamDefs, dliInfo.SelectedItemFileId);

                    this.isVideoOnly = streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

                    contaminatedResult = this.PrepareOutputFileName(e);
                    // A nonzero result means an existing file was reused and completion has
                    // already been reported.
                    if (contaminatedResult != 0)
                        return;

                    DownloadVideo(e);
                    if (this.isExiting)
                        return;

                    bool bConversionNeeded = this.props.@get<bool>(Main.PropertyNames.ConversionNeeded.ToString());

                    // Raw audio is converted here only when the ConversionNeeded property is false
                    // and the video phase succeeded.
                    if (!bConversionNeeded && this.state == VideoDownloadHelper.State.DownloadVideoSuccessful && streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                        contaminatedResult = this.ConvertAudio(e);

                    if (this.state == VideoDownloadHelper.State.DownloadVideoSuccessful && this.isVideoOnly)
                        contaminatedResult = this.DownloadAudioAndMerge(e);

                    if (!this.isExiting && !this.IsFailed(this.state) && this.downloadCompletedEventHandler != null && contaminatedResult == 0)
                        this.downloadCompletedEventHandler(this.taskId, this.childId);
                }
            }
            catch (Exception ex)
            {
                if (this.logWriter != null)
                    this.logWriter.Error("Exception " + ex.ToString());
                if (!this.isExiting && this.errorEventHandler != null)
                    this.errorEventHandler(this.taskId, this.childId, -1);
            }
            this.logWriter.Debug("3. bExiting=" + isExiting);
        }

        /// <summary>
        /// True for the four failure states, which block the completed event.
        /// </summary>
        private bool IsFailed(VideoDownloadHelper.State e)
        {
            if (e != VideoDownloadHelper.State.DetectionFailed && e != VideoDownloadHelper.State.DownloadVideoFailed && (e != VideoDownloadHelper.State.DownloadAudioFailed && e != VideoDownloadHelper.State.ConversionFailed))
                return false;
            return true;
        }

        /// <summary>
        /// Polls the native job of the current phase every 300 ms and reports progress until it is
        /// done, fails, or a stop is seen. A state of DownloadVideoSuccessful on entry means the
        /// audio phase, using DownloadAudioId; any other state means the video phase, using
        /// DownloadVideoId. It ends by setting the next success or failure state.
        /// </summary>
        private void TrackProgress(object e)
        {
            DliItem dliItem = e as DliItem;
            DliItemInfo itemInfo = dliItem.UserData as DliItemInfo;

            bool downloadingAudio = state == VideoDownloadHelper.State.DownloadVideoSuccessful;
            bool videoOnly = VssHelpers.GetStreamDefById(itemInfo.StreamDefs, itemInfo.SelectedItemFileId).VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

            List<VssHelpers.StreamDef> audioStreams = itemInfo.GetAudioStreams();
            long audioSize = 0L;
            if (audioStreams != null && GetStreamCount(audioStreams) > 0)
                audioSize = (long)audioStreams[0].Size;

            long videoSize = (long)VssHelpers.GetStreamDefById(itemInfo.StreamDefs, itemInfo.SelectedItemFileId).Size;

            // For video-only items the bar is split between phases. Example: audio 2,000,000 and
            // video 8,000,000 bytes give audioWeight 0.6 and videoWeight 0.4. Half the video shows
            // 20, half the audio shows 70, and the end of the audio shows 100.
            double audioWeight = audioSize / (double)(audioSize + videoSize) + 0.4;
            double videoWeight = videoSize / (double)(audioSize + videoSize) - 0.4;

            uint taskId = state == VideoDownloadHelper.State.DownloadVideoSuccessful ? itemInfo.DownloadAudioId : itemInfo.DownloadVideoId;

            // No sampler is started for the audio phase of a video-only item, so each item gets
            // one speed thread.
            if (!videoOnly || !downloadingAudio)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(SpeedWorker));
                StartThread(thread, dliItem);
            }

            while (dliItem != null)
            {
                if (isExiting)
                    return;

                // A paused item keeps this loop waiting; PauseWorker's stop then ends it through
                // isExiting.
                if (dliItem.State == DliItem.ItemState.Paused)
                {
                    VideoDownloadHelper.SleepFor(100);
                    continue;
                }

                int resultThreadTimeout = 0;
                long position = 0L;
                bool isDone = false;
                NativeDownloader.getProgress(taskId, ref position, ref resultThreadTimeout, ref isDone);

                if (resultThreadTimeout != 0)
                {
                    if (!isExiting && errorEventHandler != null)
                        errorEventHandler(this.taskId, childId, resultThreadTimeout);
                    // A nonzero error fails the phase in progress: the video phase when the state
                    // is DetectionSucceeded, otherwise the audio phase.
                    state = state == VideoDownloadHelper.State.DetectionSucceeded ? VideoDownloadHelper.State.DownloadVideoFailed : VideoDownloadHelper.State.DownloadAudioFailed;
                    return;
                }

                if (IsInfinity(position))
                    position = downloadingAudio ? audioSize : videoSize;

                // Partial progress is sent only below the phase's total size; 100 is sent when the
                // job reports done.
                if (position < (downloadingAudio ? audioSize : videoSize))
                {
                    double progress;
                    if (!videoOnly)
                        progress = position / (double)videoSize * 100d;
                    else if (!downloadingAudio)
                        progress = position / (double)videoSize * 100d * videoWeight;
                    else
                        progress = position / (double)audioSize * 100d * audioWeight + videoWeight * 100d;

                    if (!isExiting && progressEventHandler != null)
                        progressEventHandler(this.taskId, childId, progress);
                }

                if (isDone)
                {
                    logWriter.Debug(StringTable.StringResources2.N1mX7xnWqy(65428));

                    // The video phase of a video-only item does not send 100, because the audio
                    // phase fills the rest of the bar.
                    if (!isExiting && (downloadingAudio || !videoOnly) && progressEventHandler != null)
                        progressEventHandler(this.taskId, childId, 100d);

                    // State moves DetectionSucceeded to DownloadVideoSuccessful, or
                    // DownloadVideoSuccessful to DownloadAudioSucceeded, which DownloadItem and
                    // DownloadAudioAndMerge check next.
                    state = state == VideoDownloadHelper.State.DetectionSucceeded ? VideoDownloadHelper.State.DownloadVideoSuccessful : VideoDownloadHelper.State.DownloadAudioSucceeded;
                    return;
                }

                VideoDownloadHelper.SleepFor(300);
            }
        }

        /// <summary>
        /// Sets up the shared events and buffers once per process. The detection slot starts free
        /// and the download wait starts closed.
        /// </summary>
        static VideoDownloadHelper()
        {
            VideoDownloadHelper.InitializeDownloadLibrary();
            VideoDownloadHelper.downloadFinishedEvent = new ManualResetEvent(false);
            VideoDownloadHelper.detectFinishedEvent = new ManualResetEvent(true);
            VideoDownloadHelper.infoBuffer = new StringBuilder(InfoBufferSize);
            VideoDownloadHelper.jobBuffer = new StringBuilder(JobBufferSize);
        }

        internal static void InitializeDownloadLibrary()
        {
            AppBootstrapper.Bootstrapper.h5YV57GzVVvhA();
        }

        internal static void EnterLock(object e)
        {
            Monitor.Enter(e);
        }

        internal static void ExitLock(object e)
        {
            Monitor.Exit(e);
        }

        internal static void SleepFor(int e)
        {
            Thread.Sleep(e);
        }

        internal static bool IsThreadAlive(object e)
        {
            return ((Thread)e).IsAlive;
        }

        internal static int GetQueueCount(object e)
        {
            // Reads Count without taking tasksLock.
            return ((List<VideoDownloadHelper.TaskEntry>)e).Count;
        }

        internal static void StartThread(object e, object m)
        {
            ((Thread)e).Start(m);
        }

        internal static void ClearQueue(object e)
        {
            ((List<VideoDownloadHelper.TaskEntry>)e).Clear();
        }

        internal static bool ResetEvent(object e)
        {
            return ((EventWaitHandle)e).Reset();
        }

        internal static void StartWorker(object e)
        {
            ((Thread)e).Start();
        }

        internal static void AbortThread(object e)
        {
            ((Thread)e).Abort();
        }

        internal static bool SetEvent(object e)
        {
            return ((EventWaitHandle)e).Set();
        }

        internal static object ConcatObjects(object e, object m)
        {
            return string.Concat(e, m);
        }

        internal static object ConcatObjectArray(object e)
        {
            return string.Concat((object[])e);
        }

        internal static int GetBuilderLength(object e)
        {
            return ((StringBuilder)e).Length;
        }

        internal static void SetBuilderLength(object e, int m)
        {
            ((StringBuilder)e).Length = m;
        }

        internal static void SetBuilderCapacity(object e, int m)
        {
            ((StringBuilder)e).Capacity = m;
        }

        internal static void CollectGarbage()
        {
            GC.Collect();
        }

        internal static object CombinePath(object e, object m)
        {
            return Path.Combine((string)e, (string)m);
        }

        internal static object ConcatStrings(object e, object m)
        {
            return string.Concat((string)e, (string)m);
        }

        internal static bool IsNullOrEmptyString(object e)
        {
            return string.IsNullOrEmpty((string)e);
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static int WaitAnyHandle(object e)
        {
            // Blocks until one handle is signaled and returns its index.
            return WaitHandle.WaitAny((WaitHandle[])e);
        }

        internal static bool ChangeTimer(object e, int m, int o)
        {
            // A value of -1 for either argument means Timeout.Infinite, so (-1, -1) disables the
            // timer.
            return ((Timer)e).Change(m, o);
        }

        internal static bool StringContains(object e, object m)
        {
            return ((string)e).Contains((string)m);
        }

        internal static object ToCharArray3(object e)
        {
            return ((string)e).ToCharArray();
        }

        internal static object TrimStartChars(object e, object m)
        {
            return ((string)e).TrimStart((char[])m);
        }

        internal static object TrimEndChars(object e, object m)
        {
            return ((string)e).TrimEnd((char[])m);
        }

        internal static object SplitString(object e, object m, StringSplitOptions o)
        {
            return ((string)e).Split((char[])m, o);
        }

        internal static object ConcatFourParts(object e, object m, object o, object u)
        {
            return string.Concat((string)e, (string)m, (string)o, (string)u);
        }

        internal static object ReplaceText(object e, object m, object o)
        {
            return ((string)e).Replace((string)m, (string)o);
        }

        internal static int GetStreamCount(object e)
        {
            return ((List<VssHelpers.StreamDef>)e).Count;
        }

        internal static void ApplyThumbnail(object e)
        {
            MediaDownloader.DownloadHelpers.LoadItemThumbnail(e);
        }

        internal static object GetTempPath()
        {
            return Path.GetTempPath();
        }

        internal static bool DirectoryExists(object e)
        {
            return Directory.Exists((string)e);
        }

        internal static object CreateDirectory(object e)
        {
            return Directory.CreateDirectory((string)e);
        }

        internal static object GetExceptionMessage(object e)
        {
            return ((Exception)e).Message;
        }

        internal static void DownloadFile2(object e, object m, object o)
        {
            ((WebClient)e).DownloadFile((Uri)m, (string)o);
        }

        internal static bool WaitOne2(object e)
        {
            return ((WaitHandle)e).WaitOne();
        }

        internal static object ChangeFileExtension(object e, object m)
        {
            return Path.ChangeExtension((string)e, (string)m);
        }

        internal static bool FileExists(object e)
        {
            return File.Exists((string)e);
        }

        internal static void DeleteFile(object e)
        {
            File.Delete((string)e);
        }

        internal static void MoveFile(object e, object m)
        {
            File.Move((string)e, (string)m);
        }

        internal static bool IsInfinity(double e)
        {
            return double.IsInfinity(e);
        }

        private partial class TaskEntry
        {
            /// <summary>
            /// Holds the DliItem, typed as object, so users cast it back.
            /// </summary>
            public object Item;
            public VideoDownloadHelper.Mode TaskMode;

            public TaskEntry(DliItem e, VideoDownloadHelper.Mode m)
            {
                VideoDownloadHelper.TaskEntry.InitializeTaskLibrary();
                njrekpeSBUWoKo83qFu(this);
                this.Item = e;
                this.TaskMode = m;
            }

            internal static void InitializeTaskLibrary()
            {
                AppBootstrapper.Bootstrapper.h5YV57GzVVvhA();
            }
        }

        /// <summary>
        /// Detect and ReDetect only detect (see IsDetectMode), ReDetect also forces a new native
        /// job, Resume skips detection, and ReDownloadOnlyFailed also processes failed playlist
        /// sub-items.
        /// </summary>
        public enum Mode
        {
            Detect,
            Download,
            ReDownloadOnlyFailed,
            ReDetect,
            Resume,
        }
        public delegate void OnCalcDownloadSpeedEventHandler(ulong taskID, ulong childID, double dSpeed);

        public delegate void OnCompletedEventHandler(ulong taskID, ulong childID);

        public delegate void OnDetectCompletedEventHandler(ulong taskID, ulong childID, object data);

        public delegate void OnErrorEventHandler(ulong taskID, ulong childID, int error);

        public delegate void OnFullCompleteEventHandler();

        public delegate void OnPlaylistCompletedEventHandler(ulong taskID);

        /// <summary>
        /// The progress data is a double percentage from TrackProgress, or a DownloadProgressData
        /// from RTMP progress.
        /// </summary>
        public delegate void OnProgressEventHandler(ulong taskID, ulong childID, object progressData);

        /// <summary>
        /// The usual phase order is DetectionSucceeded, then DownloadVideoSuccessful, then
        /// DownloadAudioSucceeded, with a matching failure state possible at each step.
        /// </summary>
        public enum State
        {
            Initialization = 0,
            DetectionFailed = 1,
            DetectionSucceeded = 2,
            DownloadVideoFailed = 3,
            DownloadVideoSuccessful = 4,
            DownloadAudioFailed = 5,
            DownloadAudioSucceeded = 6,
            ConversionFailed = 7,
            ConversionSucceeded = 8,
        }
    }
}
