using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The ad banner along the bottom of the main window: it shows the ad's link, which opens in
    /// the browser on a click, the upgrade link (LinkText, reported through onLinkClicked) and a
    /// close cross. A shown link that matches a black-list pattern is reported through
    /// onBlackLinkNavigation, so the owner can show another.
    /// </summary>
    public class WebBanner : UserControl
    {
        private readonly ILogWriter log;
        private readonly LinkLabel adLink = new LinkLabel();
        private readonly LinkLabel upgradeLink = new LinkLabel();
        private readonly Label closeLabel = new Label();
        private readonly Timer showTimer = new Timer();
        private readonly List<string> blackList = new List<string>();
        private Utils.AdsHelper.CommonAdsUrl link;
        private Utils.AdsHelper.CommonAdsUrl pendingLink;

        public event EventHandler<LinkLabelLinkClickedEventArgs> onLinkClicked;
        public event EventHandler<EventArgs> onCloseBanner;
        public event EventHandler<EventArgs> onBannerReady;
        public event VoidStringDelegate onPageLoaded;
        public event VoidDelegate onBlackLinkNavigation;

        public WebBanner(ILogWriter log)
        {
            this.log = log;
            BackColor = Color.FromArgb(250, 250, 235);
            BorderStyle = BorderStyle.FixedSingle;
            Height = 60;
            adLink.AutoSize = true;
            adLink.LinkClicked += delegate { OpenAd(); };
            upgradeLink.AutoSize = true;
            upgradeLink.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
            {
                if (onLinkClicked != null)
                    onLinkClicked(this, e);
            };
            closeLabel.Text = "\u00D7";
            closeLabel.AutoSize = true;
            closeLabel.Cursor = Cursors.Hand;
            closeLabel.Click += delegate { CloseBanner(); };
            showTimer.Tick += OnShowTimerTick;
            Controls.AddRange(new Control[] { closeLabel, upgradeLink, adLink });
        }

        /// <summary>The text of the upgrade link.</summary>
        public string LinkText
        {
            get { return upgradeLink.Text; }
            set { upgradeLink.Text = value; PerformLayout(); }
        }

        /// <summary>Adds parts of addresses whose ads must not be shown.</summary>
        public void AddRangeToBlackList(IList<string> patterns)
        {
            blackList.AddRange(patterns);
        }

        /// <summary>
        /// Shows the link after delayInMs and then raises onBannerReady (attempt is only logged).
        /// </summary>
        public void showBanner(Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs, int attempt)
        {
            if (log != null && log.IsDebugEnabled)
                log.Debug("WebBanner.showBanner attempt " + attempt);
            pendingLink = lnk;
            showTimer.Interval = Math.Max(1, delayInMs);
            showTimer.Start();
        }

        /// <summary>
        /// Shows the link now. Returns 0, or non-zero with the reason in result when there is no
        /// link or, with checkBlackList, when the link is black-listed.
        /// </summary>
        public int UpdateBanner(Utils.AdsHelper.CommonAdsUrl lnk, out string result, bool checkBlackList)
        {
            if (lnk == null || string.IsNullOrEmpty(lnk.Url))
            {
                result = "No banner link";
                return -1;
            }
            if (checkBlackList && IsBlackListed(lnk.Url))
            {
                result = "Black-listed banner link " + lnk.Url;
                return 1;
            }
            link = lnk;
            Height = lnk.Type == Utils.AdsHelper.LinkType.Big ? 90 : 60;
            if (Parent != null)
                Width = Parent.ClientSize.Width;
            Anchor = AnchorStyles.Left | AnchorStyles.Right;
            adLink.Text = lnk.Url;
            PerformLayout();
            result = "";
            if (onPageLoaded != null)
                onPageLoaded(lnk.Url);
            return 0;
        }

        public void CloseBanner()
        {
            showTimer.Stop();
            Visible = false;
            if (onCloseBanner != null)
                onCloseBanner(this, EventArgs.Empty);
        }

        private void OnShowTimerTick(object sender, EventArgs e)
        {
            showTimer.Stop();
            string result;
            int error = UpdateBanner(pendingLink, out result, true);
            if (error != 0 && log != null)
                log.Error("WebBanner: " + result);
            if (onBannerReady != null)
                onBannerReady(this, EventArgs.Empty);
            if (error > 0 && onBlackLinkNavigation != null)
                onBlackLinkNavigation();
        }

        private bool IsBlackListed(string url)
        {
            foreach (string pattern in blackList)
                if (url.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            return false;
        }

        private void OpenAd()
        {
            if (link != null && NetUtils.OpenUrlInBrowser(link.Url) != 0 && log != null)
                log.Error("WebBanner: cannot open " + link.Url);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            closeLabel.Location = new Point(ClientSize.Width - closeLabel.Width - 2, 0);
            upgradeLink.Location = new Point(ClientSize.Width - upgradeLink.Width - 6, ClientSize.Height - upgradeLink.Height - 4);
            adLink.MaximumSize = new Size(Math.Max(1, upgradeLink.Left - 12), ClientSize.Height - 8);
            adLink.Location = new Point(6, (ClientSize.Height - adLink.Height) / 2);
        }
    }
}
