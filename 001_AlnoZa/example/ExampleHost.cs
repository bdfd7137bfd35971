// Example host of the DVD extender: a window with the controls it looks for, two short clips, and the actions a host sends it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AppExtender = AlnoZa.DownloaderYT2DvdAppExt.AppExtender;

namespace DvdExtenderExample
{
    public class ExampleHost : Form
    {
        /// <summary>
        /// Two presets under one category; the list order sets their indices, which cmbPreset
        /// mirrors and Download indexes by, so "DVD PAL" is 0 and "DVD NTSC" is 1.
        /// </summary>
        const string PresetsXml = "<Presets defaultPreset=\"0\" defaultCategory=\"DVD\">"
            + "<Preset name=\"DVD PAL\" category=\"DVD\" extension=\"mpg\" videoWidth=\"720\" videoHeight=\"576\" videoBitrate=\"5000\""
            + " videoFrameRate=\"25\" audioFormat=\"1\" audioBitrate=\"192\" audioSampleRate=\"48000\" audioChannels=\"2\" />"
            + "<Preset name=\"DVD NTSC\" category=\"DVD\" extension=\"mpg\" videoWidth=\"720\" videoHeight=\"480\" videoBitrate=\"5000\""
            + " videoFrameRate=\"29.97\" audioFormat=\"1\" audioBitrate=\"192\" audioSampleRate=\"48000\" audioChannels=\"2\" />"
            + "</Presets>";

        public readonly AppExtender Extender = new AppExtender();
        public readonly List<string> Clips = new List<string>();
        public readonly PresetCollection Presets = new PresetCollection();
        readonly string workFolder;
        readonly Dl2View dl2View = new Dl2View { Name = "dl2View", Location = new Point(12, 12), Size = new Size(776, 330) };
        readonly Label label6 = new Label { Name = "label6", Location = new Point(12, 350), AutoSize = true };
        readonly Button btnPaste = new Button { Name = "btnPaste", Text = "Add clips", Location = new Point(12, 440), Size = new Size(80, 24) };
        readonly ComboBox cmbCategory = new ComboBox { Name = "cmbCategory", Location = new Point(100, 442), DropDownStyle = ComboBoxStyle.DropDownList };
        readonly ComboBox cmbPreset = new ComboBox { Name = "cmbPreset", Location = new Point(230, 442), DropDownStyle = ComboBoxStyle.DropDownList };
        readonly Button discMode = new Button { Text = "Disc mode", Location = new Point(380, 440), Size = new Size(90, 24) };
        readonly Button next = new Button { Name = "Next", Location = new Point(680, 440), Size = new Size(108, 24) };

        public ExampleHost(string workFolder)
        {
            this.workFolder = workFolder;
            Text = "DVD extender example";
            ClientSize = new Size(800, 476);
            Controls.AddRange(new Control[] { dl2View, label6, btnPaste, cmbCategory, cmbPreset, discMode, next });
            // The folder must exist before presets.xml is written into it and before ffmpeg writes
            // clips there; if it already exists, the call does nothing.
            Directory.CreateDirectory(workFolder);

            // The disc burner the extender starts is the stand-in beside this program.
            Regedit.WriteValue(true, Programs.APP_PATHS_REG_KEY, Programs.ID.DiscBurner.ToString(),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "discburner.sh"));
            PropsProvider props = new PropsProvider(null);
            props.set(Defs.PN.TEMP_FOLDER.ToString(), workFolder);
            // The extender deletes the clips after the DVD is made when this is true.
            props.set(Defs.PN.REMOVE_DOWNLOAD_BACKUPS.ToString(), false);

            string presetsFile = Path.Combine(workFolder, "presets.xml");
            // The file is overwritten on every start, so edits made to it between runs are lost.
            File.WriteAllText(presetsFile, PresetsXml);
            Presets.Load(presetsFile);
            cmbCategory.Items.AddRange(Presets.Categories.ToArray());
            Presets.Presets.ForEach(p => cmbPreset.Items.Add(p.Name));
            // Items must be added before the indices are set, since an index past the item count
            // throws.
            cmbCategory.SelectedIndex = 0;
            cmbPreset.SelectedIndex = Presets.DefaultPreset;

            // Init comes first because both DoAction calls below go to the extender it set up.
            Extender.Init(Logger.GetLogger("DvdExtenderExample"), this, null, props, null, Programs.BRARENIA_REG_ROOT + "DvdExtenderExample");
            // The preset collection is handed over as the action's argument; the extender is then
            // asked to validate.
            Extender.DoAction(Defs.ACT.OnAppExtenderOption, this, Presets, null);
            Extender.DoAction(Defs.ACT.OnValidate, this, null, null);

            btnPaste.Click += (s, e) => AddClips();
            // Each click sends the same action, with no arguments.
            discMode.Click += (s, e) => Extender.DoAction(Defs.ACT.OnAddToScaleBarChange, this, null, null);
            next.Click += (s, e) => Download();
        }

        /// <summary>Makes two short clips with ffmpeg and puts them on the list.</summary>
        public void AddClips()
        {
            // File names continue from the list's count, so the first call makes clip1 and clip2
            // and a second call makes clip3 and clip4.
            for (int i = 0; i < 2; i++)
            {
                string clip = Path.Combine(workFolder, "clip" + (Clips.Count + 1) + ".mp4");
                // Three seconds of test picture and tone; -y overwrites a leftover file of the
                // same name, and waiting for exit makes sure the file is complete before
                // NotifyTotalSize reads its length.
                Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=duration=3:size=320x240:rate=25 -f lavfi -i sine=duration=3 -shortest \"" + clip + "\"")
                    { UseShellExecute = false }).WaitForExit();
                Clips.Add(clip);
                dl2View.Items.Add(new DliItem(clip) { Title = Path.GetFileName(clip) });
            }
            label6.Text = Clips.Count + " clips";
            NotifyTotalSize();
        }

        /// <summary>Tells the extender the size of the list in KB.</summary>
        public void NotifyTotalSize()
        {
            float kb = 0;
            // Each file is converted to KB separately and summed as float: files of 2048 and 1024
            // bytes give 2 + 1 = 3.
            Clips.ForEach(c => kb += new FileInfo(c).Length / 1024f);
            Extender.DoAction(Defs.ACT.NotifyTotalSize, this, kb, null);
        }

        /// <summary>Has the extender make a DVD of the clips with the chosen preset.</summary>
        public void Download()
        {
            // The selected index maps straight onto Presets.Presets because the combo items were
            // added in that same order; a DropDownList with an index set in the constructor cannot
            // be left with no selection.
            Extender.DoAction(Defs.ACT.OnDownload, this, Clips, Presets.Presets[cmbPreset.SelectedIndex]);
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ExampleHost host = new ExampleHost(Path.Combine(Path.GetTempPath(), "DvdExtenderExample"));
            // Clips are made before the message loop starts, so the window appears only once both
            // ffmpeg runs have finished.
            host.AddClips();
            Application.Run(host);
        }
    }
}
