/*
 * Holds the settings part of the main form: it registers default values for settings, reads a few
 * stored values into form fields, finds the preset chosen in the preset combo box, and pushes the
 * window through a state change. WriteDefaultSettings writes values through two routes. Some go
 * straight to the settings provider with set. The rest are registered through the props saver from
 * GetPropsSaver. Several flags in it come from the propman lookup: a flag is true only when its
 * composed key exists and its text passes FormattingFunctions.IsTrueValue. LoadSettings reads
 * propman and the provider as well, so both share the same key names taken from Defs.PN and
 * Main.PropertyNames.
 */
using System;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.YouTubeResources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		/// <summary>
		/// Fills in the default value for every known setting. Only the app title and the four
		/// propman-derived flags are written directly with set; everything else goes through the
		/// saver's addStorableValue.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WriteDefaultSettings()
		{
			// Copies the app title from propman into the provider under the app's own key, so
			// later reads of AppTitle do not need propman.
			GetProvider().set((Defs.PN.AppTitle).ToString(), propman[BrareniaMain.App_Title_PN.ToString()]);
			// This one saver instance receives every addStorableValue call below, so all the
			// defaults land in the same store.
			IPropsSaveToHelper saveToHelper = GetPropsSaver();
			saveToHelper.addStorableValue((Defs.PN.DontShowSubscriptionExpiredMsg).ToString(),false);
			saveToHelper.addStorableValue((Defs.PN.AutoPasteUrl).ToString(),false);
			saveToHelper.addStorableValue(Main.PropertyNames.AutoDownload.ToString(), false);
			saveToHelper.addStorableValue((Defs.PN.AutoStart).ToString(),false);
			saveToHelper.addStorableValue((Defs.PN.OutputFolder).ToString(),"");
			saveToHelper.addStorableValue((Defs.PN.ShutDown).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.ConversionAfterDownload).ToString(),false);
			saveToHelper.addStorableValue((Defs.PN.CheckForUpdatesIndex).ToString(),0);
			saveToHelper.addStorableValue((Main.PropertyNames.StartViewMode).ToString(), 0);
			saveToHelper.addStorableValue((Main.PropertyNames.ConversionPriority).ToString(), 1);
			saveToHelper.addStorableValue((Main.PropertyNames.NameFormatOrder).ToString(),"");
			saveToHelper.addStorableValue((Main.PropertyNames.PreferMP4).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.MaxVideoCountForPlaylist).ToString(), DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST);
			saveToHelper.addStorableValue((Main.PropertyNames.FullDetection).ToString(), false);
			saveToHelper.addStorableValue((Main.PropertyNames.MaxTitleLength).ToString(),DEFAULT_MAX_TITLE_SIZE);
			saveToHelper.addStorableValue((Main.PropertyNames.LimitTitleSize).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.FIFOProcessing).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.DownloadMaxSpeed).ToString(),0);
			saveToHelper.addStorableValue((Defs.PN.SaveOriginalFiles).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.OverrideExistingFiles).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.AddArtWork).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.NonVisualAccessSupport).ToString(),false);
			saveToHelper.addStorableValue((Defs.PN.EnableSounds).ToString(),true);
			saveToHelper.addStorableValue((Main.PropertyNames.AddToIECtxMenu).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.AddToFFCtxMenu).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.SaveCover).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.SaveDownloadList).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.SaveHistory).ToString(),true);
			saveToHelper.addStorableValue((Main.PropertyNames.ClearHistoryIndex).ToString(),1);
			// The default is the current time in ticks when this method runs, not a fixed value.
			// History clearing therefore counts from the first time the defaults are written.
			saveToHelper.addStorableValue((Main.PropertyNames.LastClearHistoryTme).ToString(), DateTime.Now.Ticks);
			saveToHelper.addStorableValue((Main.PropertyNames.Show3DFormats).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.NotifyAboutRunningAvg).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.SimplifiedPlaylist).ToString(), false);
			saveToHelper.addStorableValue((Main.PropertyNames.EnableAcceleratedDownload).ToString(),true);
			// This default is whatever ItemCounter holds at call time. LoadSettings sets
			// ItemCounter to 1 when not activated and to the stored number when activated, so
			// calling order decides this value.
			saveToHelper.addStorableValue((Main.PropertyNames.SlotsForContentDownload).ToString(), ItemCounter);
			saveToHelper.addStorableValue((Main.PropertyNames.LimitDownloadTo3threads).ToString(),true);
			// As with ItemCounter above, the connection-count default is taken from the current
			// value of FailureCount, which LoadSettings may have set to DEFAULT_NR_OF_CONNECTIONS.
			saveToHelper.addStorableValue((Main.PropertyNames.NumberOfConnections).ToString(), FailureCount);
			saveToHelper.addStorableValue((Main.PropertyNames.NumberOfConnectionsThroughProxy).ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
			saveToHelper.addStorableValue((Main.PropertyNames.CreateFolderForPlaylist).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.DownloadSubtitles).ToString(), false);
			saveToHelper.addStorableValue((Main.PropertyNames.EnableExtraDebugLogs).ToString(),0);
			saveToHelper.addStorableValue((Main.PropertyNames.AskToPastePlaylist).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.AskToPasteAddedUrls).ToString(), true);
			saveToHelper.addStorableValue(Main.PropertyNames.PasteAddedUrls.ToString(), false);
			saveToHelper.addStorableValue((Main.PropertyNames.PasteVideoAsPlaylist).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.SkipDownloading).ToString(),false);
			saveToHelper.addStorableValue(Main.PropertyNames.DontShow3rdPartyWarning.ToString(), false);
			saveToHelper.addStorableValue((Main.PropertyNames.ShowPopularMenu).ToString(), true);
			saveToHelper.addStorableValue((Main.PropertyNames.MinimizeToSystemTray).ToString(), false);
			saveToHelper.addStorableValue((Defs.PN.AutoNumberTracks).ToString(),true);
			saveToHelper.addStorableValue((Defs.PN.AutoCompleteTags).ToString(),false);
			saveToHelper.addStorableValue((Defs.PN.WriteCurrentYearToTags).ToString(),false);
			// The default comment tag is the URL constant from the shared URL class, not an empty
			// string.
			saveToHelper.addStorableValue((Defs.PN.DefaultComment).ToString(),BrareniaUrls.CompanyWwwRoot);
			saveToHelper.addStorableValue((Defs.PN.AddArtwork).ToString(),true);
			saveToHelper.addStorableValue((Main.PropertyNames.UseYTTitle).ToString(),true);
			saveToHelper.addStorableValue((Main.PropertyNames.AskAboutItunesUnsupportedFiles).ToString(),true);
			saveToHelper.addStorableValue((Main.PropertyNames.AutoRedownloadFailedVideos).ToString(),true);

			// This is the first of four flags read the same way. Each key is a looked-up prefix
			// followed by the property name. A flag becomes true only when propman has that key
			// and IsTrueValue accepts its value, so a missing key leaves it false.
			bool ap_playlist_bool = false;
			string propKey = StringLookup.N1mX7xnWqy(1740) + (Defs.PN.ForbidITunesOption).ToString();
			if (propman.ContainsKey(propKey) && FormattingFunctions.IsTrueValue(propman[propKey]))
				ap_playlist_bool = true;
			// This goes directly to the provider instead of the saver, so this flag is derived
			// from propman on every run rather than stored as a user choice.
			GetProvider().set((Defs.PN.ForbidITunesOption).ToString(), ap_playlist_bool);

			bool accNeeded = false;
			propKey = StringLookup.N1mX7xnWqy(1752) + (Main.PropertyNames.NeedAccount).ToString();
			if (propman.ContainsKey(propKey) && FormattingFunctions.IsTrueValue(propman[propKey]))
				accNeeded = true;
			GetProvider().set((Main.PropertyNames.NeedAccount).ToString(), accNeeded);

			// The default is the inverse of the forbid flag. If propman forbids the option (true),
			// playlist creation defaults to false; otherwise it defaults to true.
			saveToHelper.addStorableValue((Defs.PN.CreateITunesPlaylist).ToString(),!ap_playlist_bool);

			bool enableM3U = false;
			propKey = StringLookup.N1mX7xnWqy(1764) + (Defs.PN.EnableM3UOption).ToString();
			if (propman.ContainsKey(propKey) && FormattingFunctions.IsTrueValue(propman[propKey]))
				enableM3U = true;
			GetProvider().set((Defs.PN.EnableM3UOption).ToString(), enableM3U);

			// Unlike the option flag just above, M3U playlist creation defaults to false
			// regardless of enableM3U.
			saveToHelper.addStorableValue((Defs.PN.CreateM3UPlaylist).ToString(),false);

			bool ap_tagEditor = false;
			propKey = StringLookup.N1mX7xnWqy(1776) + (Defs.PN.TagsEditingEnabled).ToString();
			if (propman.ContainsKey(propKey) && FormattingFunctions.IsTrueValue(propman[propKey]))
				ap_tagEditor = true;
			GetProvider().set((Defs.PN.TagsEditingEnabled).ToString(), ap_tagEditor);

			saveToHelper.addStorableValue((Main.PropertyNames.NicoVideoLogin).ToString(),"");
			saveToHelper.addStorableValue((Main.PropertyNames.NicoVideoPasswd).ToString(),"");

			// IndexOf returns -1 when DefaultCategory is not in Categories, and the next line maps
			// that to 0. For example, a missing category gives -1 and stores 0.
			int curCategoryIdx = presets2.Categories.IndexOf(presets2.DefaultCategory);
			saveToHelper.addStorableValue((Defs.PN.LastCategoryIndex).ToString(),(curCategoryIdx<0 ? 0 : curCategoryIdx));
			saveToHelper.addStorableValue((Defs.PN.LastPresetIndex).ToString(), presets2.DefaultPreset);
			saveToHelper.addStorableValue((Defs.PN.DesiredVideoQuality).ToString(),presets.DefaultPreset);
			// This guards against a quality index that is already stored as a negative number. The
			// check runs after the default is registered, so the value read here may be either a
			// stored one or the default.
			if (GetProvider().containsKey((Defs.PN.DesiredVideoQuality).ToString()))
			{
				int val_qlt = GetProvider().get<int>((Defs.PN.DesiredVideoQuality).ToString());
				// A stored value such as -1 is replaced by presets.DefaultPreset; 0 and above are
				// kept as they are.
				if (val_qlt < 0)
					GetProvider().set((Defs.PN.DesiredVideoQuality).ToString(), presets.DefaultPreset);
			}

			saveToHelper.addStorableValue((Defs.PN.IncludeDownloadDate).ToString(),false);
			saveToHelper.addStorableValue((Defs.PN.IncludeUploadDate).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.IncludeAuthorName).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.IncludeResolutionStandard).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.EnumerateOutputFileNames).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.SeparateEnumeration).ToString(),false);
			saveToHelper.addStorableValue(Main.PropertyNames.DateFormat.ToString(), DEFAULT_DATE_FORMAT);
			saveToHelper.addStorableValue((Main.PropertyNames.ReverseEnumeration).ToString(),false);
			saveToHelper.addStorableValue((Main.PropertyNames.ReplaceUmlauts).ToString(), false);
			saveToHelper.addStorableValue((Defs.PN.IncludeOriginalFileName).ToString(),true);
			saveToHelper.addStorableValue((Defs.PN.NamePrefix).ToString(),"");
			saveToHelper.addStorableValue((Defs.PN.NamePostfix).ToString(),"");
			saveToHelper.addStorableValue((Defs.PN.SeparatorIndex).ToString(),0);
			// The form-size default is a looked-up prefix joined to the current form height. It
			// reflects the height at the time this runs.
			saveToHelper.addStorableValue((Defs.PN.FormSize).ToString(), StringLookup.N1mX7xnWqy(1788) + this.Height.ToString());
			// -1 is the default for the history form height; this method gives it no other
			// meaning.
			saveToHelper.addStorableValue((Main.PropertyNames.HistoryFormHeight).ToString(), -1);
		}

		/// <summary>
		/// Reads slot counts, the audio-only detection flag, the connection count and the download
		/// state into fields. Content slots and connections fall back to fixed values when
		/// m_bActivated is false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadSettings()
		{
			// The `as string` cast gives null for a non-string object, and ParseInt receives that
			// null. The next line uses a direct cast instead, which throws on a non-string object.
			RetryCount = ParseInt(propman.GetObject(StringLookup.N1mX7xnWqy(1796) + (Main.PropertyNames.SlotsForInfoDownload).ToString()) as string);
			PendingDownloads = ParseInt((string)propman.GetObject(StringLookup.N1mX7xnWqy(1818) + Main.PropertyNames.SlotsForConversion));

			// When not activated, content-download slots are forced to 1 whatever propman holds.
			if (m_bActivated)
				ItemCounter = ParseInt((string)propman.GetObject(StringLookup.N1mX7xnWqy(1840) + (Main.PropertyNames.SlotsForContentDownload).ToString()));
			else
				ItemCounter = 1;

			String aoDetReg = StringLookup.N1mX7xnWqy(1862) + (Main.PropertyNames.AudioOnlyOptimizedDetection).ToString();

			// The provider is first set to false so the key always exists. The stored value then
			// overrides it only when propman has the key.
			GetProvider().set((Main.PropertyNames.AudioOnlyOptimizedDetection).ToString(),false);
			if (propman.ContainsKey(aoDetReg))
			{
				string aoDetValue = propman.GetObject(aoDetReg) as string;
				GetProvider().set((Main.PropertyNames.AudioOnlyOptimizedDetection).ToString(), FormattingFunctions.IsTrueValue(aoDetValue));
			}

			// When not activated, the connection count ignores propman and uses
			// DEFAULT_NR_OF_CONNECTIONS.
			if (m_bActivated)
				FailureCount = ParseInt((string)propman.GetObject(StringLookup.N1mX7xnWqy(1884) + Main.PropertyNames.NumberOfConnections));
			else
				FailureCount = DEFAULT_NR_OF_CONNECTIONS;

			// The stored text is parsed as an int and cast to DownloadState. The enum cast does
			// not check range, so any parsed int is accepted.
			CurrentDownloadState = (DownloadState)ParseInt((string)propman.GetObject(StringLookup.N1mX7xnWqy(1906)));
		}

		/// <summary>
		/// Returns the Preset behind the combo box selection, or null when nothing is selected or
		/// the item matches neither of the two wrappers tried.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		private Preset GetSelectedPreset()
		{
			if (presetComboBox.SelectedItem == null)
			{
				return null;
			}
			Preset preset = null;
			try
			{
				// If the item is not a ComboBoxItem<Preset>, `as` gives null and .Value throws.
				// The catch then tries the second wrapper shape.
				preset = (presetComboBox.SelectedItem as ComboBoxItem<Preset>).Value;
			}
			catch
			{
				try
				{
					// This second attempt covers items that wrap a CustomListItem. Its Object
					// gives null through `as` when it is not a Preset, and an exception here is
					// swallowed, which also leaves preset null.
					preset = (presetComboBox.SelectedItem as ComboBoxItem<CustomListItem<CustomListItemRow>>).Value.Object as Preset;
				}
				catch
				{
				}
			}
			// Reaching this line with null means both casts failed, or the second wrapper held a
			// non-Preset object.
			return preset;
		}

		/// <summary>
		/// Sets MaximizedModeMaxWidth from CurrentProgressState, then sends the window to Minimized
		/// and back to its saved state.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyMaximizedState(bool ap_activated)
		{
			// The width limit is read from slot 1 of CurrentProgressState and cast to int.
			MaximizedModeMaxWidth = (int)CurrentProgressState.Get(1);
			FormWindowState fbs = WindowState;
			// The window state is saved first so it can be restored exactly. Minimizing and then
			// reassigning the saved value passes the form through two state changes and ends where
			// it started.
			WindowState = FormWindowState.Minimized;
			WindowState = fbs;
		}
	}
}
