using System.Reflection;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.CyraVel.Forms;

public partial class RoundSplashForm : Form
{
    public RoundSplashForm(bool isExpress, string splash)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        // A custom path takes priority; if it can't be loaded, the empty catch keeps the
        // designer's Splash, even when isExpress is true.
        if (!string.IsNullOrEmpty(splash))
        {
            try
            {
                var temp = new Bitmap(splash);
                BackgroundImage = temp;
            }
            catch
            {
            }
        }
        else if (isExpress)
        {
            BackgroundImage = ResCyraVelImages.Splash_Express;
        }

        // Bitness comes from the running process, so a 32-bit process on 64-bit Windows shows
        // 32bit.
        var crs = Environment.Is64BitProcess ? "64bit" : "32bit";

        lblVersion.Text = "Version " + CyraVelVersion.InformationalVersion + "  " + crs;
        lblCopyright.Text = AssemblyCopyright;
        // This is the same 16-pixel rounded region as the license form; the +1 makes up for GDI
        // leaving out the right and bottom edges.
        Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, Width + 1, Height + 1, 16, 16));
    }

    /// <summary>
    /// Each of these properties reads the first matching attribute of the assembly that contains
    /// this form and returns an empty string when there is none.
    /// </summary>
    public string AssemblyProduct
    {
        get
        {
            var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute),
                false);
            return attributes.Length == 0 ? "" : ((AssemblyProductAttribute)attributes[0]).Product;
        }
    }

    public string AssemblyCopyright
    {
        get
        {
            var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute),
                false);
            return attributes.Length == 0 ? "" : ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }
    }

    public string AssemblyCompany
    {
        get
        {
            var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute),
                false);
            return attributes.Length == 0 ? "" : ((AssemblyCompanyAttribute)attributes[0]).Company;
        }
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
}
