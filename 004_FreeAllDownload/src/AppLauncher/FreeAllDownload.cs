/*
 * Starts the desktop application and keeps it to one instance per assembly name. The entry routine
 * sets up a crash handler, visual styles and native dependencies, then claims a named mutex. If
 * another instance already holds it, the routine forwards this command line to that process's main
 * window with WM_COPYDATA, brings that window forward and exits. Otherwise it shows a splash
 * image, builds the main form, passes it a URL-like first argument and runs the message loop,
 * reporting startup failures in a modal error form. A comparer orders stream definitions by
 * format, frame size or byte size, ascending or descending.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace AppLauncher
{
	static class Program
	{
		/// <summary>
		/// Kept in a static field so the mutex created with initial ownership stays reachable, and
		/// so held, for the whole run of the first instance.
		/// </summary>
		static Object instanceMutex;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RunApplication()
		{
			// Passed by reference to the crash-handler setup, which may fill it; nothing later in
			// this method reads it.
			IntPtr pointerToDriverTerminate = IntPtr.Zero;
			bool createdNew;
			AlnoZa.Utils.Splash splash = null;
			AlnoZa.Utils.SystemHelper.createCrashHandler(ref pointerToDriverTerminate);
			// Visual styles and the text-rendering default must be set before any window is
			// created; SetCompatibleTextRenderingDefault throws once a window exists, so these
			// calls come before the splash and main form.
			ApplyVisualStyles();
			SetCompatibleTextRendering(false);
			InitializeDependencies();
			string[] args = Environment.GetCommandLineArgs();
			// The mutex name comes from the assembly name, e.g. an assembly named Foo gives
			// "FooMutex", so every copy run under the same assembly name competes for one mutex.
			string processname = Assembly.GetExecutingAssembly().GetName().Name;
			string mutexName = processname + "Mutex";
			createdNew = true;
			// createdNew comes back false when a mutex with this name already exists, which marks
			// this process as a second instance.
			instanceMutex = new System.Threading.Mutex(true, mutexName, out createdNew);
			if (!(createdNew))
			{
				IntPtr handleOtherProcess = IntPtr.Zero;
				System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
				for (System.Int32 i = 0; i < processes.Length; i++)
				{
					System.Diagnostics.Process process = processes[i];
					// Names are compared after lowercasing, and the current process is skipped by
					// Id; the loop stops at the first match.
					if ((process.ProcessName.ToLower().Equals(processname.ToLower())) && process.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
					{
						handleOtherProcess = process.MainWindowHandle;
						break;
					}
				}
				// A matching process whose main window handle is zero, for example one without a
				// visible window yet, gets no message, but this process still exits below.
				if ((handleOtherProcess != IntPtr.Zero))
				{
					AlnoZa.Utils.WinApi.COPYDATASTRUCT cds;
					string cmdLine = "";
					for (System.Int32 j = 0; j < args.Length; j++)
					{
						cmdLine += args[j] + StringResources.Strings.JVuW3OZqg2(48022);
					}
					// The byte count is measured in the system default encoding, and cbData adds
					// one byte to that count.
					Byte[] cmdLineBytes = System.Text.Encoding.Default.GetBytes(cmdLine);
					System.Int32 cmdLineSize = cmdLineBytes.Length;
					// The value 100 is placed in dwData, the identifier field that the receiving
					// window gets with the copied data.
					cds.dwData = (IntPtr) 100;
					cds.lpData = cmdLine;
					cds.cbData = cmdLineSize + 1;
					// SendMessage blocks until the other window has handled WM_COPYDATA, so the
					// text is delivered before that window is brought to the foreground.
					AlnoZa.Utils.WinApi.SendMessage(handleOtherProcess, AlnoZa.Utils.WinApi.WM_COPYDATA, 0, ref cds);
					AlnoZa.Utils.WinApi.SetForegroundWindow(handleOtherProcess);
				}
				// No message loop has started in this process, so the return that follows is what
				// actually ends startup.
				Application.Exit();
				return;
			}
			try
			{
				// Any failure while loading or showing the splash is swallowed and splash stays
				// null; every later use checks for null first.
				splash = AlnoZa.Utils.Splash.ShowSplash(Assembly.GetExecutingAssembly().GetName().Name, new System.Drawing.Bitmap(typeof(AlnoZa.Resources.CommonData).Assembly.GetManifestResourceStream("AlnoZa.Resources.Splash.jpg")));
			}
			catch (System.Exception)
			{
			}
			try
			{
				FreeAllDownload.Main main = new FreeAllDownload.Main();
				main.SetSplash(splash);
				if (args.Length > 1)
				{
					string substring = args[1];
					if ((substring.IndexOf("freeallyoutubedownload://") != -1 || substring.IndexOf("http") != -1))
					{
						main.m_sUrlFromTheCommandLine = substring;
					}
				}
				// Blocks until the main form closes.
				Application.Run(main);
			}
			catch (AlnoZa.AppFxApi.CaughtAndHandledException)
			{
				// This exception type only closes the splash; no error dialog is shown.
				if ((splash != null))
				{
					splash.Close();
				}
			}
			catch (System.TypeLoadException ex)
			{
				// TypeLoadException must be caught before System.Exception, because C# rejects a
				// catch for a derived type placed after its base type.
				if ((splash != null))
				{
					splash.Close();
				}
				// The message joins the shared system-error text, a blank line and the exception
				// text.
				String msg = 
					AlnoZa.Resources.CommonData.SystemError + 
					"\r\n\r\n" + 
					ex.Message;
				AlnoZa.DialogForms.ShowRetCodeForm showRetCodeForm = new AlnoZa.DialogForms.ShowRetCodeForm(
					AlnoZa.Utils.Programs.GetHumanName(Assembly.GetExecutingAssembly().GetName().Name),
					msg,
					AlnoZa.DialogForms.ShowRetCodeForm.Mode.SystemError
				);
				showRetCodeForm.Icon = FreeAllDownload.Properties.Resources.main_icon;
				showRetCodeForm.ShowModal(null);
			}
			catch (System.Exception ex)
			{
				if ((splash != null))
				{
					splash.Close();
				}
				// General failures use internal-error mode and, unlike the type-load case, also
				// give the dialog the program page URL substring.
				AlnoZa.DialogForms.ShowRetCodeForm showRetCodeForm = new AlnoZa.DialogForms.ShowRetCodeForm(
					AlnoZa.Utils.Programs.GetHumanName(Assembly.GetExecutingAssembly().GetName().Name),
					ex.Message,
					AlnoZa.DialogForms.ShowRetCodeForm.Mode.InternalError
				);
				showRetCodeForm.ProgramPageUrlSubstring = AlnoZa.Utils.Programs.GetProgramPageUrlSubstring(Assembly.GetExecutingAssembly().GetName().Name);
				showRetCodeForm.Icon = FreeAllDownload.Properties.Resources.main_icon;
				showRetCodeForm.ShowModal(null);
			}
		}

		/// <summary>
		/// Each wrapper is marked NoInlining so it stays a separate call frame instead of being
		/// merged into its caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyVisualStyles()
		{
			Application.EnableVisualStyles();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCompatibleTextRendering(System.Boolean useCompatible)
		{
			Application.SetCompatibleTextRenderingDefault(useCompatible);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			NativeBootstrap.Bootstrap.WDopvSFzR9lBZ();
		}

		/// <summary>
		/// This and most wrappers below return the framework result typed as Object, so a caller
		/// must cast back to the real type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetCommandLineArgs()
		{
			return Environment.GetCommandLineArgs();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetExecutingAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetAssemblyName(System.Object assembly)
		{
			return ((Assembly)assembly).GetName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetAssemblyNameText(System.Object assemblyName)
		{
			return ((System.Reflection.AssemblyName)assemblyName).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object ConcatStrings(System.Object first, System.Object second)
		{
			// Both arguments are cast to string first; a non-string argument throws
			// InvalidCastException.
			return (System.String)first + (System.String)second;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetManifestResourceStream2(System.Object assembly, System.Object resourceName)
		{
			return ((Assembly)assembly).GetManifestResourceStream((string)resourceName);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Int32 IndexOfText(System.Object text, System.Object value)
		{
			return ((System.String)text).IndexOf((System.String)value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RunMainForm(System.Object form)
		{
			Application.Run((Form)form);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseForm(System.Object form)
		{
			((Form)form).Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetSystemErrorTitle()
		{
			return AlnoZa.Resources.CommonData.SystemError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetExceptionMessage(System.Object exception)
		{
			return ((System.Exception)exception).Message;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object ConcatThreeStrings(System.Object first, System.Object second, System.Object third)
		{
			return (System.String)first + (System.String)second + (System.String)third;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormIcon(System.Object form, System.Object icon)
		{
			((Form)form).Icon = (System.Drawing.Icon)icon;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetProcesses()
		{
			return System.Diagnostics.Process.GetProcesses();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetProcessName(System.Object process)
		{
			return ((System.Diagnostics.Process)process).ProcessName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object ToLowerText(System.Object text)
		{
			return ((System.String)text).ToLower();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Boolean TextEquals(System.Object first, System.Object second)
		{
			// Ordinal, case-sensitive comparison; callers wanting case-insensitive matching
			// lowercase both sides with ToLowerText first.
			return ((System.String)first).Equals((string)second);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Int32 GetProcessId(System.Object process)
		{
			return ((System.Diagnostics.Process)process).Id;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetCurrentProcess()
		{
			return System.Diagnostics.Process.GetCurrentProcess();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.IntPtr GetMainWindowHandle(System.Object process)
		{
			return ((System.Diagnostics.Process)process).MainWindowHandle;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Boolean HandleNotEquals(System.IntPtr first, System.IntPtr second)
		{
			return first != second;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetDefaultEncoding()
		{
			// Encoding.Default is the system code page on .NET Framework, so the byte count it
			// produces can differ between machines.
			return System.Text.Encoding.Default;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Object GetEncodedBytes(System.Object encoding, System.Object text)
		{
			return ((System.Text.Encoding)encoding).GetBytes((string)text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static IntPtr ToIntPtr(System.Int32 value)
		{
			return (System.IntPtr)value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitApplication()
		{
			Application.Exit();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Boolean AlwaysTrue()
		{
			// Constant results that read no input.
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Boolean AlwaysFalse()
		{
			return false;
		}
	}

}

namespace StreamSorting
{
	partial class StreamDefComparer : System.Collections.Generic.IComparer<AlnoZa.Utils.VssHelpers.StreamDef>
	{
		/// <summary>
		/// Set to Descending in the constructor and not changed anywhere here, so Compare returns
		/// the negated ascending result.
		/// </summary>
		private System.Windows.Forms.SortOrder sortOrder;
		private System.Boolean compareFormatFirst;
		private System.Boolean compareSizeFirst;
		private System.Boolean compareResolutionFirst;

		/// <summary>
		/// The three flags choose which keys Compare uses for non-audio streams; more than one may
		/// be set, and later checks in Compare replace earlier results.
		/// </summary>
		public System.Boolean CompareFormatFirst
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return compareFormatFirst;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				compareFormatFirst = value;
			}
		}

		public System.Boolean CompareSizeFirst
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return compareSizeFirst;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				compareSizeFirst = value;
			}
		}

		public System.Boolean CompareResolutionFirst
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return compareResolutionFirst;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				compareResolutionFirst = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal StreamDefComparer()
		{
			InitializeDependencies();
			Dtua2xsomNuTAKwFs6G(this);
			this.sortOrder = System.Windows.Forms.SortOrder.Descending;
			CompareSizeFirst = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(AlnoZa.Utils.VssHelpers.StreamDef first, AlnoZa.Utils.VssHelpers.StreamDef second)
		{
			int ret = 0;
			// When both streams are audio, only byte Size decides and the three flags are ignored.
			if (first.VideoFormat == second.VideoFormat && first.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
			{
				if ((first.Size < second.Size))
				{
					ret = -1;
				}
				else
				{
					if ((first.Size > second.Size))
					{
						ret = 1;
					}
					else
					{
						ret = 0;
					}
				}
			}
			else
			{
				// Resolution-first mode orders by the format value itself before any size key.
				if (CompareResolutionFirst)
				{
					if (first.VideoFormat != second.VideoFormat)
					{
						// With two positive format values, the larger one gets -1 (before in
						// ascending order); otherwise first comes first only when its format is
						// zero.
						if (first.VideoFormat > 0 && second.VideoFormat > 0)
						{
							if (first.VideoFormat > second.VideoFormat)
							{
								ret = -1;
							}
							else
							{
								ret = 1;
							}
						}
						else
						{
							if (first.VideoFormat == 0)
							{
								ret = -1;
							}
							else
							{
								ret = 1;
							}
						}
					}
					else
					{
						// Same format: Size is compared if the format flag is set, then
						// FrameHeight if the size flag is set, and the height result replaces the
						// Size result when both flags are set.
						if (CompareFormatFirst)
						{
							if ((first.Size < second.Size))
							{
								ret = -1;
							}
							else
							{
								if ((first.Size > second.Size))
								{
									ret = 1;
								}
								else
								{
									ret = 0;
								}
							}
						}
						if (CompareSizeFirst)
						{
							if ((first.FrameHeight < second.FrameHeight))
							{
								ret = -1;
							}
							else
							{
								if ((first.FrameHeight > second.FrameHeight))
								{
									ret = 1;
								}
								else
								{
									ret = 0;
								}
							}
						}
					}
				}
				else
				{
					// Height decides first and width breaks ties; e.g. 1280x720 vs 1920x720
					// compares widths and yields -1.
					if (CompareSizeFirst)
					{
						if ((first.FrameHeight < second.FrameHeight))
						{
							ret = -1;
						}
						else
						{
							if ((first.FrameHeight > second.FrameHeight))
							{
								ret = 1;
							}
							else
							{
								if ((first.FrameWidth < second.FrameWidth))
								{
									ret = -1;
								}
								else
								{
									if ((first.FrameWidth > second.FrameWidth))
									{
										ret = 1;
									}
									else
									{
										ret = 0;
									}
								}
							}
						}
					}
					// This runs after the frame check, so when both flags are set the Size result
					// replaces the frame result.
					if (CompareFormatFirst)
					{
						if ((first.Size < second.Size))
						{
							ret = -1;
						}
						else
						{
							if ((first.Size > second.Size))
							{
								ret = 1;
							}
							else
							{
								ret = 0;
							}
						}
					}
				}
			}
			// Worked example with defaults: heights 720 and 1080 give ret -1; Descending returns
			// 1, so the 1080 stream sorts first.
			if (sortOrder == System.Windows.Forms.SortOrder.Ascending)
			{
				return ret;
			}
			if (sortOrder == System.Windows.Forms.SortOrder.Descending)
			{
				return -ret;
			}
			// Any other SortOrder, such as None, makes every pair compare equal.
			return 0;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Boolean ConditionAlwaysTrue()
		{
			// Constant results that read no input.
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Boolean ConditionAlwaysFalse()
		{
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			// Same native bootstrap call as the launcher; the constructor makes it before setting
			// any field.
			NativeBootstrap.Bootstrap.WDopvSFzR9lBZ();
		}
	}
}
