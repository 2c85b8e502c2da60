/*
 * Holds the process-wide logging setup: a list of background loggers, an optional UI logger, and
 * the loggers built from them. BgLogger covers the background list, and Logger adds the UI logger
 * on top. recreateLoggers rebuilds both under a lock whenever SetLogger, AddLogger, RemoveLogger
 * or SetUiLogger change their inputs. The static LogDebug, LogWarning and LogError helpers write
 * through Logger. GetExceptionDescription turns a level, message and exception chain into the text
 * that the writers in CombinedLogger.cs output.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace QUARONEX.LibGo.Helpers
{
    public static class GlobalLog
    {
        private class DummyLoggerFactory : ILoggerFactory
        {
            public void AddProvider(ILoggerProvider provider) { }

            public ILogger
            CreateLogger(string categoryName)
            {
                // Returns whatever BgLogger is at the time of the call, for every category name.
                return BgLogger;
            }

            public void Dispose() { }
        }

        public class DummyLoggerProvider : ILoggerProvider
        {
            public ILogger
            CreateLogger(string categoryName)
            {
                return BgLogger;
            }

            public void Dispose() { }
        }


        /// <summary>
        /// Until Init or SetLoggerFactory runs, each logger from this factory is simply the current
        /// background logger.
        /// </summary>
        public static ILoggerFactory LoggerFactory { get; private set; } = new DummyLoggerFactory();

        /// <summary>Log background messages by default</summary>
        public static ILogger    BgLogger { get; private set; } = new ConsoleLogWriter(LogLevel.Information);
        /// <summary>
        /// Relies on static initialisers running in text order. BgLogger is set just above, so the
        /// array holds the console writer rather than null.
        /// </summary>
        private  static ILogger[] bgLoggers = { BgLogger };

        /// <summary>Log frequent messages by default</summary>
        public static ILogger UiLogger { get; private set; } = NullLogger.Instance;

        /// <summary>
        /// Starts equal to BgLogger because the UI logger is initially NullLogger.Instance.
        /// </summary>
        public static ILogger Logger  { get; private set; } = BgLogger;

        private static readonly object lockObject  = new object();

        public static void
        Init(ILoggerFactory loggerFactory, string globalLogCategory = "GlobalLog")
        {
            LoggerFactory = loggerFactory;
            // The logger for the given category replaces all background loggers, including the
            // default console writer.
            SetLogger(LoggerFactory.CreateLogger(globalLogCategory));
        }

        public static void
        SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            // Only swaps the factory; the current loggers stay as they are.
            LoggerFactory = loggerFactory;
        }

        public static ILogger
        WithUiLogger(this ILogger logger)
        {
            // The pairing is fixed at call time, so a later SetUiLogger does not affect the
            // returned logger. With no UI logger set, the logger itself comes back.
            return CombinedLogger.Create(logger, UiLogger);
        }

        /// <summary>
        /// Because of the Conditional attribute, the compiler drops calls to this method unless the
        /// calling code is compiled with DEBUG defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]public static void
        EnableDebugLogging()
        {
            AddLogger(new DebugLogWriter(LogLevel.Debug));
        }

        public static string
        GetExceptionDescription(System.Text.StringBuilder sb, LogLevel type, Exception exc, string msg, DateTime? timestamp = null)
        {
            // The builder is cleared first, so callers must pass a scratch buffer they hold
            // exclusively. For example, Warning with "Disk full" and no timestamp or exception
            // yields "[Warning] Disk full".
            try
            {
                sb.Clear();
                if (timestamp != null)
                {
                    sb.Append(timestamp.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    sb.Append(' ');
                }
                sb.Append('[');
                sb.Append(type);
                sb.Append(']');
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    sb.Append(' ');
                    sb.Append(msg);
                }

                // Walks the InnerException chain. For each exception it emits a "[Type: message]"
                // line, then its stack trace, then any Data entries indented below.
                while (exc != null)
                {
                    sb.AppendLine();
                    sb.Append('[');
                    sb.Append(exc.GetType());
                    sb.Append(": ");
                    sb.Append(exc.Message.AsSpan().Trim());
                    sb.Append(']');
                    sb.AppendLine();
                    // An exception that was never thrown has a null StackTrace, and AsSpan then
                    // gives an empty span, so nothing is appended.
                    sb.Append(exc.StackTrace.AsSpan().Trim());
                    if (exc.Data != null && exc.Data.Count > 0)
                    {
                        sb.AppendLine();
                        sb.Append("  Exception Data:");
                        foreach (System.Collections.DictionaryEntry dataEntry in exc.Data)
                        {
                            sb.AppendLine();
                            sb.Append("   ");
                            sb.Append(dataEntry.Key);
                            sb.Append(": ");
                            sb.Append(dataEntry.Value);
                        }
                    }

                    exc = exc.InnerException;
                }

                return sb.ToString();
            }
            catch
            {
                // Any exception while formatting, for example from a Data value's ToString, yields
                // this fixed text instead of escaping into the logger.
                return "Problem generating Exception string";
            }
        }

        public static string
        GetShortExceptionDescription(Exception exc, string msg)
        {
            // Example: msg "Save failed" with exception message "Access denied" returns "Save
            // failed (Access denied)". A null exception or an identical message returns msg alone.
            if (exc == null || exc.Message == msg)
                return msg;
            if (string.IsNullOrEmpty(msg))
                return exc.Message;
            return msg + " (" + exc.Message + ")";
        }

        public static void
        SetUiLogger(ILogger uiLogger)
        {
            lock (lockObject)
            {
                // Null is stored as NullLogger.Instance, which recreateLoggers treats as having no
                // UI logger.
                UiLogger = uiLogger ?? NullLogger.Instance;
                recreateLoggers();
            }
        }

        public static void
        SetLogger(ILogger _logger)
        {
            lock (lockObject)
            {
                // Null clears every background logger, which leaves BgLogger as
                // NullLogger.Instance.
                bgLoggers = _logger == null ? Array.Empty<ILogger>() : new[] { _logger };
                recreateLoggers();
            }
        }

        public static bool
        AddLogger(ILogger _logger)
        {
            if (_logger == null) throw new ArgumentNullException(nameof(_logger));
            lock (lockObject)
            {
                // Loggers are compared by reference, so adding the same instance twice returns
                // false and changes nothing.
                if (bgLoggers.Any(l => l == _logger))
                    return false;
                // A new array is assigned instead of changing the existing one, which
                // recreateLoggers may already have handed to a MultiLogWriter.
                bgLoggers = bgLoggers.Append(_logger).ToArray();
                recreateLoggers();
                return true;
            }
        }

        public static bool
        RemoveLogger(ILogger _logger)
        {
            lock (lockObject)
            {
                if (bgLoggers.Any(l => l == _logger))
                {
                    bgLoggers = bgLoggers.Where(l => l != _logger).ToArray();
                    recreateLoggers();
                    return true;
                }
                return false;
            }
        }

        private static void
        recreateLoggers()
        {
            // Callers hold lockObject when calling this. One background logger is used directly
            // and none gives NullLogger.Instance, so a MultiLogWriter appears only for two or
            // more.
            if (bgLoggers.Length > 1)
                BgLogger = new MultiLogWriter(bgLoggers);
            else if (bgLoggers.Length == 1)
                BgLogger = bgLoggers[0];
            else
                BgLogger = NullLogger.Instance;

            // With a UI logger, Logger covers the background loggers plus the UI logger; for
            // example, console and file plus UI make three targets. BgLogger never includes the UI
            // logger.
            if (UiLogger == NullLogger.Instance)
                Logger = BgLogger;
            else
                Logger = new MultiLogWriter(bgLoggers.Append(UiLogger).ToArray());
        }

        public static void LogDebug(Exception exc) { Logger.LogDebug(exc); }
        public static void LogDebug(Exception exc, string message) { Logger.LogDebug(exc, message); }
        public static void LogDebug(string message) { Logger.LogDebug(message); }

        public static void LogWarning(Exception exc) { Logger.LogWarning(exc); }
        public static void LogWarning(Exception exc, string message) { Logger.LogWarning(exc, message); }
        public static void LogWarning(string message) { Logger.LogWarning(message); }
        /// <summary>
        /// With silentLogWriter the message goes to the background loggers only, not to the UI.
        /// </summary>
        public static void LogWarning(string message, bool silentLogWriter) { (silentLogWriter ? BgLogger : Logger).LogWarning(message); }

        public static void LogError(Exception exc) { Logger.LogError(exc); }
        public static void LogError(Exception exc, string message) { Logger.LogError(exc, message); }
        public static void LogError(string message) { Logger.LogError(message); }
    }
}
