// Playlists: a playlist link parsed through Main's path, its window, the checked videos downloaded.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class PlaylistTests
    {
        /// <summary>
        /// A new folder under the temp path for each test, since xUnit builds a fresh instance of
        /// the class per test, so one test's settings and downloads never meet another's.
        /// </summary>
        readonly string configHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PlaylistTests", Guid.NewGuid().ToString("N"))).FullName;
        string Output { get { return Path.Combine(configHome, "Videos"); } }
        /// <summary>
        /// Reaches private fields and methods of the program's forms and views by name; Get and Row
        /// both use it.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The program started with these settings lines; a playlist of the links added as a paste does, once its videos are detected.</summary>
        DliItem Playlist(LocalServer server, out MainSession session, string[] settings, params string[] links)
        {
            // The links are served as one text file, one per line; that file's URL is what gets
            // added, and the playlist row is later found by matching it.
            string list = server.Add("list.txt", Encoding.ASCII.GetBytes(string.Join("\n", links)));
            // AutoDownload is off so nothing downloads before the test checks videos and presses
            // Start; the caller's settings lines follow it.
            session = MainSession.WithSettings(configHome, new[] { "AutoDownload = False" }.Concat(settings).ToArray());
            Dl2View view = session.Field<Dl2View>("itemView");
            session.Call("AddUrls", list, true, false, true, false, false);
            // Set inside the wait predicate so the row found on the last poll is the one returned.
            DliItem item = null;
            // Detection is one at a time in the process (a static event): a session ends only once its videos are detected.
            var detect = (VideoDownloadHelper)session.Call("CreateDetectHelper");
            // Ready alone is not enough: the shared detect helper must be finished and every video
            // either ready to download or failed, so the wait also ends when some links cannot be
            // detected.
            Assert.True(session.WaitFor(m => (item = view.Items.FirstOrDefault(i => i.Url == list)) != null && item.State == DliItem.ItemState.Ready && detect.IsFinished
                && ((DliItemInfo)item.UserData).SubItems.All(v => ((DliItemInfo)v.UserData).ItemsReadyToDownload || v.State == DliItem.ItemState.Failed)));
            // The text file of links must have been taken as a playlist, not as a single download.
            Assert.Equal(DliItem.ItemKind.Playlist, item.Kind);
            return item;
        }

        /// <summary>
        /// Reads a field of any visibility; a name that does not exist makes GetField return null,
        /// so the call throws rather than giving null.
        /// </summary>
        static object Get(object o, string field) { return o.GetType().GetField(field, Any).GetValue(o); }

        /// <summary>A row action of the view, as a click on the row raises it.</summary>
        static void Row(Dl2View view, ListItemActionType type, DliItem item, object param = null)
        {
            // Invokes the view's private RaiseRowAction with the arguments a click would pass;
            // callers run it on the UI thread through Do or BeginInvoke.
            typeof(Dl2View).GetMethod("RaiseRowAction", Any).Invoke(view, new[] { type, item, param });
        }

        /// <summary>Opens the playlist's window as its row's format button does; gives it once shown.</summary>
        static PlaylistForm Open(MainSession session, DliItem item)
        {
            // Posted instead of run and awaited, so the test thread moves straight on to polling
            // while the click's handler opens the window.
            session.Main.BeginInvoke(new Action(() => Row(session.Field<Dl2View>("itemView"), ListItemActionType.FormatButtonClicked, item)));
            PlaylistForm form = null;
            // The window counts as open only once Main holds it, it is visible and its list has
            // rows, so later row actions never hit an empty list.
            Assert.True(session.WaitFor(m => (form = session.Field<PlaylistForm>("playlistForm")) != null && form.Visible && ((Dl2View)Get(form, "playlistView")).Items.Count > 0));
            return form;
        }

        [Fact]
        public void APlaylistIsOneItemOfItsVideosAndTheCheckedOnesDownload()
        {
            using (var server = new LocalServer())
            {
                // Three files of different sizes, so each downloaded file can be matched byte for
                // byte to its source.
                byte[][] media = { LocalServer.Media(1000), LocalServer.Media(2000), LocalServer.Media(3000) };
                string[] links = { server.Add("a.mp4", media[0]), server.Add("b.mp4", media[1]), server.Add("c.mp4", media[2]) };
                MainSession session;
                DliItem item = Playlist(server, out session, new string[0], links);
                using (session)
                {
                    var videos = ((DliItemInfo)item.UserData).SubItems;
                    // Videos keep the order of the lines in the list file, and each title is the
                    // file name without its extension.
                    Assert.Equal(links, videos.Select(v => v.Url));
                    Assert.Equal(new[] { "a", "b", "c" }, videos.Select(v => v.Title));
                    PlaylistForm form = Open(session, item);
                    session.Do(m =>
                    {
                        // Unchecks b, the second video; false is the new check state passed with
                        // the action.
                        Row((Dl2View)Get(form, "playlistView"), ListItemActionType.CheckClicked, videos[1], false);
                        ((Button)Get(form, "closeButton")).PerformClick();
                    });
                    // Main clears its playlistForm field when the window closes, so null shows
                    // that the window is gone and its choices applied.
                    Assert.True(session.WaitFor(m => session.Field<PlaylistForm>("playlistForm") == null));
                    // Three videos minus b, the one unchecked, gives 2.
                    Assert.Equal(2, item.CheckedVideoCount);
                    session.Do(m => Row(session.Field<Dl2View>("itemView"), ListItemActionType.StartButtonClicked, item));
                    Assert.True(session.WaitFor(m => item.State == DliItem.ItemState.Completed));
                    // Only two files arrive in the playlist's output folder, since b was never
                    // downloaded.
                    Assert.Equal(2, Directory.GetFiles(((DliItemInfo)item.UserData).OutputFolder).Length);
                    foreach (int i in new[] { 0, 2 })
                        Assert.Equal(media[i], File.ReadAllBytes(((DliItemInfo)videos[i].UserData).OutputFileNameAfterDownloading));
                    Assert.NotEqual(DliItem.ItemState.Completed, videos[1].State);
                }
            }
        }

        /// <summary>Sort by title, again for the other way; the Sort menu checks the order shown; the search shows the titles that hold its text.</summary>
        [Fact]
        public void TheWindowSortsByTitleBothWaysAndFindsTitlesHoldingTheText()
        {
            using (var server = new LocalServer())
            {
                MainSession session;
                // Titles cb, ab and bc are served out of order, so neither sort direction matches
                // the order they were added in.
                DliItem item = Playlist(server, out session, new string[0], server.Add("cb.mp4", LocalServer.Media(100)), server.Add("ab.mp4", LocalServer.Media(200)), server.Add("bc.mp4", LocalServer.Media(300)));
                using (session)
                {
                    PlaylistForm form = Open(session, item);
                    var sortByTitle = (ToolStripMenuItem)Get(form, "sortMenuItem");
                    // One snapshot of the shown titles after each of the four steps, all asserted
                    // once the window is closed.
                    string[][] shown = new string[4][];
                    ToolStripItem[] checkedSort = null;
                    // Nothing is asserted while the window is open: a failure would leave it open over the closing program.
                    session.Do(m =>
                    {
                        var view = (Dl2View)Get(form, "playlistView");
                        Control search = (Control)Get(form, "searchBox");
                        // The first click sorts ascending: ab, bc, cb.
                        sortByTitle.PerformClick();
                        shown[0] = view.Items.Select(v => v.Title).ToArray();
                        // The sort entries sit in the drop-down of the item the form keeps as
                        // invertSelectionMenuItem; only the title entry should be checked.
                        checkedSort = ((ToolStripMenuItem)Get(form, "invertSelectionMenuItem")).DropDownItems.Cast<ToolStripItem>().Where(i => ((ToolStripMenuItem)i).Checked).ToArray();
                        // A second click on the same entry reverses the order: cb, bc, ab.
                        sortByTitle.PerformClick();
                        shown[1] = view.Items.Select(v => v.Title).ToArray();
                        // Every title holds b, so all three stay, still in descending order.
                        search.Text = "b";
                        shown[2] = view.Items.Select(v => v.Title).ToArray();
                        // Only cb and bc hold c; ab is hidden.
                        search.Text = "c";
                        shown[3] = view.Items.Select(v => v.Title).ToArray();
                        ((Button)Get(form, "closeButton")).PerformClick();
                    });
                    Assert.Equal(new[] { "ab", "bc", "cb" }, shown[0]);
                    Assert.Equal(new ToolStripItem[] { sortByTitle }, checkedSort);
                    Assert.Equal(new[] { "cb", "bc", "ab" }, shown[1]);
                    // The playlist's own list of videos takes the window's order too, not only the
                    // view.
                    Assert.Equal(new[] { "cb", "bc", "ab" }, ((DliItemInfo)item.UserData).SubItems.Select(v => v.Title));
                    Assert.Equal(new[] { "cb", "bc", "ab" }, shown[2]);
                    Assert.Equal(new[] { "cb", "bc" }, shown[3]);
                }
            }
        }

        [Fact]
        public void AnUnactivatedProgramKeepsTwentyVideosOfALongerPlaylist()
        {
            using (var server = new LocalServer())
            {
                MainSession session;
                DliItem item = Playlist(server, out session, new[] { "MaxVideoCountForPlaylist = 50" },
                    Enumerable.Range(1, 25).Select(i => server.Url + i + ".mp4").ToArray());
                using (session)
                    Assert.Equal(20, item.VideoCount);
            }
        }
    }
}
