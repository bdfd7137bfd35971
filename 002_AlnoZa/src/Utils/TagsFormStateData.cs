/*
 * Holds three on/off options for the playlist tags form; the copy constructor copies all three, so
 * changing the copy leaves the source unchanged.
 */
namespace AlnoZa.Utils
{
    /// <summary>The options of the tags form for a playlist's files.</summary>
    public class TagsFormStateData
    {
        public TagsFormStateData()
        {
        }

        /// <summary>
        /// other must not be null, since its properties are read directly.
        /// </summary>
        public TagsFormStateData(TagsFormStateData other)
        {
            AutoNumberTracks = other.AutoNumberTracks;
            UseYear = other.UseYear;
            UseTitle = other.UseTitle;
        }

        public bool AutoNumberTracks { get; set; }
        public bool UseYear { get; set; }
        public bool UseTitle { get; set; }
    }
}
