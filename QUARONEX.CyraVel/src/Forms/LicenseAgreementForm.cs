/*
 * Shows a borderless, round-cornered license dialog over a chosen splash bitmap; clicking the
 * license folder link enables Accept, and the two buttons close it with OK or Cancel.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.CyraVel.Forms;

public partial class LicenseAgreementForm : Form
{
    public LicenseAgreementForm(bool isExpress, string splash)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        Bitmap bmp;
        // A non-empty splash path takes priority over isExpress; if loading it fails, the default
        // Splash is used, even in express mode.
        if (!string.IsNullOrEmpty(splash))
        {
            try
            {
                bmp = new Bitmap(splash);
            }
            catch
            {
                bmp = ResCyraVelImages.Splash;
            }
        }
        else if (isExpress)
        {
            bmp = ResCyraVelImages.Splash_Express;
        }
        else
        {
            bmp = ResCyraVelImages.Splash;
        }

        // At any DpiScaling other than 1, a new bitmap is drawn at the size GetDpiScaledSize
        // returns for the original size.
        if (GuiHelpers.DpiScaling != 1)
        {
            bmp = new Bitmap(bmp, GuiHelpers.GetDpiScaledSize(bmp.Size));
        }
                
        BackgroundImage = bmp;
        // GDI leaves the right and bottom edges out of the region, hence the +1; 16 is the width
        // and height of the corner ellipse.
        Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, Width + 1, Height + 1, 16, 16));

    }

    [DllImport("gdi32", EntryPoint = "CreateRoundRectRgn")]
    private static extern nint CreateRoundRectRgn
    (
        int nLeftRect, // X-coordinate of upper-left corner rectangle
        int nTopRect, // Y-coordinate of upper-left corner rectangle
        int nRightRect, // X-coordinate of lower-right corner rectangle
        int nBottomRect, // Y-coordinate of lower-right corner rectangle
        int nWidthEllipse, // width of ellipse
        int nHeightEllipse // height of ellipse
    );

    private void linkLabel_licenseDir_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Accept is enabled before Process.Start, so it stays enabled even if opening the folder
        // throws.
        button_Accept.Enabled = true;
        var psi = new ProcessStartInfo
        {
            FileName = Path.Combine(MiscHelpers.ProgramFolder, "Licenses and Acknowledgments"),
            UseShellExecute = true,
            Verb = "open"
        };
        Process.Start(psi);
    }

    private void button_Accept_Click(object sender, EventArgs e)
    {
        // Setting DialogResult lets a ShowDialog caller tell acceptance (OK) from decline
        // (Cancel).
        DialogResult = DialogResult.OK;
        Close();
    }

    private void button_Decline_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }
}
