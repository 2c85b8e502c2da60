using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed partial class MultiProgressDialogProvider
{
    /// <summary>
    /// Title of the shared form (the latest running process) and state of its cancel button:
    /// enabled while any process allows cancelling, shown as cancelling once all of those were
    /// cancelled.
    /// Called under the lock.
    /// </summary>
    private void getTextAndCancelButton(out string status, out bool cancelVisible, out bool cancelRequested)
    {
        status = string.Empty;
        cancelVisible = false;
        cancelRequested = false;
        bool allCanceled = true;
        foreach (var dialog in currentProcessDialogs)
        {
            if (!string.IsNullOrEmpty(dialog.ProcessInfo.ProcessTitle))
                status = dialog.ProcessInfo.ProcessTitle;
            if (dialog.ProcessInfo.AllowCancel)
            {
                cancelVisible = true;
                allCanceled &= dialog.ProcessInfo.Canceled;
            }
        }
        cancelRequested = cancelVisible && allCanceled;
        cancelVisible &= !allCanceled;
    }

    /// <summary>The form's cancel button was clicked: every running process is cancelled.</summary>
    public void Cancel()
    {
        lock (lockObject)
        {
            foreach (var dialog in currentProcessDialogs)
            {
                dialog.ProcessInfo.SetCanceled();
            }
        }
        progressForm!.BeginInvoke(updateTextAndCancelButton);
    }
}
