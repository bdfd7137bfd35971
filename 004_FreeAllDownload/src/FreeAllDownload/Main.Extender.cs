/*
 * Part of the main form class. It sets up the optional app extender during initialization and
 * copies converter settings into static fields of MediaConverter. It also writes optional test-log
 * and extra-debug text files, each gated by an integer setting read through the static
 * BrareniaMain.this_ instance cast to Main. Test-log entries are built from the item URL, the
 * command-line preset indexes and a result, and for multi-items a scan of the checked sub-items.
 * Extra-debug entries include timings, size, memory and a CPU figure, which needs
 * InitPerformanceCounter to run before GetCurrentCpuUsage.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.AdsHelper;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.RockIdHelper;
using AlnoZa.YouTubeResources;
using Newtonsoft.Json.Linq;

namespace FreeAllDownload
{
      public partial class Main : BrareniaMain
      {
            #region Extenders
            /// <summary>
            /// Settings are written and loaded, and properties and converter settings are prepared,
            /// before the extender's Init receives the provider, so the extender sees the loaded
            /// values. The ModifyForm action is sent only after Init.
            /// </summary>
            private void InitializeAppExtender()
            {
                if (Log.IsDebugEnabled)
                    Log.Debug(StringTable.StringResources2.N1mX7xnWqy(4860));

                WriteDefaultSettings();
                LoadSettings();

                // The extender is optional. A DummyExtender stands in when the property manager
                // has none, so later calls on m_pExtender never need a null check.
                m_pExtender = propman.GetCodeObject("Extender") as IAppExtender;
                if (m_pExtender == null)
                    m_pExtender = new DummyExtender();
                else
                    Log.Debug(StringTable.StringResources2.N1mX7xnWqy(4936));

                InitProperties();
                LoadConverterSettings();

                m_pExtender.Init(Log, this, locMgr, GetProvider(), propman, appRegKey);
                // Passes this form and presets2 to the extender with the ModifyForm action; the
                // last two arguments are null.
                m_pExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.ModifyForm, this, presets2, null, null);

                if (Log.IsDebugEnabled)
                    Log.Debug(StringTable.StringResources2.N1mX7xnWqy(4986));
            }
            #endregion

            /// <summary>
            /// Copies two settings into static MediaConverter fields shared by every converter,
            /// with the acceleration flag stored as 1 or 0. They are read only here, so a later
            /// change to either setting reaches the converter only if this runs again.
            /// </summary>
            private void LoadConverterSettings()
            {
                AlnoZa.VideoUtils.MediaConverter.convPriority = GetProvider().getInt(PropertyNames.ConversionPriority.ToString());
                AlnoZa.VideoUtils.MediaConverter.acceleratorActivated = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AccelerateEncoding.ToString()) ? 1 : 0;
            }

            public void OnCategoryChanged()
            {
            }

            /// <summary>
            /// Writes only when EnableExtraDebugLogs is nonzero (0 if missing) and nLogLevel is
            /// positive. Any write exception goes to LogException and is not rethrown, so logging
            /// never stops the caller.
            /// </summary>
            public static void WriteExtraDebugLog(string sIn, int nLogLevel = 1)
            {
                if (((Main)BrareniaMain.this_).GetProvider().get<int>(PropertyNames.EnableExtraDebugLogs.ToString(), 0) == 0)
                    return;
                if (nLogLevel <= 0)
                    return;

                try
                {
                    ByteUtils.WriteTextFile(s_sExtraDebugFileName, sIn);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }

            /// <summary>
            /// Classifies the failed checked sub-items of a multi-item: no stream definitions is a
            /// detection failure, streams with ConversionId 0 a download failure, anything else a
            /// conversion failure. For example, one failed sub-item without streams and one with
            /// streams and ConversionId 5 set the detection and conversion flags and leave
            /// downloading false.
            /// </summary>
            private static string BuildItemLogText(object item)
            {
                bool bDetectionFailed = false;
                bool bDownloadingFailed = false;
                bool bConversionFailed = false;

                // The direct cast throws InvalidCastException if item is not a DliItem, and a
                // UserData that is not a DliItemInfo gives null here, so CheckedSubItems throws.
                foreach (DliItem di in (((DliItem)item).UserData as DliItemInfo).CheckedSubItems)
                {
                    DliItemInfo di_data = di.UserData as DliItemInfo;
                    if (di.State == DliItem.ItemState.Failed)
                    {
                        if (di_data.StreamDefs == null || di_data.StreamDefs.Count == 0)
                            bDetectionFailed = true;
                        else if (di_data.ConversionId == 0)
                            bDownloadingFailed = true;
                        else
                            bConversionFailed = true;
                    }

                    // Once all three flags are set, no later sub-item can change the result, so
                    // the scan stops.
                    if (bDetectionFailed && bDownloadingFailed && bConversionFailed)
                        break;
                }

                // Three segments follow the prefix. Detection always depends on its flag.
                // Downloading depends on its flag only under AutoDownload, and conversion only
                // under AutoDownload with ConversionNeeded; otherwise a fixed string stands in.
                return StringTable.StringResources2.N1mX7xnWqy(5036)
                    + (bDetectionFailed ? StringTable.StringResources2.N1mX7xnWqy(5076) : StringTable.StringResources2.N1mX7xnWqy(5070))
                    + (CommandLineHelper.AutoDownload
                        ? (bDownloadingFailed ? StringTable.StringResources2.N1mX7xnWqy(5094) : StringTable.StringResources2.N1mX7xnWqy(5088))
                        : StringTable.StringResources2.N1mX7xnWqy(5082))
                    + (CommandLineHelper.AutoDownload && ((Main)BrareniaMain.this_).GetProvider().getBool(PropertyNames.ConversionNeeded.ToString())
                        ? (bConversionFailed ? StringTable.StringResources2.N1mX7xnWqy(5112) : StringTable.StringResources2.N1mX7xnWqy(5106))
                        : StringTable.StringResources2.N1mX7xnWqy(5100));
            }


            /// <summary>
            /// Unlike the extra-debug writer, a write failure here is sent both to LogException and
            /// to Log.Debug.
            /// </summary>
            public static void WriteTestLog(string str)
            {
                if (((Main)BrareniaMain.this_).GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString(), 0) == 0)
                    return;
                try
                {
                    ByteUtils.WriteTextFile(s_sTestLogFileName, str);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    Log.Debug(ex.ToString());
                }
            }
            /// <summary>
            /// The header holds the URL and the D and C preset indexes, each replaced by a fixed
            /// string when it is zero or negative.
            /// </summary>
            public static void WriteTestLog(DliItem it, TestResult res, bool removeSuccessfull = true)
            {
                if (((Main)BrareniaMain.this_).GetProvider().get<int>(PropertyNames.EnableTestLogs.ToString(), 0) == 0)
                    return;

                string s_TestLog = StringTable.StringResources2.N1mX7xnWqy(5118) + it.Url
                    + (CommandLineHelper.PresetDIndex <= 0 ? StringTable.StringResources2.N1mX7xnWqy(5152) : CommandLineHelper.PresetDIndex.ToString())
                    + (CommandLineHelper.PresetCIndex <= 0 ? StringTable.StringResources2.N1mX7xnWqy(5158) : CommandLineHelper.PresetCIndex.ToString());

                // Only a multi-item with an Unknown result gets the sub-item summary. A single
                // item with Unknown, or any value the switch doesn't list, adds no result line.
                if (it.IsMultiItem && res == TestResult.Unknown)
                    s_TestLog += BuildItemLogText(it);
                else
                {
                    switch (res)
                    {
                        case TestResult.DownloadingSuccess: s_TestLog += "Downloading: " + "OK" + "\r\n"; break;
                        case TestResult.ConversionSuccess: s_TestLog += "Conversion: " + "OK" + "\r\n"; break;
                        case TestResult.DetectionFailed: s_TestLog += "Detection: " + "FAIL" + "\r\n"; break;
                        case TestResult.DownloadingFailed: s_TestLog += "Downloading: " + "FAIL" + "\r\n"; break;
                        case TestResult.ConversionFailed: s_TestLog += "Conversion: " + "FAIL" + "\r\n"; break;
                        case TestResult.DetectionSuccess: s_TestLog += "Detection: " + "OK" + "\r\n"; break;
                    }
                }

                // The trailer is one fixed string when URL removal is off or the item belongs to a
                // playlist; otherwise it depends on removeSuccessfull. UserData must be a
                // DliItemInfo or this line throws.
                s_TestLog += !CommandLineHelper.RemoveUrlAfterProcessing || (it.UserData as DliItemInfo).BelongsToPlaylist
                    ? StringTable.StringResources2.N1mX7xnWqy(5308)
                    : removeSuccessfull ? StringTable.StringResources2.N1mX7xnWqy(5302) : StringTable.StringResources2.N1mX7xnWqy(5296);
                s_TestLog += StringTable.StringResources2.N1mX7xnWqy(5314);

                try
                {
                  ByteUtils.WriteTextFile(s_sTestLogFileName, s_TestLog);
                }
                catch (Exception ex)
                {
                  LogException(ex);
                  Log.Debug(ex.ToString());
                }
            }

            /// <summary>
            /// Builds a per-process CPU counter named after this process. If the priming read
            /// fails, the exception is only logged and CpuCounter stays assigned.
            /// </summary>
            private static void InitPerformanceCounter()
            {
                CpuCounter = new PerformanceCounter();
                CpuCounter.CategoryName = "Process";
                CpuCounter.CounterName = "% Processor Time";
                CpuCounter.InstanceName = Process.GetCurrentProcess().ProcessName;

                // will always return 0 the first time a request is made
                try
                {
                    CpuCounter.NextValue();
                }
                catch (Exception ex)
                {
                    Log.Debug("Logging: exception in perfLog.NextValue(): " + ex.ToString());
                }
            }

            /// <summary>
            /// The process counter adds up usage across cores, so dividing by ProcessorCount scales
            /// it to the whole machine, for example 200 on 4 cores gives 50. The cast drops the
            /// fraction. CpuCounter must already exist.
            /// </summary>
            private static int GetCurrentCpuUsage()
            {
                var value = CpuCounter.NextValue() / Environment.ProcessorCount;
                return (int)value;
            }

            public static void WriteExtraDebugLog(DliItem it)
            {
                if (((Main)BrareniaMain.this_).GetProvider().get(PropertyNames.EnableExtraDebugLogs.ToString(), 0) > 0)
                {
                    try
                    {
                        // WorkingSet64 is in bytes; dividing by 1024 gives KiB.
                        long ramSize = Process.GetCurrentProcess().WorkingSet64 / 1024;
                        string s_cpu = GetCurrentCpuUsage() + StringTable.StringResources2.N1mX7xnWqy(5442);

                        DliItemInfo info = it.UserData as DliItemInfo;
                        // Memory and CPU have already been sampled, but no entry is written and
                        // ActiveCounter stays unchanged when UserData is not a DliItemInfo.
                        if (info == null)
                            return;

                        // A missing selected format counts as size 0. The size is shown in KiB
                        // through integer division, so 1500 bytes shows as 1.
                        long n_FileSize = info.GetSelectedFormat() == null ? 0 : (long)info.GetSelectedFormat().Size;
                        ulong n_FileSize_ul = (ulong)n_FileSize;

                        // ActiveCounter is pre-incremented only when an entry is actually
                        // formatted, so entry numbers count written entries. Any failure in this
                        // block goes only to Log.Debug.
                        string s3 = String.Format(
                            StringTable.StringResources2.N1mX7xnWqy(5448),
                            ++ActiveCounter, info.StartDownloadTime, (int)info.DownloadTime.TotalSeconds,
                            (int)info.ConversionTime.TotalSeconds, it.Duration, n_FileSize_ul / 1024, ramSize, s_cpu,
                            StringTable.StringResources2.N1mX7xnWqy(5550) + (it.Title ?? StringTable.StringResources2.N1mX7xnWqy(5556)),
                            StringTable.StringResources2.N1mX7xnWqy(5562) + it.Url + StringTable.StringResources2.N1mX7xnWqy(5568));

                        ByteUtils.WriteTextFile(s_sExtraDebugFileName, s3);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("Logging: failed-" + ex.ToString());
                    }
                }
            }

            /// <summary>
            /// Requires a setting above 1, stricter than the other writers. The inner calls recheck
            /// the setting, and level 1 passes their level check.
            /// </summary>
            public static void WriteExtraDebugLogDBG(string sFirstLine, DliItem it = null)
            {
                if (((Main)BrareniaMain.this_).GetProvider().get(PropertyNames.EnableExtraDebugLogs.ToString(), 0) > 1)
                {
                    if (!string.IsNullOrEmpty(sFirstLine))
                    {
                        WriteExtraDebugLog(sFirstLine, 1);
                    }
                    if (it != null)
                    {
                        WriteExtraDebugLog(it);
                    }
                }
            }
		}
}
