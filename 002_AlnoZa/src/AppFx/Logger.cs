/*
 * Writes the lines of every named logger to one shared file, opened on the first write. Each
 * Logger carries only its name, and every level method funnels into Write. Write formats the time,
 * thread id, level, name and message under a static lock.
 */
using System;
using System.IO;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// A named log. All logs of a program write to one file, named after the program, in the logs
    /// folder that the options window opens ("Open logs").
    /// </summary>
    public class Logger : ILogWriter
    {
        /// <summary>
        /// Serializes the first open and every line, so concurrent threads neither open the file
        /// twice nor interleave lines.
        /// </summary>
        private static readonly object fileLock = new object();
        /// <summary>
        /// Static, so every logger shares it; this class opens it once and never closes it.
        /// </summary>
        private static StreamWriter file;
        private readonly string name;

        private Logger(string name)
        {
            this.name = name;
        }

        public static ILogWriter GetLogger(string name)
        {
            return new Logger(name);
        }

        /// <summary>
        /// Every level reports enabled, so callers that test these flags always log.
        /// </summary>
        public bool IsTraceEnabled { get { return true; } }
        public bool IsDebugEnabled { get { return true; } }
        public bool IsInfoEnabled { get { return true; } }
        public bool IsWarningEnabled { get { return true; } }
        public bool IsErrorEnabled { get { return true; } }

        public void Trace(string message) { Write("TRACE", message); }
        public void Debug(string message) { Write("DEBUG", message); }
        public void Debug(string format, object arg) { Write("DEBUG", string.Format(format, arg)); }
        public void Info(string message) { Write("INFO", message); }
        public void Warning(string message) { Write("WARN", message); }
        public void Error(string message) { Write("ERROR", message); }
        public void Error(string format, object arg0, object arg1) { Write("ERROR", string.Format(format, arg0, arg1)); }

        private void Write(string level, string message)
        {
            lock (fileLock)
            {
                if (file == null)
                {
                    string folder = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, Programs.LogsSubDirName);
                    Directory.CreateDirectory(folder);
                    string fileName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".log";
                    // Append keeps the lines of earlier runs, ReadWrite sharing lets the file be
                    // opened elsewhere while in use, and AutoFlush writes each line through at
                    // once.
                    file = new StreamWriter(new FileStream(Path.Combine(folder, fileName), FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                }
                // For example, an Error on thread 7 from Log gives the time, then "[7] ERROR
                // BrareniaMain - " and the message.
                file.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3} - {4}", DateTime.Now,
                    Thread.CurrentThread.ManagedThreadId, level, name, message);
            }
        }
    }
}
