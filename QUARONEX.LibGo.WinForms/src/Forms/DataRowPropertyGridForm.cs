/*
 * Shows one DataRow as properties. The constructor loads the row's columns into a PropBag, leaving
 * out excludeColumns and marking reaonlyColumns read-only by index, and hands the bag to the
 * PropertyGrid. OK and Cancel only set the dialog result and close, so edits live in the bag.
 */
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.WinForms.Forms;

public partial class DataRowPropertyGridForm : Form
{
    public DataRowPropertyGridForm(string name, DataRow dataRow, List<int> reaonlyColumns, List<int> excludeColumns)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = name;
        PropBag = new PropBag();
        PropBag.addPropertiesFromDataRow(null, null, dataRow, reaonlyColumns, excludeColumns);
        propertyGrid1.SelectedObject = PropBag;
    }

    private readonly PropBag PropBag;

    private void button_OK_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void button_cancel_Click(object sender, EventArgs e)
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
