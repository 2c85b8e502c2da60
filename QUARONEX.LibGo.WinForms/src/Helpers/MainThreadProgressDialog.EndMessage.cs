using System;
using System.Threading;
using QUARONEX.LibGo.Helpers;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public sealed partial class MainThreadProgressDialog
    {
        /// <summary>
        /// Title of the form and state of its cancel button: enabled while the process allows
        /// cancelling, shown as cancelling once it was cancelled. Called under the lock.
        /// </summary>
        private void getTextAndCancelButton(out string text, out bool cancelEnabled, out bool canceled)
        {
            text = ProcessInfo.ProcessTitle ?? string.Empty;
            cancelEnabled = ProcessInfo.AllowCancel && !ProcessInfo.Canceled;
            canceled = ProcessInfo.Canceled;
        }

        /// <summary>The form's cancel button was clicked (UI thread).</summary>
        public void Cancel()
        {
            ProcessInfo.SetCanceled();
            updateTextAndCancelButton();
        }

        /// <summary>
        /// Messages at or above the end-message level are collected for the end message; those at
        /// or above the immediate level go to the form's log at once.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel == LogLevel.None)
                return;
            var message = formatter(state, exception);
            if (string.IsNullOrEmpty(message))
                message = exception?.Message ?? string.Empty;

            if (logLevel >= endMessageLogLevel)
            {
                endMessageCollector.Add(logLevel, message);
            }

            if (logLevel >= immediateLogLevel)
            {
                lock (lockObject)
                {
                    if (disposed)
                        return;
                    logMessages.Add(message);
                    if (!logUpdateQueued)
                    {
                        logUpdateQueued = true;
                        progressForm.BeginInvoke(new ThreadStart(processLogMessages));
                    }
                }
            }
        }

        /// <summary>
        /// Ends the dialog; when the collected messages reach the end-message condition they are
        /// shown in one message box.
        /// </summary>
        public void Dispose()
        {
            lock (lockObject)
            {
                if (disposed)
                    return;
                disposed = true;
            }
            dialogProvider.DialogDisposed(this);
            ProgressDialogEndMessage.Show(endMessageCollector, endMessageCondition, ProcessInfo.ProcessTitle);
        }
    }

    internal static class ProgressDialogEndMessage
    {
        /// <summary>Shows the collected messages when their highest level reaches the condition.</summary>
        internal static void Show(LogCollector collector, LogLevel condition, string title)
        {
            if (collector == null || condition == LogLevel.None)
                return;
            var maxLevel = collector.MaxLogLevel;
            if (maxLevel == LogLevel.None || maxLevel < condition)
                return;
            var icon = maxLevel >= LogLevel.Error ? MessageBoxExIcon.Error
                     : maxLevel == LogLevel.Warning ? MessageBoxExIcon.Warning
                     : MessageBoxExIcon.Information;
            MessageBoxEx.Show(collector.GetText(), string.IsNullOrEmpty(title) ? maxLevel.GetLocalized() : title, MessageBoxExButtons.OK, icon);
        }
    }
}
