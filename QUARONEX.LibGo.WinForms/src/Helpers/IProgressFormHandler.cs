using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Receives the changes of the progress bars a progress dialog shows, and the cancel request of
/// its form.
/// </summary>
public interface IProgressFormHandler
{
    void ProgressChanged(IProgressBar progressBar);
    void StatusChanged(IProgressBar progressBar);
    void ProgressStyleChanged(IProgressBar progressBar);
    void ProgressBarDisposed(IProgressBar progressBar);
    void Cancel();
}
