/*
 * Converts between the application's LogFilter values and LogLevel, and offers named LogLevel
 * constants with comparison and localisation helpers. It also defines LoggingStackTrace, an
 * exception whose stack trace is the position of the code that created it.
 */
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    public static class LogFilterConverter
    {
        /// <summary>
        /// Several filters share Information, so a round trip can change the value:
        /// MessagesAndErrors maps to Information and back to Info. Unknown values fall back to
        /// Information.
        /// </summary>
        public static LogLevel ToLogLevel(LogFilter val)
        {
            switch (val)
            {
            case LogFilter.Nothing:              return LogLevel.None;
            case LogFilter.Critical:             return LogLevel.Critical;
            case LogFilter.Errors:               return LogLevel.Error;
            case LogFilter.Problems:             return LogLevel.Warning;
            case LogFilter.MessagesAndErrors:    return LogLevel.Information;
            case LogFilter.MessagesAndProblems:  return LogLevel.Information;
            case LogFilter.Info:                 return LogLevel.Information;
            case LogFilter.Debug:                return LogLevel.Debug;
            case LogFilter.Trace:                return LogLevel.Trace;
            default:                             return LogLevel.Information;
            }
        }

        public static LogFilter FromLogLevel(LogLevel val)
        {
            switch (val)
            {
            case LogLevel.None:        return LogFilter.Nothing;
            case LogLevel.Critical:    return LogFilter.Critical;
            case LogLevel.Error:       return LogFilter.Errors;
            case LogLevel.Warning:     return LogFilter.Problems;
            case LogLevel.Information: return LogFilter.Info;
            case LogLevel.Debug:       return LogFilter.Debug;
            case LogLevel.Trace:       return LogFilter.Trace;
            default:                   return LogFilter.Info;
            }
        }
    }

    public static class Logging
    {
        /// <summary>
        /// Below Trace, which is 0, so Unset compares lower than every defined level.
        /// </summary>
        public const LogLevel Unset       = (LogLevel)(-1);
        public const LogLevel Everything  = LogLevel.Trace;
        public const LogLevel Nothing     = LogLevel.None;
        public const LogLevel Information = LogLevel.Information;
        public const LogLevel Problems    = LogLevel.Warning;
        public const LogLevel Errors      = LogLevel.Error;

        /// <summary>
        /// Returns the more severe level; for example, Warning and Error give Error. GetLower
        /// returns the less severe one.
        /// </summary>
        public static LogLevel
        GetHigher(this LogLevel level1, LogLevel level2)
        {
            return level1 <= level2 ? level2 : level1;
        }

        public static LogLevel
        GetLower(LogLevel level1, LogLevel level2)
        {
            return level1 >= level2 ? level2 : level1;
        }

        public static string
        GetLocalized(this LogLevel level)
        {
            // Only Warning and Error come from resources; other levels use the enum name.
            switch (level)
            {
            case LogLevel.Warning: return ResLibGoStrings.Warning;
            case LogLevel.Error:   return ResLibGoStrings.Error;
            default:               return level.ToString();
            }
        }
    }

    public class LoggingStackTrace : Exception
    {
        readonly string stackTrace;

        /// <summary>
        /// NoInlining keeps this method as a frame of its own, so skipping one frame with
        /// StackTrace(1, true) starts the trace at the caller. The true argument requests file and
        /// line data when symbols exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LoggingStackTrace
        Create()
        {
            // The single-space message trims to nothing in GetExceptionDescription, so the entry
            // shows only the type and the stack.
            return new LoggingStackTrace(new System.Diagnostics.StackTrace(1, true).ToString(), " ");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LoggingStackTrace
        Create(Exception exc)
        {
            return new LoggingStackTrace(new System.Diagnostics.StackTrace(1, true).ToString(), " ", exc);
        }

        private
        LoggingStackTrace(string stackTrace, string message) : base(message)
        {
            this.stackTrace = stackTrace;
        }

        private
        LoggingStackTrace(string stackTrace, string message, Exception innerException) : base(message, innerException)
        {
            this.stackTrace = stackTrace;
        }

        /// <summary>
        /// Returns the captured trace, so even an exception that is never thrown reports a stack.
        /// </summary>
        public override string
        StackTrace => stackTrace;
    }
}
