/*
 * Collects import errors as text and later writes them to the global log or hands them back to the
 * caller. Callers push context objects before importing nested parts and pop them afterwards, and
 * every logged entry is prefixed with the current stack of contexts. The three report methods
 * clear the collected text after reading it, so each batch of errors is reported once.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Xml;

public sealed class ImportErrorLogger : IDisposable
{
    /// <summary>
    /// A stack of context objects; a null entry writes as empty text.
    /// </summary>
    private readonly List<object?> descriptions;
    private readonly StringWriter sw;

    public ImportErrorLogger()
    {
        descriptions = new List<object?>(1);
        sw = new StringWriter();
    }

    public void PushDescription(object? obj)
    {
        descriptions.Add(obj);
    }

    public void PopDescription()
    {
        // Popping when nothing has been pushed does nothing.
        if (descriptions.Count > 0)
        {
            descriptions.RemoveAt(descriptions.Count - 1);
        }
    }

    private void logDescription()
    {
        // Writes the stack as a prefix: after pushing City and then 3, an entry starts with
        // "[City, 3] ".
        if (descriptions.Count > 0)
        {
            sw.Write("[");
            sw.Write(descriptions[0]);
            for (int i = 1; i < descriptions.Count; i++)
            {
                sw.Write(", ");
                sw.Write(descriptions[i]);
            }
            sw.Write("] ");
        }
    }

    public void LogException(Exception exc, string msg)
    {
        logDescription();
        sw.Write(msg);
        sw.Write(" ");
        AddExceptions(exc);
    }

    public void LogException(Exception exc)
    {
        logDescription();
        AddExceptions(exc);
    }

    /// <summary>
    /// Writes one line per exception, following InnerException down the whole chain.
    /// </summary>
    private void AddExceptions(Exception exc)
    {
        sw.WriteLine(exc.GetType() + ": " + exc.Message);
        for (var next = exc.InnerException; next != null; next = next.InnerException)
        {
            sw.WriteLine(next.GetType() + ": " + next.Message);
        }
    }

    public void LogError(string message)
    {
        logDescription();
        sw.WriteLine(message);
    }

    /// <summary>
    /// Returns null and logs nothing when no text was collected. A null or empty message falls back
    /// to the standard import-errors header. The context stack is not cleared.
    /// </summary>
    public string? GlobalLogErrorIfAny(string? message = null)
    {
        var error = sw.ToString();
        if (!string.IsNullOrEmpty(error))
        {
            var fulltext = (string.IsNullOrEmpty(message) ? ResLibGoStrings.Message_Import_Errors : message) + Environment.NewLine + error;
            GlobalLog.LogError(LoggingStackTrace.Create(), fulltext);
            sw.GetStringBuilder().Clear();
            return fulltext;
        }
        return null;
    }

    public string? GlobalLogWarningIfAny()
    {
        var error = sw.ToString();
        if (!string.IsNullOrEmpty(error))
        {
            var fulltext = ResLibGoStrings.Message_Import_Errors + Environment.NewLine + error;
            GlobalLog.LogWarning(LoggingStackTrace.Create(), fulltext);
            sw.GetStringBuilder().Clear();
            return fulltext;
        }
        return null;
    }

    /// <summary>
    /// Builds the same text as the log methods but only returns it, without writing to the global
    /// log.
    /// </summary>
    public string? GetLogAndClear()
    {
        var error = sw.ToString();
        if (!string.IsNullOrEmpty(error))
        {
            var fulltext = ResLibGoStrings.Message_Import_Errors + Environment.NewLine + error;
            sw.GetStringBuilder().Clear();
            return fulltext;
        }
        return null;
    }

    public override string ToString()
    {
        return sw.ToString();
    }

    public void Dispose()
    {
        sw.Dispose();
    }
}
