using System.Collections.Generic;
using static AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The streams (formats) the engine finds for a video, and their names and sizes as the
    /// program shows them.
    /// </summary>
    public static class VssHelpers
    {
        /// <summary>Display resolution standard of a frame height.</summary>
        public enum DRStandard { None, SD, HD, FullHD, QuadHD, UltraHD }

        /// <summary>One stream of a video: its link, frame size, byte size and format.</summary>
        public class StreamDef
        {
            /// <summary>
            /// id is 0 until the streams of a video are numbered. Whether the engine can fetch the
            /// stream (available) is not kept: nothing asks for it.
            /// </summary>
            public StreamDef(string streamUrl, uint frameWidth, uint frameHeight, ulong id, ulong size, WebMediaFormatType videoFormat, bool available)
            {
                StreamUrl = streamUrl;
                FrameWidth = frameWidth;
                FrameHeight = frameHeight;
                Id = id;
                Size = size;
                VideoFormat = videoFormat;
            }

            public ulong Id { get; set; }
            public string StreamUrl { get; private set; }
            public uint FrameWidth { get; private set; }
            public uint FrameHeight { get; private set; }
            public ulong Size { get; private set; }
            public WebMediaFormatType VideoFormat { get; private set; }
            public int FormatId { get; set; }

            public DRStandard DRStandard
            {
                get { return GetDRStandard(FrameHeight); }
            }
        }

        public static DRStandard GetDRStandard(uint height)
        {
            if (height >= 2160) return DRStandard.UltraHD;
            if (height >= 1440) return DRStandard.QuadHD;
            if (height >= 1080) return DRStandard.FullHD;
            if (height >= 720) return DRStandard.HD;
            return height > 0 ? DRStandard.SD : DRStandard.None;
        }

        /// <summary>"HD", "FullHD", ...; empty for a stream without frames.</summary>
        public static string GetStreamDRStandardStr(StreamDef stream)
        {
            return stream.DRStandard == DRStandard.None ? "" : stream.DRStandard.ToString();
        }

        /// <summary>The stream with that id, or null.</summary>
        public static StreamDef GetStreamDefById(IList<StreamDef> streams, ulong id)
        {
            foreach (StreamDef stream in streams)
            {
                if (stream.Id == id)
                    return stream;
            }
            return null;
        }

        /// <summary>
        /// Size in MB of what a download of the stream brings: a video-only stream comes with the
        /// audio stream of audioSize bytes. Empty when the size is not known.
        /// </summary>
        public static string GetStreamSizeStr(StreamDef stream, ulong audioSize)
        {
            if (stream.Size == 0 || stream.Size == ulong.MaxValue)
                return "";
            ulong size = stream.Size + (stream.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY ? audioSize : 0);
            return (size / 1048576.0).ToString("0.0") + " MB";
        }

        /// <summary>A menu line for the stream, e.g. "MP4 1280x720 HD, 12.5 MB".</summary>
        public static string StreamDefToLongString(StreamDef stream, ulong audioSize)
        {
            string text = MediaFormatHelper.fileExtensionByFormat(stream.VideoFormat).ToUpperInvariant();
            if (stream.FrameWidth > 0 && stream.FrameHeight > 0)
                text += " " + stream.FrameWidth + "x" + stream.FrameHeight + " " + GetStreamDRStandardStr(stream);
            string size = GetStreamSizeStr(stream, audioSize);
            return size.Length > 0 ? text + ", " + size : text;
        }
    }
}
