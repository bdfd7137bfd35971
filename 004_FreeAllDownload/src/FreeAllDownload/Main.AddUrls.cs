/*
 * Turns pasted text into entries in the download list, one per URL, and hands each entry to
 * background work. AddUrls drives the whole path: it pushes limits and options to the native
 * downloader, then sends each URL through the hosted-URL check, IsValidUrl and the duplicate check
 * in IsUrlInList. It registers each accepted link with addJob_raw and sends it either to the
 * detect helper as a single video or to the playlist parser. Links from pages that wrap other
 * links are fed back into AddUrls recursively. The item list is shared state, so the work runs
 * under syncLock, with automatic count-driven refresh turned off until the end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using DLang = AlnoZa.YouTubeResources.Strings;
using AlnoZa.Controls;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        // --------------------- Internal functions

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyPreset()
        {
            if (Log.IsTraceEnabled)
                Log.Trace("ApplyPreset enter");

            // With no preset selected nothing reaches the converter; otherwise the preset's audio
            // fields, then its video fields with a fixed true flag, are sent to MediaConverter and
            // echoed to the debug log.
            if (GetSelectedPreset() == null)
            {
                return;
            }

            MediaConverter.setAudioPreset(GetSelectedPreset().AudioFormat, GetSelectedPreset().AudioBitrate,
                GetSelectedPreset().AudioSampleRate, GetSelectedPreset().AudioChannels);

            MediaConverter.setVideoPreset(GetSelectedPreset().VideoCodec, GetSelectedPreset().Container,
                GetSelectedPreset().VideoFrameRate, GetSelectedPreset().VideoBitrate,
                GetSelectedPreset().VideoWidth, GetSelectedPreset().VideoHeight,
                true);

            Log.Debug(String.Format("Audio: {0}, {1} bits, {2} Hz, {3} ch",
                GetSelectedPreset().AudioFormat, GetSelectedPreset().AudioBitrate,
                GetSelectedPreset().AudioSampleRate, GetSelectedPreset().AudioChannels));

            Log.Debug(String.Format("Video: {0}/{1} fps, {2} bits, {3} kbit/s",
                GetSelectedPreset().VideoCodec, GetSelectedPreset().Container,
                GetSelectedPreset().VideoFrameRate, GetSelectedPreset().VideoBitrate));

            if (Log.IsTraceEnabled)
                Log.Trace("ApplyPreset leave");
        }

        /// <summary>
        /// Decides from the program id whether playlists may be handled: three ids need a chosen
        /// preset beyond the first, three always allow it, and any other id falls through the
        /// switch and gets false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Boolean IsPlaylistAllowed()
        {
            Boolean allowed = false;

            int presetIndex = presetComboBox.SelectedIndex;
            Programs.ID programId = Programs.GetProgramID(Id);

            switch (programId)
            {
                case Programs.ID.FreeYTVDownloaderClassic:
                case Programs.ID.FreeDailymotionDownload:
                case Programs.ID.FreeAllDownload:
                    // SelectedIndex is -1 when nothing is selected, so both -1 and the first entry
                    // (0) fail this test.
                    allowed = presetIndex > 0;
                    break;

                case Programs.ID.FreeYouTubeToiPhoneConverter:
                case Programs.ID.FreeYouTubeToiPodConverter:
                case Programs.ID.FreeYouTubeToMP3ConverterClassic:
                    allowed = true;
                    break;
            }

            return allowed;
        }

        /// <summary>
        /// Shows the invalid-URLs notice with an OK button and an information icon, modal to this
        /// form, and returns the button pressed; the message and caption both come from resource
        /// strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DialogResult ShowInfoMessage(string text)
        {
            string message = DLang.eInvalid_URLs_Text;

            return MessageBoxEx.Show(this, message, DLang.eInvalid_URLs_Caption,
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Information,
                                     MessageBoxDefaultButton.Button1);
        }

        #region Download

        /// <summary>
        /// Parses text into URLs and adds a list item for each one that passes the checks.
        /// makeCritical suppresses the closing notice, playListProcessing forces single-video
        /// handling, checkDuplicates enables the IsUrlInList check, reloadMode also records items
        /// in ProcessedList, and appendMode adds at the end instead of inserting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddUrls(string text, Boolean makeCritical, Boolean playListProcessing = false, Boolean checkDuplicates = true, Boolean reloadMode = false, Boolean appendMode = false)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("AddPastedItems enter");

            if (String.IsNullOrEmpty(text))
                return;

            int MaxVideoCount = GetProvider().getInt(PropertyNames.MaxVideoCountForPlaylist.ToString());

            // When the program is not activated, the configured playlist limit is replaced by 20,
            // whatever the stored value.
            if (!m_bActivated)
                MaxVideoCount = 20;

            NativeDownloader.setProperty(NativeDownloader.s_pszConfig_videoCountLimitForPlaylists, MaxVideoCount.ToString());

            // The native config entry receives the last preset index, as a decimal string.
            NativeDownloader.setProperty(NativeDownloader.s_pszConfig_instagramType,
                GetProvider().getInt(Defs.PN.LastPresetIndex.ToString()).ToString()); // LastUsedPresetIndex

            Boolean Show3DFormats = GetProvider().get(PropertyNames.Show3DFormats.ToString(), false);

            NativeDownloader.setProperty(NativeDownloader.s_pszConfig_optionsShow3DFormats, Show3DFormats ? "0" : "1");

            IList<string> urls = ParseUrlsFromText(text);

            // A null parse result ends the call before the lock is taken, so the list and its
            // refresh setting stay as they were.
            if (urls == null)
                return;

            // The recursive call for embedded links takes this lock again on the same thread,
            // which Monitor-based lock allows.
            lock (syncLock)
            {
                // Automatic refresh on count changes stays off while items are added in bulk. It
                // is turned back on below.
                itemView.RefreshUpdateOnItemCountChanged = false;
                // Remembers the last item that got a real link, so it can be selected once the
                // loop ends.
                DliItem LastAddedRealDLI = null;

                // sendMessage stays true only while no link has reached processing; OnlyAdded
                // records that a URL was rejected or yielded nothing. Together with makeCritical
                // they decide whether the closing notice appears.
                Boolean sendMessage = true;
                Boolean OnlyAdded = false;

                for (int i = 0; i < urls.Count; i++)
                {
                    string url = urls[i];

                    if (!AlnoZa.AppFxApi.Defs.isHostedDownloadUrl(url))
                    {
                        // Only the first 70 characters go into the message. A 100-character URL
                        // shows 70 characters plus "...", and a 40-character URL shows unchanged.
                        string urlAddr = url.Substring(0, Math.Min(url.Length, 70));
                        if (urlAddr.Length != url.Length)
                            urlAddr = urlAddr + "...";

                        MessageBoxEx.Show(String.Format(DLang.fFrom_app_en_Qater_1181__Line__2_Text, urlAddr,
                                                        DLang.fUnsupported_URL_Line__1_Text,
                                                        DLang.fUnsupported_URL_Line__2_Text),
                                          DLang.fUnsupported_URL_Line__3_Text,
                                          MessageBoxButtons.OK,
                                          MessageBoxIcon.Information);
                    }

                    else if (!IsValidUrl(url))
                    {
                        // A URL that fails the shape check adds no item and only marks the batch
                        // for the closing notice.
                        OnlyAdded = true;
                    }

                    else if (!checkDuplicates || IsUrlInList(url))
                    {
                        // Reached when duplicates are not checked, or when IsUrlInList returns
                        // true: the URL is new, or the user setting permits adding it again.
                        DliItem DLI = null;
                        try
                        {
                            DLI = CreateItemFromUrl(url);

                            // appendMode keeps pasted order at the end of the list; the recursive
                            // call for embedded links uses it.
                            if (appendMode)
                                itemView.Items.Add(DLI);
                            else
                                itemView.Items.Insert(DLI);

                            if (reloadMode)
                                ProcessedList.Add(DLI);
                        }
                        catch (Exception e)
                        {
                            // If item creation throws, DLI stays null, the error text is shown and
                            // the continue below skips this URL.
                            itemView.Refresh();

                            MessageBox.Show(e.Message);
                        }

                        if (DLI == null)
                            continue;

                        // Shared 4000-character output buffer for the normalized link; the same
                        // size is passed to the native call as its limit.
                        UInt32 uiSize = 4000;
                        StringBuilder bufURL = new StringBuilder((int)uiSize);

                        int outUrlType = 0;
                        uint outUrlSubType = 0;

                        DliItemInfo el_info = DLI.UserData as DliItemInfo;

                        UInt32 outDHID = 0;

                        // Registers the URL natively and fills the buffer with the link to use,
                        // plus its type, subtype and a handle id stored later in el_info.Id.
                        int result = NativeDownloader.addJob_raw(DLI.Url, bufURL, uiSize, ref outUrlType, ref outUrlSubType, ref outDHID);
                        if (result != 0)
                        {
                            Log.Info("GetLinkType: " + outUrlType + ", subType: " + outUrlSubType);

                            int DRM_REQUIRED_BUFFER_SIZE = 100014;
                            // For this one result code the same call is made once more; any other
                            // nonzero code goes straight to the failure branch below.
                            if (result == DRM_REQUIRED_BUFFER_SIZE)
                            {
                                result = NativeDownloader.addJob_raw(DLI.Url, bufURL, uiSize, ref outUrlType, ref outUrlSubType, ref outDHID);

                                if (result != 0)
                                {
                                    Log.Error("GetLinkType failed: " + result);
                                }
                            }

                            // A failure marks the item Failed and moves on to the next URL in
                            // the paste.
                            if (Log != null && result != 0)
                            {
                                Log.Error("GetLinkType failed: " + result);

                                // The error code is kept on the item and its speed cleared, so the
                                // list shows a failed row with the error status text.
                                el_info.LastError = (uint)result;
                                el_info.DownloadSpeed = 0;
                                MediaDownloader.DownloadHelpers.ApplyErrorStatus(DLI, el_info.LastError, DLang.fRead_the_info_file__Line__34_Text);
                                DLI.State = DliItem.ItemState.Failed;

                                itemView.Refresh(true);
                                UpdateEmptyState();
                                continue;
                            }
                        }

                        String sNewLink = bufURL.ToString();

                        // A fresh buffer of the same size receives the embedded links if the page
                        // parser runs.
                        bufURL = new StringBuilder((int)uiSize);

                        // Type 8192 is a page that wraps other links. The placeholder item is
                        // removed and the extracted links are re-added in append mode. The
                        // recursive call handles the extracted links, and this call then moves on
                        // to the next URL in the paste.
                        if (outUrlType == 8192)
                        {
                            Cursor = Cursors.WaitCursor;
                            NativeDownloader.parsePageWithEmbeddedLinks(sNewLink, bufURL, uiSize);
                            Cursor = Cursors.Default;

                            string embeddedLinks = bufURL.ToString();

                            RemoveItem(DLI, false);

                            // No links found: the placeholder is already removed, and only
                            // OnlyAdded records that something was dropped.
                            if (String.IsNullOrEmpty(embeddedLinks))
                            {
                                OnlyAdded = true;
                                continue;
                            }

                            // makeCritical is true here, so the nested call never shows the
                            // closing notice. sendMessage false also keeps this call from showing
                            // it.
                            AddUrls(embeddedLinks, true, false, true, false, true);
                            sendMessage = false;
                            continue;
                        }

                        DLI.Url = sNewLink;
                        LastAddedRealDLI = DLI;

                        Cursor = Cursors.WaitCursor;

                        // Prompts about cookies only for type -7 with cookies off. On Yes,
                        // SetUseCookies writes 1 and sets IsAutoStart; on the next pass
                        // IsAutoStart is cleared and the stored value now reads 1, so the loop
                        // ends. IsAutoStart is false whenever the loop exits.
                        while (true)
                        {
                            if (IsAutoStart)
                                IsAutoStart = false;

                            if (outUrlType != -7)
                                break;

                            Boolean useCookies = Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), 1) != 0;
                            if (useCookies)
                                break;

                            DialogResult answer = MessageBoxEx.Show(DLang.qEnable_cookies_Text.Replace("\\n", "\n"),
                                                                    DLang.fUnsupported_URL_Line__3_Text,
                                                                    MessageBoxButtons.YesNo,
                                                                    MessageBoxIcon.Information);
                            if (answer != DialogResult.Yes)
                                break;

                            SetUseCookies(true);
                            Thread.Sleep(1500);
                        }

                        Cursor = Cursors.Default;

                        // DLI.Url already holds the normalized link from above, so OriginalUrl
                        // receives that value, not the pasted text.
                        el_info.OriginalUrl = DLI.Url;
                        el_info.UrlType = outUrlType;
                        el_info.Id = outDHID;

                        if (String.IsNullOrEmpty(sNewLink) == false)
                        {
                            if (DLI.Url != sNewLink)
                            {
                                DLI.Url = sNewLink;
                                Log.Info("Use normalized URL: " + DLI.Url);
                            }
                        }

                        // These three types mark the item Failed with error 1000; a message
                        // already on the item is kept, otherwise the error description or the
                        // invalid-format text is used.
                        if (outUrlType == -3 ||
                           outUrlType == -2 ||
                           outUrlType == -1)
                        {
                            el_info.LastError = 1000;
                            if (String.IsNullOrEmpty(el_info.LastErrorMessage) == true)
                            {
                                String szMessage = AlnoZa.TroubleShooter.BrareniaErrorDescription.getErrorDescription(el_info.LastError);
                                if (String.IsNullOrEmpty(szMessage) == true)
                                    szMessage = DLang.eInvalid_link_Format;

                                el_info.LastErrorMessage = szMessage;
                            }

                            MediaDownloader.DownloadHelpers.ApplyErrorStatus(DLI, el_info.LastError, DLang.fMissed_Link__Line__43_Text);
                            DLI.State = DliItem.ItemState.Failed;
                        }
                        else
                        {
                            // A true playListProcessing sends the item to detection as a video.
                            // Otherwise playlist-type links go to the parser and all others to
                            // detection.
                            Boolean enableDefaultPlayListProcessing = playListProcessing;

                            if (!enableDefaultPlayListProcessing)
                            {
                                Boolean isPlaylistLink = MediaDownloader.DownloadHelpers.IsPlaylistUrlType((AlnoZa.dlhpr_extern.UrlType)el_info.UrlType);

                                // For subtype 1 the user may be asked first; afterwards the stored
                                // PasteVideoAsPlaylist setting decides, and true routes the link
                                // to the parser.
                                if (isPlaylistLink && outUrlSubType == 1)
                                {
                                    Boolean bAskToCopyPlaylist = GetProvider().getBool(PropertyNames.AskToPastePlaylist.ToString());

                                    Log.Debug("AskToCopyPlaylist = " + bAskToCopyPlaylist);

                                    if (GetProvider().getBool(PropertyNames.AskToPastePlaylist.ToString()))
                                        ConfirmPasteAsPlaylist(DLI.Url);

                                    enableDefaultPlayListProcessing = !GetProvider().getBool(PropertyNames.PasteVideoAsPlaylist.ToString());
                                }
                                else
                                {
                                    enableDefaultPlayListProcessing = !isPlaylistLink;
                                }
                            }
                            if (enableDefaultPlayListProcessing)
                            {
                                DLI.Kind = DliItem.ItemKind.Video;

                                CreateDetectHelper().AddTask(DLI, VideoDownloadHelper.Mode.Detect, 0);
                            }
                            else
                            {
                                UInt32 plsz1 = 4000;
                                StringBuilder plbufURL1 = new StringBuilder((int)plsz1);

                                int plOutUrlType = outUrlType;
                                int plOutUrlSubType = (int)outUrlSubType;

                                // On success (0) the normalized playlist URL, type and subtype
                                // replace those on the item; otherwise the subtype from addJob_raw
                                // is kept. OriginalUrlSubtype stores that addJob_raw value in both
                                // cases.
                                int res = NativeDownloader.normalizePlaylistUrl(outDHID, DLI.Url, ref plOutUrlType, ref plOutUrlSubType, plbufURL1, plsz1);

                                if (res == 0)
                                {
                                    DLI.Url = plbufURL1.ToString();

                                    el_info.UrlType = plOutUrlType;
                                    el_info.UrlSubtype = plOutUrlSubType;
                                }
                                else
                                {
                                    el_info.UrlSubtype = (int)outUrlSubType;
                                }

                                el_info.OriginalUrlSubtype = (int)outUrlSubType;

                                DLI.Kind = DliItem.ItemKind.Playlist;
                                DLI.State = DliItem.ItemState.Opening;
                                GetPlaylistParser().AddTask(el_info.Id, DLI.Url, el_info.UrlType, plOutUrlSubType);
                            }
                        }

                        // A processed link, whether video, playlist or failed type, means the
                        // closing notice will not be shown.
                        sendMessage = false;

                        bufURL.Length = 0;
                        bufURL.Capacity = 0;
                        bufURL = null;

                        // With a logger present the empty-list view is updated and the log flushed
                        // after each item; otherwise the form is repainted.
                        if (Log != null)
                        {
                            UpdateEmptyState();
                            FlushLog();
                        }
                        else
                        {
                            RefreshControl(this);
                        }
                    }
                }

                // Lets pending window messages run before the final refresh and notice.
                Application.DoEvents();

                // The notice appears only if no link was processed and at least one was rejected
                // or yielded no embedded links. Automatic list refresh is turned back on first.
                if (sendMessage == true)
                {
                    // Automatic refresh is turned back on before the early return, so the list
                    // does not stay frozen.
                    if (OnlyAdded == true && !makeCritical)
                    {
                        itemView.RefreshUpdateOnItemCountChanged = true;
                        ShowInfoMessage("");
                        return;
                    }
                }

                itemView.RefreshUpdateOnItemCountChanged = true;
                // Scrolls the list to its top before the full refresh and the selection of the
                // last added item.
                itemView.Position = 0;

                itemView.Refresh(true);

                if (LastAddedRealDLI != null)
                {
                    itemView.SelectItem(LastAddedRealDLI);
                    itemView.Refresh(true);
                }

                if (Log != null)
                {
                    Log.Debug("AddPastedItems leave");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetFileName(string sServerURL)
        {
            // Keeps the text after the last '/' behind the slash prefix; with no '/', LastIndexOf
            // gives -1 and the whole string is kept.
            return AlnoZa.Utils.Host.VA_SLASH_STR + sServerURL.Substring(sServerURL.LastIndexOf('/') + 1);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Boolean IsValidUrl(String url)
        {
            Int32 len = url.Length;

            if (len < 5)
                return false;

            int pos = url.IndexOf(":");

            if (pos < 3)
                return false;

            return len - pos >= 2;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Boolean IsUrlInList(string url)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("isPlaylistItemsAddedAlready enter");
            }

            // Only the first list item with an identical URL that is not in the download queue
            // counts; matching is exact and case-sensitive.
            foreach (DliItem DLI1 in itemView.Items)
            {
                if (url != DLI1.Url)
                    continue;

                if (downloadQueue.Items.IndexOf(DLI1) >= 0)
                    continue;

                ConfirmPasteAddedUrls(url, DLI1.Title);

                // After the confirmation, the stored PasteAddedUrls setting decides whether the
                // URL is added again.
                return GetProvider().getBool(PropertyNames.PasteAddedUrls.ToString());
            }

            // No matching unqueued item was found, so the URL is treated as new and accepted.
            return true;
        }
        #endregion // Download

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetUseCookies(Boolean useCookies)
        {
            // Stores the cookie choice as 1 or 0 under the shared program key and sets
            // IsAutoStart; the cookie loop in AddUrls reads this key on its next pass.
            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), useCookies ? 1 : 0);
            IsAutoStart = true;
        }
    }
}
