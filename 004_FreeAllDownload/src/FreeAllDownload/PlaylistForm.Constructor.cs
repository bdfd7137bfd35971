/*
 * Sets up the playlist form and holds the handlers it hooks to its controls: re-checking sub items
 * against files already on disk, asking for failed items to be downloaded again, passing the
 * selected videos to the tags handler, unhooking item updates on closing and jumping to the
 * current entry. The handlers read the form's item state, so they expect it to be filled before
 * they fire.
 */
using AlnoZa.AppFx;
using MediaDownloader;
using System;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using Utils = AlnoZa.Utils;

namespace FreeAllDownload
{
    /// <summary>
    /// Форма
    /// Плейлист
    /// </summary>
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        #region constructor/destructor

        /// <summary>
        /// Runs once for the type, so every form shares one logger named after the class.
        /// </summary>
        static PlaylistForm()
        {
            logWriter = Logger.GetLogger(typeof(PlaylistForm).Name);
        }

        public PlaylistForm(Utils.PropsProvider provider)
        {
            InitializeComponent();
            propsProvider = provider;
            presetList = new System.Collections.Generic.List<AlnoZa.Presets.Preset>();
            pendingState = new object();
            // The list's place in the designer leaves room above it for the select-all box, the
            // info and the search box; the list moves up to 0 when they are hidden.
            fallbackPadding = playlistView.Top;
            searchBox.TextChanged += new EventHandler(OnSearchTextChanged);
            searchBox.KeyPress += new KeyPressEventHandler(OnSearchKeyPress);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void SaveCheckedSubItems(object e, EventArgs m)
        {
            String outFolder = null;
            // With no checked-items list there is nothing to restore, so the checks stay as they
            // are.
            if ((currentItem.UserData as Utils.DliItemInfo).CheckedSubItems == null)
            {
                return;
            }
            outFolder = (currentItem.UserData as Utils.DliItemInfo).OutputFolder;
            foreach (Utils.DliItem item in (currentItem.UserData as Utils.DliItemInfo).SubItems)
            {
                // The path joins the output folder with the file name built for this item and the
                // conversion preset's extension.
                String newPath = Path.Combine(outFolder, DownloadHelpers.BuildOutputFileName(propsProvider, item, conversionPreset.Extension, (currentItem.UserData as Utils.DliItemInfo).IndexToAddToFileName, true));
                // An item stays checked only while its file is missing; an item whose file exists
                // is unchecked.
                SetItemChecked(item, !File.Exists(newPath));
            }
            UpdateSelectAllCheckState();
        }
        private void ProcessFailedItemUrls(object e, EventArgs m)
        {
            if (redownloadActionClickHandler == null)
            {
                return;
            }
            foreach (Utils.DliItem item in itemInfo.SubItems)
            {
                // Only failed items are passed on, with one handler call per URL.
                if (item.State == Utils.DliItem.ItemState.Failed)
                {
                    redownloadActionClickHandler(item.Url);
                }
            }
        }

        private void RaiseTagsClick(object e, EventArgs m)
        {
            if (tagsButtonClickHandler != null)
            {
                tagsButtonClickHandler(GetSelectedVideoItems());
            }
        }

        private void DetachItemHandlers(object e, FormClosingEventArgs m)
        {
            foreach (Utils.DliItem item in itemInfo.SubItems)
            {
                // Removing a new delegate works because delegates compare equal when their target
                // and method match, so items stop calling into the closing form.
                item.FieldUpdatedEventHandler -= new EventHandler<Utils.FieldUpdatedEventArgs>(PlaylistItem_FieldUpdatedEventHandler);
            }
        }
        private void JumpToCurrentItem(object e, EventArgs m)
        {
            playlistView.JumpToCurrent();
        }
    }
}
