// Downloads: links added, detected and downloaded through Main's own path, served from 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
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
        MainSession Start(bool autoDownload, int maxSpeed = 0, params string[] settings)
        {
            return MainSession.WithSettings(configHome, new[] { "AutoDownload = " + autoDownload, "DownloadMaxSpeed = " + maxSpeed }.Concat(settings).ToArray());
        }

        /// <summary>Adds the link, lets it download a little and pauses it as its row's pause button does.</summary>
        static DliItem AddPaused(MainSession session, string link)
        {
            DliItem item = Add(session, link, link, DliItem.ItemState.Downloading);
            Assert.True(session.WaitFor(m => item.Progress > 0));
            session.Call("PauseDownloadingItems", item);
            Assert.Equal(DliItem.ItemState.Paused, item.State);
            // The pause ends the download helper's queue thread before the item's task leaves the queue.
            Thread.Sleep(1000);
            return item;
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

        [Fact]
        public void APastedLinkIsDetectedAndDownloadedIntoTheOutputFolder()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true))
            {
                byte[] bytes = LocalServer.Media(300000);
                string link = server.Add("clip.mp4", bytes);
                DliItem item = Add(session, "see " + link + " there", link, DliItem.ItemState.Completed);
                DliItemInfo info = (DliItemInfo)item.UserData;
                Assert.Equal("clip", item.Title);
                Assert.Equal(Output, Path.GetDirectoryName(info.OutputFileNameAfterDownloading));
                Assert.Equal(bytes, File.ReadAllBytes(info.OutputFileNameAfterDownloading));
                // The finish sound has played: nothing keeps the program busy afterwards.
                var process = System.Diagnostics.Process.GetCurrentProcess();
                TimeSpan used = process.TotalProcessorTime;
                Thread.Sleep(3000);
                process.Refresh();
                Assert.InRange((process.TotalProcessorTime - used).TotalSeconds, 0, 1);
            }
        }

        [Fact]
        public void ALinkIsDetectedWhileTheOtherHelpersBufferReleaseComesDue()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(false))
            {
                // The download helper's release timer, due 30 s after its last detection, drops the shared info buffer
                // once before the link is pasted and again while the detect helper asks the server about the link.
                object downloadHelper = session.Call("CreateDownloadHelper");
                MethodInfo release = typeof(VideoDownloadHelper).GetMethod("ReleaseInfoBuffer", BindingFlags.Instance | BindingFlags.NonPublic);
                release.Invoke(downloadHelper, new object[] { null });
                server.Answered = name => release.Invoke(downloadHelper, new object[] { null });
                string link = server.Add("clip.mp4", LocalServer.Media(5000));
                Assert.Equal("clip", Add(session, link, link, DliItem.ItemState.Ready).Title);
            }
        }

        /// <summary>A paused download stops growing; resumed with its row's button after another row downloaded, it goes on in its file.</summary>
        [Fact]
        public void ADownloadPausedStopsGrowingAndResumedAfterAnotherEndsWhole()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true, 100, "AutoRedownloadFailedVideos = False"))
            {
                byte[] bytes = LocalServer.Media(500000);
                string link = server.Add("slow.mp4", bytes);
                DliItem item = AddPaused(session, link);
                string file = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
                long paused = new FileInfo(file).Length;
                Thread.Sleep(1500);
                Assert.Equal(paused, new FileInfo(file).Length);
                Assert.True(paused < bytes.Length);
                string other = server.Add("other.mp4", LocalServer.Media(20000));
                Add(session, other, other, DliItem.ItemState.Completed);
                session.Call("OnRowAction", null, new Dl2View.RowActionEventArgs(ListItemActionType.StartButtonClicked, item, null));
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed));
                Assert.Equal(bytes, File.ReadAllBytes(file));
                Assert.Equal(2, Directory.GetFiles(Output).Length);
            }
        }

        /// <summary>Start (as Downloads > Continue all) continues a paused download in its file, not from the start in another.</summary>
        [Fact]
        public void StartContinuesAPausedDownload()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true, 100))
            {
                byte[] bytes = LocalServer.Media(300000);
                DliItem item = AddPaused(session, server.Add("slow.mp4", bytes));
                session.Call("OnStartClick", null, EventArgs.Empty);
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed));
                Assert.Equal(new[] { ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading }, Directory.GetFiles(Output));
                Assert.Equal(bytes, File.ReadAllBytes(Directory.GetFiles(Output)[0]));
            }
        }

        /// <summary>
        /// The program tries failed links again by itself (AutoRedownloadFailedVideos), as often as it allows, and then they stay
        /// failed with the server's error and Start is shown again; a link that is there at its second try ends completed. The
        /// retries begin when the last link's download ends, on the download helper's thread.
        /// </summary>
        [Fact]
        public void LinksTheServerDoesNotHaveAreTriedAFewTimesAndEndFailedWithTheServersError()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true))
            {
                var asked = new ConcurrentDictionary<string, int>();
                byte[] bytes = LocalServer.Media(1000);
                // The engine's look at the link, then its first detection, find nothing: then the file is there.
                server.Answered = name =>
                {
                    if (asked.AddOrUpdate(name, 1, (key, count) => count + 1) == 2 && name == "late.mp4")
                        server.Add(name, bytes);
                };
                string[] missing = { server.Url + "missing1.mp4", server.Url + "missing2.mp4" };
                string late = server.Url + "late.mp4", ok = server.Add("ok.mp4", bytes);
                session.Call("AddUrls", string.Join("\n", missing) + "\n" + late + "\n" + ok, true, false, true, false, false);
                Dl2View view = session.Field<Dl2View>("itemView");
                Func<string, DliItem> row = link => view.Items.FirstOrDefault(i => i.Url == link);
                Assert.True(session.WaitFor(m => missing.All(link => row(link)?.State == DliItem.ItemState.Failed) && new[] { late, ok }.All(link => row(link)?.State == DliItem.ItemState.Completed)));
                Thread.Sleep(2000);
                int tries = asked["missing1.mp4"];
                Thread.Sleep(2000);
                Assert.Equal(tries, asked["missing1.mp4"]);
                // The first try and the retries, each a request or two: not thousands.
                Assert.InRange(tries, 4, 10);
                Assert.True(session.WaitFor(m => missing.All(link => row(link).State == DliItem.ItemState.Failed), 1));
                DliItemInfo info = (DliItemInfo)row(missing[0]).UserData;
                Assert.Equal(404u, info.LastError);
                Assert.Contains("404", info.LastErrorMessage);
                Assert.Equal(bytes, File.ReadAllBytes(((DliItemInfo)row(late).UserData).OutputFileNameAfterDownloading));
                Assert.True(session.Field<System.Windows.Forms.Button>("ActionButton").Visible);
            }
        }

        /// <summary>Only the row whose file is gone from the server is started with its button: after its download error, Start is shown again.</summary>
        [Fact]
        public void ADownloadThatFailsEndsInTheItemsErrorStateAndStartIsShownAgain()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(false))
            {
                string waiting = server.Add("waiting.mp4", LocalServer.Media(1000)), gone = server.Add("gone.mp4", LocalServer.Media(1000));
                Add(session, waiting, waiting, DliItem.ItemState.Ready);
                DliItem item = Add(session, gone, gone, DliItem.ItemState.Ready);
                File.Delete(Path.Combine(server.Root, "gone.mp4"));
                session.Call("OnRowAction", null, new Dl2View.RowActionEventArgs(ListItemActionType.StartButtonClicked, item, null));
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Failed));
                Assert.Equal(404u, ((DliItemInfo)item.UserData).LastError);
                Assert.True(session.Field<System.Windows.Forms.Button>("ActionButton").Visible);
            }
        }

        /// <summary>On closing the list is saved; on the next start the waiting links are back and the finished one is in the history.</summary>
        [Fact]
        public void TheListSavedOnClosingComesBackOnTheNextStart()
        {
            using (var server = new LocalServer())
            {
                string done = server.Add("done.mp4", LocalServer.Media(1000));
                string[] waiting = { server.Add("first.mp4", LocalServer.Media(2000)), server.Add("second.mp4", LocalServer.Media(3000)) };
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

        /// <summary>A downloading row selected and removed stops downloading: its file grows no more.</summary>
        [Fact]
        public void ADownloadingRowRemovedStopsDownloading()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true, 100))
            {
                string link = server.Add("slow.mp4", LocalServer.Media(500000));
                DliItem item = Add(session, link, link, DliItem.ItemState.Downloading);
                Assert.True(session.WaitFor(m => item.Progress > 0));
                string file = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
                session.Do(m => session.Field<Dl2View>("itemView").SelectItem(item));
                session.Call("OnRemoveClick", null, EventArgs.Empty);
                Thread.Sleep(1000);
                long removed = File.Exists(file) ? new FileInfo(file).Length : 0;
                Thread.Sleep(1500);
                Assert.Equal(removed, File.Exists(file) ? new FileInfo(file).Length : 0);
            }
        }

        /// <summary>A link bigger than the free space is refused with a message; the download running meanwhile goes on to its end.</summary>
        [Fact]
        public void ALinkTooBigForTheDiskIsRefusedAndTheRunningDownloadGoesOn()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true, 100))
            {
                byte[] bytes = LocalServer.Media(300000);
                string slow = server.Add("slow.mp4", bytes), huge = server.Add("huge.mp4", LocalServer.Media(1000));
                server.ClaimedLengths["huge.mp4"] = 1L << 60;
                DliItem item = Add(session, slow, slow, DliItem.ItemState.Downloading);
                session.Call("AddUrls", huge, true, false, true, false, false);
                Assert.True(session.WaitFor(m => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                    .Where(f => f.GetType().Name == "MessageBoxForm").Select(f => { f.Close(); return f; }).Any()));
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed));
                Assert.Equal(bytes, File.ReadAllBytes(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading));
            }
        }

        /// <summary>With the tray option on, closing the window hides it; the program goes on and the running download ends whole.</summary>
        [Fact]
        public void ClosedToTheTrayTheProgramGoesOnDownloading()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start(true, 100, "MinimizeToSystemTray = True"))
            {
                byte[] bytes = LocalServer.Media(300000);
                string link = server.Add("slow.mp4", bytes);
                DliItem item = Add(session, link, link, DliItem.ItemState.Downloading);
                session.Do(m => m.Close());
                Assert.False((bool)session.Main.Invoke(new Func<bool>(() => session.Main.Visible)));
                Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed));
                Assert.Equal(bytes, File.ReadAllBytes(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading));
                // As the tray's Exit does before it ends the program: the close then ends it.
                session.Do(m => typeof(Main).GetField("minimizeToTray", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, false));
            }
        }
    }
}
