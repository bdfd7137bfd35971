/*
 * Shows the download history in a window beside the main form, newest items first, with a date
 * heading painted at the first item of each day. ShowHistory receives the shared history list and
 * the properties provider, sorts the list in place and hands it to the list view. The search box,
 * the context menu and the per-row buttons then filter the list, re-download items, remove them,
 * clear them or export them. Removal edits both the view and the shared list, and it keeps the
 * removed items in ItemsToRemove for the owner. Closing only hides the form and saves its height
 * and location in the provider, which Shown reads back, so ShowHistory must have set the provider
 * before the form is shown or closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
using MediaDownloader;
using DliItemSorting;

namespace FreeAllDownload
{
    /// <summary>
    /// The form used for displaying history items.
    /// </summary>
    public class HistoryForm : LocalizableForm
    {
        #region Form's member variables

        // reference to Main
        private System.Windows.Forms.Form m_Main;

        // history actions
        private VoidStringDelegate m_RedownloadActionClick;
        /// <summary>
        /// Raised by the Export menu item and subscribed through the ExportHistory event.
        /// </summary>
        private VoidDelegate m_ExportHistory;
        /// <summary>
        /// Raised by both the Clear menu item and the limited-view link, before the view is
        /// emptied.
        /// </summary>
        private VoidDelegate m_ClearHistory;

        // items
        private IList<DliItem> m_HistoryItems;
        /// <summary>
        /// RemoveItems replaces this list rather than filling it, so it always holds the items of
        /// the latest removal.
        /// </summary>
        private IList<DliItem> m_ItemsToRemove;
        /// <summary>
        /// True only while the title-matching loop in StartItemSearching runs. A new search started
        /// meanwhile sets m_bStopItemSearching, which makes that loop break early. Both flags are
        /// reset at the end of the search.
        /// </summary>
        private bool m_bInItemSearching;
        private bool m_bStopItemSearching;

        // properties provider
        private PropsProvider m_PropsProvider;

        // form's controls
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The list shown on screen. After a search its Items can be a filtered subset of
        /// m_HistoryItems.
        /// </summary>
        private Dl2View m_DL2View;
        private ContextMenuStrip m_ContextMenu;
        private ToolStripMenuItem m_ReDownloadSelectedMenuItem;
        private ToolStripSeparator m_MenuSeparator1;
        private ToolStripMenuItem m_RemoveMenuItem;
        private ToolStripMenuItem m_ClearMenuItem;
        private Label m_TopLineLabel;
        private Panel m_HeaderPanel;
        /// <summary>
        /// Clicking this link clears the history the same way as the Clear menu item.
        /// AutoResizeItems keeps it right-aligned.
        /// </summary>
        private LinkLabel m_LimitedViewLink;
        private Label m_HeaderLabel;
        private SearchTextBox m_SearchTextBox;
        private ToolStripSeparator m_MenuSeparator2;
        private ToolStripMenuItem m_ExportMenuItem;

        #endregion //Form's member variables

        #region Form's constructor

        /// <summary>
        /// Creates the form for the given main window, which it opens beside.
        /// </summary>
        public HistoryForm(System.Windows.Forms.Form main)
        {
            // Must run first, because it creates every control that the fields below and the
            // handlers use.
            InitializeComponent();
            m_Main = main;
            m_ItemsToRemove = new List<DliItem>();
        }

        #endregion //Form's constructor

        #region Form's properties

        /// <summary>
        /// Gets event, which will be raised when user clicks on item button for redownloading url.
        /// </summary>
        public event VoidStringDelegate RedownloadActionClick
        {
            add
            {
                // Delegates are combined into one multicast field, which the re-download menu
                // handler invokes once per selected item.
                m_RedownloadActionClick += value;
            }
            remove
            {
                m_RedownloadActionClick -= value;
            }
        }

        /// <summary>
        /// Gets event, which will be raised when user clicks on Export item in menu.
        /// </summary>
        public event VoidDelegate ExportHistory
        {
            add
            {
                m_ExportHistory += value;
            }
            remove
            {
                m_ExportHistory -= value;
            }
        }

        /// <summary>
        /// Gets event, which will be raised when user clicks on Clear item in menu.
        /// </summary>
        public event VoidDelegate ClearHistory
        {
            add
            {
                m_ClearHistory += value;
            }
            remove
            {
                m_ClearHistory -= value;
            }
        }

        /// <summary>
        /// Gets items, which form shows.
        /// </summary>
        public IList<DliItem> HistoryItems
        {
            get
            {
                return m_HistoryItems;
            }
        }

        /// <summary>
        /// Gets items, which form has just removed.
        /// </summary>
        public IList<DliItem> ItemsToRemove
        {
            get
            {
                return m_ItemsToRemove;
            }
        }

        #endregion //Form's properties

        #region Form's overrides

        /// <summary>
        /// Limits the maximized size, position and track size of the form
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The Win32 message that asks a window for its maximized and drag-size limits.
            const int WM_GETMINMAXINFO = 0x0024;

            switch (m.Msg)
            {
                case WM_GETMINMAXINFO:
                    // The message is not passed to base, so the limits written into the structure
                    // are the ones Windows applies.
                    WmGetMinMaxInfo(m.HWnd, m.LParam);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        // to limit the maximized size, position and track size of the form
        private static void WmGetMinMaxInfo(IntPtr hWnd, IntPtr lParam)
        {
            const uint MONITOR_DEFAULTTONEAREST = 2;

            // Copies the MINMAXINFO structure out of lParam. It is edited and then copied back at
            // the end.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // If no monitor is found, the structure is written back unchanged.
            IntPtr monitor = WinApiGraphics.MonitorFromWindow(hWnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != System.IntPtr.Zero)
            {
                WinApiGraphics.MONITORINFO monitorInfo = new WinApiGraphics.MONITORINFO();
                WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);
                mmi.ptMaxPosition.X = Main.MaximizedModeLeft;
                mmi.ptMaxPosition.Y = 0;
                mmi.ptMaxSize.X = Main.MaximizedModeMaxWidth;
                System.Drawing.Rectangle rWA = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                // The height comes from the primary screen minus 36 pixels, so a 1080-pixel screen
                // gives a maximized height of 1044.
                mmi.ptMaxSize.Y = rWA.Height - 36;
                // The minimum and maximum track widths are equal, so dragging cannot change the
                // width. Height is limited to between 385 and 1280 pixels.
                mmi.ptMaxTrackSize = new POINT(Main.MaximizedModeMaxWidth, 1280);
                mmi.ptMinTrackSize = new POINT(Main.MaximizedModeMaxWidth, 385);
            }
            // Writes the edited copy back to the caller's buffer, freeing the old contents first.
            Marshal.StructureToPtr(mmi, lParam, true);
        }        

        #endregion //Form's overrides

        #region Form's public methods

        /// <summary>
        /// Recognizes new value of the history form.
        /// </summary>
        /// <param name="historyItems">history items.</param>
        /// <param name="provider">properties provider.</param>
        public void ShowHistory(IList<DliItem> historyItems, PropsProvider provider)
        {
            // The provider is stored before the empty check, so later handlers still have it when
            // nothing is shown.
            m_PropsProvider = provider;
            m_HistoryItems = historyItems;
            // The view is cleared first, so empty input leaves a blank view and the form is not
            // shown.
            m_DL2View.Items.Clear();
            if (m_HistoryItems == null || m_HistoryItems.Count == 0)
            {
                return;
            }
            
            // Sorts the caller's list in place, so the owner sees the new order too.
            SortItemsFromLastToOldest(historyItems);
            m_DL2View.SetItems(historyItems);
            // Places the form 50 pixels right of and 120 pixels below the main window's corner,
            // e.g. a main window at (100, 100) gives (150, 220). HistoryForm_Shown may then move
            // it to the saved location.
            this.Location = new System.Drawing.Point(m_Main.Left + 50, m_Main.Top + 120);
            // Starts at the minimum height; HistoryForm_Shown applies the saved height afterwards.
            this.Height = this.MinimumSize.Height;
            AutoResizeItems();
            this.Show(m_Main);
        }

        #endregion //Form's public methods

        #region Form's private methods

        // to get items except errors        
        private IList<DliItem> GetCompletedItems(IList<DliItem> historyItems)
        {
            // Builds a new list holding only Completed items in their original order. The input is
            // left unchanged.
            IList<DliItem> completedItems = new List<DliItem>();
            foreach (var item in historyItems)
            {
                if (item.State == DliItem.ItemState.Completed)
                {
                    completedItems.Add(item);
                }
            }
            return completedItems;
        }

        // to sort history items so that youngest items appear at the top        
        private void SortItemsFromLastToOldest(IList<DliItem> historyItems)
        {
            // Also guards historyItems[0] below from an empty list.
            if (historyItems == null || historyItems.Count < 1)
            {
                return;
            }
			DliItemComparer comparer = new DliItemComparer();
			comparer.SetSortOrder(System.Windows.Forms.SortOrder.Descending);
			comparer.SetSortType(MediaFormatHelper.SortType.ByDownloadDate);
            (historyItems as List<DliItem>).Sort(comparer);

            // Every item's UserData must be a DliItemInfo, or the date reads below fail.
            DateTime prevDownloadDate = (historyItems[0].UserData as DliItemInfo).DownloadDate;
            foreach (var item in historyItems)
            {
                DateTime downloadDate = (item.UserData as DliItemInfo).DownloadDate;
                (item.UserData as DliItemInfo).DownloadDateShouldBePainted = historyItems.IndexOf(item) == 0
                    || prevDownloadDate.Date != downloadDate.Date;
                prevDownloadDate = downloadDate;
            }
        }

        #endregion //Form's private methods

        #region Form's private handlers

        // to search items by the search text and return focus to the search box
        private void m_SearchTextBox_GotFocus(object sender, EventArgs e)
        {
            // Filters the view by the current text, then gives focus back to the search box.
            StartItemSearching();
            m_SearchTextBox.Focus();
        }

        // when user clicks on "Clear history" menu item
        private void m_ClearMenuItem_Click(object sender, EventArgs e)
        {
            // The owner is told first, then only the view is emptied; m_HistoryItems itself is not
            // cleared here.
            if (m_ClearHistory != null)
            {
                m_ClearHistory();
            }
            // Hides the view, changes it, shows it and refreshes it, the same sequence RemoveItems
            // and the search use.
            m_DL2View.ShowItems(false);
            m_DL2View.Items.Clear();
            m_DL2View.ShowItems(true);
            m_DL2View.Refresh(true);
        }

        // when user clicks on "Re-download Selected" menu item
        private void m_ReDownloadSelectedMenuItem_Click(object sender, EventArgs e)
        {
            foreach (DliItem item in m_DL2View.SelectedItems)
            {
                if (m_RedownloadActionClick != null)
                {
                    // Only the URL is passed, so the owner decides how each item is downloaded
                    // again.
                    m_RedownloadActionClick(item.Url);
                }
            }
        }

        // when user clicks on "Delete Selected" of item menu
        private void m_RemoveMenuItem_Click(object sender, EventArgs e)
        {
			// Copies the selection first, so the removal loop does not walk the view's selection
			// while removing from the view.
			IList<DliItem> itemsToRemove = new List<DliItem>();
            foreach (var item in m_DL2View.SelectedItems)
            {
                itemsToRemove.Add(item);
            }
            RemoveItems(itemsToRemove);
        }

        // when user clicks on "Export history..." menu item
        private void m_ExportMenuItem_Click(object sender, EventArgs e)
        {
            m_ExportHistory?.Invoke();
        }

        // to remove the given items, or all shown items if none are given, from the history
        private void RemoveItems(IList<DliItem> itemsToRemove)
        {
            // The earlier removal list is emptied; any reference the owner still holds to it sees
            // that change.
            m_ItemsToRemove.Clear();
            // Null means remove everything the view currently shows, which after a search is only
            // the matches.
            if (itemsToRemove == null)
            {
                itemsToRemove = new List<DliItem>();
                foreach (var item in m_DL2View.Items)
                {
                    itemsToRemove.Add(item);
                }
            }
            m_ItemsToRemove = itemsToRemove;
            int focusIndex = -1;
            // Set only when more than one item is removed: the view index of the last item
            // removed. For example, removing indices 2, 3 and 4 of 6 gives 4. Three items remain,
            // so the clamp below selects index 2.
            if (itemsToRemove.Count > 1)
            {
                focusIndex = m_DL2View.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);
            }
            m_DL2View.ShowItems(false);
            foreach (var item in itemsToRemove)
            {
                m_DL2View.Items.Remove(item, true);
                m_HistoryItems.Remove(item);
                // Artwork files are deleted only when the SaveCover property is false.
                if (m_PropsProvider.getBool(Main.PropertyNames.SaveCover.ToString()) == false) // Delete cover image that was saved in downloading stage
                {
                    DownloadHelpers.DeleteItemArtworkFiles(item);
                }
            }
            // The view is rebuilt from the full history, so date headings are recomputed in case a
            // removed item was the first of its day. After removing during a search, the whole
            // history is shown again.
            SortItemsFromLastToOldest(m_HistoryItems);
            m_DL2View.SetItems(m_HistoryItems);
            m_DL2View.ShowItems(true);
            m_DL2View.Refresh(true);
            // A valid focused row in the focused view takes priority over the computed focusIndex.
            if (m_DL2View.Focused && m_DL2View.FocusedIndex >= 0)
            {
                m_DL2View.SelectItem(m_DL2View.Items[m_DL2View.FocusedIndex]); // selecting focus after deleting the item
            }
            else if (m_DL2View.Items.Count != 0 && focusIndex >= 0)
            {
                if (focusIndex >= m_DL2View.Items.Count)
                {
                    focusIndex = m_DL2View.Items.Count - 1;// if last element focused, decay focus by 1
                }
                m_DL2View.SelectItem(m_DL2View.Items[focusIndex]); // selecting new focus after deleting elements from the end  
            }
        }

        // when user performs some action on the Dl2View item (button clicked, double clicked etc.)
        private void m_DL2View_RowAction(object sender, Dl2View.RowActionEventArgs e)
        {
            switch (e.ActionType)
            {
                case ListItemActionType.PlayButtonClicked:
                    // Playing is offered only for single items, whose output file is opened
                    // maximized.
                    if (!e.Item.IsMultiItem)
                    {
                        string fileName = (e.Item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
                        DownloadHelpers.StartProcessMaximized(fileName);
                    }
                    break;
                case ListItemActionType.OutputFolderButtonClicked:
                    DliItemInfo info;
                    // The folder is opened only when the item carries its info.
                    if (DownloadHelpers.TryGetItemInfo(e.Item, out info))
                    {
                        FileUtils.OpenContainingFolder(info.OutputFileNameAfterDownloading);
                    }
                    break;
                case ListItemActionType.RemoveButtonClicked:
                    RemoveItems(new List<DliItem>() { e.Item });
                    break;
                default:
                    break;
            }
        }

        // when the size of the form is changed
        private void m_HistoryForm_Resize(object sender, EventArgs e)
        {
            // Skipped while minimized, so the list is not sized to the minimized client area.
            if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
            {
                return;
            }
            // Stretches the list from its top edge to the bottom of the client area.
            m_DL2View.Height = this.ClientSize.Height - m_DL2View.Top;
            m_DL2View.Refresh();
        }        

        // to show only the items whose title contains the search text
        private void StartItemSearching()
        {
            if (m_bInItemSearching)
            {
                m_bStopItemSearching = true;
            }
            lock (m_SearchTextBox)
            {
                List<DliItem> foundItems = new List<DliItem>();
                m_bInItemSearching = true;
                foreach (DliItem item in m_HistoryItems)
                {
                    // A case-insensitive substring match. Empty search text matches every title,
                    // because IndexOf of an empty string returns 0.
                    if (item.Title.ToLower().IndexOf(m_SearchTextBox.Text.ToLower()) >= 0)
                    {
                        foundItems.Add(item);
                    }
                    // Checked after the add, so the current match is kept before the loop stops.
                    if (m_bStopItemSearching)
                    {
                        break;
                    }
                }
                m_DL2View.ShowItems(false);
                // The found items sit in a new list, so sorting them leaves m_HistoryItems
                // untouched.
                SortItemsFromLastToOldest(foundItems);
                m_DL2View.SetItems(foundItems);
                m_DL2View.ShowItems(true);
                m_DL2View.Refresh(true);
                m_bInItemSearching = false;
                m_bStopItemSearching = false;
            }
        }

        // by mouse click on the link, clearing the history
        private void m_LimitedViewLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (m_ClearHistory != null)
            {
                m_ClearHistory();
            }
            m_DL2View.ShowItems(false);
            m_DL2View.Items.Clear();
            m_DL2View.ShowItems(true);
            m_DL2View.Refresh(true);
        }

        // to open the output folder, or the videos folder if the output folder does not exist
        private void m_OutputPathLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Falls back to the user's videos folder when the configured output folder does not
            // exist.
            string folderPath = m_PropsProvider.getString(Defs.PN.OutputFolder.ToString());
            ProcessStartInfo startInfo;
            if (Directory.Exists(folderPath))
            {
                startInfo = new ProcessStartInfo(folderPath);
            }
            else
            {
                folderPath = FileUtils.GetMyVideoFolderPath();
                startInfo = new ProcessStartInfo(folderPath);
            }
            Process.Start(startInfo);
        }

        // pressing escape button closes the form
        private void HistoryForm_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so the form sees Escape even when a child
            // control has focus.
            if (e.KeyCode == Keys.Escape)
            {
                // Close raises FormClosing, which hides the form instead of destroying it.
                Close();
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        // to save the size and location of the history form and hide it instead of closing
        private void HistoryForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_PropsProvider.set(Main.PropertyNames.HistoryFormHeight.ToString(), Height);
            // Stores Left and Top as one string, which HistoryForm_Shown parses back with
            // ParseSizeString.
            m_PropsProvider.set(Main.PropertyNames.HistoryFormLocation.ToString(), string.Format(StringTable.StringResources2.GetString(65642), Left, Top));
            // Cancelling keeps the form object alive, so ShowHistory can show it again.
            e.Cancel = true;
            this.Hide();
        }

        // to refresh the item selection on mouse move above the context menu
        private void m_ContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Selects the row under the cursor, so the menu actions apply to the row that was
            // right-clicked.
            m_DL2View.SelectItemAtPoint(WinApi.GetCursorPos());
        }

        // to anchor and auto resize the Limited View link to the size of the history form content       
        private void AutoResizeItems()
        {
            // Keeps the link 20 pixels from the right edge, e.g. a 600-pixel client and a
            // 120-pixel link give Left 460.
            m_LimitedViewLink.Left = this.ClientSize.Width - m_LimitedViewLink.Width - 20;
        }

        // to apply the current UI culture to the list and re-anchor the link
        public override void SetCulture(string culture)
        {
            // Passes the current thread's UI culture name to the list, then re-anchors the link,
            // whose width may have changed.
            m_DL2View.OnCultureChanged(Thread.CurrentThread.CurrentUICulture.Name);
            AutoResizeItems();
        }

        // to dispose the form's components
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #endregion //Form's private methods

        #region Initialization

        // to restore the saved size and location of the form when it is shown
        private void HistoryForm_Shown(object sender, EventArgs e)
        {
            int savedHeight = m_PropsProvider.getInt(Main.PropertyNames.HistoryFormHeight.ToString());
            // A stored height at or below the minimum, such as 0, gives the minimum height.
            if (savedHeight <= this.MinimumSize.Height)
            {
                this.Height = this.MinimumSize.Height;
            }
            else
            {
                this.Height = savedHeight;
            }
            // Resizes the list to the new height, as the Resize handler does.
            m_DL2View.Height = this.ClientSize.Height - m_DL2View.Top;

            int left = 0, top = 0;
            FormattingFunctions.ParseSizeString(m_PropsProvider.getString(Main.PropertyNames.HistoryFormLocation.ToString()), ref left, ref top);
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // Only the top-left corner is checked against the primary screen. If it falls outside,
            // the form uses the same offsets from the main window as ShowHistory.
            if (screen.Contains(new Point(left, top)) == false)
            {
                left = this.m_Main.Left + 50;
                top = this.m_Main.Top + 120;
            }
            this.Location = new Point(left, top);

            if (m_DL2View.Items.Count != 0)
            {
                // Selects the first, newest item so the keyboard has a starting row.
                m_DL2View.SelectItem(m_DL2View.Items[0]);
            }
            m_DL2View.Refresh();
        }

        /// <summary>
        /// Creates the controls, applies their resources and wires every handler. Control names and
        /// resource keys are read from StringTable.StringResources2.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryForm));
            this.m_ContextMenu = new ContextMenuStrip(this.components);
            this.m_ReDownloadSelectedMenuItem = new ToolStripMenuItem();
            this.m_MenuSeparator1 = new ToolStripSeparator();
            this.m_RemoveMenuItem = new ToolStripMenuItem();
            this.m_ClearMenuItem = new ToolStripMenuItem();
            this.m_MenuSeparator2 = new ToolStripSeparator();
            this.m_ExportMenuItem = new ToolStripMenuItem();
            this.m_TopLineLabel = new Label();
            this.m_HeaderPanel = new Panel();
            this.m_HeaderLabel = new Label();
            this.m_LimitedViewLink = new LinkLabel();
            this.m_DL2View = new Dl2View();
            this.m_SearchTextBox = new SearchTextBox();
            this.m_ContextMenu.SuspendLayout();
            this.m_HeaderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ContextMenu
            // 
            resources.ApplyResources(this.m_ContextMenu, StringTable.StringResources2.GetString(65660));
            this.m_ContextMenu.Items.AddRange(new ToolStripItem[] {
                this.m_ReDownloadSelectedMenuItem,
                this.m_MenuSeparator1,
                this.m_RemoveMenuItem,
                this.m_ClearMenuItem,
                this.m_MenuSeparator2,
                this.m_ExportMenuItem});
            this.m_ContextMenu.Name = StringTable.StringResources2.GetString(65678);
            this.m_ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.m_ContextMenu_Opening);
            // 
            // m_ReDownloadSelectedMenuItem
            // 
            resources.ApplyResources(this.m_ReDownloadSelectedMenuItem, StringTable.StringResources2.GetString(65696));
            this.m_ReDownloadSelectedMenuItem.Name = StringTable.StringResources2.GetString(65726);
            this.m_ReDownloadSelectedMenuItem.Click += new EventHandler(this.m_ReDownloadSelectedMenuItem_Click);
            // 
            // m_MenuSeparator1
            // 
            resources.ApplyResources(this.m_MenuSeparator1, StringTable.StringResources2.GetString(65756));
            this.m_MenuSeparator1.Name = StringTable.StringResources2.GetString(65798);
            // 
            // m_RemoveMenuItem
            // 
            resources.ApplyResources(this.m_RemoveMenuItem, StringTable.StringResources2.GetString(65840));
            this.m_RemoveMenuItem.Name = StringTable.StringResources2.GetString(65862);
            this.m_RemoveMenuItem.Click += new EventHandler(this.m_RemoveMenuItem_Click);
            // 
            // m_ClearMenuItem
            // 
            resources.ApplyResources(this.m_ClearMenuItem, StringTable.StringResources2.GetString(65884));
            this.m_ClearMenuItem.Name = StringTable.StringResources2.GetString(65912);
            this.m_ClearMenuItem.Click += new EventHandler(this.m_ClearMenuItem_Click);
            // 
            // m_MenuSeparator2
            // 
            resources.ApplyResources(this.m_MenuSeparator2, StringTable.StringResources2.GetString(65940));
            this.m_MenuSeparator2.Name = StringTable.StringResources2.GetString(65982);
            // 
            // m_ExportMenuItem
            // 
            resources.ApplyResources(this.m_ExportMenuItem, StringTable.StringResources2.GetString(66024));
            this.m_ExportMenuItem.Name = StringTable.StringResources2.GetString(66060);
            this.m_ExportMenuItem.Click += new EventHandler(this.m_ExportMenuItem_Click);
            // 
            // m_TopLineLabel
            // 
            resources.ApplyResources(this.m_TopLineLabel, StringTable.StringResources2.GetString(66096));
            this.m_TopLineLabel.BackColor = Color.FromArgb(156, 194, 239);
            this.m_TopLineLabel.Name = StringTable.StringResources2.GetString(66124);
            // 
            // m_HeaderPanel
            // 
            resources.ApplyResources(this.m_HeaderPanel, StringTable.StringResources2.GetString(66152));
            this.m_HeaderPanel.BackColor = Color.FromArgb(235, 239, 249);
            this.m_HeaderPanel.Controls.Add(this.m_HeaderLabel);
            this.m_HeaderPanel.Name = StringTable.StringResources2.GetString(66168);
            // 
            // m_HeaderLabel
            // 
            resources.ApplyResources(this.m_HeaderLabel, StringTable.StringResources2.GetString(66184));
            this.m_HeaderLabel.Name = StringTable.StringResources2.GetString(66212);
            // 
            // m_LimitedViewLink
            // 
            resources.ApplyResources(this.m_LimitedViewLink, StringTable.StringResources2.GetString(66240));
            this.m_LimitedViewLink.ActiveLinkColor = Color.FromArgb(17, 88, 206);
            this.m_LimitedViewLink.BackColor = Color.FromArgb(0, 0, 0, 0);
            this.m_LimitedViewLink.LinkColor = Color.FromArgb(17, 88, 206);
            this.m_LimitedViewLink.Name = StringTable.StringResources2.GetString(66282);
            this.m_LimitedViewLink.TabStop = true;
            this.m_LimitedViewLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_LimitedViewLink_LinkClicked);
            // 
            // m_DL2View
            // 
            resources.ApplyResources(this.m_DL2View, StringTable.StringResources2.GetString(66324));
            this.m_DL2View.BackColor = SystemColors.Window;
            this.m_DL2View.Blind = false;
            this.m_DL2View.CheckingMode = false;
            this.m_DL2View.ContextMenuStrip = this.m_ContextMenu;
            this.m_DL2View.DisplayProgressInStatus = true;
            this.m_DL2View.HistoryMode = false;
            this.m_DL2View.ItemBackgroundImage = null;
            this.m_DL2View.Name = StringTable.StringResources2.GetString(66350);
            this.m_DL2View.Position = 0f;
            this.m_DL2View.RefreshUpdateOnItemCountChanged = true;
            this.m_DL2View.TabStop = false;
            this.m_DL2View.RowAction += new EventHandler<Dl2View.RowActionEventArgs>(this.m_DL2View_RowAction);
            // 
            // m_SearchTextBox
            // 
            resources.ApplyResources(this.m_SearchTextBox, StringTable.StringResources2.GetString(66376));
            this.m_SearchTextBox.BackColor = Color.White;
            this.m_SearchTextBox.Name = StringTable.StringResources2.GetString(66398);
            // 
            // HistoryForm
            // 
            resources.ApplyResources(this, StringTable.StringResources2.GetString(66420));
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.Controls.Add(this.m_LimitedViewLink);
            this.Controls.Add(this.m_HeaderPanel);
            this.Controls.Add(this.m_TopLineLabel);
            this.Controls.Add(this.m_DL2View);
            this.Controls.Add(this.m_SearchTextBox);
            this.KeyPreview = true;
            this.Name = StringTable.StringResources2.GetString(66434);
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.HistoryForm_FormClosing);
            this.Shown += new EventHandler(this.HistoryForm_Shown);
            this.KeyUp += new KeyEventHandler(this.HistoryForm_KeyUp);
            this.Resize += new EventHandler(this.m_HistoryForm_Resize);
            this.m_ContextMenu.ResumeLayout(false);
            this.m_HeaderPanel.ResumeLayout(false);
            this.m_HeaderPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        #endregion //Initialization
    }
}
