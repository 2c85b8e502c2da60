/*
 * Provides a wrapper that sends each log call to two loggers, plus three ILogger sinks.
 * ConsoleLogWriter, DebugLogWriter and FileLogWriter each drop entries below a level threshold and
 * format the rest with GlobalLog.GetExceptionDescription. Each writer keeps one StringBuilder,
 * which that formatter clears and refills, so the builder is only used under a lock. FileLogWriter
 * alone holds a resource: a StreamWriter opened at construction or on the first written line, and
 * closed by Dispose.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace QUARONEX.LibGo.Helpers
{
    public class CombinedLogger : ILogger
    {
        private readonly ILogger logger1;
        private readonly ILogger logger2;

        /// <summary>
        /// Avoids building a wrapper when one side has nothing to do. If logger1 is null or
        /// NullLogger.Instance, logger2 is returned unchanged, and the reverse. Only two real
        /// loggers produce a CombinedLogger.
        /// </summary>
        public static ILogger Create(ILogger logger1, ILogger logger2)
        {
            if (logger1 == null || logger1 == NullLogger.Instance)
                return logger2;
            if (logger2 == null || logger2 == NullLogger.Instance)
                return logger1;
            return new CombinedLogger(logger1, logger2);
        }

        /// <summary>
        /// Private, so instances come only from Create, which has already handled null and
        /// NullLogger arguments.
        /// </summary>
        private CombinedLogger(ILogger logger1, ILogger logger2)
        {
            this.logger1 = logger1;
            this.logger2 = logger2;
        }

        /// <summary>
        /// Passes the same arguments to logger1 first, then to logger2, with no filtering done
        /// here.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            logger1.Log<TState>(logLevel, eventId, state, exception, formatter);
            logger2.Log<TState>(logLevel, eventId, state, exception, formatter);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Reports a level as enabled when either target accepts it. For example, a
            // Warning-only logger paired with a Debug-only logger reports Debug as enabled.
            return logger1.IsEnabled(logLevel) || logger2.IsEnabled(logLevel);
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            var disp1 = logger1.BeginScope(state);
            var disp2 = logger2.BeginScope(state);
            // The two scope handles are passed to DisposeHelper.Create, so the caller receives one
            // handle for both.
            return DisposeHelper.Create(disp1, disp2);
        }
    }

    public class ConsoleLogWriter : ILogger
    {
        /// <summary>
        /// A public field, so the threshold can be changed while the writer is in use. Log and
        /// IsEnabled read it on every call.
        /// </summary>
        public LogLevel LogLevel;
        /// <summary>
        /// Scratch buffer that GetExceptionDescription clears and refills for every entry. The lock
        /// in Log keeps concurrent calls from mixing their text.
        /// </summary>
        private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();

        public ConsoleLogWriter(LogLevel logLevel)
        {
            LogLevel = logLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel >= LogLevel)
            {
                // Captured before formatting and before waiting for the lock, so the printed time
                // is the moment of the call.
                var timestamp = DateTime.Now;
                string msg = formatter(state, exception);
                string message;
                lock (sb)
                    message = GlobalLog.GetExceptionDescription(sb, logLevel, exception, msg, timestamp);
                // Written outside the lock because message is already a separate string, so
                // another thread may reuse the buffer meanwhile.
                Console.WriteLine(message);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel >= LogLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported: callers receive null instead of a handle.
            return null;
        }
    }

    public class DebugLogWriter : ILogger
    {
        private readonly LogLevel logFilter;
        private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();

        /// <summary>
        /// Defaults to Trace, the lowest level, so every entry passes unless a filter is given.
        /// </summary>
        public DebugLogWriter(LogLevel logFilter = LogLevel.Trace)
        {
            this.logFilter = logFilter;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel >= logFilter)
            {
                string msg = formatter(state, exception);
                lock (sb)
                    GlobalLog.GetExceptionDescription(sb, logLevel, exception, msg);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel >= logFilter;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }
    }

    public sealed class FileLogWriter : ILogger, IDisposable
    {
        private readonly LogLevel       logLevel;
        readonly         System.Text.StringBuilder sb = new System.Text.StringBuilder();
        private readonly string         filePath;
        /// <summary>
        /// Guards sb, sw and tryCreateFile across Log, writeLine and Dispose.
        /// </summary>
        private readonly object         lockObject = new object();
        private readonly string         startMessage;
        /// <summary>
        /// True while the file is still to be opened on first use. writeLine clears it before
        /// opening.
        /// </summary>
        private          bool           tryCreateFile;
        private          System.IO.StreamWriter sw;

        private readonly bool addTimestamp;
        private readonly bool append;

        /// <summary>
        /// Short form: timestamps on, file opened immediately in append mode, no start message.
        /// </summary>
        public FileLogWriter(string filePath, LogLevel logLevel = LogLevel.Trace) : this(filePath, true, true, true, null, logLevel)
        {
        }

        public FileLogWriter(string filePath, bool addTimestamp, bool createImmediately, bool append, string startMessage, LogLevel logLevel = LogLevel.Trace)
        {
            this.logLevel       = logLevel;
            this.filePath       = filePath;
            this.addTimestamp   = addTimestamp;
            this.append         = append;
            this.startMessage   = startMessage;

            // When the file is opened here, any failure from createFile leaves the constructor.
            // Otherwise opening waits until the first line is written.
            if (createImmediately)
            {
                createFile();
            }
            else
                tryCreateFile = true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel >= this.logLevel)
            {
                string msg = formatter(state, exception);
                // A null timestamp makes GetExceptionDescription leave out the time prefix.
                var    ts  = addTimestamp ? (DateTime?)DateTime.Now : null;
                lock (lockObject)
                {
                    var msg2 = GlobalLog.GetExceptionDescription(sb, logLevel, exception, msg, ts);
                    writeLine(msg2);
                }
            }
        }

        public void
        Log(string message)
        {
            UnstructedLoggerExtensions.LogInformation(this, message);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel >= this.logLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        private void
        createFile()
        {
            FileHelpers.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            // AutoFlush writes each line through at once, so the file holds every entry written so
            // far. With append false, an existing file is truncated.
            sw = new System.IO.StreamWriter(filePath, append) { AutoFlush = true };
            // The start message is followed by a blank line that separates it from the entries.
            if (!string.IsNullOrEmpty(startMessage))
            {
                sw.WriteLine(startMessage);
                sw.WriteLine();
            }
        }

        private void
        writeLine(string msg)
        {
            if (this.tryCreateFile)
            {
                // The flag is cleared before createFile runs, so a failed open is not tried again
                // on later lines.
                this.tryCreateFile = false;
                createFile();
            }

            sw?.WriteLine(msg);
        }

        public void
        Dispose()
        {
             // Takes the same lock as Log, so the writer is not closed in the middle of a line. sw
             // is set to null, so a second Dispose does nothing.
             lock (this.lockObject)
             {
                  if (sw != null)
                  {
                      sw.Close();
                      sw.Dispose();
                      sw = null;
                  }
             }
        }
    }
}
