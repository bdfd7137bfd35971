// Conversion: a preset chosen in the main window, the clip downloaded from 127.0.0.1 converted to it through Main's path (ffmpeg).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class ConversionTests
    {
        readonly string configHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ConversionTests", Guid.NewGuid().ToString("N"))).FullName;
        string Output { get { return Path.Combine(configHome, "Videos"); } }

        /// <summary>The program started with these settings and the preset of that name chosen in the preset box.</summary>
        MainSession Start(string preset, params string[] settings)
        {
            var session = MainSession.WithSettings(configHome, new[] { "AutoDownload = True" }.Concat(settings).ToArray());
            ComboBox box = session.Field<ComboBox>("presetComboBox");
            session.Do(m => box.SelectedIndex = Enumerable.Range(0, box.Items.Count).First(i => ((ComboBoxItem<Preset>)box.Items[i]).Value?.Name == preset));
            return session;
        }

        /// <summary>Adds the link as a paste does and gives its row once it is in the state.</summary>
        static DliItem Add(MainSession session, string link, DliItem.ItemState state)
        {
            Dl2View view = session.Field<Dl2View>("itemView");
            session.Call("AddUrls", link, true, false, true, false, false);
            DliItem item = null;
            Assert.True(session.WaitFor(m => (item = view.Items.FirstOrDefault(i => i.Url == link)) != null && item.State == state, 120),
                link + " did not reach " + state);
            return item;
        }

        static string Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output.Trim();
            }
        }

        /// <summary>A test picture with sound of that many seconds, served under the name.</summary>
        static string Clip(LocalServer server, string name, int seconds)
        {
            Run("ffmpeg", string.Format("-v error -y -f lavfi -i testsrc=duration={0}:size=320x240:rate=25 -f lavfi -i sine=duration={0} -shortest \"{1}\"", seconds, Path.Combine(server.Root, name)));
            return server.Url + name;
        }

        static string Probe(string file, string entries)
        {
            return Run("ffprobe", "-v error " + entries + " -of csv=p=0 \"" + file + "\"");
        }

        [Fact]
        public void WithTheMp3PresetAPastedLinkEndsAsAnMp3AndTheDownloadIsDeleted()
        {
            // The user's copy of the presets is unreadable: it is put aside and the presets come again from the program's.
            string presets = Directory.CreateDirectory(Path.Combine(configHome, "Brarenia", "FreeAllDownload", "Presets")).FullName;
            File.WriteAllText(Path.Combine(presets, "Presets.xml"), "not xml");
            using (var server = new LocalServer())
            using (MainSession session = Start("MP3 128 kbit/s"))
            {
                Assert.Equal("not xml", File.ReadAllText(Path.Combine(presets, "Presets (1).xml")));
                DliItemInfo info = (DliItemInfo)Add(session, Clip(server, "clip.mp4", 3), DliItem.ItemState.Completed).UserData;
                Assert.Equal(Output, Path.GetDirectoryName(info.OutputFileNameAfterConversion));
                Assert.Equal(".mp3", Path.GetExtension(info.OutputFileNameAfterConversion));
                Assert.Equal("mp3,44100,2,128000", Probe(info.OutputFileNameAfterConversion, "-show_entries stream=codec_name,sample_rate,channels,bit_rate"));
                Assert.False(File.Exists(info.OutputFileNameAfterDownloading));
                Assert.Contains(session.Field<System.Collections.Generic.IList<DliItem>>("FinishedItems"), i => i.UserData == info); // in the history
            }
        }

        /// <summary>Converting after the downloads (ConversionAfterDownload) starts once the queue is done; the original is kept when asked.</summary>
        [Fact]
        public void AVideoPresetConvertsAfterTheDownloadsWithProgressAndKeepsTheOriginal()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start("MP4 360p", "ConversionAfterDownload = True", "SaveOriginalFiles = True"))
            {
                DliItem item = Add(session, Clip(server, "clip.mp4", 10), DliItem.ItemState.Converting);
                Assert.InRange(item.Progress, 0.01f, 100f);
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed, 120));
                DliItemInfo info = (DliItemInfo)item.UserData;
                Assert.Equal(".mp4", Path.GetExtension(info.OutputFileNameAfterConversion));
                Assert.Equal("h264,480,360", Probe(info.OutputFileNameAfterConversion, "-select_streams v:0 -show_entries stream=codec_name,width,height"));
                Assert.True(File.Exists(info.OutputFileNameAfterDownloading));
            }
        }

        /// <summary>Only the broken row is started with its button: after its conversion error, Start is shown and starts the other row.</summary>
        [Fact]
        public void AConversionThatFailsEndsInTheItemsErrorStateAndStartIsShownAgain()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start("MP3 128 kbit/s", "AutoRedownloadFailedVideos = False", "AutoDownload = False"))
            {
                DliItem waiting = Add(session, Clip(server, "clip.mp4", 3), DliItem.ItemState.Ready);
                DliItem item = Add(session, server.Add("broken.mp4", new byte[50000]), DliItem.ItemState.Ready);
                session.Call("OnRowAction", null, new Dl2View.RowActionEventArgs(ListItemActionType.StartButtonClicked, item, null));
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Failed, 120));
                DliItemInfo info = (DliItemInfo)item.UserData;
                Assert.Equal(AlnoZa.YouTubeResources.Strings.ConversionError, item.Status);
                Assert.NotEqual(0u, info.LastError);
                Assert.True(File.Exists(info.OutputFileNameAfterDownloading));
                Assert.False(File.Exists(info.OutputFileNameAfterConversion));
                Assert.True(session.Field<ComboBox>("presetComboBox").Enabled);
                session.Do(m => session.Field<Button>("ActionButton").PerformClick());
                Assert.True(session.WaitFor(m => waiting.State == DliItem.ItemState.Completed, 120));
            }
        }
    }
}
