namespace QUARONEX.LibGo.WinForms.Forms;

/// <summary>
/// Shows an exception: its message, and the full text (types, messages, stack traces of it and
/// its inner exceptions) to read or copy. When the program can go on, Continue returns
/// DialogResult.Ignore and Quit returns DialogResult.Abort; otherwise a single Close button
/// returns DialogResult.OK.
/// </summary>
public partial class ExceptionForm : Form
{
    /// <summary>A null exception shows only the title as message.</summary>
    public ExceptionForm(Exception? exception, string title, bool canContinue = true)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblMessage.Text = exception?.Message ?? title;
        textBoxDetails.Text = (exception?.ToString() ?? string.Empty).ReplaceLineEndings("\r\n");
        if (!canContinue)
        {
            btnQuit.Visible = false;
            btnContinue.Text = "Close";
            btnContinue.Left = btnQuit.Left;
            btnContinue.DialogResult = DialogResult.OK;
        }
    }

    private void btnCopy_Click(object sender, EventArgs e)
    {
        Clipboard.SetText(Text + Environment.NewLine + lblMessage.Text + Environment.NewLine + textBoxDetails.Text);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }
}
