/*
 * Edits a list of PopularListItem entries in a modal dialog. The list box holds the items, and the
 * buttons in the right-hand column reorder them, remove the selected one or raise
 * ResetToDefaultClick. The title and link boxes add new entries. ShowModal loads the given list
 * into the box through UpdatePopularList. On OK it returns a new list in the box's order; on any
 * other result it returns the list it was given. Edits touch only the list box, so the caller's
 * list itself is never changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using PopularListItem = AlnoZa.Utils.MediaFormatHelper.PopularListItem;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Edits the list of popular play lists shown in the menu: add a title and link, remove, move
    /// up or down, or go back to the default list (which the owner supplies through
    /// ResetToDefaultClick and UpdatePopularList).
    /// </summary>
    public class ConfigurePopularListForm : Form
    {
        /// <summary>
        /// The form does not reset anything itself. A handler can put a new list into the box by
        /// calling UpdatePopularList while the dialog is open.
        /// </summary>
        public event VoidDelegate ResetToDefaultClick;

        private readonly Form owner;
        private readonly ListBox listBox;
        private readonly TextBox titleBox, urlBox;

        public ConfigurePopularListForm(Form owner)
        {
            this.owner = owner;
            Text = "Popular lists";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 330);

            // DisplayMember makes the box show each item's Title property instead of its ToString.
            listBox = new ListBox { Location = new Point(12, 12), Size = new Size(340, 199), DisplayMember = "Title" };
            NewButton("Up", 12, (s, e) => MoveSelected(-1));
            NewButton("Down", 41, (s, e) => MoveSelected(1));
            // With nothing selected, SelectedIndex is -1 and the click does nothing.
            NewButton("Remove", 70, (s, e) => { if (listBox.SelectedIndex >= 0) listBox.Items.RemoveAt(listBox.SelectedIndex); });
            NewButton("Default list", 188, (s, e) => { if (ResetToDefaultClick != null) ResetToDefaultClick(); });
            Label titleLabel = new Label { Location = new Point(12, 224), AutoSize = true, Text = "Title:" };
            titleBox = new TextBox { Location = new Point(60, 221), Width = 292 };
            Label urlLabel = new Label { Location = new Point(12, 253), AutoSize = true, Text = "Link:" };
            urlBox = new TextBox { Location = new Point(60, 250), Width = 292 };
            NewButton("Add", 249, OnAddClick);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(292, 295) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(373, 295) };
            Controls.AddRange(new Control[] { listBox, titleLabel, titleBox, urlLabel, urlBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Shows the list; returns the edited list on OK, else the one given.</summary>
        public IList<PopularListItem> ShowModal(IList<PopularListItem> list)
        {
            UpdatePopularList(list);
            // A Cancel result discards every edit, because only the list box was changed and the
            // original list is returned as it was.
            if (ShowDialog(owner) != DialogResult.OK)
                return list;
            List<PopularListItem> result = new List<PopularListItem>();
            foreach (PopularListItem item in listBox.Items)
                result.Add(item);
            return result;
        }

        public void UpdatePopularList(IList<PopularListItem> list)
        {
            listBox.Items.Clear();
            foreach (PopularListItem item in list)
                listBox.Items.Add(item);
        }

        /// <summary>
        /// Every button made here sits in the right-hand column at x 362 and is 86 wide; only its
        /// top differs.
        /// </summary>
        private void NewButton(string text, int top, EventHandler click)
        {
            Button button = new Button { Text = text, Location = new Point(362, top), Width = 86 };
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>
        /// Moves the selected item one place by removing it and reinserting it. For example, with
        /// index 2 and step -1 it is removed and inserted at 1, and then 1 is selected. The bounds
        /// check turns Up on the first item and Down on the last into no-ops.
        /// </summary>
        private void MoveSelected(int step)
        {
            int index = listBox.SelectedIndex;
            if (index < 0 || index + step < 0 || index + step >= listBox.Items.Count)
                return;
            object item = listBox.Items[index];
            listBox.Items.RemoveAt(index);
            listBox.Items.Insert(index + step, item);
            // Reselecting the moved item lets repeated clicks keep moving the same entry.
            listBox.SelectedIndex = index + step;
        }

        private void OnAddClick(object sender, EventArgs e)
        {
            // Both the title and the link must be non-blank after trimming, or nothing is added.
            if (titleBox.Text.Trim().Length == 0 || urlBox.Text.Trim().Length == 0)
                return;
            // The link comes first and the title second, both trimmed; the remaining arguments are
            // always 0, the category enum's default value and an empty string.
            listBox.Items.Add(new PopularListItem(urlBox.Text.Trim(), titleBox.Text.Trim(), 0,
                default(MediaFormatHelper.PopularListCategory), ""));
            // Clearing both boxes readies them for the next entry.
            titleBox.Text = urlBox.Text = "";
        }
    }
}
