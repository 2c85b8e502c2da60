using System.Text;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Collects log messages of a running process (thread-safe), so that they can be shown together
/// when the process ends.
/// </summary>
public class LogCollector
{
    private readonly List<(LogLevel Level, string Message)> entries = new List<(LogLevel, string)>();

    public void Add(LogLevel logLevel, string message)
    {
        lock (entries)
        {
            entries.Add((logLevel, message));
        }
    }

    /// <summary>
    /// The highest level collected, <see cref="LogLevel.None"/> when nothing was.
    /// </summary>
    public LogLevel MaxLogLevel
    {
        get
        {
            lock (entries)
            {
                return entries.Count == 0 ? LogLevel.None : entries.Max(e => e.Level);
            }
        }
    }

    /// <summary>
    /// The collected messages, one a line, in the order they came.
    /// </summary>
    public string GetText()
    {
        lock (entries)
        {
            var sb = new StringBuilder();
            foreach (var entry in entries)
                sb.AppendLine(entry.Message);
            return sb.ToString();
        }
    }
}
