/*
 * Turns pasted or command-line text into download items on the main form. ParseUrlsFromText passes
 * text to a native parser and trims the URL list it returns, and CreateItemFromUrl builds an item
 * in the Opening state. ProcessCommandLineUrls receives a playlist parser's completion result for
 * an item, copies leading metadata lines into it, and then either turns it into a playlist or
 * marks it failed. The confirmation dialogs store their answers in provider settings, and
 * OnWaitTimerTick adds the URLs held in a timer's tag once the wait form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using System.Text;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.AdsHelper;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ProcessCommandLineUrls(uint itemId, int errorCode, string info, string playlistText)
		{
			// When called off the UI thread, this re-invokes itself on the form's thread with the
			// same four arguments and returns, so all item and control updates below run on the UI
			// thread.
			if (IsInvokeRequired(this))
			{
				PlaylistParser.OnCompletedEventHandler handler = new PlaylistParser.OnCompletedEventHandler(ProcessCommandLineUrls);
				InvokeOnControl(this, handler, new object[] { itemId, errorCode, info, playlistText });
				return;
			}

			List<string> separators = new List<string>();
			separators.Add(StringLookup.Get(11620));
			List<string> lines = new List<string>();
			if (!IsTextEmpty(info))
			{
				// Null or empty info leaves lines empty. Otherwise the split drops empty entries,
				// so every line has at least one character.
				lines = new List<string>((string[])SplitText(info, separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));
			}
			string title = null;
			string user = null;
			string thumbnailUrl = null;
			List<string> playlistUrls = new List<string>();

			DliItem item;
			TryLocateItemById(itemId, out item);
			// If no item has this id, the result is discarded.
			if (item == null)
			{
				return;
			}
			DliItemInfo itemInfo = item.UserData as DliItemInfo;
			// With no playlist text and subtype 1, the item is not marked failed. It is removed
			// and its original URL is queued again through AddUrls.
			if (IsTextEmpty(playlistText) && itemInfo.OriginalUrlSubtype == 1)
			{
				RemoveItem(item, false);
				AddUrls(itemInfo.OriginalUrl, false, true, true, false, false);
				return;
			}

			// Metadata lines come first: the scan stops at the first line that does not begin with
			// '$'. Each recognised line takes its value from one character past where the marker
			// string is found.
			for (int i = 0; i < GetStringCount(lines); i++)
			{
				if (CharAt(lines[i], 0) != '$')
				{
					break;
				}
				if (MediaDownloader.DownloadHelpers.StartsWithText(lines[i], StringLookup.Get(11626)))
				{
					int pos = MediaDownloader.DownloadHelpers.IndexOfText(lines[i], StringLookup.Get(11642));
					if (pos != -1)
					{
						title = (string)VersionInfo.SubstringFrom(lines[i], pos + 1);
					}
				}
				else if (MediaDownloader.DownloadHelpers.StartsWithText(lines[i], StringLookup.Get(11648)))
				{
					int pos = MediaDownloader.DownloadHelpers.IndexOfText(lines[i], StringLookup.Get(11662));
					if (pos != -1)
					{
						user = (string)VersionInfo.SubstringFrom(lines[i], pos + 1);
					}
				}
				else if (MediaDownloader.DownloadHelpers.StartsWithText(lines[i], StringLookup.Get(11668)))
				{
					int pos = MediaDownloader.DownloadHelpers.IndexOfText(lines[i], StringLookup.Get(11684));
					if (pos != -1)
					{
						thumbnailUrl = (string)VersionInfo.SubstringFrom(lines[i], pos + 1);
					}
					// A thumbnail URL that starts with the looked-up prefix gets another looked-up
					// string prepended to it.
					if (MediaDownloader.DownloadHelpers.StartsWithText(thumbnailUrl, StringLookup.Get(11690)))
					{
						thumbnailUrl = (string)ConcatText(StringLookup.Get(11698), thumbnailUrl);
					}
				}
			}

			if (!IsTextEmpty(title))
			{
				item.Title = title;
			}
			// Title changes only when a non-empty one was found. Thumbnail URL and user are always
			// assigned, so a missing line sets them to null.
			item.ThumbnailUrl = thumbnailUrl;
			item.User = user;

			// If the application is exiting, processing stops before the thumbnail load and
			// playlist expansion.
			if (IsSignaled(appExitRequestedEvent, 0))
			{
				return;
			}
			MediaDownloader.DownloadHelpers.LoadItemThumbnail(item);

			if (GetTextLength(playlistText) > 0)
			{
				playlistUrls = new List<string>((string[])SplitText(playlistText, separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));
			}

			// At least one playlist URL makes the item a playlist container. SelectedFormat shows
			// the playlist format name and entry count, for example 12 URLs give a count of 12.
			if (GetStringCount(playlistUrls) > 0)
			{
				item.Kind = DliItem.ItemKind.Playlist;
				item.Title = title;
				item.User = user;
				(item.UserData as DliItemInfo).InfoDetectedSuccessfully = true;
				item.SelectedFormat = (string)FormatThreeValues(StringLookup.Get(11734), GetPlaylistFormatName(), GetStringCount(playlistUrls), ProductFullName);
				AddPlaylistEntries(item, playlistUrls, item.Thumbnail);
				item.State = DliItem.ItemState.Ready;
				RefreshStartupState();
				UpdateEmptyState();
				getBannerParamsAndShowBannerInThread(3000);

				// Downloading starts automatically when the saved setting is on. Otherwise the
				// command-line flag decides, but only if URLs or a URL file came from the command
				// line. Failing both, it starts only while IsBusy is true.
				bool startDownload = GetProvider().getBool(PropertyNames.AutoDownload.ToString());
				if (!startDownload && (!IsTextEmpty(CommandLineHelper.Urls) || !IsTextEmpty(CommandLineHelper.UrlsFilePath)))
				{
					startDownload = CommandLineHelper.AutoDownload;
				}
				if (!startDownload)
				{
					startDownload = IsBusy;
				}
				if (startDownload)
				{
					insert(item);
					ProcessSelectedItems(item);
				}
				// A DummyExtender gets no size update.
				if (m_pExtender is DummyExtender)
				{
					return;
				}
				m_pExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);
				return;
			}

			// Failure path: the component error code is mapped to an internal error and stored on
			// the item.
			item.State = DliItem.ItemState.Failed;
			itemInfo.LastError = VssErrCodes.ComponentErrorToInternalError((uint)errorCode);
			// An existing error message is kept. Otherwise the mapped message is used, and if that
			// is empty, the generic downloading error.
			if (IsTextEmpty(itemInfo.LastErrorMessage))
			{
				string errorMessage = MediaDownloader.DownloadHelpers.GetErrorMessage(itemInfo.LastError);
				if (IsTextEmpty(errorMessage))
				{
					errorMessage = (string)GetDownloadingErrorMessage();
				}
				itemInfo.LastErrorMessage = errorMessage;
			}
			MediaDownloader.DownloadHelpers.ApplyErrorStatus(item, itemInfo.LastError, GetDownloadingErrorMessage());

			// Test logging runs only when EnableTestLogs equals 1. When removal is requested and
			// RemoveItems throws, the log call receives false instead of true.
			if (GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString(), 0) == 1)
			{
				TestResult testResult = TestResult.DetectionFailed;
				if (CommandLineHelper.RemoveUrlAfterProcessing)
				{
					try
					{
						RemoveItems(new List<DliItem> { item });
						WriteTestLog(item, testResult, true);
					}
					catch (Exception)
					{
						WriteTestLog(item, testResult, false);
					}
				}
				else
				{
					WriteTestLog(item, testResult, true);
				}
			}

			// Once every item has finished, the download queue is processed again.
			if (AllItemsFinished())
			{
				ProcessDownloads();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IList<string> ParseUrlsFromText(string e)
		{
			// Callers receive null, not an empty list, for null or empty text.
			if (string.IsNullOrEmpty(e))
			{
				return null;
			}
			if (Log.IsDebugEnabled)
			{
				Log.Debug(string.Concat(StringLookup.Get(11762), e));
			}
			string watchHost = StringLookup.Get(11800);
			string t = string.Concat(watchHost, StringLookup.Get(11842));
			int idx = e.IndexOf(t);
			// Text that ends within three characters after the host-plus-suffix match is replaced
			// by ModeLabel. For example, with idx 0, t of length 20 and e of length 22, the check
			// gives 22 − 20 − 0 = 2, which is at most 3.
			if (-1 != idx && (e.Length - t.Length - idx) <= 3)
			{
				e = (string)MediaDownloader.DownloadHelpers.ModeLabel;
			}
			string result = "";
			// The native parser writes into a builder whose capacity equals the size passed with
			// it. The wait cursor stays on for the call.
			uint y = 28000u;
			Cursor = Cursors.WaitCursor;
			StringBuilder z = new StringBuilder((int)y);
			NativeDownloader.parseUrlsFromText(e, z, y);
			result = z.ToString();
			// Setting the length and capacity to zero releases the large buffer right away.
			z.Length = 0;
			z.Capacity = 0;
			Cursor = Cursors.Default;
			List<string> urls = new List<string>();
			if (!String.IsNullOrEmpty(result))
			{
				List<string> separators = new List<string> { StringLookup.Get(11848) };
				urls = new List<string>(result.Split(separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));
			}
			Log.Debug(string.Concat(StringLookup.Get(11854), e.Length.ToString()));
			int hostIdx = e.IndexOf(watchHost);
			// When the text contains the host and ends at most three characters after it, only the
			// first 10 URLs are kept. For example, 15 URLs become 10 through RemoveRange(10, 5).
			if ((hostIdx >= 0) && e.Length <= hostIdx + watchHost.Length + 3 && urls.Count > 10)
			{
				urls.RemoveRange(10, urls.Count - 10);
			}
			// Without the ParseDMPlaylists setting, a host match keeps only the first URL.
			// Trimming happens before the reverse below, so it is the earliest parsed URLs that
			// survive.
			if ((hostIdx >= 0) && !GetProvider().getBool(PropertyNames.ParseDMPlaylists.ToString()) && urls.Count > 1)
			{
				urls.RemoveRange(1, urls.Count - 1);
			}
			if ((hostIdx >= 0) && urls.Count > 1)
			{
				urls.Reverse();
			}
			// If nothing was parsed, the raw text itself becomes the single URL, unless it
			// contains the looked-up substring.
			if (urls.Count == 0)
			{
				string x = e;
				if (!x.Contains(StringLookup.Get(11900)))
				{
					urls.Add(x);
				}
			}
			return urls;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private DliItem CreateItemFromUrl(string e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringLookup.Get(11928));
			}
			// ProcessCommandLineUrls casts UserData to DliItemInfo, so items must carry the
			// DliItemInfo attached here.
			DliItem m = new DliItem(e);
			DliItemInfo w = new DliItemInfo();
			m.UserData = w;
			m.State = DliItem.ItemState.Opening;
			return m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowAndActivateWindow()
		{
			// A minimized window is restored before activation so the dialog that follows appears
			// in front.
			if (GetWindowState(this) == FormWindowState.Minimized)
			{
				SetWindowState(this, FormWindowState.Normal);
			}
			ActivateForm(this);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ConfirmPasteAsPlaylist(string url)
		{
			CheckedMessageBox messageBox = new CheckedMessageBox(this);
			bool dontAskAgain = false;
			ShowAndActivateWindow();
			DialogResult answer = messageBox.Show((string)GetInformationText(), GetPasteAsPlaylistText(), (string)GetDontAskAgainText2(), ref dontAskAgain);
			// The Yes answer is saved, and the checkbox is saved inverted as AskToPastePlaylist.
			// The return value is read back from the provider rather than taken from the dialog
			// result.
			GetProvider().set(PropertyNames.PasteVideoAsPlaylist.ToString(), answer == DialogResult.Yes);
			GetProvider().set(PropertyNames.AskToPastePlaylist.ToString(), !dontAskAgain);
			return GetProvider().getBool(PropertyNames.PasteVideoAsPlaylist.ToString());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConfirmPasteAddedUrls(string urls, string addedUrls)
		{
			// With asking turned off, no dialog is shown and the stored PasteAddedUrls value stays
			// unchanged.
			if (!GetProvider().getBool(PropertyNames.AskToPasteAddedUrls.ToString()))
			{
				return;
			}
			CheckedMessageBox messageBox = new CheckedMessageBox(this);
			bool dontAskAgain = false;
			string text = "";
			// Two message templates are used: one with only the URLs, and one that also lists the
			// URLs already added.
			if (IsTextEmpty(addedUrls))
			{
				text = (string)FormatWithArray(StringLookup.Get(11968), new object[] { ProductFullName, urls, GetMessageDetails(), GetMessageHint() });
			}
			else
			{
				text = (string)FormatWithArray(StringLookup.Get(12006), new object[] { ProductFullName, addedUrls, urls, GetMessageDetails(), GetMessageHint() });
			}
			ShowAndActivateWindow();
			DialogResult answer = messageBox.Show((string)GetInformationText(), text, (string)GetDontAskAgainText2(), ref dontAskAgain);
			GetProvider().set(PropertyNames.PasteAddedUrls.ToString(), answer == DialogResult.Yes);
			GetProvider().set(PropertyNames.AskToPasteAddedUrls.ToString(), !dontAskAgain);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnWaitTimerTick(object sender, EventArgs m)
		{
			// The timer is stopped first so this handler acts once per start. The URLs are read
			// from urlTimer's tag, not from the sender's.
			StopTimer(sender as System.Windows.Forms.Timer);
			waitForm.CloseForm();
			string o = GetTag(urlTimer) as string;
			if (!IsTextEmpty(o))
			{
				AddUrls(o, true, false, false, false, false);
			}
		}
	}
}
