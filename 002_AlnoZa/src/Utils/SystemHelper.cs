using System;
using System.IO;
using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>Process-wide set-up: the crash handler, and the states of the GPU transcoder check.</summary>
    public static class SystemHelper
    {
        /// <summary>Whether the GPU transcoder can be used (setting TranscoderAvailability; -1: not checked).</summary>
        public enum ETranscoderAvailability
        {
            Unknown = -1,
            NotAvailable,
            Available,
        }

        /// <summary>
        /// Writes every unhandled exception of the process to crash.log in the logs folder before
        /// the process ends. handle receives the handle that keeps the handler alive.
        /// </summary>
        public static void createCrashHandler(ref IntPtr handle)
        {
            UnhandledExceptionEventHandler handler = OnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += handler;
            handle = GCHandle.ToIntPtr(GCHandle.Alloc(handler));
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ByteUtils.WriteTextFile(Path.Combine(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, Programs.LogsSubDirName), "crash.log"),
                DateTime.Now.ToString("s") + " " + e.ExceptionObject + Environment.NewLine);
        }
    }
}
