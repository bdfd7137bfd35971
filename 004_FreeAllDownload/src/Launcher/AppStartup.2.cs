/*
 * Starts the application as a single instance. The first process to create a named mutex shows a
 * splash screen, runs the main form and reports startup failures in a dialog. Any later process
 * finds the running one and forwards its command line to it. Run drives the whole sequence. Every
 * other method is a one-line wrapper over a framework call, marked NoInlining so the JIT keeps it
 * as a separate call. The forwarded text travels as a WM_COPYDATA message to the other process's
 * main window.
 */
using System;
using System.Reflection;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using System.Threading;
using AlnoZa;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace Launcher
{
	internal static class AppStartup
	{
		/// <summary>
		/// Holds the named Mutex in a static field so it stays reachable, and so not finalized, for
		/// as long as the process runs; other instances see it as already existing.
		/// </summary>
		private static object instanceMutex;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Run()
		{
			IntPtr ExceptionsRecipient = new IntPtr();
			// A zero IntPtr is passed by reference to SystemHelper.createCrashHandler before any
			// other startup step runs.
			SystemHelper.createCrashHandler(ref ExceptionsRecipient);

			// Visual styles and the text-rendering default must be set before any window is
			// created; SetCompatibleTextRenderingDefault throws once a window exists, so this
			// order matters.
			EnableVisualStyles();
			SetCompatibleTextRendering(false);
			InitializeServices();

			string[] args = (string[])GetCommandLineArgs();
			string ProgramFullName = (string)GetAssemblyShortName(GetAssemblyName(GetExecutingAssembly()));

			FreeAllDownload.Main objTest = null;
			Splash splash = null;

			// The mutex name is the assembly short name followed by the string from
			// LookupStrings.lkuLx6rwY0(47918), so every copy of the same executable computes the
			// same name.
			string sConstantApplicationUniqueID = (string)ConcatStrings(ProgramFullName, LookupStrings.lkuLx6rwY0(47918));

			bool bCreatedNew = true;
			// initiallyOwned is true; bCreatedNew comes back false when another process already
			// created a mutex with this name, which selects the forwarding path below.
			instanceMutex = new Mutex(true, sConstantApplicationUniqueID, out bCreatedNew);

			if (bCreatedNew)
			{
				try
				{
					// If the resource is missing, GetManifestResourceStream returns null and the
					// Bitmap constructor throws; the empty catch then leaves splash null, and
					// every later use checks for that.
					splash = Splash.ShowSplash(ProgramFullName
											 , new Bitmap((Stream)GetResourceStream(GetTypeFromHandle(typeof(AlnoZa.Resources.CommonData).TypeHandle).Assembly
																				   , LookupStrings.lkuLx6rwY0(47932))));
				}
				catch { }

				try
				{
					objTest = new FreeAllDownload.Main();
					// The main form receives the splash so it can manage it once the form is
					// running.
					objTest.SetSplash(splash);

					if (args.Length > 1)
					{
						// Element 0 of Environment.GetCommandLineArgs is the program itself, so
						// the first real argument is at index 1.
						string sArgDataSource = args[1];

						if ((IndexOfText(sArgDataSource, LookupStrings.lkuLx6rwY0(48022)) != 0)
							|| (IndexOfText(sArgDataSource, LookupStrings.lkuLx6rwY0(48048)) != 0))
						{
							objTest.m_sUrlFromTheCommandLine = sArgDataSource;
						}
					}
					// Application.Run blocks until the main form closes, so the catch clauses
					// below also cover exceptions that escape the message loop.
					RunForm(objTest);
				}
				catch (CaughtAndHandledException)
				{
					// CaughtAndHandledException has already been dealt with elsewhere, so only the
					// splash is closed and no dialog is shown.
					if (null != splash)
						CloseForm(splash);
					objTest = null;
				}
				catch (TypeLoadException ee)
				{
					if (null != splash)
						CloseForm(splash);
					// The dialog text is the system-error title, a separator string, then the
					// exception message.
					string sMessage = (string)ConcatThreeStrings(GetSystemErrorTitle(), LookupStrings.lkuLx6rwY0(48068), GetExceptionMessage(ee));
					// C# requires this more specific clause to come before catch (Exception),
					// otherwise it would never be reached.
					ShowRetCodeForm frmShowWarning = new ShowRetCodeForm(Programs.GetHumanName(ProgramFullName), sMessage, ShowRetCodeForm.Mode.SystemError);
					SetFormIcon(frmShowWarning, FreeAllDownload.Properties.Resources.main_icon);
					frmShowWarning.ShowModal(null);
				}
				catch (Exception ee)
				{
					if (null != splash)
						CloseForm(splash);
					ShowRetCodeForm frmShowWarning = new ShowRetCodeForm(Programs.GetHumanName(ProgramFullName)
																		, (string)GetExceptionMessage(ee)
																		, ShowRetCodeForm.Mode.InternalError);
					// Only the internal-error dialog gets the program page substring from
					// Programs.GetProgramPageUrlSubstring.
					frmShowWarning.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(ProgramFullName);
					SetFormIcon(frmShowWarning, FreeAllDownload.Properties.Resources.main_icon);
					frmShowWarning.ShowModal(null);
				}

				// The primary instance ends here after its form closes or its error dialog is
				// dismissed.
				return;
			}

			if (null != splash)
				CloseForm(splash);

			IntPtr hWnd = IntPtr.Zero;

			// Scans every process for another copy of this program so its main window can receive
			// the arguments.
			Process[] procArr = (Process[])GetProcesses();

			for (int i = 0; i < procArr.Length; i++)
			{
				Process prc = procArr[i];

				// ProcessName has no file extension, so it matches when the executable name equals
				// the assembly short name, ignoring case.
				if (!StringEquals(ToLowerText(GetProcessName(prc)), ToLowerText(ProgramFullName)))
					continue;

				// Skips this process, which has the same name.
				if (GetProcessId(prc) == GetProcessId(GetCurrentProcess()))
					continue;

				hWnd = GetMainWindowHandle(prc);

				// Stops at the first match; if that process has no main window its handle is zero.
				break;
			}

			// With no target window there is nowhere to send the arguments, so this second
			// instance just exits.
			if (!HandlesDiffer(hWnd, IntPtr.Zero))
			{
				ExitApplication();
				return;
			}

			string DataString = "";

			// Every argument, including element 0, is appended followed by the same separator
			// string.
			foreach (string argument in args)
			{
				DataString = (string)ConcatThreeStrings(DataString, argument, LookupStrings.lkuLx6rwY0(48074));
			}

			byte[] Contents = (byte[])GetBytes2(GetDefaultEncoding(), DataString);
			int cbBytes = Contents.Length;

			AlnoZa.Utils.WinApi.COPYDATASTRUCT cds = default(AlnoZa.Utils.WinApi.COPYDATASTRUCT);

			cds.dwData = ToIntPtr(100);
			cds.lpData = DataString;
			// The byte count in the default encoding plus one, so the size also covers a trailing
			// terminator; for example, 10 encoded bytes give cbData 11.
			cds.cbData = cbBytes + 1;

			// SendMessage is synchronous, so this returns only after the other window has handled
			// the message; dwData 100 is passed as the message tag.
			AlnoZa.Utils.WinApi.SendMessage(hWnd, 0x4A, 0, ref cds);
			// Brings the existing instance to the front once it has received the data.
			AlnoZa.Utils.WinApi.SetForegroundWindow(hWnd);

			ExitApplication();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void EnableVisualStyles()
		{
			Application.EnableVisualStyles();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCompatibleTextRendering(bool e)
		{
			Application.SetCompatibleTextRenderingDefault(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void InitializeServices()
		{
			StartupHelper.PouaZN3zmhx09();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCommandLineArgs()
		{
			// Element 0 is the program path; the actual arguments follow it.
			return Environment.GetCommandLineArgs();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetExecutingAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object e)
		{
			return ((Assembly)e).GetName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyShortName(object e)
		{
			return ((AssemblyName)e).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object e, object m)
		{
			return string.Concat((string)e, (string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle e)
		{
			return Type.GetTypeFromHandle(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceStream(object e, object m)
		{
			// Returns null when the assembly has no manifest resource with that name.
			return ((Assembly)e).GetManifestResourceStream((string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfText(object e, object m)
		{
			// Uses a culture-sensitive search; returns 0 when m is at the start of e and -1 when
			// it is absent.
			return ((string)e).IndexOf((string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RunForm(object e)
		{
			Application.Run((Form)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseForm(object e)
		{
			((Form)e).Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSystemErrorTitle()
		{
			return AlnoZa.Resources.CommonData.SystemError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object e)
		{
			return ((Exception)e).Message;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatThreeStrings(object e, object m, object o)
		{
			return string.Concat((string)e, (string)m, (string)o);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormIcon(object e, object m)
		{
			((Form)e).Icon = (Icon)m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetProcesses()
		{
			return Process.GetProcesses();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetProcessName(object e)
		{
			return ((Process)e).ProcessName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToLowerText(object e)
		{
			// Lower-cases using the current culture.
			return ((string)e).ToLower();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object e, object m)
		{
			// Compares ordinally, so both sides must already be lower-cased to match without
			// regard to case.
			return ((string)e).Equals((string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetProcessId(object e)
		{
			return ((Process)e).Id;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcess()
		{
			return Process.GetCurrentProcess();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static IntPtr GetMainWindowHandle(object e)
		{
			// Zero when the process has no visible main window.
			return ((Process)e).MainWindowHandle;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool HandlesDiffer(IntPtr e, IntPtr m)
		{
			return e != m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDefaultEncoding()
		{
			// On .NET Framework this is the system ANSI code page, so the byte count can differ
			// from the string's character count.
			return Encoding.Default;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBytes2(object e, object m)
		{
			return ((Encoding)e).GetBytes((string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static IntPtr ToIntPtr(int e)
		{
			return (IntPtr)e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitApplication()
		{
			Application.Exit();
		}
	}
}
