using System.Globalization;
using System.Xml;
using AlnoZa.Utils;

namespace AlnoZa.Presets
{
    /// <summary>
    /// A conversion preset: the file it makes (extension, container), its video (codec, frame,
    /// bit rate, frame rate) and audio (format, bit rate, sample rate, channels). Read from a
    /// Preset element of a presets file (PresetCollection).
    /// </summary>
    public class Preset
    {
        internal Preset(XmlElement element)
        {
            Name = element.GetAttribute("name");
            Category = element.GetAttribute("category");
            Description = element.GetAttribute("description");
            Extension = element.GetAttribute("extension");
            AdditionalParams = element.GetAttribute("additionalParams");
            VideoCodec = Number(element, "videoCodec");
            Container = Number(element, "container");
            VideoWidth = Number(element, "videoWidth");
            VideoHeight = Number(element, "videoHeight");
            VideoBitrate = Number(element, "videoBitrate");
            VideoFrameRate = element.HasAttribute("videoFrameRate")
                ? double.Parse(element.GetAttribute("videoFrameRate"), CultureInfo.InvariantCulture) : 0;
            AudioFormat = Number(element, "audioFormat");
            AudioBitrate = Number(element, "audioBitrate");
            AudioSampleRate = Number(element, "audioSampleRate");
            AudioChannels = Number(element, "audioChannels");
        }

        public string Name { get; private set; }
        public string Category { get; private set; }
        public string Description { get; private set; }
        /// <summary>The output file's extension, without the dot ("mp4").</summary>
        public string Extension { get; private set; }
        /// <summary>The video codec as the converter numbers it.</summary>
        public int VideoCodec { get; private set; }
        /// <summary>The container as the converter numbers it.</summary>
        public int Container { get; private set; }
        public string AdditionalParams { get; private set; }
        public int VideoWidth { get; private set; }
        public int VideoHeight { get; private set; }
        /// <summary>kbit/s.</summary>
        public int VideoBitrate { get; private set; }
        public double VideoFrameRate { get; private set; }
        /// <summary>The audio codec as the converter numbers it; -2 keeps the source's audio.</summary>
        public int AudioFormat { get; private set; }
        /// <summary>kbit/s.</summary>
        public int AudioBitrate { get; private set; }
        /// <summary>Hz.</summary>
        public int AudioSampleRate { get; private set; }
        public int AudioChannels { get; private set; }

        /// <summary>The preset makes audio files (mp3, m4a, ...).</summary>
        public bool IsAudioOnly()
        {
            return MediaFormatHelper.GetFormatByExt(Extension) == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
        }

        public string AsString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0} ({1}): {2}, video {3} {4}x{5} {6} kbit/s {7} fps, audio {8} {9} kbit/s {10} Hz {11} ch {12}",
                Name, Category, Extension, VideoCodec, VideoWidth, VideoHeight, VideoBitrate, VideoFrameRate,
                AudioFormat, AudioBitrate, AudioSampleRate, AudioChannels, AdditionalParams);
        }

        private static int Number(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? int.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture) : 0;
        }
    }
}
