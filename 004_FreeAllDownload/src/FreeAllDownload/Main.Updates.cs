/*
 * Cancels, resets and cleans up download items, checks a server for update notices and newer
 * versions, and applies a chosen preset. SetItemState first calls DeleteItemFiles with progress
 * reset turned off, then works out the item's final state, while DeleteItemFiles can also call
 * ResetItemProgress. CheckForUpdates fetches text through DownloadUpdateInfo, splits it into a
 * version part and a message part, and compares versions with ParseVersion. UI work from the
 * update path goes through BeginInvoke. The code shares the registry values, syncLock and
 * StopSignal.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Net;

using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;

using AlnoZa.Presets;
using MediaDownloader;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetItemState(DliItem e, bool m)
        {
            DliItemInfo itemInfo;

            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug(StringLookup.GetString(17582));
            }

            if (!DownloadHelpers.TryGetItemInfo(e, out itemInfo))
            {
                return;
            }

            // Passing false skips ResetItemProgress, so the states set below are not overwritten
            // with Ready.
            DeleteItemFiles(e, false);

            if (e.IsMultiItem && itemInfo.SubItems != null && itemInfo.SubItems.Count > 0)
            {
                bool hasFoundCompleted = false;
                foreach (DliItem current in itemInfo.SubItems)
                {
                    if (current.State == DliItem.ItemState.Completed)
                    {
                        hasFoundCompleted = true;
                    }
                    else if (current.State != DliItem.ItemState.Failed)
                    {
                        current.State = DliItem.ItemState.Cancelled;
                        StampDownloadDate(current);
                    }
                }
                e.State = !hasFoundCompleted ? DliItem.ItemState.Failed : DliItem.ItemState.Completed;
            }
            else
            {
                e.State = DliItem.ItemState.Cancelled;
            }

            // The parent is stamped in both branches after its state is set, then redrawn.
            StampDownloadDate(e);
            RefreshItem(e);
            itemView.Refresh(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DeleteItemFiles(DliItem e, bool m = true)
        {
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug("前回のダウンロードを中止予約する");
            }

            CreateDownloadHelper().RemoveTask(e, false);

            if (e.IsMultiItem)
            {
                // Only checked sub-items are handled, and their files are deleted only when
                // isConvertedFileExist is true for them.
                foreach (DliItem item in (e.UserData as DliItemInfo).CheckedSubItems)
                {
                    if (item.State == DliItem.ItemState.Converting)
                    {
                        CreateConverter().removeTask(item.UserData);
                    }
                    if (isConvertedFileExist(item))
                    {
                        // Each delete has its own empty catch, so a missing or locked file does
                        // not stop the second delete or the next sub-item.
                        try
                        {
                            File.Delete((item.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                        }
                        catch
                        {
                        }
                        try
                        {
                            File.Delete((item.UserData as DliItemInfo).OutputFileNameAfterConversion);
                        }
                        catch
                        {
                        }
                    }
                }
                // After the sub-item files, remaining files in the item's output folder are
                // removed through the helper.
                DownloadHelpers.DeleteMatchingFilesSecondary((e.UserData as DliItemInfo).OutputFolder, false);
            }
            else
            {
                // A single item always has its conversion task removed and both output paths
                // tried, whatever its current state.
                CreateConverter().removeTask(e.UserData);
                try
                {
                    File.Delete((e.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                }
                catch
                {
                }
                try
                {
                    File.Delete((e.UserData as DliItemInfo).OutputFileNameAfterConversion);
                }
                catch
                {
                }
            }

            // The default of true resets progress with id 0, which means the whole item rather
            // than one sub-item.
            if (m)
            {
                ResetItemProgress(e, 0);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResetItemProgress(DliItem e, ulong m)
        {
            DliItemInfo itemInfo;
            DliItem foundedDli;

            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug("FoundＤｌｉｉｔｅｍ");
            }

            itemInfo = null;
            if (!DownloadHelpers.TryGetItemInfo(e, out itemInfo))
            {
                return;
            }

            if (!e.IsMultiItem)
            {
                // A single item goes back to Ready only if its info says items are ready to
                // download, otherwise to Cancelled.
                e.State = (itemInfo.ItemsReadyToDownload ? DliItem.ItemState.Ready : DliItem.ItemState.Cancelled);
                e.Progress = 0f;
                return;
            }

            if (m > 0uL)
            {
                // If no sub-item has id m, nothing changes and the parent keeps its state.
                if (DownloadHelpers.FindItemById(m, itemInfo.SubItems, out foundedDli))
                {
                    foundedDli.State = DliItem.ItemState.Ready;
                    foundedDli.Progress = 0f;
                }
                return;
            }

            // For a multi-item, the parent is Ready only when it has at least one video.
            e.State = (e.VideoCount > 0 ? DliItem.ItemState.Ready : DliItem.ItemState.Cancelled);
            e.Progress = 0f;

            foreach (DliItem item in itemInfo.CheckedSubItems)
            {
                // Only checked sub-items whose converted file exists, or whose Kind is 0, are set
                // back to Ready.
                if (isConvertedFileExist(item) || item.Kind == 0)
                {
                    item.State = DliItem.ItemState.Ready;
                    item.Progress = 0f;
                }
            }
        }

        #region 処理メソッド

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        // バージョン番号を記述した文字列から値を取得する
        private Version ParseVersion(string s)
        {
            Version valreturn = null;

            if (string.IsNullOrEmpty(s))
            {
                return null;
            }

            try
            {
                // Version needs dot-separated numbers, so "1.2.3" parses here, while "1,2,3"
                // throws and falls through to the retry below.
                valreturn = new Version(s);
            }
            catch
            {
                try
                {
                    valreturn = new Version(s.Replace(',', '.')); //小数点分離記号を「カンマ」にしている国もあるため、「カンマ」を「ドット」に置換する
                }
                catch (Exception v)
                {
                    // On a second failure the error is logged and null is returned, as it is for
                    // null or empty input.
                    BrareniaMain.Log.Error("failed to convert version. exception:" + v.ToString() + " , version:" + s + "の変換に失敗");
                }
            }
            return valreturn;
        }

        // ファイルをコピーして別のファイルを書き込む
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int TryCopyFile(string batupdate, string normalpath, bool useUserOKCancelDialog = true)
        {
            BrareniaMain.Log.Debug("1st path null");

            // Return codes are 1 if the source is missing, 2 if access is denied, 3 for any other
            // error and 0 on success.
            if (System.IO.File.Exists(batupdate) == false)
            {
                return 1;
            }

            try
            {
                if (File.Exists(normalpath))
                {
                    // File.Copy without overwrite throws if the destination exists, so the old
                    // file is deleted first.
                    File.Delete(normalpath);
                }

                File.Copy(batupdate, normalpath);
            }
            catch (System.UnauthorizedAccessException e)
            {
                if (useUserOKCancelDialog)
                {
                    // The help topic is queued on the form's thread rather than shown directly.
                    this.BeginInvoke(new MethodInvoker(ShowHelpTopic));
                }

                BrareniaMain.Log.Error("errorcode2 : " + e.ToString());
                return 2;
            }
            catch (Exception e)
            {
                BrareniaMain.Log.Error("errorcode3 : " + e.ToString());
                return 3;
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private String DownloadUpdateInfo()
        {
            System.String a = null;

            try
            {
                // The using block disposes the client. Any download error is logged and turned
                // into null, so callers only test for null or empty text.
                using (WebClient client = new System.Net.WebClient())
                {
                    System.Net.WebProxy proxy = GetWebProxy();
                    // When GetWebProxy returns null, the client keeps its default proxy setting.
                    if (proxy != null)
                    {
                        client.Proxy = proxy;
                    }
                    a = client.DownloadString(AlnoZa.Utils.BrareniaUrls.UpdateDirectoryUrl + "free_all_niconico_list");
                }
            }
            catch (Exception d)
            {
                if (BrareniaMain.Log != null)
                {
                    BrareniaMain.Log.Error("errorcode get request" + d.ToString());
                }

                a = null;
            }
            return a;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckForUpdates(object e)
        {
            UpdateNotifier notifier = new UpdateNotifier();
            notifier.Owner = this;

            if (BrareniaMain.Log != null)
            {
                BrareniaMain.Log.Debug(StringLookup.GetString(17970));
            }

            // e must be a boxed bool, since the cast throws otherwise, and it sets whether the
            // notifier is silent.
            notifier.silent = (bool)e;

            string response = DownloadUpdateInfo();
            if (string.IsNullOrEmpty(response))
            {
                return;
            }

            string versionPart = null;
            // The response is split at its first '#'. With "X#text", versionPart is "X" and the
            // message is "text", and a response without '#' stops at the check below.
            int index = response.IndexOf('#');
            if (response != null && index != -1)
            {
                versionPart = response.Substring(0, index);

                string storedMessage = null;
                try
                {
                    storedMessage = Regedit.ReadString(false, StringLookup.GetString(18006), StringLookup.GetString(18068), null);
                }
                catch
                {
                }

                string message = response.Substring(index + 1);
                // The message is stored and shown only when it differs from the value read before,
                // so an unchanged message is not shown again.
                if (message != storedMessage)
                {
                    lock (syncLock)
                    {
                        Regedit.WriteValue(false, StringLookup.GetString(18086), StringLookup.GetString(18148), message);
                        // BeginInvoke queues the dialog on the form's thread, so this method can
                        // run off the UI thread.
                        this.BeginInvoke(new MethodInvoker(notifier.ShowUpdateMessage));
                    }
                }
            }

            if (versionPart == null)
            {
                return;
            }
            index = versionPart.IndexOf(StringLookup.GetString(18166));
            string serverVersionText = null;
            if (index != -1)
            {
                // If the separator is not found, serverVersionText stays null and ParseVersion
                // ends the check below.
                serverVersionText = versionPart.Substring(0, index);
            }

            // The installed version is read from the registry with an empty default, which makes
            // ParseVersion return null and ends the check.
            string localVersionText = Regedit.ReadString(true, Programs.BRARENIA_REG_ROOT, Programs.RVN.Version.ToString(), "");

            Version localVersion = ParseVersion(localVersionText);
            if (localVersion == null)
            {
                return;
            }

            Version serverVersion = ParseVersion(serverVersionText);
            if (serverVersion == null)
            {
                return;
            }

            // Version compares each part as a number, so 1.2 is lower than 1.10 and the server
            // version counts as newer.
            bool isNewer = localVersion.CompareTo(serverVersion) < 0;

            if (BrareniaMain.Log != null)
            {
                BrareniaMain.Log.Debug(StringLookup.GetString(18172) + localVersionText);
                BrareniaMain.Log.Debug(StringLookup.GetString(18214) + serverVersionText);
            }

            if (isNewer)
            {
                this.BeginInvoke(new MethodInvoker(ShowSupportDetails));
            }

            // StopSignal is set only when the comparison is reached, not on the early returns
            // above.
            StopSignal.Set();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectPreset(int e)
        {
            // e indexes presets2.Presets, so it must be within that list's range.
            Preset preset = presets2.Presets[e];

            if (m_pExtender is DummyExtender)
            {
                // With the dummy extender only the combo box changes, to index e+1 when that
                // exists, else 0. For example, with 3 items, e=1 selects 2 and e=2 selects 0.
                presetComboBox.SelectedIndex = presetComboBox.Items.Count > e + 1 ? e + 1 : 0;
                return;
            }

            int categoryIndex = presets2.Categories.IndexOf(preset.Category);
            if (categoryIndex >= 0)
            {
                // The category and preset indexes are saved separately, and each only when it is
                // found. The preset index is its position within its category's list, not within
                // presets2.Presets.
                GetProvider().set(Defs.PN.LastCategoryIndex.ToString(), categoryIndex);
            }

            int presetIndex = GetPresetsByCategory(categoryIndex).IndexOf(preset);
            if (presetIndex >= 0)
            {
                GetProvider().set(Defs.PN.LastPresetIndex.ToString(), presetIndex);
            }

            m_pExtender.DoAction(Defs.ACT.OnPresetChanged, this, presets2, null, null);
        }

        #endregion
    }
}
