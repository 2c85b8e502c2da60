namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.WinForms.UITypeEditors;

/// <summary>
/// Edits the text and the horizontal alignment of a <see cref="UITypeEditors.TextBlock"/>; the text
/// box shows the chosen alignment. After OK the edit is in <see cref="TextBlock"/>.
/// </summary>
public partial class GetTextForm : Form
{
    /// <summary>A null text block starts empty and left-aligned.</summary>
    public GetTextForm(TextBlock? textBlock)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        var start = new TextBlock(textBlock);
        comboBoxAlignment.Items.AddRange(Enum.GetValues<HorizontalAlignment>().Cast<object>().ToArray());
        comboBoxAlignment.SelectedItem = start.HorizontalAlignment;
        textBoxText.TextAlign = start.HorizontalAlignment;
        textBoxText.Text = (start.Text ?? string.Empty).ReplaceLineEndings("\r\n");
    }

    /// <summary>A new text block from the text and alignment shown.</summary>
    public TextBlock TextBlock => new TextBlock(textBoxText.Text, textBoxText.TextAlign);

    private void comboBoxAlignment_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (comboBoxAlignment.SelectedItem is HorizontalAlignment alignment)
        {
            textBoxText.TextAlign = alignment;
        }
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
