/*
 * Edits the tags of several conversion infos in one modal window through a working copy. ShowModal
 * fills values with one string array per file: the seven text fields, then the cover path at index
 * 7. Only the file selected in the list is in the text boxes, and current records which one.
 * Switching files first stores the boxes into the old file's array and then loads the new one.
 * Nothing reaches the infos before OK, when the boxes are stored once more and Save copies each
 * array back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The tags window: artist, title, album, year, genre, track number, comment and cover of each
    /// file given, one file at a time (chosen in the list on the left). The values are written
    /// back to the files' conversion infos only on OK. "Find tags" asks the owner to look the
    /// tags up; what is found comes back through Update.
    /// </summary>
    public class TagsFormAdvanced : LocalizableForm
    {
        /// <summary>
        /// Indexes into each file's array; the first seven match FieldNames and the text boxes, and
        /// Cover (7) lies past them, so the loops over boxes never touch it.
        /// </summary>
        private const int Artist = 0, Title = 1, Album = 2, Year = 3, Genre = 4, Track = 5, Comment = 6, Cover = 7;
        private static readonly string[] FieldNames = { "Artist:", "Title:", "Album:", "Year:", "Genre:", "Track:", "Comment:" };

        public event VoidDelegate AutoTagsClicked;

        private readonly ListBox fileList;
        private readonly TextBox[] boxes = new TextBox[FieldNames.Length];
        private readonly PictureBox coverPicture;
        private readonly CheckBox attachCoverCheck;
        private readonly Button findButton;
        /// <summary>
        /// One array of eight strings per file, in the order of the infos; null until ShowModal
        /// runs.
        /// </summary>
        private string[][] values;
        /// <summary>
        /// Index of the file whose values are in the boxes, or -1 when none is; while it is -1,
        /// StoreValues and the cover button leave values alone and Update writes only the boxes.
        /// </summary>
        private int current = -1;

        public TagsFormAdvanced()
        {
            Text = "Tags";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(530, 330);

            fileList = new ListBox { Location = new Point(12, 12), Size = new Size(170, 270) };
            // Order matters: the shown file's edits are stored under the old current before
            // ShowValues moves current to the new index.
            fileList.SelectedIndexChanged += (s, e) => { StoreValues(); ShowValues(fileList.SelectedIndex); };
            Controls.Add(fileList);
            for (int i = 0; i < FieldNames.Length; i++)
            {
                Controls.Add(new Label { Location = new Point(195, 15 + i * 29), AutoSize = true, Text = FieldNames[i] });
                // Rows are 29 pixels apart, so the Comment box (index 6) sits at y 186.
                boxes[i] = new TextBox { Location = new Point(260, 12 + i * 29), Width = 140 };
                Controls.Add(boxes[i]);
            }
            coverPicture = new PictureBox { Location = new Point(415, 12), Size = new Size(100, 100),
                BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
            Button coverButton = new Button { Text = "Cover...", Location = new Point(415, 118), Width = 100 };
            coverButton.Click += OnCoverClick;
            attachCoverCheck = new CheckBox { Text = "Add cover", Location = new Point(415, 150), AutoSize = true };
            findButton = new Button { Text = "Find tags", Location = new Point(195, 295), Width = 90 };
            // The shown file's edits are stored before the owner is told, so values is up to date
            // while the lookup runs.
            findButton.Click += (s, e) => { StoreValues(); if (AutoTagsClicked != null) AutoTagsClicked(); };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(359, 295) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(440, 295) };
            Controls.AddRange(new Control[] { coverPicture, coverButton, attachCoverCheck, findButton, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Shows the tags of the given files; on OK writes the edited tags into them and returns
        /// true. The state data is handed back as it came in.
        /// </summary>
        public bool ShowModal(IWin32Window owner, IList<ConversionInfo> infos, out TagsFormStateData state,
            TagsFormStateData initState, bool autoTagsEnabled)
        {
            // The state is handed straight back; the window neither reads nor changes it.
            state = initState;
            values = new string[infos.Count][];
            // Reset before the list is cleared, so a selection change fired by the clearing cannot
            // store the boxes into the new arrays under an old index.
            current = -1;
            fileList.Items.Clear();
            for (int i = 0; i < infos.Count; i++)
            {
                ConversionInfo info = infos[i];
                // Track is turned into text here and parsed back in Save; the cover slot starts
                // with the info's own artwork file or else its usable artwork.
                values[i] = new string[] { info.Artist, info.Title, info.Album, info.Year, info.Genre, info.Track.ToString(),
                    info.Comment, CoverOf(info) };
                // Entries are numbered from 1, e.g. "1. " followed by the first file's title.
                fileList.Items.Add((i + 1) + ". " + info.Title);
            }
            // One check box serves all files: it starts from the first info's AttachPicture, and
            // Save writes its state into every info.
            attachCoverCheck.Checked = infos.Count > 0 && infos[0].AttachPicture;
            findButton.Enabled = autoTagsEnabled;
            if (infos.Count > 0)
                fileList.SelectedIndex = 0;
            if (ShowDialog(owner) != DialogResult.OK)
                return false;
            // The shown file's last edits are still only in the boxes, so they are stored before
            // saving.
            StoreValues();
            for (int i = 0; i < infos.Count; i++)
                Save(infos[i], values[i]);
            return true;
        }

        /// <summary>Puts the tags found by a look-up into the file shown; empty ones are skipped.</summary>
        public void Update(TagsInfo tags)
        {
            // Only the first six fields can be found, so the Comment box is never changed here; a
            // track of 0 or less counts as not found.
            string[] found = { tags.Artist, tags.Title, tags.Album, tags.Year, tags.Genre, tags.Track > 0 ? tags.Track.ToString() : null };
            for (int i = 0; i < found.Length; i++)
                if (!string.IsNullOrEmpty(found[i]))
                    boxes[i].Text = found[i];
            if (current >= 0 && !string.IsNullOrEmpty(tags.ArtworkFileName))
            {
                // The cover has no box, so it goes straight into values.
                values[current][Cover] = tags.ArtworkFileName;
                coverPicture.ImageLocation = tags.ArtworkFileName;
            }
        }

        private void ShowValues(int index)
        {
            current = index;
            if (index < 0)
                return;
            for (int i = 0; i < boxes.Length; i++)
                boxes[i].Text = values[index][i];
            // ImageLocation loads the picture from the path; a null path shows no picture.
            coverPicture.ImageLocation = values[index][Cover];
        }

        private void StoreValues()
        {
            if (current < 0)
                return;
            for (int i = 0; i < boxes.Length; i++)
                values[current][i] = boxes[i].Text;
        }

        private void Save(ConversionInfo info, string[] v)
        {
            info.Artist = v[Artist];
            info.Title = v[Title];
            info.Album = v[Album];
            info.Year = v[Year];
            info.Genre = v[Genre];
            int track;
            // A track that is not a whole number, e.g. empty or "3/12", leaves the info's track as
            // it was.
            if (int.TryParse(v[Track], out track))
                info.Track = track;
            info.Comment = v[Comment];
            info.AttachPicture = attachCoverCheck.Checked;
            // The cover is written only when it is set and differs from the one the info already
            // had, so an untouched cover adds no artwork.
            if (!string.IsNullOrEmpty(v[Cover]) && v[Cover] != CoverOf(info))
            {
                // A chosen or found cover becomes the file's own artwork, as Main does with a
                // looked-up one.
                info.Artworks.Add(ArtworkType.Original, v[Cover]);
                info.Artworks.UsableArtwork = ArtworkType.Original;
                info.ArtworkFileName = v[Cover];
            }
        }

        private static string CoverOf(ConversionInfo info)
        {
            // The info's own artwork file comes first; otherwise the usable artwork file from its
            // Artworks.
            return string.IsNullOrEmpty(info.ArtworkFileName) ? info.Artworks.GetUsableArtworkFile() : info.ArtworkFileName;
        }

        private void OnCoverClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif" })
            {
                // With no file selected the chooser is not shown at all.
                if (current < 0 || dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                values[current][Cover] = dialog.FileName;
                coverPicture.ImageLocation = dialog.FileName;
            }
        }
    }
}
