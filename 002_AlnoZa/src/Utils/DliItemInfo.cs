using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// What the program knows of a DliItem (its UserData): the engine's job id and link type, the
    /// streams found and the one chosen, the output file names, times and errors, and for a
    /// playlist its videos (SubItems).
    /// </summary>
    public class DliItemInfo
    {
        public DliItemInfo()
        {
            SubItems = new List<DliItem>();
        }

        public DliItemInfo(uint id, List<VssHelpers.StreamDef> streamDefs) : this()
        {
            Id = id;
            StreamDefs = streamDefs;
        }

        /// <summary>The item whose UserData this is (set by DliItem.UserData).</summary>
        internal DliItem Owner;

        /// <summary>The engine's job id.</summary>
        public uint Id { get; set; }
        public ulong ParentId { get; set; }
        public ulong ConversionId { get; set; }
        public uint DownloadVideoId { get; set; }
        public uint DownloadAudioId { get; set; }
        public int UrlType { get; set; }
        public int UrlSubtype { get; set; }
        public int OriginalUrlSubtype { get; set; }
        public string OriginalUrl { get; set; }
        public string Cookies { get; set; }
        public string[] CcUrls { get; set; }

        public List<VssHelpers.StreamDef> StreamDefs { get; set; }
        /// <summary>Id (StreamDef.Id) of the stream chosen for download.</summary>
        public ulong SelectedItemFileId { get; set; }
        /// <summary>Index of the preset whose format the playlist's videos get.</summary>
        public int DefaultFormatForPlaylist { get; set; }
        public ConversionItem ConvItem { get; set; }

        public List<DliItem> SubItems { get; private set; }
        public bool BelongsToPlaylist { get; set; }
        /// <summary>One-based position of a video in its playlist.</summary>
        public int VideoIndex { get; set; }
        public int IndexToAddToFileName { get; set; }
        public MediaFormatHelper.SortType LastSortType { get; set; }

        public string OutputFolder { get; set; }
        public string OutputFileNameAfterDownloading { get; set; }
        public string OutputFileNameAfterConversion { get; set; }

        public uint LastError { get; set; }
        public string LastErrorMessage { get; set; }
        public bool InfoDetectedSuccessfully { get; set; }
        public bool ItemsReadyToDownload { get; set; }
        public bool FullDownloadMode { get; set; }

        public DateTime UploadDate { get; set; }
        public string UploadDateStr { get; set; }
        public DateTime DownloadDate { get; set; }
        public bool DownloadDateShouldBePainted { get; set; }
        public DateTime StartDownloadTime { get; set; }
        public TimeSpan DownloadTime { get; set; }
        public DateTime StartConversionTime { get; set; }
        public TimeSpan ConversionTime { get; set; }
        /// <summary>Bytes a second.</summary>
        public double DownloadSpeed { get; set; }

        public void AddSubItem(DliItem item)
        {
            SubItems.Add(item);
        }

        /// <summary>The ticked videos of a playlist.</summary>
        public List<DliItem> CheckedSubItems
        {
            get { return SubItems.FindAll(item => item.Checked); }
        }

        /// <summary>Every ticked video has its streams detected.</summary>
        public bool CheckedItemsReadyToDownload
        {
            get { return CheckedSubItems.TrueForAll(item => ((DliItemInfo)item.UserData).ItemsReadyToDownload); }
        }

        /// <summary>Bytes to download: the chosen stream, or for a playlist that of each ticked video.</summary>
        public ulong SelectedVideosSize
        {
            get
            {
                if (SubItems.Count == 0)
                {
                    VssHelpers.StreamDef format = GetSelectedFormat();
                    return format == null ? 0 : format.Size;
                }
                ulong size = 0;
                foreach (DliItem item in CheckedSubItems)
                    size += ((DliItemInfo)item.UserData).SelectedVideosSize;
                return size;
            }
        }

        /// <summary>Seconds of the ticked videos of a playlist.</summary>
        public double SelectedVideosDuration
        {
            get
            {
                double duration = 0;
                foreach (DliItem item in CheckedSubItems)
                    duration += item.Duration;
                return duration;
            }
        }

        /// <summary>Seconds of the item, or of all the videos of a playlist.</summary>
        public double TotalDuration
        {
            get
            {
                if (SubItems.Count == 0)
                    return Owner == null ? 0 : Owner.Duration;
                double duration = 0;
                foreach (DliItem item in SubItems)
                    duration += item.Duration;
                return duration;
            }
        }

        public VssHelpers.StreamDef GetSelectedFormat()
        {
            return StreamDefs == null ? null : VssHelpers.GetStreamDefById(StreamDefs, SelectedItemFileId);
        }

        /// <summary>The audio-only streams, the largest first.</summary>
        public List<VssHelpers.StreamDef> GetAudioStreams()
        {
            List<VssHelpers.StreamDef> streams = StreamDefs == null ? new List<VssHelpers.StreamDef>()
                : StreamDefs.FindAll(s => s.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO);
            streams.Sort((a, b) => b.Size.CompareTo(a.Size));
            return streams;
        }

        /// <summary>The largest audio-only stream, or null.</summary>
        public VssHelpers.StreamDef GetBestAudioStream()
        {
            List<VssHelpers.StreamDef> streams = GetAudioStreams();
            return streams.Count > 0 ? streams[0] : null;
        }
    }
}
