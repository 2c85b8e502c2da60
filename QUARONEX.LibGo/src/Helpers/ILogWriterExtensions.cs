/*
 * Shorthand Log overloads that pass a null exception, with Info as the default type, and a writer
 * that discards every entry.
 */
namespace QUARONEX.LibGo.Helpers
{
    public static class ILogWriterExtensions
    {
        public static void Log(this ILogWriter logWriter, LogType logType, string message)
        {
            logWriter.Log(logType, message, null);
        }

        public static void Log(this ILogWriter logWriter, string message)
        {
            logWriter.Log(LogType.Info, message, null);
        }
    }

    /// <summary>
    /// Does not print anything to console.
    /// </summary>
    public class SilentLogWriter : ILogWriter
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static readonly SilentLogWriter Instance = new SilentLogWriter();
        private SilentLogWriter()
        { }

        public void Log(LogType type, string msg, System.Exception exc)
        { }
        public void Log(System.Collections.Generic.IEnumerable<LogEntry> logEntries)
        { }
    }
}
