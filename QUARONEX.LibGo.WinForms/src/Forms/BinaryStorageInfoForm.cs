namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Shows what a binary storage file holds: its totals in a property grid and one row per stored
/// object below.
/// </summary>
public partial class BinaryStorageInfoForm : Form
{
    public BinaryStorageInfoForm(BinaryStorageInfo info)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = info.FilePath;
        propertyGrid.SelectedObject = info;
        dataGridViewObjects.DataSource = info.StoredObjects;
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
