namespace QUARONEX.LibGo.WinForms.Forms;

using System.Globalization;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Asks for one number, optionally with a check box for an option. OK accepts only a number that
/// parses; it is then in <see cref="number"/> and the check box state in <see cref="option"/>.
/// </summary>
public partial class GetNumberForm : Form
{
    /// <summary>The default value until OK stores the entered one.</summary>
    public double number;

    /// <summary>The state of the option check box (false when the form shows none).</summary>
    public bool option;

    /// <summary>The label shows "name:".</summary>
    public GetNumberForm(string name, double defaultVal, string? helpTopic = null)
        : this(name, null, defaultVal, null, false, helpTopic)
    {
    }

    public GetNumberForm(string title, string? label, double defaultVal, string? helpTopic = null)
        : this(title, label, defaultVal, null, false, helpTopic)
    {
    }

    /// <summary>A null optionText shows no check box.</summary>
    public GetNumberForm(string title, string? label, double defaultVal, string? optionText, bool optionDefault, string? helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblName.Text = label ?? title + ":";
        number = defaultVal;
        option = optionDefault;
        textBoxNumber.Text = defaultVal.ToString(CultureInfo.CurrentCulture);
        if (optionText != null)
        {
            checkBoxOption.Text = optionText;
            checkBoxOption.Checked = optionDefault;
        }
        else
        {
            checkBoxOption.Visible = false;
            ClientSize = new Size(ClientSize.Width, ClientSize.Height - (btnOK.Top - checkBoxOption.Top));
        }

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    /// <summary>
    /// Reads a number in the current culture, or else in the invariant one, so "1.5" is taken
    /// where the comma is the decimal separator too.
    /// </summary>
    internal static bool TryParseNumber(string text, out double value)
    {
        return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value)
               || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (!TryParseNumber(textBoxNumber.Text, out var value))
        {
            MessageBoxEx.Show(this, ResLibGoStrings.Invalid_number_entered_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            textBoxNumber.Focus();
            return;
        }

        number = value;
        option = checkBoxOption.Checked;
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
