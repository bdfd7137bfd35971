/*
 * Handles the item list of the main form: pausing downloads, removing items, adding playlist
 * entries and gathering finished video files. RemoveItems picks the items to drop, or every item
 * not in downloadQueue when given null, and passes each to RemoveItem. RemoveItem cancels the
 * item's tasks in the download, detect and converter helpers, then drops it from itemView,
 * downloadQueue and the pending, finished and processed lists. AddPlaylistEntries builds one sub
 * item per raw entry and gives each conversion defaults through AddDownloadHints. It then starts a
 * thread running DetectPlaylistItems, which queues the sub items under the pendingState lock.
 * GetCompletedVideoFiles collects existing output files of completed items that contain a video
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;

using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using System.Linq;

using System.Text;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.YouTubeResources;
using MediaDownloader;
namespace FreeAllDownload
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Diagnostics;
	
	using System.Windows.Forms;
	using System.Drawing;

	using AlnoZa.Controls;

	using AlnoZa.AppFxApi;


	public partial class Main : BrareniaMain
	{
		#region = Common =
		
		/// <summary>
		/// A null item pauses every item in itemView that is Downloading. A non-null item is paused
		/// only if it is Downloading, and any other state is ignored. Menu and button states are
		/// refreshed in both cases.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PauseDownloadingItems(DliItem item)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.GetString(12518));
			}
			LogItems(StringTable.StringResources2.GetString(12550), item);
			if (item != null)
			{
				if (item.State == DliItem.ItemState.Downloading)
				{
					PauseDownload(item);
				}
			}
			else
			{
				foreach (DliItem listItem in itemView.Items)
				{
					if (listItem.State == DliItem.ItemState.Downloading)
					{
						PauseDownload(listItem);
					}
				}
			}
			UpdateMenuStates();
			UpdateButtonStates();
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.GetString(12564));
			}
		}
		
		/// <summary>
		/// Removes items with inconsistent state from the list
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
	private void RemoveItems(IList<DliItem> itemsToRemove)
		{
			Log.Debug(StringTable.StringResources2.GetString(12612));
			// Only a null argument sets this flag. With the flag set, RemoveItem skips per-item
			// task removal, because every helper's tasks were already dropped with RemoveAllTasks.
			bool allTasksRemoved = itemsToRemove == null;
			if (itemsToRemove == null)
			{
				LogItems(StringTable.StringResources2.GetString(12646), null);
				if (!CreateDownloadHelper().IsFinished)
				{
					CreateDownloadHelper().RemoveAllTasks();	
				}
				if(!CreateDetectHelper().IsFinished)
				{
					CreateDetectHelper().RemoveAllTasks();
				}
				if(!CreateConverter().isFinished)
				{
					CreateConverter().removeAllTasks();
				}
				// The items removed are those in itemView that are not in downloadQueue.Items. For
				// example, with A, B and C shown and only B queued, A and C are removed.
				itemsToRemove = new List<DliItem>();
				foreach (DliItem item in itemView.Items)
				{
					if (!downloadQueue.Items.Contains(item))
					{
						itemsToRemove.Add(item);
					}
				}
			}
			// An empty list returns before any view, button or sleep state is touched.
			if (itemsToRemove.Count == 0)
			{
				return;
			}
			// Stores the index of the last item to be removed, so that after removal the item now
			// at that position is selected. Example: A, B, C, D with B and C removed gives index
			// 2; the list becomes A, D, the index is clamped to 1, and D is selected.
			int focusedIndex = -1;
			if (itemsToRemove.Count > 1
				|| itemView.SelectedItems.Contains(itemsToRemove[0]))
			{
				focusedIndex = itemView.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);
			}
			// Display of the view is switched off during the loop, then switched back on and
			// refreshed once.
			itemView.ShowItems(false);
			foreach (DliItem item in itemsToRemove)
			{
				RemoveItem(item, allTasksRemoved);
			}
			itemView.ShowItems(true);
			itemView.Refresh(true);
			// If the view has focus and a valid focused index, that item is selected and the
			// stored index is ignored.
			if (itemView.Focused && itemView.FocusedIndex >= 0)
			{
				itemView.SelectItem(itemView.Items[itemView.FocusedIndex]);
			}
			else if(itemView.Items.Count !=0 && focusedIndex >= 0)
			{
				if(focusedIndex >= itemView.Items.Count)
				{
					focusedIndex = itemView.Items.Count - 1;
				}
				itemView.SelectItem(itemView.Items[focusedIndex]);
			}
			
			UpdateButtonStates();
			// The session counts as running while cancelButton is visible. Otherwise system sleep
			// is re-enabled and the call's result is logged.
			IsSessionRunning = cancelButton.Visible;
			if(!IsSessionRunning)
			{
				int resetMixedPriorities = SysUtils.ActivateSystemSleep();
				Log.Debug(StringTable.StringResources2.GetString(12662) + resetMixedPriorities);
			}
			UpdateEmptyState();
			UpdateMenuStates();
			if (itemView.Items.Count == 0)
			{
				StatusTimer.Enabled = true;
			}
			GC.Collect();
			Log.Debug(StringTable.StringResources2.GetString(12726));
		}
		#endregion
		#region = Download procedure - Playlist detection =

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveItem(DliItem item, bool started = false)
		{
			LogItems(StringTable.StringResources2.GetString(12596), item);

			// The info read here is needed later for CheckedSubItems of multi items. A playlist
			// that is still Opening also has its native parsing stopped.
			DliItemInfo info;
			if (DownloadHelpers.TryGetItemInfo(item, out info)
				&& item.Kind == DliItem.ItemKind.Playlist
				&& item.State == DliItem.ItemState.Opening)
			{
				NativeDownloader.stopParsingPlaylist(null);
			}
			// Artwork files stay on disk only when SaveCover is set.
			if (!GetProvider().getBool(PropertyNames.SaveCover.ToString()))
			{
				DownloadHelpers.DeleteItemArtworkFiles(item);
			}
			ClearThumbnailInFormatsFormIfNeed(item);

			// When RemoveItems had every task dropped with RemoveAllTasks, started is true and
			// per-item task removal is skipped.
			if (!started)
			{
				if (!CreateDownloadHelper().IsFinished)
				{
					CreateDownloadHelper().RemoveTask(item, false);
				}
				if (!CreateDetectHelper().IsFinished)
				{
					CreateDetectHelper().RemoveTask(item, false);
				}
				if (!CreateConverter().isFinished)
				{
					// For a multi item, converter tasks are keyed by the UserData of each checked
					// sub item, and the converter is restarted afterwards. A single item uses its
					// own UserData.
					if (item.IsMultiItem)
					{
						List<object> tasks = new List<object>();
						foreach (DliItem subItem in info.CheckedSubItems)
						{
							tasks.Add(subItem.UserData);
						}
						CreateConverter().removeTasks(tasks);
						CreateConverter().start();
					}
					else
					{
						CreateConverter().removeTask(item.UserData);
					}
				}
			}

			if (item.State == DliItem.ItemState.Opening)
			{
				StopPlaylistParsing(item);
			}

			itemView.Items.Remove(item, started);
			itemView.Refresh(true);

			downloadQueue.Items.Remove(item);
			downloadQueue.PendingItems.Remove(item);
			// The current item becomes the last remaining queue item, or null when the queue is
			// empty or that item is no longer shown in the view.
			downloadQueue.CurrentItem = downloadQueue.Items.Count == 0 ? null : downloadQueue.Items[downloadQueue.Items.Count - 1];
			if (!itemView.Items.Contains(downloadQueue.CurrentItem))
			{
				downloadQueue.CurrentItem = null;
			}

			PendingItems.Remove(item);
			FinishedItems.Remove(item);
			ProcessedList.Remove(item);

			// Once downloading is finished, removing an item can start the converter on tasks
			// still queued, if playlists are allowed and conversion after download is on.
			if (CreateDownloadHelper().IsFinished
				&& IsPlaylistAllowed()
				&& GetProvider().getBool(PropertyNames.ConversionAfterDownload.ToString())
				&& CreateConverter().isQueuedTasks())
			{
				CreateConverter().start();
			}
		}

		#endregion
		#region = Handling of timer events =
		
		[MethodImpl(MethodImplOptions.NoInlining)]
private void OnRefreshTimerTick(object sender, EventArgs e)
		{
			
			(sender as System.Windows.Forms.Timer).Enabled = false;
			ClearLargeThumbnail();
		}
		#endregion


		#region = Playlist parser =
		
		/// <summary>
		/// Only the view entry is removed; queues, lists and helper tasks are left alone. Nothing
		/// happens when no item has the token.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveItemById(ulong token)
		{
			
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.GetString(12760));
			}
			DliItem item;
			if (TryFindItemById(token, out item))
			{
				itemView.Items.Remove(item, false);
				UpdateEmptyState();
			}
			
		}
		#endregion
		#region = RAW by playlist = 

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddPlaylistEntries(DliItem playlist, IList<string> urls, Image thumb)
		{
			
			DliItemInfo playlistInfo;
			if(!DownloadHelpers.TryGetItemInfo(playlist, out playlistInfo))
			{
				return;
			}
			
			// The desired video quality becomes the default format for every entry of this
			// playlist.
			int format = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
			
			playlistInfo.DefaultFormatForPlaylist = format;
			
			// The file-safe title, with trailing characters trimmed, names a subfolder of the
			// output folder when CreateFolderForPlaylist is set.
			string playlistTitle = FileUtils.MakeSafeName(playlist.Title);
			playlistTitle = playlistTitle.TrimEnd(StringTable.StringResources2.GetString(12808).ToCharArray());
			
			playlistInfo.OutputFolder = GetProvider().getBool(PropertyNames.CreateFolderForPlaylist.ToString()) ? 
				System.IO.Path.Combine(GetProvider().getString(Defs.PN.OutputFolder.ToString()), playlistTitle) :
				GetProvider().getString(Defs.PN.OutputFolder.ToString());
		
			AddDownloadHints(playlist);

			DliItemInfo iInfo = (DliItemInfo)playlist.UserData;
			
			for (int i = 0; i < urls.Count; i ++)
			{
				
				string rawLink = urls[i];
				var toFindDelm = new List<string>() {StringTable.StringResources2.GetString(12816)};
				// Each raw entry is split into fields: a link or id, a title, a duration and a
				// thumbnail. An entry with a single field sets only the URL.
				List<string> splittedLink = new List<string>(rawLink.Split (toFindDelm.ToArray (), StringSplitOptions.None));
				
				DliItem item = new DliItem (DliItem.ItemKind.Video);
				
				// For these URL types the first field is used as the URL unchanged; for any other
				// type it is passed to yt.makeVideoUrl.
				if (iInfo.UrlType == 7602 ||
					iInfo.UrlType == 7701 ||
					iInfo.UrlType == 7110
				  )
				{
					item.Url = splittedLink[0];
				}
				else
				{
					item.Url = yt.makeVideoUrl (splittedLink[0], false);
				}
				
				if (splittedLink.Count > 1)
				{

					item.Title = splittedLink[1];
				}
				
				int duration;
				// Duration is set only when the third field parses as an integer greater than
				// zero.
				if (splittedLink.Count > 2 && int.TryParse (splittedLink[2], out duration) && duration > 0)
				{
					item.Duration = duration;
				}
				if (splittedLink.Count > 3)
				{
					// The thumbnail field gets a prefix only when it starts with the given
					// resource string; otherwise it is used as is.
					item.ThumbnailUrl = (splittedLink[3].StartsWith(StringTable.StringResources2.GetString(12822)) ? 
					StringTable.StringResources2.GetString(12828) : "")+ splittedLink[3];
				}
				
				item.State = DliItem.ItemState.Ready;
				item.Thumbnail = null;

				
				// Every sub item starts Ready and checked, is marked as detected and as part of
				// the playlist, and shares the playlist's output folder. It also gets a 1-based
				// VideoIndex and the playlist's id as its parent.
				DliItemInfo subItemInfo = new DliItemInfo(0, null);
				item.UserData = subItemInfo;
				item.Checked = true;

				subItemInfo.BelongsToPlaylist = true;
				subItemInfo.FullDownloadMode = true;

				subItemInfo.InfoDetectedSuccessfully = true;
				subItemInfo.OutputFolder = playlistInfo.OutputFolder;
				subItemInfo.VideoIndex = i + 1;
				subItemInfo.ParentId = playlistInfo.Id;

				playlistInfo.AddSubItem (item);
				
				AddDownloadHints(item);
					
			}
			
			
			
			playlist.VideoCount = playlistInfo.SubItems == null ? 0 : playlistInfo.SubItems.Count;
			// All sub items are checked, so the checked count equals the video count.
			playlist.CheckedVideoCount = playlist.VideoCount;
			playlist.Duration = (int)playlistInfo.SelectedVideosDuration;
			(playlist.UserData as DliItemInfo).ItemsReadyToDownload = false;
			// Queuing on this thread runs alongside the rest of this method, including the detect
			// tasks added below.
			Thread insertValuesAsync = new Thread(new ParameterizedThreadStart(DetectPlaylistItems));
			insertValuesAsync.Start(playlist);
			
			// In fast test-log mode no detect tasks are added. A test result is written, the
			// playlist is removed if requested, and the application exits when no items are active
			// and the exit flag is set.
			if (GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString(), 0) == 1 && CommandLineHelper.Fast)
			{
				TestResult result = TestResult.DetectionSuccess;
				if (CommandLineHelper.RemoveUrlAfterProcessing)
				{
					try
					{
						RemoveItems(new List<DliItem>() { playlist });
						WriteTestLog(playlist, result, true);
					}
					catch (Exception)
					{
						WriteTestLog(playlist, result, false);
					}
				}
				else
				{
					WriteTestLog(playlist, result, true);
				}
				if (!HasActiveItems() && CommandLineHelper.Exit)
				{
					Application.Exit();
					return;
				}
			}
			else
			{
				foreach (DliItem item in playlistInfo.SubItems)
				{
					CreateDetectHelper().AddTask(item, VideoDownloadHelper.Mode.Detect, -1);
				}
			}
		}
		#endregion

		#region = Callback methods =
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DetectPlaylistItems(object state)
		{	
			Log.Debug(StringTable.StringResources2.GetString(12842));
			
			// The whole loop holds the pendingState lock. SubItems is copied first, so the loop
			// walks a fixed snapshot of the list.
			lock (pendingState)
			{
				DliItem checkedPlaylist = state as DliItem;
				if (checkedPlaylist != null)
				{
					DliItemInfo playlistInfo = checkedPlaylist.UserData as DliItemInfo;
					List<DliItem> subItems = new List<DliItem>();
					subItems.AddRange(playlistInfo.SubItems);
					
					foreach (DliItem item in subItems)
					{
						// WaitOne(0) checks without blocking. The loop stops when exit has been
						// requested or the playlist has left the view.
						if (appExitRequestedEvent.WaitOne(0))
						{
							break;
						}

						if (!itemView.Items.Contains(checkedPlaylist))
						{
							break;
						}
						
						QueueItemDownload(item);
					}
				}
			}
			Log.Debug(StringTable.StringResources2.GetString(12902));
		}
		#endregion
		#region = Download hints =
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddDownloadHints(DliItem item)
		{
			// Returns early if a ConvItem is already set, so calling this again keeps the first
			// one.
			if ((item.UserData as DliItemInfo).ConvItem != null)
			{
				return;
			}
			ConversionInfo convInfo = new ConversionInfo();
			// Tag defaults are taken from settings: the current year if enabled, track 1, the
			// default comment, the item title if UseYTTitle is set, and artwork attachment.
			convInfo.Year = GetProvider().getBool(Defs.PN.WriteCurrentYearToTags.ToString()) ? GetCurrentTime().Year.ToString() : "";
			convInfo.Track = 1;
			convInfo.Comment = GetProvider().getString(Defs.PN.DefaultComment.ToString());
			convInfo.Title = GetProvider().getBool(PropertyNames.UseYTTitle.ToString()) ? item.Title : "";
			convInfo.AttachPicture = GetProvider().getBool(Defs.PN.AddArtwork.ToString());
			TagsFormStateData tagsState = new TagsFormStateData();
			ConversionItem convItem = new ConversionItem("", "", convInfo, null, tagsState);
			(item.UserData as DliItemInfo).ConvItem = convItem;
		}
		#endregion
		
		[MethodImpl(MethodImplOptions.NoInlining)]
private IList<string> GetCompletedVideoFiles()
		{
			
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringResources2.GetString(12964));
			}
			
			string fileDoesNotContainVideoMsg = StringTable.StringResources2.GetString(13016);
			
			List<string> files = new List<string>();
			// FinishedItems is walked from last to first, so files come in reverse finish order.
			// Only Completed items that have item info are considered.
			for (int i = FinishedItems.Count - 1; i >= 0; i --)
			{
				DliItem item = FinishedItems[i];
				DliItemInfo itemInfo;
				if (item.State == DliItem.ItemState.Completed && DownloadHelpers.TryGetItemInfo(item, out itemInfo))
				{
					if (item.IsMultiItem)
					{
						DliItemInfo iInfo;
						// A multi item contributes each completed sub item whose output file
						// exists.
						foreach(DliItem sItem in itemInfo.SubItems)
						{
							if(DownloadHelpers.TryGetItemInfo(sItem, out iInfo) &&
							   sItem.State == DliItem.ItemState.Completed
							   &&File.Exists(iInfo.OutputFileNameAfterDownloading))
							{
								// Existing files without a video stream are logged and skipped.
								// When nothing qualifies, the result is an empty list.
								if(VideoFunctions.containsVideoStream(iInfo.OutputFileNameAfterDownloading))
								{
									files.Add(iInfo.OutputFileNameAfterDownloading);
								} 
								else
								{
									Log.Debug(string.Format(fileDoesNotContainVideoMsg, iInfo.OutputFileNameAfterDownloading));
								}
							}
						}
					}
					else if (File.Exists(itemInfo.OutputFileNameAfterDownloading))
					{
						if(VideoFunctions.containsVideoStream(itemInfo.OutputFileNameAfterDownloading))
						{
							files.Add(itemInfo.OutputFileNameAfterDownloading);
						}
						else
						{
							Log.Debug(string.Format(fileDoesNotContainVideoMsg, itemInfo.OutputFileNameAfterDownloading));
						}
					}
					
				}
			}
			return files;
		}
	}
}
