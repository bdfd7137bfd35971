/*
 * Fills in media tags for a finished conversion and keeps the language menu and popular-list
 * captions in step with the chosen UI culture. For tags, StartTagLookup runs the RockIdHelper
 * analysis of the output file on a worker thread while a waiting form is shown modally. The result
 * is marshalled to the UI thread by HandleLookupResult. SubmitTagsToDictionary and
 * FromDictHelperToTagsInfo then write the found artist, title, album, genre, year, track and cover
 * art into a TagsInfo.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace FreeAllDownload
{
	using AlnoZa;
	using AlnoZa.AppFx;
	using AlnoZa.AppFxApi;
	using AlnoZa.DialogForms;
	using AlnoZa.RockIdHelper;
	using AlnoZa.Utils;

	/// <summary>
	/// Represents the application through it's application handling logic.
	/// </summary>
	public partial class Main : BrareniaMain
	{
		#region Culture handling --------------------------------------------------------------------

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateMenuCheckState(string cultureId)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace(string.Format("'{0}' - culture menu item clicked.", cultureId));
			}

			// Choosing the culture already in use changes nothing, so the menu and the saved
			// culture are left as they are.
			string currentCultureId = Thread.CurrentThread.CurrentUICulture.Name;
			if (cultureId == currentCultureId)
			{
				return;
			}

			int currentIndexInUI = -1;
			int cultureIndexInUI = -1;
			// One pass finds both the entry for the current culture and the entry for the chosen
			// one by comparing each entry's Tag as a string; a non-string Tag compares as null.
			for (int index = 0; index < LanguageMenuItem.DropDownItems.Count; ++index)
			{
				if (LanguageMenuItem.DropDownItems[index].Tag as string == currentCultureId)
				{
					currentIndexInUI = index;
				}

				if (LanguageMenuItem.DropDownItems[index].Tag as string == cultureId)
				{
					cultureIndexInUI = index;
				}
			}

			(LanguageMenuItem.DropDownItems[currentIndexInUI] as ToolStripMenuItem).Checked = false;
			(LanguageMenuItem.DropDownItems[cultureIndexInUI] as ToolStripMenuItem).Checked = true;

			UpdatePopularItems(cultureId);
			locMgr.WriteCurrentCulture();
		}

		#endregion

		#region Re-applying cultures on string resources change ------------------------------------

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdatePopularItems(string cultureIdPassed)
		{
			locMgr.ApplyCultureForAll(cultureIdPassed);
			// Only entries whose Tag is a PopularListItem are renamed; the format string is picked
			// by category (LatestFunny, Latest, or a resource string otherwise) and the item's
			// Title fills it.
			foreach (ToolStripItem item in popularMenuItem.DropDownItems)
			{
				AlnoZa.Utils.MediaFormatHelper.PopularListItem pli = item.Tag as AlnoZa.Utils.MediaFormatHelper.PopularListItem;
				if (pli != null)
				{
					item.Text = string.Format(pli.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.LatestFunny ? AlnoZa.YouTubeResources.Strings.LatestFunnyFrom : (pli.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.Latest ? AlnoZa.YouTubeResources.Strings.LatestFrom : StringTable.StringResources2.GetString(16842)), pli.Title);
				}
			}
		}
		#endregion

		#region Completing tags of conversion tasks ------------------------------------------------

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LookupTagsForItem(ConversionItem convItem)
		{
			// Without the output file there is nothing to analyze, so no result handling happens.
			if (!File.Exists(convItem.OutFilePath))
			{
				return;
			}

			DictHelper dictHelp = new DictHelper();
			RockIdHelper rockIdHelper = new RockIdHelper();
			// The analysis fills dictHelp with the entries it finds and returns a result code that
			// HandleLookupResult uses to choose a message.
			int res = rockIdHelper.Analyze(convItem.OutFilePath, dictHelp);
			try
			{
				HandleLookupResult(convItem.Info, res, dictHelp, false);
			}
			catch (Exception)
			{
			}

			// The waiting form opened by StartTagLookup is closed once the result has been
			// handled.
			if (gettingTagsForm != null)
			{
				gettingTagsForm.CloseForm();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LookupTagsThreadProc(object item)
		{
			Log.Debug(StringTable.StringResources2.GetString(16852));
			LookupTagsForItem(item as ConversionItem);
			Log.Debug(StringTable.StringResources2.GetString(16910));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartTagLookup(ConversionItem item)
		{
			Thread th;

			if (!File.Exists(item.OutFilePath))
			{
				return;
			}

			// The lookup runs on its own thread so the waiting form can be shown modally right
			// after; the thread receives the ConversionItem as its state object.
			th = new Thread(new ParameterizedThreadStart(LookupTagsThreadProc));

			th.Start(item);

			gettingTagsForm = new GettingTagsForm(GetTagsForm());
			gettingTagsForm.ShowModal(Path.GetFileNameWithoutExtension(item.OutFilePath));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleLookupResult(TagsInfo currTagsInfo, int a, DictHelper dictHelp, bool isSilent)
		{
			// Called from the lookup thread, so it re-enters itself on the UI thread through
			// Invoke with the same arguments, since it touches forms and message boxes.
			if (InvokeRequired)
			{
				Invoke(new MarshalCallback(HandleLookupResult), new object[] { currTagsInfo, a, dictHelp, isSilent });
				return;
			}

			// Found tags are applied before the code is checked, so filled entries are used even
			// when a message follows.
			SubmitTagsToDictionary(currTagsInfo, dictHelp);

			// A zero code or a silent call ends here with no message box and no log entry.
			if (a == 0 || isSilent)
			{
				return;
			}

			// Code 1287 shows the failed message, 1288 and 1289 show none, and any other nonzero
			// code shows the error message; for example, 1288 reaches only the log line below.
			if (a == 1287)
			{
				MessageBox.Show(GetTagsForm(), GetLookupFailedMessage(), (string)GetInformationText());
			}
			else if (a != 1289 && a != 1288)
			{
				MessageBox.Show(GetTagsForm(), GetLookupErrorMessage(), (string)GetInformationText());
			}

			Log.Error(StringTable.StringResources2.GetString(16970) + currTagsInfo.Title + StringTable.StringResources2.GetString(17016) + a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SubmitTagsToDictionary(TagsInfo tagsInf, DictHelper dictHelp)
		{
			if (dictHelp == null)
			{
				return;
			}
			if (tagsInf == null)
			{
				return;
			}

			// While the tags form is open, values are written into a new TagsInfo constructed from
			// tagsInf, which FromDictHelperToTagsInfo then passes to the form.
			if (GetTagsForm().Visible)
			{
				tagsInf = new TagsInfo(tagsInf);
			}

			FromDictHelperToTagsInfo(dictHelp, tagsInf);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FromDictHelperToTagsInfo(DictHelper dictHelp, TagsInfo tagsInf)
		{
			if (dictHelp == null)
			{
				return;
			}

			// Entries are looked up by RockIdEntryIds member names; each value replaces its
			// TagsInfo field only when non-empty, so missing data keeps existing tags.
			string artist = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.Artist.ToString()).GetValue();
			string track = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.Track.ToString()).GetValue();
			string album = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.Release.ToString()).GetValue();
			string genre = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.ReleaseGenre.ToString()).GetValue();
			string sDate = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.ReleaseDate.ToString()).GetValue();
			string sNumber = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.TrackNumber.ToString()).GetValue();
			string coverArt = dictHelp.FindEntry(RockId_EXTERN.RockIdEntryIds.ReleaseArtworkUrl.ToString()).GetValue();
			int nTrackNumber = 0;

			if (!string.IsNullOrEmpty(artist))
			{
				tagsInf.Artist = artist;
			}

			if (!string.IsNullOrEmpty(track))
			{
				tagsInf.Title = track;
			}

			if (!string.IsNullOrEmpty(album))
			{
				tagsInf.Album = album;
			}

			if (!string.IsNullOrEmpty(genre))
			{
				tagsInf.Genre = genre;
			}
			if (!string.IsNullOrEmpty(sDate))
			{
				// Only the year is kept; for example, 2010-05-01 becomes Year "2010".
				DateTime date = DateTime.Parse(sDate);
				tagsInf.Year = date.Year.ToString();
			}

			// Track is set only for an integer above zero; "0", "-1" or "abc" leave it unchanged.
			if (int.TryParse(sNumber, out nTrackNumber))
			{
				if (nTrackNumber > 0)
				{
					tagsInf.Track = nTrackNumber;
				}

			}

			if (!string.IsNullOrEmpty(coverArt))
			{
				PictureBox pb = new PictureBox();

				// The image is fetched from the given location, saved locally, and that path is
				// recorded as the original, usable artwork.
				pb.Load(coverArt);

				string artworkPath = SaveArtworkToFile(pb.Image);

				if (File.Exists(artworkPath))
				{
					tagsInf.Artworks.Add(ArtworkType.Original, artworkPath);

					tagsInf.Artworks.UsableArtwork = ArtworkType.Original;

					tagsInf.ArtworkFileName = artworkPath;
				}
			}

			if (GetTagsForm().Visible)
			{
				GetTagsForm().Update(tagsInf);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TagsInfo FindTagsByOutputPath(string outPath)
		{
			// Multi items are searched through their sub items only, others directly; the first
			// OutFilePath equal to outPath wins, and null means no match.
			foreach (DliItem basicItem in itemView.Items)
			{

				DliItemInfo dliInfo = basicItem.UserData as DliItemInfo;

				if (basicItem.IsMultiItem) // if Item is an Master Item then check for sub items
				{
					foreach (DliItem subItem in dliInfo.SubItems)
					{
						DliItemInfo subInfo = subItem.UserData as DliItemInfo;
						if (subInfo.ConvItem != null)
						{

							if (subInfo.ConvItem.OutFilePath == outPath)
							{
								return subInfo.ConvItem.Info;
							}
						}

					}
				}
				else // The item has no sub items
				{

					if (dliInfo.ConvItem != null) // If there is no conversion item it will be null
					{
						if (dliInfo.ConvItem.OutFilePath == outPath)
						{
							return dliInfo.ConvItem.Info;
						}
					}

				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string SaveArtworkToFile(Image pb)
		{
			if (pb == null)
			{
				return null;
			}

			string destFolder;
			// If checking or creating the OutputFolder setting's folder throws, the My Videos
			// folder path is used instead.
			destFolder = GetProvider().getString(Defs.PN.OutputFolder.ToString());
			try
			{
				if (!Directory.Exists(destFolder))
				{
					Directory.CreateDirectory(destFolder);
				}
			}
			catch
			{
				destFolder = FileUtils.GetMyVideoFolderPath();
			}

			if (string.IsNullOrEmpty(destFolder))
			{
				return null;
			}

			if (!Directory.Exists(destFolder))
			{
				return null;
			}

			// The file name comes from a resource format string with the folder as its argument,
			// then goes through AppendIndexToFileName.
			string destPath = string.Format(StringTable.StringResources2.GetString(17038), destFolder);
			destPath = FileUtils.AppendIndexToFileName(destPath);

			try
			{
				// A failed save returns null, which FromDictHelperToTagsInfo treats as no artwork
				// because File.Exists is false for it.
				pb.Save(destPath);
				return destPath;
			}
			catch
			{
				return null;
			}
		}

		#endregion
	}


}
