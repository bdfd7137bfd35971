// Downloads: links added, detected and downloaded through Main's own path, served from 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AlnoZa.Controls;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class DownloadTests
    {
        readonly string configHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DownloadTests", Guid.NewGuid().ToString("N"))).FullName;
        string Output { get { return Path.Combine(configHome, "Videos"); } }

        /// <summary>The program started with these settings (the speed limit in KB/s, 0 for none).</summary>
        MainSession Start(bool autoDownload, int maxSpeed = 0)
        {
            return MainSession.WithSettings(configHome, "AutoDownload = " + autoDownload, "DownloadMaxSpeed = " + maxSpeed);
        }

        /// <summary>Adds the text as a paste does and gives the row of the link once it is in the state.</summary>
        static DliItem Add(MainSession session, string text, string link, DliItem.ItemState state)
        {
            Dl2View view = session.Field<Dl2View>("itemView");
            session.Call("AddUrls", text, true, false, true, false, false);
            DliItem item = null;
            Assert.True(session.WaitFor(m => (item = view.Items.FirstOrDefault(i => i.Url == link)) != null && item.State == state),
                link + " did not reach " + state);
            return item;
        }

        static byte[] Media(int size)
        {
            byte[] bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            return bytes;
        }

        [Fact]
        public void APastedLinkIsDetectedAndDownloadedIntoTheOutputFolder()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true))
            {
                byte[] bytes = Media(300000);
                string link = server.Add("clip.mp4", bytes);
                DliItem item = Add(session, "see " + link + " there", link, DliItem.ItemState.Completed);
                DliItemInfo info = (DliItemInfo)item.UserData;
                Assert.Equal("clip", item.Title);
                Assert.Equal(Output, Path.GetDirectoryName(info.OutputFileNameAfterDownloading));
                Assert.Equal(bytes, File.ReadAllBytes(info.OutputFileNameAfterDownloading));
            }
        }

        [Fact]
        public void ADownloadPausedStopsGrowingAndResumedEndsWhole()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true, 100))
            {
                byte[] bytes = Media(500000);
                string link = server.Add("slow.mp4", bytes);
                DliItem item = Add(session, link, link, DliItem.ItemState.Downloading);
                Assert.True(session.WaitFor(m => item.Progress > 0));
                session.Call("ResumeItemDownload", item);
                Assert.Equal(DliItem.ItemState.Paused, item.State);
                string file = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
                Thread.Sleep(1000);
                long paused = new FileInfo(file).Length;
                Thread.Sleep(1500);
                Assert.Equal(paused, new FileInfo(file).Length);
                Assert.True(paused < bytes.Length);
                session.Call("ResumePausedDownloads", item);
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed));
                Assert.Equal(bytes, File.ReadAllBytes(file));
            }
        }

        [Fact]
        public void ALinkTheServerDoesNotHaveFailsWithTheServersError()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true))
            {
                string link = server.Url + "missing.mp4";
                DliItem item = Add(session, link, link, DliItem.ItemState.Failed);
                DliItemInfo info = (DliItemInfo)item.UserData;
                // The program tries the failed link again by itself (AutoRedownloadFailedVideos): it ends failed.
                VideoDownloadHelper helper = session.Field<VideoDownloadHelper>("downloadHelper");
                Thread.Sleep(1000);
                Assert.True(session.WaitFor(m => helper.IsFinished && item.State == DliItem.ItemState.Failed));
                Assert.Equal(404u, info.LastError);
                Assert.Contains("404", info.LastErrorMessage);
                Assert.False(Directory.Exists(Output) && Directory.GetFiles(Output).Length > 0);
            }
        }

        /// <summary>On closing the list is saved; on the next start the waiting links are back and the finished one is in the history.</summary>
        [Fact]
        public void TheListSavedOnClosingComesBackOnTheNextStart()
        {
            using (var server = new LocalServer())
            {
                string done = server.Add("done.mp4", Media(1000));
                string[] waiting = { server.Add("first.mp4", Media(2000)), server.Add("second.mp4", Media(3000)) };
                using (MainSession session = Start(true))
                {
                    Add(session, done, done, DliItem.ItemState.Completed);
                    session.Do(m => m.GetProvider().set("AutoDownload", false));
                    foreach (string link in waiting)
                        Add(session, link, link, DliItem.ItemState.Ready);
                }
                using (MainSession session = new MainSession(configHome))
                {
                    Dl2View view = session.Field<Dl2View>("itemView");
                    Assert.True(session.WaitFor(m => waiting.All(link => view.Items.Any(i => i.Url == link && i.State == DliItem.ItemState.Ready))));
                    Assert.DoesNotContain(view.Items, i => i.Url == done);
                    var store = session.Field<PlaylistPersistence.PlaylistStore>("downloadQueue");
                    session.Do(m => store.LoadPlaylist());
                    Assert.Equal(new[] { done }, store.PendingItems.Select(i => i.Url));
                }
            }
        }
    }
}
