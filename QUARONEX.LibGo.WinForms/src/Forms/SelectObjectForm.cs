namespace QUARONEX.LibGo.WinForms.Forms;

using System.Collections;

/// <summary>
/// Offers objects in a combo box (each shown by its displayMember, or its text without one). OK needs a choice,
/// which is then in <see cref="SelectedObject"/>.
/// </summary>
public partial class SelectObjectForm : Form
{
    /// <summary>A null label shows "title:"; a preSelected object not in the list selects nothing.</summary>
    public SelectObjectForm(string title, string? label, IEnumerable values, object? preSelected = null, string? displayMember = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblName.Text = label ?? title + ":";
        comboBoxValues.DropDownStyle = ComboBoxStyle.DropDownList;
        if (displayMember != null)
        {
            comboBoxValues.DisplayMember = displayMember;
        }
        comboBoxValues.Items.AddRange(values.Cast<object>().ToArray());
        if (preSelected != null)
        {
            comboBoxValues.SelectedItem = preSelected;
        }
    }

    public object? SelectedObject => comboBoxValues.SelectedItem;

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (comboBoxValues.SelectedItem == null)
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
