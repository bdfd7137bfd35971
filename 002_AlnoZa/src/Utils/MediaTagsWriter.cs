using System;
using System.Diagnostics;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Writes tags with TagLib#: title, artist, album, genre, year, track, comment, and the artwork as picture.</summary>
    public class MediaTagsWriter : IMediaTagsWriter
    {
        public bool Initialized { get; private set; }

        public void Init(string key)
        {
            Initialized = true;
        }

        /// <summary>
        /// Writes the tags into the file. With AttachPicture and no artwork file, a frame taken
        /// from the video by ffmpeg becomes the FrameAsArtwork picture.
        /// </summary>
        public void Write(string fileName, TagsInfo info)
        {
            using (TagLib.File file = TagLib.File.Create(fileName))
            {
                TagLib.Tag tag = file.Tag;
                uint year;
                tag.Title = info.Title;
                tag.Performers = string.IsNullOrEmpty(info.Artist) ? new string[0] : new[] { info.Artist };
                tag.Album = info.Album;
                tag.Genres = string.IsNullOrEmpty(info.Genre) ? new string[0] : new[] { info.Genre };
                tag.Year = uint.TryParse(info.Year, out year) ? year : 0;
                tag.Track = (uint)Math.Max(0, info.Track);
                tag.Comment = info.Comment;
                if (info.AttachPicture)
                {
                    string picture = info.ArtworkFileName;
                    if (string.IsNullOrEmpty(picture) && info.Artworks.UsableArtwork == ArtworkType.FrameAsArtwork)
                        info.Artworks.Add(ArtworkType.FrameAsArtwork, picture = TakeFrame(fileName));
                    // The kind of picture is told from its content: a saved thumbnail's name does not end in an image extension.
                    if (File.Exists(picture))
                        tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(TagLib.ByteVector.FromPath(picture)) };
                }
                file.Save();
            }
        }

        private static string TakeFrame(string fileName)
        {
            string picture = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            using (Process process = Process.Start(new ProcessStartInfo("ffmpeg", "-y -v error -ss 1 -i \"" + fileName + "\" -frames:v 1 \"" + picture + "\"") { UseShellExecute = false }))
                process.WaitForExit();
            return picture;
        }
    }
}
