/*
 * A handle for one running process on the shared progress window. It creates progress bars, tracks
 * them in a list under the provider's lock, and forwards every progress, status, style and
 * disposal notice to the provider. It also acts as an ILogger. A level counts as enabled when it
 * reaches either the immediate threshold or the end-message threshold. A LogCollector for end
 * messages exists only when the combined end condition is not None.
 */
using QUARONEX.LibGo.Helpers;

using System.Diagnostics;

using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed partial class MultiProgressDialog : IProgressBarCreator, ILogger, IDisposable, IProgressFormHandler
{
    /// <summary>
    /// Maximum value handed to every WinFormsProgressBar that Create builds.
    /// </summary>
    internal const int MaxProgressBalVal = 300;

    private readonly MultiProgressDialogProvider dialogProvider;
    /// <summary>
    /// The provider's own lock, passed in by CreateProcessDialog, so edits to this list and to the
    /// provider's queues are serialized together.
    /// </summary>
    private readonly object lockObject;

    public readonly ProcessInfo ProcessInfo;

    private readonly LogLevel endMessageCondition;
    private readonly LogLevel endMessageLogLevel;
    private readonly LogLevel immediateLogLevel;

    private readonly LogCollector? endMessageCollector;

    private bool disposed;
    public bool IsDisposed { get { return disposed; } }

    private readonly List<WinFormsProgressBar> progressBars = new List<WinFormsProgressBar>();

    public MultiProgressDialog(ProcessInfo processInfo, MultiProgressDialogProvider dialogProvider, object lockObject,
            LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel)
    {
        this.dialogProvider = dialogProvider;
        this.lockObject = lockObject;

        ProcessInfo = processInfo;
        // The end condition is combined with the end-message level through Logging.GetHigher, and
        // the collector test below uses that result.
        this.endMessageCondition = Logging.GetHigher(endMessageCondition, endMessageLogLevel);
        this.endMessageLogLevel = endMessageLogLevel;
        this.immediateLogLevel = immediateLogLevel;

        // When the combined condition is None, endMessageCollector stays null.
        if (this.endMessageCondition != LogLevel.None)
        {
            endMessageCollector = new LogCollector();
        }
    }

    public IProgressBar Create(string status, ProgressStyle style)
    {
        // The bar is added here and queued at the provider under one lock, so a concurrent
        // ProgressBarDisposed sees both or neither.
        lock (lockObject)
        {
            WinFormsProgressBar progressBar = new WinFormsProgressBar(this, status, style, MaxProgressBalVal, 200);
            progressBars.Add(progressBar);
            // The provider only queues the bar. It appears on the window once its show time has
            // passed or a log line forces it.
            dialogProvider.AddProgressBar(progressBar);
            return progressBar;
        }
    }

    /// <summary>
    /// Calls to this method are dropped at build time unless ENABLE_DEBUG_CHECKS is defined.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void checkUndisposedProgressBars()
    {
        lock (progressBars)
        {
            if (progressBars.Count > 0)
            {
                GlobalLog.LogWarning(LoggingStackTrace.Create(), "MultiProgressDialog still has undisposed ProgressBars.");
            }
        }
    }

    public void ProgressChanged(IProgressBar progressBar)
    {
        dialogProvider.ProgressChanged(progressBar);
    }
    public void StatusChanged(IProgressBar progressBar)
    {
        dialogProvider.StatusChanged(progressBar);
    }
    public void ProgressStyleChanged(IProgressBar progressBar)
    {
        dialogProvider.ProgressStyleChanged(progressBar);
    }
    public void ProgressBarDisposed(IProgressBar progressBar)
    {
        lock (lockObject)
        {
            // Searches from the end and removes only the first reference match. An unknown bar
            // leaves the list unchanged, but the provider is still notified.
            for (int i = progressBars.Count - 1; i >= 0; i--)
            {
                if (progressBars[i] == progressBar)
                {
                    progressBars.RemoveAt(i);
                    break;
                }
            }
            dialogProvider.ProgressBarDisposed(progressBar);
        }
    }
    public void Cancel()
    {
        dialogProvider.Cancel();
    }


    public bool IsEnabled(LogLevel logLevel)
    {
        // Example: with immediate Warning and end Information, Debug returns false and Information
        // returns true.
        return logLevel >= immediateLogLevel || logLevel >= endMessageLogLevel;
    }

    /// <summary>
    /// Scopes are not supported; callers receive null.
    /// </summary>
    public IDisposable? BeginScope<TState>(TState state)
    {
        return null;
    }
}
