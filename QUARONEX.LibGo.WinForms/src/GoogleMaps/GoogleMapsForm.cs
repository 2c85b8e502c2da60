namespace QUARONEX.LibGo.WinForms.GoogleMaps;

using System.Diagnostics;
using System.Globalization;

/// <summary>
/// Shows Google Maps (satellite view) at a position, in this form's browser control or, with
/// <see cref="useDefaultWebBrowser"/>, in the system's default web browser.
/// </summary>
public partial class GoogleMapsForm : Form
{
    /// <summary>Open the map in the default web browser instead of this form.</summary>
    public static bool useDefaultWebBrowser;

    /// <summary>The Google Maps page: {0} latitude, {1} longitude, {2} altitude in metres.</summary>
    public static string UrlFormat = "https://www.google.com/maps/@{0},{1},{2:0}m/data=!3m1!1e3";

    /// <summary>The open form, reused by the next showWindow.</summary>
    private static GoogleMapsForm? openForm;

    public GoogleMapsForm()
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
    }

    /// <summary>
    /// Opens the map centred on lon/lat (WGS84 degrees) as seen from altitude metres.
    /// </summary>
    public static void showWindow(double lon, double lat, double altitude)
    {
        string url = string.Format(CultureInfo.InvariantCulture, UrlFormat, lat, lon, altitude);
        if (useDefaultWebBrowser)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            return;
        }
        if (openForm == null || openForm.IsDisposed)
            openForm = new GoogleMapsForm();
        openForm.webBrowser.Navigate(url);
        openForm.Show();
        openForm.BringToFront();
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
