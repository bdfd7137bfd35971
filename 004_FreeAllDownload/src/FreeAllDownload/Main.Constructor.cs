/*
 * Sets up the main form's shared static configuration and provides a large set of one-call helpers
 * for the rest of the form's code. The static constructor runs the application bootstrapper first.
 * It then fills connection limits, playlist and title limits, table-backed text settings, the
 * retry dictionary, the counter and the auto-update flag. Most helpers take plain object
 * arguments, cast them to the concrete framework type, and forward a single call to string, file,
 * process, timer, registry, version, WinForms or threading APIs. A wrong runtime type makes the
 * cast throw InvalidCastException. All of them are marked NoInlining, so each stays a separate
 * method call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using AlnoZa.AppFx;
using AlnoZa.Presets;
using AlnoZa.Utils;
using FreeNicoVideoDownload;
using Microsoft.Win32;
using File = System.IO.File;
using Path = System.IO.Path;
using Strings = AlnoZa.YouTubeResources.Strings;

namespace FreeAllDownload
{

    /// <summary>
    /// Main Form
    /// </summary>
    public partial class Main : BrareniaMain
    {

        /// <summary>
        /// Runs once, before the first access to any static member of Main or the first instance is
        /// created. StartApplication comes first, so the bootstrapper has run before any
        /// StringTable lookup below. If any step throws, the runtime wraps the error in
        /// TypeInitializationException, and Main cannot be used for the rest of the process.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Main()
        {
            StartApplication();
            // The default is ten connections per download. With acceleration both the default and
            // the maximum are 30, so acceleration starts at its ceiling. Going through a proxy
            // drops the count to one connection.
            DEFAULT_NR_OF_CONNECTIONS = 10;
            DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION = 30;
            MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION = 30;
            // The playlist cap is 3000 videos, and titles are limited to 64 characters by default.
            DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST = 3000;
            NR_OF_CONNECTIONS_IF_AVG_RUNNING = 3;
            DEFAULT_MAX_TITLE_SIZE = 64;
            DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY = 1;
            // These text settings come from the string table, looked up by integer key, and are
            // only as valid as the table entries behind those keys.
            SUBSCRIPTION_PRICE = StringTable.StringResources2.N1mX7xnWqy(39308);
            DEFAULT_DATE_FORMAT = StringTable.StringResources2.N1mX7xnWqy(39322);
            DownloadListFileName = StringTable.StringResources2.N1mX7xnWqy(39346);
            UPDATE_URL_STUB = StringTable.StringResources2.N1mX7xnWqy(39382);
            InstalledVersionText = Helpers.GetPk();
            ActiveBrowserType = BrowserType.NoValue;
            // The retry dictionary starts empty and is keyed by a 64-bit item identifier. Each
            // value holds the retry count for one item.
            ItemRetryCounts = new Dictionary<ulong, int>();
            ActiveCounter = 0;
            ProgramDataFolder = StringTable.StringResources2.N1mX7xnWqy(39426);
            HomePageUrl = StringTable.StringResources2.N1mX7xnWqy(39452);
            InstallerPath = StringTable.StringResources2.N1mX7xnWqy(39470);
            AuxiliaryPath = StringTable.StringResources2.N1mX7xnWqy(39492);
            SearchUrl = StringTable.StringResources2.N1mX7xnWqy(39514);
            // Automatic update is on by default. Later code can turn it off at run time.
            AutoUpdateEnabled = true;
        }

        /// <summary>
        /// Calls the bootstrapper's entry point. The static constructor depends on this running
        /// before any other static setup.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartApplication()
        {
            AppBootstrapper.Bootstrapper.h5YV57GzVVvhA();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object f)
        {
            return ((string)f).ToLower();
        }

        /// <summary>
        /// Replaces every occurrence, compared ordinally and case-sensitively. An empty search
        /// string throws ArgumentException. For example, "a-b-c" with "-" replaced by "_" gives
        /// "a_b_c".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object f, object i, object l)
        {
            return ((string)f).Replace((string)i, (string)l);
        }

        /// <summary>
        /// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane adds 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTextLength(object f)
        {
            return ((string)f).Length;
        }

        /// <summary>
        /// string.Concat treats a null argument as an empty string, so concatenating null and "x"
        /// gives "x" without throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatText(object f, object i)
        {
            return string.Concat((string)f, (string)i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatFourTexts(object f, object i, object l, object o)
        {
            return string.Concat((string)f, (string)i, (string)l, (string)o);
        }

        /// <summary>
        /// Timer intervals are in milliseconds. WinForms rejects a value of zero or less with
        /// ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTimerInterval(object f, int i)
        {
            ((System.Windows.Forms.Timer)f).Interval = i;
        }

        /// <summary>
        /// CreateSubKey opens the subkey if it already exists and creates it otherwise. The
        /// returned RegistryKey holds an OS handle, which the caller must release, for example with
        /// DisposeObject.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey(object f, object i)
        {
            return ((RegistryKey)f).CreateSubKey((string)i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object f)
        {
            ((IDisposable)f).Dispose();
        }

        /// <summary>
        /// Each call adds one more subscription. Registering the same handler twice makes it run
        /// twice on every tick.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddTimerTickHandler(object f, object i)
        {
            ((System.Windows.Forms.Timer)f).Tick += (EventHandler)i;
        }

        /// <summary>
        /// Returns local time. A daylight-saving change between two readings shifts differences
        /// computed from them by an hour.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Returns the first time minus the second, so the result is positive when the first is
        /// later. For example, 10:05 minus 10:00 gives five minutes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static TimeSpan GetTimeDifference(DateTime f, DateTime i)
        {
            return f - i;
        }

        /// <summary>
        /// A WinForms timer raises Tick on the UI thread through the message loop. Ticks therefore
        /// arrive only while that loop is pumping messages.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartTimer(object f)
        {
            ((System.Windows.Forms.Timer)f).Start();
        }

        /// <summary>
        /// These two helpers return fixed values and read no state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAlwaysTrue()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Returns false rather than throwing for null, empty or invalid paths, and also when the
        /// caller lacks permission to see the file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExists(object f)
        {
            return File.Exists((string)f);
        }

        /// <summary>
        /// The argument must implement ICollection of Programs.ID. Otherwise the cast throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetProgramIdCount(object f)
        {
            return ((ICollection<Programs.ID>)f).Count;
        }

        /// <summary>
        /// Throws FileNotFoundException when the path does not exist. That is why an existence
        /// check can usefully come first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFileVersionInfo(object f)
        {
            return FileVersionInfo.GetVersionInfo((string)f);
        }

        /// <summary>
        /// Returns null when the file carries no version resource.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFileVersion(object f)
        {
            return ((FileVersionInfo)f).FileVersion;
        }

        /// <summary>
        /// Only null and "" count as empty. A string of spaces does not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsTextEmpty(object f)
        {
            return string.IsNullOrEmpty((string)f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExecutablePath()
        {
            return Application.ExecutablePath;
        }

        /// <summary>
        /// Version comparison runs component by component over Major, Minor, Build and Revision.
        /// 1.2.10 is newer than 1.2.9 because the numbers are compared, not the text. A missing
        /// component is stored as -1 and therefore sorts lower, so 1.2 is older than 1.2.0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool VersionsDiffer(object f, object i)
        {
            return (Version)f != (Version)i;
        }

        /// <summary>
        /// This is true only when the first version is strictly greater than the second. Equal
        /// versions return false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsVersionNewer(object f, object i)
        {
            return (Version)f > (Version)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcessStartInfo(object f)
        {
            return ((Process)f).StartInfo;
        }

        /// <summary>
        /// Only sets FileName on the start info. Nothing runs until StartProcess is called on the
        /// same Process.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetProcessFileName(object f, object i)
        {
            ((ProcessStartInfo)f).FileName = (string)i;
        }

        /// <summary>
        /// Process.Start returns true when a new process was started, and false when an existing
        /// one was reused.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StartProcess(object f)
        {
            return ((Process)f).Start();
        }

        /// <summary>
        /// Terminates the whole process at once with the given exit code. It does not go through
        /// the form's normal closing sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExitApplication(int f)
        {
            Environment.Exit(f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object f)
        {
            return ((Exception)f).Message;
        }

        /// <summary>
        /// File.Delete does not throw when the file is already absent. It does throw when the
        /// containing directory does not exist.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DeleteFile(object f)
        {
            File.Delete((string)f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object f, object i)
        {
            ((Form)f).Icon = (Icon)i;
        }

        /// <summary>
        /// These three helpers set the tray icon's image, tooltip text and visibility. The icon
        /// appears in the notification area only while Visible is true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNotifyIcon(object f, object i)
        {
            ((NotifyIcon)f).Icon = (Icon)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNotifyIconText(object f, object i)
        {
            ((NotifyIcon)f).Text = (string)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNotifyIconVisible(object f, bool i)
        {
            ((NotifyIcon)f).Visible = i;
        }

        /// <summary>
        /// Sets the comparer's CompareByFormat flag. ApplySecondaryState below sets CompareBySize
        /// on the same comparer type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyPrimaryState(object f, bool i)
        {
            ((StreamDefComparer)f).CompareByFormat = i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplySecondaryState(object f, bool i)
        {
            ((StreamDefComparer)f).CompareBySize = i;
        }

        /// <summary>
        /// When the second path is rooted, Path.Combine returns it unchanged and drops the first.
        /// For example, combining "C:\a" with "D:\b" gives "D:\b".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CombinePaths(object f, object i)
        {
            return Path.Combine((string)f, (string)i);
        }

        /// <summary>
        /// This is true when the caller is on a thread other than the one that created the
        /// control's handle. In that case InvokeOnControl must be used to touch the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsInvokeRequired(object f)
        {
            return ((Control)f).InvokeRequired;
        }

        /// <summary>
        /// Runs the delegate synchronously on the control's UI thread and blocks the caller until
        /// it finishes. If the UI thread is itself waiting on the caller, this deadlocks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object InvokeOnControl(object f, object i)
        {
            return ((Control)f).Invoke((Delegate)i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsControlVisible(object f)
        {
            return ((Control)f).Visible;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlVisible(object f, bool i)
        {
            ((Control)f).Visible = i;
        }

        /// <summary>
        /// Reads the same Visible property as IsControlVisible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsControlShown(object f)
        {
            return ((Control)f).Visible;
        }

        /// <summary>
        /// Comparison is ordinal and case-sensitive. Two nulls are equal, and null is not equal to
        /// "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AreStringsEqual(object f, object i)
        {
            return (string)f == (string)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object f)
        {
            return Directory.Exists((string)f);
        }

        /// <summary>
        /// Creates every missing parent directory along the path. It does not fail when the
        /// directory already exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateDirectory(object f)
        {
            return Directory.CreateDirectory((string)f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSpecialFolderPath(System.Environment.SpecialFolder f)
        {
            return Environment.GetFolderPath(f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDropDownItems(object f)
        {
            return ((ToolStripDropDownItem)f).DropDownItems;
        }

        /// <summary>
        /// Creates a new item with the given text in the collection and returns that item, so the
        /// caller can attach a click handler or tag to it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AddDropDownItemText(object f, object i)
        {
            return ((ToolStripItemCollection)f).Add((string)i);
        }

        /// <summary>
        /// An index outside the collection throws ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDropDownItemAt(object f, int i)
        {
            return ((ToolStripItemCollection)f)[i];
        }

        /// <summary>
        /// As with timers, each call adds another subscription to the item's Click event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddItemClickHandler(object f, object i)
        {
            ((ToolStripItem)f).Click += (EventHandler)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemTag(object f, object i)
        {
            ((ToolStripItem)f).Tag = i;
        }

        /// <summary>
        /// The argument must implement ICollection of string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetStringCount(object f)
        {
            return ((ICollection<string>)f).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentThread()
        {
            return Thread.CurrentThread;
        }

        /// <summary>
        /// Reads the UI culture of the given thread. GetCultureName then yields names such as
        /// "en-US", or "" for the invariant culture.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetThreadUICulture(object f)
        {
            return ((Thread)f).CurrentUICulture;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCultureName(object f)
        {
            return ((CultureInfo)f).Name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetItemTag(object f)
        {
            return ((ToolStripItem)f).Tag;
        }

        /// <summary>
        /// Counts the elements in a layout ArrangedElementCollection, such as a control's child
        /// collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetArrangedElementCount(object f)
        {
            return ((ArrangedElementCollection)f).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetMenuItemChecked(object f, bool i)
        {
            ((ToolStripMenuItem)f).Checked = i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetControlHeight(object f)
        {
            return ((Control)f).Height;
        }

        /// <summary>
        /// Parsing uses the current culture. Null throws ArgumentNullException, non-numeric text
        /// throws FormatException, and values beyond the int range throw OverflowException. For
        /// example, "42" gives 42.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ParseInt(object f)
        {
            return int.Parse((string)f);
        }

        /// <summary>
        /// Each argument is turned into text through its ToString, and a null argument counts as
        /// empty. For example, 5 and "px" give "5px".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object f, object i)
        {
            return string.Concat(f, i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSelectedComboItem(object f)
        {
            return ((ComboBox)f).SelectedItem;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Windows.Forms.FormWindowState GetWindowState(object f)
        {
            return ((Form)f).WindowState;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWindowState(object f, System.Windows.Forms.FormWindowState i)
        {
            ((Form)f).WindowState = i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPrimaryScreen()
        {
            return Screen.PrimaryScreen;
        }

        /// <summary>
        /// Bounds covers the whole screen, including the taskbar area.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Drawing.Rectangle GetScreenBounds(object f)
        {
            return ((Screen)f).Bounds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetControlWidth(object f)
        {
            return ((Control)f).Width;
        }

        /// <summary>
        /// Moves the control into the new parent's child controls. Passing null detaches it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlParent(object f, object i)
        {
            ((Control)f).Parent = (Control)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlText(object f, object i)
        {
            ((Control)f).Text = (string)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetLabelTabStop(object f, bool i)
        {
            ((Label)f).TabStop = i;
        }

        /// <summary>
        /// Resolves a runtime type handle back into its Type object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle f)
        {
            return Type.GetTypeFromHandle(f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object f)
        {
            return ((MemberInfo)f).Name;
        }

        /// <summary>
        /// Reading Handle forces the native window to be created if it does not exist yet.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static IntPtr GetControlHandle(object f)
        {
            return ((Control)f).Handle;
        }

        /// <summary>
        /// On a 64-bit process, a handle value outside the 32-bit range throws OverflowException.
        /// IntToHandle below widens in the other direction without loss.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int HandleToInt(IntPtr f)
        {
            return (int)f;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static IntPtr IntToHandle(int f)
        {
            return (IntPtr)f;
        }

        /// <summary>
        /// Passes its argument unchanged to MediaDownloader.DownloadHelpers.LoadResourceBitmap and
        /// returns the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ResolveObject(object f)
        {
            return MediaDownloader.DownloadHelpers.LoadResourceBitmap(f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxImage(object f, object i)
        {
            ((PictureBox)f).Image = (Image)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetToolStripItems(object f)
        {
            return ((ToolStrip)f).Items;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveToolStripItem(object f, object i)
        {
            ((ToolStripItemCollection)f).Remove((ToolStripItem)i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemImage(object f, object i)
        {
            ((ToolStripItem)f).Image = (Image)i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToCharArray2(object f)
        {
            return ((string)f).ToCharArray();
        }

        /// <summary>
        /// The option decides whether empty pieces are kept. Splitting "a,,b" on "," gives three
        /// pieces with None, and two pieces, "a" and "b", with RemoveEmptyEntries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SplitText(object f, object i, System.StringSplitOptions l)
        {
            return ((string)f).Split((string[])i, l);
        }

        /// <summary>
        /// Returns the zero-based index at which the item was added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int AddToolStripItem(object f, object i)
        {
            return ((ToolStripItemCollection)f).Add((ToolStripItem)i);
        }

        /// <summary>
        /// Returns false once the enumerator has moved past the last element. Its Current value
        /// must not be read after that.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool MoveNextEnumerator(object f)
        {
            return ((IEnumerator)f).MoveNext();
        }

        /// <summary>
        /// Returns the started Process. It returns null when no new process was created for the
        /// path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object StartProcessByPath(object f)
        {
            return Process.Start((string)f);
        }

        /// <summary>
        /// An index of -1 means nothing is selected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetListSelectedIndex(object f)
        {
            return ((ListControl)f).SelectedIndex;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetComboItems(object f)
        {
            return ((ComboBox)f).Items;
        }

        /// <summary>
        /// Removing all items also clears the selection, so SelectedIndex becomes -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearComboItems(object f)
        {
            ((ComboBox.ObjectCollection)f).Clear();
        }

        /// <summary>
        /// These helpers read fixed text properties from the Strings resource class, used for the
        /// detection and download choices in the combo boxes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDetectAllText()
        {
            return Strings.DetectAll;
        }

        /// <summary>
        /// Returns the index the new item was given in the combo box's item collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int AddComboItem(object f, object i)
        {
            return ((ComboBox.ObjectCollection)f).Add(i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDetectOnlyPicturesText()
        {
            return Strings.DetectOnlyPictures;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDetectOnlyVideosText()
        {
            return Strings.DetectOnlyVideos;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetComboItemCount(object f)
        {
            return ((ComboBox.ObjectCollection)f).Count;
        }

        /// <summary>
        /// Setting -1 clears the selection. Values below -1, or at or beyond the item count, throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetListSelectedIndex(object f, int i)
        {
            ((ListControl)f).SelectedIndex = i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDownloadOnlyText()
        {
            return Strings.DownloadOnly;
        }

        /// <summary>
        /// The argument must implement ICollection of Preset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetPresetCount(object f)
        {
            return ((ICollection<Preset>)f).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetComboItemAt(object f, int i)
        {
            return ((ComboBox.ObjectCollection)f)[i];
        }

        /// <summary>
        /// Acquires the object's lock and blocks until it is free. The same thread must later call
        /// Monitor.Exit on the same object. A null argument throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnterMonitor(object f)
        {
            Monitor.Enter(f);
        }

        /// <summary>
        /// Enumerates the collection's inner list. Changing the collection while the enumeration is
        /// still in use makes the next MoveNext throw InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCollectionEnumerator(object f)
        {
            return ((CollectionBase)f).GetEnumerator();
        }
    }
}
