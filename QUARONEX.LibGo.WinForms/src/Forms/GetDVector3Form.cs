namespace QUARONEX.LibGo.WinForms.Forms;

using System.Globalization;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

/// <summary>
/// Asks for X, Y and Z. <see cref="Vector"/> holds the default until OK stores the entered
/// values, so it is the default again after Cancel.
/// </summary>
public partial class GetDVector3Form : Form
{
    public DVector3 Vector;

    public GetDVector3Form(string title, DVector3 def)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        Vector = def;
        textBoxX.Text = def.X.ToString(CultureInfo.CurrentCulture);
        textBoxY.Text = def.Y.ToString(CultureInfo.CurrentCulture);
        textBoxZ.Text = def.Z.ToString(CultureInfo.CurrentCulture);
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
        foreach (Control control in new Control[] { lblX, textBoxX, lblY, textBoxY, lblZ, textBoxZ })
        {
            control.Top += shift;
        }

        ClientSize = new Size(ClientSize.Width, ClientSize.Height + shift);
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (!tryParse(textBoxX, out var x) || !tryParse(textBoxY, out var y) || !tryParse(textBoxZ, out var z))
        {
            return;
        }

        Vector = new DVector3(x, y, z);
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
