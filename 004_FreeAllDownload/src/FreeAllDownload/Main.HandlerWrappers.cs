/*
 * Gives the Main form a flat set of static, one-step entry points onto .NET Framework, Windows
 * Forms and library members. Most methods take their receiver and arguments as object, cast them
 * to the concrete type, and then do one thing: a property read or write, a method call, or an
 * event subscription. Each is marked NoInlining, so the JIT keeps it as its own call frame. A
 * wrong type throws InvalidCastException at the cast. A null receiver passes the cast and then
 * fails with NullReferenceException on the member access. Some wrappers only work in pairs or in
 * order, such as OpenRegistrySubKey with CloseRegistryKey, WaitForProcessExit before
 * GetProcessExitCode, and SetThreadUICulture before StartThread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
		/// <summary>
		/// Returns the box's current Image reference, which is null when no image has been
		/// assigned. Callers receive it as object and must cast it back to Image.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPictureBoxImage(object pictureBox)
		{
			return ((PictureBox)pictureBox).Image;
		}

		/// <summary>
		/// Replaces every occurrence of oldChar, not just the first, and returns a new string while
		/// the input stays unmodified, so callers must use the result. Example: "a/b/c" with '/'
		/// and '-' gives "a-b-c".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReplaceChar(object text, char oldChar, char newChar)
		{
			return ((String)text).Replace(oldChar, newChar);
		}

		/// <summary>
		/// DownloadString blocks the calling thread until the whole response body has arrived and
		/// decodes it with the client's Encoding. On the UI thread this freezes the window for the
		/// length of the request. Network and HTTP failures surface as WebException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object WebDownloadText(object client, object address)
		{
			return ((System.Net.WebClient)client).DownloadString((String)address);
		}

		/// <summary>
		/// Gives the zero-based position of the first match, or -1 when the character is absent.
		/// Callers must test for -1 before using the result as an index.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfChar(object text, char value)
		{
			return ((String)text).IndexOf(value);
		}

		/// <summary>
		/// Uses Version's equality operator, which compares Major, Minor, Build and Revision and
		/// treats two nulls as equal. "1.2" and "1.2.0" are not equal, because the first has Build
		/// -1 and the second has Build 0.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VersionsEqual(object first, object second)
		{
			return (((Version)first) == (Version)second);
		}

		/// <summary>
		/// The result is negative when first is older, zero when equal and positive when newer. A
		/// null second counts as older, while a null first throws. Traced: 1.2 against 1.2.0
		/// compares Build -1 with 0 and yields a negative result, so the two-part version ranks
		/// below the three-part one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int CompareVersions(object first, object second)
		{
			return ((Version)first).CompareTo((Version)second);
		}

		/// <summary>
		/// Set signals the event and releases waiting threads (only one for an auto-reset event).
		/// It returns true when the operation succeeded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool SignalEvent(object waitHandle)
		{
			return ((System.Threading.EventWaitHandle)waitHandle).Set();
		}

		/// <summary>
		/// The UI culture decides which localized resources that thread's lookups pick. It should
		/// therefore be assigned before StartThread if the thread loads strings as soon as it runs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetThreadUICulture(object thread, object culture)
		{
			((System.Threading.Thread)thread).CurrentUICulture = (System.Globalization.CultureInfo)culture;
		}

		/// <summary>
		/// Start may be called only once per Thread object. A second call, or a call after the
		/// thread has finished, throws ThreadStateException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartThread(object thread)
		{
			((System.Threading.Thread)thread).Start();
		}

		/// <summary>
		/// Forwards to the store's LoadOutputFile and adds nothing but the cast. The store object
		/// is the shared state that this wrapper, RefreshOperation, ApplyOperation,
		/// CompleteOperation and the reading wrappers all act on.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExecuteOperation(object store)
		{
			((PlaylistPersistence.PlaylistStore)store).LoadOutputFile();
		}

		/// <summary>
		/// Reads the store's OutputPath at the moment of the call without running anything, so the
		/// value reflects whichever store calls came before it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOperationResult(object store)
		{
			return ((PlaylistPersistence.PlaylistStore)store).OutputPath;
		}

		/// <summary>
		/// Focus returns false and changes nothing when the control cannot take focus, for example
		/// while it is hidden, disabled or not yet created.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FocusControl(object control)
		{
			return ((Control)control).Focus();
		}

		/// <summary>
		/// Passes both arguments through as object with no cast, so any type checking of first and
		/// second happens inside ShowActivationResult.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void BindHandler(object first, object second)
		{
			MediaDownloader.DownloadHelpers.ShowActivationResult(first, second);
		}

		/// <summary>
		/// IsAlive is false both before StartThread and after the thread's method returns, so it
		/// cannot tell a not-yet-started thread from a finished one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsThreadAlive(object thread)
		{
			return ((System.Threading.Thread)thread).IsAlive;
		}

		/// <summary>
		/// Abort raises ThreadAbortException inside the target thread, whose finally blocks still
		/// run. The call returns without waiting for the thread to stop, so IsThreadAlive can still
		/// report true right afterwards.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AbortThread(object thread)
		{
			((System.Threading.Thread)thread).Abort();
		}

		/// <summary>
		/// Forwards to the store's DeleteTempFile. Nothing about the outcome is returned through
		/// this wrapper; only an exception would reach the caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RefreshOperation(object store)
		{
			((PlaylistPersistence.PlaylistStore)store).DeleteTempFile();
		}

		/// <summary>
		/// The returned string array holds the program's own path at index 0, followed by the
		/// arguments. A launch with no arguments therefore yields one element, not zero.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCommandLineArgs()
		{
			return System.Environment.GetCommandLineArgs();
		}

		/// <summary>
		/// Strips any run of the given characters from the end only. Example: "music//" with {'/'}
		/// gives "music". With a null or empty array, trailing white space is trimmed instead.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimEndChars(object text, object trimChars)
		{
			return ((String)text).TrimEnd((Char[])trimChars);
		}

		/// <summary>
		/// Creates a new managed object of structureType and fills it from the unmanaged memory at
		/// pointer. structureType must have sequential or explicit layout.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object PtrToStructure(IntPtr pointer, System.Type structureType)
		{
			return System.Runtime.InteropServices.Marshal.PtrToStructure(pointer, structureType);
		}

		/// <summary>
		/// Compares the raw address values only, never the memory they point to.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool PointersNotEqual(IntPtr first, IntPtr second)
		{
			return (first != second);
		}

		/// <summary>
		/// With deleteOld true, the marshaler first frees sub-structures already stored at pointer.
		/// True is valid only when that memory already holds a structure written by an earlier
		/// marshal; for freshly allocated memory it must be false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StructureToPointer(object structure, IntPtr pointer, bool deleteOld)
		{
			System.Runtime.InteropServices.Marshal.StructureToPtr(structure, pointer, deleteOld);
		}

		/// <summary>
		/// Returns null rather than throwing when the subkey does not exist. With writable false
		/// the key opens read-only, and writing through it throws UnauthorizedAccessException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object OpenRegistrySubKeyWritable(object key, object name, bool writable)
		{
			return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((String)name, writable);
		}

		/// <summary>
		/// Returns null when the named value is absent. A DWORD value comes back boxed as int and a
		/// string value as string, so callers must check for null and for the type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRegistryValue(object key, object name)
		{
			return ((Microsoft.Win32.RegistryKey)key).GetValue((String)name);
		}

		/// <summary>
		/// Takes a snapshot of every process on the local machine at call time. Processes started
		/// later are missing, and ones in the array may already have exited.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRunningProcesses()
		{
			return System.Diagnostics.Process.GetProcesses();
		}

		/// <summary>
		/// ProcessName has neither the path nor the ".exe" extension. Reading it for a process that
		/// has already exited can throw InvalidOperationException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetProcessName(object process)
		{
			return ((System.Diagnostics.Process)process).ProcessName;
		}

		/// <summary>
		/// Arguments is read only when the process is launched, so it must be set before the start
		/// call to have any effect.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetProcessArguments(object startInfo, object arguments)
		{
			((System.Diagnostics.ProcessStartInfo)startInfo).Arguments = (String)arguments;
		}

		/// <summary>
		/// WaitForExit with no timeout blocks the calling thread until the process ends. On the UI
		/// thread, the form stops responding for that whole time.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WaitForProcessExit(object process)
		{
			((System.Diagnostics.Process)process).WaitForExit();
		}

		/// <summary>
		/// ExitCode exists only after the process has exited, so WaitForProcessExit comes first.
		/// Reading it earlier throws InvalidOperationException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetProcessExitCode(object process)
		{
			return ((System.Diagnostics.Process)process).ExitCode;
		}

		/// <summary>
		/// NativeErrorCode is the Win32 error number carried by the exception, which lets callers
		/// branch on a specific OS failure rather than on message text.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetWin32ErrorCode(object exception)
		{
			return ((System.ComponentModel.Win32Exception)exception).NativeErrorCode;
		}

		/// <summary>
		/// This resource-string getter, like the others in this partial class, reads the property
		/// anew on each call and keeps no copy.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInternetExplorerClosePrompt()
		{
			return AlnoZa.Resources.CommonData.InternetExplorerHasToBeClosed;
		}

		/// <summary>
		/// Returns whatever the store's JoinNames produces; the wrapper adds only the cast on the
		/// way in.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadOperationState(object store)
		{
			return ((PlaylistPersistence.PlaylistStore)store).JoinNames();
		}

		/// <summary>
		/// Forwards to CleanTempDirectory on the store. Any exception it throws passes straight to
		/// the caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyOperation(object store)
		{
			((PlaylistPersistence.PlaylistStore)store).CleanTempDirectory();
		}

		/// <summary>
		/// Returns a non-generic IEnumerator, so each item arrives as object and needs a cast.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetComboBoxItemsEnumerator(object items)
		{
			return ((System.Windows.Forms.ComboBox.ObjectCollection)items).GetEnumerator();
		}

		/// <summary>
		/// Gives the item's zero-based position, or -1 when it is not in the list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetComboBoxItemIndex(object items, object item)
		{
			return ((System.Windows.Forms.ComboBox.ObjectCollection)items).IndexOf(item);
		}

		/// <summary>
		/// Refresh invalidates the control and its children and repaints them at once, rather than
		/// waiting for the next paint message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RefreshControl(object control)
		{
			((Control)control).Refresh();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsMenuItemChecked(object menuItem)
		{
			return ((ToolStripMenuItem)menuItem).Checked;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDirectoryNotWritableText()
		{
			return AlnoZa.Resources.CommonData.DirectoryNotWritable;
		}

		/// <summary>
		/// Shows a modal box with only an OK button, so it blocks until dismissed and normally
		/// returns DialogResult.OK.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.DialogResult ShowMessageBox(object text, object caption)
		{
			return System.Windows.Forms.MessageBox.Show((String)text, (String)caption);
		}

		/// <summary>
		/// Removes count characters starting at startIndex. If startIndex plus count exceeds the
		/// length, it throws ArgumentOutOfRangeException. Example: "abcdef" with 1 and 2 gives
		/// "adef".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object RemoveStringPart(object text, int startIndex, int count)
		{
			return ((String)text).Remove(startIndex, count);
		}

		/// <summary>
		/// Only reads the store's NeedsSave flag, and CanOperationRun below only reads
		/// AllItemsCompleted; neither changes the store.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsOperationDone(object store)
		{
			return ((PlaylistPersistence.PlaylistStore)store).NeedsSave;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CanOperationRun(object store)
		{
			return ((PlaylistPersistence.PlaylistStore)store).AllItemsCompleted;
		}

		/// <summary>
		/// Each call adds one more subscription. Subscribing the same handler twice makes it run
		/// twice on every FormClosing, and the form keeps the handler's target alive until the
		/// handler is removed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddFormClosingHandler(object form, object handler)
		{
			((System.Windows.Forms.Form)form).FormClosing += (FormClosingEventHandler)handler;
		}

		/// <summary>
		/// The same stacking rule applies to the troubleshooter's OnProxyChanged event: repeated
		/// calls add repeated subscriptions.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddProxyChangedHandler(object troubleshooter, object handler)
		{
			((AlnoZa.Troubleshooter.Troubleshooter)troubleshooter).OnProxyChanged += (AlnoZa.AppFxApi.VoidDelegate)handler;
		}

		/// <summary>
		/// Returns the DialogResult from the troubleshooter's modal window, which is shown with
		/// owner as its parent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.DialogResult ShowTroubleshooterModal(object troubleshooter, object owner)
		{
			return ((AlnoZa.Troubleshooter.Troubleshooter)troubleshooter).ShowModal((System.Windows.Forms.Form)owner);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSetDefaultFormatText()
		{
			return AlnoZa.YouTubeResources.Strings.SetDefaultFormat;
		}

		/// <summary>
		/// DropDownItemClicked reports the clicked child in ToolStripItemClickedEventArgs, which
		/// GetClickedItem and GetToolStripItemIndex turn into a position in the item list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddDropDownItemClickedHandler(object item, object handler)
		{
			((ToolStripDropDownItem)item).DropDownItemClicked += (ToolStripItemClickedEventHandler)handler;
		}

		/// <summary>
		/// DropDownOpening fires before the list is shown, so a handler attached here can rebuild
		/// the items and the user sees the new ones.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddDropDownItemOpeningHandler(object item, object handler)
		{
			((ToolStripDropDownItem)item).DropDownOpening += (EventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetShowAllFormatsText()
		{
			return AlnoZa.YouTubeResources.Strings.ShowAllFormatsForThisVideo;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetClickedItem(object args)
		{
			return ((ToolStripItemClickedEventArgs)args).ClickedItem;
		}

		/// <summary>
		/// Gives the item's position, or -1 if it is not in this collection. Example: clicking the
		/// third entry of a drop-down yields 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetToolStripItemIndex(object items, object item)
		{
			return ((ToolStripItemCollection)items).IndexOf((ToolStripItem)item);
		}

		/// <summary>
		/// Forwards to WritePopularItems on the store, with only the cast added.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CompleteOperation(object store)
		{
			((PlaylistPersistence.PlaylistStore)store).WritePopularItems();
		}

		/// <summary>
		/// Data is the IDataObject being dragged, which GetDataFormat then queries by format name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDragData(object args)
		{
			return ((System.Windows.Forms.DragEventArgs)args).Data;
		}

		/// <summary>
		/// GetData returns null when the data is not available in that format, so callers must
		/// check for null before casting.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDataFormat(object data, object format)
		{
			return ((System.Windows.Forms.IDataObject)data).GetData((String)format);
		}

		/// <summary>
		/// If a DragEnter handler leaves Effect at None, the drop is refused and DragDrop never
		/// fires. Setting an allowed effect such as Copy lets the drop through.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetDragEffect(object args, DragDropEffects effect)
		{
			((System.Windows.Forms.DragEventArgs)args).Effect = effect;
		}

		/// <summary>
		/// Button holds the mouse-button flags for the event, for example Right for a context
		/// click.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static MouseButtons GetMouseButton(object args)
		{
			return ((MouseEventArgs)args).Button;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ShowControl(object control)
		{
			((Control)control).Show();
		}

		/// <summary>
		/// The width is in pixels. If the control is anchored left and right, later resizes of the
		/// parent change it again.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlWidth(object control, int width)
		{
			((Control)control).Width = width;
		}

		/// <summary>
		/// AnchorStyles is a flags value. For example, Top | Left | Right keeps both side distances
		/// and stretches the control as the parent widens.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlAnchor(object control, AnchorStyles anchor)
		{
			((Control)control).Anchor = anchor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static AnchorStyles GetControlAnchor(object control)
		{
			return ((Control)control).Anchor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNewVersionAvailableText()
		{
			return AlnoZa.Resources.CommonData.ANewVersionIsAvailable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDownloadItNowText()
		{
			return AlnoZa.Resources.CommonData.DownloadItNow;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetVersionUpToDateText()
		{
			return AlnoZa.Resources.CommonData.VersionIsUpToDate;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetUpdateCheckFailedText()
		{
			return AlnoZa.Resources.CommonData.UpdateCheckFailed;
		}

		/// <summary>
		/// The one-argument OpenSubKey opens read-only and returns null for a missing subkey. A key
		/// opened here should later be released through CloseRegistryKey.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object OpenRegistrySubKey(object key, object name)
		{
			return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((String)name);
		}

		/// <summary>
		/// Close releases the key's handle, and any later use of the same key object throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseRegistryKey(object key)
		{
			((Microsoft.Win32.RegistryKey)key).Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetThereIsNewVersionText()
		{
			return AlnoZa.Resources.CommonData.ThereIsNewVersion;
		}

		/// <summary>
		/// Each SuspendLayout raises a counter, so every call here or in SuspendLayoutBlock needs a
		/// matching ResumeLayout before the control lays out again.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendControlLayout(object control)
		{
			((Control)control).SuspendLayout();
		}

		/// <summary>
		/// BeginInit must be matched by EndInit. Between the two, the component defers applying
		/// property values that depend on each other.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void BeginInitialize(object component)
		{
			((System.ComponentModel.ISupportInitialize)component).BeginInit();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendLayoutBlock(object control)
		{
			((Control)control).SuspendLayout();
		}

		/// <summary>
		/// AddRange appends the items in array order after the existing ones. A null array throws
		/// ArgumentNullException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddToolStripItems(object items, object newItems)
		{
			((ToolStripItemCollection)items).AddRange((ToolStripItem[])newItems);
		}

		/// <summary>
		/// ApplyResources looks up entries named objectName plus a dot and a property name, such as
		/// "okButton.Text", for the current UI culture. It assigns each one to the matching
		/// property of value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyResourcesToObject(object resources, object value, object objectName)
		{
			((System.ComponentModel.ComponentResourceManager)resources).ApplyResources(value, (String)objectName);
		}
		
		/// <summary>
		/// Opening passes a CancelEventArgs. A handler that sets Cancel to true keeps the drop-down
		/// closed, and Opened then does not fire.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddMenuOpeningHandler(object dropDown, object handler)
		{
			((ToolStripDropDown)dropDown).Opening += (System.ComponentModel.CancelEventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddMenuOpenedHandler(object dropDown, object handler)
		{
			((ToolStripDropDown)dropDown).Opened += (EventHandler)handler;
		}

		/// <summary>
		/// The extension is appended when the user types a file name without one. A leading dot in
		/// the value is dropped, so "txt" and ".txt" behave the same.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFileDialogDefaultExt(object dialog, object extension)
		{
			((FileDialog)dialog).DefaultExt = (String)extension;
		}

		/// <summary>
		/// AutomaticDelay sets the other delays from one value. For example, 500 gives InitialDelay
		/// 500, AutoPopDelay 5000 and ReshowDelay 100 milliseconds.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolTipAutomaticDelay(object toolTip, int delay)
		{
			((ToolTip)toolTip).AutomaticDelay = delay;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolTipBalloon(object toolTip, bool isBalloon)
		{
			((ToolTip)toolTip).IsBalloon = isBalloon;
		}

		/// <summary>
		/// A Closing handler may set Cancel to keep the drop-down open. The args' CloseReason tells
		/// whether an item click, a key press or a focus change caused the close.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddDropDownClosingHandler(object dropDown, object handler)
		{
			((ToolStripDropDown)dropDown).Closing += (ToolStripDropDownClosingEventHandler)handler;
		}

		/// <summary>
		/// Name is the key used to look the column up by string in the grid's Columns collection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetColumnName(object column, object name)
		{
			((DataGridViewColumn)column).Name = (String)name;
		}

		/// <summary>
		/// ReadOnly on a band applies to all of its cells, including ones added later.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBandReadOnly(object band, bool readOnly)
		{
			((DataGridViewBand)band).ReadOnly = readOnly;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCellStylePadding(object cellStyle, System.Windows.Forms.Padding padding)
		{
			((DataGridViewCellStyle)cellStyle).Padding = padding;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBandDefaultCellStyle(object band, object cellStyle)
		{
			((DataGridViewBand)band).DefaultCellStyle = (DataGridViewCellStyle)cellStyle;
		}

		/// <summary>
		/// NotSet leaves resizing to the grid's own setting, while True or False overrides it for
		/// this band alone.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBandResizable(object band, DataGridViewTriState resizable)
		{
			((DataGridViewBand)band).Resizable = resizable;
		}

		/// <summary>
		/// SystemColors follow the user's current Windows colour scheme, so the returned value can
		/// differ between machines.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetControlDarkColor()
		{
			return SystemColors.ControlDark;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlBackColor(object control, Color color)
		{
			((Control)control).BackColor = color;
		}

		/// <summary>
		/// Cursors.Hand is a shared instance owned by the framework, so callers must not dispose
		/// it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetHandCursor()
		{
			return System.Windows.Forms.Cursors.Hand;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddClickHandler(object control, object handler)
		{
			((Control)control).Click += (EventHandler)handler;
		}

		/// <summary>
		/// AllowDrop must be true for DragEnter and DragDrop to be raised on the control at all.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetAllowDrop(object control, bool allowDrop)
		{
			((Control)control).AllowDrop = allowDrop;
		}

		/// <summary>
		/// The returned collection is live: adding a control to it makes that control a child at
		/// once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetChildControls(object control)
		{
			return ((Control)control).Controls;
		}

		/// <summary>
		/// A control has one parent, so adding one that already belongs to another collection
		/// removes it from there first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddChildControl(object controls, object control)
		{
			((Control.ControlCollection)controls).Add((Control)control);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddDragDropHandler(object control, object handler)
		{
			((System.Windows.Forms.Control)control).DragDrop += (System.Windows.Forms.DragEventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddDragEnterHandler(object control, object handler)
		{
			((System.Windows.Forms.Control)control).DragEnter += (System.Windows.Forms.DragEventHandler)handler;
		}

		/// <summary>
		/// Alpha is fixed at 255, and each component must lie in 0 to 255 or ArgumentException is
		/// thrown. Example: 255, 255, 255 gives opaque white.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Drawing.Color ColorFromRgb(int red, int green, int blue)
		{
			return System.Drawing.Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// ActiveLinkColor is used while the link is being clicked, and LinkColor, set below, is
		/// used for its normal state.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLinkActiveColor(object linkLabel, System.Drawing.Color color)
		{
			((LinkLabel)linkLabel).ActiveLinkColor = color;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLinkColor(object linkLabel, System.Drawing.Color color)
		{
			((LinkLabel)linkLabel).LinkColor = color;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddLinkClickedHandler(object linkLabel, object handler)
		{
			((LinkLabel)linkLabel).LinkClicked += (LinkLabelLinkClickedEventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetControlTextColor()
		{
			return SystemColors.ControlText;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlForeColor(object control, System.Drawing.Color color)
		{
			((Control)control).ForeColor = color;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetControlLightColor()
		{
			return SystemColors.ControlLight;
		}

		/// <summary>
		/// As a BackColor, Transparent is accepted only by controls that support transparent back
		/// colours; others throw ArgumentException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetTransparentColor()
		{
			return System.Drawing.Color.Transparent;
		}

		/// <summary>
		/// When true and visual styles are on, the style draws the button background in place of
		/// BackColor, so a colour set through SetControlBackColor shows only when this is false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetUseVisualStyleBackColor(object button, bool useVisualStyleBackColor)
		{
			((ButtonBase)button).UseVisualStyleBackColor = useVisualStyleBackColor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetWhiteColor()
		{
			return System.Drawing.Color.White;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolStripBackColor(object toolStrip, System.Drawing.Color color)
		{
			((ToolStrip)toolStrip).BackColor = color;
		}

		/// <summary>
		/// DropDownOpened fires after the list is shown, unlike DropDownOpening, which fires
		/// before.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddDropDownItemOpenedHandler(object item, object handler)
		{
			((ToolStripDropDownItem)item).DropDownOpened += (EventHandler)handler;
		}

		/// <summary>
		/// CheckOnClick makes each click toggle Checked, which raises CheckedChanged. The handler
		/// added below therefore runs both for user clicks and for code that sets Checked.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetMenuItemCheckOnClick(object menuItem, bool checkOnClick)
		{
			((ToolStripMenuItem)menuItem).CheckOnClick = checkOnClick;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddMenuItemCheckedChangedHandler(object menuItem, object handler)
		{
			((ToolStripMenuItem)menuItem).CheckedChanged += (EventHandler)handler;
		}

		/// <summary>
		/// Sets the text colour for this one item. Once set, it no longer follows the tool strip's
		/// colour.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolStripItemForeColor(object item, System.Drawing.Color color)
		{
			((ToolStripItem)item).ForeColor = color;
		}
    }
}
