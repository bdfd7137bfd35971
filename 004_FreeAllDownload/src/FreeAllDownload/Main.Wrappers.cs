/*
 * Static one-line helpers on the main form that take loosely typed arguments, mostly object, cast
 * them to a concrete framework type and make a single call or property access. They cover Windows
 * Forms controls, strings, paths and files, StringBuilder, performance counters, processes,
 * message boxes and localized resource strings, and a few forward to
 * MediaDownloader.DownloadHelpers. The casts are unchecked, so an argument of the wrong runtime
 * type throws InvalidCastException at the helper, not at the caller. No helper keeps state, and
 * none depends on another being called first.
 */
using System;
using AlnoZa.AppFx;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        internal static object GetEnumeratorCurrent(object e)
        {
            // Casts to the non-generic IEnumerator, so a value-type Current comes back boxed.
            return ((System.Collections.IEnumerator)e).Current;
        }

        internal static bool EnumeratorMoveNext(object e)
        {
            // Advances no enumerator; the result is whatever DownloadHelpers.IsItemInProgress
            // reports for the given object.
            return MediaDownloader.DownloadHelpers.IsItemInProgress(e);
        }

        internal static void SetControlEnabled(object e, bool m)
        {
            ((System.Windows.Forms.Control)e).Enabled = m;
        }

        /// <summary>
        /// Accepts any ICollection&lt;DliItem&gt;, whereas ClearDliList below needs a
        /// List&lt;DliItem&gt; or a subclass of it.
        /// </summary>
        internal static void ClearDliCollection(object e)
        {
            ((System.Collections.Generic.ICollection<AlnoZa.Utils.DliItem>)e).Clear();
        }

        internal static void ExitMonitor(object e)
        {
            // Monitor.Exit throws SynchronizationLockException unless the calling thread holds the
            // lock on this same object, so it must pair with an earlier Monitor.Enter on that
            // object on that thread.
            System.Threading.Monitor.Exit(e);
        }

        internal static void SetToolStripItemEnabled(object e, bool m)
        {
            ((System.Windows.Forms.ToolStripItem)e).Enabled = m;
        }

        internal static object GetFormIcon(object e)
        {
            return ((System.Windows.Forms.Form)e).Icon;
        }

        internal static void SetFormIcon2(object e, object m)
        {
            ((System.Windows.Forms.Form)e).Icon = (System.Drawing.Icon)m;
        }

        internal static object CombineDelegates(object e, object m)
        {
            // Delegate.Combine returns a new delegate and leaves both inputs unchanged, so the
            // caller must store the result. If one argument is null the other is returned, and
            // mismatched delegate types throw ArgumentException.
            return System.Delegate.Combine((System.Delegate)e, (System.Delegate)m);
        }

        internal static void RemoveFormClosingHandler(object e, object m)
        {
            ((System.Windows.Forms.Form)e).FormClosing -= (System.Windows.Forms.FormClosingEventHandler)m;
        }

        /// <summary>
        /// Needs a List&lt;DliItem&gt;; GetDliCollectionCount accepts any
        /// ICollection&lt;DliItem&gt;.
        /// </summary>
        internal static int GetDliListCount(object e)
        {
            return ((System.Collections.Generic.List<AlnoZa.Utils.DliItem>)e).Count;
        }

        internal static void SetInnerFlag(object e, bool m)
        {
            ((PlaylistPersistence.PlaylistStore)e).NeedsSave = m;
        }

        internal static void ClearDliList(object e)
        {
            ((System.Collections.Generic.List<AlnoZa.Utils.DliItem>)e).Clear();
        }

        internal static bool StringsEqual(object e, object m)
        {
            // Ordinal, case-sensitive comparison. A null first argument throws
            // NullReferenceException, while a null second argument just gives false.
            return ((string)e).Equals((string)m);
        }

        internal static object InvokeOnControl(object e, object m, object o)
        {
            // Control.Invoke runs the delegate on the thread that owns the control's handle and
            // blocks the caller until it finishes. The object array supplies the delegate's
            // parameters, and the delegate's return value is passed back.
            return ((System.Windows.Forms.Control)e).Invoke((System.Delegate)m, (object[])o);
        }

        internal static object GetClipboardText()
        {
            // Clipboard access needs an STA thread, and Clipboard.GetText returns an empty string,
            // not null, when there is no text.
            return System.Windows.Forms.Clipboard.GetText();
        }

        internal static void StartThread(object e, object m)
        {
            ((System.Threading.Thread)e).Start(m);
        }

        /// <summary>
        /// IntPtr and nint are the same type, so this is a plain comparison of handle values.
        /// </summary>
        internal static bool HandlesEqual(System.IntPtr e, nint m)
        {
            return e == m;
        }

        internal static System.Type GetObjectType(object e)
        {
            return e.GetType();
        }

        internal static void ProcessPendingMessages()
        {
            // Application.DoEvents processes queued window messages before returning, so event
            // handlers can run re-entrantly inside the caller.
            System.Windows.Forms.Application.DoEvents();
        }

        internal static object GetFileExtension(object e)
        {
            // The extension includes its leading period, so "clip.mp4" gives ".mp4"; a name
            // without one gives an empty string.
            return System.IO.Path.GetExtension((string)e);
        }

        internal static int CompareStrings(object e, object m, bool o)
        {
            // The bool is ignoreCase. The comparison is culture-sensitive and returns a negative,
            // zero or positive int, so "abc" against "ABC" with true gives 0.
            return string.Compare((string)e, (string)m, o);
        }

        /// <summary>
        /// FormClosingEventArgs derives from CancelEventArgs, so this can stop a form from closing
        /// when called from a FormClosing handler.
        /// </summary>
        internal static void SetCancel(object e, bool m)
        {
            ((System.ComponentModel.CancelEventArgs)e).Cancel = m;
        }

        internal static void HideControl(object e)
        {
            ((System.Windows.Forms.Control)e).Hide();
        }

        internal static void StopTimer(object e)
        {
            ((System.Windows.Forms.Timer)e).Stop();
        }

        internal static object GetWaitCursor()
        {
            return System.Windows.Forms.Cursors.WaitCursor;
        }

        internal static void SetControlCursor(object e, object m)
        {
            ((System.Windows.Forms.Control)e).Cursor = (System.Windows.Forms.Cursor)m;
        }

        internal static void InvokeBridgeAction(object e)
        {
            // Forwards the object to DownloadHelpers.DeleteItemArtworkFiles.
            MediaDownloader.DownloadHelpers.DeleteItemArtworkFiles(e);
        }

        internal static object GetDefaultCursor()
        {
            return System.Windows.Forms.Cursors.Default;
        }

        internal static void SetControlHeight2(object e, int m)
        {
            ((System.Windows.Forms.Control)e).Height = m;
        }

        internal static object GetControlText(object e)
        {
            return ((System.Windows.Forms.Control)e).Text;
        }

        internal static int GetControlTopPosition(object e)
        {
            // Returns the same value as GetControlTopOffset; both read Control.Top.
            return ((System.Windows.Forms.Control)e).Top;
        }

        internal static int GetControlHeight2(object e)
        {
            return ((System.Windows.Forms.Control)e).Height;
        }

        internal static void SetControlLocation(object e, System.Drawing.Point m)
        {
            ((System.Windows.Forms.Control)e).Location = m;
        }

        internal static object GetBuyJustForTemplate()
        {
            // Returns a template string from the shared resources; FormatText can fill it.
            return AlnoZa.Resources.CommonData.BuyJustFor_template;
        }

        internal static object FormatText(object e, object m)
        {
            // Only index {0} is filled, so a format string that refers to {1} or higher throws
            // FormatException.
            return string.Format((string)e, m);
        }

        internal static void SetToolStripItemVisible(object e, bool m)
        {
            ((System.Windows.Forms.ToolStripItem)e).Visible = m;
        }

        internal static object GetResourceString(object e, object m)
        {
            // ResourceManager.GetString returns null when the key is absent.
            return ((System.Resources.ResourceManager)e).GetString((string)m);
        }

        internal static object GetBestQualityLabel()
        {
            return AlnoZa.Resources.CommonData.BestQuality;
        }

        internal static object ConcatThreeStrings(object e, object m, object o)
        {
            // string.Concat treats null parts as empty strings.
            return string.Concat((string)e, (string)m, (string)o);
        }

        internal static void CopyFile(object e, object m)
        {
            // This overload never overwrites, so an existing destination file throws IOException.
            System.IO.File.Copy((string)e, (string)m);
        }

        internal static object ConcatStringArray(object e)
        {
            // Arguments typed string[] are joined with no separator, and null elements count as
            // empty.
            return string.Concat((string[])e);
        }

        internal static object GetDirectoryPath(object e)
        {
            // GetDirectoryName strips the last path segment, so "C:\a\b.txt" gives "C:\a"; a root
            // path gives null.
            return System.IO.Path.GetDirectoryName((string)e);
        }

        internal static object GetFileNameWithoutExtension(object e)
        {
            return System.IO.Path.GetFileNameWithoutExtension((string)e);
        }

        internal static void MoveFile(object e, object m)
        {
            // File.Move throws IOException if the destination already exists.
            System.IO.File.Move((string)e, (string)m);
        }

        internal static void AppendTextToFile(object e, object m)
        {
            // Creates the file if it does not exist, and otherwise appends to its end.
            System.IO.File.AppendAllText((string)e, (string)m);
        }

        internal static int GetStreamDefCount(object e)
        {
            return ((System.Collections.Generic.List<AlnoZa.Utils.VssHelpers.StreamDef>)e).Count;
        }

        internal static object FormatThreeValues(object e, object m, object o, object u)
        {
            return string.Format((string)e, m, o, u);
        }

        internal static object FormatWithArray(object e, object m)
        {
            // Casting to object[] makes the array supply the separate {0}, {1} and later values
            // instead of counting as a single argument.
            return string.Format((string)e, (object[])m);
        }

        internal static void SetCounterCategoryName(object e, object m)
        {
            ((System.Diagnostics.PerformanceCounter)e).CategoryName = (string)m;
        }

        internal static void SetCounterName(object e, object m)
        {
            ((System.Diagnostics.PerformanceCounter)e).CounterName = (string)m;
        }

        internal static object GetExecutingAssembly()
        {
            return System.Reflection.Assembly.GetExecutingAssembly();
        }

        internal static object GetAssemblyName(object e)
        {
            // The AssemblyName holds the identity of the assembly running this code;
            // GetAssemblyNameText takes its simple name, without version or culture.
            return ((System.Reflection.Assembly)e).GetName();
        }

        internal static object GetAssemblyNameText(object e)
        {
            return ((System.Reflection.AssemblyName)e).Name;
        }

        internal static void SetCounterInstanceName(object e, object m)
        {
            ((System.Diagnostics.PerformanceCounter)e).InstanceName = (string)m;
        }

        internal static float ReadCounterNextValue(object e)
        {
            // For counters calculated from two samples, the first NextValue call returns 0, so a
            // meaningful value needs a second call after a delay.
            return ((System.Diagnostics.PerformanceCounter)e).NextValue();
        }

        internal static int GetProcessorCount()
        {
            return System.Environment.ProcessorCount;
        }

        internal static object GetCurrentProcessInfo()
        {
            return System.Diagnostics.Process.GetCurrentProcess();
        }

        internal static long GetWorkingSetBytes(object e)
        {
            // Process values are captured when the Process object is obtained or last refreshed,
            // so this reads that snapshot and not a live value.
            return ((System.Diagnostics.Process)e).WorkingSet64;
        }

        internal static object GetFileName(object e)
        {
            return System.IO.Path.GetFileName((string)e);
        }

        internal static object AppendFormattedValue(object e, object m, object o)
        {
            // AppendFormat returns the same StringBuilder instance, which is why it is passed
            // back.
            return ((System.Text.StringBuilder)e).AppendFormat((string)m, o);
        }

        internal static object GetInformationText()
        {
            return AlnoZa.Resources.CommonData.Information;
        }

        internal static object GetUnsupportedFilesMessage()
        {
            return AlnoZa.YouTubeResources.Strings.UnsupportedFilesByiTunesExist;
        }

        internal static object GetDontAskAgainText2()
        {
            return AlnoZa.Resources.CommonData.DontAskAgain;
        }

        internal static void ExitApplication()
        {
            // Application.Exit asks every open form to close and returns; it does not end the
            // process at once.
            System.Windows.Forms.Application.Exit();
        }

        internal static object GetAgeVerificationMessage()
        {
            return AlnoZa.YouTubeResources.Strings.ThisVideoRequiresAgeVerificationDoItNow;
        }

        internal static System.Windows.Forms.DialogResult ShowMessageBoxWithOwner(object e, object m, object o, System.Windows.Forms.MessageBoxButtons u, System.Windows.Forms.MessageBoxIcon v)
        {
            // Passing an owner window makes the box modal to that window.
            return System.Windows.Forms.MessageBox.Show((System.Windows.Forms.IWin32Window)e, (string)m, (string)o, u, v);
        }

        internal static void SleepThread(int e)
        {
            // The argument is in milliseconds, and the calling thread does nothing meanwhile,
            // including any message pumping.
            System.Threading.Thread.Sleep(e);
        }

        internal static void SetTimerTag(object e, object m)
        {
            ((System.Windows.Forms.Timer)e).Tag = m;
        }

        internal static object ResolveUintToObject(uint e)
        {
            // Passes the numeric code to DownloadHelpers.GetErrorMessage and returns its result.
            return MediaDownloader.DownloadHelpers.GetErrorMessage(e);
        }

        internal static object GetNoVideoToDownloadMessage()
        {
            return AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
        }

        internal static bool StringContains(object e, object m)
        {
            // string.Contains(string) is ordinal and case-sensitive.
            return ((string)e).Contains((string)m);
        }

        internal static void InvokeBridgeWithId(object e, ulong m, object o)
        {
            // Forwards all three arguments unchanged to DownloadHelpers.ApplyErrorStatus.
            MediaDownloader.DownloadHelpers.ApplyErrorStatus(e, m, o);
        }

        internal static int GetControlTopOffset(object e)
        {
            return ((System.Windows.Forms.Control)e).Top;
        }

        internal static System.Drawing.Size GetFormClientSize(object e)
        {
            // ClientSize excludes the border and title bar.
            return ((System.Windows.Forms.Form)e).ClientSize;
        }

        internal static int GetControlLeft(object e)
        {
            return ((System.Windows.Forms.Control)e).Left;
        }

        internal static int GetControlWidth2(object e)
        {
            return ((System.Windows.Forms.Control)e).Width;
        }

        internal static object ConcatObjectArray(object e)
        {
            // Each element's ToString result is joined, and nulls add nothing.
            return string.Concat((object[])e);
        }

        internal static object GetTempDirectory()
        {
            // The returned temp path ends with a directory separator, so a file name can be
            // appended to it directly.
            return System.IO.Path.GetTempPath();
        }

        internal static void SaveImageToFile(object e, object m)
        {
            ((System.Drawing.Image)e).Save((string)m);
        }

        internal static object AppendText(object e, object m)
        {
            return ((System.Text.StringBuilder)e).Append((string)m);
        }

        internal static void SetBuilderLength(object e, int m)
        {
            ((System.Text.StringBuilder)e).Length = m;
        }

        internal static void SetBuilderCapacity(object e, int m)
        {
            ((System.Text.StringBuilder)e).Capacity = m;
        }

        internal static object TrimText(object e)
        {
            return ((string)e).Trim();
        }

        internal static void SetDefaultWebProxy(object e)
        {
            // DefaultWebProxy is process-wide and applies to WebRequest objects created after it
            // is set; null means no proxy.
            System.Net.WebRequest.DefaultWebProxy = (System.Net.IWebProxy)e;
        }

        internal static bool ConvertToBool(object e)
        {
            // Convert.ToBoolean gives false for null, parses "True" or "false" strings regardless
            // of case, treats any non-zero number as true and throws FormatException for other
            // strings.
            return System.Convert.ToBoolean(e);
        }

        internal static object ConvertToText(object e)
        {
            // A null argument gives an empty string, not null.
            return System.Convert.ToString(e);
        }

        internal static object AppendFormattedArray(object e, object m, object o)
        {
            return ((System.Text.StringBuilder)e).AppendFormat((string)m, (object[])o);
        }

        internal static object GetNoVideoSelectedMessage()
        {
            return AlnoZa.YouTubeResources.Strings.NoVideoSelected;
        }

        internal static object GetSelectVideosMessage()
        {
            return AlnoZa.YouTubeResources.Strings.SelectVideosToDownload;
        }

        internal static object FormatTwoValues(object e, object m, object o)
        {
            return string.Format((string)e, m, o);
        }

        internal static int GetDliCollectionCount(object e)
        {
            return ((System.Collections.Generic.ICollection<AlnoZa.Utils.DliItem>)e).Count;
        }

        /// <summary>
        /// Process.Start can return null when no new process is started, so the result must be
        /// checked before use.
        /// </summary>
        internal static object StartProcess2(object e)
        {
            return System.Diagnostics.Process.Start((System.Diagnostics.ProcessStartInfo)e);
        }

        internal static object GetControlFont(object e)
        {
            return ((System.Windows.Forms.Control)e).Font;
        }

        internal static void SetControlFont(object e, object m)
        {
            ((System.Windows.Forms.Control)e).Font = (System.Drawing.Font)m;
        }

        internal static void SetProcessWindowStyle(object e, System.Diagnostics.ProcessWindowStyle m)
        {
            ((System.Diagnostics.ProcessStartInfo)e).WindowStyle = m;
        }

        internal static bool StringEndsWith(object e, object m)
        {
            // This EndsWith overload compares using the current culture.
            return ((string)e).EndsWith((string)m);
        }

        internal static object GetNoValidUrlsMessage()
        {
            return AlnoZa.YouTubeResources.Strings.NoValidUrlsInClipboard;
        }

        internal static object GetConfirmText()
        {
            return AlnoZa.Resources.CommonData.Confirm;
        }

        internal static bool IsBridgeConditionMet(object e)
        {
            // Returns the result of DownloadHelpers.ContainsKnownFragment for the object.
            return MediaDownloader.DownloadHelpers.ContainsKnownFragment(e);
        }

        internal static int MinInt(int e, int m)
        {
            return System.Math.Min(e, m);
        }

        internal static object SubstringOf(object e, int m, int o)
        {
            // The second int is a length, not an end index, so ("download", 0, 4) gives "down"; a
            // range past the end throws.
            return ((string)e).Substring(m, o);
        }

        internal static object GetTooManyVideosMessage()
        {
            return AlnoZa.YouTubeResources.Strings.TooManyVideos;
        }

        internal static object GetChooseSpecificVideosMessage()
        {
            return AlnoZa.YouTubeResources.Strings.ChooseSpecificVideosPlaylistsToDownload;
        }

        internal static System.Windows.Forms.DialogResult ShowMessageBox(object e, object m, System.Windows.Forms.MessageBoxButtons o, System.Windows.Forms.MessageBoxIcon u)
        {
            return System.Windows.Forms.MessageBox.Show((string)e, (string)m, o, u);
        }

        internal static System.Windows.Forms.DialogResult ShowMessage(object e)
        {
            // No owner is passed, so the box is not tied to any window.
            return System.Windows.Forms.MessageBox.Show((string)e);
        }

        internal static object GetDownloadingErrorMessage()
        {
            return AlnoZa.YouTubeResources.Strings.DownloadingError;
        }

        internal static object GetUseCookiesMessage()
        {
            return AlnoZa.YouTubeResources.Strings.UseCookiesWillBeEnabled;
        }

        internal static bool StringNotEquals(object e, object m)
        {
            // Unlike StringsEqual, the != operator handles null on either side without throwing.
            return (string)e != (string)m;
        }

        internal static object GetUrlNotSupportedMessage()
        {
            return AlnoZa.YouTubeResources.Strings.URLNotSupported;
        }

        internal static bool IsSupportedUrlType(AlnoZa.dlhpr_extern.UrlType e)
        {
            // The answer comes from DownloadHelpers.IsPlaylistUrlType for the given UrlType.
            return MediaDownloader.DownloadHelpers.IsPlaylistUrlType(e);
        }

        internal static void CloseForm(object e)
        {
            ((System.Windows.Forms.Form)e).Close();
        }
    }
}
