/*
 * Authors a DVD-video from a list of source files through the native creator wrapper on a
 * background worker, then reports the outcome and may start an external disc burner. The
 * constructor creates the wrapper and registers the progress and status callbacks. StartConversion
 * stores the files, preset and UI culture, then starts the worker, whose bgw_DoWork calls
 * CreateDvd. CreateDvd, OnError and the status callback set the completed flag and result text,
 * which the Complete handler passes to ShowResult; that in turn calls RunDiscBurner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.TaldeBex;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YTConverterAppExt;

namespace DvdAuthoring
{
    class DvdAuthoringWorker : WorkerBase
    {
        /// <summary>
        /// Source files to author, taken from StartConversion; each one is added as a movie in
        /// CreateDvd.
        /// </summary>
        private IList<string> tmpFiles;
        private Preset preset;
        /// <summary>
        /// True only after wr_start returns with no error reported and no cancel; RunDiscBurner
        /// needs it.
        /// </summary>
        private bool completed;
        private string resultMsgComplete;
        /// <summary>
        /// The callbacks are kept in fields so the delegates given to the wrapper stay referenced
        /// for as long as the worker lives.
        /// </summary>
        private OnStatusCallback statusCallback;
        private OnProgressCallback progressCallback;
        /// <summary>
        /// Culture of the calling thread, captured in StartConversion and applied on the worker
        /// thread so resource strings match the UI.
        /// </summary>
        private CultureInfo uiCulture;

        public DvdAuthoringWorker(ILogWriter log)
        {
            if (null == log)
            {
                throw new ArgumentNullException("log");
            }
            Log = log;

            bgw.WorkerSupportsCancellation = true;
            // Results are shown from the completion event, not from the worker thread, using the
            // flag and text that CreateDvd or OnError left behind.
            Complete += OnWorkCompleted;

            //prepare dvdcreator.dll
            CDvdCreatorWrapper.wr_create();
            statusCallback = new OnStatusCallback(OnStatus);
            progressCallback = new OnProgressCallback(OnProgress);
            // Both delegates must be registered before wr_start, because the native side reports
            // progress and errors through them while it runs.
            CDvdCreatorWrapper.wr_setProgressDelegate(progressCallback);
            CDvdCreatorWrapper.wr_setStatusDelegate(statusCallback);
        }
        
        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowResult(completed, resultMsgComplete);
        }
        
        public string OutputDirectory { get; set; }
        public int Stage { get; set; }
        public bool ShowDialog { get; set; }
        public bool SoundEnabled { get; set; }
        
        public int StartConversion(IList<string> filesToCreateDVD, Preset preset)
        {
            // These fields must be set before RunWorkerAsync, since CreateDvd reads them on the
            // worker thread.
            this.preset = preset;

            this.tmpFiles = filesToCreateDVD;
            uiCulture = Thread.CurrentThread.CurrentUICulture;
            bgw.RunWorkerAsync();

            return 0;
        }

        protected override void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The UI culture is reset on this pooled thread so text built here uses the caller's
            // language.
            Thread.CurrentThread.CurrentUICulture = uiCulture;

            DvdAuthoringWorker helper = sender as DvdAuthoringWorker;

            // wait till progress window will be ready
            for (var i = 0; i < 100; ++i)
            {
                Thread.Sleep(20);
                // Waits at most 100 × 20 ms, about two seconds, and stops early once the progress
                // window reports Ready or there is none.
                if (null == helper.iprogress || helper.iprogress.Ready)
                    break;
            }

            if (null != helper.iprogress)
            {
                helper.iprogress.SetProgress(1);
                helper.iprogress.SetTotalProgress(1);
            }

            CreateDvd();
        }

        private void CreateDvd()
        {
            iprogress.AddProcessString(new ProcessingString(OutputDirectory,
                        iprogress.GetColor(ProgressColorKind.Progress)), false);
            // OnError removes these two lines again if authoring fails.
            iprogress.AddProcessString(new ProcessingString(CommonData.DVDVideoCreation,
                        iprogress.GetColor(ProgressColorKind.Progress), true), false);
                        
            string targetFolder = Path.Combine(OutputDirectory, ExtractionAppProcess.YOUTUBE_TO_DVD);

            #region prepare video params
            int nInStreamId = -1;
            //concatenate streams from several sources
            TDVSVideoStreamOptions vstreamOptions = new TDVSVideoStreamOptions();
            TDVSAudioStreamOptions astreamOptions = new TDVSAudioStreamOptions();
            
            // fill up options
            astreamOptions.nFormatType = preset.AudioFormat;
            astreamOptions.nBitRate = preset.AudioBitrate;
            astreamOptions.nSampleRate = preset.AudioSampleRate;
            astreamOptions.nChannels = preset.AudioChannels;

            // The codec and container numbers are passed through as given; every other option
            // comes from the preset.
            vstreamOptions.nVideoCodecType = 70;
            vstreamOptions.nWidth = preset.VideoWidth;
            vstreamOptions.nHeight = preset.VideoHeight;
            vstreamOptions.dFrameRate = preset.VideoFrameRate;
            vstreamOptions.nBitRate = preset.VideoBitrate;
            vstreamOptions.nContainerType = 8;

            // The PAL flag is set only when the frame rate is exactly 25; a rate such as 29.97
            // passes false.
            CDvdCreatorWrapper.wr_setPal(vstreamOptions.dFrameRate == 25);
            #endregion

            #region Operations with files which need to write to DVD
            foreach (string f in tmpFiles)
            {
                int nId = 0;
                CDvdCreatorWrapper.wr_movieAdd(f, ref nId);
                // make sure we can write output video format
                CDvdCreatorWrapper.wr_addOutputVideoFormat(nId, nInStreamId, vstreamOptions);
                CDvdCreatorWrapper.wr_addOutputAudioFormat(nId, nInStreamId, astreamOptions);
            }
            #endregion

            #region Try to create temporary directory in target directory and run dvdcreator

            try
            {
                // If the temporary folder can't be created or set, the output directory takes its
                // place, and the cleanup below then leaves it alone because the two paths are
                // equal.
                Directory.CreateDirectory(targetFolder);
                CDvdCreatorWrapper.wr_setTmpDirectory(targetFolder);
            }
            catch (Exception)
            {
                targetFolder = OutputDirectory;
                CDvdCreatorWrapper.wr_setTmpDirectory(targetFolder);
            }
            CDvdCreatorWrapper.wr_setOutputDirectory(OutputDirectory);

            try
            {
                CDvdCreatorWrapper.wr_start();
            }
            catch (Exception ex)
            {
                OnError(ex);
                // The return still runs the finally block, so the temporary folder is removed on
                // failure too.
                return;
            }
            finally
            {
                // try to remove temporary dir (not the output dir it fell back to) and ignore error if any
                try
                {
                    if (targetFolder != OutputDirectory)
                        Directory.Delete(targetFolder, true);
                }
                catch (Exception)
                {
                }
            }
            #endregion

            // A cancelled run, or one whose error OnError has reported (its text is set), leaves
            // completed false, so no success message is shown and the burner is not started.
            if (cancelled || resultMsgComplete != null)
                return;

            // Reaching here means wr_start returned, no status 6 was reported and the run wasn't
            // cancelled.
            completed = true;
            resultMsgComplete = CommonData.ConversionCompleteSuccessful;
        }

        private void OnError(Exception ex)
        {
            // Removes the output-directory and DVD-creation lines that CreateDvd added, then shows
            // the output directory again as a plain line.
            iprogress.RemoveLastProcessString();
            iprogress.RemoveLastProcessString();
            iprogress.AddProcessString(OutputDirectory);

            completed = false;
            resultMsgComplete = CommonData.ConversionError;

            if (Log.IsErrorEnabled)
                Log.Error("DVD creation error: " + ex.Message);
        }

        private void ShowResult(bool bSuccess, string msg)
        {
            // At stage 2 a successful run with the dialog option on only hides the progress
            // window: no sound, message or burner.
            if (bSuccess && ShowDialog && Stage == 2)
            {
                iprogress.HideAndClear();
                return;
            }

            ShowDialog = false;

            if (cancelled)
                return;

            if (this.SoundEnabled)
                Functions.PlayFinishSound(bSuccess ? Functions.FinishSound.Common_Success : Functions.FinishSound.Common_Error);

            (iprogress as FormProgress).AddProcessString(msg,
                bSuccess ? FormProgress.CommonIcons.OK : FormProgress.CommonIcons.Error,
                iprogress.GetColor(bSuccess ? ProgressColorKind.Success : ProgressColorKind.Error));

            iprogress.DisplayMode = ProgressDisplayMode.Hidden;

            // RunDiscBurner checks the flag and the stage itself, so a failed run stops there.
            RunDiscBurner();
        }

        private void RunDiscBurner()
        {
            if (!completed || Stage >= 2)
                return;

            string appPath = null;
            try
            {
                Regedit reg = new Regedit(Programs.APP_PATHS_REG_KEY, Regedit.HKEY.LOCAL_MACHINE, false);
                // Reads the burner's path from the value named after its ID; a missing value gives
                // "", which fails the File.Exists check below.
                appPath = reg.GetValue(Programs.ID.DiscBurner.ToString(), "");
            }
            catch (Exception)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("Unable to read the disc burner path from the registry");
                return;
            }

            if (!File.Exists(appPath))
                return;

            string folder = OutputDirectory.Trim('\\');
            // Leading and trailing backslashes are trimmed from the quoted folder. For folder
            // "out" at stage 0 the arguments are "out" /dvd, and stage 1 adds /burn.
            string args = string.Format("\"{0}\" {1}", folder, "/dvd");
            if (Stage == 1)
                args = string.Format("{0} {1}", args, "/burn");

            Process process = new Process();
            process.StartInfo.FileName = appPath;
            process.StartInfo.Arguments = args;
            process.Start();

            iprogress.HideAndClear();
        }

        public override void Cancel()
        {
            if ((null != Log) && Log.IsDebugEnabled)
                Log.Debug("Cancelling (from button)...");

            // Set first, so OnProgress stops updating and CreateDvd skips marking success even if
            // wr_start still returns normally.
            cancelled = true;

            CDvdCreatorWrapper.wr_cancel();

            if (null != bgw)
                bgw.CancelAsync();

            if (null != iprogress)
                iprogress.HideAndClear();
        }

        private int OnProgress(double progress)
        {
            //called from dvdcreator.dll 
            progress *= 100;
            // The native fraction is scaled to percent, for example 0.42 becomes 42.
            if (!cancelled)
                iprogress.SetProgress(progress);

            // Pumps the message loop while the native call is running; the callback always returns
            // 0.
            Application.DoEvents();
            return 0;
        }

        /// <summary>
        /// A status of 6 records the failure through OnError, which stands once wr_start returns;
        /// any other status is ignored.
        /// </summary>
        private int OnStatus(int nStatus, int value)
        {
            //status 6 means an error, so the conversion is reported as failed
            if (6 == nStatus)
            {
                // The second value is kept only in the message that OnError writes to the log.
                Exception ex = new Exception("dvdstatus " + value);
                OnError(ex);
            }
            return 0;
        }
    }
}
