namespace QUARONEX.LibGo.WinForms.Forms;

using System.Globalization;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Asks for an X/Y pair. <see cref="Vector"/> holds the default until OK stores the entered
/// values, so it is the default again after Cancel.
/// </summary>
public partial class GetDVector2Form : Form
{
    public DVector2 Vector;

    public GetDVector2Form(string title, DVector2 def, string? helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        Vector = def;
        textBoxX.Text = def.X.ToString(CultureInfo.CurrentCulture);
        textBoxY.Text = def.Y.ToString(CultureInfo.CurrentCulture);
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    /// <summary>Shows the info text above the coordinates; the form grows by its height.</summary>
    protected void ShowInfo(string? info)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }

        lblInfo.Text = info;
        lblInfo.Visible = true;
        var shift = lblInfo.Bottom + 8 - textBoxX.Top;
        foreach (Control control in new Control[] { lblX, textBoxX, lblY, textBoxY })
        {
            control.Top += shift;
        }

        ClientSize = new Size(ClientSize.Width, ClientSize.Height + shift);
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (!tryParse(textBoxX, out var x) || !tryParse(textBoxY, out var y))
        {
            return;
        }

        Vector = new DVector2(x, y);
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>A text that is no number is reported, and the focus goes to its box.</summary>
    private bool tryParse(TextBox textBox, out double value)
    {
        if (GetNumberForm.TryParseNumber(textBox.Text, out value))
        {
            return true;
        }

        MessageBoxEx.Show(this, ResLibGoStrings.Invalid_number_entered_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        textBox.Focus();
        return false;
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
