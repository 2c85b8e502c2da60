namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.Helpers;

/// <summary>
/// Picks a stored connection (the stored entries can be managed here too). On OK, ConnectionString holds the
/// chosen entry's id and entry, or null when not exactly one entry was selected.
/// </summary>
public partial class SelectConnectionStringForm : Form
{
    public SelectConnectionStringForm(ConnectionStore connectionStore)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        manageCredentialsControl.CredentialStore = connectionStore;
    }

    public (string connName, ConnectionStringEntry connString)? ConnectionString { get; private set; }

    private void btnOK_Click(object sender, EventArgs e)
    {
        ConnectionString = manageCredentialsControl.SelectedConnectionString;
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
