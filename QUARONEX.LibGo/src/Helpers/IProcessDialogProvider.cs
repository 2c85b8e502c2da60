/*
 * Declares creating a process dialog for a ProcessInfo, with log levels that govern end and
 * immediate messages. The call hands back a disposer, a progress bar creator, a UI logger and a
 * log filter. HideProcessDialog returns a disposable handle.
 */
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers;

public interface IProcessDialogProvider
{
    void CreateProcessDialog(ProcessInfo processInfo, bool allowProgressBars,
        LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel,
        out IDisposable dialogDisposer, out IProgressBarCreator progressBarCreator, out ILogger uiLogger, out LogLevel uiLogFilter);

    IDisposable HideProcessDialog();
}
