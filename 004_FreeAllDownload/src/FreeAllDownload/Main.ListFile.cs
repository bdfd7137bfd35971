/*
 * Handles the download list for the Main form. Queued URLs are fed back into AddUrls, and the item
 * view's URLs are written to a list file in the output folder. A download queue is kept positioned
 * inside the item view. Menu actions reorder items, request re-detection, store settings through
 * GetProvider(), pick an output folder and open an online guide. Most of this shares downloadQueue
 * and itemView, and insert and the move handlers change the view's order only while holding
 * syncLock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Text;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.YouTubeResources;

using System.ComponentModel;
using AlnoZa.Controls;



namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.BrareniaMain
    {
        //********************************************************************************
        private void DownloadNextListedUrl()
        {
            string filename;
            // Nothing happens unless the queue reports at least one item name.
            if (GetStringCount(downloadQueue.GetItemNames()) > 0)
            {
                // The queue's operation state is read as a file name and passed on to AddUrls.
                filename = (string)ReadOperationState(downloadQueue);
                AddUrls(filename, true, false, true, true, false);
            }
        }

        //********************************************************************************
        private void SaveListFile()
        {
            try
            {
                // The list file is written under DownloadListFileName inside the configured output
                // folder.
                string lstFile = Path.Combine(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), DownloadListFileName);

                StringBuilder sb = new StringBuilder();
                // The loop walks the view from last to first and prefixes each URL with "#". A
                // view holding A then B produces "#B", then "#A", and WriteLine adds one more line
                // break after them.
                for (int i = itemView.Items.Count - 1; i >= 0; --i)
                {
                    sb.Append("#");
                    sb.Append(itemView.Items[i].Url);
                    sb.AppendLine();
                }

                // The StreamWriter replaces any existing list file at this path.
                StreamWriter sw = new StreamWriter(lstFile);
                sw.WriteLine(sb.ToString());
                sw.Close();
                sb = null;
            }
            catch (Exception e)
            {
                // A failure in building the path or writing the file is only logged at debug level
                // and is not passed to the caller.
                Log.Debug("SaveListFile" + e.ToString());
            }
        }

        //********************************************************************************
        private void StartQueueSaving()
        {
            if (Log.IsDebugEnabled)
                Log.Debug("MakeClipboardChecker: loaded history");

            // With SaveHistory on, SaveOutput runs on a new thread so the caller is not held up.
            // Otherwise ApplyOperation runs on the queue on the calling thread.
            if (GetProvider().getBool(PropertyNames.SaveHistory.ToString()))
            {
                Thread t = new Thread(downloadQueue.SaveOutput);
                t.Start();
            }
            else
            {
                ApplyOperation(downloadQueue);
            }
        }

        //********************************************************************************
        private void insert(DliItem tl)
        {
            Log.Debug("Insert");
            try
            {
                // An item that is already queued is ignored, so repeated inserts leave the queue
                // unchanged.
                if (downloadQueue.Items.IndexOf(tl) >= 0)
                    return;

                // The item joins the queue before the lock is taken. Only the view repositioning
                // happens under syncLock.
                downloadQueue.Items.Add(tl);
                lock (syncLock)
                {
                    int index = itemView.Items.IndexOf(tl);
                    // The target is the view index of the current queue item. With no current item
                    // it is the view count, which is one past the last row.
                    int at = downloadQueue.CurrentItem != null
                        ? itemView.Items.IndexOf(downloadQueue.CurrentItem)
                        : itemView.Items.Count;
                    Log.Debug("Insert: at=" + at + ", index=" + index);
                    // The move happens only when both indexes were found. Move takes a relative
                    // offset, as the -1 and +1 calls below show. For example, tl at 5 and the
                    // current item at 2 give an offset of 2 - 5 - 1 = -4.
                    if (at >= 0 && index >= 0)
                        itemView.Items.Move(tl, at - index - 1);
                    // The inserted item becomes current, so the next insert is positioned relative
                    // to it.
                    downloadQueue.CurrentItem = tl;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not passed on, so an item may stay in the queue even
                // if its view move did not happen.
                Log.Debug("Insert: " + e.ToString());
            }
        }

        //********************************************************************************
        private void removeBatch()
        {
            // Every queued item is taken out of the view, but downloadQueue.Items itself is not
            // emptied here.
            foreach (DliItem item in downloadQueue.Items)
                itemView.Items.Remove(item, false);
            // With no current item, the next insert targets the end of the view.
            downloadQueue.CurrentItem = null;
        }

        //********************************************************************************
        public int IndexOfPreset(object obj)
        {
            // The counter tracks the position of each combo item. The first item whose Value
            // equals obj cast to Preset is returned, and -1 means no match.
            int index = -1;

            foreach (object comboItem in presetComboBox.Items)
            {
                index++;
                if (obj as Preset == (comboItem as ComboBoxItem<Preset>).Value)
                {
                    return index;
                }
            }

            return -1;
        }

        //********************************************************************************
        private void selectPreset(Preset preset)
        {
            int index = IndexOfPreset(preset);

            // When the preset is not among the current combo items, it is looked up in presets2.
            // An unknown preset returns without changing the selection.
            if (index == -1)
            {
                index = presets2.Presets.IndexOf(preset);
                if (index == -1)
                {
                    return;
                }

                // The preset's category entry is selected first, and then the combo items are
                // searched again.
                presetComboBox.SelectedIndex = GetComboBoxItemIndex(presetComboBox.Items, preset.Category);
                index = IndexOfPreset(preset);
            }

            presetComboBox.SelectedIndex = index;
            presetComboBox.Refresh();
        }

        //********************************************************************************
        private void moveUpItems(object sender, EventArgs e)
        {
            lock (syncLock)
            {
                if (itemView.SelectedItems.Count != 0)
                {
                    // If the first selected item is already at the top (or not found), the view is
                    // refreshed and nothing moves, so the selected block keeps its spacing.
                    int first = itemView.Items.IndexOf(itemView.SelectedItems[0]);
                    if (first < 1)
                    {
                        RefreshControl(itemView);
                        return;
                    }
                }

                // Items move one step up starting from the first selected one. For example,
                // selections at 2 and 3 end at 1 and 2.
                for (int i = 0; i < itemView.SelectedItems.Count; i++)
                    itemView.Items.Move(itemView.SelectedItems[i], -1);
            }

            // The full refresh runs after the lock is released.
            itemView.Refresh(true);
        }

        //********************************************************************************
        private void moveDownItems(object sender, EventArgs e)
        {
            lock (syncLock)
            {
                if (itemView.SelectedItems.Count != 0)
                {
                    int last = itemView.Items.IndexOf(itemView.SelectedItems[itemView.SelectedItems.Count - 1]);
                    // A last selected item already in the final row (index Count - 1) blocks the
                    // whole move.
                    if (last > itemView.Items.Count - 2)
                    {
                        RefreshControl(itemView);
                        return;
                    }
                }

                // Iterating backwards moves the lowest selected item first, so a moving item does
                // not step over its selected neighbour.
                for (int i = itemView.SelectedItems.Count - 1; i >= 0; i--)
                    itemView.Items.Move(itemView.SelectedItems[i], 1);
            }

            itemView.Refresh(true);
        }

        //********************************************************************************
        private void redetectSelectedItems(object sender, EventArgs e)
        {
            foreach (DliItem item in itemView.SelectedItems)
            {
                // Only items in the Ready state that are not multi-items are sent for
                // re-detection.
                if (item.State != DliItem.ItemState.Ready)
                    continue;
                if (item.IsMultiItem)
                    continue;

                CreateDetectHelper().AddTask(item, VideoDownloadHelper.Mode.ReDetect, 0);
            }
        }

        //********************************************************************************
        private void SetDownloadSettings(object sender, EventArgs e)
        {
            // These handlers store the menu item's current check state straight into the settings
            // provider.
            GetProvider().set(PropertyNames.AutoDownload.ToString(), AutoDownloadMenuItem.Checked);
        }

        //********************************************************************************
        private void saveSkipDownSettings(object sender, EventArgs e)
        {
            GetProvider().set(PropertyNames.SkipDownloading.ToString(), SkipDownloadedMenuItem.Checked);
        }

        //********************************************************************************
        private void saveShutDownSettings(object sender, EventArgs e)
        {
            GetProvider().set(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString(), ShutDownWhenDoneMenuItem.Checked);
        }

        //********************************************************************************
        private void selectOutputFolder(object sender, EventArgs e)
        {
            FolderBrowserDialog sfd = new FolderBrowserDialog();
            // The dialog opens at the current output folder. Cancelling leaves the settings
            // untouched.
            sfd.SelectedPath = getOutputFolder();

            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // VerifyOutputFolder receives both the chosen path and the stored one and returns the
            // folder to use.
            string output = FileUtils.VerifyOutputFolder(sfd.SelectedPath, GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()));

            // The comparison ignores case and leading or trailing backslashes, so "C:\Videos\" and
            // "c:\videos" count as equal. Any other difference shows a message and stores nothing.
            if (string.Compare(output.Trim('\\'), sfd.SelectedPath.Trim('\\'), true) != 0)
            {
                MessageBox.Show(AlnoZa.Resources.Strings.GetString("Original_New_OutputFolders_Differ"), ProductFullName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The setting is saved first, and then SetOutputFolder applies it.
            GetProvider().set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), output);
            SetOutputFolder(null, output);
        }

        //*********************************************************************************
        private void checkForUpdate(object sender, EventArgs e)
        {
            updateChecker.checkForUpdate(true, true);
        }

        //********************************************************************************
        private void openChmOnlineContent()
        {
            string s_url = AlnoZa.Utils.BrareniaUrls.CompanyWwwRootUrlLangTemplate;
            // The http prefix is stripped here so that collapsing "//" below does not damage the
            // scheme separator. The prefix is put back afterwards.
            if (s_url.StartsWith(BrareniaUrls.kHttpPrefix))
            {
                s_url = s_url.Remove(0, BrareniaUrls.kHttpPrefix.Length);
            }
            string root = s_url;
            // The guide path joins the root, "programs-for-free/", the guides part and the
            // program's human name with spaces changed to hyphens, then ".htm".
            s_url = string.Concat(new string[] { root, "programs-for-free/", BrareniaUrls.GuidesUrlPart, Programs.GetHumanName(Id).Replace(' ', '-'), ".htm" });
            s_url = BrareniaUrls.kHttpPrefix + LocaleUtils.FormatBrareniaStringWithCultureID(s_url, false, 0, false).Replace("//", "/");
            // Any non-zero return from OpenUrlInBrowser is logged as a missing default browser.
            if (NetUtils.OpenUrlInBrowser(s_url) != 0)
            {
                Log.Error("DownloadPage error, url=" + s_url + ", default browser was not found!");
            }
        }

        //********************************************************************************
        private void downloadGuide(object sender, EventArgs e)
        {
            openChmOnlineContent();
        }
    }
}
