using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Settings;

/// <summary>
/// GPS in the running CyraVel: a GPS receiver's NMEA sentences. Under Wine 8 a COM port that is a
/// pseudo-terminal does not open (.NET's SerialPort.Open: "Request not supported.", Wine's modem-status requests
/// fail on a pty), so the sentences come from the NMEA reader's own replay file, GPSTest.txt in the program folder,
/// which it reads in place of the port (a real UART, such as this machine's /dev/ttyS0 as COM1, opens, but nothing can be
/// written into it). The location service's positions come from the file that CV_LOCATION_FILE names, which the
/// System.Device stand-in reads.
/// </summary>
[Collection("Viewer")]
public class ViewerGpsTests(ViewerFixture viewer)
{
    /// <summary>
    /// GPS > Connect (COM port provider, 38400 baud): the NMEA fix (GGA 4807.038 N, 01131.000 E, 545.4 m, 8
    /// satellites; RMC; GSA PDOP 2.5) is the device's signal (48.1173 N, 11.516667 E) and the position marker on the
    /// map; the sky plot draws the GSV satellite 04 (elevation 45, azimuth 45) with its number beside it.
    /// </summary>
    [Fact]
    public void NmeaFixShowsOnTheMapAndInTheSkyPlot()
    {
        string replay = Path.Combine(QUARONEX.LibGo.Helpers.MiscHelpers.ProgramFolder, "GPSTest.txt");
        File.WriteAllText(replay,
            "$GPRMC,120000,A,4807.038,N,01131.000,E,0.0,90.0,141226,,*00\r\n" +
            "$GPGSA,A,3,04,05,09,,,,,,,,,,2.5,1.3,2.1*00\r\n" +
            "$GPGSV,1,1,03,04,45,045,40,05,30,180,35,09,60,270,42*00\r\n" +
            "$GPGGA,120000,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*00\r\n" +
            "$GPRMC,120001,A,4807.038,N,01131.000,E,0.0,90.0,141226,,*00\r\n");
        try
        {
            GpsSignal? signal = null;
            DVector3 projected = default;
            Bitmap? sky = null;
            viewer.Run(() =>
            {
                var main = viewer.Viewer;
                var device = main.GpsDevice;
                main.GpsSettings.ProviderType = LocationProviderType.ComPort;
                main.GpsSettings.ComPort = "COM7";
                main.GpsSettings.BaudRate = 38400;
                main.GpsSettings.CreateGpsLog = false;
                main.GpsSettings.Wgs84EllipsoidHeight = false;
                device.GpsSignalUpdatedEvent += (valid, s, p) => { if (valid) { signal = s; projected = p; } };
                MenuItem("menuItem_GPS_Connect").PerformClick();
                Assert.True(device.IsActive);
                MenuItem("menuItem_GPS_SkyPlot").PerformClick();
                var plot = Application.OpenForms.OfType<GpsSkyPlotForm>().Single();
                var until = DateTime.UtcNow.AddSeconds(20);
                while (signal == null && DateTime.UtcNow < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                sky = (Bitmap)Ui.Find<PictureBox>(plot, "pictureBox_SkyPlot").Image.Clone();
                var marker = main.GraphicElements.OfType<RotatedPointSymbolWithHeightLabel>().Single(g => g.Name == "GpsPosition");
                Assert.NotNull(marker.Point);
                Assert.Equal((projected.X, projected.Y), (marker.Point.X, marker.Point.Y));
                MenuItem("menuItem_GPS_Disconnect").PerformClick();
            });

            Assert.NotNull(signal);
            Assert.Equal(48.1173, signal.Lat, 6);
            Assert.Equal(11.516667, signal.Lon, 6);
            Assert.Equal(545.4, signal.Altitude, 6);
            Assert.Equal(8, signal.NumSatellites);
            Assert.Equal(2.5, signal.Pdop);
            Assert.Equal(["04", "05", "09"], signal.Satellites.Select(s => s.PRN).Order());
            // satellite 04 at 45 degrees elevation, azimuth 45: 98.25 px from the centre (207, 207) of the
            // 414 px plot, i.e. at (276, 138); its number is written in black right below and beside it
            Assert.Contains(Enumerable.Range(277, 20).SelectMany(x => Enumerable.Range(139, 14).Select(y => sky!.GetPixel(x, y))), c => c.R < 100 && c.G < 100 && c.B < 100);
        }
        finally
        {
            File.Delete(replay);
        }
    }

    /// <summary>
    /// GPS > Connect with the Windows location service as the provider: the System.Device stand-in reports the file's
    /// two positions a second apart (47.5 N 9.25 E 400 m, then 47.6 N 9.35 E without a height); each is the device's
    /// signal (99 satellites and PDOP 99, the reader's "unknown", with no accuracy given), the position marker on the
    /// map follows them, and the sky plot is drawn again for each (with no satellites: the service names none).
    /// </summary>
    [Fact]
    public void LocationServicePositionsShowOnTheMapAndInTheSkyPlot()
    {
        string positions = Path.Combine(Directory.CreateTempSubdirectory("cv24g").FullName, "positions.txt");
        File.WriteAllText(positions, "47.5 9.25 400\n47.6 9.35\n");
        Environment.SetEnvironmentVariable("CV_LOCATION_FILE", positions);
        var signals = new List<(GpsSignal Signal, DVector3 Projected, Image? Sky)>();
        DPoint? marker = null;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var settings = main.GpsSettings;
            var (provider, frequency) = (settings.ProviderType, settings.PositionUpdateFrequency);
            try
            {
                settings.ProviderType = LocationProviderType.WindowsLocation;
                settings.PositionUpdateFrequency = 0;
                settings.CreateGpsLog = false;
                MenuItem("menuItem_GPS_Connect").PerformClick();
                Assert.True(main.GpsDevice.IsActive);
                MenuItem("menuItem_GPS_SkyPlot").PerformClick();
                var plot = Ui.Find<PictureBox>(Application.OpenForms.OfType<GpsSkyPlotForm>().Single(), "pictureBox_SkyPlot");
                var before = plot.Image;
                // after the plot's own handler
                main.GpsDevice.GpsSignalUpdatedEvent += (valid, s, p) => { if (valid) signals.Add((s, p, plot.Image)); };
                var until = DateTime.UtcNow.AddSeconds(20);
                while (signals.Count < 2 && DateTime.UtcNow < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                marker = main.GraphicElements.OfType<RotatedPointSymbolWithHeightLabel>().Single(g => g.Name == "GpsPosition").Point;
                Assert.DoesNotContain(before, signals.Select(s => s.Sky));
                MenuItem("menuItem_GPS_Disconnect").PerformClick();
            }
            finally
            {
                Environment.SetEnvironmentVariable("CV_LOCATION_FILE", null);
                (settings.ProviderType, settings.PositionUpdateFrequency) = (provider, frequency);
            }
        });

        Assert.Equal([(47.5, 9.25, 400.0), (47.6, 9.35, 0.0)], signals.Select(s => (s.Signal.Lat, s.Signal.Lon, s.Signal.Altitude)));
        Assert.All(signals, s => Assert.Equal((99, 99.0), (s.Signal.NumSatellites, s.Signal.Pdop)));
        Assert.NotNull(marker);
        Assert.Equal((signals[1].Projected.X, signals[1].Projected.Y), (marker.X, marker.Y));
    }

    private ToolStripMenuItem MenuItem(string name) =>
        Controls(viewer.Manager.Form).OfType<ToolStrip>().SelectMany(s => Items(s.Items)).OfType<ToolStripMenuItem>().First(i => i.Name == name);

    private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(Controls).Prepend(c);

    private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) =>
        items.Cast<ToolStripItem>().SelectMany(i => i is ToolStripDropDownItem d ? Items(d.DropDownItems).Prepend(i) : [i]);
}
