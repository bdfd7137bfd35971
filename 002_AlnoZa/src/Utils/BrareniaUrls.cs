using System.Configuration;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The addresses of the maker's servers and pages. None of them is built into the program:
    /// each comes from the setting of its name (appSettings of the program's .config), and with no
    /// setting from a server on this machine (ServerRoot, http://127.0.0.1:8080/ by default).
    /// A template holds {lang} where LocaleUtils puts the language code.
    /// </summary>
    public static class BrareniaUrls
    {
        public const string kHttpPrefix = "http://";

        public static string ServerRoot = Setting("ServerRoot", "http://127.0.0.1:8080/");

        public static string CompanyRootUrl = Setting("CompanyRootUrl", ServerRoot);
        public static string CompanyWwwRoot = Setting("CompanyWwwRoot", ServerRoot);
        public static string CompanyWwwRootUrlLangTemplate = Setting("CompanyWwwRootUrlLangTemplate", ServerRoot + "{lang}/");
        public static string AdsParamsXml = Setting("AdsParamsXml", ServerRoot + "ads.xml");
        public static string UpdateDirectoryUrl = Setting("UpdateDirectoryUrl", ServerRoot + "update/");
        public static string StoreUrl = Setting("StoreUrl", ServerRoot + "{lang}/store/");
        public static string SupportUrl = Setting("SupportUrl", ServerRoot + "support/");
        public static string DonateUrl = Setting("DonateUrl", ServerRoot + "donate/");
        public static string ForumUrl = Setting("ForumUrl", ServerRoot + "forum/");
        public static string ForumsUrlPart = Setting("ForumsUrlPart", "forum/");
        public static string GuidesUrlPart = Setting("GuidesUrlPart", "guides/");
        public static string FaqErrDldPart = Setting("FaqErrDldPart", "faq/");
        public static string FromBrareniaAppPart = Setting("FromBrareniaAppPart", "?from=app");
        public static string DownloadUrlForApps = Setting("DownloadUrlForApps", ServerRoot + "download/{0}{1}");
        public static string AboutCuda = Setting("AboutCuda", ServerRoot + "about/cuda/");
        public static string AboutAti = Setting("AboutAti", ServerRoot + "about/ati/");
        public static string FacebookRedirectUrlTemplate = Setting("FacebookRedirectUrlTemplate", ServerRoot + "{lang}/facebook/");
        public static string TwitterRedirectUrlTemplate = Setting("TwitterRedirectUrlTemplate", ServerRoot + "{lang}/twitter/");
        public static string GooglePlusRedirectUrlTemplate = Setting("GooglePlusRedirectUrlTemplate", ServerRoot + "{lang}/googleplus/");

        private static string Setting(string name, string fallback)
        {
            string value = null;
            try { value = ConfigurationManager.AppSettings[name]; } catch (ConfigurationException) { }
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
