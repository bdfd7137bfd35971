/*
 * Drives the update check, the licence key and the ad banner through a running MainSession. The
 * program's static update and ads URLs point at a LocalServer before the session starts, and files
 * are added to that server as each step needs them. Answer waits for the program's own message
 * box, clicks a button by its text and gives the box's message, so each test can check what the
 * user is told.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>Check for updates and the update's download, the licence key, the ads banner: as the main window runs them.</summary>
    public class UpdateTests
    {
        /// <summary>Waits for a message box, clicks its button of this text and gives the box's message.</summary>
        static string Answer(MainSession s, string button)
        {
            string message = null;
            Assert.True(s.WaitFor(m =>
            {
                // ToArray copies the open forms, because clicking a button closes a box and
                // changes Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    foreach (Button b in box.Controls.OfType<Button>().Where(b => b.Text == button))
                    {
                        // The message is read from the box's private field before the click closes
                        // it.
                        message = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                        b.PerformClick();
                        return true;
                    }
                return false;
            }, 30), "no message box with " + button);
            return message;
        }

        [Fact]
        public void CheckForUpdatesSaysUpToDateOrDownloadsTheNewerVersion()
        {
            using (var server = new LocalServer())
            {
                // Nothing is there yet: the check at start finds no answer and says nothing.
                BrareniaUrls.UpdateDirectoryUrl = server.Url;
                using (var s = new MainSession())
                {
                    UpdateChecker checker = s.Field<UpdateChecker>("updateChecker");
                    Assert.True(s.WaitFor(m => checker.Result == UpdateCheckResult.NoConnection));
                    // The version list read at start has no '#': its check ends quietly.
                    server.Add("free_all_niconico_list", Encoding.ASCII.GetBytes("2.0.0.0"));
                    s.Call("CheckForUpdates", true);
                    ToolStripMenuItem checkForUpdates = s.Field<ToolStripMenuItem>("CheckForUpdatesMenuItem");
                    // Serving exactly the installed version must make the check report up to date.
                    Version installed = typeof(Main).Assembly.GetName().Version;

                    server.Add("FreeAllDownload.txt", Encoding.ASCII.GetBytes(installed + "\n"));
                    s.Do(m => checkForUpdates.PerformClick());
                    Assert.Equal(CommonData.VersionIsUpToDate, Answer(s, "OK"));

                    // Deleted first, so a leftover installer cannot pass the byte comparison.
                    string installerPath = Path.Combine(Path.GetTempPath(), "FreeAllDownloadSetup.exe");
                    File.Delete(installerPath);
                    // 300000 bytes from a fixed seed of 1, so the bytes are the same on every run.
                    byte[] installer = new byte[300000];
                    new Random(1).NextBytes(installer);
                    server.Add("FreeAllDownloadSetup.exe", installer);
                    server.Add("FreeAllDownload.txt", Encoding.ASCII.GetBytes(new Version(installed.Major + 1, 0) + "\nFaster downloads.\n"));
                    s.Do(m => checkForUpdates.PerformClick());
                    Assert.Contains("Faster downloads.", Answer(s, "Yes"));
                    // Downloaded: install it later.
                    Answer(s, "No");
                    Assert.Equal(installer, File.ReadAllBytes(installerPath));
                    // The progress bar shows 100 once the installer is downloaded.
                    Assert.Equal(100, s.Field<AdvancedProgressBar>("progressBar").Position);
                }
            }
        }

        [Fact]
        public void ALicenceKeyIsRefusedAndTheUnactivatedLimitsStay()
        {
            using (var s = new MainSession())
            {
                // Three slots are allowed in the settings; after the refused key,
                // GetMaxConcurrentSlots still gives 1.
                s.Do(m => m.GetProvider().set(Main.PropertyNames.SlotsForContentDownload.ToString(), 3));
                OptionsForm options = (OptionsForm)s.Call("GetOptionsForm");
                s.Do(m =>
                {
                    ((TextBox)typeof(OptionsForm).GetField("licenseKeyTextBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(options)).Text = "ABCD-1234-EFGH-5678";
                    typeof(OptionsForm).GetMethod("pbtnExRegAct_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(options, new object[] { null, EventArgs.Empty });
                });
                Assert.Equal(CommonData.WrongActivationKey, Answer(s, "OK"));
                Assert.False(s.Field<bool>("m_bActivated"));
                Assert.Equal(1, s.Call("GetMaxConcurrentSlots"));
            }
        }

        [Fact]
        public void TheBannerShowsALinkOfTheAdsFileAndRotates()
        {
            using (var server = new LocalServer())
            {
                string first = server.Url + "first.html", second = server.Url + "second.html";
                // Two banner links that are never served; RotInt 1 becomes the MessageTimer's 1000
                // ms interval, as the later assert checks.
                server.Add("ads.xml", Encoding.UTF8.GetBytes(string.Join("\n", "<ads>", "<AdsVisible>1</AdsVisible>", "<RotInt>1</RotInt>",
                    "<AdsUrl url='" + first + "' width='728' height='90' os='win'/>", "<AdsUrl url='" + second + "' width='468' height='60' os='win'/>", "</ads>")));
                string video = server.Add("v.mp4", new byte[1000]);
                // bannerLinks is static, so links from an earlier run would otherwise count toward
                // the two expected.
                AdsHelper.bannerLinks.Clear();
                BrareniaUrls.AdsParamsXml = server.Url + "ads.xml";
                using (var s = new MainSession())
                {
                    Assert.True(s.WaitFor(m => AdsHelper.bannerLinks.Count == 2));
                    Assert.Equal(1000, s.Field<System.Windows.Forms.Timer>("MessageTimer").Interval);
                    // A detected link brings the banner up.
                    s.Call("AddUrls", video, false, false, true, false, false);
                    WebBanner banner = s.Field<WebBanner>("webBanner");
                    // The text of the banner's link label that matches either ad URL, or null
                    // while neither is shown.
                    Func<string> shown = () => banner.Controls.OfType<LinkLabel>().Select(l => l.Text).FirstOrDefault(t => t == first || t == second);
                    Assert.True(s.WaitFor(m => banner.Visible && shown() != null));
                    string before = shown();
                    // Rotation means the shown link changes from the first one seen within 30
                    // seconds.
                    Assert.True(s.WaitFor(m => shown() != before, 30), "the banner did not rotate");
                }
            }
        }
    }
}
