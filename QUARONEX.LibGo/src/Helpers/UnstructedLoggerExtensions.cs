/*
 * Adds Trace to Error overloads to ILogger that take a ready message, an exception, or both; all
 * of them pass through one private method, which logs the text without template parsing.
 */
using System;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Logs a plain message, without message-template parsing (braces in the text are kept as they
/// are), and an exception without a message.
/// </summary>
public static class UnstructedLoggerExtensions
{
    /// <summary>
    /// The message itself is the state and the formatter returns it, or an empty string when it is
    /// null, so no template properties reach the providers; the event id is the default.
    /// </summary>
    private static void log(ILogger logger, LogLevel level, Exception? exception, string? message)
    {
        logger.Log(level, default, message, exception, static (s, e) => s ?? string.Empty);
    }

    public static void LogTrace(this ILogger logger, string? message) => log(logger, LogLevel.Trace, null, message);
    /// <summary>
    /// Exception-only overloads pass a null message, so the formatted text is empty and the
    /// exception carries the entry.
    /// </summary>
    public static void LogTrace(this ILogger logger, Exception? exception) => log(logger, LogLevel.Trace, exception, null);
    /// <summary>
    /// The argument order matches the library's own overloads: exception first, then message.
    /// </summary>
    public static void LogTrace(this ILogger logger, Exception? exception, string? message) => log(logger, LogLevel.Trace, exception, message);

    public static void LogDebug(this ILogger logger, string? message) => log(logger, LogLevel.Debug, null, message);
    public static void LogDebug(this ILogger logger, Exception? exception) => log(logger, LogLevel.Debug, exception, null);
    public static void LogDebug(this ILogger logger, Exception? exception, string? message) => log(logger, LogLevel.Debug, exception, message);

    public static void LogInformation(this ILogger logger, string? message) => log(logger, LogLevel.Information, null, message);
    public static void LogInformation(this ILogger logger, Exception? exception) => log(logger, LogLevel.Information, exception, null);
    public static void LogInformation(this ILogger logger, Exception? exception, string? message) => log(logger, LogLevel.Information, exception, message);

    public static void LogWarning(this ILogger logger, string? message) => log(logger, LogLevel.Warning, null, message);
    public static void LogWarning(this ILogger logger, Exception? exception) => log(logger, LogLevel.Warning, exception, null);
    public static void LogWarning(this ILogger logger, Exception? exception, string? message) => log(logger, LogLevel.Warning, exception, message);

    /// <summary>
    /// The Error overloads follow the same three shapes; no Critical level is offered here.
    /// </summary>
    public static void LogError(this ILogger logger, string? message) => log(logger, LogLevel.Error, null, message);
    public static void LogError(this ILogger logger, Exception? exception) => log(logger, LogLevel.Error, exception, null);
    public static void LogError(this ILogger logger, Exception? exception, string? message) => log(logger, LogLevel.Error, exception, message);
}
