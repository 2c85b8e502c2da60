/*
 * Runs a function on a thread-pool task while the calling UI thread waits in a modal ProgressForm,
 * and shows the progress bars and log lines reported by the worker. Run hooks the form's Shown
 * event, opens the form at zero opacity and blocks in ShowDialog. RunFuncHelper starts the work on
 * Shown and closes the form when it ends, after which Run restores state and rethrows any failure.
 * Bars are queued with a show time and moved onto the form by the timer or by processLogMessages,
 * and ShowProgressDialog is requested after 300 ms, or earlier when a bar is shown or a log
 * message is processed. Worker-side notifications take the lockObject shared with the provider and
 * post UI work with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public sealed partial class MainThreadProgressDialog : IProgressBarCreator, ILogger, IDisposable, IProgressFormHandler
    {
        private readonly MainThreadProgressDialogProvider dialogProvider;
        /// <summary>
        /// Becomes true the first time checkFormShown runs, so ShowProgressDialog is requested
        /// once. No code here sets it back to false.
        /// </summary>
        private bool progressFormShown;

        /// <summary>
        /// Holds bars that were created but are not yet on the form. It is guarded by lockObject
        /// and drained by showQueuedProgressBars once each bar's ShowTime passes.
        /// </summary>
        private readonly List<WinFormsProgressBar> queuedProgressBars = new List<WinFormsProgressBar>();
        private readonly List<string> logMessages = new List<string>();
        /// <summary>
        /// Stopwatch timestamp after which the form should be shown, set by Run to 300 ms after it
        /// starts.
        /// </summary>
        private long showDialogTime;

        /// <summary>
        /// Each flag is true while a matching update is posted with BeginInvoke and has not yet
        /// run, so a burst of changes produces one UI update.
        /// </summary>
        private bool progressUpdateQueued;
        private bool statusUpdateQueued;
        private bool logUpdateQueued;

        private readonly object lockObject;
        private readonly ProgressForm progressForm;
        /// <summary>
        /// Maps the bars already on the form to their controls. It is read and changed by methods
        /// that run on the form's thread.
        /// </summary>
        private readonly OrderedListDictionary<WinFormsProgressBar, ProgressStatusControl> shownProgressBars
                       = new OrderedListDictionary<WinFormsProgressBar, ProgressStatusControl>();

        /// <summary>
        /// Non-null only while Run is in progress. AddProgressBar and ProgressBarDisposed test it
        /// to know whether a dialog is running.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        public readonly ProcessInfo ProcessInfo;
        private readonly LogLevel endMessageCondition;
        private readonly LogLevel endMessageLogLevel;
        private readonly LogLevel immediateLogLevel;
        private readonly LogCollector endMessageCollector = new LogCollector();

        private bool disposed;
        private bool IsShowingDialog;
        public bool IsDisposed
        {
            get { return disposed; }
        }

        public MainThreadProgressDialog(ProcessInfo processInfo, MainThreadProgressDialogProvider dialogProvider, object lockObject, ProgressForm progressForm,
                                        LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel)
        {
            ProcessInfo = processInfo;
            this.dialogProvider = dialogProvider;
            this.lockObject = lockObject;
            this.progressForm = progressForm;
            // The stored condition is combined with endMessageLogLevel through Logging.GetHigher.
            this.endMessageCondition = Logging.GetHigher(endMessageCondition, endMessageLogLevel);
            this.endMessageLogLevel = endMessageLogLevel;
            this.immediateLogLevel = immediateLogLevel;
            if (this.endMessageCondition != LogLevel.None)
            {
                endMessageCollector = new LogCollector();
            }
        }


        public IProgressBar Create(string status, ProgressStyle style)
        {
            lock (lockObject)
            {
                // The bar is only queued here. It appears on the form later, when
                // showQueuedProgressBars picks it up.
                var progressBar = new WinFormsProgressBar(this, status, style, 300, 200);
                AddProgressBar(progressBar);

                return progressBar;
            }
        }

        /// <summary>
        /// Marquee maps to Marquee, and every other ProgressStyle maps to Continuous.
        /// </summary>
        public static System.Windows.Forms.ProgressBarStyle ConvertProgressStyle(ProgressStyle progressStyle)
        {
            return progressStyle == ProgressStyle.Marquee ? System.Windows.Forms.ProgressBarStyle.Marquee
                    : System.Windows.Forms.ProgressBarStyle.Continuous;
        }

        /// <summary>
        /// Copies the bar's current progress, status and style into a new control before adding it,
        /// because updates posted earlier were applied only to bars already in shownProgressBars.
        /// </summary>
        private void showProgressBar(WinFormsProgressBar progressBar, ref bool? show)
        {
            var progressStatusControl = new ProgressStatusControl();
            progressStatusControl.SetProgress(progressBar.ProgressInt);
            progressStatusControl.SetStatus(progressBar.Status);
            progressStatusControl.SetProgressStyle(ConvertProgressStyle(progressBar.ProgressStyle));

            shownProgressBars.Add(progressBar, progressStatusControl);
            progressForm.AddProgressBar(progressStatusControl);
            checkFormShown(ref show);
        }

        /// <summary>
        /// Sets show to true only on the first call for this dialog, so later bars or log messages
        /// do not ask the form to show again.
        /// </summary>
        public void checkFormShown(ref bool? show)
        {
            if (!progressFormShown)
            {
                progressFormShown = true;
                show = true;
            }
        }

        /// <summary>
        /// A null or false value leaves the form as it is.
        /// </summary>
        private void setFormShown(bool? show)
        {
            if (show == true)
            {
                progressForm.ShowProgressDialog();
            }

        }

        /// <summary>
        /// The values are read under lockObject and applied to the form after the lock is released,
        /// so form work does not hold the lock that worker threads need.
        /// </summary>
        private void updateTextAndCancelButton()
        {
            string text;
            bool cancelEnabled, canCancel;
            lock (lockObject)
            {
                getTextAndCancelButton(out text, out cancelEnabled, out canCancel);
            }

            progressForm.SetTextAndCancelButton(text, cancelEnabled, canCancel);
            
        }

        internal delegate void UpdateProgressBarDelegate(WinFormsProgressBar progressBar);

        /// <summary>
        /// A bar that never reached the form, or was already removed, has no entry and is ignored.
        /// </summary>
        private void removeShownProgressBar(WinFormsProgressBar progressBar)
        {
            ProgressStatusControl progressStatusControl;
            if (shownProgressBars.TryGetValue(progressBar, out progressStatusControl))
            {
                shownProgressBars.Remove(progressBar);
                progressForm.DisposeProgressBar(progressStatusControl);
            }
        }

        private void updateStatus()
        {
            lock (lockObject)
            {
                // The flag is cleared before the values are read, so a change that arrives during
                // the loop posts a new update instead of being lost.
                statusUpdateQueued = false;
            }

            foreach (var pair in shownProgressBars.EnumeratePairs())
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

            foreach (var pair in shownProgressBars.EnumeratePairs())
            {
                pair.Value.SetProgress(pair.Key.ProgressInt);
            }
            
        }

        private void updateProgressStyle(WinFormsProgressBar progressBar)
        {
            ProgressStatusControl progressStatusControl;
            if(shownProgressBars.TryGetValue(progressBar, out progressStatusControl))
            {
                progressStatusControl.SetProgressStyle(ConvertProgressStyle(progressBar.ProgressStyle));
            }
        }

        private void processLogMessages()
        {
            // Messages collected before Run starts stay in logMessages. Run calls this method once
            // IsShowingDialog is set.
            if (!IsShowingDialog)
                return;

            bool? show = null;
            List<string> stringLogData = null;
            List<WinFormsProgressBar> newProgressBars = null;
            int newInterval = -1;

            lock (lockObject)
            {
                logUpdateQueued = false;

                try
                {
                    // The finally below still clears logMessages when the dialog is already
                    // disposed, so pending messages are dropped rather than shown.
                    if (IsDisposed)
                        return;

                    bool firstLogMessage = false;
                    foreach (var text in logMessages)
                    {
                        // The first message forces the form to show and moves every queued bar
                        // onto it at once, regardless of each bar's ShowTime.
                        if (!firstLogMessage)
                        {
                            firstLogMessage = true;

                            checkFormShown(ref show);
                            showQueuedProgressBars(true, out newProgressBars, out newInterval, ref show);
                        }

                        if (stringLogData == null)
                        {
                            stringLogData = new List<string>(logMessages.Count);
                        }

                        stringLogData.Add(text);
                    }
                }
                finally
                {
                    logMessages.Clear();
                }
            }

            // When bars are still waiting, the timer is restarted with the interval to the
            // earliest pending show time.
            if(newInterval > 0 && timer != null)
            {
                timer.Stop();
                timer.Interval = newInterval;
                timer.Start();
            }

            if (newProgressBars != null)
            {
                foreach (var progressBar in newProgressBars)
                {
                    showProgressBar(progressBar, ref show);
                }
            }

            setFormShown(show);

            // Lines are passed to the form after the lock is released, in the order they were
            // logged.
            if(stringLogData != null)
            {
                foreach (var text in stringLogData)
                {
                    progressForm.LogMessage(text);
                }
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            showQueuedProgressBars();
        }

        private void showQueuedProgressBars()
        {
            if (!IsShowingDialog)
                return;


            // Stopped first so it does not fire again while bars are moved. It restarts below only
            // if something is still pending.
            timer?.Stop();

            bool? show = null;
            List<WinFormsProgressBar> newProgressBars;
            int newInterval;
            showQueuedProgressBars(false, out newProgressBars, out newInterval, ref show);

            if (newInterval > 0 && timer != null)
            {
                timer.Interval = newInterval;
                timer.Start();
            }

            if (newProgressBars != null)
            {
                foreach (var progressBar in newProgressBars)
                {
                    showProgressBar(progressBar, ref show);
                }
            }

            setFormShown(show);
        }

        /// <summary>
        /// Moves due bars out of the queue (all of them when forced) and returns them for the
        /// caller to add on the UI thread. It sets show when the dialog's show time has passed, and
        /// returns in newInterval the milliseconds until the next pending event, or -1 when nothing
        /// is waiting.
        /// </summary>
        private void showQueuedProgressBars(bool forceShowQueuedProgressBars, out List<WinFormsProgressBar> newProgressBars, out int newInterval, ref bool? show)
        {
            newInterval = -1;
            newProgressBars = null;
            lock (lockObject)
            {
                var minShowtime = long.MaxValue;
                var time = Stopwatch.GetTimestamp();
                if (queuedProgressBars.Count > 0)
                {
                    for (int i = 0; i < queuedProgressBars.Count; i++)
                    {
                        if (forceShowQueuedProgressBars || queuedProgressBars[i].ShowTime <= time)
                        {
                            var newBar = queuedProgressBars[i];
                            // i-- compensates for RemoveAt shifting the next element into slot i.
                            queuedProgressBars.RemoveAt(i--);
                            newBar.Shown = true;
                            if (newProgressBars == null)
                            {
                                newProgressBars = new List<WinFormsProgressBar>(1);
                            }
                            newProgressBars.Add(newBar);
                        }
                        else
                        {
                            minShowtime = Math.Min(minShowtime, queuedProgressBars[i].ShowTime);
                        }
                    }
                }

                if (!progressFormShown)
                {
                    if (showDialogTime <= time)
                    {
                        checkFormShown(ref show);
                    }
                    else
                    {
                        minShowtime = Math.Min(minShowtime, showDialogTime);
                    }
                }

                if (minShowtime < long.MaxValue)
                {
                    // Example: with Stopwatch.Frequency 10,000,000 and the earliest show time
                    // 2,500,000 ticks away, 2,500,000 * 1000 / 10,000,000 = 250, which gives 251
                    // ms. The added 1 keeps the interval positive after integer truncation.
                    newInterval = 1 + (int)((minShowtime - time) * 1000 / Stopwatch.Frequency);
                }
            }
        }

        internal void AddProgressBar(WinFormsProgressBar progressBar)
        {
            lock (lockObject)
            {
                queuedProgressBars.Add(progressBar);
                // Outside Run the timer is null, and the bar waits in the queue until Run calls
                // showQueuedProgressBars.
                if (timer != null)
                {
                    progressForm.BeginInvoke(new ThreadStart(showQueuedProgressBars));
                }
            }
        }

        public TR Run<TR>(Func<ProcessInfo, TR> func)
        {
            // When called off the form's thread, or while a dialog is already running, the
            // function runs directly on the calling thread with no dialog, and its exceptions
            // propagate unwrapped.
            if (progressForm.InvokeRequired || IsShowingDialog)
            {

                return func.Invoke(ProcessInfo);
            }

            IsShowingDialog = true;
            var funcHelper = new RunFuncHelper<TR>(progressForm, ProcessInfo, func);

            // The form starts fully transparent. ShowDialog below still opens it, and its Shown
            // event is what starts the work.
            progressForm.Opacity = 0;
            progressForm.Shown += funcHelper.RunFunc;
            progressForm.FormHandler = this;

            updateTextAndCancelButton();

            timer = new System.Windows.Forms.Timer();
            timer.Tick += timer_Tick;

            // 300 ms ahead in Stopwatch ticks: with a Frequency of 10,000,000 that is 3,000,000
            // ticks.
            showDialogTime = Stopwatch.GetTimestamp() + (300 * Stopwatch.Frequency) / 1000;
            processLogMessages();
            showQueuedProgressBars();

            // ES_CONTINUOUS | ES_SYSTEM_REQUIRED asks Windows to keep the system awake while the
            // dialog runs. The previous state it returns is restored in the finally.
            var threadExecutionState = PowerManagement.SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_SYSTEM_REQUIRED);

            try
            {
                // Blocks until RunFuncHelper calls CloseForReal after the function finishes or
                // throws.
                progressForm.ShowDialog();
            }
            finally
            {
                // Cleanup runs even when ShowDialog throws, so the timer, the Shown handler and
                // IsShowingDialog are reset for the next Run.
                timer.Stop();
                timer.Dispose();
                timer = null;
                
                progressForm.ResetDialog();
                progressForm.FormHandler = null;
                progressForm.Shown -= funcHelper.RunFunc;
                IsShowingDialog = false;

                if(threadExecutionState != EXECUTION_STATE.None)
                {
                    PowerManagement.SetThreadExecutionState(threadExecutionState);
                }
            }

            var ex = funcHelper.Exception;
            if (ex != null)
            {
                // A cancellation is rewrapped as an OperationCanceledException, so callers
                // catching that type still see it. Any other failure becomes a plain Exception
                // with the same message and the original as its inner exception.
                if (ex is OperationCanceledException)
                {
                    throw new OperationCanceledException(ex.Message, (OperationCanceledException) ex);
                }

                throw new Exception(ex.Message, ex);
            }

            return funcHelper.Result;

        }

        private class RunFuncHelper<TR>
        {
            private readonly ProgressForm progressForm;
            private readonly ProcessInfo processInfo;
            private readonly Func<ProcessInfo, TR> func;

            public TR Result;
            public Exception Exception;

            public RunFuncHelper(ProgressForm progressForm, ProcessInfo processInfo, Func<ProcessInfo, TR> func)
            {
                this.progressForm = progressForm;
                this.processInfo = processInfo;
                this.func = func;
            }

            /// <summary>
            /// async void because it is an event handler. The await resumes on the UI thread's
            /// synchronization context, so CloseForReal runs there.
            /// </summary>
            public async void RunFunc(object sender, EventArgs args)
            {
                try
                {
                    // Task.Run moves the function off the UI thread so the dialog's message loop
                    // keeps running.
                    Result = await Task.Run(runInternal);
                }
                catch (Exception exception)
                {
                    Exception = exception;
                }
                finally
                {
                    // In finally so the dialog closes on success and on failure alike, which lets
                    // ShowDialog return in Run.
                    progressForm.CloseForReal();
                }
            }

            private TR runInternal()
            {
                return func.Invoke(processInfo);
            }
        }

        public void ProgressChanged(IProgressBar progressBar)
        {
            // The unlocked test is a fast path. The second test under the lock ensures only one
            // updateProgress is posted until it runs and clears the flag.
            if (!progressUpdateQueued)
            {
                lock (lockObject)
                {
                    if (!progressUpdateQueued)
                    {
                        progressUpdateQueued = true;
                        progressForm.BeginInvoke(new ThreadStart(updateProgress));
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
                        progressForm.BeginInvoke(new ThreadStart(updateStatus));
                    }
                }
            }
        }

        public void ProgressStyleChanged(IProgressBar progressBar)
        {
            // Unlike progress and status, each style change posts its own update for that single
            // bar.
            lock (lockObject)
            {
                progressForm.BeginInvoke(new UpdateProgressBarDelegate(updateProgressStyle), progressBar);
            }
        }

        public void ProgressBarDisposed(IProgressBar progressBar)
        {
            lock (lockObject)
            {
                // A bar still in the queue only needs removing, and the timer interval is
                // recomputed if Run is active. Otherwise its control is removed on the form's
                // thread. A bar that is not a WinFormsProgressBar becomes null here and takes the
                // second path.
                if (queuedProgressBars.Remove(progressBar as WinFormsProgressBar))
                {
                    if (timer != null)
                    {
                        progressForm.BeginInvoke(new ThreadStart(showQueuedProgressBars));
                    }
                }
                else
                {
                    progressForm.BeginInvoke(new UpdateProgressBarDelegate(removeShownProgressBar), progressBar);
                }
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Enabled when the level reaches either threshold. Example: with immediate Warning and
            // end-message Error, Information gives false and Warning gives true.
            return logLevel >= immediateLogLevel || logLevel >= endMessageLogLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported, so callers get null.
            return null;
        }
    }
}
