/*
 * A playlist window built on a localizable form, whose events store subscribers in private
 * delegate fields. It handles the window-sizing message itself to pin the form's width and limit
 * its height. When the form is shown, it focuses the active list view and starts the refresh
 * timer. On resize, the active view is stretched from its top offset down to the footer label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using DliItemSorting;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		/// <summary>
		/// Static, so the log writers are shared by every instance of the form.
		/// </summary>
		private static ILogWriter logWriter;
        private static ILogWriter fallbackLogWriter;

        /// <summary>
        /// The item whose playlist is shown; HasLargePlaylist reads its VideoCount.
        /// </summary>
        private DliItem currentItem;
        
        private DliItemInfo itemInfo;

		private List<Preset> presetList;
        private IList<Preset> availablePresets;
		private Preset conversionPreset;

        private String currentFilter;

        private DliItemComparer playlistModel;

        private PropsProvider propsProvider;

        private object pendingState;
        private bool isFiltering;
        private bool isDownloading;
        private bool isRefreshing;

        /// <summary>
        /// Static top offset for the active view, used by OnPlaylistResize when controlsEnabled is
        /// false; all instances share it.
        /// </summary>
        private static int fallbackPadding;

        private bool controlsEnabled;

        private object lastSender;

        /// <summary>
        /// Delegate fields back the public events below, which only combine or remove handlers on
        /// them.
        /// </summary>
        private VoidStringDelegate redownloadActionClickHandler;
        private TaskActionClickDelegate PlayAction;
        private TaskActionClickDelegate StartAction;
        private TaskActionClickDelegate CancelAction;
        private TaskActionClickDelegate ResetAction;
        private TagsClickDelegate tagsButtonClickHandler;

        private object dataLock;

        private ToolStripMenuItem formatsMenu;
        private ToolStripMenuItem extraMenuItem;
        private VoidDelegate refreshHandler;
        private TaskActionClickDelegate closeActionClickHandler;

        private IContainer components;
        private AlnoZa.Controls.Dl2View playlistView;
        private ContextMenuStrip itemContextMenu;
        private ToolStripMenuItem menuRemoveItems;
        private ToolStripMenuItem menuOpenFolder;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripSeparator itemMenuSeparator1;
        private ToolStripMenuItem copyLinkMenuItem;
        private ToolStripMenuItem copyTitleMenuItem;
        private ToolStripMenuItem openLocationMenuItem;
        private ToolStripSeparator itemMenuSeparator2;
        private ToolStripMenuItem menuRetry;
        private ToolStripMenuItem menuOpenFile;
        private ToolStripMenuItem menuRedownload;
        private ToolStripSeparator itemMenuSeparator3;
        private System.Windows.Forms.Timer refreshTimer;
        private ToolStripMenuItem menuRename;
        private ToolStripMenuItem invertSelectionMenuItem;
        private ToolStripMenuItem exportMenuItem;
        private ToolStripMenuItem downloadSelectedMenuItem;
        private ToolStripSeparator listMenuSeparator1;
        private ToolStripMenuItem sortMenuItem;
        private ToolStripSeparator listMenuSeparator2;
        private ToolStripMenuItem menuMoveUp;
        private ToolStripMenuItem menuMoveDown;
        private ToolStripMenuItem downloadAllMenuItem;
        private ToolStripMenuItem menuPreview;
        private ToolStripMenuItem sortAscendingMenuItem;
        private ContextMenuStrip contextMenu;
        private Button closeButton;
        private Label footerLabel;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripSeparator helpMenuSeparator;
        private SaveFileDialog exportFileDialog;
        private CheckBox selectAllCheckBox;
        private Label infoLabel;
        private AlnoZa.Controls.SearchTextBox searchBox;
        private ToolStripMenuItem menuCopyTitle;
        private ToolStripSeparator viewMenuSeparator1;
        private ToolStripMenuItem largeIconsMenuItem;
        private ToolStripMenuItem menuOpenUrl;
        private ToolStripMenuItem listViewMenuItem;
        private ToolStripSeparator viewMenuSeparator2;
        private AlnoZa.Controls.SkinListView itemListView;
        private ColumnHeader nameColumn;
        private ColumnHeader sizeColumn;
        private ColumnHeader dateColumn;
        private ColumnHeader statusColumn;
        private ToolStripMenuItem menuPauseDownload;
        private ToolStripSeparator trayMenuSeparator;

        /// <summary>
        /// True only if a props provider exists, the SimplifiedPlaylist setting is on, an item is
        /// loaded and that item has at least 100 videos; for example, 99 videos yields false even
        /// with the setting on.
        /// </summary>
        private bool HasLargePlaylist()
        {
            return propsProvider != null && propsProvider.getBool(Main.PropertyNames.SimplifiedPlaylist.ToString()) && this.currentItem != null && this.currentItem.VideoCount >= 100;
        }

        public event VoidStringDelegate RedownloadActionClick
        {
            add { redownloadActionClickHandler += value; }
            remove { redownloadActionClickHandler -= value; }
        }

        /// <summary>
        /// Subscribers to this event are stored in PlayAction.
        /// </summary>
        public event TaskActionClickDelegate PauseActionClick
        {
            add { PlayAction += value; }
            remove { PlayAction -= value; }
        }

        /// <summary>
        /// Subscribers to this event are stored in StartAction.
        /// </summary>
        public event TaskActionClickDelegate ResumeActionClick
        {
            add { StartAction += value; }
            remove { StartAction -= value; }
        }

        public event TaskActionClickDelegate CancelActionClick
        {
            add { CancelAction += value; }
            remove { CancelAction -= value; }
        }

        /// <summary>
        /// Subscribers to this event are stored in ResetAction.
        /// </summary>
        public event TaskActionClickDelegate LearnMoreActionClick
        {
            add { ResetAction += value; }
            remove { ResetAction -= value; }
        }

        public event TagsClickDelegate TagsButtonClick
        {
            add { tagsButtonClickHandler += value; }
            remove { tagsButtonClickHandler -= value; }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Detect WM_GETMINMAXINFO 
            if (m.Msg == 0x24)
            {
                // Returning without calling base means the structure written by
                // ApplyMaximizedLimits is what the system reads for this message.
                ApplyMaximizedLimits(m.HWnd, m.LParam);
                return;
            }

            base.WndProc(ref m);
        }

        private static void ApplyMaximizedLimits(IntPtr hwnd, IntPtr lParam)
        {
            // The message's lParam points to a MINMAXINFO structure. It is copied out, edited,
            // then written back at the end of the method.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // MONITOR_DEFAULTTONEAREST
            IntPtr monitor = WinApiGraphics.MonitorFromWindow(hwnd, 2u);

            // If no monitor is found, the structure is written back unchanged.
            if (monitor != IntPtr.Zero)
            {
                var mi = new WinApiGraphics.MONITORINFO();
                WinApiGraphics.GetMonitorInfo(monitor, ref mi);

                mmi.ptMaxPosition.X = Main.MaximizedModeLeft;
                mmi.ptMaxPosition.Y = 0;
                mmi.ptMaxSize.X = Main.MaximizedModeMaxWidth;
                // The maximized height is the primary screen's height minus 36; a 1080-pixel
                // screen gives 1044.
                mmi.ptMaxSize.Y = Screen.PrimaryScreen.Bounds.Height - 36;
                // The minimum and maximum track widths are both MaximizedModeMaxWidth, so the user
                // can't change the width by dragging. The height can be dragged only between 385
                // and 1280.
                mmi.ptMaxTrackSize = new POINT(Main.MaximizedModeMaxWidth, 1280);
                mmi.ptMinTrackSize = new POINT(Main.MaximizedModeMaxWidth, 385);
            }

            // Copies the edited values back into the caller's buffer. Without this, the edits
            // would be lost.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        private void OnPlaylistShown(object sender, EventArgs e)
        {
            GetActiveView().Focus();
            // The refresh timer is started only after the form is first shown, once the view is on
            // screen.
            refreshTimer.Enabled = true;
        }

        private void OnPlaylistResize(object sender, EventArgs e)
        {
            // Layout is skipped while minimized, so the view keeps the size it had before
            // minimizing.
            if (this.WindowState == FormWindowState.Minimized)
                return;

            // The view's top is 0 when controls are enabled, otherwise the shared fallback
            // padding.
            GetActiveView().Top = controlsEnabled ? 0 : fallbackPadding;
            // The view fills the space down to the footer; with the footer at 500 and the top at
            // 30, the height is 470.
            GetActiveView().Height = footerLabel.Top - GetActiveView().Top;
            GetActiveView().Invalidate();
        }
    }
}
