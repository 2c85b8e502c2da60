using QUARONEX.LibGo.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Lightweight, copyable handle over an immutable ProcessInfoData. The default value (data null) is
/// valid and logs to the global UI logger at Warning and the global background logger at Trace,
/// with no cancellation and no dialog.
/// </summary>
public readonly struct ProcessInfo : ILogger
{
    /// <summary>
    /// Never assigned, so it is the default value with null data: no dialog, no cancellation,
    /// global loggers only.
    /// </summary>
    public static readonly ProcessInfo NoDialog;

    /// <summary>
    /// How long to wait before creating a progress bar or replacing log messages with <see cref="IProcessDialogProvider.Progress"/>.
    /// </summary>
    public const int ProgressBarDelay = 200;
    
    /// <summary>
    /// How long to wait before creating a dummy progress bar or replacing log messages with <see cref="IProcessDialogProvider.Progress"/>.
    /// </summary>
    public const int DummyProgressBarDelay = 100;

    /// <summary>
    /// Defines when to show the process dialog and logging output when <see cref="Create(out ProcessInfo, string, CancellationValue?, ILogger?, ILogger?, LogLevel, IProcessDialogProvider?)"/>.
    /// This basically means no progress bars and the log output is only shown when warnings or errors have occurred. No UI thread blocking (UI/details) occurs.
    /// </summary>
    public const LogLevel DefaultEndMessageLogLevel = LogLevel.Warning;
    
    /// <summary>
    /// Defines when to show the process dialog and logging output when <see cref="Create(out ProcessInfo, string, CancellationValue?, ILogger?, ILogger?, LogLevel, IProcessDialogProvider?)"/>.
    /// This basically means no progress bars and the log output is only shown when warnings or errors have occurred. No UI thread blocking (UI/details) occurs.
    /// </summary>
    public const LogLevel DefaultEndMessageCondition = LogLevel.Warning;
    
    /// <summary>
    /// Defines when to show the process dialog and logging output when <see cref="Create(out ProcessInfo, string, CancellationValue?, ILogger?, ILogger?, LogLevel, IProcessDialogProvider?)"/>.
    /// This basically means no progress bars and the log output is only shown when warnings or errors have occurred. No UI thread blocking (UI/details) occurs.
    /// </summary>
    public const LogLevel DefaultImmediateLogLevel = LogLevel.None;

    /// <summary>
    /// UI filter used whenever there is no data, and by the builders that start from a default
    /// ProcessInfo.
    /// </summary>
    public const LogLevel GlobalUiLogFilter = LogLevel.Warning;
    public const LogLevel DefaultBgLogFilter = LogLevel.Trace;

    /// <summary>
    /// Default IProcessDialogProvider, used when none is passed to Create.
    /// </summary>
    static IProcessDialogProvider? dialogProvider;

    #region Creation ####################################################################################################

    /// <summary>
    /// Null for the default struct; every member must handle null and fall back to the global
    /// loggers and defaults.
    /// </summary>
    readonly ProcessInfoData? data;

    /// <summary>
    /// A fresh instance on every access: one worker thread, no title, no progress bars, no
    /// cancellation and no extra writer.
    /// </summary>
    public static ProcessInfo WorkerThread =>
        new ProcessInfo(
            new ProcessInfoData(null, CancellationValue.NotAllowed, 1, null, 
                GlobalLog.UiLogger, GlobalUiLogFilter,
                GlobalLog.BgLogger, DefaultBgLogFilter,
                null, LogLevel.None));
    
    /// <summary>
    /// Removes the default <see cref="IProcessDialogProvider"/>.
    /// </summary>
    public static void DisableDialogProvider() => dialogProvider = null;
    
    /// <summary>
    /// If called, e.g. by loading a library that provides an <see cref="IProcessDialogProvider"/>, then <see cref="ProcessInfo"/> can "update", i.e. show a dialog and provide synchronous event message dispatching
    /// without breaking dependencies between libraries or forming them.
    /// </summary>
    public static void SetDialogProvider(IProcessDialogProvider _provider) => dialogProvider = _provider;

    /// <summary>
    /// Safely creates a <see cref="ProcessInfo"/> using the given parameters. Details
    /// on the parameters and returned IDisposable are given at the other <see cref="Create(out ProcessInfo, string, CancellationValue?, ILogger?, ILogger?, LogLevel, IProcessDialogProvider?)"/> overload.
    /// </summary>
    [Localizable(true)]
    public static IDisposable Create(out ProcessInfo processInfo, string mainTitle, CancellationValue? cancellation = null,
        ILogger? logWriter = null, ILogger? ovBgLogger = null, LogLevel bgLogFilter = DefaultBgLogFilter, IProcessDialogProvider? provider = null)
        => Create(out processInfo, mainTitle, cancellation, logWriter, DefaultEndMessageLogLevel, DefaultEndMessageCondition,
            DefaultImmediateLogLevel, bgLogFilter, ovBgLogger, 0, provider);
    
    /// <summary>
    /// Safely creates a <see cref="ProcessInfo"/> using the given parameters. Details
    /// on the parameters and returned IDisposable are given at the other <see cref="Create(out ProcessInfo, string, CancellationValue?, ILogger?, ILogger?, LogLevel, IProcessDialogProvider?)"/> overload.
    /// </summary>
    [Localizable(true)]
    public static IDisposable Create(out ProcessInfo processInfo, string mainTitle, CancellationValue? cancellation,
        ILogger? logWriter, LogLevel uiLogLevel, ILogger? ovBgLogger = null, LogLevel bgLogFilter = DefaultBgLogFilter,
        IProcessDialogProvider? provider = null)
        => Create(out processInfo, mainTitle, cancellation, logWriter, uiLogLevel, uiLogLevel, uiLogLevel,
            bgLogFilter, ovBgLogger, 0, provider);
    
    /// <summary>
    /// Creates a <see cref="ProcessInfo"/> .
    /// If a dialog provider has been set or passed, it is asked to create the process dialog (and progress bar).
    /// </summary>
    /// <param name="processInfo">Created ProcessInfo. Is always valid, even when there is no dialog provider.</param>
    /// <param name="mainTitle">The title to show on the Progress bar. Its closing can be triggered by calling Dispose on the IDisposable return value.</param>
    /// <param name="cancellation">Cancellation value. Will be not be allowed, if null</param>
    /// <param name="logWriter">Additional logger (e.g. to file)</param>
    /// <param name="endMessageLogLevel">Condition at which the dialog will stay after disposing and log messages are kept at least until then. <see cref="ILogger.IsEnabled"/> will be set to true if the condition is fulfilled.</param>
    /// <param name="endMessageCondition">The logging level at/above which the dialog will stay after disposing and log messages are kept at least until then.</param>
    /// <param name="immediateLogLevel">Messages of this level and above replace messages shown in the dialog.</param>
    /// <param name="ovBgLogger"></param>
    /// <param name="bgLogFilter"></param>
    /// <param name="workerThreadCount">Number of parallel threads suggested for this process</param>
    /// <param name="provider">Specified <see cref="IProcessDialogProvider"/>.</param>
    /// <returns>When Disposed, either the progress bar will close or the application will shut down.</returns>
    [Localizable(true)]
    public static IDisposable Create(out ProcessInfo processInfo, string mainTitle, CancellationValue? cancellation, 
        ILogger? logWriter, LogLevel endMessageLogLevel, LogLevel endMessageCondition, LogLevel immediateLogLevel, 
        LogLevel bgLogFilter = DefaultBgLogFilter, ILogger? ovBgLogger = null, int workerThreadCount = 0, 
        IProcessDialogProvider? provider = null)
    {
        // A provider passed in wins over the static default; if both are null no dialog is created
        // and the UI logger ends up null.
        var dialogProvider_ = provider ?? dialogProvider;
        // Progress bars are always allowed here and the extra writer is never filtered (Trace);
        // the dialog provider supplies the UI logger and its filter.
        var _data = new ProcessInfoData(mainTitle, cancellation ?? CancellationValue.NotAllowed, workerThreadCount,
                dialogProvider_, true, endMessageCondition, endMessageLogLevel, immediateLogLevel, 
                ovBgLogger ?? GlobalLog.BgLogger, bgLogFilter, logWriter, LogLevel.Trace, out var dispose);
        processInfo = new ProcessInfo(_data);
        return dispose;
    }

    /// <summary>
    /// Returns null when no default provider is set; it does not consult a provider passed to
    /// Create.
    /// </summary>
    public static IDisposable? HideProcessDialog() => dialogProvider?.HideProcessDialog();

    #endregion
    #region Properties ###################################################################################################

    public CancellationValue Cancellation => data?.Cancellation ?? CancellationValue.NotAllowed;

    /// <summary>
    /// WorkerThreadCount is never below 1 when the application default is positive, so
    /// MaxDegreeOfParallelism stays valid; zero or negative stored counts fall back to that
    /// default.
    /// </summary>
    public ParallelOptions CreateParallelOptions() => new ParallelOptions
        {
            CancellationToken = Cancellation.Token,
            MaxDegreeOfParallelism = WorkerThreadCount,
        };

    /// <summary>Convenience shortcut for Cancellation.Canceled.</summary>
    public bool Canceled => data?.Cancellation.Canceled ?? false;

    /// <summary>Convenience shortcut for Cancellation.AllowCancel.</summary>
    public bool AllowCancel => data?.Cancellation.AllowCancel ?? false;

    /// <summary>Convenience shortcut for Cancellation.CanBeCanceled.</summary>
    public bool CanBeCanceled => data?.Cancellation.CanBeCanceled ?? false;
    
    public string? ProcessTitle => data?.ProcessTitle;

    public int WorkerThreadCount
    {
        get
        {
            var result = 0;
            if (data != null) result = data.WorkerThreadCount;
            // A zero or negative stored count means "use the application default", e.g. Create
            // with workerThreadCount 0 yields ApplicationInfo.WorkerThreadCount.
            if (result <= 0) result = ApplicationInfo.WorkerThreadCount;
            return result;
        }
    }

    /// <summary>
    /// Use for animation etc. only, progress is set automatically by ForEachAsyncConcurrency
    /// </summary>
    public IProgressBarCreator? Pbc => data?.ProgressBarCreator;
    
    #endregion
    #region Methods ######################################################################################################

    public void SetCanceled() => data?.Cancellation.SetCanceled();

    ProcessInfo(ProcessInfoData data) => this.data = data;

    /// <summary>
    /// Change log filter - you can only increase the log level.
    /// </summary>
    public ProcessInfo FilteredLog(LogLevel uiLogFilter = LogLevel.Trace, LogLevel bgLogFilter = LogLevel.Trace,
        LogLevel logWriterLogFilter = LogLevel.Trace)
    {
        var _data = data;
        if (_data != null)
        {
            // Only raises filters: GetHigher keeps the stricter level, so asking for Debug on a
            // Warning filter leaves Warning. If nothing would rise, the same instance is returned.
            if (uiLogFilter > _data.UiLogFilter || bgLogFilter > _data.BgLogFilter ||
                logWriterLogFilter > _data.LogWriterLogFilter)
            {
                return new ProcessInfo(new ProcessInfoData(
                    _data.ProcessTitle, _data.Cancellation, _data.WorkerThreadCount, _data.ProgressBarCreator,
                    _data.UiLogger, _data.UiLogFilter.GetHigher(uiLogFilter),
                    _data.BgLogger, _data.BgLogFilter.GetHigher(bgLogFilter),
                    _data.LogWriter, _data.LogWriterLogFilter.GetHigher(logWriterLogFilter)));
            }
        }
        else
            if (uiLogFilter > LogLevel.Warning || bgLogFilter > DefaultBgLogFilter)
                return new ProcessInfo(new ProcessInfoData(null, CancellationValue.NotAllowed, 0, null,
                    GlobalLog.UiLogger, LogLevel.Warning.GetHigher(uiLogFilter),
                    GlobalLog.BgLogger, DefaultBgLogFilter.GetHigher(bgLogFilter),
                    null, LogLevel.None));

        return this;
    }
    public ProcessInfo WithLogger(ILogger? logWriter)
    {
        if (logWriter != null)
        {
            var _data = data;
            if (_data !=  null)
            {
                // The new writer is logged unfiltered while the old one keeps its own filter by
                // wrapping it, so the merged writer can use Trace as its filter.
                var mergedLogWriter = _data.LogWriter != null ? new MultiLogWriter(logWriter, _data.LogWriterLogFilter != LogLevel.Trace ? new FilteredLogWriter(_data.LogWriter, _data.LogWriterLogFilter) : _data.LogWriter) : logWriter;
                return new ProcessInfo(new ProcessInfoData(_data.ProcessTitle, _data.Cancellation, _data.WorkerThreadCount,
                    _data.ProgressBarCreator, 
                    _data.UiLogger, _data.UiLogFilter, _data.BgLogger, _data.BgLogFilter,
                    mergedLogWriter, LogLevel.Trace));
            }

            // Starting from the default handle: global loggers at the usual filters, plus the
            // given writer unfiltered.
            return new ProcessInfo(new ProcessInfoData(null, CancellationValue.NotAllowed, 0, null,
                GlobalLog.UiLogger, LogLevel.Warning, GlobalLog.BgLogger, DefaultBgLogFilter,
                logWriter, LogLevel.Trace));
        }

        return this;
    }

    public ProcessInfo ReplacedBgLogger(ILogger bgLogger)
    {
        var _data = data;
        if (_data != null)
        {
            // A disabled background channel (None) stays disabled, and the same logger gives back
            // the same instance.
            if (_data.BgLogFilter < LogLevel.None && !ReferenceEquals(_data.BgLogger, bgLogger))
            {
                return new ProcessInfo(new ProcessInfoData(_data.ProcessTitle, _data.Cancellation, _data.WorkerThreadCount,
                    _data.ProgressBarCreator, _data.UiLogger, _data.UiLogFilter, bgLogger, _data.BgLogFilter,
                    _data.LogWriter, _data.LogWriterLogFilter));
            }

            return this;
        }

        // Without data the comparison is against the global UI logger, not the global background
        // logger.
        if (!ReferenceEquals(bgLogger, GlobalLog.UiLogger))
            return new ProcessInfo(new ProcessInfoData(null, CancellationValue.NotAllowed, 0, null,
                GlobalLog.UiLogger, LogLevel.Warning, bgLogger, DefaultBgLogFilter,
                null, LogLevel.None));
        return this;
    }
    
    public ProcessInfo NoProgressBars()
    {
        var _data = data;
        if (_data != null)
        {
            if (_data.ProgressBarCreator != null)
            {
                return new ProcessInfo(new ProcessInfoData(_data.ProcessTitle, _data.Cancellation, _data.WorkerThreadCount, 
                    null, _data.UiLogger, _data.UiLogFilter, _data.BgLogger, _data.BgLogFilter,
                    _data.LogWriter, _data.LogWriterLogFilter));
            }
        }

        return this;
    }

    /// <summary>
    /// Sets <see cref="WorkerThreadCount"/> to 1 and removes the progress bars.
    /// </summary>
    public ProcessInfo ForWorker()
    {
        var _data = data;
        if (_data != null)
        {
            // Avoids allocating when the handle is already single-threaded without progress bars.
            if (_data.WorkerThreadCount != 1 || _data.ProgressBarCreator != null)
            {
                return new ProcessInfo(new ProcessInfoData(_data.ProcessTitle, _data.Cancellation, 1, 
                    null, _data.UiLogger, _data.UiLogFilter, _data.BgLogger, _data.BgLogFilter,
                    _data.LogWriter, _data.LogWriterLogFilter));
            }
        }
        else
            return new ProcessInfo(new ProcessInfoData(null, CancellationValue.NotAllowed, 1, null,
                GlobalLog.UiLogger, LogLevel.Warning, GlobalLog.BgLogger, DefaultBgLogFilter,
                null, LogLevel.None));

        return this;
    }

    public ProcessInfo WithWorkerThreadCount(int workerThreadCount)
    {
        var _data = data;
        if (_data != null)
        {
            if (_data.WorkerThreadCount != workerThreadCount)
            {
                return new ProcessInfo(new ProcessInfoData(_data.ProcessTitle, _data.Cancellation,
                    workerThreadCount, _data.ProgressBarCreator, 
                    _data.UiLogger, _data.UiLogFilter, _data.BgLogger, _data.BgLogFilter,
                    _data.LogWriter, _data.LogWriterLogFilter));
            }
        }
        else
        if (workerThreadCount != 0)
            return new ProcessInfo(new ProcessInfoData(null, CancellationValue.NotAllowed, workerThreadCount, null,
                GlobalLog.UiLogger, LogLevel.Warning, GlobalLog.BgLogger, DefaultBgLogFilter,
                null, LogLevel.None));

        return this;
    }

    public ProcessInfo WithNoCancellation()
    {
        var _data = data;
        if (_data != null)
        {
            // Also true only while the cancellation allows it, so an already non-cancellable
            // handle is returned unchanged.
            if (AllowCancel)
            {
                return new ProcessInfo(new ProcessInfoData(_data.ProcessTitle, CancellationValue.NotAllowed, _data.WorkerThreadCount, 
                    _data.ProgressBarCreator, _data.UiLogger, _data.UiLogFilter, _data.BgLogger, _data.BgLogFilter,
                    _data.LogWriter, _data.LogWriterLogFilter));
            }
        }
        return this;
    }
    
    public void ThrowIfCancellationRequested()
    {
        // Throws without a token; callers needing token-linked exceptions should use
        // Cancellation.Token.
        if (Canceled) throw new OperationCanceledException();
    }
    
    #endregion
    #region Logging #####################################################################################################

    public void LogInfo(string message) => this.LogInformation(message);
    public void LogInfo(Exception exc) => this.LogInformation(exc);
    public void LogInfo(Exception exc, string message) => this.LogInformation(exc, message);

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state,
        Exception? exception, Func<TState, Exception?, string> formatter)
    {
        var _data = data;
        if (_data != null)
        {
            // Each channel filters on its own. Clean guarantees a logger is non-null whenever its
            // filter is below None, so these calls never dereference a missing logger.
            if (logLevel >= _data.BgLogFilter)
                _data.BgLogger.Log(logLevel, eventId, state, exception, formatter);
            if (logLevel >= _data.LogWriterLogFilter)
                _data.LogWriter.Log(logLevel, eventId, state, exception, formatter);
            if (logLevel >= _data.UiLogFilter)
                _data.UiLogger.Log(logLevel, eventId, state, exception, formatter);
        }
        else
        {
            if (logLevel >= DefaultBgLogFilter)
                GlobalLog.BgLogger.Log(logLevel, eventId, state, exception, formatter);
            if (logLevel >= GlobalUiLogFilter)
                GlobalLog.UiLogger.Log(logLevel, eventId, state, exception, formatter);
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        var _data = data;
        if (_data != null)
        {
            if (logLevel >= _data.BgLogFilter && _data.BgLogger.IsEnabled(logLevel)) return true;
            if (logLevel >= _data.LogWriterLogFilter && _data.LogWriter.IsEnabled(logLevel)) return true;
            if (logLevel >= _data.UiLogFilter && _data.UiLogger.IsEnabled(logLevel)) return true;
        }
        else
        {
            if (logLevel >= DefaultBgLogFilter && GlobalLog.BgLogger.IsEnabled(logLevel))
                return true;
            if (logLevel >= GlobalUiLogFilter && GlobalLog.UiLogger.IsEnabled(logLevel))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Combines scopes from every active channel into one disposable; null when no channel is
    /// active.
    /// </summary>
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull
    {
        IDisposable? result = null;
        var _data = data;
        if (_data != null)
        {
            if (_data.BgLogFilter < LogLevel.None) result = result.Create(_data.BgLogger.BeginScope(state));
            if (_data.LogWriterLogFilter < LogLevel.None) result = result.Create(_data.LogWriter.BeginScope(state));
            if (_data.UiLogFilter < LogLevel.None) result = result.Create(_data.UiLogger.BeginScope(state));
        }
        else
        {
            result = result.Create(GlobalLog.BgLogger.BeginScope(state));
            result = result.Create(GlobalLog.UiLogger.BeginScope(state));
        }
        return result;
    }
    
    #endregion
    #region Nested Types ################################################################################################

    /// <summary>
    /// Immutable. Every builder on ProcessInfo makes a new instance instead of changing one, so
    /// handles already handed out keep their settings.
    /// </summary>
    sealed class ProcessInfoData
    {
        public readonly string? ProcessTitle;
        public readonly CancellationValue Cancellation;
        public readonly int WorkerThreadCount;
        public readonly IProgressBarCreator? ProgressBarCreator;
        public readonly ILogger? UiLogger;
        public readonly LogLevel UiLogFilter;
        public readonly ILogger? BgLogger;
        public readonly LogLevel BgLogFilter;
        public readonly ILogger? LogWriter;
        public readonly LogLevel LogWriterLogFilter;

        internal ProcessInfoData(string? processTitle, CancellationValue cancellation, int workerThreadCount,
            IProcessDialogProvider? dialogProvider, bool allowProgressBars,
            LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel,
            ILogger? bgLogger, LogLevel bgLogFilter,
            ILogger? logWriter, LogLevel logWriterLogFilter, 
            out IDisposable? dialogDisposer)
        {
            ProcessTitle = processTitle;
            Cancellation = cancellation;
            WorkerThreadCount = workerThreadCount;
            // The provider receives a ProcessInfo over this half-built object, before the
            // background logger and the extra writer are assigned, and fills in the UI logger
            // fields.
            if (dialogProvider != null)
                dialogProvider.CreateProcessDialog(new ProcessInfo(this),
                    allowProgressBars, endMessageCondition, endMessageLogLevel, immediateLogLevel, 
                    out dialogDisposer, out ProgressBarCreator, out UiLogger, out UiLogFilter);
            else
            {
                dialogDisposer = null;
                ProgressBarCreator = null;
                UiLogger = null;
                UiLogFilter = LogLevel.None;
            }
            BgLogger = bgLogger;
            BgLogFilter = bgLogFilter;
            LogWriter = logWriter;
            LogWriterLogFilter = logWriterLogFilter;
            // Cleaning runs last so a filter handed back by the provider is normalised as well.
            Clean(ref UiLogger, ref UiLogFilter);
            Clean(ref BgLogger, ref BgLogFilter);
            Clean(ref LogWriter, ref LogWriterLogFilter);
        }

        internal ProcessInfoData(string? processTitle, CancellationValue cancellation, int workerThreadCount,
            IProgressBarCreator? progressBarCreator,
            ILogger? uiLogger, LogLevel uiLogFilter, ILogger? bgLogger, LogLevel bgLogFilter,
            ILogger? logWriter, LogLevel logWriterLogFilter)
        {
            ProcessTitle = processTitle;
            Cancellation = cancellation;
            WorkerThreadCount = workerThreadCount;
            ProgressBarCreator = progressBarCreator;
            UiLogger = uiLogger;
            UiLogFilter = uiLogFilter;
            BgLogger = bgLogger;
            BgLogFilter = bgLogFilter;
            LogWriter = logWriter;
            LogWriterLogFilter = logWriterLogFilter;
            Clean(ref UiLogger, ref UiLogFilter);
            Clean(ref BgLogger, ref BgLogFilter);
            Clean(ref LogWriter, ref LogWriterLogFilter);
        }
        
        /// <summary>
        /// Keeps logger and filter consistent: a null or NullLogger logger forces None, and a None
        /// filter drops the logger, so "filter below None" always means "logger present".
        /// </summary>
        static void Clean(ref ILogger? logger, ref LogLevel logFilter)
        {
            if (logger is null || ReferenceEquals(logger, NullLogger.Instance))
            {
                logFilter = LogLevel.None;
            }
            else if (logFilter == LogLevel.None)
                logger = null;
        }
    }

    #endregion
}
