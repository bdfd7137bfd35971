/*
 * Loads ad settings and banner entries from an XML document into static lists, then picks banners
 * from those lists by weighted random choice. getAdsParams reads the XML once. It sets the
 * visibility flags and the rotation period, turns each 728x90 or 468x60 AdsUrl element into a
 * CommonAdsUrl or BrareniaUrl in bannerLinks, and hands BlackList and WhiteList sections to their
 * own readers. It sums hashes of the values it reads and compares the total with the cs element,
 * and a mismatch can cancel the load. After a load, unset frequencies are filled in, and the
 * getRandom methods draw from the lists filtered by the current UI language and the "win" OS tag.
 * Internal links come from a fixed URL table paired with images chosen by language.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using System.Threading;
using System.Drawing;

namespace AlnoZa.Utils
{
    public class AdsHelper
    {
        /// <summary>
        /// Big entries are built only from 728x90 sizes and Small entries only from 468x60 sizes.
        /// </summary>
        public enum LinkType { Big, Small };

        public enum BrareniaInternalLinkType { WantAdsHere, Donate, Subscribe, Facebook, Twitter, GooglePlus};

        /// <summary>
        /// One parsed ad entry. Frequency is its weight in GetRandomLink, RightHash holds the cs
        /// attribute and RealHash a sum computed from the entry's attributes. IsShown starts false
        /// and is set once GetRandomLink returns the entry.
        /// </summary>
        public class CommonAdsUrl
        {
            public string Url { get; set; }
            public uint Frequency { get; set; }
            public long RightHash { get; set; }
            public long RealHash { get; set; }
            public LinkType Type { get; set; }
            public string OS { get; set; }
            public bool Rotated { get; set; }
            /// <summary>
            /// Together with Rotated, this decides reuse: an entry with Rotated false is returned
            /// at most once, because IsShown stays true afterwards.
            /// </summary>
            public bool IsShown { get; set; }
            public string Lang { get; set; }

            public CommonAdsUrl(Int64 cs1, Int64 cs2, string url, uint fr, LinkType type, string lang, string sOs, bool rotated = true)
            {
                RightHash = cs1;
                RealHash = cs2;
                Url = url;
                Frequency = fr;
                Type = type;
                Lang = lang;
                OS = sOs;
                Rotated = rotated;
                IsShown = false;
            }
        }

        /// <summary>
        /// An entry whose AdsUrl element carried an image attribute; getRandomBrareniaLink picks
        /// only from these.
        /// </summary>
        public class BrareniaUrl : CommonAdsUrl
        {
            public string ImageUrl { get; set; }
            
            public BrareniaUrl(Int64 cs1, Int64 cs2, string url, string imageUrl, uint fr, LinkType type, string lang, string sOs, bool rotated = true)
                : base(cs1, cs2, url, fr, type, lang, sOs, rotated)
            {
                ImageUrl = imageUrl;
            }
        }

        /// <summary>
        /// A built-in link with an image already loaded from resources rather than a URL, created
        /// fresh by getRandomBrareniaInternalLink on each call.
        /// </summary>
        public class InternalBrareniaAds : CommonAdsUrl
        {
            public System.Drawing.Image image { get; set; }

            public InternalBrareniaAds(Int64 cs1, Int64 cs2, string url, System.Drawing.Image im, uint fr, LinkType type, string lang, string sOs, bool rotated = true)
                : base(cs1, cs2, url, fr, type, lang,sOs, rotated)
            {
                image = im;
            }
        }

        /// <summary>
        /// getAdsParams clears these two lists, and ReadWhiteListLinks skips any white-list URL
        /// already present in them.
        /// </summary>
        public static IList<string> bigBannerLinks = new List<string>();
        public static IList<string> smallBannerLinks = new List<string>();


        /// <summary>
        /// getAdsParams adds to this list and does not clear it first, so a second call appends to
        /// what an earlier call left.
        /// </summary>
        public static IList<CommonAdsUrl> bannerLinks = new List<CommonAdsUrl>();

        public static IList<string> blackListPatterns = new List<string>();

        public static IList<CommonAdsUrl> whiteList = new List<CommonAdsUrl>();

        /// <summary>
        /// Only these language codes get a "code/" segment in internal link URLs. Any other UI
        /// language gets the unprefixed URL.
        /// </summary>
        public static IList<string> supportedLangForInternalAds = new List<string> 
        { 
            "de", "fr", "it", "es", "pt", "br", "cn", "tw", "jp", "pl", "ru", "tr"
        };

        public static IDictionary<BrareniaInternalLinkType, string> brareniaInternalAdsLinks = new Dictionary<BrareniaInternalLinkType, string>();

        /// <summary>
        /// Stays false until getAdsParams reads an AdsVisible element whose content parses to
        /// exactly 1.
        /// </summary>
        public static bool adsVisible = false;
        public static bool vpnOfferVisible = false;

        /// <summary>
        /// Overwritten by the RotInt element. If its content does not parse as an int, int.TryParse
        /// writes 0 here, not 120.
        /// </summary>
        public static int rotationPeriodInSec = 120;

        private const string AdsVisible_PN = "AdsVisible";
        private const string VpnOfferVisible_PN = "VpnOfferVisible";
        private const string AdsUrl_PN = "AdsUrl";
        private const string RotInt_PN = "RotInt";
        private const string OS_PN = "os";

        private const string Rot_PN = "rot";
        private const string Url_PN = "url";
        private const string Cs_PN = "cs";
        private const string Image_PN = "image";
        private const string Width_PN = "width";
        private const string Height_PN = "height";
        private const string BlackList_PN = "BlackList";
        private const string WhiteList_PN = "WhiteList";
        private const string UrlPattern_PN = "urlPattern";
        private const string Var_PN = "var";
        private const string Language_PN = "language";

        /// <summary>
        /// Raised after a load whose checksum matches, or whose checksum is not enforced.
        /// </summary>
        public static VoidDelegate AdsParamsRecieved;
        public static Exception LastError;
        private static ILogWriter Log;

        /// <summary>
        /// Besides reporting failures, whether this is set decides whether a checksum mismatch
        /// cancels the load.
        /// </summary>
        public static VoidStringDelegate SendWebBrowserErrorLog;

        private static Random randomizer = new Random();

        public static void SetLogger(ILogWriter log)
        {
            Log = log;
        }

        /// <summary>
        /// Fills the internal link table before any static member is used, so
        /// getRandomBrareniaInternalLink can rely on it.
        /// </summary>
        static AdsHelper()
        {
            InitBrareniaInternalAdsLinks();
        }

        public static void getAdsParams()
        {
            if (Log != null) Log.Debug("getAdsParams thread started");
            // Earlier errors are cleared so that LastError describes only this run. Inner catches
            // record a failure and go on reading.
            LastError = null;
            bigBannerLinks.Clear();
            smallBannerLinks.Clear();
            XmlTextReader reader = null;

            Int64 rightHash = 0;
            Int64 currentHash = 0;
            // The checksum is enforced only when a cs element was read successfully. Without one,
            // any content is accepted.
            bool areHashesSet = false;

            try
            {
                reader = new XmlTextReader(BrareniaUrls.AdsParamsXml);
                // With no resolver, the reader does not fetch external resources such as DTDs that
                // the document refers to.
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name.Equals(AdsVisible_PN))
                            {
                                // The starting value 1 survives only if reading the content
                                // throws. UInt32.TryParse writes 0 on failure, so "1" shows ads,
                                // while "2" and "abc" hide them.
                                UInt32 intVal = 1;
                                try
                                {
                                    string str = reader.ReadElementContentAsString();
                                    UInt32.TryParse(str, out intVal);
                                    // Each scalar value's string hash is added to the running
                                    // total that is compared with the cs element at the end.
                                    rightHash += str.GetHashCode();
                                }
                                catch (Exception ex)
                                {
                                    LastError = ex;
                                }
                                adsVisible = (intVal == 1) ? true : false;
                            }
                            else
                                if (reader.Name.Equals(VpnOfferVisible_PN))
                                {
                                    UInt32 intVal = 1;
                                    try
                                    {
                                        string str = reader.ReadElementContentAsString();
                                        UInt32.TryParse(str, out intVal);
                                        rightHash += str.GetHashCode();
                                    }
                                    catch (Exception ex)
                                    {
                                        LastError = ex;
                                    }
                                    vpnOfferVisible = (intVal == 1) ? true : false;
                                }
                                else if (reader.Name.Equals(Cs_PN))
                                {
                                    try
                                    {
                                        // The expected total. It is compared with rightHash only
                                        // after the whole document has been read.
                                        currentHash = reader.ReadElementContentAsLong();
                                        areHashesSet = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        LastError = ex;
                                    }
                                }
                                else if (reader.Name.Equals(RotInt_PN))
                                {
                                    try
                                    {
                                        string str = reader.ReadElementContentAsString();
                                        int.TryParse(str, out rotationPeriodInSec);
                                        rightHash += str.GetHashCode();
                                    }
                                    catch (Exception ex)
                                    {
                                        LastError = ex;
                                    }
                                }
                                else if (reader.Name.Equals(AdsUrl_PN))
                                {
                                    string lang = reader.GetAttribute(Language_PN);
                                    string adsUrl = reader.GetAttribute(Url_PN);
                                    string imageUrl = reader.GetAttribute(Image_PN);
                                    string sWidth = reader.GetAttribute(Width_PN);
                                    string sHeight = reader.GetAttribute(Height_PN);
                                    string sVar = reader.GetAttribute(Var_PN);
                                    string sRotated = reader.GetAttribute(Rot_PN);
                                    string os = reader.GetAttribute(OS_PN);

                                    // The hashes of all non-empty attribute strings here are
                                    // summed into the entry's RealHash. A missing attribute adds
                                    // nothing.
                                    string[] parsNames = new string[] { sWidth, sHeight, adsUrl, imageUrl, sVar, sRotated, os, lang };
                                    
                                    uint width, height, fr = 0;
                                    Int64 realCs = 0;
                                    UInt32.TryParse(sWidth, out width);
                                    UInt32.TryParse(sHeight, out height);
                                    UInt32.TryParse(sVar, out fr);
                                    Int64.TryParse(reader.GetAttribute(Cs_PN), out realCs);
                                    // The per-entry cs attribute feeds the document checksum. A
                                    // missing or unparsable value adds 0.
                                    rightHash += realCs;

                                    Int64 sum = 0;

                                    foreach (string sPar in parsNames)
                                    {
                                        if (!String.IsNullOrEmpty(sPar))
                                        {
                                            int hash = sPar.GetHashCode();
                                            sum += hash;
                                        }
                                    }

                                    // Only a present, non-empty rot value other than exactly
                                    // "true" turns rotation off. For example, "false" and "True"
                                    // both give false, while a missing attribute gives true.
                                    bool rotatedFlag = (!String.IsNullOrEmpty(sRotated) && !sRotated.Equals("true")) ? false : true;

                                    // Only 728x90 (Big) and 468x60 (Small) entries are kept; any
                                    // other size is dropped. Entries with an image attribute
                                    // become BrareniaUrl so getRandomBrareniaLink can select them.
                                    if (width == 728 && height == 90)
                                    {
                                        CommonAdsUrl tmpAdsUrl = String.IsNullOrEmpty(imageUrl)
                                            ? new CommonAdsUrl(realCs, sum, adsUrl, fr, LinkType.Big, lang, os, rotatedFlag)
                                            : new BrareniaUrl(realCs, sum, adsUrl, imageUrl, fr, LinkType.Big, lang, os, rotatedFlag);

                                        bannerLinks.Add(tmpAdsUrl);
                                    }
                                    else if (width == 468 && height == 60)
                                    {
                                        CommonAdsUrl tmpAdsUrl = String.IsNullOrEmpty(imageUrl)
                                            ? new CommonAdsUrl(realCs, sum, adsUrl, fr, LinkType.Small, lang, os, rotatedFlag)
                                            : new BrareniaUrl(realCs, sum, adsUrl, imageUrl, fr, LinkType.Small, lang, os, rotatedFlag);

                                        bannerLinks.Add(tmpAdsUrl);
                                    }
                                }
                                else if (reader.Name.Equals(BlackList_PN))
                                {
                                    // The nested reader consumes nodes up to the closing BlackList
                                    // tag, so this loop resumes after the section.
                                    ReadBlackListPatterns(reader);
                                }
                                else if (reader.Name.Equals(WhiteList_PN))
                                {
                                    ReadWhiteListLinks(reader);
                                }
                            break;
                        default:
                            break;
                    }
                }

                reader.Close();

                // Example: AdsVisible "1", RotInt "60" and two entries with cs 5 and 7 must give a
                // cs element equal to hash("1") + hash("60") + 12. On a mismatch, the load is
                // rejected only if SendWebBrowserErrorLog is set.
                if (areHashesSet && currentHash != rightHash)
                {
                    if (SendWebBrowserErrorLog != null)
                    {
                        // Ads are hidden, and the return skips the AdsParamsRecieved event,
                        // frequency filling and the closing debug message, but bannerLinks keeps
                        // the entries already added.
                        adsVisible = false;
                        SendWebBrowserErrorLog("Failed to read ads.xml");
                        return;
                    }
                }

                // Listeners run before UpdateOccurFrequency. While a handler runs, entries without
                // a var attribute still have Frequency 0.
                if (AdsParamsRecieved != null) AdsParamsRecieved();

                UpdateOccurFrequency();
            }
            catch (Exception ex)
            {
                // Any exception escaping the loop ends the whole parse here. This includes one
                // thrown by a nested list reader.
                LastError = ex;
                if (SendWebBrowserErrorLog != null)
                {
                    SendWebBrowserErrorLog("Failed to read ads.xml");
                }
            }

            if (Log != null) Log.Debug("getAdsParams thread finished");

        }

        private static void ReadWhiteListLinks(XmlTextReader reader)
        {
            // Reads until the closing WhiteList tag and collects only 728x90 and 468x60 AdsUrl
            // entries into whiteList.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name.Equals(AdsUrl_PN))
                        {
                            string lang = reader.GetAttribute(Language_PN);
                            string adsUrl = reader.GetAttribute(Url_PN);
                            uint width, height, fr = 0;
                            UInt32.TryParse(reader.GetAttribute(Width_PN), out width);
                            UInt32.TryParse(reader.GetAttribute(Height_PN), out height);
                            UInt32.TryParse(reader.GetAttribute(Var_PN), out fr);
                            int cs;
                            // Unlike banner entries, the cs value here is parsed as int, and it
                            // does not feed the document checksum.
                            int.TryParse(reader.GetAttribute(Cs_PN), out cs);
                            string sRotated = reader.GetAttribute(Rot_PN);
                            bool rotatedFlag = (!String.IsNullOrEmpty(sRotated) && !sRotated.Equals("true")) ? false : true;
                            string os = reader.GetAttribute(OS_PN);

                            // Width and height are hashed from their parsed numbers, so "0728"
                            // hashes as "728". An AdsUrl element without a url attribute throws
                            // here, and getAdsParams' catch then stops the whole parse.
                            int tmpCs = width.ToString().GetHashCode() + height.ToString().GetHashCode() + adsUrl.GetHashCode();

                            if (fr > 0) tmpCs += fr.ToString().GetHashCode();
                            if (!String.IsNullOrEmpty(lang)) tmpCs += lang.ToString().GetHashCode();
                            if (!String.IsNullOrEmpty(sRotated)) tmpCs += sRotated.ToString().GetHashCode();

                            if (width == 728 && height == 90 && !bigBannerLinks.Contains(adsUrl))
                                whiteList.Add(new CommonAdsUrl(cs, tmpCs, adsUrl, fr, LinkType.Big, lang, os, rotatedFlag));

                            else if (width == 468 && height == 60 && !smallBannerLinks.Contains(adsUrl))
                                whiteList.Add(new CommonAdsUrl(cs, tmpCs, adsUrl, fr, LinkType.Small, lang, os, rotatedFlag));
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name.Equals(WhiteList_PN))
                        {
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private static void UpdateOccurFrequency()
        {
            // Both lists are normalized separately, so each one's weights are shared out against a
            // total of 100.
            UpdateOccurFrequency(whiteList);
            UpdateOccurFrequency(bannerLinks);
        }

        /// <summary>
        /// Gives every entry with Frequency 0 an equal share of what the set frequencies leave
        /// below 100. Example: weights 30, 20, 0, 0 sum to 50, and each unset entry gets (100 - 50)
        /// / 2 = 25. Integer division drops the remainder: with three unset entries, each gets 16.
        /// If the set weights reach 100 or more, unset entries get 0 and can never be drawn.
        /// </summary>
        private static void UpdateOccurFrequency(IList<CommonAdsUrl> links)
        {
            IList<CommonAdsUrl> linksWithoutFreqParam = new List<CommonAdsUrl>();
            uint fr = 0;

            foreach (var link in links)
            {
                if (link.Frequency == 0)
                {
                    linksWithoutFreqParam.Add(link);
                    continue;
                }
                fr += link.Frequency;
            }
            if (linksWithoutFreqParam.Count != 0)
            {
                // If this gives a non-zero share, later calls treat these entries as set and count
                // them toward the 100.
                uint incFr = fr >= 100 ? 0 : (uint)((100 - fr) / linksWithoutFreqParam.Count);

                foreach (var link in linksWithoutFreqParam)
                {
                    link.Frequency = incFr;
                }
            }
        }

        public static InternalBrareniaAds getRandomBrareniaInternalLink()
        {
            // The drawn number is used as the enum value, so the dictionary must hold one entry
            // for each BrareniaInternalLinkType value, 0 to 5.
            int linkNum = randomizer.Next(brareniaInternalAdsLinks.Count);
           
            Image im = global::AlnoZa.AdsHelper.Properties.Resources.donate_en;
            // The short culture code drives both the image language and the URL prefix. Only "de"
            // gets German images, and every other code gets English ones.
            string lang = LocaleUtils.getShortCulture(Thread.CurrentThread.CurrentUICulture.Name);
            bool isDeLang = lang == "de";

            switch (linkNum)
            {
                case (int)BrareniaInternalLinkType.Donate:
                    im = isDeLang ? global::AlnoZa.AdsHelper.Properties.Resources.donate_de : global::AlnoZa.AdsHelper.Properties.Resources.donate_en;
                    break;
                case (int)BrareniaInternalLinkType.Facebook:
                    im = isDeLang ? global::AlnoZa.AdsHelper.Properties.Resources.facebook_de : global::AlnoZa.AdsHelper.Properties.Resources.facebook_en;
                    break;
                case (int)BrareniaInternalLinkType.GooglePlus:
                    im = isDeLang ? global::AlnoZa.AdsHelper.Properties.Resources.googleplus_de : global::AlnoZa.AdsHelper.Properties.Resources.googleplus_en;
                    break;
                case (int)BrareniaInternalLinkType.Subscribe: 
                    im = isDeLang ? global::AlnoZa.AdsHelper.Properties.Resources.email_de : global::AlnoZa.AdsHelper.Properties.Resources.email_en;
                    break;
                case (int)BrareniaInternalLinkType.Twitter:
                    im = isDeLang ? global::AlnoZa.AdsHelper.Properties.Resources.twitter_de : global::AlnoZa.AdsHelper.Properties.Resources.twitter_en;
                    break;
                case (int)BrareniaInternalLinkType.WantAdsHere:
                    im = isDeLang ? global::AlnoZa.AdsHelper.Properties.Resources.ads_de : global::AlnoZa.AdsHelper.Properties.Resources.ads_en;
                    break;
            }

            int linkHeight = im.Size.Height;

            string url = brareniaInternalAdsLinks[(BrareniaInternalLinkType)linkNum];
            // Fills the {0} slot of the table URL. For example, "fr" inserts "fr/", and an
            // unlisted code such as "en" inserts nothing.
            url = String.Format(url, supportedLangForInternalAds.IndexOf(lang) >= 0 ? lang + "/" : "");

            string sOs = "win";
            

            // The weight is an equal share of 100 over the six table entries, which gives 16.
            InternalBrareniaAds result = new InternalBrareniaAds(0, 0, url, im,
               (uint)(100 / brareniaInternalAdsLinks.Count), LinkType.Big, lang, sOs);

            return result;
           
        }

        public static CommonAdsUrl getRandomBannerLink()
        {
            return GetRandomLink(bannerLinks);
        }

        public static CommonAdsUrl getRandomLinkFromWhiteList()
        {
            return GetRandomLink(whiteList);
        }

        /// <summary>
        /// Only entries created with an image attribute (BrareniaUrl) take part, weighted by their own
        /// frequencies.
        /// </summary>
        public static CommonAdsUrl getRandomBrareniaLink()
        {
            IList<CommonAdsUrl> brareniaLinks = new List<CommonAdsUrl>();

            foreach (var link in bannerLinks)
            {
                if (link is BrareniaUrl)
                {
                    brareniaLinks.Add(link);
                }
            }

            return GetRandomLink(brareniaLinks);
        }

        /// <summary>
        /// A roulette draw over the entries matching the UI language. Each link covers a slice of
        /// [0, frSum) as wide as its Frequency. There are as many attempts as the unfiltered list
        /// has entries, and null comes back when the list is empty or every attempt fails.
        /// </summary>
        private static CommonAdsUrl GetRandomLink(IList<CommonAdsUrl> links)
        {
            int iterationsCounter = links.Count;

            IList<CommonAdsUrl> langLinks = GetLangLinks(links);

            uint frSum = 0;

            foreach (var link in langLinks)
            {
                frSum += link.Frequency;
            }

            while (iterationsCounter-- > 0)
            {

                // If frSum is 0, Next(0) returns 0, no slice contains it, and every attempt fails.
                int random = randomizer.Next((int)frSum);

                uint intervalSum = 0;
                foreach (var link in langLinks)
                {
                    intervalSum += link.Frequency;

                    // Once the running sum passes the drawn number, every later link also passes
                    // this test. So when the hit link is rejected, the next link after it that
                    // passes the checks is returned.
                    if (random < intervalSum)
                    {
                        if (!link.IsShown || link.Rotated)
                        {
                            // Only entries tagged exactly "win" are ever returned, although
                            // entries with other OS values still widen the draw range.
                            if (link.OS == "win")
                            {
                                link.IsShown = true;
                                return link;
                            }
                        }
                    }
                }
            }

              return null;
        }

        /// <summary>
        /// Keeps entries with no language set, plus those whose Lang equals the current UI short
        /// culture code. The comparison is case-sensitive.
        /// </summary>
        private static IList<CommonAdsUrl> GetLangLinks(IList<CommonAdsUrl> links)
        {
            string lang = LocaleUtils.getShortCulture(Thread.CurrentThread.CurrentUICulture.Name);
            IList<CommonAdsUrl> langLinks = new List<CommonAdsUrl>();
            foreach (var link in links)
            {
                if (String.IsNullOrEmpty(link.Lang) || link.Lang.Equals(lang))
                {
                    langLinks.Add(link);
                }
            }

            return langLinks;
        }

        private static void ReadBlackListPatterns(XmlTextReader reader)
        {
            while (reader.Read())
            {
                // Collects the text of each urlPattern element, dropping empty ones. Patterns are
                // only stored here, not matched against anything.
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals(UrlPattern_PN))
                {
                    string pattern = reader.ReadElementContentAsString();
                    if (!String.IsNullOrEmpty(pattern))
                    {
                        blackListPatterns.Add(pattern);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals(BlackList_PN))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The {0} placeholder in each URL takes the optional language segment in
        /// getRandomBrareniaInternalLink. Each enum value is added exactly once, so the table holds
        /// six entries.
        /// </summary>
        private static void InitBrareniaInternalAdsLinks()
        {
            brareniaInternalAdsLinks.Clear();
            brareniaInternalAdsLinks.Add(BrareniaInternalLinkType.WantAdsHere, "http://www.alnoza.com/{0}ads/request.aspx");
            brareniaInternalAdsLinks.Add(BrareniaInternalLinkType.Donate, "http://www.alnoza.com/{0}r/store.htm");
            brareniaInternalAdsLinks.Add(BrareniaInternalLinkType.Subscribe, "http://www.alnoza.com/{0}subscription.htm");
            brareniaInternalAdsLinks.Add(BrareniaInternalLinkType.Facebook, "http://www.alnoza.com/{0}r/facebook.aspx");
            brareniaInternalAdsLinks.Add(BrareniaInternalLinkType.Twitter, "http://www.alnoza.com/{0}r/twitter.aspx");
            brareniaInternalAdsLinks.Add(BrareniaInternalLinkType.GooglePlus, "http://www.alnoza.com/{0}r/google_plus.aspx");
        }

    }
}
