/*
 * Drives the History and Statistics windows of a running main window. Finished items are put
 * straight into Main's FinishedItems list, or into its item view and queue. The windows are opened
 * through Main's click handlers, and their private handlers are called by reflection as the user's
 * keys and menus would call them. The last test instead writes the saved list with PlaylistStore
 * before the program starts, and checks that file after each session has ended, since the list is
 * written on exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using PlaylistPersistence;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>The History window (File > History) and the Statistics window, on the main window as the program runs it.</summary>
    public class HistoryTests
    {
        static DliItem Finished(string name, DateTime date, string folder = "/tmp")
        {
            return new DliItem("http://127.0.0.1/" + name + ".mp4")
            {
                Title = name, State = DliItem.ItemState.Completed, Status = "done",
                UserData = new DliItemInfo { DownloadDate = date, OutputFileNameAfterDownloading = Path.Combine(folder, name + ".mp4") }
            };
        }

        static object Run(object target, string method, params object[] args)
        {
            // Finds a private instance method by name on the object's own type; Invoke wraps any
            // exception the method throws in a TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        static HistoryForm OpenHistory(MainSession session)
        {
            // The click shows the window, and GetHistoryForm hands back the form it holds, which
            // the Esc loop below expects to be the same object each time.
            session.Call("OnHistoryClick", null, EventArgs.Empty);
            return (HistoryForm)session.Call("GetHistoryForm");
        }

        [Fact]
        public void HistoryShowsFinishedItemsNewestFirstWithADayHeadingOnEachDaysNewest()
        {
            using (var session = new MainSession())
            {
                DateTime now = DateTime.Now;
                DliItem yesterday = Finished("a", now.AddDays(-1)), earlier = Finished("b", now.AddMinutes(-1)), latest = Finished("c", now);
                // The items are added out of date order, so the expected order comes from the
                // window's own sorting; the foreach variable is fresh on each pass, so every
                // lambda adds its own item.
                foreach (DliItem item in new[] { yesterday, latest, earlier })
                    session.Do(m => session.Field<IList<DliItem>>("FinishedItems").Add(item));

                HistoryForm history = OpenHistory(session);

                Assert.Equal(new[] { latest, earlier, yesterday }, history.HistoryItems);
                // A heading is expected on latest, the newest item of today, and on yesterday, the
                // only item of its day, but not on earlier, which shares today with latest.
                Assert.Equal(new[] { true, false, true }, history.HistoryItems.Select(i => ((DliItemInfo)i.UserData).DownloadDateShouldBePainted));
                // Esc hides the window; it opens again as often as asked.
                for (int i = 0; i < 3; i++)
                {
                    Assert.True(session.WaitFor(m => history.Visible, 10));
                    // Escape hides the form rather than closing it, so OpenHistory can show the
                    // same instance again.
                    session.Do(m => Run(history, "HistoryForm_KeyUp", history, new KeyEventArgs(Keys.Escape)));
                    Assert.False(history.Visible);
                    Assert.Same(history, OpenHistory(session));
                }
            }
        }

        [Fact]
        public void ExportWritesTheLinksOfTheHistoryItems()
        {
            using (var session = new MainSession())
            {
                DliItem kept = Finished("kept", DateTime.Now), removed = Finished("removed", DateTime.Now);
                foreach (DliItem item in new[] { kept, removed })
                    session.Do(m => session.Field<IList<DliItem>>("FinishedItems").Add(item));
                HistoryForm history = OpenHistory(session);
                // Removed from the history before the export, so only kept is expected in the
                // file.
                session.Do(m => Run(history, "RemoveItems", new List<DliItem> { removed }));

                string file = Path.Combine(session.ConfigHome, "links.txt");
                var dialog = session.Field<SaveFileDialog>("saveDialog");
                // fileNameComboBox is a private field of Mono's FileDialog; the test types into it
                // as the user would.
                var nameBox = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                // Mono's save dialog, answered as the user does (a name, then Save), in an empty folder: a click while it
                // still makes thumbnails of a full one deadlocks Mono.
                dialog.InitialDirectory = Directory.CreateDirectory(Path.Combine(session.ConfigHome, "empty")).FullName;
                // Posted with BeginInvoke so that session.Do is not held while the save dialog
                // waits for its answer.
                session.Main.BeginInvoke(new Action(() => Run(history, "m_ExportMenuItem_Click", null, EventArgs.Empty)));
                Assert.True(session.WaitFor(m => nameBox.Visible, 10));
                // Types the full path into the name box and calls Mono's private Save handler, as
                // a click on Save does.
                session.Do(m => { nameBox.Text = file; typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty }); });
                Assert.True(session.WaitFor(m => File.Exists(file) && !nameBox.Visible, 10));

                // One entry a history item (the lookup's format makes the entry from the link).
                Assert.Equal(string.Format(StringTable.StringResources2.GetString(25244), kept.Url), File.ReadAllText(file));
            }
        }

        [Fact]
        public void StatisticsCountTheListsVideosAndPlaylistsApartFromTheQueuedOnes()
        {
            using (var session = new MainSession())
            {
                // video and playlist sit only in the list; queuedVideo is in both the list and the
                // download queue, and queuedPlaylist only in the queue, so each of the four counts
                // is expected to be 1.
                DliItem video = Finished("video", DateTime.Now), playlist = new DliItem(DliItem.ItemKind.Playlist) { Title = "list" };
                DliItem queuedVideo = Finished("queued", DateTime.Now), queuedPlaylist = new DliItem(DliItem.ItemKind.Playlist) { Title = "queued list" };
                session.Do(m =>
                {
                    session.Field<Dl2View>("itemView").Items.Add(video);
                    session.Field<Dl2View>("itemView").Items.Add(playlist);
                    session.Field<Dl2View>("itemView").Items.Add(queuedVideo);
                    session.Field<PlaylistStore>("downloadQueue").Items.AddRange(new[] { queuedVideo, queuedPlaylist });
                });

                session.Main.BeginInvoke(new Action(() => Run(session.Main, "OnStatisticsClick", null, EventArgs.Empty)));
                StatisticsForm form = null;
                Assert.True(session.WaitFor(m => (form = Application.OpenForms.OfType<StatisticsForm>().FirstOrDefault()) != null && form.Visible, 10));
                // Downloading videos, downloading playlists, videos and playlists in the history.
                string[] counts = session.Main.Invoke(new Func<string[]>(() => new[] { "label_total", "label_video", "label_subtitles", "label_info" }
                    .Select(l => ((Label)typeof(StatisticsForm).GetField(l, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text).ToArray())) as string[];
                session.Do(m => form.Close());
                // Waits until the form is disposed, so no later test finds it in
                // Application.OpenForms.
                Assert.True(session.WaitFor(m => form.IsDisposed, 10));

                Assert.Equal(new[] { "1", "1", "1", "1" }, counts);
            }
        }

        [Fact]
        public void RemovedItemsLeaveTheSavedListAndClearingEmptiesItButKeepsTheFiles()
        {
            // A home of its own, since both sessions below must find the same saved list in it.
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HistoryTests", Guid.NewGuid().ToString("N"))).FullName;
            string videos = Directory.CreateDirectory(Path.Combine(home, "Videos")).FullName;
            string folder = Directory.CreateDirectory(Path.Combine(home, "Brarenia", "FreeAllDownload")).FullName;
            DliItem one = Finished("one", DateTime.Now, videos), two = Finished("two", DateTime.Now, videos);
            // Only one.mp4 exists on disk; clearing the history must leave it there.
            File.WriteAllText(Path.Combine(videos, "one.mp4"), "video");
            // The saved list as the program writes it on exit; at start the finished items in it become the history.
            var store = new PlaylistStore(new Dl2View().Items, folder);
            store.PendingItems.AddRange(new[] { one, two });
            store.SaveItems(false);
            // Single asserts that SaveItems wrote exactly one file under the folder, and that file
            // is the one checked after each session.
            string savedList = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Single();

            using (var session = new MainSession(home))
            {
                HistoryForm history = OpenHistory(session);
                Assert.Equal(new[] { "one", "two" }, history.HistoryItems.Select(i => i.Title).OrderBy(t => t));
                session.Do(m => Run(history, "RemoveItems", new List<DliItem> { history.HistoryItems.First(i => i.Title == "two") }));
                // Ending the session writes the list, so the file is read only after the using
                // block.
                session.Do(m => history.Close());
            }
            Assert.Contains(one.Url, File.ReadAllText(savedList));
            Assert.DoesNotContain(two.Url, File.ReadAllText(savedList));

            using (var session = new MainSession(home))
            {
                HistoryForm history = OpenHistory(session);
                Assert.Equal(new[] { "one" }, history.HistoryItems.Select(i => i.Title));
                session.Do(m => Run(history, "m_ClearMenuItem_Click", null, EventArgs.Empty));
                session.Do(m => history.Close());
            }
            // Clearing removed one from the saved list, yet its video file is still on disk.
            Assert.DoesNotContain(one.Url, File.ReadAllText(savedList));
            Assert.True(File.Exists(Path.Combine(videos, "one.mp4")));
        }
    }
}
