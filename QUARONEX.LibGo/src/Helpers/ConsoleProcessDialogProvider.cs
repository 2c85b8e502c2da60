/*
 * Two providers that create no dialog and no progress bars. The console provider sends UI logging
 * to one shared console writer at Debug level and filters it by the immediate log level. The dummy
 * provider gives no logger and the None filter. Both return null from HideProcessDialog, so
 * callers must handle a null disposer.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using static System.Math;

namespace QUARONEX.LibGo.Helpers
{
    public class ConsoleProcessDialogProvider : IProcessDialogProvider
    {
        /// <summary>
        /// One writer per provider instance is reused by every dialog it creates.
        /// </summary>
        readonly ConsoleLogWriter cachedImmediateLogWriter = new ConsoleLogWriter(LogLevel.Debug);

        public void CreateProcessDialog(ProcessInfo processInfo, bool allowProgressBars, LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel, out IDisposable dialogDisposer, out IProgressBarCreator progressBarCreator, out ILogger uiLogger, out LogLevel uiLogFilter)
        {
            dialogDisposer = null;
            progressBarCreator = null;
            uiLogger = cachedImmediateLogWriter;
            // The caller's immediate log level, not the writer's Debug level, decides what gets
            // shown.
            uiLogFilter = immediateLogLevel;
        }

        public IDisposable HideProcessDialog()
        {
            return null;
        }
    }

    /// <summary>
    /// Does nothing
    /// </summary>
    public class DummyProcessDialogProvider : IProcessDialogProvider
    {
        public void CreateProcessDialog(ProcessInfo processInfo, bool allowProgressBars, LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel, out IDisposable dialogDisposer, out IProgressBarCreator progressBarCreator, out ILogger uiLogger, out LogLevel uiLogFilter)
        {
            dialogDisposer = null;
            progressBarCreator = null;
            uiLogger = null;
            // Pairs the null logger with LogLevel.None.
            uiLogFilter = LogLevel.None;
        }

        public IDisposable HideProcessDialog()
        {
            return null;
        }
    }
}
