namespace QUARONEX.LibGo.WinForms.Forms;

using System.Windows.Forms.Design;
using QUARONEX.LibGo.WinForms.UITypeEditors;

/// <summary>
/// Drop-down of the <see cref="TimeSpanTypeEditor"/>: days, hours, minutes and seconds in spin
/// boxes. Every change is pushed to the editor at once; Escape is recorded in m_EscapePressed so
/// the editor can return the old value.
/// </summary>
public partial class EditTimeSpanForm : Form
{
    private IWindowsFormsEditorService? wfes;
    private bool changing;
    public bool m_EscapePressed;
    private TimeSpanTypeEditor parent;

    public EditTimeSpanForm()
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        TopLevel = false;
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// The drop-down must be closed explicitly. wfes is only set by startEditing.
    /// </summary>
    private void EditTimeSpan_Closed(object sender, FormClosedEventArgs e)
    {
        wfes!.CloseDropDown();
    }

    /// <summary>
    /// The parts are summed, so e.g. 90 minutes need not be split by hand; a negative span shows
    /// all parts negative.
    /// </summary>
    private void numericUpDown_ValueChanged(object sender, EventArgs e)
    {
        if (!changing)
        {
            parent.SetValue(TimeSpan.FromDays((double)numericUpDownDays.Value) + TimeSpan.FromHours((double)numericUpDownHours.Value)
                            + TimeSpan.FromMinutes((double)numericUpDownMinutes.Value) + TimeSpan.FromSeconds((double)numericUpDownSeconds.Value));
        }
    }

    protected override bool ProcessDialogKey(Keys key)
    {
        // Only records the key. Closing is still left to the base handling.
        if (key == Keys.Escape)
        {
            m_EscapePressed = true;
        }

        return base.ProcessDialogKey(key);
    }

    public void startEditing(IServiceProvider provider, TimeSpanTypeEditor parent, TimeSpan value)
    {
        this.parent = parent;
        changing = true;
        numericUpDownDays.Value = value.Days;
        numericUpDownHours.Value = value.Hours;
        numericUpDownMinutes.Value = value.Minutes;
        numericUpDownSeconds.Value = value.Seconds + value.Milliseconds / 1000m;
        changing = false;

        //Grab the editor service to open the dropdown for us
        wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        // Blocks until the drop-down closes. Without the service nothing is shown.
        wfes?.DropDownControl(this);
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
