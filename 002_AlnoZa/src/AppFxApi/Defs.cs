using System;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Names shared by the programs and their extenders: the property names (their ToString() is
    /// the settings key), the actions a host sends an extender, and a few common values.
    /// </summary>
    public static class Defs
    {
        /// <summary>Property names of the framework and its extenders.</summary>
        public enum PN
        {
            AccelerateEncoding, AddArtwork, AppId, AppPath, AppTitle, AppTitleWithVersion, AutoCompleteTags,
            AutoNumberTracks, AutoPasteUrl, AutoStart, BURN_TO_DL, Cancel, CheckForUpdatesIndex,
            CheckTranscoderAvailability, CheckUpdateResult, CreateITunesPlaylist, CreateM3UPlaylist, DISC_MODE,
            DefaultComment, DesiredVideoQuality, DontShowSubscriptionExpiredMsg, EnableM3UOption, EnableSounds,
            ExpiryDate, ForbidAccelerateEncodingOption, ForbidITunesOption, FormSize, IS_YT2_TYPE_CONVERTER,
            IncludeDownloadDate, IncludeOriginalFileName, IncludeUploadDate, IsActivated, LastCategoryIndex,
            LastPresetIndex, LogLevel, Logger, NamePostfix, NamePrefix, OutputFolder,
            ProgramTerminatedUnexpectedly, ProxyAddress, ProxyPassword, ProxyPort, ProxyUserName,
            REMOVE_DOWNLOAD_BACKUPS, ROLL_PROCESS, RecentlyActivated, SaveOriginalFiles, SeparatorIndex,
            ShutDown, SystemProxyAddress, SystemProxyPassword, SystemProxyPort, SystemProxyUserName,
            TEMP_FOLDER, TagsEditingEnabled, TranscoderAvailability, TranscoderAvailableType,
            WriteCurrentYearToTags
        }

        /// <summary>Actions a host window asks of its extender (IAppExtender.DoAction).</summary>
        public enum ACT
        {
            ModifyForm, NotifyTotalSize, OnAddToScaleBarChange, OnAllItemsComplete, OnAppExtenderOption,
            OnCultureChanged, OnDownload, OnMainAction, OnPresetChanged, OnShown, OnValidate, UpdateSize
        }

        /// <summary>Property names that all the maker's programs share.</summary>
        public enum CommonPN
        {
            CookiePolicy, UseCookies, UseProxy
        }

        /// <summary>Separates the values of a list kept in one property ("a;b").</summary>
        public const string ValueDelimiter = ";";

        /// <summary>Characters a file name may not hold.</summary>
        public const string FileNameInvalidChars = "\\/:*?\"<>|";

        /// <summary>
        /// True for a link the downloader can be given: an absolute http or https address, on
        /// any host (a local server at 127.0.0.1 too).
        /// </summary>
        public static bool isHostedDownloadUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
