/*
 * Drop-down editor that sets a number through a NumericUpDown and a TrackBar kept in step,
 * reporting each change to the owning NumberTypeEditor via SetValue. startEditing loads the value
 * and shows the form through the editor service's DropDownControl; closing the form closes the
 * drop-down again. The changing flag stops the two controls from re-triggering each other while
 * one is being updated.
 */
namespace QUARONEX.LibGo.WinForms.Forms;

using System.Windows.Forms.Design;
using QUARONEX.LibGo.WinForms.UITypeEditors;

public partial class EditNumberForm : Form
{
    private IWindowsFormsEditorService? wfes;
    private bool changing;
    public bool m_EscapePressed;
    private NumberTypeEditor parent;

    public EditNumberForm(decimal min, decimal max, int decimals)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        // A form must be non-top-level to be hosted as a child control, as the drop-down does.
        TopLevel = false;
        // Setting DecimalPlaces, Maximum and Minimum can change Value and raise ValueChanged; the
        // flag keeps those events out of valueChanged.
        changing = true;
        numericUpDown1.DecimalPlaces = decimals;
        // The step is one two-hundredth of the range, matching the track bar's 200 positions. For
        // 0..10 with 2 decimals it is 0.05, while 0..1 with 0 decimals rounds to 0 and falls back
        // to 1.
        var increment = Math.Round((max - min) / 200, decimals);
        if (increment == 0 && decimals >= 2)
        {
            increment = 0.01m;
        }
        else if (increment == 0 && decimals == 1)
        {
            increment = 0.1m;
        }
        else if (increment == 0)
        {
            increment = 1;
        }

        numericUpDown1.Increment = increment;
        numericUpDown1.Maximum = max;
        numericUpDown1.Minimum = min;
        changing = false;
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void EditNumeric_Closed(object sender, FormClosedEventArgs e)
    {
        //Free the dropdown with the editor
        wfes!.CloseDropDown();
    }

    private void trackBar1_ValueChanged(object sender, EventArgs e)
    {
        if (!changing)
        {
            valueChanged(true);
        }
    }

    private void numericUpDown1_ValueChanged(object sender, EventArgs e)
    {
        if (!changing)
        {
            valueChanged(false);
        }
    }

    private void valueChanged(bool fromTrackbar)
    {
        changing = true;
        // Track bar position p maps to min + p × (max − min) / 200, rounded to the decimal places.
        // For 0..10, position 50 gives 2.5, and the inverse formula below maps 2.5 back to 50,
        // truncating to an integer.
        if (fromTrackbar)
        {
            // https://math.stackexchange.com/questions/914823/shift-numbers-into-a-different-range#
            numericUpDown1.Value = Math.Round(((trackBar1.Value * (numericUpDown1.Maximum - numericUpDown1.Minimum)) / 200) + numericUpDown1.Minimum, numericUpDown1.DecimalPlaces);
        }
        else
        {
            trackBar1.Value = (int)(((numericUpDown1.Value - numericUpDown1.Minimum) / (numericUpDown1.Maximum - numericUpDown1.Minimum)) * 200);
        }

        parent.SetValue(numericUpDown1.Value);
        changing = false;
    }

    //Be able to usw Escape for abord
    protected override bool ProcessDialogKey(Keys key)
    {
        if (key == Keys.Escape)
        {
            // The flag is only set here, before normal dialog-key handling runs.
            m_EscapePressed = true;
        }

        return base.ProcessDialogKey(key);
    }

    public void startEditing(IServiceProvider provider, NumberTypeEditor parent, decimal value)
    {
        this.parent = parent;
        value = Math.Round(value, numericUpDown1.DecimalPlaces);
        // A value outside the range after rounding leaves both controls as they were.
        if (value >= numericUpDown1.Minimum && value <= numericUpDown1.Maximum)
        {
            changing = true;
            numericUpDown1.Value = value;
            trackBar1.Value = (int)(((numericUpDown1.Value - numericUpDown1.Minimum) / (numericUpDown1.Maximum - numericUpDown1.Minimum)) * 200);
            changing = false;
        }

        //Grab the editor service to open the dropdown for us
        wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        // DropDownControl shows this form; wfes is kept so EditNumeric_Closed can call
        // CloseDropDown.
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
