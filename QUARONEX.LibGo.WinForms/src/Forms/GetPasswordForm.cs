namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Asks for a password with hidden characters; after OK it is in <see cref="EnteredPassword"/>.
/// With showTwice it must be typed twice, and OK is refused while the two differ.
/// </summary>
public partial class GetPasswordForm : Form
{
    /// <summary>A null title keeps "Password".</summary>
    public GetPasswordForm(string? password, bool showTwice, string? title = null, string? helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        if (title != null)
        {
            Text = title;
        }

        textBoxPassword.Text = password ?? string.Empty;
        textBoxRepeat.Text = textBoxPassword.Text;
        if (!showTwice)
        {
            lblRepeat.Visible = false;
            textBoxRepeat.Visible = false;
            ClientSize = new Size(ClientSize.Width, ClientSize.Height - (textBoxRepeat.Bottom - textBoxPassword.Bottom));
        }

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    public string EnteredPassword => textBoxPassword.Text;

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (textBoxRepeat.Visible && textBoxRepeat.Text != textBoxPassword.Text)
        {
            MessageBoxEx.Show(this, "The passwords do not match.", Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            textBoxRepeat.Focus();
            return;
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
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
