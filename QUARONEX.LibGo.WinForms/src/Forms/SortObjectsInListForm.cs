namespace QUARONEX.LibGo.WinForms.Forms;

using System.Collections;
using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Lets the user put the objects in another order with the up and down buttons; each object is
/// shown by its displayMember property. After OK the new order is in <see cref="SortedObjects"/>.
/// </summary>
public partial class SortObjectsInListForm : Form
{
    public SortObjectsInListForm(string title, string label, IEnumerable objects, string? displayMember = null, string? helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblName.Text = label + ":";
        listBoxObjects.DisplayMember = displayMember ?? string.Empty;
        foreach (object o in objects)
            listBoxObjects.Items.Add(o);
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    public List<object> SortedObjects => listBoxObjects.Items.Cast<object>().ToList();

    private void btnUp_Click(object sender, EventArgs e) => moveSelected(-1);

    private void btnDown_Click(object sender, EventArgs e) => moveSelected(1);

    /// <summary>Moves the selected object one place up (-1) or down (1); at the ends nothing moves.</summary>
    private void moveSelected(int step)
    {
        int index = listBoxObjects.SelectedIndex;
        int newIndex = index + step;
        if (index < 0 || newIndex < 0 || newIndex >= listBoxObjects.Items.Count)
            return;
        object item = listBoxObjects.Items[index];
        listBoxObjects.Items.RemoveAt(index);
        listBoxObjects.Items.Insert(newIndex, item);
        listBoxObjects.SelectedIndex = newIndex;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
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
