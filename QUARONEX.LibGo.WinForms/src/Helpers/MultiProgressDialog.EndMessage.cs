using QUARONEX.LibGo.Helpers;

using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed partial class MultiProgressDialog
{
    /// <summary>
    /// Messages at or above the end-message level are collected for the end message; those at or
    /// above the immediate level go to the shared form's log through the provider.
    /// </summary>
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (logLevel == LogLevel.None)
            return;
        var message = formatter(state, exception);
        if (string.IsNullOrEmpty(message))
            message = exception?.Message ?? string.Empty;

        if (logLevel >= endMessageLogLevel)
        {
            endMessageCollector?.Add(logLevel, message);
        }
        if (logLevel >= immediateLogLevel && !disposed)
        {
            dialogProvider.Log(this, message);
        }
    }

    /// <summary>
    /// Leaves the shared form; when the collected messages reach the end-message condition they
    /// are shown in one message box.
    /// </summary>
    public void Dispose()
    {
        lock (lockObject)
        {
            if (disposed)
                return;
            disposed = true;
        }
        checkUndisposedProgressBars();
        dialogProvider.DialogDisposed(this);
        ProgressDialogEndMessage.Show(endMessageCollector!, endMessageCondition, ProcessInfo.ProcessTitle!);
    }
}
