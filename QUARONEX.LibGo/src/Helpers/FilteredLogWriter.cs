/*
 * Wraps another ILogger and drops entries below a minimum level before they reach it, while scopes
 * pass straight through to the wrapped logger.
 */
using System;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Passes on only entries at or above the given level.
    /// </summary>
    public class FilteredLogWriter : ILogger
    {
        private readonly ILogger logger;
        private readonly LogLevel logFilter;

        public FilteredLogWriter(ILogger logger, LogLevel logFilter)
        {
            this.logger = logger;
            this.logFilter = logFilter;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // LogLevel values rise from Trace to Critical, so with a Warning filter an Information
            // entry is dropped and an Error entry is passed on.
            if (logLevel >= logFilter)
                logger.Log(logLevel, eventId, state, exception, formatter);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // The wrapped logger is asked as well, so a caller checking first can skip formatting
            // when either side would drop the entry.
            return logLevel >= logFilter && logger.IsEnabled(logLevel);
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return logger.BeginScope(state);
        }
    }
}
