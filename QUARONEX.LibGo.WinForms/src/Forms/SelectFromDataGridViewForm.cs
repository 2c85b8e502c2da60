namespace QUARONEX.LibGo.WinForms.Forms;

using Collections;

/// <summary>
/// Lists objects with one column per property name; OK (or a double-click on a row) returns the
/// chosen one in <see cref="SelectedObject"/>.
/// </summary>
public partial class SelectFromDataGridViewForm : Form
{
    public SelectFromDataGridViewForm(string title, List<object> objects, List<string> propertyNames)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        // Only the named properties get columns.
        dataGridView1.AutoGenerateColumns = false;
        foreach (var propertyName in propertyNames)
        {
            dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { Name = propertyName, DataPropertyName = propertyName });
        }

        dataGridView1.DataSource = new SortedBindingList<object>(objects);
    }

    /// <summary>The object of the current row; null when none is chosen.</summary>
    public object? SelectedObject => dataGridView1.CurrentRow?.DataBoundItem;

    private void btnOK_Click(object? sender, EventArgs e)
    {
        if (SelectedObject == null)
        {
            return;
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    private void btnCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void dataGridView1_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
    {
        if (e.RowIndex >= 0)
        {
            btnOK_Click(sender, e);
        }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        dataGridView1.DataSource = null;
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
