/*
 * Asks for a date, a time, or both, as chosen by a format hint, and returns the result in
 * SelectedValue after OK. The constructor settles the kind, decides which controls are visible and
 * fills them through setDateTime; the Now button refills them the same way. On OK, the picker's
 * date and the time parsed from the text box are joined with the chosen kind. Bad or missing input
 * shows a message and keeps the dialog open.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Forms;


public partial class DateTimePickerForm : Form
{
    public readonly bool Nullable;
    public readonly DateTimeKind Kind;
    /// <summary>
    /// make label and textbox visible or not
    /// </summary>
    public readonly bool WithDate;
    /// <summary>
    /// make label and textbox visible or not
    /// </summary>
    public readonly bool WithTime;
    public readonly string? TimeFormat;
    private readonly string[] TimeFormats;
    public DateTime? SelectedValue;

    /// <summary>
    ///     format: https://docs.microsoft.com/en-us/dotnet/standard/base-types/custom-date-and-time-format-strings
    /// </summary>
    public DateTimePickerForm(
        string? name = null, string? hint = null, DateTime? initialTime = null, string? formatHints = null,
        DateTimeKind kind = DateTimeKind.Unspecified, bool nullable = false)
    {
        Kind = kind;
        Nullable = nullable;
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        // An unspecified kind is taken from a UTC initial value, so passing a UTC time makes the
        // dialog UTC and adds the [UTC] suffix. A non-blank name then replaces the whole title,
        // suffix included.
        if (Kind == DateTimeKind.Unspecified && initialTime.HasValue && initialTime.Value.Kind == DateTimeKind.Utc)
        {
            Kind = DateTimeKind.Utc;
        }

        if (Kind == DateTimeKind.Utc)
        {
            Text = Text + " [UTC]";
        }

        if (!string.IsNullOrWhiteSpace(name))
        {
            Text = name;
        }

        lblHint.Text = string.IsNullOrEmpty(hint) ? Text : hint;
        if (string.IsNullOrWhiteSpace(formatHints))
        {
            formatHints = "yyyy-MM-dd HH:mm:ss";
        }

        // A hint containing FF, ss or mm, tested in that order, turns on the time field with the
        // matching format. The tests ignore case, so a hint of just yyyy-MM-dd also matches mm
        // through its month part and shows an HH:mm time field.
        WithDate = formatHints.Contains('y', StringComparison.OrdinalIgnoreCase);
        // Parsing on OK accepts all three formats whatever TimeFormat is, so 14:30 is accepted in
        // an HH:mm:ss field.
        TimeFormats = ["HH:mm:ss.FFF", "HH:mm:ss", "HH:mm"];
        if (formatHints.Contains("FF", StringComparison.OrdinalIgnoreCase))
        {
            WithTime = true;
            TimeFormat = "HH:mm:ss.FFF";
        }
        else if (formatHints.Contains("ss", StringComparison.OrdinalIgnoreCase))
        {
            WithTime = true;
            TimeFormat = "HH:mm:ss";
        }
        else if (formatHints.Contains("mm", StringComparison.OrdinalIgnoreCase))
        {
            WithTime = true;
            TimeFormat = "HH:mm";
        }
        else
        {
            WithTime = false;
        }

        labelTime.Visible = timeTextBox.Visible = buttonNow.Visible = WithTime;
        labelDate.Visible = dateTimePicker1.Visible = WithDate;
        if (WithDate)
        {
            dateTimePicker1.setFormat(DateTimePickerFormat.Custom, "yyyy-MM-dd");
        }

        // The picker is cleared first, so a nullable dialog without an initial value opens empty.
        // A non-nullable one is filled with the current time in the chosen kind.
        dateTimePicker1.Value = null;
        if (initialTime != null)
        {
            setDateTime(initialTime.Value);
        }
        else
        {
            if (!Nullable)
            {
                setDateTime(Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now);
            }
        }
    }

    private void setDateTime(DateTime value)
    {
        if (WithTime)
        {
            timeTextBox.Text = value.ToString(TimeFormat);
        }

        if (WithDate)
        {
            // Only the date part goes to the picker, with its kind dropped; button_OK_Click
            // reapplies Kind when reading it back.
            dateTimePicker1.Value = value.Date.ChangeKind(DateTimeKind.Unspecified);
        }
    }

    private void button_OK_Click(object sender, EventArgs e)
    {
        try
        {
            DateTime? value = null;
            if (WithDate)
            {
                if (dateTimePicker1.Value != null)
                {
                    value = ((DateTime)dateTimePicker1.Value).Date.ChangeKind(Kind);
                }
            }

            if (WithTime && (timeTextBox.TextLength > 0))
            {
                // With no date shown or picked, GetValueOrDefault supplies the default DateTime's
                // date, and only the typed time is set on it. ParseExact throws on text matching
                // none of TimeFormats, and the catch turns that into the input message.
                value = new DateTime(DateOnly.FromDateTime(value.GetValueOrDefault()), TimeOnly.ParseExact(timeTextBox.Text, TimeFormats), Kind);
            }

            // Empty input on a non-nullable dialog is rejected, and the form stays open.
            if (!Nullable && (value == null))
            {
                MessageBoxEx.Show(ResLibGoStrings.Check_your_input, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
                return;
            }

            SelectedValue = value;
        }
        catch
        {
            MessageBoxEx.Show(ResLibGoStrings.Check_your_input, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
            return;
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void buttonNow_Click(object sender, EventArgs e)
    {
        setDateTime(Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now);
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
