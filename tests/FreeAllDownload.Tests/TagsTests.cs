// Tags and subtitles: tags typed in the tags window end in the converted MP3 (cover from the item's thumbnail); a caption track served beside a clip ends as SubRip.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class TagsTests
    {
        readonly string configHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TagsTests", Guid.NewGuid().ToString("N"))).FullName;
        string Output { get { return Path.Combine(configHome, "Videos"); } }

        MainSession Start(params string[] settings)
        {
            return MainSession.WithSettings(configHome, new[] { "AutoDownload = True" }.Concat(settings).ToArray());
        }

        /// <summary>A 3-second test picture with sound served as clip.mp4; gives its row once the program lists it.</summary>
        static DliItem AddClip(MainSession session, LocalServer server)
        {
            string clip = Path.Combine(server.Root, "clip.mp4");
            using (Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=duration=3:size=320x240:rate=25 -f lavfi -i sine=duration=3 -shortest \"" + clip + "\"") { UseShellExecute = false }))
                Assert.True(ffmpeg.WaitForExit(60000));
            Dl2View view = session.Field<Dl2View>("itemView");
            session.Call("AddUrls", server.Url + "clip.mp4", true, false, true, false, false);
            DliItem item = null;
            Assert.True(session.WaitFor(m => (item = view.Items.FirstOrDefault()) != null));
            return item;
        }

        [Fact]
        public void TagsTypedInTheTagsWindowAreWrittenIntoTheConvertedMp3WithTheThumbnailAsCover()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start())
            {
                ComboBox presets = session.Field<ComboBox>("presetComboBox");
                session.Do(m => presets.SelectedIndex = Enumerable.Range(0, presets.Items.Count).First(i => ((ComboBoxItem<Preset>)presets.Items[i]).Value?.Name == "MP3 128 kbit/s"));
                // The item menu opened on the empty list, and again once the item is finished: its Tags of all finished is on.
                ContextMenuStrip menu = session.Field<ContextMenuStrip>("ItemContextMenu");
                Action openMenu = () => session.Do(m => { menu.Show(m, Point.Empty); menu.Close(); });
                openMenu();
                DliItem item = AddClip(session, server);
                // The thumbnail the engine's detection would load for the item.
                session.Do(m => item.Thumbnail = new Bitmap(64, 48));
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed, 120));
                openMenu();
                Assert.True(session.Field<ToolStripMenuItem>("AllFinishedTagsMenuItem").Enabled);
                string mp3 = ((DliItemInfo)item.UserData).OutputFileNameAfterConversion;

                session.Do(m => session.Field<Dl2View>("itemView").SelectItem(item));
                session.Main.BeginInvoke(new Action(() => session.Call("OnEditTagsClick", null, EventArgs.Empty)));
                DateTime converted = File.GetLastWriteTimeUtc(mp3);
                TagsFormAdvanced tags = null;
                Assert.True(session.WaitFor(m => (tags = session.Field<TagsFormAdvanced>("AdvancedTagsWindow")) != null && tags.Visible));
                session.Do(m =>
                {
                    TextBox[] boxes = tags.Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = "The Artist";
                    boxes[1].Text = "The Title";
                    ((Button)tags.AcceptButton).PerformClick();
                });

                TagLib.Tag written = null;
                // The file is read only once the program has written to it, and tried again while the program still holds it:
                // an open of ours at the moment the program opens it would make the program's write fail.
                Assert.True(session.WaitFor(m =>
                {
                    if (File.GetLastWriteTimeUtc(mp3) == converted)
                        return false;
                    try
                    {
                        using (TagLib.File file = TagLib.File.Create(mp3))
                            return (written = file.Tag).Title == "The Title";
                    }
                    catch (IOException)
                    {
                        return false;
                    }
                }, 30));
                Assert.Equal(new[] { "The Artist" }, written.Performers);
                TagLib.IPicture cover = written.Pictures.Single();
                Assert.Equal(TagLib.PictureType.FrontCover, cover.Type);
                Assert.Equal(64, Image.FromStream(new MemoryStream(cover.Data.Data)).Width);
            }
        }

        [Fact]
        public void ACaptionTrackServedBesideTheClipEndsAsSubRipBesideTheVideo()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start("DownloadSubtitles = True"))
            {
                File.WriteAllText(Path.Combine(server.Root, "clip.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><transcript>" +
                    "<text start=\"0.5\" dur=\"1.25\">Hello &amp;amp; welcome</text><text start=\"61\" dur=\"2\">Bye</text></transcript>");
                DliItem item = AddClip(session, server);
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed, 120));
                string[] srt = Directory.GetFiles(Output).Where(f => f != ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading).ToArray();
                Assert.Equal("1\n00:00:00,500 --> 00:00:01,750\nHello & welcome\n\n2\n00:01:01,000 --> 00:01:03,000\nBye\n\n",
                    File.ReadAllText(Assert.Single(srt)).Replace("\r\n", "\n"));
            }
        }
    }
}
