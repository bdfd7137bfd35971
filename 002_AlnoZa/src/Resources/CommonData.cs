/*
 * Keeps fixed English message texts as public constants. The compiler copies a const's value into
 * every assembly that uses it, so a changed text here reaches those assemblies only when they are
 * rebuilt. Most members are whole sentences for message boxes and status lines, a few are short
 * labels, and some are fragments meant to be joined with other text, as their trailing spaces and
 * placeholder show.
 */
namespace AlnoZa.Resources
{
    /// <summary>
    /// Texts shared by the maker's programs. Its assembly also holds the start-up picture
    /// (the embedded resource that Startup.Bootstrap shows as the splash).
    /// </summary>
    public static class CommonData
    {
        public const string ANewVersionIsAvailable = "A new version is available.";
        public const string BeAbleSetTagsAfterDownloadComplete = "You can set the tags once the download is complete.";
        public const string BestQuality = "Best quality";
        /// <summary>
        /// A composite format with one placeholder, e.g. string.Format(BuyJustFor_template, price)
        /// gives "Buy just for " followed by the price.
        /// </summary>
        public const string BuyJustFor_template = "Buy just for {0}";
        public const string Confirm = "Confirm";
        public const string ConversionCompleteSuccessful = "The conversion is complete.";
        public const string ConversionError = "Conversion error";
        public const string CreateDVD = "Create DVD";
        public const string DVDVideoCreation = "Creating the DVD video...";
        public const string DirectoryNotWritable = "The folder cannot be written to.";
        public const string DontAskAgain = "Don't ask again";
        public const string DownloadItNow = "Download it now";
        public const string Dvd = "DVD";
        public const string DvdDl = "DVD DL";
        public const string Error = "Error";
        public const string FAQ = "FAQ";
        public const string Forum = "Forum";
        public const string Information = "Information";
        public const string InstallationFailed = "The installation failed.";
        public const string InternetExplorerHasToBeClosed = "Internet Explorer has to be closed.";
        public const string LicenseHasExpired = "The licence has expired.";
        public const string MnSavePreset = "Save the preset first.";
        public const string MsgIsExamOver = "The trial period is over.";
        /// <summary>
        /// Differs from ANewVersionIsAvailable in wording and in having no final period.
        /// </summary>
        public const string NewVersionIsAvailable = "A new version is available";
        public const string OccupiedSpace = "Occupied space:";
        public const string PremiumMembership = "Premium membership";
        public const string PrerequisitesAreMissing = "Some components the program needs are missing.";
        public const string RegLimitExceeded = "The key has been activated on too many computers.";
        public const string RegistrationIsComplete = "The registration is complete.";
        public const string SystemError = "System error";
        /// <summary>
        /// Ends with a space so that a name can be appended directly.
        /// </summary>
        public const string ThereIsNewVersion = "There is a new version of ";
        /// <summary>
        /// Ends with a space after the colon so that a numeric code can be appended, e.g. "...
        /// Error code: 404".
        /// </summary>
        public const string UpdateCheckFailed = "The check for updates failed. Error code: ";
        public const string VersionIsUpToDate = "The version is up to date";
        public const string WrongActivationKey = "The activation key is wrong.";
    }
}
