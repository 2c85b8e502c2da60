using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Forms;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;
using QUARONEX.LibViewer.Extensions.SatOrbProp.MapTools;
using QUARONEX.LibViewer.Extensions.TimeLine;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;

/// <summary>
/// SatOrbProp and TimeLine: the two extensions as the Express app config loads them
/// into the running CyraVel.
/// </summary>
[Collection("Viewer")]
public sealed class ViewerSatOrbPropAndTimeLineTests(ViewerFixture fixture)
{
    // The ISS element set of 2008-09-20 (the example of the TLE format's description).
    private const string IssLine1 = "1 25544U 98067A   08264.51782528 -.00002182  00000-0 -11606-4 0  2927";
    private const string IssLine2 = "2 25544  51.6416 247.4627 0006703 130.5360 325.0288 15.72125391563537";
    private const double StationLon = 11.0, StationLat = 48.0;

    /// <summary>
    /// A ground station and the ISS TLE the test writes: the target layer the satellite tool would add, its passes
    /// in the AOS/LOS path table, and the day/night layer of the extension's command. The first AOS is checked
    /// against the propagator's own position: the satellite's elevation at the station, worked out from its
    /// earth-fixed position, is just above 0 at AOS and below 0 one second earlier.
    /// </summary>
    [Fact]
    public void SatOrbProp_AosOfTargetLayer_IsWhereThePropagatedSatelliteRisesAboveTheHorizon()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i28-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string tle = Path.Combine(dir, "iss.tle");
        File.WriteAllLines(tle, ["ISS (ZARYA)", IssLine1, IssLine2]);
        var start = new DateTime(2008, 9, 20, 12, 0, 0, DateTimeKind.Utc);
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            // the day/night layer through the extension's command
            var dayNight = main.GetMatchingCommand<AddDayNightLayerCommand>();
            Assert.NotNull(dayNight);
            dayNight.OnClick(null, EventArgs.Empty);
            Assert.Single(main.AllLayers.OfType<DayNightBorderLayer>());

            // the target layer as AddSopTargetLayerTool adds it for a point clicked on the map
            var satellite = new SopLayerSatelliteInformation { Name = "ISS", SatelliteName = "ISS (ZARYA)", TleUrl = tle };
            DVector3 station = new(StationLon, StationLat, 0);
            DVector3 onMap = main.FromWgs84Transform?.Transform3D(station) ?? station;
            var layer = new SopTargetLayer(main, "Station", new DPoint(onMap.X, onMap.Y, 0, main.SpatialReference, true), [satellite])
            {
                RelativeHeights = true,
                Height = 0,
                TimeRange = SopTargetLayer.SopTimeRange.Fixed,
                StartDateUtc = start,
                EndDateUtc = start.AddDays(1),
                TimeStepSeconds = 1,
            };
            // the cloud cover of each pass comes from OpenWeatherMap, which first asks for its API key: the test gives
            // none (no outside address), so the forecast stays empty and every pass is kept; the propagation's
            // end reports the cancelled key prompt in a message box. The passes are worked out before the layer is
            // added: its drawing on the map's render thread would ask first, out of reach of the UI thread's closers
            Ui.WhenShown<QUARONEX.LibGo.WinForms.Forms.GetPropertiesForm>(dialog => dialog.Close());
            Ui.WhenShown<QUARONEX.LibGo.WinForms.Forms.MessageBoxExForm>(dialog => dialog.Close());
            var passes = layer.GetPaths()[satellite];
            main.AddGraphicsLayers(layer);
            Assert.NotEmpty(passes);
            // a pass that starts after the start of the window and near the horizon begins at AOS (a pass is also
            // split where the heading turns from ascending to descending)
            var aos = passes.Select(p => p.Points.First()).Where(p => p.SopPoint.Time > start && p.SatEl < 1)
                .OrderBy(p => p.SopPoint.Time).First().SopPoint.Time;

            var propagator = new TleEntry("ISS (ZARYA)", IssLine1, IssLine2).GetPropagator();
            Assert.InRange(ElevationAtStation(propagator, aos), 0.0, 0.2);
            Assert.True(ElevationAtStation(propagator, aos.AddSeconds(-1)) < 0);

            // the AOS/LOS path table lists each pass from its AOS to its LOS
            using var table = new SelectPathDataGridViewForm(layer, null);
            table.Show(main.Form);
            var rows = Ui.Find<DataGridView>(table, "dataGridView1").Rows.Cast<DataGridViewRow>()
                .Select(r => (WrappedSopPath)r.DataBoundItem).ToList();
            Assert.Contains(rows, r => Math.Abs((r.StartTime - aos).TotalSeconds) < 0.5 && r.EndTime > r.StartTime);
            table.Close();
            main.RemoveLayers(main.AllLayers.Where(l => l == layer || l is DayNightBorderLayer).ToArray());
        });
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// A pass's cloud cover comes from the forecast address setting (OpenWeatherMapWeatherService.ForecastUrl),
    /// here the OpenWeatherMap stand-in of stubs/web-services (CV_WEB_SERVICES), once the key prompt is given a test key:
    /// the stand-in's rule for the station and the forecast step (3-hour marks, UTC) nearest the pass's closest point.
    /// </summary>
    [Fact]
    public void SatOrbProp_PassCloudCover_IsTheForecastAtTheStationAndPassTime()
    {
        string? services = Environment.GetEnvironmentVariable("CV_WEB_SERVICES");
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        string tle = Path.Combine(Directory.CreateTempSubdirectory("i35-").FullName, "iss.tle");
        var now = DateTime.UtcNow;
        // the ISS elements with today's epoch: its passes of the next day lie within the forecast's 5 days
        File.WriteAllLines(tle, ["ISS (ZARYA)", IssLine1[..18] + $"{now:yy}{now.DayOfYear:000}.00000000" + IssLine1[32..], IssLine2]);
        const double lon = 12.3, lat = 47.6;
        string address = OpenWeatherMapWeatherService.ForecastUrl;
        OpenWeatherMapWeatherService.ForecastUrl = services + "/data/2.5/forecast?lat=[LAT]&lon=[LON]&appid=[APIKEY]";
        try
        {
            fixture.Run(() =>
            {
                var main = fixture.Viewer;
                var satellite = new SopLayerSatelliteInformation { Name = "ISS", SatelliteName = "ISS (ZARYA)", TleUrl = tle };
                DVector3 onMap = main.FromWgs84Transform?.Transform3D(new DVector3(lon, lat, 0)) ?? new DVector3(lon, lat, 0);
                var layer = new SopTargetLayer(main, "Station", new DPoint(onMap.X, onMap.Y, 0, main.SpatialReference, true), [satellite])
                {
                    RelativeHeights = true,
                    Height = 0,
                    TimeRange = SopTargetLayer.SopTimeRange.Fixed,
                    StartDateUtc = now,
                    EndDateUtc = now.AddDays(1),
                    TimeStepSeconds = 10,
                };
                Ui.WhenShown<QUARONEX.LibGo.WinForms.Forms.GetPropertiesForm>(dialog =>
                {
                    var grid = Ui.Find<PropertyGrid>(dialog, "propertyGrid");
                    System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)["ApiKey"]!.SetValue(grid.SelectedObject, "cv-test-key");
                    Ui.Find<Button>(dialog, "btnOK").PerformClick();
                });
                var pass = layer.GetPaths()[satellite].First();
                Ui.Rethrow();
                long step = (long)Math.Round((pass.Path.ClosestPoint.Time - DateTime.UnixEpoch).TotalSeconds / 10800) * 10800;
                Assert.Equal((Math.Round(lat * 10) + Math.Round(lon * 10) + step / 10800) % 101, pass.PathCloudCover);
            });
        }
        finally
        {
            OpenWeatherMapWeatherService.ForecastUrl = address;
            CredentialStore.Instance.RemoveEntry("OpenWeatherMap");
        }
    }

    /// <summary>
    /// Station visibility from the target layer's context menu for the ISS TLE the test writes: minimum elevation 0,
    /// the GeoPackage named in the save dialog. The written orbit height is the propagator's lowest geocentric
    /// distance of the ISS above the horizon in the next 3000 minutes at 60 s steps, less 6378137 m.
    /// </summary>
    [Fact]
    public void SatOrbProp_StationVisibility_WritesTheOrbitHeightOfThePropagator()
    {
        string dir = Directory.CreateTempSubdirectory("i28-").FullName;
        string tle = Path.Combine(dir, "iss.tle"), gpkg = Path.Combine(dir, "visibility.gpkg");
        File.WriteAllLines(tle, ["ISS (ZARYA)", IssLine1, IssLine2]);
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            var satellite = new SopLayerSatelliteInformation { Name = "ISS", SatelliteName = "ISS (ZARYA)", TleUrl = tle };
            DVector3 station = new(StationLon, StationLat, 0);
            DVector3 onMap = main.FromWgs84Transform?.Transform3D(station) ?? station;
            var layer = new SopTargetLayer(main, "Station", new DPoint(onMap.X, onMap.Y, 0, main.SpatialReference, true), [satellite]);
            // the layer is not drawn: its passes would ask for the OpenWeatherMap key
            var menu = new LargeIconContextMenuStrip();
            typeof(SopTargetLayer).GetMethod("CreateAdditionalContextMenuItems", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(layer, [menu, main.GetActiveOrFirstMapControl()]);
            var item = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Get Station Visibility for Satellites");
            var now = DateTime.UtcNow;
            Ui.WhenShown<QUARONEX.LibGo.WinForms.Forms.GetNumberForm>(dialog =>
            {
                Ui.Find<TextBox>(dialog, "textBoxNumber").Text = "0";
                Ui.Find<Button>(dialog, "btnOK").PerformClick();
                ViewerTestHelpers.ChooseFileInDialog(gpkg);
            });
            item.PerformClick();
            Ui.Rethrow();

            var written = main.FeatureLayers.Single(l => string.Equals(l.FilePath, gpkg, StringComparison.OrdinalIgnoreCase));
            var row = Assert.Single(written.ToList());
            Assert.Equal("ISS (ZARYA)", row["Name"]);
            var observer = new ObserverPosition(station);
            var points = SatelliteOrbitPropagation.GenerateSopPoints(ProcessInfo.NoDialog, new TleEntry("ISS (ZARYA)", IssLine1, IssLine2).GetPropagator(),
                satellite, new SimulationParameters(TimeJulian.FromDateTime(now), TimeJulian.FromDateTime(now.AddMinutes(3000)), 60), observer, null, null)
                .Where(p => p.TopoHorizonInfo.TargetElevation > 0).ToList();
            Assert.InRange(Convert.ToDouble(row["Height"]), points.Min(p => p.SatPos.PositionECEF.Length()) - 6378137 - 1000,
                points.Min(p => p.SatPos.PositionECEF.Length()) - 6378137 + 1000);
            main.RemoveLayers(written);
        });
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The sky plot's polar axis with a manual step of 0.05 (SatOrbProp's PolarCoordinateAxisLayer, labels on) and
    /// the time diagram's x axis with automatic steps zoomed in to one second over 200 pixels (the time line's
    /// CoordinateAxisXTimeLayer): each is drawn on the map and the drawing ends.
    /// </summary>
    [Fact]
    public void SatOrbPropAndTimeLine_AxesWithFineSteps_AreDrawn()
    {
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            var polar = new PolarCoordinateAxisLayer(main, null) { AutomaticStepSize = false, StepSize = 0.05 };
            var time = new CoordinateAxisXTimeLayer(main.MapControls.OfType<QUARONEX.LibViewer.MapControl>().First());
            foreach (var (layer, extent) in new (BaseGraphicsLayer, Extent)[] { (polar, new Extent(-1, -1, 1, 1)), (time, new Extent(0, 0, 1, 1)) })
            {
                main.AddGraphicsLayers(layer);
                var drawing = new Thread(() => ViewerTestHelpers.Draw(fixture, extent, 200, 200)) { IsBackground = true };
                drawing.Start();
                Assert.True(drawing.Join(TimeSpan.FromSeconds(30)), layer.GetType().Name + " was still drawing after 30 s");
                main.RemoveLayers(layer);
            }
        });
    }

    /// <summary>Elevation in degrees of the satellite above the station's horizon (geodetic up), from its ECEF position.</summary>
    private static double ElevationAtStation(QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate.PropagatorEx propagator, DateTime time)
    {
        var t = TimeJulian.FromDateTime(time);
        var observer = new ObserverPosition(new DVector3(StationLon, StationLat, 0));
        DVector3 sat = new SatellitePosition(propagator.ComputeOrbitalState(t), new GreenwichMeanSiderealTime(t), observer, 180, 0).PositionECEF;
        DVector3 station = observer.RectangularPosition;
        double lat = StationLat * Math.PI / 180, lon = StationLon * Math.PI / 180;
        var up = new DVector3(Math.Cos(lat) * Math.Cos(lon), Math.Cos(lat) * Math.Sin(lon), Math.Sin(lat));
        return Math.Asin(DVector3.Dot(up, (sat - station).Normalized())) * 180 / Math.PI;
    }

    /// <summary>
    /// Three points with a time stamp each, loaded as the program's CSV import loads them: the time line the
    /// control-time-line command opens steps through the three times and the map shows the point of each time
    /// (with "incremental", every point up to it); the video of the time line has one frame a time.
    /// </summary>
    [Fact]
    public void TimeLine_StepsThroughFeatureTimes_AndWritesOneVideoFramePerTime()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i28-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string csv = Path.Combine(dir, "times.csv");
        File.WriteAllText(csv, "NAME;WHEN;X;Y\nA;2024-05-01 10:00:00;1;1\nB;2024-05-01 11:00:00;2;2\nC;2024-05-01 13:00:00;3;3\n");
        string gif = Path.Combine(dir, "timeline.gif");
        var t1 = new DateTime(2024, 5, 1, 10, 0, 0);
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            var columns = new Dictionary<string, Type> { ["NAME"] = typeof(string), ["WHEN"] = typeof(DateTime), ["X"] = typeof(double), ["Y"] = typeof(double) };
            var loader = new CsvFeatureTableLoader(csv, ColumnSeparatorString.Semicolon, ".", "X", "Y", "", columns, main.SpatialReference);
            var layer = FeatureLayer.CreateFromLoader(ProcessInfo.NoDialog, loader, main, "Times");
            layer.UseForTimeLine = true;
            layer.TimeStampType = TimeStampType.Attribute;
            layer.TimeStampField = "WHEN";
            main.AddLayers(layer);

            var command = main.GetMatchingCommand<ControlTimeLineCommand>();
            Assert.NotNull(command);
            command.OnClick(null, EventArgs.Empty);
            var timeLine = command.GetOrCreateForm().UserControl;
            timeLine.SetGroupLayer(layer);
            string[] Shown() => layer.FeatureView.Cast<System.Data.DataRowView>().Select(r => (string)r["NAME"]).ToArray();

            Assert.Equal(t1, timeLine.GetCurrentTimeStamp());
            Assert.Equal(["A"], Shown());
            Ui.Find<Button>(timeLine, "button_next").PerformClick();
            Assert.Equal(t1.AddHours(1), timeLine.GetCurrentTimeStamp());
            Assert.Equal(["B"], Shown());
            timeLine.Incremental = true;
            Ui.Find<Button>(timeLine, "button_next").PerformClick();
            Assert.Equal(["A", "B", "C"], Shown());

            // the video: the dialog of the time line's save button, to a GIF
            Ui.WhenShown<CreateTimeLineVideoForm>(dialog =>
            {
                Ui.Find<TextBox>(dialog, "txtBoxFile").Text = gif;
                Ui.Find<Button>(dialog, "btnOk").PerformClick();
                // the dialog closes itself once the video is written; after a failure it stays open
                if (!dialog.IsDisposed)
                    dialog.Close();
            });
            Ui.Find<Button>(timeLine, "button_save").PerformClick();
            Ui.Rethrow();
            using (var image = Image.FromFile(gif))
                Assert.Equal(3, image.GetFrameCount(FrameDimension.Time));

            command.GetOrCreateForm().Close();
            Assert.Equal(["A", "B", "C"], Shown());
            main.RemoveLayers(layer);
        });
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The time line moved from a layer of three times, stepped to its last, to a layer of one time: it shows that
    /// time, and with equal time steps its video is the one frame, lasting the dialog's last frame (1 s).
    /// </summary>
    [Fact]
    public void TimeLine_OfOneTimeAfterALongerOne_WritesItsOneFrameVideo()
    {
        string dir = Directory.CreateTempSubdirectory("i28-").FullName;
        string gif = Path.Combine(dir, "one.gif");
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            var columns = new Dictionary<string, Type> { ["NAME"] = typeof(string), ["WHEN"] = typeof(DateTime), ["X"] = typeof(double), ["Y"] = typeof(double) };
            FeatureLayer Load(string name, string rows)
            {
                string csv = Path.Combine(dir, name + ".csv");
                File.WriteAllText(csv, "NAME;WHEN;X;Y\n" + rows);
                var loader = new CsvFeatureTableLoader(csv, ColumnSeparatorString.Semicolon, ".", "X", "Y", "", columns, main.SpatialReference);
                var layer = FeatureLayer.CreateFromLoader(ProcessInfo.NoDialog, loader, main, name);
                layer.UseForTimeLine = true;
                layer.TimeStampType = TimeStampType.Attribute;
                layer.TimeStampField = "WHEN";
                main.AddLayers(layer);
                return layer;
            }
            var three = Load("three", "A;2024-05-01 10:00:00;1;1\nB;2024-05-01 11:00:00;2;2\nC;2024-05-01 13:00:00;3;3\n");
            var one = Load("one", "D;2024-05-02 10:00:00;4;4\n");

            var command = main.GetMatchingCommand<ControlTimeLineCommand>();
            command.OnClick(null, EventArgs.Empty);
            var timeLine = command.GetOrCreateForm().UserControl;
            timeLine.SetGroupLayer(three);
            Ui.Find<Button>(timeLine, "button_prev").PerformClick();
            timeLine.SetGroupLayer(one);
            Assert.Equal(new DateTime(2024, 5, 2, 10, 0, 0), timeLine.GetCurrentTimeStamp());

            Ui.Find<CheckBox>(timeLine, "checkBox_equalTimeSteps").Checked = true;
            Ui.WhenShown<CreateTimeLineVideoForm>(dialog =>
            {
                Ui.Find<TextBox>(dialog, "txtBoxFile").Text = gif;
                Ui.Find<Button>(dialog, "btnOk").PerformClick();
                if (!dialog.IsDisposed)
                    dialog.Close();
            });
            Ui.Find<Button>(timeLine, "button_save").PerformClick();
            Ui.Rethrow();
            using (var image = Image.FromFile(gif))
                Assert.Equal(1, image.GetFrameCount(FrameDimension.Time));
            // the delay of the frame's graphic control extension, in hundredths of a second
            byte[] bytes = File.ReadAllBytes(gif);
            int extension = bytes.AsSpan().IndexOf([(byte)0x21, (byte)0xF9, (byte)4]);
            Assert.Equal(100, bytes[extension + 4] | bytes[extension + 5] << 8);

            command.GetOrCreateForm().Close();
            main.RemoveLayers(three, one);
        });
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// A band interval of 0 on a raster of two bands stamped by band (ESRI BIL) puts both bands at the layer's time.
    /// </summary>
    [Fact]
    public void TimeLine_BandIntervalOfZero_PutsTheBandsAtOneTime()
    {
        string bil = Path.Combine(Directory.CreateTempSubdirectory("i28-").FullName, "series.bil");
        File.WriteAllBytes(bil, [7, 9]);
        File.WriteAllText(Path.ChangeExtension(bil, ".hdr"), "nrows 1\nncols 1\nnbands 2\nnbits 8\nlayout bil\nulxmap 5\nulymap 5\nxdim 10\nydim 10\n");
        File.WriteAllText(Path.ChangeExtension(bil, ".prj"), SpatRefHelpers.CreateFromEpsg(32633).GetSpatRefWkt());
        var day1 = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);
        fixture.Run(() =>
        {
            ISpatRef? spatRef = fixture.Viewer.SpatialReference;
            var layer = fixture.Viewer.LoadRasterLayer(bil, "series", null!, ref spatRef);
            fixture.Viewer.AddLayers(layer);
            layer.TimeStamp = day1;
            layer.TimeStampType = RasterTimeStampType.Band;
            layer.BandTimesInterval = 0;
            fixture.Viewer.RemoveLayers(layer);
            Assert.Equal([day1], layer.GetBandTimes().Keys);
        });
        Directory.Delete(Path.GetDirectoryName(bil)!, true);
    }

    /// <summary>
    /// The time line's time values and time diagram tools on a 2 x 2 raster of two bands (ESRI BIL, UTM 33N, cells
    /// of 10 m from (0, 0)) whose band 1 is 7 and band 2 is 9 everywhere, stamped by band (2024-06-01, one day a
    /// band): the values tool lists 7 on the first day and 9 on the second for a point clicked on the raster, and
    /// the diagram tool draws the layer's one series of those two values.
    /// </summary>
    [Fact]
    public void TimeLine_TimeValuesAndTimeDiagram_ShowTheBandOfEachTime()
    {
        string dir = Directory.CreateTempSubdirectory("i28-").FullName;
        string bil = Path.Combine(dir, "series.bil");
        // band-interleaved by line: row 1 of band 1, row 1 of band 2, row 2 of band 1, row 2 of band 2
        File.WriteAllBytes(bil, [7, 7, 9, 9, 7, 7, 9, 9]);
        File.WriteAllText(Path.ChangeExtension(bil, ".hdr"),
            "nrows 2\nncols 2\nnbands 2\nnbits 8\nbyteorder I\nlayout bil\nulxmap 5\nulymap 15\nxdim 10\nydim 10\n");
        File.WriteAllText(Path.ChangeExtension(bil, ".prj"), SpatRefHelpers.CreateFromEpsg(32633).GetSpatRefWkt());
        var day1 = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            ISpatRef? spatRef = main.SpatialReference;
            var layer = main.LoadRasterLayer(bil, "series", null!, ref spatRef);
            layer.UseForTimeLine = true;
            layer.BandTimesInterval = 1;
            layer.BandTimesIntervalUnit = TimeIntervalUnit.Day;
            layer.TimeStamp = day1;
            layer.TimeStampType = RasterTimeStampType.Band;
            main.AddLayers(layer);
            var command = main.GetMatchingCommand<ControlTimeLineCommand>();
            command.OnClick(null, EventArgs.Empty);
            var timeLine = command.GetOrCreateForm().UserControl;
            timeLine.SetGroupLayer(layer);
            var mapControl = main.GetActiveOrFirstMapControl();
            var clicked = new DPoint(12, 8, 0, main.SpatialReference, false);
            ToolStripItem Button(string name) => Controls(timeLine).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == name);

            Button("toolStripButton_Values").PerformClick();
            ((ShowTimeValuesTool)main.ActiveTool).ShowPixelInfo(clicked, mapControl);
            var values = Application.OpenForms.OfType<PixelValuesForm>().Single();
            var rows = values.DataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => ((string)r.Cells[0].Value, Convert.ToDouble(r.Cells[1].Value), (string)r.Cells[2].Value)).ToArray();
            Assert.Equal([("series", 7.0, "2024-06-01 00:00:00"), ("series", 9.0, "2024-06-02 00:00:00")], rows);
            values.Close();

            Button("toolStripButton_Diagram").PerformClick();
            int before = Application.OpenForms.Count;
            ((ShowTimeDiagramTool)main.ActiveTool).ShowPixelInfo(clicked, mapControl);
            var diagram = Application.OpenForms.Cast<Form>().Skip(before).Single();
            Assert.StartsWith("Time line [", diagram.Text);
            diagram.Close();
            command.GetOrCreateForm().Close();
            main.RemoveLayers(layer);
        });
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Satellite selection: the target-layer tool, for a point sketched on the map, offers the satellites of the
    /// list that ships in the program folder (Extensions/SatOrbProp/SatelliteInformation.xml); the user checks all
    /// and gets a target layer of the ISS, whose TLE (named relative to the list) the extension's cache reads.
    /// </summary>
    [Fact]
    public void SatOrbProp_TargetLayerTool_OffersTheShippedSatellites()
    {
        fixture.Run(() =>
        {
            var main = fixture.Viewer;
            var tool = main.GetMatchingCommand<AddSopTargetLayerTool>();
            Assert.NotNull(tool);
            string[] offered = [];
            // the new layer draws on the map's render thread, where the weather service asks for its API key (and
            // then reports the cancel): both are closed on their own thread, which the UI thread's closers can't reach
            using var closer = new System.Threading.Timer(_ =>
            {
                try
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f is QUARONEX.LibGo.WinForms.Forms.GetPropertiesForm
                        or QUARONEX.LibGo.WinForms.Forms.MessageBoxExForm).ToArray())
                        form.BeginInvoke(form.Close);
                }
                catch (InvalidOperationException) { } // the form list changed while read: the next tick reads it again
            }, null, 0, 200);
            Ui.WhenShown<MultiSelectFromTreeForm>(dialog =>
            {
                // the user highlights every row and checks them
                foreach (var node in Ui.Find<SelectFromTreeControl>(dialog, "_controlSelectFromTree").AllNodes)
                    node.IsSelected = true;
                Ui.Find<Button>(dialog, "button_all").PerformClick();
                Ui.Find<Button>(dialog, "button_OK").PerformClick();
                offered = dialog.SelectedObjects.Cast<SopLayerSatelliteInformation>().Select(s => s.Name).ToArray();
            });
            typeof(AddSopTargetLayerTool).GetMethod("GeometrySketched", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(tool, [new DPoint(0, 0, 0, main.SpatialReference, true)]);
            Ui.Rethrow();
            Assert.Equal(["ISS"], offered);
            var layer = main.AllLayers.OfType<SopTargetLayer>().Last();
            var iss = Assert.Single(layer.Satellites);
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Extensions", "SatOrbProp", "iss.tle"), iss.TleUrl, ignoreCase: true);
            var tle = Assert.Single(SatOrbPropExtensionLoader.TleCache.GeTleData(iss));
            Assert.Equal(IssLine1, tle.LineOne);
            main.RemoveLayers(layer);
        });
    }

    private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(Controls).Prepend(c);
}
