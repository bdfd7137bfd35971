namespace AlnoZa.Utils
{
    /// <summary>
    /// A log the program writes to: one method a level, and a check whether that level is on.
    /// </summary>
    public interface ILogWriter
    {
        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsErrorEnabled { get; }

        void Trace(string message);
        void Debug(string message);
        void Debug(string format, object arg);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
        void Error(string format, object arg0, object arg1);
    }
}
