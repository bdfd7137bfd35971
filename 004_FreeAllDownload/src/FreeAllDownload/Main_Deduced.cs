/*
 * Adds helpers to the main form for user prompts, artwork and tag writing, debug reporting,
 * download slots and network settings, with every text taken from StringTable by numeric ID.
 * ApplyArtwork picks an artwork file, calling SaveThumbnailToTemp when no artwork file exists, and
 * then passes the item's ConvItem to WriteConversionMetadata to write the tags. ShowUpdatePrompt
 * gets its two dialog texts from two lookups keyed on the current culture. UpdateProxySettings
 * reads the stored proxy settings and applies them to both the native downloader and the default
 * web proxy. ApplyRequestThrottle keeps a counter in ItemRetryCounts and reports through
 * BuildDebugReport, which builds text only when debug logging is on.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.BrareniaMain
    {
        /// <summary>
        /// Returns the message text for the first prompt in ShowUpdatePrompt. A null culture and an
        /// unmatched culture both fall through to the same entry, 7014, so only the two listed
        /// cultures get their own text.
        /// </summary>
        private string ResolveLanguageCode()
        {
            string culture = locMgr.CurrentCulture;
            if (culture == null)
            {
                return StringTable.StringResources2.GetString(7014);
            }
            if (culture == StringTable.StringResources2.GetString(6734))
            {
                return StringTable.StringResources2.GetString(6762);
            }
            if (culture == StringTable.StringResources2.GetString(6748))
            {
                return StringTable.StringResources2.GetString(6874);
            }
            return StringTable.StringResources2.GetString(7014);
        }

        /// <summary>
        /// Works like ResolveLanguageCode with its own entries and gives the text of the second
        /// prompt. For example, a culture equal to entry 7150 yields entry 7178.
        /// </summary>
        private string ResolveRegionCode()
        {
            string culture = locMgr.CurrentCulture;
            if (culture == null)
            {
                return StringTable.StringResources2.GetString(7874);
            }
            if (culture == StringTable.StringResources2.GetString(7150))
            {
                return StringTable.StringResources2.GetString(7178);
            }
            if (culture == StringTable.StringResources2.GetString(7164))
            {
                return StringTable.StringResources2.GetString(7476);
            }
            return StringTable.StringResources2.GetString(7874);
        }

        private bool ShowUpdatePrompt()
        {
            // Both texts are resolved before either dialog appears.
            string offerText = ResolveLanguageCode();
            string confirmText = ResolveRegionCode();
            // Cancel and No both end the prompt with false, and the browser is not opened.
            if (MessageBox.Show(this, offerText, (string)GetConfirmText(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk) != DialogResult.Yes)
            {
                return false;
            }
            // A nonzero result from opening the browser is logged but does not stop the flow, so
            // the second dialog still appears.
            if (NetUtils.OpenUrlInBrowser(StringTable.StringResources2.GetString(8184)) != 0)
            {
                Log.Error(StringTable.StringResources2.GetString(8270));
            }
            // Returns true only when the user confirms the second dialog with OK.
            return MessageBox.Show(this, confirmText, (string)GetConfirmText(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK;
        }

        /// <summary>
        /// Counts in the whole-number part of value. For example, 15.7 becomes 15, and with a
        /// stored count of 0 the gap is 15, which is more than 10, so a debug report is built.
        /// </summary>
        private void ApplyRequestThrottle(double value)
        {
            ulong baseKey = 0ul;
            ulong offset = 0ul;
            ulong key = baseKey + offset;
            int current = (int)value;
            // Creates the entry on first use so the reads below can't throw KeyNotFoundException.
            if (!ItemRetryCounts.ContainsKey(key))
            {
                ItemRetryCounts.Add(key, 0);
            }
            // A stored count above the current value restarts the count from zero before the gap
            // is measured.
            if (ItemRetryCounts[key] > current)
            {
                ItemRetryCounts[key] = 0;
            }
            if (current - ItemRetryCounts[key] > 10)
            {
                BuildDebugReport(string.Concat(new object[]
                {
                    StringTable.StringResources2.GetString(8346),
                    offset,
                    StringTable.StringResources2.GetString(8426),
                    baseKey.ToString(),
                    StringTable.StringResources2.GetString(8432)
                }), StringTable.StringResources2.GetString(8440), "", (float)value);
                ItemRetryCounts[key] = current;
            }
            ItemRetryCounts[key] = 0;
        }

        /// <summary>
        /// Returns the path of the saved thumbnail, or null if saving fails. Callers must handle
        /// that null.
        /// </summary>
        private string SaveThumbnailToTemp(DliItem item)
        {
            Log.Debug(StringTable.StringResources2.GetString(8456));
            string folder = (item.UserData as DliItemInfo).OutputFolder;
            // With no output folder set on the item, the thumbnail goes to the application's temp
            // directory.
            if (string.IsNullOrEmpty(folder))
            {
                folder = (string)GetTempDirectory();
            }
            // The name comes from FileUtils.GetTempFileName with the item title and a fixed suffix
            // appended.
            string path = string.Concat(FileUtils.GetTempFileName(item.Title, folder, string.Concat(StringTable.StringResources2.GetString(8490), item.Title)), StringTable.StringResources2.GetString(8514));
            try
            {
                SaveImageToFile(item.Thumbnail, path);
            }
            catch
            {
                Log.Debug(StringTable.StringResources2.GetString(8526));
                return null;
            }
            return path;
        }

        /// <summary>
        /// Items whose selected format is JPEG skip artwork and tag writing entirely, because this
        /// check returns before WriteConversionMetadata.
        /// </summary>
        private void ApplyArtwork(DliItem item)
        {
            VssHelpers.StreamDef format = (item.UserData as DliItemInfo).GetSelectedFormat();
            if (!ReferenceEquals(format, null) && format.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG)
            {
                return;
            }
            try
            {
                AddDownloadHints(item);
                DliItemInfo info = item.UserData as DliItemInfo;
                ConversionInfo conversionInfo = info.ConvItem.Info as ConversionInfo;
                // When no output path is set yet, the name after conversion is used, with the name
                // after download as the fallback.
                if (string.IsNullOrEmpty(info.ConvItem.OutFilePath))
                {
                    info.ConvItem.OutFilePath = string.IsNullOrEmpty(info.OutputFileNameAfterConversion) ? info.OutputFileNameAfterDownloading : info.OutputFileNameAfterConversion;
                }
                // An existing artwork file is used first. Otherwise the thumbnail is saved, and
                // that may return null. File.Exists returns false for null, so a failed save leads
                // to the frame-as-artwork branch.
                string artworkPath = File.Exists(item.YTArtworkPath) ? item.YTArtworkPath : SaveThumbnailToTemp(item);
                if (File.Exists(artworkPath))
                {
                    conversionInfo.Artworks.Add(ArtworkType.FromYoutube, artworkPath);
                    conversionInfo.Artworks.UsableArtwork = ArtworkType.FromYoutube;
                }
                else
                {
                    conversionInfo.Artworks.UsableArtwork = ArtworkType.FrameAsArtwork;
                }
            }
            catch
            {
            }
            // Runs outside the try, so the tags are written even when artwork setup threw.
            WriteConversionMetadata((item.UserData as DliItemInfo).ConvItem);
        }

        private void WriteConversionMetadata(ConversionItem item)
        {
            Log.Debug(StringTable.StringResources2.GetString(8588));
            ConversionInfo info = item.Info as ConversionInfo;
            // With tag auto-complete on, the tags are looked up instead of only copying the
            // artwork file name.
            if (GetProvider().getBool(Defs.PN.AutoCompleteTags.ToString()))
            {
                // Locking ActiveItem serializes the lookup with any other code that locks the same
                // object.
                lock (ActiveItem)
                {
                    LookupTagsForItem(item);
                }
            }
            else
            {
                info.ArtworkFileName = info.Artworks.GetUsableArtworkFile();
            }
            try
            {
                // Without an output path nothing is written. A writer failure is only logged at
                // debug level, so the caller never sees it.
                if (!string.IsNullOrEmpty(item.OutFilePath))
                {
                    GetMediaTagsWriter().Write(item.OutFilePath, info);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(string.Concat(StringTable.StringResources2.GetString(8618), ex.Message));
            }
        }

        private void BuildDebugReport(string header, string detail, string extra, float value)
        {
            // Returns early so no string building is done when debug output would be thrown away.
            if (!Log.IsDebugEnabled)
            {
                return;
            }
            StringBuilder report = new StringBuilder(header);
            report.AppendFormat(StringTable.StringResources2.GetString(8664), detail);
            // An empty extra appends a fixed text instead of the formatted one, so that part
            // always appears in the report.
            if (string.IsNullOrEmpty(extra))
            {
                report.Append(StringTable.StringResources2.GetString(8692));
            }
            else
            {
                report.AppendFormat(StringTable.StringResources2.GetString(8678), extra);
            }
            // Zero and negative values leave the value part out of the report.
            if (value > 0f)
            {
                report.AppendFormat(StringTable.StringResources2.GetString(8698), value);
            }
            Log.Debug(report.ToString());
        }

        private int GetMaxConcurrentSlots()
        {
            // Only an activated copy reads the configured slot count, with ItemCounter as the
            // fallback; otherwise downloads run one at a time.
            if (m_bActivated)
            {
                return GetProvider().@get<int>(PropertyNames.SlotsForContentDownload.ToString(), ItemCounter);
            }
            return 1;
        }

        private void ApplyNicoVideoCredentials()
        {
            Log.Debug(StringTable.StringResources2.GetString(8712));
            // A missing login is passed to the native downloader as an empty string, not null.
            NativeDownloader.setProperty(StringTable.StringResources2.GetString(8766), GetProvider().getString(PropertyNames.NicoVideoLogin.ToString()) ?? "");
            // The stored password is passed through ecdc.make before it is set, and a null result
            // becomes an empty string.
            NativeDownloader.setProperty(StringTable.StringResources2.GetString(8782), ecdc.make(GetProvider().getString(PropertyNames.NicoVideoPasswd.ToString()), PropertyNames.NicoVideoPasswd.ToString(), false) ?? "");
        }

        protected override void UpdateProxySettings()
        {
            Log.Debug(StringTable.StringResources2.GetString(8798));
            try
            {
                // The stored integer is cast to the enum. The default value means no proxy, so
                // address, port and credentials all stay empty.
                NetUtils.ProxyConfiguration configuration = (NetUtils.ProxyConfiguration)GetProvider().getInt(Defs.CommonPN.UseProxy.ToString());
                bool useProxy = configuration != default(NetUtils.ProxyConfiguration);
                // The system-proxy setting reads the System* keys, and any other nonzero setting
                // reads the manual proxy keys.
                bool useSystemProxy = configuration == NetUtils.ProxyConfiguration.SystemProxy;
                string userName = useProxy ? GetProvider().getString(useSystemProxy ? Defs.PN.SystemProxyUserName.ToString() : Defs.PN.ProxyUserName.ToString()) : "";
                string password = useProxy ? GetProvider().getString(useSystemProxy ? Defs.PN.SystemProxyPassword.ToString() : Defs.PN.ProxyPassword.ToString()) : "";
                string address = useProxy ? GetProvider().getString(useSystemProxy ? Defs.PN.SystemProxyAddress.ToString() : Defs.PN.ProxyAddress.ToString()) : "";
                string port = useProxy ? GetProvider().getString(useSystemProxy ? Defs.PN.SystemProxyPort.ToString() : Defs.PN.ProxyPort.ToString()) : "";
                // The native downloader gets the settings even when they are empty, so turning the
                // proxy off also clears its settings there.
                NativeDownloader.init(address, port, userName, password);
                // An empty address clears the default web proxy. A non-empty address builds a URL
                // from the trimmed address and the port.
                if (!string.IsNullOrEmpty(address))
                {
                    string proxyUrl = string.Concat(StringTable.StringResources2.GetString(8848), TrimText(address), StringTable.StringResources2.GetString(8866), port.ToString());
                    Uri proxyUri = null;
                    try
                    {
                        // If parsing fails, the error is logged and proxyUri stays null, but a
                        // WebProxy is still built from it below.
                        proxyUri = new Uri(proxyUrl);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(string.Concat(StringTable.StringResources2.GetString(8872), ex.ToString()));
                    }
                    // Credentials are attached only when a user name is set, and the password is
                    // used as it is.
                    if (!string.IsNullOrEmpty(userName))
                    {
                        SetDefaultWebProxy(new WebProxy(proxyUri, false, null, new NetworkCredential(userName, password)));
                    }
                    else
                    {
                        SetDefaultWebProxy(new WebProxy(proxyUri));
                    }
                }
                else
                {
                    SetDefaultWebProxy(null);
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Concat(StringTable.StringResources2.GetString(8932), ex.Message));
            }
            Log.Debug(StringTable.StringResources2.GetString(9000));
        }
    }
}
