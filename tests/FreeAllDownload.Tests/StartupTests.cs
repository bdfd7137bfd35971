using System;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>Mono's windows are not safe on two UI threads at once: these tests run alone.</summary>
    [CollectionDefinition(nameof(StartupTests), DisableParallelization = true)]
    [Collection(nameof(StartupTests))]
    public class StartupTests
    {
        /// <summary>The program's start (splash, Main, its message loop) on a UI thread; once the window is shown and idle, it is closed.</summary>
        [Fact]
        public void TheMainWindowShowsAndTheProgramEndsWhenItIsClosed()
        {
            Exception error = null;
            bool shown = false;
            BrareniaMain.this_ = null;
            EventHandler closeOnceShown = (s, e) =>
            {
                Form main = BrareniaMain.this_;
                if (!shown && main != null && main.Visible)
                {
                    shown = true;
                    main.Close();
                }
            };
            var ui = new Thread(() =>
            {
                Application.ThreadException += (s, e) => error = e.Exception;
                Application.Idle += closeOnceShown;
                try { Startup.Bootstrap.RunApplication(); }
                catch (Exception e) { error = e; }
                Application.Idle -= closeOnceShown;
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(60)), "the program did not end");
            Assert.Null(error);
            Assert.True(shown);
            Assert.True(BrareniaMain.this_.IsDisposed);
        }
    }
}
