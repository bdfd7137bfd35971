/*
 * Turns finished downloads into playlists and runs the shutdown prompt that follows a download
 * batch. When an item reports completion, RunItunesExport checks whether every item has reached a
 * terminal state. If all have and iTunes export is enabled, completed files not yet in
 * DownloadList go to a background thread that builds an iTunes playlist, with an optional warning
 * about files iTunes cannot take. DownloadList is then refilled with every terminal item, so it
 * records what has already been exported. BuildM3uPlaylist uses the same skip rule when it writes
 * an M3U file into the output folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using AlnoZa;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.DialogForms;

namespace FreeAllDownload {
  public partial class Main : BrareniaMain {

    private void RunItunesExport(ulong id) {

      BrareniaMain.Log.Debug("iTunesFeatures_Precheck");

      m_bShowOfferScreen = true;

      if (BrareniaMain.Log.IsDebugEnabled)
        BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(5684) + id);

      DliItem item;

      // An unknown id ends the call here, before the item is recorded or any export is considered.
      if (!TryLocateItemById(id, out item))
        return;

      AddCompletedItem(item);

      BrareniaMain.Log.Debug("IsITunesInstalled:" + iTunesHelper.IsITtunesInstalled.ToString());

      BrareniaMain.Log.Debug("CreateITunesPlaylist:"
              + GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.CreateITunesPlaylist.ToString()));

      bool allItemsFinished = AllItemsFinished();

      BrareniaMain.Log.Debug("CheckedCreatePlaylist:" + allItemsFinished.ToString());

      // The export runs before DownloadList is refilled below, so it only sees items finished
      // since the last batch.
      if (iTunesHelper.IsITtunesInstalled
              && GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.CreateITunesPlaylist.ToString())
              && allItemsFinished) {

        HandleItunesUnsupportedFiles();
      }

      if (!allItemsFinished)
        return;

      // Replacing DownloadList with every Completed, Cancelled or Failed item marks the whole
      // batch as handled, and later collector calls skip these items.
      ClearDliList(DownloadList);

      foreach (DliItem temp in itemView.Items) {

        if (temp.State == DliItem.ItemState.Completed ||
                temp.State == DliItem.ItemState.Cancelled ||
                temp.State == DliItem.ItemState.Failed) {

          DownloadList.Add(temp);
        }
      }
    }

    private void BuildM3uPlaylist() {

      if (BrareniaMain.Log.IsDebugEnabled)
        BrareniaMain.Log.Debug("DirectModeToAll");

      // A fresh writer is made on each call, so tracks from an earlier build never carry over.
      PlaylistFileWriter = new M3U();

      foreach (DliItem item in itemView.Items) {

        // Items already in DownloadList, or not Completed, are left out, matching the iTunes
        // collector.
        if (DownloadList.Contains(item) || item.State != DliItem.ItemState.Completed) {

          continue;
        }

        DliItemInfo di = item.UserData as DliItemInfo;

        // A multi-item adds no track of its own; each checked sub-item is added and filtered on
        // its own.
        if (!item.IsMultiItem) {

          AddTrackToPlaylist(item);
        }
        else {

          foreach (DliItem si in di.CheckedSubItems) {

            AddTrackToPlaylist(si);
          }
        }
      }

      PlaylistFileWriter.Save(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()));
    }

    /// <summary>
    /// Skips null items, items not Completed, items without DliItemInfo and items whose downloaded
    /// file is missing, so only files present on disk are listed.
    /// </summary>
    private void AddTrackToPlaylist(DliItem item) {

      if (item == null) return;

      if (item.State != DliItem.ItemState.Completed) return;

      DliItemInfo di = item.UserData as DliItemInfo;

      if (di == null) return;

      if (!File.Exists(di.OutputFileNameAfterDownloading))
        return;

      // The title is the file name without its extension, e.g. "C:\out\clip.mp3" is titled "clip".
      PlaylistFileWriter.AddTrack(Path.GetFileNameWithoutExtension(di.OutputFileNameAfterDownloading),
                          di.OutputFileNameAfterDownloading, (int)di.TotalDuration);
    }

    private void HandleItunesUnsupportedFiles() {

      if (BrareniaMain.Log.IsDebugEnabled)
        BrareniaMain.Log.Debug("Started FLV, MP4, MP3 splitting in diferrent lists in Main class");

      IList<String> outFileNames = new List<String>();

      bool hasUnsupportedFiles = CollectPlayableFiles(outFileNames);

      // The playlist thread starts before any dialog, so creation goes ahead while the modal
      // message is showing.
      Thread t = new Thread(new ParameterizedThreadStart(CreateItunesPlaylistThread));

      t.Start(outFileNames);

      if (!hasUnsupportedFiles)
        return;

      // The message appears only when an unsupported file was found and the ask setting is still
      // on.
      if (!GetProvider().getBool(PropertyNames.AskAboutItunesUnsupportedFiles.ToString()))
        return;

      ShowAndActivateWindow();

      CheckedMessageBox p = new CheckedMessageBox(this);

      bool dontAskAgain = false;

      p.Show((string)GetInformationText(),
                 ((string)GetUnsupportedFilesMessage()).Replace(StringTable.StringResources2.GetString(6046),
                                                        StringTable.StringResources2.GetString(6054)),
                    (string)GetDontAskAgainText2(), ref dontAskAgain, CheckedMessageBox.BtnsMode.SingleBtn);

      // The value is stored inverted: ticking the box writes false, so later calls return at the
      // check above.
      GetProvider().set(PropertyNames.AskAboutItunesUnsupportedFiles.ToString(), !dontAskAgain);
    }

    private void CreateItunesPlaylistThread(object data) {

      BrareniaMain.Log.Debug(StringTable.StringResources2.GetString(6060));

      try {

        // A null or empty list skips creation, and only the end log line is written.
        IList<String> outFileNames = data as IList<String>;

        StringBuilder sbTrack = new StringBuilder("FND Playlist");
        sbTrack.Replace("_FND_PLAYLIST_NAME_",
                           DateTime.Now.ToShortDateString());

        if (outFileNames != null && outFileNames.Count > 0) {

          // Holding PendingFilter serializes playlist creation with any other code that locks the
          // same object.
          lock (PendingFilter) {

            VideoFunctions.CreateITunesPlaylist(outFileNames, sbTrack.ToString());
          }
        }
      }
      catch (Exception ex) {

        // Exceptions are logged, not rethrown, because one escaping a worker thread would end the
        // process.
        Log.Debug("CreatePlaylist_AfterImporting() exception is\r\n" + ex.ToString());
      }

      BrareniaMain.Log.Debug("iTunesFeatures_CreatePlaylist{END}");
    }

    /// <summary>
    /// Returns true when any eligible completed video has an extension iTunes cannot take, and
    /// fills fileNames with the paths it can take.
    /// </summary>
    private Boolean CollectPlayableFiles(IList<String> fileNames) {

      Boolean hasNotSupportedByiTunesExtension = false;

      foreach (DliItem di in itemView.Items) {

        if (DownloadList.Contains(di) || di.State != DliItem.ItemState.Completed) continue;

        DliItemInfo info = di.UserData as DliItemInfo;

        if (info.UrlType == 7601) continue;

        if (!di.IsMultiItem) {

          // Combining with |= keeps the result true once any single file is unsupported.
          hasNotSupportedByiTunesExtension |= CollectFileIfSupported(di, fileNames);
        }
        else {

          foreach (DliItem si in info.CheckedSubItems) {

            hasNotSupportedByiTunesExtension |= CollectFileIfSupported(si, fileNames);
          }
        }
      }

      return hasNotSupportedByiTunesExtension;
    }

    private Boolean CollectFileIfSupported(DliItem si, IList<String> fileNames) {

      Boolean hasNotSupportedByiTunesExtension = false;

      DliItemInfo info = si.UserData as DliItemInfo;

      // The converted file is used when it exists. A null conversion name becomes "", for which
      // File.Exists returns false, so the downloaded file is used instead.
      String pathToCheck = File.Exists(info.OutputFileNameAfterConversion ?? "") ? info.OutputFileNameAfterConversion
                                      : info.OutputFileNameAfterDownloading;

      // Only completed video items are judged; anything else neither adds a file nor counts as
      // unsupported.
      if (si.Kind == DliItem.ItemKind.Video && si.State == DliItem.ItemState.Completed) {

        // The comparison ignores case: "song.MP4" is added, while "clip.flv" sets the flag and is
        // not added.
        if ((String.Compare(Path.GetExtension(pathToCheck), ".mp3", true) == 0)
                || (String.Compare(Path.GetExtension(pathToCheck), ".mp4", true) == 0)
                || (String.Compare(Path.GetExtension(pathToCheck), ".m4v", true) == 0)) {

          fileNames.Add(pathToCheck);
        }
        else {

          hasNotSupportedByiTunesExtension = true;
        }
      }

      return hasNotSupportedByiTunesExtension;
    }

    /// <summary>
    /// Returns true only when every item is Cancelled, Completed or Failed; an empty list gives
    /// true, and one item in any other state gives false.
    /// </summary>
    private Boolean AllItemsFinished() {

      Boolean flagDirectModeEnabled = true;

      IEnumerator e = itemView.Items.GetEnumerator();

      try {

        while (e.MoveNext()) {

          DliItem item = (DliItem)e.Current;

          BrareniaMain.Log.Debug(String.Format("Item URL '{0}' state is {1}", item.Url,
                                              item.State.ToString()));

          // Using &= visits every item, so each state is logged even after an unfinished item has
          // been found.
          flagDirectModeEnabled &= item.State == DliItem.ItemState.Cancelled
                                                    || item.State == DliItem.ItemState.Completed
                                                        || item.State == DliItem.ItemState.Failed;
        }
      }
      finally {

        (e as IDisposable)?.Dispose();
      }

      return flagDirectModeEnabled;
    }

    /// <summary>
    /// Runs only when the ShutDown setting is on.
    /// </summary>
    private void ShowShutdownWarning() {

      if (!GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString()))
        return;

      // A null extender or a DummyExtender has no say; any other extender must also report
      // ShutDown as true.
      if (m_pExtender != null && !(m_pExtender is AlnoZa.AppFxApi.DummyExtender))
        if (!(bool)m_pExtender.Get(AlnoZa.AppFxApi.Defs.PN.ShutDown))
          return;

      ShutDownWarningForm f = new ShutDownWarningForm(this);

      DialogResult dr = f.ShowModal();

      // Any result other than OK cancels the shutdown.
      if (dr != DialogResult.OK)
        return;

      BrareniaMain.Log.Debug("ShutDown_Activity");

      // Resources are released before the shutdown call, and FinishShutdown runs after it.
      ReleaseResources();

      AlnoZa.Utils.Functions.Shutdown(false, true);

      FinishShutdown();
    }
  }
}
