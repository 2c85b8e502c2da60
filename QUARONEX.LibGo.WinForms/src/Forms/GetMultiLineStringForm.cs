namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Edits or shows a multi-line text; after OK it is in <see cref="TextString"/>. A read-only form
/// only shows the text, has a Close button instead of OK and Cancel, and may be shown modeless.
/// </summary>
public partial class GetMultiLineStringForm : Form
{
    /// <summary>A null label shows "title:".</summary>
    public GetMultiLineStringForm(string title, string? label = null, string? text = null, bool readOnly = false, bool wordWrap = false,
                                  CharacterCasing characterCasing = CharacterCasing.Normal, string? helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblName.Text = label ?? title + ":";
        textBoxString.WordWrap = wordWrap;
        textBoxString.ScrollBars = wordWrap ? ScrollBars.Vertical : ScrollBars.Both;
        textBoxString.CharacterCasing = characterCasing;
        // Lines typed with Enter become CR LF, so any line break shows as one in the text box.
        textBoxString.Text = (text ?? string.Empty).ReplaceLineEndings("\r\n");
        textBoxString.Select(0, 0);
        if (readOnly)
        {
            textBoxString.ReadOnly = true;
            btnOK.Visible = false;
            btnCancel.Text = "Close";
        }

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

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
