/*
 * Reacts to failure callbacks from media conversion and from video download by recording the error
 * on the affected list item, or on a playlist's sub-item, and marking it failed. Each handler
 * first re-invokes itself on the UI thread if called from another thread. After recording the
 * error it writes a test-log result, optionally removes the item, and then restarts queue
 * processing once every item has finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using Microsoft.Win32;
using File = System.IO.File;

namespace FreeAllDownload
{
	public partial class Main : BrareniaMain
	{
		/// <summary>
		/// Takes a conversion id and a numeric error code; if no item matches the id the call is
		/// ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleConversionError(ulong u, int w)
		{
			// Called from a worker thread, the handler re-enters itself through Invoke with the
			// same arguments and returns, so every later step touches the items on the UI thread.
			if (this.InvokeRequired)
			{
				MediaConverter.OnErrorEventHandler onErrorEventHandler = new MediaConverter.OnErrorEventHandler(this.HandleConversionError);
				this.Invoke(onErrorEventHandler, new object[]
				{
					u,
					w
				});
				return;
			}

			DliItem item;
			DliItem item2;
			if (!this.TryFindItemByConversionId(u, out item, out item2))
			{
				return;
			}

			DliItemInfo dliItemInfo = item.UserData as DliItemInfo;
			// For a playlist the error lands on the matching sub-item, and the parent stays in
			// progress until its last video is handled.
			if (item.IsMultiItem)
			{
				DliItemInfo dliItemInfo2 = item2.UserData as DliItemInfo;
				item2.State = DliItem.ItemState.Completed;
				dliItemInfo2.LastError = (uint)w;
				// An empty text for the code falls back to the generic conversion message.
				string text = MediaDownloader.DownloadHelpers.GetErrorMessage(dliItemInfo2.LastError);
				if (string.IsNullOrEmpty(text))
				{
					text = this.GetConversionErrorMessage();
				}
				dliItemInfo2.LastErrorMessage = text;
				MediaDownloader.DownloadHelpers.ApplyErrorStatus(item2, dliItemInfo2.LastError, this.GetConversionErrorMessage());
				item2.State = DliItem.ItemState.Failed;
				WriteTestLog(item2, TestResult.ConversionFailed, true);
				// The parent is treated as completed only when the failed sub-item is at position
				// VideoCount - 1 in SubItems, e.g. index 4 of 5.
				int num2 = dliItemInfo.SubItems.IndexOf(item2);
				if (num2 == item.VideoCount - 1)
				{
					this.AddCompletedItem(item);
				}
			}
			else
			{
				dliItemInfo.LastError = (uint)w;
				string text2 = MediaDownloader.DownloadHelpers.GetErrorMessage(dliItemInfo.LastError);
				if (string.IsNullOrEmpty(text2))
				{
					text2 = this.GetConversionErrorMessage();
				}
				dliItemInfo.LastErrorMessage = text2;
				MediaDownloader.DownloadHelpers.ApplyErrorStatus(item, dliItemInfo.LastError, this.GetConversionErrorMessage());
				item.State = DliItem.ItemState.Failed;
				this.AddCompletedItem(item);
			}

			// The playlist-level result is reported once, for the last checked sub-item; if the
			// sub-item is not in CheckedSubItems, IndexOf gives -1, which matches only when that
			// list is empty (Count - 1 = -1).
			if (!item.IsMultiItem || dliItemInfo.CheckedSubItems.IndexOf(item2) == dliItemInfo.CheckedSubItems.Count - 1)
			{
				TestResult result = item.IsMultiItem ? TestResult.PlaylistFailed : TestResult.ConversionFailed;
				// On successful removal the result is logged as success; if removal throws, the
				// exception is logged and the result is written with false.
				if (CommandLineHelper.RemoveUrlAfterProcessing)
				{
					try
					{
						this.RemoveItems(new List<DliItem>
						{
							item
						});
						WriteTestLog(item, result, true);
					}
					catch (Exception ex)
					{
						BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(11314) + ex.ToString());
						WriteTestLog(item, result, false);
					}
				}
				else
				{
					WriteTestLog(item, result, true);
				}
			}

			// Starts the next round of downloads once nothing is still running.
			if (this.AllItemsFinished())
			{
				this.ProcessDownloads();
			}
		}

		/// <summary>
		/// Takes an item id, a sub-item id and a numeric error code; an unmatched pair is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleDownloadError(ulong e, ulong m, int o)
		{
			if (this.InvokeRequired)
			{
				VideoDownloadHelper.OnErrorEventHandler onErrorEventHandler = new VideoDownloadHelper.OnErrorEventHandler(this.HandleDownloadError);
				this.Invoke(onErrorEventHandler, new object[]
				{
					e,
					m,
					o
				});
				return;
			}

			DliItem dliItem;
			DliItem dliItem2;
			if (!this.TryFindItemAndSubItem(e, m, out dliItem, out dliItem2))
			{
				return;
			}

			BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(11364) + o);
			DliItemInfo dliItemInfo = dliItem.UserData as DliItemInfo;
			// A playlist whose sub-item lookup returned null skips both branches and goes straight
			// to the final reporting step.
			if (dliItem.IsMultiItem && dliItem2 != null)
			{
				DliItemInfo dliItemInfo2 = dliItem2.UserData as DliItemInfo;
				dliItemInfo2.DownloadSpeed = 0.0;
				dliItemInfo2.LastError = (uint)o;
				// The fallback message is written only if the parent item has no message yet;
				// otherwise the sub-item's LastErrorMessage is left unchanged.
				if (string.IsNullOrEmpty(dliItemInfo.LastErrorMessage))
				{
					string text = MediaDownloader.DownloadHelpers.GetErrorMessage(dliItemInfo2.LastError);
					if (string.IsNullOrEmpty(text))
					{
						text = (string)GetDownloadingErrorMessage();
					}
					dliItemInfo2.LastErrorMessage = text;
				}
				MediaDownloader.DownloadHelpers.ApplyErrorStatus(dliItem2, dliItemInfo2.LastError, (string)GetDownloadingErrorMessage());
				dliItem2.State = DliItem.ItemState.Failed;
				// A sub-item without stream definitions is reported as NoStreamsFound rather than
				// DownloadFailed.
				WriteTestLog(dliItem2, (dliItemInfo2.StreamDefs == null || dliItemInfo2.StreamDefs.Count == 0) ? TestResult.NoStreamsFound : TestResult.DownloadFailed, true);
				// The partially written output file is removed; a delete failure is only logged,
				// so the error handling still finishes.
				if (File.Exists(dliItemInfo2.OutputFileNameAfterDownloading))
				{
					try
					{
						File.Delete(dliItemInfo2.OutputFileNameAfterDownloading);
					}
					catch (Exception ex)
					{
						BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(11398) + dliItemInfo2.OutputFileNameAfterDownloading);
						BrareniaMain.Log.Debug(ex.ToString());
					}
				}
				// After the last sub-item in SubItems the parent is flagged ready and its
				// estimated size is recalculated.
				if (dliItemInfo.SubItems.IndexOf(dliItem2) == dliItemInfo.SubItems.Count - 1)
				{
					dliItemInfo.ItemsReadyToDownload = true;
					MediaDownloader.DownloadHelpers.UpdateEstimatedSize(dliItem, false);
				}
			}
			else if (!dliItem.IsMultiItem)
			{
				// A single item gets the same message fallback, is marked failed, and is added to
				// the completed items before its partial file is deleted.
				dliItemInfo.LastError = (uint)o;
				dliItemInfo.DownloadSpeed = 0.0;
				if (string.IsNullOrEmpty(dliItemInfo.LastErrorMessage))
				{
					string text2 = MediaDownloader.DownloadHelpers.GetErrorMessage(dliItemInfo.LastError);
					if (string.IsNullOrEmpty(text2))
					{
						text2 = (string)GetDownloadingErrorMessage();
					}
					dliItemInfo.LastErrorMessage = text2;
				}
				MediaDownloader.DownloadHelpers.ApplyErrorStatus(dliItem, dliItemInfo.LastError, (string)GetDownloadingErrorMessage());
				dliItem.State = DliItem.ItemState.Failed;
				this.AddCompletedItem(dliItem);
				if (File.Exists(dliItemInfo.OutputFileNameAfterDownloading))
				{
					try
					{
						File.Delete(dliItemInfo.OutputFileNameAfterDownloading);
					}
					catch (Exception ex)
					{
						BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(11484) + dliItemInfo.OutputFileNameAfterDownloading);
						BrareniaMain.Log.Debug(ex.ToString());
					}
				}
			}

			// Same rule as for conversion errors: a playlist reports PlaylistFailed once, at its
			// last checked sub-item.
			if (!dliItem.IsMultiItem || dliItemInfo.CheckedSubItems.IndexOf(dliItem2) == dliItemInfo.CheckedSubItems.Count - 1)
			{
				TestResult result;
				if (dliItem.IsMultiItem)
				{
					result = TestResult.PlaylistFailed;
				}
				else if (dliItemInfo.StreamDefs == null || dliItemInfo.StreamDefs.Count == 0)
				{
					result = TestResult.NoStreamsFound;
				}
				else
				{
					result = TestResult.DownloadFailed;
				}

				if (CommandLineHelper.RemoveUrlAfterProcessing)
				{
					try
					{
						this.RemoveItems(new List<DliItem>
						{
							dliItem
						});
						WriteTestLog(dliItem, result, true);
					}
					catch (Exception ex)
					{
						BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(11570) + ex.ToString());
						WriteTestLog(dliItem, result, false);
					}
				}
				else
				{
					WriteTestLog(dliItem, result, true);
				}
			}

			if (this.AllItemsFinished())
			{
				this.ProcessDownloads();
			}
		}
	}
}
