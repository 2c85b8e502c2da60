/*
 * Fans logging out to several ILogger instances: Log goes to each in array order, IsEnabled is
 * true when any of them accepts the level, and BeginScope opens a scope on each and chains the
 * handles together.
 */
using System;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Hands every entry to all its loggers; each applies its own level filter.
    /// </summary>
    public class MultiLogWriter : ILogger
    {
        private readonly ILogger[] loggers;

        public MultiLogWriter(params ILogger[] loggers)
        {
            this.loggers = loggers;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            foreach (var logger in loggers)
                logger.Log(logLevel, eventId, state, exception, formatter);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            foreach (var logger in loggers)
                if (logger.IsEnabled(logLevel))
                    return true;
            return false;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            IDisposable result = null;
            // Folds each logger's scope into the running result through DisposeHelper.Create; with
            // no loggers, null is returned.
            foreach (var logger in loggers)
                result = DisposeHelper.Create(result, logger.BeginScope(state));
            return result;
        }
    }
}
