using System;
using System.Net;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Network helpers: the proxy modes, checking that an address answers (through a proxy),
    /// and opening pages in the user's browser.
    /// </summary>
    public static class NetUtils
    {
        /// <summary>The stored proxy mode (setting UseProxy).</summary>
        public enum ProxyConfiguration
        {
            NoProxy,
            SystemProxy,
            ManualProxy,
        }

        public enum InternetConnectionError
        {
            OK,
            ProxyAuthenticationRequired,
            NoConnection,
        }

        private const int CheckTimeoutMs = 15000;

        /// <summary>"host" and "8080" give "http://host:8080".</summary>
        public static string MakeFullAdress(string address, string port)
        {
            string full = address.Contains("://") ? address : BrareniaUrls.kHttpPrefix + address;
            return string.IsNullOrEmpty(port) ? full : full + ":" + port;
        }

        /// <summary>
        /// Requests url, through the proxy when an address is given (else the system's). OK when
        /// it answers with a status below 400.
        /// </summary>
        public static InternetConnectionError checkConnectionWithSpecificAdress(string url, string proxyAddress, string proxyPort, string login, string password, ILogWriter log)
        {
            HttpStatusCode status = Request(url, proxyAddress, proxyPort, login, password, log);
            if (status == HttpStatusCode.ProxyAuthenticationRequired)
                return InternetConnectionError.ProxyAuthenticationRequired;
            return status != 0 && (int)status < 400 ? InternetConnectionError.OK : InternetConnectionError.NoConnection;
        }

        /// <summary>True when the proxy still asks for a login with these credentials.</summary>
        public static bool checkProxyAuthenticationRequired(string proxyAddress, string proxyPort, string login, string password, ILogWriter log)
        {
            return Request(BrareniaUrls.CompanyRootUrl, proxyAddress, proxyPort, login, password, log) == HttpStatusCode.ProxyAuthenticationRequired;
        }

        /// <summary>The status of a GET of url; 0 when no answer came.</summary>
        private static HttpStatusCode Request(string url, string proxyAddress, string proxyPort, string login, string password, ILogWriter log)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = CheckTimeoutMs;
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    WebProxy proxy = new WebProxy(MakeFullAdress(proxyAddress, proxyPort));
                    if (!string.IsNullOrEmpty(login))
                        proxy.Credentials = new NetworkCredential(login, password);
                    request.Proxy = proxy;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode;
            }
            catch (WebException ex)
            {
                if (log.IsDebugEnabled)
                    log.Debug("Request to " + url + " failed: " + ex.Message);
                HttpWebResponse response = ex.Response as HttpWebResponse;
                return response == null ? 0 : response.StatusCode;
            }
        }

        /// <summary>Opens url in the default browser. 0 when it was started.</summary>
        public static int OpenUrlInBrowser(string url)
        {
            try
            {
                FileUtils.ShellOpen(url);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Opens the store page in the user's language.</summary>
        public static int OpenStoreUrl()
        {
            return OpenUrlInBrowser(LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.StoreUrl, false, 0));
        }
    }
}
