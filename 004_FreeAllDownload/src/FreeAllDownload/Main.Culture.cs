/*
 * Handles the main form's closing, culture switching, localized string lookup, startup checks and
 * preset loading. On close it saves the form height and calls ConfirmAndRemoveItems. It then
 * either hides the form to the tray or stops the message timer, deletes cover files and releases
 * resources. SetCulture rebuilds menus, notifies the action dispatcher, redoes layout and DPI
 * scaling, resets sub-item formats and shows or hides menu items by program ID. BeforeSetCulture
 * sets IsPlaylistMode, and SetCulture clears it near its end. LoadPresets copies the common preset
 * file to the roaming folder when absent, loads it, and on failure moves it aside and retries,
 * guarded by IsUpdating.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;
using Strings = AlnoZa.YouTubeResources.Strings;
using Newtonsoft.Json;

namespace FreeAllDownload
{
	/// <summary>
	/// Main application form.
	/// </summary>
	public partial class Main : BrareniaMain
	{
        #region Event handlers
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Taking and at once releasing the lock makes closing wait until any other thread
            // inside a lock on PendingFilter has left it.
            lock (PendingFilter)
            {
            }

            // The height is stored before any cancel path, so it is saved even when closing is
            // cancelled or the form only goes to the tray.
            GetProvider().set(Defs.PN.FormSize.ToString(), "" + this.Height);
            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug("Main.OnFormClosing() called.");
            }

            e.Cancel = minimizeToTray;
            // A false result keeps the form open and skips all of the cleanup below.
            if (!ConfirmAndRemoveItems())
            {
                e.Cancel = true;
                return;
            }
            // In tray mode the form is only hidden and the close stays cancelled; the cleanup
            // below runs only when the program really closes.
            if (minimizeToTray)
            {
                e.Cancel = true;
                this.Hide();
                return;
            }

            MessageTimer.Stop();
            this.Cursor = Cursors.WaitCursor;

            // When SaveCover is false, every item's cover file is deleted; when true, none are.
            foreach (DliItem item in itemView.Items)
            {
                if (!GetProvider().getBool(PropertyNames.SaveCover.ToString()))
                {
                    item.DeleteCoverFile();
                }
            }

            // Unless remembering was chosen, the proxy password setting is overwritten with an
            // empty string on exit.
            if (!bRememberPasswd)
            {
                GetProvider().set(Defs.PN.ProxyPassword.ToString(), "");
            }

            // The base closing logic runs before ReleaseResources, and the wait cursor stays until
            // both finish.
            base.OnFormClosing(sender, e);
            ReleaseResources();
            this.Cursor = Cursors.Default;

            if (BrareniaMain.Log.IsDebugEnabled)
            {
                BrareniaMain.Log.Debug("Main.OnFormClosing() ended.");
            }
		}
        #endregion // Event handlers

        #region Overrides

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeSetCulture()
        {
			// These resets come before the culture is applied; IsPlaylistMode stays true while
			// ResetPlaylistFormats runs and is cleared right after it.
			this.WindowState = FormWindowState.Normal;
			this.Height = DefaultHeight;
			IsPlaylistMode = true;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetCulture(string culture)
        {
            if (BrareniaMain.Log.IsInfoEnabled)
            {
                BrareniaMain.Log.Info("BrareniaMain.SetCulture() called. " + culture);
            }
            string ack = getAppTitleWithVersion();
            this.Text = ack;
            if (m_bActivated)
            {
                this.Text = this.Text + "";
            }

            BuildPresetMenu();
            BuildSupportMenu();
            actionDispatcher.DoAction(Defs.ACT.OnCultureChanged, this, null, null, null);
            RefreshLayout(GetDownloadHelper().IsRunning);
            UpdateToolbar();

            // Init is tried only if not yet done, and Adjust runs only when Init succeeded, so a
            // failed Init just skips scaling.
            if (!DpiHelper.Initialized)
            {
                DpiHelper.Init(this);
            }
            if (DpiHelper.Initialized)
            {
                DpiHelper.Adjust(themeLoader.IsBorderless, true);
            }

            // The banner is placed directly above the footer and the item view shrinks by its
            // height. For example, a footer top of 500 and a banner height of 40 put the banner at
            // y 460 and make the view 40 shorter.
            if (webBanner != null && webBanner.Visible)
            {
                webBanner.Location = new Point(0, footerLabel.Top - webBanner.Height);
                webBanner.LinkText = string.Format(Strings.SubscriptionLinkText, SUBSCRIPTION_PRICE);
                itemView.Height -= webBanner.Height;
            }

            UpdateEmptyState();
            // The cancel button shows only when the overlay is hidden and the form itself is
            // visible.
            cancelButton.Visible = !overlayPanel.Visible && this.Visible;
            LayoutControls();

            if (startupControl.Visible)
            {
                startupControl.OnSetCulture();
            }
            UpdateButtonStates();

            // Unless the tags-editing property holds a true value, all tag menu items and the help
            // separator are hidden.
            if (!FormattingFunctions.IsTrueValue(propman[BrareniaMain.App_TagsEditingEnabled_EN]))
            {
                ItemTagsMenuItem.Visible = false;
                EditTagsMenuItem.Visible = false;
                AllFinishedTagsMenuItem.Visible = false;
                HelpMenuSeparator.Visible = false;
            }

            ResetPlaylistFormats();
            itemView.OnCultureChanged(Thread.CurrentThread.CurrentUICulture.Name);
            IsPlaylistMode = false;

            // The menu split depends on bFreeYTConv: the first two items show only when it is
            // true, and the rest show only when it is false.
            bool bFreeYTConv = Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToMP3ConverterClassic;
            Link14MenuItem.Visible = bFreeYTConv;
            ForumMenuItem.Visible = bFreeYTConv;
            Link04MenuItem.Visible = !bFreeYTConv;
            OpenLinkFileMenuItem.Visible = !bFreeYTConv;
            Link09MenuItem.Visible = !bFreeYTConv;
            ViewLogMenuItem.Visible = !bFreeYTConv;
            SettingsMenuItem.Visible = !bFreeYTConv;
            AboutMenuItem.Visible = !bFreeYTConv;
            Link15MenuItem.Visible = !bFreeYTConv;
            Link08MenuItem.Visible = !bFreeYTConv;
            Link03MenuItem.Visible = !bFreeYTConv;
            ScaleMenuSeparator.Visible = !bFreeYTConv;

            // DPI-change adjustment runs only for these two program IDs, after the same one-time
            // Init check as above.
            if (bFreeYTConv || Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToDVDConverter)
            {
                if (!DpiHelper.Initialized)
                {
                    DpiHelper.Init(this);
                }
                if (DpiHelper.Initialized)
                {
                    DpiHelper.AdjustOnDpiChange(Id);
                }
            }

            if (BrareniaMain.Log.IsInfoEnabled)
            {
                BrareniaMain.Log.Info("BrareniaMain.SetCulture() ended.");
            }
        }
        #endregion // Overrides

        #region SubscriptionInfo
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetPlaylistFormats()
        {
            BrareniaMain.Log.Debug("SubInfoChanged()");
            // Only multi-item entries are changed, and only those whose UserData is a DliItemInfo,
            // that are not in full download mode and that have at least one sub-item.
            foreach (DliItem item in itemView.Items)
            {
                if (!item.IsMultiItem) continue;

                var diif = item.UserData as DliItemInfo;
                if (diif != null)
                {
                    if (!diif.FullDownloadMode)
                    {
                        if (diif.SubItems != null && diif.SubItems.Count > 0)
                        {
                            // The playlist's default preset name is used as a key into the
                            // result_ids resources. If that string starts with "MPT_MP3_128",
                            // every sub-item's SelectedFormat becomes exactly "MPT_MP3_128". A
                            // missing key yields null and leaves the sub-items unchanged.
                            string formatTitle = presets.Presets[diif.DefaultFormatForPlaylist].Name;
                            var rm = new System.Resources.ResourceManager("FreeAllDownload.result_ids", typeof(CommonData).Assembly);

                            var tmp = rm.GetString(formatTitle);

                            if (tmp != null && tmp.StartsWith("MPT_MP3_128"))
                            {
                                foreach (var subItem in diif.SubItems)
                                {
                                    subItem.SelectedFormat = "MPT_MP3_128";
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion // SubscriptionInfo

        #region PrivateMethods
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetLocalizedString(string id)
        {
            ResourceManager rm;
            // Because s starts empty, any exception returns either "" or the value found before
            // the failure.
            string s = "";
            try
            {
                // The application namespace's Lang_ids table is searched first. When its result is
                // empty, the FreeAllDownload.Lang_ids table in the Strings assembly is searched,
                // and that second result is returned even if it is null.
                rm = new System.Resources.ResourceManager(ApplicationNamespace + ".Lang_ids", typeof(CommonData).Assembly);
                s = rm.GetString(id);
                if (StringFunctions.IsEmpty(s))
                {
                    rm = new System.Resources.ResourceManager("FreeAllDownload.Lang_ids", typeof(Strings).Assembly);
                    s = rm.GetString(id); 
                }
                return s;
            }
            catch
            {
            }
            return s;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckForPrerequisites()
        {
            Helper.isEngineFullFeatured();
            // The method returns true in every case; the engine call's return value is not used
            // here.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void doStartupCheck()
        {
            // The proxy is checked and applied first, then credentials, then the update check, in
            // this fixed order.
            CheckProxy(true);
            UpdateProxySettings();
            ApplyNicoVideoCredentials();
            doStartupCheckForUpdates(true);
        }
        #endregion PrivateMethods

        #region New Presets Handling
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool LoadPresets()
        {
            var result = false;

            if (BrareniaMain.Log.IsDebugEnabled)
                BrareniaMain.Log.Debug("DownloadMain.LoadPresets: new startup");

            // Both collections are replaced with new ones, so anything loaded before is dropped.
            base.LoadPresets();
            presets2 = new PresetCollection();
            presets = new PresetCollection();

            // The working copy lives in the roaming Presets folder; the common copy is AppPath
            // concatenated directly with the file name, so AppPath must end with a separator.
            var xmlUserFileName = GetProfileXmlFileName();
            var xmlAppFileName = Path.Combine(appRoamingPath, @"Presets", xmlUserFileName);
            var xmlCommonFileName = propman[Defs.PN.AppPath.ToString()] + xmlUserFileName;

            // On first run the common file is copied. A copy failure is only logged, and the load
            // below then decides the result.
            if (!File.Exists(xmlAppFileName))
            {
                try
                {
                    File.Copy(xmlCommonFileName, xmlAppFileName);
                }
                catch
                {
                    if (BrareniaMain.Log.IsErrorEnabled)
                        BrareniaMain.Log.Error("DownloadMain.LoadPresets: Error copying preset file \"" + xmlCommonFileName + "\" to \"" + xmlAppFileName + "\".");
                    result = false;
                }
            }

            try
            {
                presets2.Load(xmlAppFileName);
                result = true;
            }
            catch
            {
                result = false;
                // IsUpdating is set and not cleared here, so this recursive reload happens only
                // while it was false. Moving the unreadable file to an indexed name lets the
                // recursive call copy a fresh one from the common file.
                if (!IsUpdating)
                {
                    IsUpdating = true;
                    string s = xmlAppFileName;
                    s = FileUtils.AppendIndexToFileName(s);
                    try
                    {
                        File.Move(xmlAppFileName, s);
                    }
                    catch { }
                    // The recursive call's result is kept, but the short presets load below still
                    // runs in this outer call and can set it to false.
                    result = LoadPresets();
                }
            }

            // PresetsShort.xml is read from the AppPath folder under the profile file's directory
            // part, not from the roaming folder.
            var xmlAppFileNameShort = Path.Combine(propman[Defs.PN.AppPath.ToString()], Path.GetDirectoryName(GetProfileXmlFileName()), "PresetsShort.xml");

            try
            {
                presets.Load(xmlAppFileNameShort);
            }
            catch
            {
                if (BrareniaMain.Log.IsErrorEnabled)
                    BrareniaMain.Log.Error("DownloadMain.LoadPresets: Error loading preset file " + xmlAppFileNameShort);
                // A failed short load makes the whole result false even when the main presets
                // loaded.
                result = false;
            }
            if (BrareniaMain.Log.IsDebugEnabled)
                BrareniaMain.Log.Debug("DownloadMain.LoadPresets: Presets short loaded.\r");

            return result;
        }

        #endregion New Presets Handling
    }
}
