/*
 * Runs a diagnostic dialog that reports three results in order: the stored update-check result,
 * whether two web addresses can be reached through the configured proxy, and whether one of four
 * known antivirus products is present. Init loads the proxy settings from the provider once, and
 * Check, run when the form is first shown and on each Check click, passes them to the connection
 * probes. When the proxy asks for credentials, the user is prompted until the proxy accepts them
 * or the prompt is cancelled; accepted credentials are written back to the provider and
 * OnProxyChanged is raised. The remaining handlers open help pages in the browser and log any
 * failure.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;

using AlnoZa.Resources;
using AlnoZa.Utils;

using AlnoZa.YouTubeResources;
using Strings = AlnoZa.Resources.Strings;

namespace AlnoZa.Troubleshooter
{
	public class Troubleshooter : LocalizableForm
	{
		/// <summary>
		/// Settings store; read by Init and CheckVersion, and written back by
		/// CheckInternetConnection after proxy credentials are accepted.
		/// </summary>
		private Utils.PropsProvider provider;
		private Utils.ILogWriter log;

		/// <summary>
		/// Effective proxy settings for the connection probes, loaded by Init and overwritten
		/// through ref by the authentication dialog; with no proxy configured only the address is
		/// set, to an empty string, and the other three stay null.
		/// </summary>
		private string proxyAddress;
		private string proxyPort;
		private string proxyLogin;
		private string proxyPasswd;

		/// <summary>
		/// Probed first; the second address is probed only when this one answers OK, so one failure
		/// marks the whole connection check as failed.
		/// </summary>
		private static string appDynamicConfigXmlFullUrl = "http://tools.vendor.example/app_dyn_config_ytdl.xml";
		private static string youtubeUrl = "http://www.youtube.com/";

		private Button btnReportGenerator;
		private Label lblVersion;
		private Label lblInternetConnection;
		private Label lblAntiVirusCheck;
		private Button btnStart;
		private System.ComponentModel.IContainer components;
		private PictureBox pbxAvgOptions;
		private Panel pnlDown;
		private IconButton btnSupport;
		private IconButton btnFacebook;
		private IconButton btnForum;
		private Label label1;
		private LinkLabel lnklLearnMore;
		private ToolTip toolTip1;

		/// <summary>
		/// Raised only after new proxy credentials have been accepted by the proxy and stored; it
		/// may have no subscribers.
		/// </summary>
		public event VoidDelegate OnProxyChanged;

		public Troubleshooter(PropsProvider provider, ILogWriter log)
		{
			this.provider = provider;
			this.log = log;
			
			// Controls must exist before the tooltips below are attached; Init only reads settings
			// and touches no controls.
			InitializeComponent();
			Init();

			this.toolTip1.SetToolTip(this.btnForum, CommonData.Forum);
			this.toolTip1.SetToolTip(this.btnSupport, CommonData.FAQ);
		}

		private void Init()
		{
			// The stored integer is cast to the enum without a range check; any value matching
			// neither proxy mode falls to the no-proxy branch.
			NetUtils.ProxyConfiguration nUMode = (NetUtils.ProxyConfiguration)this.provider.getInt(Defs.CommonPN.UseProxy.ToString());
			if (nUMode == NetUtils.ProxyConfiguration.ManualProxy)
			{
				this.proxyAddress = this.provider.getString(Defs.PN.ProxyAddress.ToString());
				this.proxyPort = this.provider.getString(Defs.PN.ProxyPort.ToString());
				this.proxyLogin = this.provider.getString(Defs.PN.ProxyUserName.ToString());
				this.proxyPasswd = this.provider.getString(Defs.PN.ProxyPassword.ToString());
			}
			else if (nUMode == NetUtils.ProxyConfiguration.SystemProxy)
			{
				this.proxyAddress = this.provider.getString(Defs.PN.SystemProxyAddress.ToString());
				this.proxyPort = this.provider.getString(Defs.PN.SystemProxyPort.ToString());
				this.proxyLogin = this.provider.getString(Defs.PN.SystemProxyUserName.ToString());
				this.proxyPasswd = this.provider.getString(Defs.PN.SystemProxyPassword.ToString());
			}
			else
			{
				this.proxyAddress = "";
			}
		}

		/// <summary>
		/// Runs synchronously on the UI thread, so each label is refreshed explicitly to repaint
		/// before the next blocking step; the Check and report buttons stay disabled until all
		/// steps finish.
		/// </summary>
		private void Check()
		{
			this.pbxAvgOptions.Visible = false;
			// Collapses the form to its minimum height; CheckForAntiViruses grows it again only
			// when it shows a picture.
			base.Height = this.MinimumSize.Height;
			this.btnStart.Enabled = false;
			this.btnReportGenerator.Enabled = false;
			this.lblInternetConnection.Image = null;
			this.lblInternetConnection.Text = Strings.CheckInternetConnection;
			this.lblInternetConnection.Refresh();
			this.lnklLearnMore.Visible = false;
            this.lblAntiVirusCheck.Visible = false;
            UpdateIconButtons();
            CheckVersion();

            // The antivirus check runs only when the connection check passes; otherwise its label
            // and picture stay hidden.
            if (!CheckInternetConnection())
            {
                lblAntiVirusCheck.Visible = false;
                pbxAvgOptions.Visible = false;
            }
            else
            {
                CheckForAntiViruses();
            }
            UpdateIconButtons();
             
			this.btnStart.Enabled = true;
			this.btnReportGenerator.Enabled = true;
		}

		private void CheckVersion()
		{
			UpdateCheckResult updateCheckResult = this.provider.get<UpdateCheckResult>(Defs.PN.CheckUpdateResult.ToString(), UpdateCheckResult.VersionIsUpToDate);
			// Only an up-to-date result gets the ok image, so an available update is also shown
			// with the fail image.
			this.lblVersion.Image = ((updateCheckResult == UpdateCheckResult.VersionIsUpToDate) ? Properties.Resources.ok : Properties.Resources.fail);
			// UpdateIsAvailable means a newer version, VersionIsUpToDate means up to date; any other result is
			// shown as a connection error. With no stored result the default reads as up to date.
			this.lblVersion.Text = "      " + ((updateCheckResult == UpdateCheckResult.UpdateIsAvailable) ? CommonData.NewVersionIsAvailable : ((updateCheckResult == UpdateCheckResult.VersionIsUpToDate) ? CommonData.VersionIsUpToDate : AlnoZa.YouTubeResources.Strings.InternetConnectionError));
			this.lblVersion.Refresh();
		}

		private bool CheckInternetConnection()
		{
			// Both probes use the same proxy settings; since the second runs only after the first
			// succeeds, the reported error comes from the first probe that fails.
			NetUtils.InternetConnectionError internetConnectionError = NetUtils.checkConnectionWithSpecificAdress(Troubleshooter.appDynamicConfigXmlFullUrl, this.proxyAddress, this.proxyPort, this.proxyLogin, this.proxyPasswd, this.log);
            if (internetConnectionError == NetUtils.InternetConnectionError.OK)
			{
				internetConnectionError = NetUtils.checkConnectionWithSpecificAdress(Troubleshooter.youtubeUrl, this.proxyAddress, this.proxyPort, this.proxyLogin, this.proxyPasswd, this.log);
			}
            lblInternetConnection.Image = (internetConnectionError != NetUtils.InternetConnectionError.OK) ? Properties.Resources.fail : Properties.Resources.ok;
            // The leading spaces keep the text clear of the status image, which is aligned to the
            // label's left edge.
            lblInternetConnection.Text = "      " + ((internetConnectionError != NetUtils.InternetConnectionError.OK) ? AlnoZa.YouTubeResources.Strings.InternetConnectionError : Strings.InternetConnectionOK);
            lblInternetConnection.Refresh();

            // Only a proxy authentication failure leads to the prompt; every other error is
            // returned as a failure straight away.
            if (internetConnectionError == NetUtils.InternetConnectionError.ProxyAuthenticationRequired)
			{
				// flag means the proxy still demands credentials. Cancel leaves it true and exits,
				// so the check stays failed; otherwise the entered credentials are re-tested and
				// the prompt shown again until the proxy accepts them.
				bool flag = true;
				do
				{
					bool value = true;
					AuthenticationForm authenticationForm = new AuthenticationForm(this);
					DialogResult dialogResult = authenticationForm.ShowAuthenticationForm(ref this.proxyLogin, ref this.proxyPasswd, this.proxyAddress + ":" + this.proxyPort, ref value);
					if (dialogResult == DialogResult.Cancel)
					{
						break;
					}
					flag = NetUtils.checkProxyAuthenticationRequired(this.proxyAddress, this.proxyPort, this.proxyLogin, this.proxyPasswd, this.log);
				}
				while (flag);
				if (!flag)
				{
					// Credentials are saved under the keys of the current proxy mode; in any other
					// mode nothing is stored, yet the connection is still reported as OK below.
					NetUtils.ProxyConfiguration nUMode = (NetUtils.ProxyConfiguration)this.provider.getInt(Defs.CommonPN.UseProxy.ToString());
					if (nUMode == NetUtils.ProxyConfiguration.ManualProxy)
					{
						this.provider.set(Defs.PN.ProxyAddress.ToString(), this.proxyAddress);
						this.provider.set(Defs.PN.ProxyPort.ToString(), this.proxyPort);
						this.provider.set(Defs.PN.ProxyUserName.ToString(), this.proxyLogin);
						this.provider.set(Defs.PN.ProxyPassword.ToString(), this.proxyPasswd);
					}
					else if (nUMode == NetUtils.ProxyConfiguration.SystemProxy)
					{
						this.provider.set(Defs.PN.SystemProxyAddress.ToString(), this.proxyAddress);
						this.provider.set(Defs.PN.SystemProxyPort.ToString(), this.proxyPort);
						this.provider.set(Defs.PN.SystemProxyUserName.ToString(), this.proxyLogin);
						this.provider.set(Defs.PN.SystemProxyPassword.ToString(), this.proxyPasswd);
					}
					if (this.OnProxyChanged != null)
					{
						this.OnProxyChanged();
					}
					// The two addresses are not probed again after the credentials are accepted;
					// success here rests only on the proxy no longer asking for authentication.
					internetConnectionError = NetUtils.InternetConnectionError.OK;
					this.lblInternetConnection.Image = Properties.Resources.ok;
                    lblInternetConnection.Text = "      " + Strings.InternetConnectionOK;
					this.lblInternetConnection.Refresh();
				}
			}
			return internetConnectionError == NetUtils.InternetConnectionError.OK;
		}

        private void UpdateIconButtons()
        {
            btnFacebook.Refresh();
            btnForum.Refresh();
            btnSupport.Refresh();
        }

		/// <summary>
		/// Products are checked in a fixed order and only the first match is shown, with its own
		/// picture; with no match the no-problem text is shown instead.
		/// </summary>
		private void CheckForAntiViruses()
		{
			this.lblAntiVirusCheck.Image = null;
			this.lblAntiVirusCheck.Text = Strings.Check3rdPartySoftware;
			this.lblAntiVirusCheck.Refresh();
			if (Functions.checkForAVG())
			{
				this.pbxAvgOptions.Image = Properties.Resources.Disable_Avg;
				this.pbxAvgOptions.Visible = true;
				this.lblAntiVirusCheck.Text = Strings.TurnOffAVG;
			}
			else if (Functions.checkForAvast())
			{
				this.pbxAvgOptions.Image = Properties.Resources.Avast;
				this.lblAntiVirusCheck.Text = Strings.AddToExceptions;
				this.pbxAvgOptions.Visible = true;
			}
			else if (Functions.checkForMcAffe())
			{
				this.pbxAvgOptions.Image = Properties.Resources.McAfee;
				this.lblAntiVirusCheck.Text = Strings.AddToExceptions;
				this.pbxAvgOptions.Visible = true;
			}
			else if (Functions.checkForWebRoot())
			{
				this.pbxAvgOptions.Image = Properties.Resources.Webroot;
				this.lblAntiVirusCheck.Text = Strings.AddToExceptions;
				this.pbxAvgOptions.Visible = true;
			}
			else
			{
				this.pbxAvgOptions.Visible = false;
				this.lblAntiVirusCheck.Text = Strings.NoProblemFound;
			}
            // Picture visibility serves as the result flag: visible means a product was found,
            // which gives the fail image.
            this.lblAntiVirusCheck.Image = (!pbxAvgOptions.Visible) ? Properties.Resources.ok : Properties.Resources.fail;
            this.lblAntiVirusCheck.Text = "      " + this.lblAntiVirusCheck.Text;
			this.lblAntiVirusCheck.Visible = true;
			this.lblAntiVirusCheck.Refresh();
			if (this.pbxAvgOptions.Visible)
			{
				// The picture box takes the image's size and the form grows to fit it; for
				// example, a 120-pixel-high image on the 184-pixel minimum height gives 184 + 120
				// + 16 = 320.
				this.pbxAvgOptions.Size = this.pbxAvgOptions.Image.Size;
				base.Height = this.MinimumSize.Height + this.pbxAvgOptions.Height + 16;
			}
			// The learn-more link is shown only together with the picture.
			this.lnklLearnMore.Visible = this.pbxAvgOptions.Visible;
		}

		/// <summary>
		/// Reruns every check from the start; the same method also runs once from the Shown
		/// handler.
		/// </summary>
		private void btnStart_Click(object sender, EventArgs e)
		{
			this.Check();
		}

		private void btnReportGenerator_Click(object sender, EventArgs e)
		{
			Functions.RunLogReport();
		}

		private void lnkBRARENIAOnFacebook_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string url = "http://www.facebook.com/vendorpage";
			// A nonzero return from OpenUrlInBrowser is treated as failure and is only logged,
			// with no message to the user.
			if (NetUtils.OpenUrlInBrowser(url) != 0)
			{
				this.log.Error("Couldn't open url (" + url + ") in browser");
			}
		}


		private void lnklBRARENIASupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string name = Thread.CurrentThread.CurrentUICulture.Name;
			string cultureName;
			// These three UI cultures are replaced by en-US when building the site address; any
			// other culture name is used as is.
			if ((cultureName = Thread.CurrentThread.CurrentUICulture.Name) != null && (cultureName == "hu-HU" || cultureName == "el-GR" || cultureName == "nl-NL"))
			{
				name = "en-US";
			}
			string text = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, name, false, 0);
			// A trailing slash is ensured so the page name is appended as a separate path segment.
			if (!text.EndsWith("/"))
			{
				text += "/";
			}
			string text2 = text + "faq.htm";
			if (NetUtils.OpenUrlInBrowser(text2) != 0)
			{
				this.log.Error("Couldn't open url (" + text2 + ") in browser");
			}
		}

		/// <summary>
		/// Centers on the parent only when one is given, then shows the form modally and returns
		/// its dialog result.
		/// </summary>
		public DialogResult ShowModal(Form parent)
		{
			if (parent != null)
			{
				WindowUtils.CenterToParent(this, parent);
			}
			return base.ShowDialog(parent);
		}

		/// <summary>
		/// Starts the checks once the form is first displayed, so the status labels are visible
		/// while they update.
		/// </summary>
		private void Troubleshooter_Shown(object sender, EventArgs e)
		{
			this.Check();
		}

		/// <summary>
		/// Builds the same address as the support link handler above: culture fallback, trailing
		/// slash, then the FAQ page.
		/// </summary>
		private void btnSupport_Click(object sender, EventArgs e)
		{
			string name = Thread.CurrentThread.CurrentUICulture.Name;
			string cultureName;
			if ((cultureName = Thread.CurrentThread.CurrentUICulture.Name) != null && (cultureName == "hu-HU" || cultureName == "el-GR" || cultureName == "nl-NL"))
			{
				name = "en-US";
			}
			string text = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, name, false, 0);
			if (!text.EndsWith("/"))
			{
				text += "/";
			}
			string text2 = text + "faq.htm";
			if (NetUtils.OpenUrlInBrowser(text2) != 0)
			{
				this.log.Error("Couldn't open url (" + text2 + ") in browser");
			}		
		}

		private void btnForum_Click(object sender, EventArgs e)
		{
			if (NetUtils.OpenUrlInBrowser(BrareniaUrls.ForumUrl) != 0)
			{
				this.log.Error("Couldn't open url (" + BrareniaUrls.ForumUrl + ") in browser");
			}
		}

		private void lnklLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string url = "http://www.vendor.example/guides/faq/howto-get-remote-assistance.htm";
			if (NetUtils.OpenUrlInBrowser(url) != 0)
			{
				this.log.Error("Couldn't open url (" + url + ") in browser");
			}
		}

		private void btnFacebook_Click(object sender, EventArgs e)
		{
			string url = "http://www.facebook.com/vendorpage";
			if (NetUtils.OpenUrlInBrowser(url) != 0)
			{
				this.log.Error("Couldn't open url (" + url + ") in browser");
			}		
		}

        private void Troubleshooter_KeyUp(object sender, KeyEventArgs e)
        {
            // 27 is the Escape key code; KeyPreview is set in InitializeComponent, so the form
            // receives the key even when a child control has focus.
            if (e.KeyValue == 27)
            {
                Close();
            }
        }

        	/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components such as the tooltip are disposed only on an explicit Dispose call, not on
			// the finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Troubleshooter));
			this.btnReportGenerator = new System.Windows.Forms.Button();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblInternetConnection = new System.Windows.Forms.Label();
			this.lblAntiVirusCheck = new System.Windows.Forms.Label();
			this.btnStart = new System.Windows.Forms.Button();
			this.pnlDown = new System.Windows.Forms.Panel();
			this.btnFacebook = new AlnoZa.Controls.IconButton();
			this.btnForum = new AlnoZa.Controls.IconButton();
			this.btnSupport = new AlnoZa.Controls.IconButton();
			this.pbxAvgOptions = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lnklLearnMore = new System.Windows.Forms.LinkLabel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pnlDown.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxAvgOptions)).BeginInit();
			this.SuspendLayout();
			// 
			// btnReportGenerator
			// 
			this.btnReportGenerator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnReportGenerator.Font = new System.Drawing.Font("Tahoma", 8F);
			this.btnReportGenerator.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnReportGenerator.Location = new System.Drawing.Point(411, 15);
			this.btnReportGenerator.Name = "btnReportGenerator";
			this.btnReportGenerator.Size = new System.Drawing.Size(90, 23);
			this.btnReportGenerator.TabIndex = 12;
			this.btnReportGenerator.Text = "Log report...";
			this.btnReportGenerator.UseVisualStyleBackColor = true;
			this.btnReportGenerator.Click += new System.EventHandler(this.btnReportGenerator_Click);
			// 
			// lblVersion
			// 
			this.lblVersion.AutoSize = true;
			this.lblVersion.BackColor = System.Drawing.SystemColors.Window;
			this.lblVersion.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblVersion.Location = new System.Drawing.Point(13, 18);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(84, 13);
			this.lblVersion.TabIndex = 13;
			this.lblVersion.Text = "Version is actual";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblInternetConnection
			// 
			this.lblInternetConnection.AutoSize = true;
			this.lblInternetConnection.BackColor = System.Drawing.SystemColors.Window;
			this.lblInternetConnection.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblInternetConnection.Location = new System.Drawing.Point(13, 43);
			this.lblInternetConnection.Name = "lblInternetConnection";
			this.lblInternetConnection.Size = new System.Drawing.Size(170, 13);
			this.lblInternetConnection.TabIndex = 14;
			this.lblInternetConnection.Text = "Checking for internet connection...";
			// 
			// lblAntiVirusCheck
			// 
			this.lblAntiVirusCheck.AutoSize = true;
			this.lblAntiVirusCheck.BackColor = System.Drawing.SystemColors.Window;
			this.lblAntiVirusCheck.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblAntiVirusCheck.Location = new System.Drawing.Point(13, 68);
			this.lblAntiVirusCheck.Name = "lblAntiVirusCheck";
			this.lblAntiVirusCheck.Size = new System.Drawing.Size(161, 13);
			this.lblAntiVirusCheck.TabIndex = 15;
			this.lblAntiVirusCheck.Text = "Checking for antivirus software...";
			// 
			// btnStart
			// 
			this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnStart.Font = new System.Drawing.Font("Tahoma", 8F);
			this.btnStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnStart.Location = new System.Drawing.Point(305, 15);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(90, 23);
			this.btnStart.TabIndex = 16;
			this.btnStart.Text = "Check";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// pnlDown
			// 
			this.pnlDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlDown.BackColor = System.Drawing.SystemColors.Control;
			this.pnlDown.Controls.Add(this.btnFacebook);
			this.pnlDown.Controls.Add(this.btnForum);
			this.pnlDown.Controls.Add(this.btnSupport);
			this.pnlDown.Controls.Add(this.btnReportGenerator);
			this.pnlDown.Controls.Add(this.btnStart);
			this.pnlDown.Location = new System.Drawing.Point(0, 239);
			this.pnlDown.Name = "pnlDown";
			this.pnlDown.Size = new System.Drawing.Size(514, 53);
			this.pnlDown.TabIndex = 18;
			// 
			// btnFacebook
			// 
			this.btnFacebook.AlternateState = false;
			this.btnFacebook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnFacebook.BackColor = System.Drawing.Color.Transparent;
			this.btnFacebook.DrawFocusOnPressed = false;
			this.btnFacebook.Highlighted = false;
			this.btnFacebook.HoverColor = System.Drawing.Color.Empty;
			this.btnFacebook.ImageDown = global::AlnoZa.Troubleshooter.Properties.Resources.facebook;
			this.btnFacebook.ImageNorm = global::AlnoZa.Troubleshooter.Properties.Resources.facebook;
			this.btnFacebook.ImageOver = global::AlnoZa.Troubleshooter.Properties.Resources.facebook;
			this.btnFacebook.ImageSize = new System.Drawing.Size(20, 20);
			this.btnFacebook.Location = new System.Drawing.Point(76, 16);
			this.btnFacebook.Name = "btnFacebook";
			this.btnFacebook.Size = new System.Drawing.Size(20, 20);
			this.btnFacebook.TabIndex = 19;
			this.btnFacebook.TextHighlightColor = System.Drawing.Color.Empty;
			this.btnFacebook.Click += new System.EventHandler(this.btnFacebook_Click);
			// 
			// btnForum
			// 
			this.btnForum.AlternateState = false;
			this.btnForum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnForum.BackColor = System.Drawing.Color.Transparent;
			this.btnForum.DrawFocusOnPressed = false;
			this.btnForum.Highlighted = false;
			this.btnForum.HoverColor = System.Drawing.Color.Empty;
			this.btnForum.ImageDown = global::AlnoZa.Troubleshooter.Properties.Resources.forum;
			this.btnForum.ImageNorm = global::AlnoZa.Troubleshooter.Properties.Resources.forum;
			this.btnForum.ImageOver = global::AlnoZa.Troubleshooter.Properties.Resources.forum;
			this.btnForum.ImageSize = new System.Drawing.Size(20, 20);
			this.btnForum.Location = new System.Drawing.Point(46, 16);
			this.btnForum.Name = "btnForum";
			this.btnForum.Size = new System.Drawing.Size(20, 20);
			this.btnForum.TabIndex = 18;
			this.btnForum.TextHighlightColor = System.Drawing.Color.Empty;
			this.btnForum.Click += new System.EventHandler(this.btnForum_Click);
			// 
			// btnSupport
			// 
			this.btnSupport.AlternateState = false;
			this.btnSupport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSupport.BackColor = System.Drawing.Color.Transparent;
			this.btnSupport.DrawFocusOnPressed = false;
			this.btnSupport.Highlighted = false;
			this.btnSupport.HoverColor = System.Drawing.Color.Empty;
			this.btnSupport.ImageDown = global::AlnoZa.Troubleshooter.Properties.Resources.support;
			this.btnSupport.ImageNorm = global::AlnoZa.Troubleshooter.Properties.Resources.support;
			this.btnSupport.ImageOver = global::AlnoZa.Troubleshooter.Properties.Resources.support;
			this.btnSupport.ImageSize = new System.Drawing.Size(20, 20);
			this.btnSupport.Location = new System.Drawing.Point(16, 16);
			this.btnSupport.Name = "btnSupport";
			this.btnSupport.Size = new System.Drawing.Size(20, 20);
			this.btnSupport.TabIndex = 17;
			this.btnSupport.TextHighlightColor = System.Drawing.Color.Empty;
			this.btnSupport.Click += new System.EventHandler(this.btnSupport_Click);
			// 
			// pbxAvgOptions
			// 
			this.pbxAvgOptions.Image = global::AlnoZa.Troubleshooter.Properties.Resources.Disable_Avg;
			this.pbxAvgOptions.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pbxAvgOptions.Location = new System.Drawing.Point(15, 95);
			this.pbxAvgOptions.Name = "pbxAvgOptions";
			this.pbxAvgOptions.Size = new System.Drawing.Size(475, 120);
			this.pbxAvgOptions.TabIndex = 17;
			this.pbxAvgOptions.TabStop = false;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.label1.Location = new System.Drawing.Point(0, 238);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(514, 1);
			this.label1.TabIndex = 19;
			// 
			// lnklLearnMore
			// 
			this.lnklLearnMore.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(88)))), ((int)(((byte)(206)))));
			this.lnklLearnMore.AutoSize = true;
			this.lnklLearnMore.Font = new System.Drawing.Font("Tahoma", 8F);
			this.lnklLearnMore.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(88)))), ((int)(((byte)(206)))));
			this.lnklLearnMore.Location = new System.Drawing.Point(431, 68);
			this.lnklLearnMore.Name = "lnklLearnMore";
			this.lnklLearnMore.Size = new System.Drawing.Size(61, 13);
			this.lnklLearnMore.TabIndex = 20;
			this.lnklLearnMore.TabStop = true;
			this.lnklLearnMore.Text = "Learn more";
			this.lnklLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklLearnMore_LinkClicked);
			// 
			// Troubleshooter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(514, 292);
			this.Controls.Add(this.lnklLearnMore);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pnlDown);
			this.Controls.Add(this.pbxAvgOptions);
			this.Controls.Add(this.lblAntiVirusCheck);
			this.Controls.Add(this.lblInternetConnection);
			this.Controls.Add(this.lblVersion);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(520, 184);
			this.Name = "Troubleshooter";
			this.ShowInTaskbar = false;
			this.Text = "Troubleshooter";
			this.Shown += new System.EventHandler(this.Troubleshooter_Shown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Troubleshooter_KeyUp);
			this.pnlDown.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbxAvgOptions)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
