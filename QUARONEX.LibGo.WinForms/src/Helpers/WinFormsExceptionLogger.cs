/*
 * Implements ILogger for a WinForms app by showing an error message box for each entry at or above
 * the display threshold. The box has a More Info button that opens an ExceptionForm with the
 * exception and the message. A second path, compiled in only when ENABLE_DEBUG_CHECKS is defined,
 * writes a formatted description of each entry into an in-memory writer under a lock.
 * GetLogOfHiddenExceptions hands that text out once and then resets the writer.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Forms;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed class WinFormsExceptionLogger(LogLevel showMessageLevel, LogLevel collectLevel = LogLevel.None) : ILogger, IDisposable
{
    private readonly LogLevel showMessageLevel = showMessageLevel;
    private readonly LogLevel collectLevel = collectLevel;
    private readonly object lockObject = new();
    private readonly StringBuilder sb = new();
    private StringWriter? errorWriter;

    [SuppressMessage("ReSharper", "RedundantJumpStatement")]
    [SuppressMessage("Style", "IDE0059:Remove unnecessary value assignment", Justification = "placeholder")]
    [SuppressMessage("Major Code Smell", "S4144:Methods should not have identical implementations", Justification = "placeholder")]
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // Levels are compared by their integer values, and Log ignores entries below
        // showMessageLevel.
        if ((int)logLevel >= (int)showMessageLevel)
        {
            var message = formatter(state, exception);
            // An empty formatted message falls back to the exception's own message.
            var m = string.IsNullOrEmpty(message)
              ? exception?.Message
              : message;

            var dlg = new WinFormsMessageBox();
            // MessageBoxExButtons.None adds a single OK button. The extra button's value, "More",
            // is what Result holds when the user clicks it.
            dlg.AddButtons(MessageBoxExButtons.None);
            dlg.AddButton(ResLibGoStrings.More_Info, "More");
            dlg.Icon = MessageBoxExIcon.Error;
            dlg.Text = m;
            dlg.Caption = logLevel.GetLocalized();
            dlg.ShowDialog();
            if (dlg.Result == "More")
            {
                GuiHelpers.ShowDialogEx(new ExceptionForm(exception, m, false));
            }
            return;
        }
    }

    [SuppressMessage("ReSharper", "RedundantJumpStatement")]
    [SuppressMessage("Style", "IDE0059:Remove unnecessary value assignment", Justification = "placeholder")]
    [SuppressMessage("Major Code Smell", "S4144:Methods should not have identical implementations", Justification = "placeholder")]
    [SuppressMessage("Major Code Smell", "S1172:Unused method parameters should be removed", Justification = "Only unused here")]
    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void LogHarmlessException<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        var nw = DateTime.Now;
        var message = formatter(state, exception);
        lock (lockObject)
        {
            // The writer is created when the first entry arrives and is recreated after each
            // GetLogOfHiddenExceptions.
            errorWriter ??= new StringWriter();

            var m = GlobalLog.GetExceptionDescription(sb, logLevel, exception, message, nw);
            errorWriter.WriteLine(m);
        }
    }

    /// <summary>
    /// Returns everything collected since the last call and discards it. Returns null when nothing
    /// has been collected since then.
    /// </summary>
    public string? GetLogOfHiddenExceptions()
    {
        lock (lockObject)
        {
            if (errorWriter != null)
            {
                var m = errorWriter.ToString();
                errorWriter.Dispose();
                errorWriter = null;
                return m;
            }
            return null;
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // An entry counts as enabled if it reaches either threshold: the display level or the
        // collect level.
        return ((int)logLevel >= (int)this.showMessageLevel || (int)logLevel >= (int)this.collectLevel);
    }

    public IDisposable? BeginScope<TState>(TState state)
    {
        return null;
    }

    public void Dispose()
    {
        errorWriter?.Dispose();
    }
}
