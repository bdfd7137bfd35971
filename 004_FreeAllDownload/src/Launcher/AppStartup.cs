/*
 * Keeps the application to a single running instance, using a named mutex built from the assembly
 * name. The first instance shows a splash, creates the main form, passes it an optional URL from
 * the command line and runs it, turning startup or run failures into an error dialog. A later
 * instance instead finds the running process by name, sends it all its own arguments in one
 * WM_COPYDATA message, brings its window to the front and exits.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using AlnoZa.Utils;
using System.Windows.Forms;


namespace Launcher
{
    internal static class AppStartup
    {
        /// <summary>
        /// Held in a static field so the mutex stays referenced for the whole run of the first
        /// instance, keeping its name claimed.
        /// </summary>
        private static Mutex m_mutex;

        internal static void Main()
        {
            IntPtr m_ch = IntPtr.Zero;
            SystemHelper.createCrashHandler(ref m_ch);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Diagnostics2.CrashReporter.yCRZpTuzb6cQx();

            string[] args = Environment.GetCommandLineArgs();

            string sException = "";

            System.Reflection.Assembly ThisApp = System.Reflection.Assembly.GetExecutingAssembly();

            string sAppName = ThisApp.GetName().Name;

            string mutexName = sAppName + "{4DD9F91F-6071-4946-9A66-45378DC71387}";

            bool processKilled;
            // The out flag is true only when this call created the mutex, i.e. no other instance
            // with the same assembly name holds it.
            m_mutex = new Mutex(true, mutexName, out processKilled);

            if (processKilled)
            {
                // Show splash
                System.Reflection.Assembly asmCommonData = typeof(AlnoZa.Resources.CommonData).Assembly;

                Splash splash = null;

                try
                {
                    // If the splash image or window cannot be made, the error is swallowed and
                    // splash stays null, which is why every handler below checks it before
                    // closing.
                    splash = Splash.ShowSplash(sAppName, new System.Drawing.Bitmap(asmCommonData.GetManifestResourceStream(StringTable.Strings.WPNGOxBsj4(47636))));
                }
                catch { }

                try
                {
                    FreeAllDownload.Main p = new FreeAllDownload.Main();

                    p.SetSplash(splash);

                    if (args.Length > 1)
                    {
                        String sArg = args[1];

                        if (sArg.IndexOf("/SENDTOAUDIOCONVERTER") != 0 && sArg.IndexOf("/SENDTOVIDEOCONVERTER") != 0)
                        {
                            p.m_sUrlFromTheCommandLine = sArg;

                        }
                    }

                    Application.Run(p);
                }
                catch (AlnoZa.AppFxApi.CaughtAndHandledException)
                {
                    if (splash != null)
                        splash.Close();
                }
                catch (System.TypeLoadException TLex)
                {
                    sException = AlnoZa.Resources.CommonData.SystemError + ": " + TLex.Message;

                    if (splash != null)
                        splash.Close();

                    AlnoZa.DialogForms.ShowRetCodeForm dlg = new AlnoZa.DialogForms.ShowRetCodeForm(AlnoZa.Utils.Programs.GetHumanName(sAppName), sException, AlnoZa.DialogForms.ShowRetCodeForm.Mode.SystemError);

                    dlg.Icon = FreeAllDownload.Properties.Resources.main_icon;

                    dlg.ShowModal();
                }
                catch (Exception ex)
                {
                    // Any other failure is shown as an internal error with a link substring to the
                    // program page.
                    if (splash != null)
                        splash.Close();

                    // not need to print call stack - only internal informartion
                    AlnoZa.DialogForms.ShowRetCodeForm dlg = new AlnoZa.DialogForms.ShowRetCodeForm(AlnoZa.Utils.Programs.GetHumanName(sAppName), ex.Message, AlnoZa.DialogForms.ShowRetCodeForm.Mode.InternalError);

                    dlg.ProgramPageUrlSubstring = AlnoZa.Utils.Programs.GetProgramPageUrlSubstring(sAppName);

                    dlg.Icon = FreeAllDownload.Properties.Resources.main_icon;

                    dlg.ShowModal();
                }
            }
            else
            {
                IntPtr hWnd = IntPtr.Zero;

                // Try to find process
                Process[] vProcesses;

                vProcesses = Process.GetProcesses();

                foreach (Process vProcess in vProcesses)
                {
                    // Process names are compared in lower case, and this process is skipped so it
                    // cannot find itself; the first match wins even if its MainWindowHandle is
                    // zero.
                    if (!vProcess.ProcessName.ToLower().Equals(sAppName.ToLower()) || vProcess.Id == Process.GetCurrentProcess().Id)
                        continue;

                    hWnd = vProcess.MainWindowHandle;
                    break;
                }

                if (hWnd != IntPtr.Zero)
                {
                    const int WM_COPYDATA = 0x004A;

                    AlnoZa.Utils.WinApi.COPYDATASTRUCT cds = new AlnoZa.Utils.WinApi.COPYDATASTRUCT();

                    string sSendMessage = "";

                    // Every argument, including args[0] (the program path), is appended followed
                    // by the same separator string, so the receiver can split them again.
                    for (int iARg = 0; iARg < args.Length; iARg++)
                    {
                        String arg = args[iARg];

                        sSendMessage = sSendMessage + @arg + StringTable.Strings.WPNGOxBsj4(47778);
                    }

                    byte[] bData = System.Text.Encoding.Default.GetBytes(sSendMessage);
                    int iArrLen = bData.Length;

                    cds.dwData = (IntPtr) 100;
                    cds.cbData = iArrLen + 1;
                    cds.lpData = sSendMessage;

                    // SendMessage waits until the other window has handled the message, so the
                    // data outlives its use before this process exits.
                    AlnoZa.Utils.WinApi.SendMessage(hWnd, WM_COPYDATA, 0, ref cds);

                    AlnoZa.Utils.WinApi.SetForegroundWindow(hWnd);
                }

                Application.Exit();
            }
        }
    }
}
