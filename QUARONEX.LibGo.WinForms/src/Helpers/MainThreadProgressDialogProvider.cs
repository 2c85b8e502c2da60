/*
 * Owns the single ProgressForm shared by all dialogs and hands out at most one active
 * MainThreadProgressDialog at a time. CreateProcessDialog either creates a dialog and returns it
 * as the disposer, bar creator and logger, or, while one is active, returns null for the disposer
 * and bar creator and routes logging to GlobalLog.UiLogger. DialogDisposed frees the slot.
 * lockObject is passed into each dialog, so the provider and its dialog guard shared state with
 * the same lock.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public sealed class MainThreadProgressDialogProvider : IProcessDialogProvider
    {
        public static MainThreadProgressDialogProvider Instance { get; private set; }
        private readonly ProgressForm progressForm;
        private MainThreadProgressDialog activeDialog;

        /// <summary>
        /// Must run before Instance is used, since Instance is null until then. Each call replaces
        /// Instance with a new provider and a new form.
        /// </summary>
        public static void Init()
        {
            Instance = new MainThreadProgressDialogProvider();
        }

        private readonly object lockObject = new object();
        private MainThreadProgressDialogProvider()
        {
            progressForm = new ProgressForm(null);
            // Forces the window handle to exist, so dialogs can call BeginInvoke on the form from
            // worker threads before it is ever shown.
            progressForm.CreateControl();
            progressForm.SetTextAndCancelButton(string.Empty, false, false);
            progressForm.TopMost = false;
            progressForm.StartPosition = FormStartPosition.Manual;
        }

        public void CreateProcessDialog(ProcessInfo processInfo, bool allowProgressBars, LogLevel endMessageCondition, LogLevel endMessageLogLevel, LogLevel immediateLogLevel,
            out IDisposable dialogDisposer, out IProgressBarCreator progressBarCreator, out ILogger uiLogger, out LogLevel uiLogFilter)
        {
            lock (lockObject)
            {
                if (activeDialog != null)
                {
                    dialogDisposer = null;
                    progressBarCreator = null;
                    uiLogger = GlobalLog.UiLogger;
                    // The filter is the lower of the two levels, so messages needed for either the
                    // immediate display or the end message get through.
                    uiLogFilter = Logging.GetLower(endMessageLogLevel, immediateLogLevel);
                    return;
                }

                activeDialog = new MainThreadProgressDialog(processInfo, this, lockObject, progressForm, endMessageCondition, endMessageLogLevel, immediateLogLevel);
                dialogDisposer = activeDialog;
                progressBarCreator = activeDialog;
                uiLogger = activeDialog;
                uiLogFilter = Logging.GetLower(endMessageLogLevel, immediateLogLevel);
            }
        }

        public IDisposable HideProcessDialog()
        {
            return null;
        }

        public void DialogDisposed(MainThreadProgressDialog mainThreadProgressDialog)
        {
            lock (lockObject)
            {
                // Only the current dialog clears the slot, so disposing an older dialog leaves a
                // newer one active.
                if (activeDialog == mainThreadProgressDialog)
                {
                    activeDialog = null;
                }
            }

        }
    }
}
