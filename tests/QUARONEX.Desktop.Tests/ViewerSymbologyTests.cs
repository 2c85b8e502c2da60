/*
 * Drives the running viewer in-process to check what its renderers actually paint. Most tests
 * start a new project and load data the test wrote: a 4-cell float ramp, two GeoJSON squares, or a
 * GeoTIFF with a point shapefile made through GDAL. They then change renderer or symbology
 * settings and compare pixels of the map drawn by ViewerTestHelpers.Draw with the colours those
 * settings imply. The inspect-tool test instead calls the tools' mouse handlers at a known map
 * point, reads the forms they open, and reaches some private fields by reflection. All viewer work
 * happens inside viewer.Run.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;

/// <summary>
/// In the running CyraVel: layer symbology and raster renderers seen in the drawn map
/// bitmap (the map drawn as the program draws it for an export), and the inspect tools clicked on a place whose
/// values the test wrote.
/// </summary>
[Collection("Viewer")]
public class ViewerSymbologyTests(ViewerFixture viewer)
{
    /// <summary>
    /// Tools are fetched from ArrangeableCommands the same way as menu commands and then driven
    /// directly.
    /// </summary>
    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private MapControl Map() => viewer.Viewer.MapControls.OfType<MapControl>().First();

    /// <summary>
    /// NewProject resets the viewer so each test sees only its own layers; NewSquaresLayer relies
    /// on this for its Single().
    /// </summary>
    private void NewProject()
    {
        // Without CloseWithoutAsking the previous test's project could raise a save prompt; the
        // finally block resets the flag even if OnClick throws.
        viewer.Viewer.CloseWithoutAsking = true;
        try { Command<NewProjectCommand>().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    /// <summary>
    /// The result is indexed [x, y]; drawing an extent at its cell count in pixels gives one pixel
    /// per cell.
    /// </summary>
    private Color[,] Draw(Extent extent, int width, int height) => ViewerTestHelpers.Draw(viewer, extent, width, height);

    /// <summary>
    /// Each RGB channel is compared on its own and alpha is ignored, so an expected grey of 85
    /// accepts 83..87 at tolerance 2.
    /// </summary>
    private static void AssertColour(Color expected, Color actual, int tolerance = 2, string? what = null)
    {
        Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance,
            $"{what}: expected {expected}, drawn {actual}");
    }

    /// <summary>A 4 x 1 float raster of 10 m cells from (1000, 2000) holding 0, 10, 20, 30 (RaLe, no GDAL needed).</summary>
    private static string WriteRamp(string folder)
    {
        var path = Path.Combine(folder, "ramp.rale");
        // The origin (1000, 2000) is the top-left corner, so one row of 10 m cells spans y
        // 1990..2000 and x 1000..1040, as the renderer test asserts.
        using var raster = RasterCreator.CreateRaster(path,
            new RasterInformation(4, 1, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(1000, 2000), new DVector2(10, 10), null));
        using var pixels = raster[0].GetPixels();
        // Cell x holds 10 x, giving 0, 10, 20, 30 along the single row 0.
        for (int x = 0; x < 4; x++)
            pixels.SetDouble(x, 0, 10 * x);
        return path;
    }

    // Raster renderers, transfer function and histogram viewer: a 4-cell raster of 0, 10, 20, 30 drawn one
    // map pixel a cell. Pixel value (a user transfer function 0..30 -> 0..255): grey 0, 85, 170, 255; colour ramp:
    // the ramp's first and last colours at the ends; classified: each cell its class colour; unique value: 20's
    // colour; the histogram viewer's gamma/min-max form (min 0, max 30, gamma 1) gives the linear stretch back,
    // its min/max form (10..20) saturates the ends, and brightness +50 darkens the grey of 10.
    [Fact]
    public void RasterRenderersShowInTheDrawnMap()
    {
        var path = WriteRamp(Directory.CreateTempSubdirectory("cv22s").FullName);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, path);
            var layer = m.RasterLayers.Single();
            var extent = layer.ProjectedLevels.FullRasterInfo.Extent;
            // The extent is compared as a string, and drawing it at 4 x 1 pixels puts each 10 m
            // cell in its own map pixel.
            Assert.Equal(new Extent(1000, 1990, 1040, 2000).ToString(), extent.ToString());

            // pixel value renderer with a user transfer function
            layer.RendererType = RendererType.Direct;
            layer.StretchType = StretchType.FixedUserFunction;
            // The transfer function maps 0 to 0 and 30 to 1. A cell of 10 becomes 1/3, which is
            // grey 85; 20 becomes 170 and 30 becomes 255.
            layer.StretchFunctions = new RasterTransferFunctions([new BandTransferFunction(new DVector2(0, 0), new DVector2(30, 1))]);
            var grey = Draw(extent, 4, 1);
            for (int x = 0; x < 4; x++)
                AssertColour(Color.FromArgb(85 * x, 85 * x, 85 * x), grey[x, 0], 2, "pixel value " + x);

            // colour ramp
            layer.RendererType = RendererType.ColorRamp;
            // The first registered ramp is used, so the expected colours are read back from the
            // ramp instead of being fixed.
            var rampName = ColorRampManager.Default.GetColorRampNames().First();
            layer.ColorRamp = rampName;
            var ramp = ColorRampManager.Default.getColorRamp(rampName);
            var ramped = Draw(extent, 4, 1);
            // Value 0, the data minimum, must take ramp colour 0, and value 30 in cell 3 must take
            // the last colour, with a tolerance of 3.
            AssertColour(Color.FromArgb(ramp.getRed(0), ramp.getGreen(0), ramp.getBlue(0)), ramped[0, 0], 3, "ramp start");
            int last = ramp.ColorCount - 1;
            AssertColour(Color.FromArgb(ramp.getRed(last), ramp.getGreen(last), ramp.getBlue(last)), ramped[3, 0], 3, "ramp end");

            // classified: below 15 red, above blue
            layer.RendererType = RendererType.Classified;
            // With breaks at 15 and 30 over 0..30, cell 1 (value 10) falls in the first class,
            // red, and cell 2 (value 20) in the second, blue. Tolerance 0 holds because class
            // colours are given exactly.
            layer.ClassBreakColors = new ClassBreakColors(0, 30, rampName, [15, 30], [new ARGB(Color.Red), new ARGB(Color.Blue)], ["low", "high"], true, false);
            var classified = Draw(extent, 4, 1);
            AssertColour(Color.Red, classified[1, 0], 0, "class of 10");
            AssertColour(Color.Blue, classified[2, 0], 0, "class of 20");

            // unique value: 20 green
            layer.RendererType = RendererType.UniqueValue;
            var unique = new UniqueValueColors();
            foreach (var v in new[] { 0d, 10, 30 })
                unique.Add(v, new ColorWithName(new ARGB(Color.White)));
            // Only 20 gets lime, so cells 1 and 2 must differ even though their values are
            // neighbours.
            unique.Add(20, new ColorWithName(new ARGB(Color.Lime)));
            layer.UniqueValueColors = unique;
            var uniqueDrawn = Draw(extent, 4, 1);
            AssertColour(Color.Lime, uniqueDrawn[2, 0], 0, "unique 20");
            AssertColour(Color.White, uniqueDrawn[1, 0], 0, "unique 10");

            // slope levels: the ramp rises 10 per 10 m cell, 45 degrees (100 %) at the inner cells
            layer.RendererType = RendererType.SlopeLevels;
            var slopeColours = m.SlopeClassBreakColors!;
            var slope = Draw(extent, 4, 1);
            // An inner cell rises 10 m over a 10 m cell, which is 45 degrees or 100 %. Its colour
            // is accepted if it matches the class of either unit.
            var expected = new[] { slopeColours.GetColor(45), slopeColours.GetColor(100) }.Select(c => (c.Red, c.Green, c.Blue));
            Assert.Contains((slope[1, 0].R, slope[1, 0].G, slope[1, 0].B), expected.ToList());

            // histogram viewer on the pixel value renderer: the gamma/min-max form, then min/max, then brightness
            layer.RendererType = RendererType.Direct;
            layer.ShowCustomStretchEditor();
            var histogram = Application.OpenForms.OfType<HistogramViewerForm>().Single();
            var immediate = Ui.Find<CheckBox>(histogram, "checkBoxImmediateUpdate");
            // Immediate update is switched on before any dialog, so the Draw after each dialog's
            // OK reads the changed layer without a separate apply step.
            immediate.Checked = true;
            // The handler is registered before the button that shows the dialog is clicked,
            // because a modal dialog blocks PerformClick until it closes.
            Ui.WhenShown<GammaMinMaxForm>(f =>
            {
                Ui.Find<TextBox>(f, "textBox_min").Text = "0";
                Ui.Find<TextBox>(f, "textBox_max").Text = "30";
                Ui.Find<TextBox>(f, "textBox_gamma").Text = "1";
                Ui.Find<Button>(f, "button_OK").PerformClick();
            });
            Ui.Find<Button>(histogram, "button_gamma").PerformClick();
            Ui.Rethrow();
            var gamma = Draw(extent, 4, 1);
            // Min 0, max 30 and gamma 1 give the linear stretch back, so 10 draws as 85 again.
            AssertColour(Color.FromArgb(85, 85, 85), gamma[1, 0], 3, "gamma 1 at 10");

            Ui.WhenShown<MinMaxForm>(f =>
            {
                Ui.Find<TextBox>(f, "textBox_min").Text = "10";
                Ui.Find<TextBox>(f, "textBox_max").Text = "20";
                Ui.Find<Button>(f, "button_OK").PerformClick();
            });
            Ui.Find<Button>(histogram, "button_minmax").PerformClick();
            Ui.Rethrow();
            var minMax = Draw(extent, 4, 1);
            // With min 10 and max 20, value 0 lies below the range and clamps to black, and 30
            // lies above it and clamps to white.
            AssertColour(Color.Black, minMax[0, 0], 0, "min/max below");
            AssertColour(Color.White, minMax[3, 0], 0, "min/max above");

            Ui.WhenShown<BrightnessContrastForm>(f =>
            {
                var brightness = Ui.Find<TextBox>(f, "textBox_brightness");
                brightness.Text = "50";
                // Focus moves from the brightness box to the contrast box before OK, as a user
                // leaving the field would.
                brightness.Focus();
                Ui.Find<TextBox>(f, "textBox_contrast").Focus();
                Ui.Find<Button>(f, "button_OK").PerformClick();
            });
            Ui.Find<Button>(histogram, "button_brightContr").PerformClick();
            Ui.Rethrow();
            var brighter = Draw(extent, 4, 1);
            // The comparison baseline is the min/max drawing, in which 10 sits at the range
            // minimum and is black; only the red channel has to rise.
            Assert.True(brighter[1, 0].R > minMax[1, 0].R, $"brightness +50: {minMax[1, 0]} -> {brighter[1, 0]}");
            histogram.Close();
        });
    }

    /// <summary>Two 10 m squares (A with v = 1 at 0..10, B with v = 5 at 20..30) as GeoJSON in plain metres.</summary>
    private static string WriteSquares(string folder)
    {
        var path = Path.Combine(folder, "squares.geojson");
        File.WriteAllText(path, """
            {"type":"FeatureCollection","features":[
            {"type":"Feature","properties":{"name":"A","v":1},"geometry":{"type":"Polygon","coordinates":[[[0,0],[10,0],[10,10],[0,10],[0,0]]]}},
            {"type":"Feature","properties":{"name":"B","v":5},"geometry":{"type":"Polygon","coordinates":[[[20,0],[30,0],[30,10],[20,10],[20,0]]]}}]}
            """);
        return path;
    }

    /// <summary>A new project holding the squares as its one feature layer.</summary>
    private FeatureLayer NewSquaresLayer()
    {
        NewProject();
        viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, WriteSquares(Directory.CreateTempSubdirectory("cv22s").FullName));
        return viewer.Viewer.FeatureLayers.OfType<FeatureLayer>().Single();
    }

    // Vector symbology: the layer's fill colour, unique values by name and class breaks by v, each seen at the
    // squares' centres in the drawn map (1 unit a pixel over 0..30 x 0..10).
    [Fact]
    public void VectorSymbologyShowsInTheDrawnMap()
    {
        viewer.Run(() =>
        {
            var layer = NewSquaresLayer();
            // The 30 x 10 extent is drawn at 30 x 10 pixels, so [5, 5] lies inside A, [25, 5]
            // inside B and [15, 5] in the unfilled gap.
            var extent = new Extent(0, 0, 30, 10);

            layer.Symbology.FillBrush = FillBrush.CreateSolid("red", null, Color.Red);
            // The symbology is edited in place, so the sub-layers are rebuilt before the draw.
            layer.ReCreateSubLayers();
            var single = Draw(extent, 30, 10);
            AssertColour(Color.Red, single[5, 5], 0, "A filled");
            AssertColour(Color.Red, single[25, 5], 0, "B filled");
            AssertColour(Color.White, single[15, 5], 0, "between");

            layer.UniqueRendererFields = "name";
            layer.RendererType = FeatureRendererType.UniqueValue;
            // A copy of the unique-value symbols is edited and then assigned back through the
            // setter. Its keys come from the name field, sorted A then B.
            var uniques = UniqueValueSymbols.CreateCopy(layer.UniqueValueSymbols);
            Assert.Equal(["A", "B"], uniques.EnumerateSortedKeys());
            // The blue symbology copies the layer's, so only the fill differs from A's.
            var blue = layer.Symbology.CreateCopy();
            blue.FillBrush = FillBrush.CreateSolid("blue", null, Color.Blue);
            uniques.AddOrUpdate("B", new SymbologyWithName(blue, "B", true));
            layer.UniqueValueSymbols = uniques;
            var byName = Draw(extent, 30, 10);
            AssertColour(Color.Blue, byName[25, 5], 0, "unique B");

            layer.ClassBreakRendererField = "v";
            layer.RendererType = FeatureRendererType.ClassBreaks;
            // The class breaks are those the layer derives from v. The test reads their colours
            // and then requires the two classes to draw differently.
            var breaks = layer.ClassBreakSymbols;
            var classed = Draw(extent, 30, 10);
            AssertColour(ColourOf(breaks.GetSymbology(1)), classed[5, 5], 0, "class of 1");
            AssertColour(ColourOf(breaks.GetSymbology(5)), classed[25, 5], 0, "class of 5");
            Assert.NotEqual(classed[5, 5], classed[25, 5]);

        });
    }

    private static Color ColourOf(Symbology symbology) => symbology.FillBrush.GetMainColor();

    // Labels: the squares layer selected, its labels switched on in the layer properties panel (Show Label,
    // label expression [name]); the map drawn 10 pixels a unit then holds label pixels inside square A (0..10) that
    // the map without labels lacks, and none between the squares.
    [Fact]
    public void FeatureLabelsShowInTheDrawnMap()
    {
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            var layer = NewSquaresLayer();
            layer.Symbology.FillBrush = FillBrush.CreateSolid("white", null, Color.White);
            var extent = new Extent(0, 0, 30, 10);
            // 300 x 100 pixels gives 10 per unit, so columns 0..99 are square A and columns
            // 100..199 are the gap.
            var plain = Draw(extent, 300, 100);

            m.LayerSelection.SetSelectedLayer(layer);
            m.ShowLayerPropertiesForSelected();
            var properties = m.GetOrCreateLayerPropertiesForm();
            var grid = Controls(properties).OfType<PropertyGrid>().Single();
            // The properties are set through the grid's TypeDescriptor, the same path an edit in
            // the property grid takes.
            var descriptors = TypeDescriptor.GetProperties(grid.SelectedObject);
            descriptors[nameof(Symbology.ShowLabel)]!.SetValue(grid.SelectedObject, true);
            descriptors[nameof(FeatureLayer.LabelExpression)]!.SetValue(grid.SelectedObject, "[name]");
            var labelled = Draw(extent, 300, 100);
            properties.Close();

            // Changed counts pixels that differ between the two drawings in columns x0 to x1 - 1
            // over all 100 rows. The ranges used stay 10 pixels clear of the square edges.
            int Changed(int x0, int x1) => Enumerable.Range(x0, x1 - x0).Sum(x => Enumerable.Range(0, 100).Count(y => plain[x, y] != labelled[x, y]));
            Assert.True(Changed(10, 90) > 10, $"label pixels in A: {Changed(10, 90)}");
            Assert.Equal(0, Changed(110, 190));
        });
    }

    /// <summary>
    /// A 4 x 4 GeoTIFF of 3 Int16 bands (UTM 32N, 10 m cells from 500000, 5000040): band b at column x, row y holds
    /// 100 b + 10 y + x; and a shapefile with one point "well7" at the centre of column 2, row 1 (500025, 5000025).
    /// </summary>
    private static unsafe (string tif, string shp) WriteInspectData(string folder)
    {
        var tif = Path.Combine(folder, "bands.tif");
        // Bands are stored one after another in row-major order, at index b * 16 + y * 4 + x. Band
        // 1, row 1, column 2 holds 100 + 10 + 2 = 112.
        var pixels = new short[3 * 16];
        for (int b = 0; b < 3; b++)
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    pixels[b * 16 + y * 4 + x] = (short)(100 * (b + 1) + 10 * y + x);
        var spatRef = QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference;
        using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("GTiff"))
        using (var created = driver.Create(tif, 4, 4, 3, OSGeo.GDAL.GDALDataType.GDT_Int16, null))
        {
            created.SetSpatialRef(spatRef);
            // The geotransform gives a top-left of (500000, 5000040), 10 m columns and -10 m rows.
            // Column 2 then covers x 500020..500030 and row 1 covers y 5000030..5000020, centred
            // on (500025, 5000025).
            created.SetGeoTransform([500000, 10, 0, 5000040, 0, -10]);
            for (int b = 0; b < 3; b++)
                fixed (short* p = &pixels[b * 16])
                    created.GetRasterBand(b + 1).WriteRaster(0, 0, 4, 4, (IntPtr)p, 4, 4, OSGeo.GDAL.GDALDataType.GDT_Int16, 0, 0);
        }
        var shp = Path.Combine(folder, "wells.shp");
        // The shapefile is created through the GDAL vector driver, which takes a raster size of 0
        // x 0 with no bands.
        using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("ESRI Shapefile"))
        using (var created = driver.Create(shp, 0, 0, 0, OSGeo.GDAL.GDALDataType.GDT_Unknown, null))
        {
            var layer = created.CreateLayer("wells", spatRef, OSGeo.OGR.OGRwkbGeometryType.wkbPoint, null);
            using (var field = new OSGeo.OGR.FieldDefn("name", OSGeo.OGR.OGRFieldType.OFTString))
                layer.CreateField(field, 1);
            using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            feature.SetFieldString(0, "well7");
            feature.SetGeometryDirectlyAndDispose(OSGeo.OGR.Ogr.GeometryCreateFromWkt("POINT (500025 5000025)"));
            layer.CreateFeature(feature);
        }
        return (tif, shp);
    }

    // A click at (500025, 5000025), column 2 / row 1 of the GeoTIFF. Pixel info lists 112, 212, 312 per band;
    // the pixel inspector's centre cell of band 1 holds 112; the spectral diagram of the chosen layer plots
    // (1, 112), (2, 212), (3, 312); identify finds the point "well7" and shows the clicked coordinates.
    [Fact]
    public void InspectToolsReportTheWrittenValues()
    {
        // The test is skipped when GDAL failed to start, because both input files are written
        // through GDAL.
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        var (tif, shp) = WriteInspectData(Directory.CreateTempSubdirectory("cv22s").FullName);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, tif);
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, shp);
            var raster = m.RasterLayers.Single();
            var mc = Map();
            // The 40 x 40 m extent covers the whole raster, and the click pixel is derived from
            // the map point so it lands in column 2, row 1.
            m.SetMapExtent(new Extent(500000, 5000000, 500040, 5000040), mc);
            var pixel = mc.MapInfo.MapToPixel(new DVector2(500025, 5000025));
            var click = new MouseEventArgs(MouseButtons.Left, 1, pixel.X, pixel.Y, 0);

            var pixelInfo = Command<PixelInfoTool>();
            // Each tool receives the same mouse-down and mouse-up arguments directly, with no real
            // mouse input.
            pixelInfo.OnMouseDown(mc, click);
            pixelInfo.OnMouseUp(mc, click);
            var values = Application.OpenForms.OfType<PixelValuesForm>().Single();
            // One row is listed per band, with the value in the second column; the third column of
            // the first row gives the cell as X: 2 Y: 1.
            Assert.Equal(["112", "212", "312"], values.DataGridView.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value?.ToString()));
            Assert.Equal("X: 2  Y: 1", values.DataGridView.Rows[0].Cells[2].Value);
            values.Close();

            var inspector = Command<PixelInspectorTool>();
            inspector.OnMouseDown(mc, click);
            inspector.OnMouseUp(mc, click);
            var inspectorForm = Application.OpenForms.OfType<PixelInspectorForm>().Single();
            var grid = Controls(inspectorForm).OfType<RasterPixelsControl>().First().DataGridView;
            // The clicked cell sits at the centre row and column of the inspector's grid.
            Assert.Equal("112", grid.Rows[grid.RowCount / 2].Cells[grid.ColumnCount / 2].Value?.ToString());
            inspectorForm.Close();

            var spectral = Command<ShowSpectralDiagramTool>();
            // The spectral tool asks which layer to plot, and the handler picks the raster layer.
            Ui.WhenShown<SelectFromTreeForm>(f =>
            {
                Controls(f).OfType<SelectFromTreeControl>().Single().setSelectedObjects(raster);
                Ui.Find<Button>(f, "button_OK").PerformClick();
            });
            spectral.OnMouseDown(mc, click);
            spectral.OnMouseUp(mc, click);
            Ui.Rethrow();
            // The tool keeps its diagrams in a private field named forms, keyed by map control,
            // which is read by reflection.
            var diagrams = (System.Collections.IDictionary)typeof(ShowSpectralDiagramTool).GetField("forms", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(spectral)!;
            var diagram = (DiagramViewerManager)diagrams[mc]!;
            var curve = (DPolyline)diagram.AllLayers.OfType<PolylineLayer>().Single().Geometry;
            // Each point of the curve is the band number against that band's value at the clicked
            // cell.
            Assert.Equal([new DVector2(1, 112), new DVector2(2, 212), new DVector2(3, 312)], curve.Lines[0].Points);
            diagram.Form.Close();

            var identify = Command<IdentifyTool>();
            identify.OnMouseDown(mc, click);
            identify.OnMouseUp(mc, click);
            var identifyForm = m.GetOrCreateIdentifyForm().UserControl;
            var tree = (TreeViewAdv)typeof(IdentifyForm).GetField("treeViewAdv", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(identifyForm)!;
            // Node tags carry the hit in a public field named Feature, and exactly one node must
            // hold a FeatureRow.
            var found = tree.AllNodes.Select(n => n.Tag).Select(t => t?.GetType().GetField("Feature")?.GetValue(t)).OfType<FeatureRow>().Single();
            Assert.Equal("well7", found["name"]);
            var xy = ((ToolStripStatusLabel)typeof(IdentifyForm).GetField("toolStripStatusLabelXY", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(identifyForm)!).Text;
            var clicked = mc.MapInfo.PixelToMap(pixel.X, pixel.Y);
            // The expected coordinates come from converting the click pixel back to map units, not
            // from 500025 itself. Commas are stripped from the status text before matching the
            // two-decimal format.
            Assert.Contains(clicked.X.ToString("0.00"), xy.Replace(",", ""));
            Assert.Contains(clicked.Y.ToString("0.00"), xy.Replace(",", ""));
        });
    }

    /// <summary>
    /// Controls walks the control tree depth-first and includes the starting control itself.
    /// </summary>
    private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(Controls).Prepend(c);
}
