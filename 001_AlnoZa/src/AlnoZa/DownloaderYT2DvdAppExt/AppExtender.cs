/*
 * Extends the YouTube converter app extender so that downloaded files are authored onto a DVD
 * instead of only converted. The host calls Init first, then sends actions through DoAction: the
 * option action adds a disc-size bar and labels to the main form once, and size notifications keep
 * them current. The download action checks the file list and preset, prepares a work folder named
 * after the current time under the configured temp folder, and starts a DvdAuthoringWorker behind
 * a progress form. The disc mode chosen in LaunchBurnerForm is kept in the provider under
 * DISC_MODE, and finished source files can be deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YTConverterAppExt;
using DvdAuthoring;
using PN = AlnoZa.AppFxApi.Defs.PN;
using YA = AlnoZa.AppFxApi.Defs.ACT;

namespace AlnoZa.DownloaderYT2DvdAppExt
{
    public class AppExtender : YTConverterAppExt.AppExtender
    {
        /// <summary>
        /// Files of the most recent burn, kept so that OnWorkerCompleted can delete them once the
        /// worker finishes.
        /// </summary>
        IList<string> files = null;
        /// <summary>
        /// Work folder of the most recent burn, reported through Get(PN.TEMP_FOLDER); null until
        /// StartBurn runs.
        /// </summary>
        string destPath = null;
        /// <summary>
        /// Holds controls whose layout has already been adjusted, so updateAlternativeControlState
        /// shifts each one only once.
        /// </summary>
        List<Control> visibleControls = null;

        Dl2View visibleControlDl2View;
        Button visibleControlbuttonNext;
        private Label lblAddSize;
        private Label lblOccupied;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label4;
        private DiscSizeBar visibleControlDiscSizeBar;
        private DvdAuthoringWorker worker;
        /// <summary>
        /// Set to true when the burner dialog is cancelled and to false when it is accepted;
        /// reported through Get(PN.IS_YT2_TYPE_CONVERTER).
        /// </summary>
        private bool GoToYT2Disk = false;
        public AppExtender()
        {
            visibleControls = new List<Control>();
        }

        public override void Init(ILogWriter log,
            Form mainForm,
            ILocalizedFormList locMgr,
            IPropsCache propsCacheAndProvider,
            IPropMan propman,
            string regKey)
        {
            base.Init(log, mainForm, locMgr, propsCacheAndProvider, propman, regKey);
            // Registers DISC_MODE with a default of 0, so the getInt call in ShowLaunchBurnerForm
            // finds a value before any choice has been stored.
            provider.addStorableValue(PN.DISC_MODE.ToString(), 0);
            // Runs after base.Init, because the lookups read controls from parentMainForm.
            FindControls();
        }

        public override object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null)
        {
            // Converts the action name to the enum and forwards it, always passing null as obj3.
            return DoAction(Helper<YA>.StringToEnum(action), form, obj1, obj2, null);
        }

        public override object DoAction(YA action, Form form, object obj1, object obj2, object obj3 = null)
        {
            object ret = null;
            if (Log.IsInfoEnabled)
            {
                Log.Info(Assembly.GetExecutingAssembly().FullName
                    + " - DoAction (" + action + ")");
            }
            try
            {
                // Any exception from a branch, including a failed cast of obj1, is logged and
                // swallowed, and the method then returns null.
                switch (action)
                {
                    case YA.OnDownload:
                        var processFileNamesList = obj1 as IList<string>;
                        var preset = obj2 as Preset;

                        StartBurn(processFileNamesList, preset);
                        break;
                    case YA.OnValidate:
                        visibleControlbuttonNext.Text = CommonData.CreateDVD;
                        lblOccupied.Text = CommonData.OccupiedSpace;
                        updateAlternativeControlState();
                        break;
                    case YA.NotifyTotalSize:
                        // Keeps the category combo box enabled or disabled in step with the preset
                        // combo box.
                        cmbCategory.Enabled = cmbPreset.Enabled;
                        // The unboxing cast requires obj1 to hold a boxed float; any other type
                        // throws and ends up in the catch below.
                        UpdateSizeDisplay((float)obj1);
                        break;
                    case YA.OnAppExtenderOption:
                        // The preset collection must be stored before ModifyForm runs, since the
                        // base layout code may rely on it.
                        presets = obj1 as PresetCollection;
                        ModifyForm();
                        break;
                    case YA.OnAddToScaleBarChange:
                        ShowLaunchBurnerForm();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in " + Assembly.GetExecutingAssembly().FullName + " - DoAction : " + ex.Message);
            }
            return ret;
        }

        private FormProgress progressForm()
        {
            FormProgress res;
            // The stop handler cancels whichever worker is current, so this helper must run after
            // StartBurn has created the worker.
            res = new FormProgress(new FormProgress.StopProgressHandler(stopWorker), parentMainForm, Log);
            res.ShowProgressInCaption = true;
            res.Icon = parentMainForm.Icon;
            res.DisplayMode = ProgressDisplayMode.UpdateFileName;
            // Registers the form as the worker's progress receiver, so progress updates appear in
            // this window.
            worker.SetIProgress(res);
            return res;
        }

        private void stopWorker()
        {
            worker.Cancel();
        }

        protected override void ModifyForm()
        {
            // Guards against adding the bar and labels a second time when the option action
            // arrives again.
            if (!firstTimeModifyFormCall)
            {
                return;
            }
            base.ModifyForm();
            updateAlternativeControlState();
            firstTimeModifyFormCall = false;

            visibleControlDiscSizeBar = new DiscSizeBar(false);
            parentMainForm.Controls.Add(visibleControlDiscSizeBar);
            // Places the bar 25 pixels above the paste button, measured from the bar's own height,
            // and anchors it to the bottom so it follows the button when the form resizes.
            visibleControlDiscSizeBar.Location = new Point(btnPaste.Left, btnPaste.Top - 25 - visibleControlDiscSizeBar.Height);
            visibleControlDiscSizeBar.Width = visibleControlDiscSizeBar.Width + 10;
            visibleControlDiscSizeBar.Anchor = AnchorStyles.Bottom;

            lblOccupied = new Label();
            lblOccupied.Text = CommonData.OccupiedSpace;
            lblOccupied.Location = new Point(btnPaste.Left - 3, visibleControlDiscSizeBar.Top - lblOccupied.Height + 3);
            lblOccupied.Anchor = AnchorStyles.Bottom;
            lblOccupied.AutoSize = true;
            parentMainForm.Controls.Add(lblOccupied);

            lblAddSize = new Label();
            // lblAddSize must exist before this call, because showByteConverted writes its text
            // and positions it next to lblOccupied.
            showByteConverted(0f);
            lblAddSize.Anchor = AnchorStyles.Bottom;
            parentMainForm.Controls.Add(lblAddSize);

            label5 = new Label();
            label5.Text = CommonData.Dvd;
            // The DVD and dual-layer captions sit 235 pixels apart, each spacing measured from the
            // right edge of the previous label.
            label5.Location = new Point(lblOccupied.Left + lblOccupied.Width + 235, lblOccupied.Top);
            label5.Anchor = AnchorStyles.Bottom;
            parentMainForm.Controls.Add(label5);

            label4 = new Label();
            label4.Text = CommonData.DvdDl;
            label4.Location = new Point(label5.Left + label5.Width + 235, lblOccupied.Top);
            label4.Anchor = AnchorStyles.Bottom;
            parentMainForm.Controls.Add(label4);

            UpdateSizeDisplay(0f);
        }

        /// <summary>
        /// Looks the controls up by name among the form's top-level controls only; a missing
        /// control, or one of another type, leaves the field null.
        /// </summary>
        private void FindControls()
        {
            visibleControlbuttonNext = parentMainForm.Controls["Next"] as Button;
            visibleControlDl2View = parentMainForm.Controls["dl2View"] as Dl2View;
            label6 = parentMainForm.Controls["label6"] as Label;
        }

        /// <summary>
        /// Shrinks the list view and raises label6 by 65 pixels once. It runs from ModifyForm and
        /// on every OnValidate, but later calls leave the layout as it is.
        /// </summary>
        private void updateAlternativeControlState()
        {
            if(visibleControls != null && !visibleControls.Contains(visibleControlDl2View))
            {
                visibleControls.Add(visibleControlDl2View);
                visibleControlDl2View.Height = visibleControlDl2View.Height - 65;
                label6.Top = label6.Top - 65;
            }
        }

        public override object Get(PN name)
        {
            switch (name)
            {
                case PN.IS_YT2_TYPE_CONVERTER: return GoToYT2Disk;
                case PN.TEMP_FOLDER: return destPath;
                // Reads the setting from the worker created by the last StartBurn call.
                case PN.BURN_TO_DL: return worker.ShowDialog;
                default:
                    return null;
            }
        }
        /// <summary>
        /// The bar is null until ModifyForm has run, so before that only the label text changes.
        /// </summary>
        public void UpdateSizeDisplay(float sizeInKb)
        {
            if (visibleControlDiscSizeBar != null)
            {
                visibleControlDiscSizeBar.Value = sizeInKb;
            }
            showByteConverted(sizeInKb);
        }
        private void showByteConverted(float n)
        {
            // Divides by 1,048,576; for example, 1572864 is shown as "1.5".
            lblAddSize.Text = string.Format("{0}", ( n / 1024.0f / 1024.0f));
            lblAddSize.Location = new Point(lblOccupied.Location.X + lblOccupied.Width + 5, lblOccupied.Location.Y);
        }

        private void ShowLaunchBurnerForm()
        {

            LaunchBurnerForm launchBurner = new LaunchBurnerForm();
            launchBurner.Index = provider.getInt(PN.DISC_MODE.ToString());
            // Cancelling is recorded in GoToYT2Disk and leaves the stored disc mode unchanged.
            if (launchBurner.ShowDialog() == DialogResult.Cancel)
            {
                GoToYT2Disk = true;
                return;
            }

            GoToYT2Disk = false;
            provider.set(PN.DISC_MODE.ToString(), launchBurner.Index);
        }

        private void StartBurn(IList<string> files, Preset preset)
        {

            // An empty list or a missing preset shows a message and stops the process before any
            // folder or worker is created.
            if ((files == null) || (files.Count == 0))
            {
                MessageBoxEx.Show(parentMainForm, CommonData.MsgIsExamOver);
                return;
            }

            if (preset == null)
            {
                MessageBoxEx.Show(parentMainForm, CommonData.MnSavePreset);
                return;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug("start burn process");
            }

            try
            {
                // If the work folder cannot be found or created, the configured temp folder itself
                // is used as the output.
                destPath = GetDiskTempLocation();
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }
            }catch(Exception e)
            {
                Log.Debug("can't find or create: " + destPath + " path on server");
                Log.Debug(e.Message);

                destPath = provider.getString(PN.TEMP_FOLDER.ToString());
                Log.Debug("setting: " + destPath);

            }


            worker = new DvdAuthoringWorker(Log);
            worker.Complete += new EventHandler<RunWorkerCompletedEventArgs>(OnWorkerCompleted);
            // Created before the worker settings are applied and before conversion starts, so the
            // worker already has its progress receiver when work begins.
            FormProgress progressForm = this.progressForm();
            worker.OutputDirectory = destPath;
            worker.Stage = provider.getInt(PN.DISC_MODE.ToString());
            worker.ShowDialog = provider.getBool(PN.BURN_TO_DL.ToString());
            worker.SoundEnabled = provider.getBool(PN.ROLL_PROCESS.ToString());

            // Stored after the checks pass, so only files that were handed to the worker can be
            // deleted when it completes.
            this.files = files;
            worker.StartConversion(files, preset);
            // Shows the progress window for the output folder once conversion has been started.
            progressForm.ShowProgressForm(destPath, false);

        }

        /// <summary>
        /// Deletes the source files when REMOVE_DOWNLOAD_BACKUPS is true. Files that are missing
        /// or fail to delete are skipped without notice.
        /// </summary>
        void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (provider.getBool(PN.REMOVE_DOWNLOAD_BACKUPS.ToString()))
            {
                // Uses the list stored by StartBurn.
                foreach (string file in files)
                    if (File.Exists(file))
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception)
                        {
                        }
            }
        }
        private string GetDiskTempLocation()
        {
            string res = provider.getString(PN.TEMP_FOLDER.ToString());
            // The trailing backslash is removed so that Path.GetDirectoryName returns the real
            // parent rather than the folder itself.
            if (res.EndsWith("\\"))
            {
                res = res.Substring(0, res.Length - 1);
            }

            string parentDir = Path.GetDirectoryName(res);
            string workDiscName = GetWorkDiscName();
            if (!String.IsNullOrEmpty(parentDir))
            {
                // lastDir keeps its leading backslash; the pattern has no anchors, so a match
                // anywhere in the name counts.
                string lastDir = res.Substring(parentDir.Length);
                Regex regExp = new Regex(GetWorkDiscNamePattern());
                // If the configured folder is itself a timestamped work folder from an earlier
                // burn, the new folder is created beside it instead of nested inside it.
                if (regExp.IsMatch(lastDir))
                {
                    res = parentDir;
                }
            }

            if (!res.EndsWith("\\"))
            {
                res += "\\";
            }

            res = res + workDiscName;
            // The folder is created here as well, so the check in StartBurn normally finds it
            // already present.
            if (!Directory.Exists(res))
            {
                Directory.CreateDirectory(res);
            }
            return res;
        }

        /// <summary>
        /// Name built from the current local date and time, with every character that is not a
        /// digit replaced by '_'. The layout of the digits follows the current culture's short
        /// date and long time formats, so the result depends on the culture.
        /// </summary>
        private string GetWorkDiscName()
        {
            DateTime now = DateTime.Now;
            String date = now.ToShortDateString();
            String time = now.ToLongTimeString();

            char[] repl = (date + time).ToCharArray();

            // Every character of the combined text that is not a digit is replaced by '_' in both
            // parts.
            foreach(char c in repl)
            {
                if (char.IsDigit(c))
                {
                    continue;
                }
                date = date.Replace(c, '_');
                time = time.Replace(c, '_');
            }
            return string.Format("{0}_{1}", date, time);
        }

        private string GetWorkDiscNamePattern()
        {
            // The pattern is built from a freshly generated name, so it matches any earlier
            // work-folder name with the same layout of digits and underscores.
            string name = GetWorkDiscName();
            name = name.Replace('(', '.');
            name = name.Replace(')', '.');
            string digitPattern = @"\d";
            Regex digits = new Regex(digitPattern);
            // Each digit becomes \d; for example, the name "1_2" gives the pattern "\d_\d".
            return digits.Replace(name, digitPattern);
        }
    }
}
