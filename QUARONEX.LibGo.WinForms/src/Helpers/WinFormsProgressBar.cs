/*
 * Holds the state of one progress bar (progress from 0 to 1, status text, style) for a progress
 * form handler and tells that handler about changes once Shown is set. Progress is updated
 * atomically through Interlocked so many threads can report at once, and the handler hears of
 * progress changes only when the integer bar position moves. Dispose tells the handler the bar is
 * gone.
 */
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

internal sealed class WinFormsProgressBar : IProgressBar, IDisposable
{
    private readonly IProgressFormHandler progressFormHandler;

    private bool disposed;
    /// <summary>
    /// Stopwatch timestamp after which the bar may show; stays 0 when there is no delay.
    /// </summary>
    internal readonly long ShowTime;

    internal bool Shown;

    internal WinFormsProgressBar(IProgressFormHandler progressFormHandler, string initialStatus,
        ProgressStyle progressStyle, int maxProgressBarVal, int showDelay)
    {
        this.progressFormHandler = progressFormHandler;
        status = initialStatus;
        this.progressStyle = progressStyle;
        this.maxProgressBarVal = maxProgressBarVal;

        // Milliseconds become ticks: a 500 ms delay at a Frequency of 10,000,000 adds 5,000,000.
        if (showDelay > 0)
            ShowTime = Stopwatch.GetTimestamp() + showDelay * Stopwatch.Frequency / 1000;
    }

    #region Progress

    public double Progress
    {
        // Comparing with 0 and swapping in 0 leaves the value as is but reads the double
        // atomically.
        get => Interlocked.CompareExchange(ref progress, 0, 0);
        set => SetProgress(value);
    }

    public float ProgressF
    {
        get => (float)Progress;
        set => SetProgress(value);
    }

    public void IncrementProgress(double progressStep)
    {
        // Zero, negative and NaN steps are skipped; the sum is not clamped, so it can pass 1.
        if (progressStep <= 0 || double.IsNaN(progressStep))
            return;

        double oldProgress, newProgress,
            jProgress = progress;
        do //done with compare-exchange in a loop for better performance with many threads
        {
            oldProgress = jProgress;
            newProgress = jProgress + progressStep;

            // If another thread changed progress meanwhile, the loop retries from the value it
            // saw.
            jProgress = Interlocked.CompareExchange(ref progress, newProgress, oldProgress);
        } while (jProgress != oldProgress);

        // With a maximum of 100, going from 0.504 to 0.507 stays at 50 and raises no notice.
        if (Shown && getProgressInt(oldProgress) != getProgressInt(newProgress))
            progressFormHandler.ProgressChanged(this);
    }

    public void SetProgress(double newValue)
    {
        if (double.IsNaN(newValue))
            return;

        // Clamped into 0 to 1 before it is stored.
        newValue = MiscHelpers.ClampZeroOne(newValue);

        var oldProgress = Interlocked.Exchange(ref progress, newValue);

        if (Shown && getProgressInt(oldProgress) != getProgressInt(newValue))
            progressFormHandler.ProgressChanged(this);
    }

    #endregion

    #region Status

    public string Status
    {
        get => status;
        set
        {
            if (value != status)
            {
                status = value;
                if (Shown)
                    progressFormHandler.StatusChanged(this);
            }
        }
    }

    #endregion

    #region Style

    public ProgressStyle ProgressStyle
    {
        get => progressStyle;
        set
        {
            if (progressStyle != value)
            {
                progressStyle = value;
                if (Shown)
                    progressFormHandler.ProgressStyleChanged(this);
            }
        }
    }

    #endregion

    #region Disposable

    public void Dispose()
    {
        // Repeated calls notify the handler only once.
        if (disposed) return;

        disposed = true;
        progressFormHandler.ProgressBarDisposed(this);
    }

    #endregion

    #region Misc

    //for winforms form, which e.g. is limited to int values
    public int ProgressInt => getProgressInt(Progress);

    #endregion

    #region Private

    private int getProgressInt(double val)
    {
        // Caps the position, so with a maximum of 1000 a progress of 1.2 gives 1000, not 1200.
        return Math.Min((int)(val * maxProgressBarVal), maxProgressBarVal);
    }

    private readonly int maxProgressBarVal;

    private volatile ProgressStyle progressStyle;
    private double progress;
    private volatile string status;

    #endregion
}
