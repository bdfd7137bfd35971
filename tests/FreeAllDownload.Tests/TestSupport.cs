// Test helpers: a local HTTP server serving a folder, and the main window run as the program runs it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Mono's windows are not safe on two UI threads at once, so no two tests run together.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeAllDownload.Tests
{
    /// <summary>Serves the files of Root on a free port of 127.0.0.1 (GET, HEAD, byte ranges); a missing file is 404.</summary>
    public sealed class LocalServer : IDisposable
    {
        public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LocalServer", Guid.NewGuid().ToString("N"))).FullName;
        public readonly string Url;
        /// <summary>Called with the name asked for once each request is answered.</summary>
        public Action<string> Answered;
        /// <summary>Lengths a HEAD answers for these names in place of the file's.</summary>
        public readonly System.Collections.Concurrent.ConcurrentDictionary<string, long> ClaimedLengths = new System.Collections.Concurrent.ConcurrentDictionary<string, long>();
        readonly HttpListener listener = new HttpListener();

        public LocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Bytes to serve as media: random, the same for the same size.</summary>
        public static byte[] Media(int size)
        {
            byte[] bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            return bytes;
        }

        /// <summary>Writes a file to serve and gives its link.</summary>
        public string Add(string name, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(Root, name), content);
            return Url + name;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
            try
            {
                string path = Path.Combine(Root, name);
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] body = File.ReadAllBytes(path);
                long from = 0;
                string range = context.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    from = long.Parse(range.Substring(6).Split('-')[0]);
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + (body.Length - 1) + "/" + body.Length);
                }
                response.ContentType = MimeType(path);
                response.ContentLength64 = body.Length - from;
                if (context.Request.HttpMethod != "HEAD")
                    response.OutputStream.Write(body, (int)from, (int)(body.Length - from));
                else if (ClaimedLengths.ContainsKey(name))
                    response.ContentLength64 = ClaimedLengths[name];
            }
            catch (Exception) { }
            finally
            {
                try { response.Close(); } catch (Exception) { }
                Answered?.Invoke(name);
            }
        }

        static string MimeType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".mp4": return "video/mp4";
                case ".mp3": return "audio/mpeg";
                case ".m4a": return "audio/mp4";
                case ".xml": return "text/xml";
                default: return "text/plain";
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// The main window as Bootstrap.RunApplication creates and runs it (new Main, its message loop), on a UI thread
    /// of its own, with the settings in a folder of its own. Calls run on the UI thread.
    /// </summary>
    public sealed class MainSession : IDisposable
    {
        public readonly string ConfigHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MainSession", Guid.NewGuid().ToString("N"))).FullName;
        public Main Main { get; private set; }
        public Exception Error { get; private set; }
        readonly Thread ui;
        internal static readonly FieldInfo InvokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
        object previousInvokeControl;

        public MainSession(string configHome = null)
        {
            if (configHome != null)
                ConfigHome = configHome;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            var shown = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                Application.ThreadException += (s, e) => Error = e.Exception;
                try
                {
                    Main = new Main();
                    Main.SetSplash(null);
                    Main.Shown += (s, e) =>
                    {
                        // Mono's WindowsFormsSynchronizationContext posts to a control of the process's first UI thread (maybe
                        // an earlier session's, ended): to this window instead while it runs, so async work (WebClient) goes on.
                        previousInvokeControl = InvokeControl.GetValue(null);
                        InvokeControl.SetValue(null, Main);
                        shown.Set();
                    };
                    Application.Run(Main);
                }
                catch (Exception e) { Error = e; shown.Set(); }
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(TimeSpan.FromSeconds(60)), "the main window was not shown");
            Assert.Null(Error);
        }

        /// <summary>The program started in this folder with these settings lines; it downloads into the folder's Videos.</summary>
        public static MainSession WithSettings(string configHome, params string[] settings)
        {
            string folder = Directory.CreateDirectory(Path.Combine(configHome, "Brarenia", "FreeAllDownload")).FullName;
            File.WriteAllLines(Path.Combine(folder, "Settings.txt"), new[] { "OutputFolder = " + Path.Combine(configHome, "Videos") }.Concat(settings));
            return new MainSession(configHome);
        }

        /// <summary>Runs a method of Main (any access) on the UI thread and gives its result.</summary>
        public object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(Main).GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return Main.Invoke(new Func<object>(() => info.Invoke(Main, args)));
        }

        /// <summary>Reads a field of Main (any access) on the UI thread.</summary>
        public T Field<T>(string name)
        {
            FieldInfo info = typeof(Main).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? typeof(Main).BaseType.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)Main.Invoke(new Func<object>(() => info.GetValue(Main)));
        }

        public void Do(Action<Main> action)
        {
            Main.Invoke(new Action(() => action(Main)));
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds; false after the time given.</summary>
        public bool WaitFor(Func<Main, bool> condition, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if ((bool)Main.Invoke(new Func<bool>(() => condition(Main))))
                    return true;
                Thread.Sleep(200);
            }
            return false;
        }

        /// <summary>Closes the window as the user does; the program's message loop ends.</summary>
        public void Dispose()
        {
            if (Main != null && !Main.IsDisposed)
                Main.BeginInvoke(new Action(Main.Close));
            // A window that did not close (a test failed with a dialog open) ends with its thread: a thread left running
            // keeps the test run from ending.
            if (!ui.Join(TimeSpan.FromSeconds(60)))
            {
                ui.Abort();
                ui.Join(TimeSpan.FromSeconds(10));
            }
            InvokeControl.SetValue(null, previousInvokeControl);
            // A new process starts with no detection running: one cut off by the close (waiting on the ended window, holding
            // the helper's process-wide info buffer) is ended, and the process-wide detection event set.
            if (Main != null)
            {
                object helper = typeof(Main).GetField("downloadHelper", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Main);
                Thread detection = helper == null ? null : (Thread)typeof(VideoDownloadHelper).GetField("workerThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(helper);
                if (detection != null && detection.IsAlive)
                {
                    detection.Abort();
                    detection.Join(TimeSpan.FromSeconds(10));
                }
            }
            ((EventWaitHandle)typeof(VideoDownloadHelper).GetField("detectFinishedEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.Set();
        }
    }
}
