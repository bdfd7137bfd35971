/*
 * Starts the program as a single instance, using a named mutex built from the assembly name to
 * decide whether this process runs the main form or hands its arguments to a copy already running.
 * The first instance sets up a crash handler, visual styles and dependencies, shows a splash,
 * passes a qualifying second argument to the main form and runs it, turning startup exceptions
 * into an error dialog. A later instance finds another process with the same name, sends it the
 * joined arguments in a WM_COPYDATA message, brings its window forward and exits. Each small
 * wrapper below performs one framework call, is marked NoInlining, and mostly returns object for
 * the caller to cast back.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Startup
{
    internal static class Bootstrap
    {
        /// <summary>
        /// Win32 WM_COPYDATA message code, used to pass this instance's arguments to the window of
        /// the running instance.
        /// </summary>
        private const int WmCopyData = 0x004A;

        /// <summary>
        /// Held in a static field so the mutex object stays referenced for as long as the first
        /// instance runs.
        /// </summary>
        private static Mutex singleInstanceMutex;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            RunApplication();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunApplication()
        {
            IntPtr crashHandler = default(IntPtr);
            // The handle is passed by reference to the crash handler setup and is not read again
            // in this method.
            global::AlnoZa.Utils.SystemHelper.createCrashHandler(ref crashHandler);
            EnableVisualStyles();
            // Both this and EnableVisualStyles must run before any window is created, which is why
            // the splash and main form come afterwards.
            SetCompatibleTextRendering(false);
            InitializeDependencies();
            // Element 0 is the program's own path, so args[1] is the first argument the user
            // supplied.
            string[] args = (string[])GetCommandLineArgs();
            string appName = (string)GetAssemblyNameText(GetAssemblyName(GetExecutingAssembly()));
            global::FreeAllDownload.Main mainForm = null;
            global::AlnoZa.Utils.Splash splash = null;
            // The mutex name is the assembly name plus a fixed suffix, so every copy of the same
            // executable computes the same name.
            string mutexName = (string)ConcatStrings(appName, global::StringTable.StringResources2.N1mX7xnWqy(43366));
            bool createdNew;
            // With initiallyOwned true, ownership is only taken when the mutex is newly created;
            // createdNew is false when another process already created a mutex with this name.
            singleInstanceMutex = new Mutex(true, mutexName, out createdNew);

            if (createdNew)
            {
                try
                {
                    // Any splash failure, including a missing resource stream, is swallowed and
                    // leaves splash null, so startup continues without it.
                    splash = global::AlnoZa.Utils.Splash.ShowSplash(appName, new global::System.Drawing.Bitmap((global::System.IO.Stream)GetManifestResource(typeof(global::AlnoZa.Resources.CommonData).Assembly, global::StringTable.StringResources2.N1mX7xnWqy(43380))));
                }
                catch
                {
                }
                try
                {
                    mainForm = new global::FreeAllDownload.Main();
                    mainForm.SetSplash(splash);
                    // Only the first user argument is inspected, and it is kept only if it
                    // contains one of two fixed substrings; otherwise it is ignored.
                    if (args.Length > 1)
                    {
                        string url = args[1];
                        if (IndexOfText(url, global::StringTable.StringResources2.N1mX7xnWqy(43470)) >= 0 || IndexOfText(url, global::StringTable.StringResources2.N1mX7xnWqy(43496)) >= 0)
                        {
                            mainForm.m_sUrlFromTheCommandLine = url;
                        }
                    }
                    // Blocks until the main form closes, so the catch blocks below cover
                    // construction as well as the whole run of the message loop.
                    RunMainForm(mainForm);
                }
                catch (global::AlnoZa.AppFxApi.CaughtAndHandledException)
                {
                    // This exception type gets no dialog; the splash is closed and the method
                    // returns quietly.
                    if (splash != null) CloseForm(splash);
                    mainForm = null;
                }
                catch (global::System.TypeLoadException typeLoadException)
                {
                    if (splash != null) CloseForm(splash);
                    // The dialog text joins the system-error title, a fixed separator and the
                    // exception message, for example title, separator, then the missing type's
                    // load message.
                    string msg = (string)ConcatThreeStrings(
                                              GetSystemErrorTitle(),
                                              global::StringTable.StringResources2.N1mX7xnWqy(43516),
                                              GetExceptionMessage(typeLoadException));
                    global::AlnoZa.DialogForms.ShowRetCodeForm showRetCodeForm =
                        new global::AlnoZa.DialogForms.ShowRetCodeForm(
                        global::AlnoZa.Utils.Programs.GetHumanName(appName),
                        msg,
                        global::AlnoZa.DialogForms.ShowRetCodeForm.Mode.SystemError
                        );
                    SetFormIcon(showRetCodeForm, global::FreeAllDownload.Properties.Resources.main_icon);
                    showRetCodeForm.ShowModal(null);
                }
                catch (global::System.Exception exception)
                {
                    if (splash != null) CloseForm(splash);
                    global::AlnoZa.DialogForms.ShowRetCodeForm showRetCodeForm =
                        new global::AlnoZa.DialogForms.ShowRetCodeForm(
                        global::AlnoZa.Utils.Programs.GetHumanName(appName),
                        (string)GetExceptionMessage(exception),
                        global::AlnoZa.DialogForms.ShowRetCodeForm.Mode.InternalError
                        );
                    // Only the internal-error dialog gets a program page link; the system-error
                    // dialog above does not.
                    showRetCodeForm.ProgramPageUrlSubstring =
                        global::AlnoZa.Utils.Programs.GetProgramPageUrlSubstring(appName);
                    SetFormIcon(showRetCodeForm, global::FreeAllDownload.Properties.Resources.main_icon);
                    showRetCodeForm.ShowModal(null);
                }
                // Returning here means the first instance never reaches the hand-off code or
                // ExitApplication below.
                return;
            }

            IntPtr existingWindow = IntPtr.Zero;
            Process[] processes = (Process[])GetProcesses();
            // Takes the first other process whose lower-cased name equals the assembly name; the
            // loop stops at that match even if its window handle is zero.
            for (int i = 0; i < processes.Length; i++)
            {
                Process process = processes[i];
                if (!StringEquals(ToLowerText(GetProcessName(process)), ToLowerText(appName)))
                    continue;
                // Skips this process itself, which has the same name as the one being looked for.
                if (GetProcessId(process) == GetProcessId(GetCurrentProcess()))
                    continue;
                existingWindow = GetMainWindowHandle(process);
                break;
            }

            // When no matching process or no main window was found, nothing is sent and this copy
            // simply exits.
            if (AreHandlesDifferent(existingWindow, IntPtr.Zero))
            {
                string commandLine = "";
                for (int i = 0; i < args.Length; i++)
                {
                    // Every argument, including the program path in element 0, is followed by the
                    // separator, so the text ends with a separator.
                    commandLine = (string)ConcatThreeStrings(commandLine, args[i], global::StringTable.StringResources2.N1mX7xnWqy(43522));
                }
                byte[] bytes = (byte[])GetEncodedBytes(GetDefaultEncoding(), commandLine);
                int length = bytes.Length;
                global::AlnoZa.Utils.WinApi.COPYDATASTRUCT copyData = default(global::AlnoZa.Utils.WinApi.COPYDATASTRUCT);
                copyData.dwData = ToIntPtr(100);
                copyData.lpData = commandLine;
                // The byte count comes from encoding the text with the default encoding, plus one;
                // for example, text that encodes to 20 bytes gives cbData 21.
                copyData.cbData = length + 1;
                // SendMessage does not return until the target window has handled the message, so
                // the data stays valid for the whole exchange.
                global::AlnoZa.Utils.WinApi.SendMessage(existingWindow, WmCopyData, 0, ref copyData);
                global::AlnoZa.Utils.WinApi.SetForegroundWindow(existingWindow);
            }
            // Reached only when the mutex already existed; this copy ends after the hand-off
            // attempt.
            ExitApplication();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnableVisualStyles()
        {
            Application.EnableVisualStyles();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCompatibleTextRendering(bool value)
        {
            Application.SetCompatibleTextRenderingDefault(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            global::AppBootstrapper.Bootstrapper.h5YV57GzVVvhA();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArgs()
        {
            return Environment.GetCommandLineArgs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object assembly)
        {
            return ((Assembly)assembly).GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyNameText(object assemblyName)
        {
            return ((AssemblyName)assemblyName).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManifestResource(
            object assembly,
            object resourceName
            )
        {
            // Returns null when no resource has that name, which makes the Bitmap constructor in
            // the splash call throw and fall into its empty catch.
            return ((Assembly)assembly)
                .GetManifestResourceStream((string)resourceName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(
            object text,
            object value
            )
        {
            // String.IndexOf(string) compares using the current culture; a result of -1 means the
            // value was not found.
            return ((string)text).IndexOf((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunMainForm(
            object form
            )
        {
            Application.Run(
                            (Form)form);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(
            object form
            )
        {
            ((Form)form).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSystemErrorTitle()
        {
            return global::AlnoZa.Resources.CommonData.SystemError;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(
            object exception
            )
        {
            return ((global::System.Exception)exception).Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(
            object first,
            object second,
            object third
            )
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(
            object form,
            object icon
            )
        { ((global::System.Windows.Forms.Form)form).Icon = (global::System.Drawing.Icon)icon; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcesses()
        {
            return Process.GetProcesses();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(
            object process
            )
        {
            return ((Process)process)
                                       .ProcessName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(
            object text
            )
        {
            // Lower-cases using the current culture; both sides of the process-name comparison go
            // through this same call.
            return ((string)text)
                                           .ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(
            object first,
            object second
            )
        {
            // String.Equals(string) compares ordinally and is case-sensitive, so matching depends
            // on both names having been lower-cased first.
            return ((string)first).Equals(
                                            (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetProcessId(
            object process
            )
        {
            return ((Process)process).Id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcess()
        {
            return Process.GetCurrentProcess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(
            object process
            )
        {
            // Zero when the process has no main window, which the caller treats as no running
            // instance to notify.
            return ((Process)process)
                                .MainWindowHandle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreHandlesDifferent(
            IntPtr first,
            IntPtr second
            )
        {
            return first != second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding()
        {
            // The bytes counted for cbData depend on this encoding, so the receiver must decode
            // with the same one.
            return Encoding.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(
            object encoding,
            object text
            )
        {
            return ((Encoding)encoding)
                            .GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr ToIntPtr(
            int value
            )
        {
            return (IntPtr)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExitApplication()
        {
            // Called when no message loop was started in this process, ending the later instance.
            Application.Exit();
        }
    }
}
