/*
 * Opens the Options window as Main does, through its private ApplySettings, and works its private
 * controls by reflection on the window's thread. Each test changes values and closes the window
 * with OK or Cancel. It then checks Main's settings provider, the values shown when the window is
 * opened again, or, in the first test, what a new session on the same config home shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>The Options window as Main opens it (ApplySettings) and applies it.</summary>
    public class OptionsTests
    {
        static OptionsForm Open(MainSession session)
        {
            // Posted with BeginInvoke so the test thread stays free to wait for the window, which
            // is found through Main's OptionsWindow field.
            session.Main.BeginInvoke(new Action(() => session.Call("ApplySettings", session.Main, EventArgs.Empty)));
            Assert.True(session.WaitFor(m => session.Field<OptionsForm>("OptionsWindow")?.Visible == true, 30), "Options did not open");
            // The first test reopens the window and reads the form it already holds, so the field
            // is expected to keep one instance.
            return session.Field<OptionsForm>("OptionsWindow");
        }

        static T Get<T>(OptionsForm form, string name)
        {
            // A missing field makes GetField return null and the GetValue call throw; a field of
            // another type fails the cast.
            return (T)typeof(OptionsForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>A click as the user gives it, on a button or on one of the window's icon buttons.</summary>
        static void Click(Control control)
        {
            // Calls the protected OnClick, which works on any Control, whereas PerformClick exists
            // only on buttons and menu items.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        static void Close(MainSession session, OptionsForm form, string button)
        {
            session.Do(m => Click(Get<Button>(form, button)));
            Assert.True(session.WaitFor(m => !form.Visible, 10), "Options did not close");
        }

        static string[] Shown(MainSession session, OptionsForm form)
        {
            string[] shown = null;
            // The five shown values are the folder text, the outline size as value/maximum, the
            // margin, the preset rows' tags in shown order with + after a checked one, and the
            // profile index.
            session.Do(m => shown = new[]
            {
                Get<TextBox>(form, "outputFolderTextBox").Text,
                Get<NumericUpDown>(form, "OutlineSizeUpDown").Value + "/" + Get<NumericUpDown>(form, "OutlineSizeUpDown").Maximum,
                Get<NumericUpDown>(form, "MarginUpDown").Value.ToString(),
                string.Join(",", Get<ListView>(form, "PresetList").Items.Cast<ListViewItem>().Select(i => i.Tag + (i.Checked ? "+" : ""))),
                Get<ComboBox>(form, "ProfileCombo").SelectedIndex.ToString(),
            });
            return shown;
        }

        [Fact]
        public void OkSavesTheValuesTheyShowAgainAfterARestartAndCancelLeavesThem()
        {
            string folder = Path.Combine(Path.GetTempPath(), "OptionsTests", Guid.NewGuid().ToString("N"), "new folder");
            // 7/10 is the outline size set below against its maximum of 10; 3000 is the margin,
            // left as it was.
            string[] expected = { folder, "7/10", "3000", "1+,0+,4,5,2,3", "3" };
            string home;
            using (var session = new MainSession())
            {
                home = session.ConfigHome;
                OptionsForm form = Open(session);
                session.Do(m =>
                {
                    Get<TextBox>(form, "outputFolderTextBox").Text = folder;
                    Get<NumericUpDown>(form, "OutlineSizeUpDown").Value = 7;
                    Get<TabControl>(form, "mainTabControl").SelectedTab = Get<TabPage>(form, "advancedTab");
                    ListView parts = Get<ListView>(form, "PresetList");
                    parts.Items[0].Checked = true;
                    parts.Items[1].Selected = true;
                    Click(Get<Control>(form, "PrimaryIconButton"));
                    Get<ComboBox>(form, "ProfileCombo").SelectedIndex = 3;
                });
                Close(session, form, "okButton");
                // OK is expected to create the chosen folder, whose parent under a fresh GUID
                // folder did not exist before.
                Assert.True(Directory.Exists(folder));
                Assert.Equal(folder, session.Main.GetProvider().getString("OutputFolder"));

                Open(session);
                string[] shown = Shown(session, form);
                // The shown values were taken before this change; Cancel must drop the change and
                // keep the saved folder.
                session.Do(m => Get<TextBox>(form, "outputFolderTextBox").Text = Path.GetTempPath());
                Close(session, form, "cancelButton");
                Assert.Equal(expected, shown);
                Assert.Equal(folder, session.Main.GetProvider().getString("OutputFolder"));
            }
            // A new session on the same home must show the same values, so they were saved and not
            // only held by the open window.
            using (var session = new MainSession(home))
            {
                OptionsForm form = Open(session);
                string[] shown = Shown(session, form);
                Close(session, form, "cancelButton");
                Assert.Equal(expected, shown);
            }
        }

        [Fact]
        public void TheFileNameFollowsTheChosenPartsSeparatorAndOrder()
        {
            using (var session = new MainSession())
            {
                OptionsForm form = Open(session);
                string preview = null;
                session.Do(m =>
                {
                    Get<TabControl>(form, "mainTabControl").SelectedTab = Get<TabPage>(form, "advancedTab");
                    ListView parts = Get<ListView>(form, "PresetList");
                    parts.Items[2].Checked = true;
                    parts.Items[1].Selected = true;
                    Click(Get<Control>(form, "SecondaryIconButton"));
                    Get<ComboBox>(form, "ProfileCombo").SelectedIndex = 1;
                    Get<TextBox>(form, "presetPathBox").Text = "pre";
                    Get<TextBox>(form, "prefixTextBox").Text = "post";
                    // MakeName gives the preview the window shows, here with dots between the
                    // parts: pre.Author.Clip.post.
                    preview = form.MakeName("Clip", true);
                });
                Close(session, form, "okButton");
                var item = new DliItem("http://127.0.0.1/clip.mp4") { Title = "Clip", User = "Author", UserData = new DliItemInfo() };
                // Built from the settings saved by OK, with the row's User as the author part and
                // mp4 as the extension.
                string built = MediaDownloader.DownloadHelpers.BuildOutputFileName(session.Main.GetProvider(), item, "mp4", -1, true);
                Assert.Equal("pre.Author.Clip.post", preview);
                // The download's name is the (hidden) name template filled with these parts and the extension.
                string template = StringTable.StringResources2.N1mX7xnWqy(59216), dot = StringTable.StringResources2.N1mX7xnWqy(59210);
                Assert.Equal(FileUtils.MakeSafeName(string.Format(template, preview, dot + "mp4")), built);
            }
        }

        [Fact]
        public void AnUnwritableOutputFolderIsRefusedOnOk()
        {
            // GetTempFileName creates an empty file, so a folder path beneath it cannot be made
            // into a directory.
            string file = Path.GetTempFileName();
            using (var session = new MainSession())
            {
                OptionsForm form = Open(session);
                string before = session.Main.GetProvider().getString("OutputFolder"), shown = null;
                session.Do(m =>
                {
                    Get<TextBox>(form, "outputFolderTextBox").Text = Path.Combine(file, "videos");
                    Click(Get<Button>(form, "okButton"));
                });
                // The window is expected to stay open, refusing the folder.
                Assert.False(session.WaitFor(m => !form.Visible, 3));
                session.Do(m => shown = Get<TextBox>(form, "outputFolderTextBox").Text);
                Close(session, form, "cancelButton");
                // The box is expected to show the old folder again instead of the refused path.
                Assert.Equal(before, shown);
                Assert.Equal(before, session.Main.GetProvider().getString("OutputFolder"));
            }
            File.Delete(file);
        }
    }
}
