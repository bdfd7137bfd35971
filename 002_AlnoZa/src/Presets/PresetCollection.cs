using System.Collections.Generic;
using System.Xml;

namespace AlnoZa.Presets
{
    /// <summary>
    /// The presets of a presets file, in file order, and their categories in order of first use.
    /// The file:
    /// <code>
    /// &lt;Presets defaultPreset="0" defaultCategory="Video"&gt;
    ///   &lt;Preset name="MP4 720p" category="Video" description="..." extension="mp4" container="1"
    ///     videoCodec="1" videoWidth="1280" videoHeight="720" videoBitrate="2500" videoFrameRate="29.97"
    ///     audioFormat="1" audioBitrate="128" audioSampleRate="44100" audioChannels="2" additionalParams="" /&gt;
    /// &lt;/Presets&gt;
    /// </code>
    /// A missing attribute is empty text or 0.
    /// </summary>
    public class PresetCollection
    {
        public PresetCollection()
        {
            Presets = new List<Preset>();
            Categories = new List<string>();
        }

        public List<Preset> Presets { get; private set; }
        public List<string> Categories { get; private set; }
        /// <summary>Index in Presets of the preset chosen when the user has chosen none.</summary>
        public int DefaultPreset { get; private set; }
        public string DefaultCategory { get; private set; }

        /// <summary>Adds the presets of the file; throws when it cannot be read.</summary>
        public void Load(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            foreach (XmlElement element in root.GetElementsByTagName("Preset"))
            {
                Preset preset = new Preset(element);
                Presets.Add(preset);
                if (!Categories.Contains(preset.Category))
                    Categories.Add(preset.Category);
            }
            DefaultPreset = root.HasAttribute("defaultPreset") ? int.Parse(root.GetAttribute("defaultPreset")) : 0;
            DefaultCategory = root.GetAttribute("defaultCategory");
        }
    }
}
