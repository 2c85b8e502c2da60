namespace QUARONEX.LibGo.WinForms.Forms;

using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;

/// <summary>
/// Edits the properties of a PropBag in a property grid; the edits go straight into the bag.
/// With warnEmpty, OK lists the editable values left empty and asks whether to go on.
/// </summary>
public partial class GetPropertiesForm : Form
{
    private readonly bool warnEmpty;

    /// <summary>showHelp shows the grid's description area.</summary>
    public GetPropertiesForm(string title, bool warnEmpty, bool showHelp, PropBag propBag)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        this.warnEmpty = warnEmpty;
        propertyGrid.HelpVisible = showHelp;
        propertyGrid.SelectedObject = propBag;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        if (warnEmpty)
        {
            var empty = new List<string>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(propertyGrid.SelectedObject))
            {
                if (property.IsBrowsable && !property.IsReadOnly && property.GetValue(propertyGrid.SelectedObject) is null or "")
                {
                    empty.Add(property.DisplayName);
                }
            }

            if (empty.Count > 0
                && MessageBoxEx.Show(this, "These values are empty:\n" + string.Join("\n", empty) + "\n\nContinue anyway?", Text,
                                     MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) != MessageBoxExResult.Yes)
            {
                return;
            }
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
