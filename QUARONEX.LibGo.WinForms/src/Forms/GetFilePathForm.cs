namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Asks for a file path (or a connection string typed in); the browse button picks a file with the
/// filter, remembering its folder under the restore key. After OK it is in <see cref="FilePath"/>.
/// </summary>
public partial class GetFilePathForm : Form
{
    private readonly string filter;
    private readonly string restoreKey;

    public GetFilePathForm(string title, string label, string? defaultPath, string filter, string restoreKey, string? helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        lblName.Text = label;
        textBoxPath.Text = defaultPath ?? string.Empty;
        this.filter = filter;
        this.restoreKey = restoreKey;
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    public string FilePath => textBoxPath.Text;

    private void btnBrowse_Click(object sender, EventArgs e)
    {
        string? file = GuiHelpers.BrowseFile(filter, 1, null, restoreKey, textBoxPath.Text);
        if (file != null)
            textBoxPath.Text = file;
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
