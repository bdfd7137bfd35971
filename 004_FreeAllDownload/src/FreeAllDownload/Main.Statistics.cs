/*
 * Counts the items shown in the download list, points a ready item and its sub-items at one output
 * folder, fills in the window's maximized size and track limits, and at startup may run a settings
 * helper executable. The startup path is ShowStartupPrompt, which calls IsRegistryFlagEnabled
 * first, then IsProcessRunning to wait out any running helper, and finally RunToolProcess. That
 * path logs every failure and never lets an exception escape. The other methods share only the
 * item view, the download queue and the settings provider.
 */
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
using MediaDownloader;
using System;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        #region private members
        /// <summary>
        /// Counts single items and playlists in two passes, one over the shown items and one over
        /// the queue. For example, with shown items A (single), B (playlist) and C (single,
        /// queued), and C the only queued item, the result is one active download, one active
        /// playlist and one finished download.
        /// </summary>
        private DownloadStatistics GetDownloadStatistics()
        {
            int activeDownloads = 0;
            int activePlaylists = 0;
            int finishedDownloads = 0;
            int finishedPlaylists = 0;

            Log.Debug("Free All Downloader");

            // Queued items are skipped here so the second loop can count them.
            foreach (DliItem item in itemView.Items)
            {
                if (downloadQueue.Items.Contains(item))
                {
                    continue;
                }

                if (item.IsMultiItem)
                {
                    activePlaylists++;
                }
                else
                {
                    activeDownloads++;
                }
            }
            // Every queued item is counted here, whether or not itemView shows it.
            foreach (DliItem queuedItem in downloadQueue.Items)
            {
                if (queuedItem.IsMultiItem)
                {
                    finishedPlaylists++;
                }
                else
                {
                    finishedDownloads++;
                }
            }
            // Only items still in downloadQueue.Items go into the finished counts; every other
            // item shown in itemView goes into the active counts, so each shown item is counted
            // once.
            return new DownloadStatistics(activeDownloads, finishedDownloads, activePlaylists, finishedPlaylists);
        }

        /// <summary>
        /// Sets the output folder of the item and its sub-items without starting any transfer. It
        /// returns early when the item is not Ready or has no item info.
        /// </summary>
        private void DownloadAsSinglefiles(DliItem dliItem, string outFolder)
        {
            Log.Debug("Downloading as single files...");
            if (dliItem.State != DliItem.ItemState.Ready)
            {
                return;
            }

            DliItemInfo info;
            if (!DownloadHelpers.TryGetItemInfo(dliItem, out info))
            {
                return;
            }

            // Spaces and dots are trimmed from both ends of the safe title, so a title like "Mix."
            // gives the folder name "Mix".
            string safeTitle = FileUtils.MakeSafeName(dliItem.Title);
            safeTitle = safeTitle.Trim(" .".ToCharArray());

            // A playlist gets its own subfolder named after the title only when the
            // CreateFolderForPlaylist setting is on. Single items, or playlists with the setting
            // off, use outFolder directly.
            string outputFolder = (dliItem.IsMultiItem && GetProvider().getBool(PropertyNames.CreateFolderForPlaylist.ToString()))
                ? Path.Combine(outFolder, safeTitle)
                : outFolder;

            if (dliItem.IsMultiItem && GetProvider().getBool(PropertyNames.CreateFolderForPlaylist.ToString()))
            {
                Path.Combine(ResolveDownloadFolder(outFolder), safeTitle);
                info.OutputFolder = outputFolder;
            }
            else
            {
                ResolveDownloadFolder(outFolder);
                info.OutputFolder = outputFolder;
            }

            DliItemInfo info1;
            // Each sub-item gets the parent's folder only when its info is found and was detected
            // successfully. Other sub-items keep whatever folder they had.
            foreach (DliItem subItem in info.SubItems)
            {
                if (DownloadHelpers.TryGetItemInfo(subItem, out info1))
                {
                    if ((info1.InfoDetectedSuccessfully == false))
                    {
                        continue;
                    }

                    info1.OutputFolder = info.OutputFolder;
                }
            }
        }

        /// <summary>
        /// Rewrites the MINMAXINFO structure that lParam points to, then copies it back in place.
        /// The values are changed only when a monitor handle comes back, and flag 2 asks for the
        /// nearest monitor.
        /// </summary>
        private static void OnGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr monitor = WinApiGraphics.MonitorFromWindow(hwnd, 2);

            if (monitor != IntPtr.Zero)
            {
                WinApiGraphics.MONITORINFO monitorInfo = new WinApiGraphics.MONITORINFO();
                WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);

                // Position
                mmi.ptMaxPosition.X = MaximizedModeLeft;
                mmi.ptMaxPosition.Y = 0;

                // Size
                mmi.ptMaxSize.X = MaximizedModeMaxWidth;
                // The maximized height is the primary screen height minus 36, so a 1080 pixel
                // screen gives 1044.
                mmi.ptMaxSize.Y = Screen.PrimaryScreen.Bounds.Height - 36;

                // Track-size
                mmi.ptMinTrackSize = new POINT(MaximizedModeMaxWidth, 530);
                // Tracking width is pinned to MaximizedModeMaxWidth for both limits, so the user
                // can resize only the height, between 530 and 1280.
                mmi.ptMaxTrackSize = new POINT(MaximizedModeMaxWidth, 1280);
            }

            // fDeleteOld is true, so the old structure at lParam is released before the new values
            // are written.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Runs the settings helper only when the registry flag is set. Any exception, including
        /// one from reading the registry, is logged here and not rethrown.
        /// </summary>
        private void ShowStartupPrompt()
        {
            try
            {
                if (IsRegistryFlagEnabled() == true)
                {
                    bool runTool = false;
                    if (IsProcessRunning())
                    {
                        string caption = Programs.GetHumanName(Id);
                        string description = AlnoZa.Resources.Strings.GetString("InstallationProccessReason");
                        DialogResult dialogResult = Core.ShowMessage(description, caption, MessageBoxButtons.OKCancel);
                        // Each OK waits 200 ms and checks again for a running helper. Cancel
                        // leaves runTool false, so the helper is not started.
                        while (dialogResult == DialogResult.OK)
                        {
                            System.Threading.Thread.Sleep(200);
                            if (!IsProcessRunning())
                            {
                                runTool = true;
                                break;
                            }
                            dialogResult = Core.ShowMessage(description, caption, MessageBoxButtons.OKCancel);
                        }
                    }
                    else
                    {
                        runTool = true;
                    }

                    if (runTool)
                    {
                        int result = RunToolProcess();
                        // Any nonzero result counts as an error, including the 2 and 13 that
                        // RunToolProcess returns for its own failures.
                        if (result != 0 && Log.IsErrorEnabled)
                        {
                            Log.Error("Settings helper returned error: " + result.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Exception InstallOrUpdateDependecies: " + e.ToString());
                }

            }
        }

        /// <summary>
        /// Opens the key under HKLM read-only and returns true only when its InstallPath value is
        /// the integer 1. A missing key or value gives false, while a value of another type throws
        /// on the cast.
        /// </summary>
        private bool IsRegistryFlagEnabled()
        {
            bool isInstalled = false;

            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Programs.BRARENIA_REG_ROOT, false))
            {
                if (key != null)
                {
                    object value = key.GetValue("InstallPath");
                    if (value != null)
                    {
                        isInstalled = (int)value == 1;
                    }
                }
            }
            return isInstalled;
        }

        private bool IsProcessRunning()
        {
            bool isProcessRunning = false;

            // Names are compared without regard to case. A process whose name can't be read, for
            // example because it has exited, is skipped by the catch.
            System.Diagnostics.Process[] processlist = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process process in processlist)
            {
                try
                {
                    string processName = process.ProcessName;
                    if (string.IsNullOrEmpty(processName))
                    {
                        continue;
                    }
                    if (string.Compare(processName, "SettingsHelper", true /*ignore case = true*/) == 0)
                    {
                        isProcessRunning = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return isProcessRunning;
        }

        /// <summary>
        /// Returns the helper's exit code, or 2 when either executable is missing from the common
        /// bin folder. It returns the exception's ErrorCode on a Win32Exception and 13 on any other
        /// exception, so 0 is the only success value.
        /// </summary>
        private int RunToolProcess()
        {
            int exitCode = 0;
            string helperPath = Path.Combine(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin), Programs.ToolID.SettingsHelper.ToString() + ".exe");
            string installerPath = Path.Combine(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin), Programs.ToolID.insthpr.ToString() + ".exe");

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Settings helper path: " + helperPath);
                Log.Trace("Install helper path: " + installerPath);
            }

            if (!File.Exists(helperPath))
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Settings helper not found (" + helperPath + ")");
                }
                return 2;
            }

            if (!File.Exists(installerPath))
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Install helper not found (" + installerPath + ")");
                }
                return 2;
            }

            StringBuilder arguments = new StringBuilder();
            arguments.Append("/install");
            // The installer path is quoted so a path with spaces reaches the helper as one
            // argument.
            arguments.Append(" \"");
            arguments.Append(installerPath);
            arguments.Append("\"");
            arguments.Append(" /silent");

            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = helperPath;
                startInfo.Arguments = arguments.ToString();
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo);
                // The call blocks the current thread until the helper exits.
                p.WaitForExit();
                exitCode = p.ExitCode;
            }
            catch (System.ComponentModel.Win32Exception winEx)
            {
                exitCode = winEx.ErrorCode;
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Win32Exception in ExecuteInstallHelper (" + helperPath + "): " + winEx.ToString());
                }

            }
            catch (Exception e)
            {
                exitCode = 13;
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Exception in ExecuteInstallHelper (" + helperPath + "): " + e.ToString());
                }
            }

            arguments.Length = 0;
            arguments.Capacity = 0;
            arguments = null;

            return exitCode;
        }
        #endregion
    }
}
