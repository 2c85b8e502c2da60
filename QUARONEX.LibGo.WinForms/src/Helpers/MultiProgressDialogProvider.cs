/*
 * Runs one progress window on its own STA background thread with its own message loop, and puts
 * every process dialog opened from the constructing thread onto it. Other threads reach the window
 * only through BeginInvoke on the form. The queued bars, buffered log lines, dialog list and
 * hideCount are guarded by lockObject, while shownProgressBars, the timer and the controls are
 * used on the UI thread. Queued bars appear once their ShowTime passes, driven by a WinForms
 * timer. The window itself shows when hideCount is zero or less and at least one dialog is open,
 * no sooner than 300 ms after the first dialog. While the window is visible, the system is kept
 * from sleeping.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;

using System.Diagnostics;

using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed partial class MultiProgressDialogProvider : IProcessDialogProvider, IProgressFormHandler
{
    /// <summary>
    /// CreateProcessDialog returns a real dialog only when called on this thread; other threads
    /// fall back to the global UI logger.
    /// </summary>
    private readonly Thread onlyUseInThread;

    private readonly object lockObject = new object();

    /// <summary>
    /// Created and used on the dialog thread started in the constructor.
    /// </summary>
    private ProgressForm? progressForm;
    private System.Windows.Forms.Timer? timer;

    /// <summary>The thread's id, to which the process's exit posts WM_QUIT.</summary>
    private uint nativeThreadId;

    [System.Runtime.InteropServices.DllImport("kernel32")] private static extern uint GetCurrentThreadId();
    [System.Runtime.InteropServices.DllImport("user32")] private static extern bool PostThreadMessage(uint threadId, int msg, IntPtr wParam, IntPtr lParam);

    private readonly List<MultiProgressDialog> currentProcessDialogs = new List<MultiProgressDialog>();

    /// <summary>
    /// Bars waiting for their ShowTime. showQueuedProgressBars moves them to shownProgressBars once
    /// they are due.
    /// </summary>
    private readonly List<WinFormsProgressBar> queuedProgressBars = new List<WinFormsProgressBar>();
    /// <summary>
    /// Lines buffered by Log and drained in batches by processLogMessages. The owning dialog is
    /// kept so that lines from disposed dialogs can be dropped.
    /// </summary>
    private readonly List<(MultiProgressDialog dialog, string line)> logMessages =
            new List<(MultiProgressDialog dialog, string line)>();

    /// <summary>
    /// UI-thread map from each visible bar to its control, kept in insertion order.
    /// </summary>
    private readonly OrderedListDictionary<WinFormsProgressBar, ProgressStatusControl> shownProgressBars =
            new OrderedListDictionary<WinFormsProgressBar, ProgressStatusControl>();

    private bool progressFormShown;

    /// <summary>
    /// Each flag is set under the lock when a refresh is posted and cleared by the handler, so at
    /// most one refresh of each kind is pending.
    /// </summary>
    private bool progressUpdateQueued;
    private bool statusUpdateQueued;
    private bool logUpdateQueued;

    internal delegate void UpdateProgressBarDelegate(WinFormsProgressBar progressBar);

    /// <summary>
    /// Starts at 1. Each CreateProcessDialog decrements it, each DialogDisposed increments it, and
    /// the window may show only at 0 or below. Example: with two dialogs it is -1;
    /// HideProcessDialog raises it to 1 and later gives back 2, which returns it to -1.
    /// </summary>
    internal int hideCount = 1;

    /// <summary>
    /// The state returned when the window was shown, restored on hide; 0 means there is nothing to
    /// restore.
    /// </summary>
    private EXECUTION_STATE oldExecutionState = 0;

    public MultiProgressDialogProvider()
    {
        lock (lockObject)
        {
            onlyUseInThread = Thread.CurrentThread;

            Thread thread = new Thread(startThread);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Name = "MultiProgressDialog Thread";
            thread.Start();

            // Wait releases the lock until startThread pulses it, so the form, timer and native
            // thread id exist before the constructor returns.
            Monitor.Wait(lockObject);
            // The process's exit ends a background thread wherever it is: ended inside the window
            // system with its lock held, this one left the exit hanging (Wine). So the exit ends its
            // loop (WM_QUIT: its windows may be gone already, the loop not) and waits for it.
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                PostThreadMessage(nativeThreadId, 0x0012, IntPtr.Zero, IntPtr.Zero);
                // Join blocks the exit until Application.Run on the dialog thread has returned.
                thread.Join();
            };
        }
    }

    private void startThread()
    {
        progressForm = new ProgressForm(this);
        // Creating the handle here lets BeginInvoke work before the form is ever shown.
        progressForm.CreateControl();

        timer = new System.Windows.Forms.Timer();
        timer.Tick += timer_Tick;

        string status;
        bool cancelVisible;
        bool cancelRequested;
        lock (lockObject)
        {
            getTextAndCancelButton(out status, out cancelVisible, out cancelRequested);
            // The id is captured for the exit handler, then Pulse wakes the waiting constructor.
            nativeThreadId = GetCurrentThreadId();
            Monitor.Pulse(lockObject);
        }

        progressForm.SetTextAndCancelButton(status, cancelVisible, cancelRequested);
        // The loop runs without a main form, so hiding the window does not end it; only the posted
        // quit message does.
        Application.Run();
    }

    /// <summary>
    /// Every style other than Continuous maps to Marquee.
    /// </summary>
    public static ProgressBarStyle ConvertProgressStyle(ProgressStyle progressStyle)
    {
        if (progressStyle == ProgressStyle.Continuous)
        {
            return ProgressBarStyle.Continuous;
        }
        else
        {
            return ProgressBarStyle.Marquee;
        }
    }

    /// <summary>
    /// Runs on the UI thread. It builds the control from the bar's current values, then lets
    /// checkFormShown update the pending show decision.
    /// </summary>
    private void showProgressBar(WinFormsProgressBar progressBar, ref bool? show)
    {
        ProgressStatusControl ctrl = new ProgressStatusControl();
        ctrl.SetProgress(progressBar.ProgressInt);
        ctrl.SetStatus(progressBar.Status);
        ctrl.SetProgressStyle(ConvertProgressStyle(progressBar.ProgressStyle));

        shownProgressBars.Add(progressBar, ctrl);

        progressForm!.AddProgressBar(ctrl);

        checkFormShown(ref show);
    }

    /// <summary>
    /// Records only a change of state. Example: hideCount 0, one open dialog and the form not shown
    /// set show to true; if the form is already shown, show is left untouched.
    /// </summary>
    private void checkFormShown(ref bool? show)
    {
        if (hideCount <= 0 && currentProcessDialogs.Count > 0)
        {
            if (!progressFormShown)
            {
                progressFormShown = true;
                show = true;
            }
        }
        else
        {
            if (progressFormShown)
            {
                progressFormShown = false;
                show = false;
            }
        }
    }

    /// <summary>
    /// A null value means no change. Showing also asks Windows to keep the system awake
    /// continuously; hiding restores the saved state once.
    /// </summary>
    private void setFormShown(bool? show)
    {
        if (show.HasValue)
        {
            if (show.Value)
            {
                progressForm!.ShowProgressDialog();
                oldExecutionState = PowerManagement.SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_SYSTEM_REQUIRED);
            }
            else
            {
                progressForm!.Hide();
                if (oldExecutionState != 0)
                {
                    PowerManagement.SetThreadExecutionState(oldExecutionState);
                    oldExecutionState = EXECUTION_STATE.Zero;
                }
            }
        }
    }

    /// <summary>
    /// Values are read under the lock but applied to the form outside it on the UI thread.
    /// </summary>
    private void updateTextAndCancelButton()
    {
        string status;
        bool cancelVisible;
        bool cancelRequested;
        lock (lockObject)
        {
            getTextAndCancelButton(out status, out cancelVisible, out cancelRequested);
        }

        progressForm!.SetTextAndCancelButton(status, cancelVisible, cancelRequested);
    }

    /// <summary>
    /// Stopwatch timestamp before which the window is not shown, set 300 ms ahead when a dialog
    /// opens while the window is hidden.
    /// </summary>
    private long showDialogTime;

    /// <summary>
    /// Runs after a hide or re-show request and applies hideCount at once, bypassing
    /// showDialogTime.
    /// </summary>
    private void checkProgressUI()
    {
        bool? show;
        show = null;
        lock (lockObject)
        {
            //ohne Debouncing
            checkFormShown(ref show);
        }

        setFormShown(show);
    }

    /// <summary>
    /// Does nothing for a bar that never got a control.
    /// </summary>
    private void removeShownProgressBar(WinFormsProgressBar progressBar)
    {
        if (shownProgressBars.TryGetValue(progressBar, out ProgressStatusControl? ctrl))
        {
            shownProgressBars.Remove(progressBar);

            progressForm!.DisposeProgressBar(ctrl);
        }
    }

    private void updateStatus()
    {
        lock (lockObject)
        {
            // The flag is cleared before reading, so a change made during the loop posts a fresh
            // refresh instead of being lost.
            statusUpdateQueued = false;
        }

        // Refreshes every shown bar, not only the one that reported the change.
        foreach (KeyValuePair<WinFormsProgressBar, ProgressStatusControl> pair in shownProgressBars.EnumeratePairs())
        {
            pair.Value.SetStatus(pair.Key.Status);
        }
    }

    private void updateProgress()
    {
        lock (lockObject)
        {
            progressUpdateQueued = false;
        }

        foreach (KeyValuePair<WinFormsProgressBar, ProgressStatusControl> pair in shownProgressBars.EnumeratePairs())
        {
            pair.Value.SetProgress(pair.Key.ProgressInt);
        }
    }

    /// <summary>
    /// Style changes are not coalesced; each one posts its own call carrying its bar.
    /// </summary>
    private void updateProgressStyle(WinFormsProgressBar progressBar)
    {
        if (shownProgressBars.TryGetValue(progressBar, out ProgressStatusControl? ctrl))
        {
            ctrl.SetProgressStyle(ConvertProgressStyle(progressBar.ProgressStyle));
        }
    }

    /// <summary>
    /// Drains the log buffer on the UI thread. The first line from a live dialog forces all queued
    /// bars to show and rechecks the window, so log output is never shown without its bars. With no
    /// open dialogs it returns early, but finally still clears the buffer.
    /// </summary>
    private void processLogMessages()
    {
        //ohne Debouncing
        bool? show;
        show = null;

        List<string>? currentLogLines = null;
        List<WinFormsProgressBar>? newProgressBars = null;
        int newInterval = -1;

        lock (lockObject)
        {
            logUpdateQueued = false;

            try
            {
                if (currentProcessDialogs.Count == 0)
                {
                    return;
                }

                bool dialogPreparationDone = false;

                foreach ((MultiProgressDialog dialog, string line) in logMessages)
                {
                    if (!dialog.IsDisposed)
                    {
                        if (!dialogPreparationDone)
                        {
                            dialogPreparationDone = true;

                            checkFormShown(ref show);
                            showQueuedProgressBars(true, out newProgressBars, out newInterval, ref show);
                        }

                        if (currentLogLines == null)
                        {
                            currentLogLines = new List<string>(logMessages.Count);
                        }
                        currentLogLines.Add(line);
                    }
                }
            }
            finally
            {
                logMessages.Clear();
            }
        }

        // Restarts the timer for any bar still queued or a pending window deadline.
        if (newInterval > 0)
        {
            timer!.Stop();
            timer.Interval = newInterval;
            timer.Start();
        }

        if (newProgressBars != null)
        {
            foreach (WinFormsProgressBar progressBar in newProgressBars)
            {
                showProgressBar(progressBar, ref show);
            }
        }

        // New bars are added before the window is shown, and log lines are written after it.
        setFormShown(show);

        if (currentLogLines != null)
        {
            foreach (string line in currentLogLines)
            {
                progressForm!.LogMessage(line);
            }
        }
    }

    public void ProgressChanged(IProgressBar progressBar)
    {
        // The unlocked check skips the lock while a refresh is already pending; the check under
        // the lock prevents posting twice.
        if (!progressUpdateQueued)
        {
            lock (lockObject)
            {
                if (!progressUpdateQueued)
                {
                    progressUpdateQueued = true;

                    progressForm!.BeginInvoke(updateProgress);
                }
            }
        }
    }

    public void StatusChanged(IProgressBar progressBar)
    {
        if (!statusUpdateQueued)
        {
            lock (lockObject)
            {
                if (!statusUpdateQueued)
                {
                    statusUpdateQueued = true;

                    progressForm!.BeginInvoke(updateStatus);
                }
            }
        }
    }

    public void ProgressStyleChanged(IProgressBar progressBar)
    {
        lock (lockObject)
        {
            progressForm!.BeginInvoke(new UpdateProgressBarDelegate(updateProgressStyle), progressBar);
        }
    }

    public void ProgressBarDisposed(IProgressBar progressBar)
    {
        lock (lockObject)
        {
            // A bar that never left the queue is just dropped, and the queue is re-evaluated so
            // the timer matches what remains. A shown bar has its control removed on the UI
            // thread.
            if (queuedProgressBars.Remove((progressBar as WinFormsProgressBar)!))
            {
                progressForm!.BeginInvoke(showQueuedProgressBars);
            }
            else
            {
                progressForm!.BeginInvoke(new UpdateProgressBarDelegate(removeShownProgressBar), progressBar);
            }
        }
    }

    /// <summary>
    /// Hides the window when it is shown but hideCount is positive again, restoring the saved power
    /// state. It resets the form's content once no dialogs remain.
    /// </summary>
    private void resetDialog()
    {
        bool hide = false;
        bool reset = false;

        lock (lockObject)
        {
            if (hideCount > 0 && progressFormShown)
            {
                progressFormShown = false;
                hide = true;
            }

            if (currentProcessDialogs.Count == 0)
            {
                reset = true;
            }
        }

        if (hide)
        {
            progressForm!.Hide();
            if (oldExecutionState != 0)
            {
                PowerManagement.SetThreadExecutionState(oldExecutionState);
                oldExecutionState = EXECUTION_STATE.Zero;
            }
        }

        if (reset)
        {
            progressForm!.ResetDialog();
        }
    }
    /// <summary>
    /// Entry point for timer ticks and posted calls. It stops the timer and restarts it only if a
    /// future deadline remains.
    /// </summary>
    private void showQueuedProgressBars()
    {
        timer!.Stop();

        bool? show;
        show = null;

        List<WinFormsProgressBar>? progressBars;
        int interval;
        showQueuedProgressBars(false, out progressBars, out interval, ref show);

        if (interval > 0)
        {
            timer.Interval = interval;
            timer.Start();
        }

        if (progressBars != null)
        {
            foreach (WinFormsProgressBar progressBar in progressBars)
            {
                showProgressBar(progressBar, ref show);
            }
        }

        setFormShown(show);
    }

    /// <summary>
    /// Under the lock, moves due bars (or all bars when forced) out of the queue and marks them
    /// Shown. It also finds the earliest future deadline among the remaining bars and
    /// showDialogTime, and converts it to milliseconds plus 1 so the tick never fires early.
    /// Example: with Frequency 10,000,000 and a deadline 2,500,000 ticks ahead, the interval is 250
    /// + 1 = 251.
    /// </summary>
    private void showQueuedProgressBars(
        bool forceShowQueuedProgressBars,
        out List<WinFormsProgressBar>? newProgressBars, out int newInterval,
        ref bool? show)
    {
        newInterval = -1;
        newProgressBars = null;

        lock (lockObject)
        {
            long nextDebounceEndTimestamp = long.MaxValue;
            long timestamp = Stopwatch.GetTimestamp();

            if (queuedProgressBars.Count > 0)
            {
                for (int i = 0; i < queuedProgressBars.Count; i++)
                {
                    if (forceShowQueuedProgressBars || queuedProgressBars[i].ShowTime <= timestamp)
                    {
                        WinFormsProgressBar progressBar = queuedProgressBars[i];
                        // Stepping i back keeps the element that slides into slot i from being
                        // skipped.
                        queuedProgressBars.RemoveAt(i--);

                        progressBar.Shown = true;

                        if (newProgressBars == null)
                        {
                            newProgressBars = new List<WinFormsProgressBar>(1);
                        }
                        newProgressBars.Add(progressBar);
                    }
                    else
                    {
                        nextDebounceEndTimestamp = Math.Min(nextDebounceEndTimestamp, queuedProgressBars[i].ShowTime);
                    }
                }
            }

            // The window is considered only after showDialogTime; until then that time becomes a
            // timer deadline.
            if (!progressFormShown)
            {
                if (showDialogTime <= timestamp)
                {
                    checkFormShown(ref show);
                }
                else
                {
                    nextDebounceEndTimestamp = Math.Min(nextDebounceEndTimestamp, showDialogTime);
                }
            }

            if (nextDebounceEndTimestamp < long.MaxValue)
            {
                newInterval = 1 + (int)((nextDebounceEndTimestamp - timestamp) * 1000L / Stopwatch.Frequency);
            }
        }
    }

    private void timer_Tick(object? sender, EventArgs e)
    {
        showQueuedProgressBars();
    }

    public void CreateProcessDialog(ProcessInfo processInfo, bool allowProgressBars,
            LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel,
            out IDisposable? dialogDisposer, out IProgressBarCreator? progressBarCreator, out ILogger? uiLogger, out LogLevel uiLogFilter)
    {
        // Calls from any other thread get no dialog or bars, only the global UI logger.
        if (Thread.CurrentThread != onlyUseInThread)
        {
            dialogDisposer = null;
            progressBarCreator = null;
            uiLogger = GlobalLog.UiLogger;
            uiLogFilter = Logging.GetLower(endMessageLogLevel, immediateLogLevel);
        }
        else
        {
            lock (lockObject)
            {
                MultiProgressDialog dialog = new MultiProgressDialog(processInfo, this, lockObject, endMessageCondition, endMessageLogLevel, immediateLogLevel);
                currentProcessDialogs.Add(dialog);

                // Opening a dialog lowers hideCount; when it reaches 0, the window may appear
                // after the debounce.
                hideCount--;
                progressForm!.BeginInvoke(updateTextAndCancelButton);

                if (!progressFormShown)
                {
                    // 300 ms converted to Stopwatch ticks.
                    showDialogTime = Stopwatch.GetTimestamp() + 300L * Stopwatch.Frequency / 1000L;
                    progressForm.BeginInvoke(showQueuedProgressBars);
                }

                endMessageCondition = Logging.GetHigher(endMessageCondition, endMessageLogLevel);

                dialogDisposer = dialog;
                progressBarCreator = dialog;
                uiLogger = dialog;
                // The filter passes the lower of the two levels, so both immediate and end-message
                // entries reach the logger.
                uiLogFilter = Logging.GetLower(endMessageLogLevel, immediateLogLevel);
            }
        }
    }

    public IDisposable? HideProcessDialog()
    {
        lock (lockObject)
        {
            // Returns null when the window is already hidden, so nested hides do not stack.
            // Otherwise hideCount is raised to exactly 1, and the amount added is stored for the
            // disposable to give back.
            if (hideCount <= 0)
            {
                int oldHideCount = 1 - hideCount;
                hideCount += oldHideCount;
                progressForm!.BeginInvoke(checkProgressUI);

                return new HideProgressDialogDisposable(this, oldHideCount);
            }
            else
            {
                return null;
            }
        }
    }

    internal void DialogDisposed(MultiProgressDialog dialog)
    {
        lock (lockObject)
        {
            // Reverses the decrement made in CreateProcessDialog.
            currentProcessDialogs.Remove(dialog);

            hideCount++;
            progressForm!.BeginInvoke(resetDialog);
        }
    }

    internal void AddProgressBar(WinFormsProgressBar progressBar)
    {
        lock (lockObject)
        {
            queuedProgressBars.Add(progressBar);
            progressForm!.BeginInvoke(showQueuedProgressBars);
        }
    }

    internal void Log(MultiProgressDialog dialog, string message)
    {
        lock (lockObject)
        {
            logMessages.Add((dialog, message));

            // Only the first line within a burst schedules processing, about 10 ms later, so lines
            // arrive at the form in batches.
            if (!logUpdateQueued)
            {
                logUpdateQueued = true;
                Task.Delay(10).ContinueWith(t => progressForm!.BeginInvoke(processLogMessages));
            }
        }
    }

    internal void ShowProgressUI(int count)
    {
        lock (lockObject)
        {
            // The window is re-checked after a short delay rather than at once.
            hideCount -= count;
            Task.Delay(20).ContinueWith(t => progressForm!.BeginInvoke(checkProgressUI));
        }
    }

    /// <summary>
    /// Returned by HideProcessDialog. Interlocked.Exchange zeroes the count, so only the first
    /// Dispose gives it back.
    /// </summary>
    private class HideProgressDialogDisposable : IDisposable
    {
        private readonly MultiProgressDialogProvider provider;
        private int count;

        public HideProgressDialogDisposable(MultiProgressDialogProvider provider, int count)
        {
            this.provider = provider;
            this.count = count;
        }

        public void Dispose()
        {
            int c = Interlocked.Exchange(ref count, 0);
            if (c > 0)
            {
                provider.ShowProgressUI(c);
            }
        }
    }
}
