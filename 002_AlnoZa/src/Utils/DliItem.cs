using System;
using System.Drawing;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One entry of a download list: a video, or a playlist whose videos are the SubItems of its
    /// DliItemInfo (held in UserData). Changes of the fields a list shows are told through
    /// FieldUpdatedEventHandler.
    /// </summary>
    public class DliItem
    {
        public enum ItemState
        {
            PreReady, Opening, Ready, Enqueued, Waiting, Processing, Downloading, Converting, Paused,
            Completed, Failed, Cancelled
        }

        public enum ItemKind { Video, Playlist }

        /// <summary>The fields whose change raises FieldUpdatedEventHandler.</summary>
        public enum FieldType { Title, Duration, EstimatedSize, State, Checked }

        public event EventHandler<FieldUpdatedEventArgs> FieldUpdatedEventHandler;

        /// <summary>Raised by EditTitle: the list that shows the item opens its title for editing.</summary>
        public event EventHandler EditTitleRequested;

        private object userData;
        private string title;
        private int duration;
        private string estimatedSize;
        private ItemState state;
        private bool isChecked;

        public DliItem(string url)
        {
            Url = url;
            Enabled = true;
        }

        public DliItem(ItemKind kind)
        {
            Kind = kind;
            Enabled = true;
        }

        /// <summary>The item's DliItemInfo.</summary>
        public object UserData
        {
            get { return userData; }
            set
            {
                userData = value;
                DliItemInfo info = value as DliItemInfo;
                if (info != null)
                    info.Owner = this;
            }
        }

        public ItemKind Kind { get; set; }
        public string Url { get; set; }
        public string Status { get; set; }
        public string SelectedFormat { get; set; }
        public string ImagePath { get; set; }
        public string ThumbnailUrl { get; set; }
        public string User { get; set; }
        public string YTArtworkPath { get; set; }
        public Image Thumbnail { get; set; }
        public float Progress { get; set; }
        public int VideoCount { get; set; }
        public int CheckedVideoCount { get; set; }
        public bool Enabled { get; set; }
        public bool CaptchaDlgIsShown { get; set; }
        public bool IsFailedFatally { get; set; }

        public string Title
        {
            get { return title; }
            set { if (title != value) { title = value; OnFieldUpdated(FieldType.Title); } }
        }

        /// <summary>Length in seconds.</summary>
        public int Duration
        {
            get { return duration; }
            set { if (duration != value) { duration = value; OnFieldUpdated(FieldType.Duration); } }
        }

        public string EstimatedSize
        {
            get { return estimatedSize; }
            set { if (estimatedSize != value) { estimatedSize = value; OnFieldUpdated(FieldType.EstimatedSize); } }
        }

        public ItemState State
        {
            get { return state; }
            set { if (state != value) { state = value; OnFieldUpdated(FieldType.State); } }
        }

        public bool Checked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnFieldUpdated(FieldType.Checked); } }
        }

        /// <summary>A playlist: its videos are the sub-items of its info.</summary>
        public bool IsMultiItem
        {
            get { return Kind == ItemKind.Playlist; }
        }

        /// <summary>Queued, running or paused: the item has work left that was started.</summary>
        public bool IsInProgress
        {
            get
            {
                return state == ItemState.Enqueued || state == ItemState.Waiting || state == ItemState.Processing
                    || state == ItemState.Downloading || state == ItemState.Converting || state == ItemState.Paused;
            }
        }

        /// <summary>Being opened (detected) or in progress.</summary>
        public bool IsBusy
        {
            get { return state == ItemState.Opening || IsInProgress; }
        }

        /// <summary>A live stream (UrlType 70) that is being recorded.</summary>
        public bool IsLiveDownloading()
        {
            DliItemInfo info = userData as DliItemInfo;
            return info != null && info.UrlType == 70 && state == ItemState.Downloading;
        }

        /// <summary>Deletes the cover art downloaded for the item and for its videos.</summary>
        public void DeleteCoverFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(YTArtworkPath))
                    File.Delete(YTArtworkPath);
            }
            catch (IOException)
            {
            }
            DliItemInfo info = userData as DliItemInfo;
            if (info != null)
            {
                foreach (DliItem subItem in info.SubItems)
                    subItem.DeleteCoverFile();
            }
        }

        public void EditTitle()
        {
            EventHandler handler = EditTitleRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnFieldUpdated(FieldType field)
        {
            EventHandler<FieldUpdatedEventArgs> handler = FieldUpdatedEventHandler;
            if (handler != null)
                handler(this, new FieldUpdatedEventArgs(field));
        }
    }
}
