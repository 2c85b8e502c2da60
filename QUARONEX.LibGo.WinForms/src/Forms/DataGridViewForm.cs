/*
 * Shows tabular data in a grid dialog. The grid is bound either to a DataTable or to a list of
 * objects whose named properties become text columns. It starts read-only with full-row selection
 * from the designer. The DataTable constructor can switch it to in-cell editing, while the list
 * constructor keeps it read-only with no new-row line. Closing the form unbinds the grid.
 */
namespace QUARONEX.LibGo.WinForms.Forms;

using Collections;
using Controls;

public partial class DataGridViewForm : Form
{
    public DataGridViewForm(
        string title, DataTable table, bool showColumnHeaders = true, bool editable = false, bool allowUserToAddRows = false)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        SetTable(table);
        // Editing replaces the designer's programmatic, read-only, whole-row setup with
        // edit-on-enter and single-cell selection.
        if (editable)
        {
            dataGridView1.ReadOnly = false;
            dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
        }

        dataGridView1.ColumnHeadersVisible = showColumnHeaders;
        dataGridView1.AllowUserToAddRows = allowUserToAddRows;
    }

    public DataGridViewForm(
        string title, List<object> table, List<string> propertyNames, List<string>? fieldNames = null,
        bool showColumnHeaders = true)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;

        dataGridView1.AutoGenerateColumns = false; // Disable auto-generation of Columns because they often will not match exactly our list of properties.

        for (var _ = 0; _ < propertyNames.Count; _++)
        {
            var propertyName = propertyNames[_];
            var fieldName = propertyName;
            // A column takes its name from fieldNames, falling back to the property name when
            // fieldNames is null or shorter. For properties A, B, C and field names [x], the
            // columns are named x, B, C.
            if (fieldNames != null && _ < fieldNames.Count)
            {
                fieldName = fieldNames[_];
            }

            var newColumn = new DataGridViewTextBoxColumn { Name = fieldName, DataPropertyName = propertyName };
            dataGridView1.Columns.Add(newColumn);
        }

        dataGridView1.DataSource = new SortedBindingList<object>(table);
        dataGridView1.ColumnHeadersVisible = showColumnHeaders;
        dataGridView1.AllowUserToAddRows = false;
    }

    /// <summary>
    /// Can be called again later to swap in another table; Refresh redraws the grid with the new
    /// source.
    /// </summary>
    public void SetTable(DataTable table)
    {
        dataGridView1.DataSource = table;
        dataGridView1.Refresh();
    }

    #region protected region

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        try
        {
            base.OnFormClosed(e);
            // The grid is unbound only after base handling runs. Any exception here is logged and
            // not rethrown, so it does not escape the close.
            dataGridView1.DataSource = null;
        }
        catch (Exception ex)
        {
            LibGo.Helpers.GlobalLog.LogError(ex);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion
}
