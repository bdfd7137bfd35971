/*
 * Wires the main window to its secondary windows and to text arriving from outside: the clipboard,
 * other processes and the history window. Each child form and the tags writer is created on first
 * request, cached in a field, hooked to its handlers once and then reused. The window procedure
 * reads clipboard text on the UI thread and passes it to a worker thread, which drops repeats.
 * Copied-data messages are split into arguments and queued. Pasted or copied URLs end up in
 * AddUrls, and accepted text is marshalled back to the UI thread first.
 */
namespace FreeAllDownload
{
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.Controls;
    using AlnoZa.DialogForms;
    using AlnoZa.Utils;
    using System;
    using System.Threading;
    using System.Windows.Forms;

    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Returns the cached writer only once Init has succeeded. If the constructor throws, the
        /// exception is swallowed and null is returned, so the next call tries again. If Init
        /// leaves the writer uninitialized, the instance stays cached and later calls return null
        /// without calling Init again.
        /// </summary>
        private IMediaTagsWriter GetMediaTagsWriter()
        {
            if (TagsWriter == null)
            {
                try { TagsWriter = new MediaTagsWriter(); }
                catch { TagsWriter = null; }
                if (TagsWriter == null)
                    return null;
                TagsWriter.Init(InstalledVersionText);
            }

            if (TagsWriter.Initialized)
                return TagsWriter;
            else
                return null;
        }

        private OptionsForm GetOptionsForm()
        {
            if (OptionsWindow == null)
            {
                // Events are subscribed and the form is registered with locMgr only here, when it
                // is created, so reusing the cached form never adds duplicate handlers.
                OptionsWindow = new OptionsForm(this, presets.Presets);
                OptionsWindow.Icon = Icon;
                OptionsWindow.CultureChanged += UpdateMenuCheckState;
                OptionsWindow.CheckUpdatesClicked += OnCheckForUpdateClick;
                OptionsWindow.ClearHistoryClicked += RunDefaultAction;
                OptionsWindow.PerformRegistration += ActivateSubscription;
                OptionsWindow.InstallToolbar += LaunchPremiumMembershipOffer;
                locMgr.Add(OptionsWindow);
            }
            return OptionsWindow;
        }

        private TagsFormAdvanced GetTagsForm()
        {
            if (AdvancedTagsWindow == null)
            {
                AdvancedTagsWindow = new TagsFormAdvanced();
                AdvancedTagsWindow.Icon = Icon;
                AdvancedTagsWindow.AutoTagsClicked += EditSelectedConversion;
                locMgr.Add(AdvancedTagsWindow);
            }
            return AdvancedTagsWindow;
        }

        private HistoryForm GetHistoryForm()
        {
            if (HistoryWindow == null)
            {
                HistoryWindow = new HistoryForm(this);
                HistoryWindow.Icon = Icon;
                HistoryWindow.RedownloadActionClick += OnRedownloadRequested;
                HistoryWindow.ExportHistory += ExportUrlList;
                HistoryWindow.ClearHistory += OnClearHistory;
                locMgr.Add(HistoryWindow);
            }
            return HistoryWindow;
        }

        private AVGDialogForm GetAboutDialog()
        {
            if (BaseDialog == null)
            {
                BaseDialog = new AVGDialogForm(this);
                BaseDialog.Icon = Icon;
                locMgr.Add(BaseDialog);
            }
            return BaseDialog;
        }

        private void OnRedownloadRequested(string e)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringResources2.GetString(3792));
            }

            AddUrls(e, false, false, false, false, false);
        }

        private void OnHistoryClosing(object e, FormClosingEventArgs m)
        {
            // The handler removes itself first, so this cleanup runs once for each time it is
            // subscribed.
            GetHistoryForm().FormClosing -= OnHistoryClosing;

            // Each item the history form marked is dropped from both queue lists before
            // RemoveItems handles the rest of the removal.
            foreach (DliItem itemToRemove in GetHistoryForm().ItemsToRemove)
            {
                downloadQueue.Items.Remove(itemToRemove);
                downloadQueue.PendingItems.Remove(itemToRemove);
            }

            RemoveItems(GetHistoryForm().ItemsToRemove);

            if (downloadQueue.PendingItems.Count == 0)
                downloadQueue.SaveItems(false);

            // Pending items are cleared only after the saves, so SaveItems can still see them.
            downloadQueue.SaveItems(true);
            downloadQueue.PendingItems.Clear();
        }

        /// <summary>
        /// Empties the history: this session's finished items leave the list, the saved history
        /// is written empty. The downloaded files stay on disk.
        /// </summary>
        private void OnClearHistory()
        {
            // A copy of FinishedItems is passed, so RemoveItems works on a snapshot rather than
            // the collection it may change.
            RemoveItems(new System.Collections.Generic.List<DliItem>(FinishedItems));
            downloadQueue.PendingItems.Clear();
            downloadQueue.SaveItems(true);

            // The clear time is stored as ticks in the provider, presumably for
            // ApplyHistoryClearInterval to read.
            GetProvider().set(PropertyNames.LastClearHistoryTme.ToString(), GetCurrentTime().Ticks);
            ApplyHistoryClearInterval();
        }

        //sometimes drag and drop and doubleclick and simple clicking in browsers sends few updates - do not allow duplicates within 1 second on the UI
        private void HandleClipboardText(object e)
        {
            Log.Debug(StringTable.StringResources2.GetString(3874));

            // The check and the update of the last URL and time happen under one lock, since each
            // clipboard change starts its own thread. Only accepted text resets the time. For
            // example, the same text at 0 s and 0.4 s is dropped the second time, but at 1.2 s it
            // is processed.
            lock (PendingTag)
            {
                string url = e as string;

                if (LastErrorMessage == url)
                {
                    TimeSpan diff = DateTime.Now - LastUpdateTime;
                    if (diff.TotalSeconds < 1.0)
                    {
                        Log.Debug(StringTable.StringResources2.GetString(3946));
                        return;
                    }
                }

                LastErrorMessage = url;
                LastUpdateTime = DateTime.Now;
            }

            // A null or empty clipboard text passes the duplicate check but is not pasted.
            if (Visible && GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && !String.IsNullOrEmpty(e as string))
            {
                ProcessPastedUrl(e as string);
            }

            Log.Debug(StringTable.StringResources2.GetString(3946));
        }

        private void ProcessPastedUrl(string e)
        {
            // This is called from the clipboard worker thread, so it re-enters itself on the UI
            // thread with Invoke before touching the queue.
            if (InvokeRequired)
            {
                Invoke(new VoidStringDelegate(this.ProcessPastedUrl), new object[] { e });
                return;
            }

            AddUrls(e, true, false, true, false, false);
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_QUERYENDSESSION = 17;
            const int WM_GETMINMAXINFO = 36;
            const int COPYDATA = 74;
            const int WM_DRAWCLIPBOARD = 776;
            const int WM_CHANGECBCHAIN = 781;

            // Cases that return skip base.WndProc, so the base form never sees them. Only
            // WM_QUERYENDSESSION and unlisted messages reach it.
            switch (m.Msg)
            {
                // Breaking out lets the base handler answer the message, so the session can
                // end.
                case WM_QUERYENDSESSION:
                    {
                        break;
                    }
                case WM_GETMINMAXINFO:
                    {
                        OnGetMinMaxInfo(m.HWnd, m.LParam);
                        return;
                    }
                case COPYDATA:
                    {
                        ShowAndActivateWindow();

                        WinApi.COPYDATASTRUCT ds = new WinApi.COPYDATASTRUCT();

                        Type objType = ds.GetType();
                        // lParam points to the sender's COPYDATASTRUCT. It is marshalled into a
                        // managed copy before lpData is read.
                        ds = (WinApi.COPYDATASTRUCT)m.GetLParam(objType);

                        // RemoveEmptyEntries stops consecutive separators from producing empty
                        // arguments.
                        String[] arguments = ds.lpData.Split(StringTable.StringResources2.GetString(4020).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        Log.Debug(StringTable.StringResources2.GetString(4026) + ds.lpData);

                        ProcessCopyData(arguments);

                        return;
                    }
                case WM_DRAWCLIPBOARD:
                    {
                        string text = Clipboard.GetText();

                        // The clipboard is read here on the UI thread. Only the text goes to the
                        // worker thread, which checks for duplicates and may paste it.
                        Thread clipboardThread = new Thread(new ParameterizedThreadStart(HandleClipboardText));
                        clipboardThread.Start(text);

                        // The message is forwarded to the next window in the clipboard viewer
                        // chain, held in WindowHandle, so later viewers are still notified.
                        WinApi.SendMessage(WindowHandle, m.Msg, m.WParam, m.LParam);
                        return;
                    }
                case WM_CHANGECBCHAIN:
                    {
                        // When the window leaving the chain is our successor, its successor in
                        // lParam takes its place. Otherwise the notice is passed along the chain.
                        if (m.WParam == WindowHandle)
                            WindowHandle = m.LParam;
                        else
                            WinApi.SendMessage(WindowHandle, m.Msg, m.WParam, m.LParam);
                        return;
                    }
            }

            base.WndProc(ref m);
        }

        public void ProcessCopyData(string[] args)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringResources2.GetString(4092));
            }

            // Index 0 is skipped. With ["a", "b", "c"], only "b" and "c" are handled.
            for (int i = 1; i < args.Length; i++)
            {
                // DoEvents lets queued UI messages run between arguments while a long list is
                // processed.
                Application.DoEvents();

                string url = "";

                try
                {
                    // A null entry makes ToLower throw, and that entry is then skipped.
                    url = args[i].ToLower();
                }
                catch (Exception)
                {
                    continue;
                }

                // Arguments equal to either resource string, ignoring case, start a download
                // directly. All others are queued with the same flags as a pasted URL.
                if (String.Compare(url, StringTable.StringResources2.GetString(4152), true) == 0
                    || String.Compare(url, StringTable.StringResources2.GetString(4166), true) == 0)
                {
                    StartDownloadFromUrl(args[i], false, false);
                }
                else
                {
                    AddUrls(args[i], true, false, true, false, false);
                }
            }
        }
    }
}
