namespace QUARONEX.LibGo.WinForms.Forms;

/// <summary>Shows an HTML text (layer and service information) in a browser control.</summary>
public partial class BrowserForm : Form
{
    public BrowserForm(string title, string html)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        webBrowser.DocumentText = html;
    }

    /// <summary>Escape closes the form, also when it is shown modeless.</summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (keyData == Keys.Escape)
        {
            Close();
            return true;
        }

        return base.ProcessDialogKey(keyData);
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
