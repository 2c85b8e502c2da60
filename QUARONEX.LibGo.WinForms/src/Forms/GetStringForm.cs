/*
 * Shows a modal single-line text prompt: the constructor builds the layout, then sets the title,
 * label, casing and default text, and OK or Cancel sets the dialog result and closes, after which
 * the caller reads TextString.
 */
namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>Asks for a single line of text; after OK it is in <see cref="TextString"/>.</summary>
public partial class GetStringForm : Form
{
    /// <summary>The title is name and the label "name:".</summary>
    public GetStringForm(string name, string? defaultVal, CharacterCasing characterCasing = CharacterCasing.Normal, string? helpTopic = null)
    {
        InitializeComponent();
        // Called after InitializeComponent, so the designer-created controls already exist.
        GuiHelpers.FixDpiScalingIssues(this);
        Text = name;
        lblName.Text = name + ":";
        textBoxString.CharacterCasing = characterCasing;
        // A null default leaves the box empty.
        textBoxString.Text = defaultVal ?? string.Empty;
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    /// <summary>
    /// Reads the box live, so it already reflects the chosen CharacterCasing.
    /// </summary>
    public string TextString => textBoxString.Text;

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
