/*
 * Single-date dialog. The caller reads SpecifiedDate after OK, which copies the picker value;
 * Cancel leaves the field untouched.
 */
namespace QUARONEX.LibGo.WinForms.Forms;

using System.Globalization;

public partial class DatePickerForm : Form
{
    public DateTime SpecifiedDate;

    /// <summary>
    ///     format: https://docs.microsoft.com/en-us/dotnet/standard/base-types/custom-date-and-time-format-strings
    /// </summary>
    public DatePickerForm(string? name = null, string? hint = null, DateTime? initialDate = null, string? format = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        // A non-blank name becomes the title and, when no hint is given, the label text, so
        // "Start" gives "Start:". A non-null hint always wins, even when it is empty.
        if (!string.IsNullOrWhiteSpace(name))
        {
            Text = name;
            if (hint == null)
            {
                lblHint.Text = name + ":";
            }
        }

        if (hint != null)
        {
            lblHint.Text = hint;
        }

        // Without a format, the picker shows the current culture's short date pattern.
        dtpDate.CustomFormat = format ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

        // With no initial date, the picker opens on the current local date and time.
        if (initialDate != null)
        {
            dtpDate.Value = initialDate.Value;
        }
        else
        {
            dtpDate.Value = DateTime.Now;
        }
    }

    private void button_OK_Click(object sender, EventArgs e)
    {
        SpecifiedDate = dtpDate.Value;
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
