using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>The tags to write into a media file, and the artwork files to choose the picture from.</summary>
    public class TagsInfo
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string Year { get; set; }
        public int Track { get; set; }
        public string Comment { get; set; }
        public bool AttachPicture { get; set; }
        public string ArtworkFileName { get; set; }
        public ArtworkList Artworks { get; private set; }

        public TagsInfo()
        {
            Artworks = new ArtworkList();
        }

        public TagsInfo(TagsInfo other)
        {
            Title = other.Title;
            Artist = other.Artist;
            Album = other.Album;
            Genre = other.Genre;
            Year = other.Year;
            Track = other.Track;
            Comment = other.Comment;
            AttachPicture = other.AttachPicture;
            ArtworkFileName = other.ArtworkFileName;
            Artworks = new ArtworkList();
            foreach (KeyValuePair<ArtworkType, string> artwork in other.Artworks.Items)
                Artworks.Add(artwork.Key, artwork.Value);
            Artworks.UsableArtwork = other.Artworks.UsableArtwork;
        }

        /// <summary>The artwork files by kind, and the kind chosen for the picture.</summary>
        public class ArtworkList
        {
            public Dictionary<ArtworkType, string> Items { get; private set; }
            public ArtworkType UsableArtwork { get; set; }

            public ArtworkList()
            {
                Items = new Dictionary<ArtworkType, string>();
            }

            public void Add(ArtworkType type, string fileName)
            {
                Items[type] = fileName;
            }

            /// <summary>The file of the chosen kind, or null when there is none yet.</summary>
            public string GetUsableArtworkFile()
            {
                string fileName;
                return Items.TryGetValue(UsableArtwork, out fileName) ? fileName : null;
            }
        }
    }
}
