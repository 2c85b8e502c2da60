using System.Windows.Forms;

/// <summary>
/// Runs a test's WinForms work on an STA thread with a message loop, and drives a modal dialog from inside its
/// loop, as a user would, while the code under test waits in ShowDialog.
/// </summary>
internal static class Ui
{
    public static void Run(Action body)
    {
        Exception? failure = null;
        var thread = new Thread(() =>
        {
            try { body(); }
            catch (Exception ex) { failure = ex; }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the UI work did not finish (a dialog left open?)");
        if (failure != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(failure);
    }

    /// <summary>
    /// Once a dialog of type T is shown, calls act on it from its message loop; a failure closes the dialog and
    /// is thrown again by <see cref="Rethrow"/>.
    /// </summary>
    public static void WhenShown<T>(Action<T> act) where T : Form
    {
        var timer = new System.Windows.Forms.Timer { Interval = 20 };
        timer.Tick += (_, _) =>
        {
            var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form == null)
                return;
            timer.Dispose();
            try { act(form); }
            catch (Exception ex) { pending = ex; form.Close(); }
        };
        timer.Start();
    }

    [ThreadStatic] private static Exception? pending;

    public static void Rethrow()
    {
        var ex = pending;
        pending = null;
        if (ex != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(ex);
    }

    public static T Find<T>(Control parent, string name) where T : Control
        => (T)parent.Controls.Find(name, true).Single();
}
