/*
 * Declares nested helpers for the Main form: an enum of setting names, a layout adjuster that
 * reports values by index and subtracts 8 when no theme is active, thin wrappers that cast an
 * object to a control or font and read or set one property, a notice shown after an update is
 * applied, and delegate signatures for callbacks. DisplaySettings.Get reads the specificFlags and
 * owner state, and caches the owner's height the first time index 2 is requested, so later calls
 * reuse that measurement. UpdateNotifier needs its Owner field assigned before ShowUpdateMessage
 * runs.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		/// <summary>
		/// Members take implicit sequential values from zero in declaration order, so inserting or
		/// reordering one changes the numeric value of every member after it.
		/// </summary>
		public enum PropertyNames
		{
			AddArtWork,
			AddToFFCtxMenu,
			AddToIECtxMenu,
			AskAboutItunesUnsupportedFiles,
			AskToPasteAddedUrls,
			AskToPastePlaylist,
			AudioOnlyOptimizedDetection,
			AutoDownload,
			AutoPasteUrl,
			AutoRedownloadFailedVideos,
			ConversionNeeded,
			ConversionTaskCount,
			ClearHistoryIndex,
			CreateFolderForPlaylist,
			ConversionAfterDownload,
			ConversionPriority,
			DateFormat,
			DontShow3rdPartyWarning,
			DownloadSubtitles,
			EnableAcceleratedDownload,
			EnableExtraDebugLogs,
			EnableTestLogs,
			EnumerateOutputFileNames,
			FIFOProcessing,
			FullDetection,
			HistoryFormHeight,
			HistoryFormLocation,
			IncludeAuthorName,
			IncludeResolutionStandard,
			MaxVideoCountForPlaylist,
			MinimizeToSystemTray,
			MoreYTPrograms,
			NameFormatOrder,
			NeedAccount,
			NicoVideoLogin,
			NicoVideoPasswd,
			NonVisualAccessSupport,
			NotifyAboutRunningAvg,
			NumberOfConnections,
			NumberOfConnectionsThroughProxy,
			OverrideExistingFiles,
			ParseDMPlaylists,
			PasteAddedUrls,
			PasteVideoAsPlaylist,
			PreferMP4,
			Reserved,
			ReverseEnumeration,
			ReplaceUmlauts,
			SaveDownloadList,
			SaveHistory,
			SaveCover,
			SeparateEnumeration,
			Show3DFormats,
			ShowPopularMenu,
			SkipDownloading,
			SlotsForContentDownload,
			SlotsForConversion,
			SlotsForInfoDownload,
			SimplifiedPlaylist,
			StartViewMode,
			LastClearHistoryTme,
			LimitDownloadTo3threads,
			LimitTitleSize,
			MaxTitleLength,
			UseYTTitle,
			DownloadMaxSpeed
		}

		private partial class DisplaySettings : LayoutAdjusterBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override object Get(int e)
			{
				// Returns -1 for any index other than 0, 1 or 2.
				switch (e)
				{
					case 0:
						return specificFlags[0];
					case 1:
						// When NativeMethods.IsThemeActive returns nonzero, the stored object is
						// returned as is; otherwise it is cast to int, which throws if it is not a
						// boxed int, and reduced by 8.
						if (NativeMethods.IsThemeActive() != 0)
						{
							return specificFlags[1];
						}
						return (int)specificFlags[1] - 8;
					case 2:
						// Only the first request measures the owner; later calls return that first
						// height even if the owner has since been resized.
						if (!initialDimensionsWidth.ContainsKey(Main.MaximizedModeMaxWidth.ToString()))
						{
							initialDimensionsWidth[Main.MaximizedModeMaxWidth.ToString()] = GetControlHeight(owner);
						}
						// Example: a cached height of 400 gives 400 with a theme active and 392
						// without one.
						return initialDimensionsWidth[Main.MaximizedModeMaxWidth.ToString()] - (NativeMethods.IsThemeActive() != 0 ? 0 : 8);
					default:
						return -1;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitializeResources()
			{
				AppBootstrapper.Bootstrapper.h5YV57GzVVvhA();
			}

			/// <summary>
			/// Each of these wrappers throws InvalidCastException when the argument is not a
			/// Control, or a Font for the font accessors.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetControlWidth(object e)
			{
				return ((Control)e).Width;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool AlwaysTrue()
			{
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool AlwaysFalse()
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetControlFont(object e)
			{
				return ((Control)e).Font;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static Point GetControlLocation(object e)
			{
				return ((Control)e).Location;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetControlLeft(object e, int m)
			{
				((Control)e).Left = m;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetFontFamily(object e)
			{
				return ((Font)e).FontFamily;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static float GetFontSize(object e)
			{
				return ((Font)e).Size;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static FontStyle GetFontStyle(object e)
			{
				return ((Font)e).Style;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetControlFont(object e, object m)
			{
				((Control)e).Font = (Font)m;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetControlLocation(object e, Point m)
			{
				((Control)e).Location = m;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetControlText(object e)
			{
				return ((Control)e).Text;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetControlText(object e, object m)
			{
				((Control)e).Text = (string)m;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetControlHeight(object e)
			{
				return ((Control)e).Height;
			}
		}

		private sealed class UpdateNotifier
		{
			public bool silent;

			public Main Owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ShowUpdateMessage()
			{
				// With an empty item view the method returns without showing anything, even when
				// silent is false.
				if (Owner.itemView.Items.Count <= 0)
				{
					return;
				}
				if (!silent)
				{
					// The box is parented to Owner; the message comes from
					// Strings.DynUpdateApplied and the caption from StringLookup.
					ShowMessageBox(Owner, GetUpdateAppliedText(), StringLookup.N1mX7xnWqy(71322));
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetUpdateAppliedText()
			{
				return Strings.DynUpdateApplied;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static DialogResult ShowMessageBox(object e, object m, object o)
			{
				// Blocks until the user closes the box; the casts throw if the owner is not an
				// IWin32Window or the texts are not strings.
				return MessageBox.Show((IWin32Window)e, (string)m, (string)o);
			}
		}

		/// <summary>
		/// Several of these delegates share one empty signature, so any parameterless void method
		/// fits each of them.
		/// </summary>
		private delegate void SimpleCallback();

		private delegate AlnoZa.SubscriptionMgr2.ActivationResult ActivationHandler(AlnoZa.SubscriptionMgr2.ActivationData data);

		private delegate void RefreshCallback();

		private delegate void AdDisplayCallback(AlnoZa.Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs);

		private delegate void CompletionCallback();

		private delegate void ItemErrorCallback(DliItem it, string sError);

		private delegate void MarshalCallback(TagsInfo tagsInfo, int errId, DictHelper dict, bool silence);
	}
}
