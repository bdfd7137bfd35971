// The main window's jobs on the listed links (clipboard, export, rename, output folder), the M3U
// playlist of a finished session and the language kept for the next start, through Main as the program runs it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Each test instance has its own config home, as xUnit makes one instance per test;
        /// ALanguageChosenIsKeptForTheNextStart uses it for two sessions in turn.
        /// </summary>
        readonly string configHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MainWindowTests", Guid.NewGuid().ToString("N"))).FullName;
        string Output { get { return Path.Combine(configHome, "Videos"); } }

        MainSession Start(params string[] settings)
        {
            return MainSession.WithSettings(configHome, settings);
        }

        /// <summary>Pastes the links of the server's files a.mp4 and b.mp4 and waits until both are detected.</summary>
        static Dl2View AddTwoLinks(MainSession session, LocalServer server)
        {
            // server.Add returns each file's link; one space-separated text pastes both, served as
            // 5000 and 7000 bytes.
            string text = server.Add("a.mp4", new byte[5000]) + " " + server.Add("b.mp4", new byte[7000]);
            Dl2View view = session.Field<Dl2View>("itemView");
            session.Call("AddUrls", text, true, false, true, false, false);
            Assert.True(session.WaitFor(m => view.Items.Count == 2 && view.Items.All(i => i.State == DliItem.ItemState.Ready)));
            return view;
        }

        static object Invoke(object target, Type type, string method, params object[] args)
        {
            // Looks the method up on the given type, so a protected member of Control can be
            // called on a derived control; a virtual method still runs the control's override.
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        static FieldInfo DialogField(Form form)
        {
            // A form counts as a dialog's form when it has a private field declared exactly as
            // CommonDialog; that field's value is the dialog being shown.
            return form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.FieldType == typeof(CommonDialog));
        }

        /// <summary>Clicks the menu item as the user does; a dialog it opens is answered by the setUp given, then its default button.</summary>
        static void ClickAndAnswer(MainSession session, string menuItem, Action<CommonDialog> setUp)
        {
            ToolStripItem item = session.Field<ToolStripItem>(menuItem);
            // Posted with BeginInvoke so the click's dialog does not hold the test thread; the
            // wait below gives the answer.
            session.Main.BeginInvoke(new Action(item.PerformClick));
            // Until the dialog is shown in full it may reset what is set up: it is answered again until it takes the answer.
            Assert.True(session.WaitFor(m =>
            {
                // The file dialog's form (the forms of ended sessions are in the list too).
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && DialogField(f) != null);
                if (form == null)
                    return false;
                FieldInfo owner = DialogField(form);
                setUp((CommonDialog)owner.GetValue(form));
                ((Button)form.AcceptButton).PerformClick();
                return form.DialogResult == DialogResult.OK;
            }, 30));
        }

        [Fact]
        public void CopyingTheSelectedRowsPutsTheirLinksAndTitlesOnTheClipboard()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start())
            {
                Dl2View view = AddTwoLinks(session, server);
                string links = null, titles = null;
                session.Do(m =>
                {
                    // Ctrl+A through the view's own key handling selects every row, so both copy
                    // items act on the whole list.
                    Invoke(view, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
                    session.Field<ToolStripItem>("CopyLinksMenuItem").PerformClick();
                    // Both clipboard reads happen inside session.Do, on the window's thread, right
                    // after each copy.
                    links = Clipboard.GetText();
                    session.Field<ToolStripItem>("CopyTitlesMenuItem").PerformClick();
                    titles = Clipboard.GetText();
                });
                // Links and titles are expected one per line, joined by Environment.NewLine, in
                // list order.
                Assert.Equal(string.Join(Environment.NewLine, view.Items.Select(i => i.Url)), links);
                Assert.Equal(string.Join(Environment.NewLine, view.Items.Select(i => i.Title)), titles);
            }
        }

        [Fact]
        public void ExportingTheListWritesALinkFileThatOpensAgainToTheSameLinks()
        {
            string file = Path.Combine(configHome, "links.url");
            using (var server = new LocalServer())
            using (MainSession session = Start())
            {
                Dl2View view = AddTwoLinks(session, server);
                ClickAndAnswer(session, "ExportLinksMenuItem", dialog =>
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = file);
                Assert.True(session.WaitFor(m => File.Exists(file), 30));
                // One [InternetShortcut] block per row, each line ending in CRLF, with the rows in
                // reverse list order: for rows a then b the file starts with b's block.
                Assert.Equal(string.Concat(view.Items.Reverse().Select(i => "[InternetShortcut]\r\nURL=" + i.Url + "\r\n")), File.ReadAllText(file));
            }
        }

        [Fact]
        public void RenameOpensTheTitleAndEnterKeepsTheNewOne()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start())
            {
                Dl2View view = AddTwoLinks(session, server);
                DliItem item = view.Items[1];
                session.Do(m =>
                {
                    view.SelectItem(item);
                    session.Field<ToolStripItem>("RenameMenuItem").PerformClick();
                    // Rename is expected to open exactly one TextBox inside the view; Enter sent
                    // to it commits the text and ends editing.
                    TextBox box = view.Controls.OfType<TextBox>().Single();
                    box.Text = "Renamed";
                    Invoke(box, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.Enter));
                });
                Assert.Equal("Renamed", item.Title);
                Assert.False(view.IsEditing);
            }
        }

        [Fact]
        public void AnotherOutputFolderChosenHoldsForTheSettingAndTheListedLinks()
        {
            string folder = Path.Combine(configHome, "Other");
            using (var server = new LocalServer())
            using (MainSession session = Start())
            {
                Dl2View view = AddTwoLinks(session, server);
                // The Other folder is handed to the folder dialog through its SelectedPath; it is
                // not created first.
                ClickAndAnswer(session, "OutputFolderMenuItem", dialog => ((FolderBrowserDialog)dialog).SelectedPath = folder);
                Assert.True(session.WaitFor(m => m.GetProvider().getString("OutputFolder") == folder, 30));
                // Every listed row, not only the setting, is expected to take the new folder.
                Assert.All(view.Items, i => Assert.Equal(folder, ((DliItemInfo)i.UserData).OutputFolder));
            }
        }

        [Fact]
        public void AFinishedSessionWritesAnM3uPlaylistOfItsFiles()
        {
            using (var server = new LocalServer())
            using (MainSession session = Start("CreateM3UPlaylist = True"))
            {
                Dl2View view = AddTwoLinks(session, server);
                session.Do(m => session.Field<Button>("ActionButton").PerformClick());
                string playlist = null;
                // The playlist is looked for in Output, the Videos folder of the config home, and
                // the wait ends on the first .m3u file found there.
                Assert.True(session.WaitFor(m => (playlist = Directory.GetFiles(Output, "*.m3u").FirstOrDefault()) != null));
                string[] expected = new[] { "#EXTM3U" }.Concat(view.Items.SelectMany(i =>
                {
                    string file = ((DliItemInfo)i.UserData).OutputFileNameAfterDownloading;
                    // Each file adds an EXTINF line with its duration cut to whole seconds and its
                    // name without extension, then its path: 12.7 seconds for /v/a.mp4 gives
                    // #EXTINF:12,a followed by /v/a.mp4.
                    return new[] { "#EXTINF:" + (int)((DliItemInfo)i.UserData).TotalDuration + "," + Path.GetFileNameWithoutExtension(file), file };
                })).ToArray();
                Assert.Equal(expected, File.ReadAllLines(playlist));
            }
        }

        [Fact]
        public void ALanguageChosenIsKeptForTheNextStart()
        {
            // Clicked as the user does, in the window's own context (Invoke would carry the test thread's culture).
            using (MainSession session = Start())
            using (ExecutionContext.SuppressFlow())
                session.Do(m => session.Field<ToolStripMenuItem>("LanguageMenuItem").DropDownItems.Cast<ToolStripItem>()
                    .Single(i => (string)i.Tag == "de-DE").PerformClick());
            // The first session has ended with the using block above; this one starts without
            // settings, so the language can only come from what the first session kept.
            using (var session = new MainSession(configHome))
            {
                ToolStripMenuItem chosen = null;
                // Single also asserts that exactly one language item is checked.
                session.Do(m => chosen = session.Field<ToolStripMenuItem>("LanguageMenuItem").DropDownItems.Cast<ToolStripMenuItem>().Single(i => i.Checked));
                Assert.Equal("de-DE", chosen.Tag);
                Assert.Equal("de-DE", session.Field<LocalizationManager>("locMgr").CurrentCulture);
            }
        }
    }
}
