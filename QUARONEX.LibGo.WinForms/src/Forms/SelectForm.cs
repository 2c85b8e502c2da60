namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Offers strings in a combo box. Exclusive allows only the listed values; otherwise any text may
/// be typed. OK needs a non-empty choice, which is then in <see cref="SelectedString"/>.
/// </summary>
public partial class SelectForm : Form
{
    /// <summary>A null label shows "title:"; preSelected -1 (or any index out of range) selects nothing.</summary>
    public SelectForm(string title, string? label, List<string> values, int preSelected, bool exclusive, string? helpTopic)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblName.Text = label ?? title + ":";
        comboBoxValues.DropDownStyle = exclusive ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        comboBoxValues.Items.AddRange(values.Cast<object>().ToArray());
        if (preSelected >= 0 && preSelected < values.Count)
        {
            comboBoxValues.SelectedIndex = preSelected;
        }

        // The list opens wide enough for the longest value.
        foreach (var value in values)
        {
            comboBoxValues.DropDownWidth = Math.Max(comboBoxValues.DropDownWidth, TextRenderer.MeasureText(value, comboBoxValues.Font).Width + SystemInformation.VerticalScrollBarWidth);
        }

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    public string SelectedString => comboBoxValues.Text;

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(comboBoxValues.Text))
        {
            comboBoxValues.Focus();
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
