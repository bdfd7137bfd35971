// Tests of the DVD extender (001) as its example host joins it: a DVD made of two clips, a failed run, the disc-size bar.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using DvdExtenderExample;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class DvdExtenderTests
    {
        static readonly string WorkFolder = Path.Combine(Path.GetTempPath(), "DvdExtenderTests");

        [Fact]
        public void TwoClipsAreAuthoredIntoAVideoTsFolderThatTheBurnerIsStartedWithAndAFailedRunStartsNoBurner()
        {
            // The burner stand-in appends its arguments here.
            string burnerLog = Path.Combine(Path.GetTempPath(), "discburner.log");
            File.Delete(burnerLog);
            using (ExampleHost host = new ExampleHost(WorkFolder))
            {
                host.Show();
                // The worker's end is posted to the process's first UI thread, maybe an ended session's: to this window.
                object previousInvokeControl = MainSession.InvokeControl.GetValue(null);
                MainSession.InvokeControl.SetValue(null, host);
                host.AddClips();
                host.Download();
                string folder = (string)host.Extender.Get(Defs.PN.TEMP_FOLDER);
                Stopwatch clock = Stopwatch.StartNew();
                while (!File.Exists(burnerLog) && clock.Elapsed.TotalSeconds < 120)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                Assert.True(File.Exists(Path.Combine(folder, "VIDEO_TS", "VIDEO_TS.IFO")));
                Assert.True(File.Exists(Path.Combine(folder, "VIDEO_TS", "VTS_01_1.VOB")));
                Assert.Equal(new[] { folder.Trim('\\'), "/dvd" }, File.ReadAllLines(burnerLog));
                // The host keeps the downloads (REMOVE_DOWNLOAD_BACKUPS false).
                Assert.True(File.Exists(host.Clips[0]));

                // A clip gone: the creator fails (its box is closed); the error shows and the burner is not started.
                File.Delete(host.Clips[1]);
                host.Download();
                FormProgress progress = null;
                clock.Restart();
                while (progress == null && File.ReadAllLines(burnerLog).Length == 2 && clock.Elapsed.TotalSeconds < 120)
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                        box.BeginInvoke(new Action(box.Close));
                    Application.DoEvents();
                    Thread.Sleep(50);
                    progress = Application.OpenForms.OfType<FormProgress>().FirstOrDefault(f => f.Visible && f.DisplayMode == ProgressDisplayMode.Hidden);
                }
                MainSession.InvokeControl.SetValue(null, previousInvokeControl);
                Assert.Equal(2, File.ReadAllLines(burnerLog).Length);
                ListView lines = progress.Controls.OfType<ListView>().Single();
                Assert.Equal(CommonData.ConversionError, lines.Items[lines.Items.Count - 1].Text);
            }
        }

        [Fact]
        public void TheSizeBarShowsTheTotalSize()
        {
            using (ExampleHost host = new ExampleHost(WorkFolder))
            {
                host.Extender.DoAction(Defs.ACT.NotifyTotalSize, host, 4718592f, null);
                Assert.Equal(4718592f, host.Controls.OfType<DiscSizeBar>().Single().Value);
            }
        }
    }
}
