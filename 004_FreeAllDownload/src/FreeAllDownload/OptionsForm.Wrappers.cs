/*
 * Thin static adapters that take loosely typed object arguments, cast each one to a concrete
 * WinForms, threading, IO, process or resource type, and forward a single member access or call.
 * The form's other code uses them to read and change controls, handle events, start processes and
 * threads, and fetch localized strings, with no state kept here beyond what the framework objects
 * already hold. Some helpers are meant to be used in sequence: links are fetched, cleared and then
 * added; a folder dialog's path is set, the dialog is shown and the path is read back; list items
 * are selected, focused and scrolled into view. Every helper is one statement, so any failure
 * comes straight from the cast or the framework call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;


using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.AppFxApi;

using YTResources = AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        /// <summary>
        /// An argument of the wrong type throws InvalidCastException at the cast, and null passes
        /// the cast but throws NullReferenceException when the member is used; the same holds for
        /// the other casting helpers here.
        /// </summary>
        internal static void SetControlHeight(object control, int height)
        {
            ((Control)control).Height = height;
        }

        /// <summary>
        /// Gives local time; GetTimeDifference subtracts two such values.
        /// </summary>
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Subtraction ignores DateTime.Kind and goes negative when first is earlier; for example,
        /// first 60 hours after second gives 2.12:00:00, with Days 2 and TotalDays 2.5.
        /// </summary>
        internal static TimeSpan GetTimeDifference(DateTime first, DateTime second)
        {
            return first - second;
        }

        /// <summary>
        /// Returns the localized resource typed as object, so the caller has to cast or format it.
        /// </summary>
        internal static object GetLicenseExpiredMessage()
        {
            return CommonData.LicenseHasExpired;
        }

        internal static object GetSubscriptionValidMessage()
        {
            return YTResources.Strings.YourSubscriptionIsValidForDays;
        }

        internal static void SetControlFont(object control, object font)
        {
            ((Control)control).Font = (Font)font;
        }

        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        /// <summary>
        /// Returns the label's live LinkCollection, so ClearLinkLabelLinks and AddLinkLabelLink
        /// change the label itself rather than a copy.
        /// </summary>
        internal static object GetLinkLabelLinks(object linkLabel)
        {
            return ((LinkLabel)linkLabel).Links;
        }

        internal static void ClearLinkLabelLinks(object links)
        {
            ((LinkLabel.LinkCollection)links).Clear();
        }

        /// <summary>
        /// The index must lie from 0 to Length - 1, or IndexOutOfRangeException is thrown.
        /// </summary>
        internal static char GetStringCharAt(object text, int index)
        {
            return ((string)text)[index];
        }

        /// <summary>
        /// Start and length are character offsets into the label's Text; with Text "Buy now", start
        /// 4 and length 3 make "now" clickable, and linkData comes back later through GetLinkData.
        /// </summary>
        internal static object AddLinkLabelLink(object links, int start, int length, object linkData)
        {
            return ((LinkLabel.LinkCollection)links).Add(start, length, linkData);
        }

        internal static object GetCurrentThread()
        {
            return Thread.CurrentThread;
        }

        /// <summary>
        /// Used with GetCurrentThread, this gives the UI culture of the calling thread, which
        /// decides which localized resources are loaded.
        /// </summary>
        internal static object GetThreadUICulture(object thread)
        {
            return ((Thread)thread).CurrentUICulture;
        }

        internal static object GetCultureName(object culture)
        {
            return ((CultureInfo)culture).Name;
        }

        /// <summary>
        /// The one-argument EndsWith compares using the current culture, and a null suffix throws
        /// ArgumentNullException.
        /// </summary>
        internal static bool StringEndsWith(object text, object suffix)
        {
            return ((string)text).EndsWith((string)suffix);
        }

        internal static object GetBuyJustForTemplate()
        {
            return CommonData.BuyJustFor_template;
        }

        /// <summary>
        /// Returns -1 when the character is absent, and passing -1 to the substring helpers throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static int FindCharIndex(object text, char value)
        {
            return ((string)text).IndexOf(value);
        }

        /// <summary>
        /// For "abc:def", FindCharIndex gives 3, GetSubstringRange(text, 0, 3) gives "abc" and
        /// GetSubstringFrom(text, 4) gives "def".
        /// </summary>
        internal static object GetSubstringRange(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }

        /// <summary>
        /// trimChars must be a char[]; a null array makes TrimEnd remove trailing whitespace.
        /// </summary>
        internal static object TrimEndChars(object text, object trimChars)
        {
            return ((string)text).TrimEnd((char[])trimChars);
        }

        internal static object GetSubstringFrom(object text, int start)
        {
            return ((string)text).Substring(start);
        }

        /// <summary>
        /// A Size.Empty result means the control has no maximum size limit.
        /// </summary>
        internal static Size GetControlMaximumSize(object control)
        {
            return ((Control)control).MaximumSize;
        }

        internal static void SelectTabPage(object tabControl, object tabPage)
        {
            ((TabControl)tabControl).SelectTab((TabPage)tabPage);
        }

        internal static object GetSelectedTabPage(object tabControl)
        {
            return ((TabControl)tabControl).SelectedTab;
        }

        /// <summary>
        /// Returns false when the control cannot take focus, for example when it is hidden or
        /// disabled.
        /// </summary>
        internal static bool FocusControl(object control)
        {
            return ((Control)control).Focus();
        }

        /// <summary>
        /// True while Ctrl is held, so checking it together with GetKeyCode detects shortcuts such
        /// as Ctrl+A.
        /// </summary>
        internal static bool IsControlKeyPressed(object keyEventArgs)
        {
            return ((KeyEventArgs)keyEventArgs).Control;
        }

        internal static Keys GetKeyCode(object keyEventArgs)
        {
            return ((KeyEventArgs)keyEventArgs).KeyCode;
        }

        /// <summary>
        /// Returns false instead of throwing when the path is null, invalid or cannot be accessed.
        /// </summary>
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// Process.Start may return null when no new process is started, for example when the shell
        /// hands the request to a process that is already running.
        /// </summary>
        internal static object StartProcess(object startInfo)
        {
            return Process.Start((ProcessStartInfo)startInfo);
        }

        /// <summary>
        /// Setting Cancel to true in a closing or validating handler stops that operation.
        /// </summary>
        internal static void SetCancelEventCancel(object cancelEventArgs, bool cancel)
        {
            ((CancelEventArgs)cancelEventArgs).Cancel = cancel;
        }

        internal static object GetClickedLink(object linkClickedEventArgs)
        {
            return ((LinkLabelLinkClickedEventArgs)linkClickedEventArgs).Link;
        }

        internal static object GetLinkData(object link)
        {
            return ((LinkLabel.Link)link).LinkData;
        }

        /// <summary>
        /// The name is given without its extension, and the result is an empty array when no
        /// process matches.
        /// </summary>
        internal static object FindProcessesByName(object processName)
        {
            return Process.GetProcessesByName((string)processName);
        }

        /// <summary>
        /// IntPtr.Zero means the process has no main window at present.
        /// </summary>
        internal static IntPtr GetMainWindowHandle(object process)
        {
            return ((Process)process).MainWindowHandle;
        }

        internal static object StartProcessByPath(object fileName)
        {
            return Process.Start((string)fileName);
        }

        /// <summary>
        /// Returns a negative number, zero or a positive number; null sorts before any string
        /// without throwing, and ignoreCase compares using the current culture.
        /// </summary>
        internal static int CompareStrings(object first, object second, bool ignoreCase)
        {
            return string.Compare((string)first, (string)second, ignoreCase);
        }

        internal static object GetDirectoryNotWritableMessage()
        {
            return CommonData.DirectoryNotWritable;
        }

        internal static object GetInformationTitle()
        {
            return CommonData.Information;
        }

        /// <summary>
        /// Blocks until the user closes the message box.
        /// </summary>
        internal static DialogResult ShowMessage(object text, object caption)
        {
            return MessageBox.Show((string)text, (string)caption);
        }

        /// <summary>
        /// On a form shown with ShowDialog, setting DialogResult closes the form with that result.
        /// </summary>
        internal static void SetFormDialogResult(object form, DialogResult result)
        {
            ((Form)form).DialogResult = result;
        }

        /// <summary>
        /// Creates any missing parent directories and does nothing if the directory already exists.
        /// </summary>
        internal static object EnsureDirectory(object path)
        {
            return Directory.CreateDirectory((string)path);
        }

        internal static bool GetControlEnabled(object control)
        {
            return ((Control)control).Enabled;
        }

        internal static char GetKeyPressChar(object keyPressEventArgs)
        {
            return ((KeyPressEventArgs)keyPressEventArgs).KeyChar;
        }

        internal static object ToUpperText(object text)
        {
            return ((string)text).ToUpper();
        }

        /// <summary>
        /// Replacing KeyChar inside a KeyPress handler changes the character that is typed, for
        /// example 'a' becomes 'A' when combined with ToUpperText.
        /// </summary>
        internal static void SetKeyPressChar(object keyPressEventArgs, char keyChar)
        {
            ((KeyPressEventArgs)keyPressEventArgs).KeyChar = keyChar;
        }

        internal static object TrimText(object text)
        {
            return ((string)text).Trim();
        }

        internal static object GetSpecialFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        /// <summary>
        /// The thread must have been built with a parameterized start delegate, and starting it a
        /// second time throws ThreadStateException.
        /// </summary>
        internal static void StartThread(object thread, object parameter)
        {
            ((Thread)thread).Start(parameter);
        }

        internal static bool GetControlVisible(object control)
        {
            return ((Control)control).Visible;
        }

        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        /// <summary>
        /// Presets the folder the dialog opens in; after ShowCommonDialog returns OK,
        /// GetFolderBrowserPath reads back the folder the user chose.
        /// </summary>
        internal static void SetFolderBrowserPath(object dialog, object path)
        {
            ((FolderBrowserDialog)dialog).SelectedPath = (string)path;
        }

        internal static DialogResult ShowCommonDialog(object dialog)
        {
            return ((CommonDialog)dialog).ShowDialog();
        }

        internal static object GetFolderBrowserPath(object dialog)
        {
            return ((FolderBrowserDialog)dialog).SelectedPath;
        }

        /// <summary>
        /// The returned collection is live, and its entries are positions in the list's Items,
        /// valid as indexes for GetListViewItemAt.
        /// </summary>
        internal static object GetListViewSelectedIndices(object listView)
        {
            return ((ListView)listView).SelectedIndices;
        }

        internal static int GetSelectedIndexCount(object selectedIndices)
        {
            return ((ListView.SelectedIndexCollection)selectedIndices).Count;
        }

        /// <summary>
        /// The index must be below GetSelectedIndexCount, or an exception is thrown.
        /// </summary>
        internal static int GetSelectedIndexAt(object selectedIndices, int index)
        {
            return ((ListView.SelectedIndexCollection)selectedIndices)[index];
        }

        internal static object GetSelectedIndexEnumerator(object selectedIndices)
        {
            return ((ListView.SelectedIndexCollection)selectedIndices).GetEnumerator();
        }

        internal static object GetListViewItemAt(object items, int index)
        {
            return ((ListView.ListViewItemCollection)items)[index];
        }

        internal static void SetListViewItemAt(object items, int index, object item)
        {
            ((ListView.ListViewItemCollection)items)[index] = (ListViewItem)item;
        }

        internal static void SetListViewItemSelected(object item, bool selected)
        {
            ((ListViewItem)item).Selected = selected;
        }

        internal static void SetListViewItemFocused(object item, bool focused)
        {
            ((ListViewItem)item).Focused = focused;
        }

        /// <summary>
        /// Scrolls the list when needed, usually after the item has been selected and focused so
        /// the user can see it.
        /// </summary>
        internal static void EnsureListViewItemVisible(object item)
        {
            ((ListViewItem)item).EnsureVisible();
        }

        internal static int GetListViewItemCount(object items)
        {
            return ((ListView.ListViewItemCollection)items).Count;
        }

        internal static object GetPreferVideoFormatText()
        {
            return YTResources.Strings.PreferVideoFormat;
        }

        internal static object GetCheckedItem(object itemCheckedEventArgs)
        {
            return ((ItemCheckedEventArgs)itemCheckedEventArgs).Item;
        }

        internal static void SetUseShellExecute(object startInfo, bool useShellExecute)
        {
            ((ProcessStartInfo)startInfo).UseShellExecute = useShellExecute;
        }

        /// <summary>
        /// Layout stays suspended until a matching ResumeLayout call; suspend calls nest, so each
        /// one needs its own resume.
        /// </summary>
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        /// <summary>
        /// Must be matched by EndInit before the component finishes its initialization.
        /// </summary>
        internal static void BeginComponentInit(object component)
        {
            ((ISupportInitialize)component).BeginInit();
        }

        internal static void SuspendContainerLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        internal static object GetToolStripItems(object toolStrip)
        {
            return ((ToolStrip)toolStrip).Items;
        }

        internal static void AddToolStripItems(object items, object newItems)
        {
            ((ToolStripItemCollection)items).AddRange((ToolStripItem[])newItems);
        }

        internal static void SetControlName2(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        /// <summary>
        /// Reads resources named "objectName.Property" for the current UI culture and assigns them
        /// to the matching properties of value.
        /// </summary>
        internal static void ApplyControlResources(object resourceManager, object value, object objectName)
        {
            ((ComponentResourceManager)resourceManager).ApplyResources(value, (string)objectName);
        }

        internal static void SetToolStripItemName(object item, object name)
        {
            ((ToolStripItem)item).Name = (string)name;
        }

        /// <summary>
        /// Each call adds the handler again, so registering it twice makes it run twice per click.
        /// </summary>
        internal static void AddToolStripItemClickHandler(object item, object handler)
        {
            ((ToolStripItem)item).Click += (EventHandler)handler;
        }

        internal static void SetButtonUseVisualStyleBackColor(object button, bool value)
        {
            ((ButtonBase)button).UseVisualStyleBackColor = value;
        }

        internal static void AddControlClickHandler(object control, object handler)
        {
            ((Control)control).Click += (EventHandler)handler;
        }

        /// <summary>
        /// Clicking a button that has a DialogResult closes its modal form with that result.
        /// </summary>
        internal static void SetButtonDialogResult(object button, DialogResult result)
        {
            ((Button)button).DialogResult = result;
        }

        /// <summary>
        /// The color has alpha 255, and each component must lie from 0 to 255 or ArgumentException
        /// is thrown.
        /// </summary>
        internal static Color CreateColorFromRgb(int red, int green, int blue)
        {
            return Color.FromArgb(red, green, blue);
        }

        internal static void SetLinkLabelActiveColor(object linkLabel, Color color)
        {
            ((LinkLabel)linkLabel).ActiveLinkColor = color;
        }

        internal static void SetLinkLabelLinkColor(object linkLabel, Color color)
        {
            ((LinkLabel)linkLabel).LinkColor = color;
        }

        internal static void SetLabelTabStop(object label, bool tabStop)
        {
            ((Label)label).TabStop = tabStop;
        }

        internal static void AddLinkLabelClickedHandler(object linkLabel, object handler)
        {
            ((LinkLabel)linkLabel).LinkClicked += (LinkLabelLinkClickedEventHandler)handler;
        }

        internal static Color GetTransparentColor()
        {
            return Color.Transparent;
        }

        internal static void SetControlForeColor(object control, Color color)
        {
            ((Control)control).ForeColor = color;
        }

        internal static Color GetWhiteColor()
        {
            return Color.White;
        }

        internal static object GetControlChildren2(object control)
        {
            return ((Control)control).Controls;
        }

        internal static void AddControlToCollection(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        internal static void SetTabPageUseVisualStyleBackColor(object tabPage, bool value)
        {
            ((TabPage)tabPage).UseVisualStyleBackColor = value;
        }

        /// <summary>
        /// If the current Value is below the new Minimum, Value is raised to the Minimum.
        /// </summary>
        internal static void SetNumericUpDownMinimum(object numericUpDown, decimal minimum)
        {
            ((NumericUpDown)numericUpDown).Minimum = minimum;
        }

        internal static void SetComboBoxDropDownStyle(object comboBox, ComboBoxStyle style)
        {
            ((ComboBox)comboBox).DropDownStyle = style;
        }

        internal static void SetListControlFormattingEnabled(object listControl, bool value)
        {
            ((ListControl)listControl).FormattingEnabled = value;
        }

        internal static void AddComboBoxSelectedIndexChangedHandler(object comboBox, object handler)
        {
            ((ComboBox)comboBox).SelectedIndexChanged += (EventHandler)handler;
        }

        internal static void SetLinkLabelCompatibleTextRendering(object linkLabel, bool value)
        {
            ((LinkLabel)linkLabel).UseCompatibleTextRendering = value;
        }

        internal static Color GetLightGrayColor()
        {
            return Color.LightGray;
        }

        /// <summary>
        /// Changing the state so that Checked changes raises CheckedChanged, which runs any handler
        /// already attached.
        /// </summary>
        internal static void SetCheckBoxCheckState(object checkBox, CheckState state)
        {
            ((CheckBox)checkBox).CheckState = state;
        }

        internal static void AddCheckBoxCheckedChangedHandler(object checkBox, object handler)
        {
            ((CheckBox)checkBox).CheckedChanged += (EventHandler)handler;
        }

        internal static void SetListViewCheckBoxes(object listView, bool value)
        {
            ((ListView)listView).CheckBoxes = value;
        }

        internal static object GetListViewColumns(object listView)
        {
            return ((ListView)listView).Columns;
        }

        internal static void AddListViewColumns(object columns, object newColumns)
        {
            ((ListView.ColumnHeaderCollection)columns).AddRange((ColumnHeader[])newColumns);
        }

        internal static void SetListViewHeaderStyle(object listView, ColumnHeaderStyle style)
        {
            ((ListView)listView).HeaderStyle = style;
        }

        /// <summary>
        /// Returns null when the resource name is not found.
        /// </summary>
        internal static object GetResourceObject(object resourceManager, object name)
        {
            return ((ResourceManager)resourceManager).GetObject((string)name);
        }

        internal static void AddListViewItems(object items, object newItems)
        {
            ((ListView.ListViewItemCollection)items).AddRange((ListViewItem[])newItems);
        }

        internal static void SetListViewScrollable(object listView, bool value)
        {
            ((ListView)listView).Scrollable = value;
        }

        internal static void SetListViewCompatibleStateImageBehavior(object listView, bool value)
        {
            ((ListView)listView).UseCompatibleStateImageBehavior = value;
        }

        internal static void SetListViewView(object listView, View view)
        {
            ((ListView)listView).View = view;
        }

        /// <summary>
        /// Follows the system color scheme rather than a fixed color.
        /// </summary>
        internal static Color GetControlTextColor()
        {
            return SystemColors.ControlText;
        }

        internal static void AddControlTextChangedHandler(object control, object handler)
        {
            ((Control)control).TextChanged += (EventHandler)handler;
        }

        internal static void SetControlContextMenuStrip(object control, object contextMenuStrip)
        {
            ((Control)control).ContextMenuStrip = (ContextMenuStrip)contextMenuStrip;
        }

        internal static object GetHandCursor()
        {
            return Cursors.Hand;
        }

        internal static void SetControlCursor(object control, object cursor)
        {
            ((Control)control).Cursor = (Cursor)cursor;
        }
    }
}
