using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using PdfSharp.Pdf.IO;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibGo.WinForms.Forms;

/// <summary>Printing and export, settings, profiles in the running viewer.</summary>
[Collection("Viewer")]
public class ViewerPrintAndExportTests(ViewerFixture viewer)
{
    /// <summary>
    /// Print to file: Create Layout (page setup A4 portrait, rasterize all), then the layout viewer's
    /// Export Print to a .pdf at 100 dpi. Under Wine there is no PDF printer, so PDFsharp writes the rendered
    /// page: one page of ceil(8.27 * 100) x ceil(11.69 * 100) = 827 x 1169 pixels, i.e. 595.44 x 841.68 points.
    /// </summary>
    [Fact]
    public void PrintToFileWritesOneA4PdfPage()
    {
        string pdf = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"), "layout.pdf");
        Directory.CreateDirectory(Path.GetDirectoryName(pdf)!);
        viewer.Run(() =>
        {
            Ui.WhenShown<SelectPaperSizeForm>(form =>
            {
                var size = Ui.Find<ComboBox>(form, "comboBox_Size");
                size.SelectedItem = size.Items.Cast<NamedPaperSize>().Single(p => p.Name == "A4");
                Ui.Find<CheckBox>(form, "checkBox_rasterizeAll").Checked = true;
                Ui.Find<Button>(form, "button_OK").PerformClick();
            });
            viewer.Manager.ArrangeableCommands.Values.OfType<CreatePrintLayoutCommand>().Single().OnClick(null!, EventArgs.Empty);
            Ui.Rethrow();
            var layout = Assert.IsType<LayoutViewerManager>(viewer.Manager.GetLayoutManager());

            Ui.WhenShown<ExportPrintForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBox_file").Text = pdf;
                Ui.Find<TextBox>(form, "textBox_cellsize").Text = "100";
                Ui.Find<Button>(form, "button_start").PerformClick();
            });
            var exportPrint = Controls(layout.Form).OfType<ToolStrip>().SelectMany(Items).Single(i => i.Name == "toolStripButton_ExportPrint");
            exportPrint.PerformClick();
            Ui.Rethrow();
            layout.CloseWithoutAsking = true;
            layout.Form.Close();
        });

        using var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
        Assert.Equal(1, document.PageCount);
        Assert.Equal(595.44, document.Pages[0].Width.Point, 2);
        Assert.Equal(841.68, document.Pages[0].Height.Point, 2);
    }

    /// <summary>
    /// Export map: an AOI rectangle (0, 0)-(100, 50) as the AOI tool makes it, its context menu's Export Map
    /// to a .png at cell size 10: a 10 x 5 image and its world file (cell 10 / -10, first pixel centre 5, 45).
    /// </summary>
    [Fact]
    public void ExportMapWritesAnImageWithAWorldFile()
    {
        string png = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"), "map.png");
        Directory.CreateDirectory(Path.GetDirectoryName(png)!);
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var aoi = new AoiLayer(main, "AOI", new DEnvelope(new Extent(0, 0, 100, 50), main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create());
            main.AddGraphicsLayers(aoi);
            var menu = (ToolStrip)typeof(AoiLayer).GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(aoi, [main.GetActiveOrFirstMapControl()])!;
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == ResLibViewerStrings.Export_Map).PerformClick();
            var form = Application.OpenForms.OfType<ExportMapForm>().Single();
            Ui.Find<TextBox>(form, "textBox_file").Text = png;
            Ui.Find<TextBox>(form, "textBox_cellsize").Text = "10";
            Ui.Find<Button>(form, "button_start").PerformClick();
            main.RemoveLayers(aoi);
        });

        using (var image = System.Drawing.Image.FromFile(png))
            Assert.Equal((10, 5), (image.Width, image.Height));
        string worldFile = new[] { ".pgw", ".wld", ".png.wld" }.Select(e => Path.ChangeExtension(png, null) + e).Single(File.Exists);
        Assert.Equal([10, 0, 0, -10, 5, 45], File.ReadAllLines(worldFile).Where(l => l.Trim().Length > 0).Select(l => double.Parse(l, System.Globalization.CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// DEM profile: a 3 x 2 DEM (ASCII grid, UTM 33N, cell 10 from (0, 0)) whose heights rise 2 per metre
    /// eastward (pixel centres x = 5, 15, 25 hold 110, 130, 150), used as DEM; a polyline from (10, 10) to (20, 10)
    /// and its context menu's Create Height Profile: the profile runs over the 10 m of the line from 120 to 140,
    /// 130 halfway.
    /// </summary>
    [Fact]
    public void DemProfileFollowsTheDemHeights()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string asc = Path.Combine(dir, "dem.asc");
        File.WriteAllText(asc, "ncols 3\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 10\nNODATA_value -9999\n110 130 150\n110 130 150\n");
        File.WriteAllText(Path.ChangeExtension(asc, ".prj"), SpatRefHelpers.CreateFromEpsg(32633).GetSpatRefWkt());
        DLine? profile = null;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            ISpatRef? spatRef = main.SpatialReference;
            var dem = main.LoadRasterLayer(asc, "dem", null!, ref spatRef);
            dem.UseAsDem = true;
            main.AddLayers(dem);
            var line = new PolylineLayer(main, "line", new DPolyline(new DLine([new DVector2(10, 10), new DVector2(20, 10)], main.SpatialReference)), null!);
            main.AddGraphicsLayers(line);
            var menu = (ToolStrip)typeof(PolylineLayer).GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(line, [main.GetActiveOrFirstMapControl()])!;
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == ResLibViewerStrings.Create_Height_Profile).PerformClick();
            var form = Application.OpenForms.OfType<ProfileForm>().Single();
            var control = Ui.Find<Control>(form, "profileControl1");
            var shape = (ShapeElement?)control.GetType().GetField("profileShape", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(control);
            profile = shape?.geometry as DLine;
            form.Close();
            main.RemoveLayers(line, dem);
        });

        Assert.NotNull(profile);
        Assert.Equal((0, 120), (profile.Points[0].X, Math.Round(profile.Points[0].Y, 6)));
        Assert.Equal((10, 140), (profile.Points[^1].X, Math.Round(profile.Points[^1].Y, 6)));
        var middle = profile.Points.Single(p => Math.Abs(p.X - 5) < 1e-9);
        Assert.Equal(130, middle.Y, 6);
    }

    /// <summary>
    /// KML export and import: a polygon graphic (a 2 x 1 degree rectangle) and a polyline graphic written by
    /// the graphic's Export > to KML (its save dialog's OK path: the KmlExport it makes with the chosen file) and the
    /// file added again as the map's Add Data does: both come back as graphics with the same vertices.
    /// </summary>
    [Fact]
    public void KmlRoundTripKeepsTheGeometries()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string kml = Path.Combine(dir, "shapes.kml");
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            // the graphics are in degrees whatever map projection an earlier test left (they keep their own reference)
            var sr = SpatRefHelpers.GcsWgs84;
            var polygon = new PolygonLayer(main, "area", new DMultiPolygon(new Extent(10, 50, 12, 51), sr), main.GraphicsSymbology.PolygonSymbology.Create());
            var line = new PolylineLayer(main, "track", new DPolyline(new DLine([new DVector2(10, 50), new DVector2(10.5, 50.25), new DVector2(11, 50)], sr)), null!);
            main.AddGraphicsLayers(polygon, line);
            var menu = ContextMenu(polygon, main);
            Assert.Contains(Items(menu).Select(i => i.Text), t => t == ResLibViewerStrings.to_KML);

            var export = new KmlExport("shapes", kml, main, SpatRefHelpers.GcsWgs84, exportApplicationAndVersion: true);
            foreach (var layer in new GraphicsElementLayer[] { polygon, line })
                export.docNode.AppendChild(layer.ExportGraphicsToKml(export));
            export.Save();
            main.RemoveLayers(polygon, line);

            var group = Assert.IsType<GraphicsGroupLayer>(main.LoadLayers(MapViewerManager.LoadLayerMode.All, kml));
            var back = group.SubNodes.OfType<GraphicsElementLayer>().ToList();
            var ring = Assert.IsType<DMultiPolygon>(back.OfType<PolygonLayer>().Single().Geometry).Polygons.Single().ExRing.Points;
            AssertPoints([new(10, 50), new(10, 51), new(12, 50), new(12, 51)], ring.Take(4).OrderBy(p => p.X).ThenBy(p => p.Y));
            var path = Assert.IsType<DPolyline>(back.OfType<PolylineLayer>().Single().Geometry).Lines.Single().Points;
            AssertPoints([new(10, 50), new(10.5, 50.25), new(11, 50)], path);
        });
    }

    /// <summary>
    /// Export graphics: a 2 x 1 degree polygon graphic's Export > to Shape writes a shapefile that is added to
    /// the map as a feature layer with the graphic's extent.
    /// </summary>
    [Fact]
    public void GraphicExportedToShapeComesBackAsAFeatureLayer()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"));
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var polygon = new PolygonLayer(main, "area", new DMultiPolygon(new Extent(10, 50, 12, 51), main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create());
            main.AddGraphicsLayers(polygon);
            Ui.WhenShown<ExportGraphicsToShapeForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBox_directory").Text = dir;
                using (AnswerMessageBoxes(yes: true))
                    Ui.Find<Button>(form, "button_start").PerformClick();
            });
            Items(ContextMenu(polygon, main)).Single(i => i.Text == ResLibViewerStrings.to_Shape).PerformClick();
            Ui.Rethrow();
            main.RemoveLayers(polygon);
            var layer = main.FeatureLayers.Single(l => l.FeatureTable.CreationInfo?.Key?.Contains(dir, StringComparison.OrdinalIgnoreCase) == true
                || l.Name.Contains("area"));
            Assert.Equal(1, layer.FeatureCount);
            var extent = layer.First().Geometry!.Extent;
            Assert.Equal((10, 50, 12, 51), (extent.Min.X, extent.Min.Y, extent.Max.X, extent.Max.Y));
            main.RemoveLayers(layer);
        });
        Assert.Single(Directory.GetFiles(dir, "*.shp"));
    }

    /// <summary>
    /// Export feature class (DataExport): a GeoJSON layer of two polygons with a field, its context menu's
    /// Export Feature Class to a GeoPackage; the file read back holds both features, their values and areas 2 and 6.
    /// </summary>
    [Fact]
    public void FeatureClassExportedToGeoPackageKeepsFeaturesAndValues()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string json = WriteParcels(dir), gpkg = Path.Combine(dir, "parcels_out.gpkg");
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var layer = Assert.IsAssignableFrom<FeatureLayer>(main.LoadLayers(MapViewerManager.LoadLayerMode.All, json));
            main.AddLayers(layer);
            Ui.WhenShown<ExportFeatureClassForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBox_file").Text = gpkg;
                Ui.Find<Button>(form, "button_start").PerformClick();
            });
            Items(ContextMenu(layer, main)).Single(i => i.Text == ResLibViewerStrings.Export_FeatureClass).PerformClick();
            Ui.Rethrow();
            main.RemoveLayers(layer);

            var back = Assert.IsAssignableFrom<FeatureLayer>(main.LoadLayers(MapViewerManager.LoadLayerMode.All, gpkg));
            var rows = back.OrderBy(r => Convert.ToInt32(r["VAL"])).ToList();
            Assert.Equal([5, 15], rows.Select(r => Convert.ToInt32(r["VAL"])));
            Assert.Equal([2.0, 6.0], rows.Select(r => Math.Round(Math.Abs(r.Geometry is DMultiPolygon m ? m.Area : ((DSinglePolygon)r.Geometry!).Area), 6)));

        });
    }

    /// <summary>
    /// Batch print: the layout's Batch Print of the two-parcel layer, printed to one multi-page PDF: the
    /// count question says 2 pages and the file holds 2 A4 pages (layout rasterized: Wine offers no PDF printer).
    /// </summary>
    [Fact]
    public void BatchPrintWritesOnePdfPagePerFeature()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i24-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string json = WriteParcels(dir), pdf = Path.Combine(dir, "batch.pdf");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var layer = Assert.IsAssignableFrom<FeatureLayer>(main.LoadLayers(MapViewerManager.LoadLayerMode.All, json));
            main.AddLayers(layer);
            var layout = CreateLayout(viewer);

            Items(ToolStrips(layout.Form)).Single(i => i.Name == "toolStripButton_BatchPrintFeatureClass").PerformClick();
            var form = Application.OpenForms.OfType<BatchPrintForm>().Single();
            ViewerTestHelpers.PickInDialog(layer);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Rethrow();
            Assert.Equal(layer.NameInTOC, Ui.Find<TextBox>(form, "textBox_Layer").Text);
            PrintToPdfWhenAsked(pdf);
            using (AnswerMessageBoxes(yes: true, messages))
                Ui.Find<Button>(form, "button_OK").PerformClick();
            form.Close();
            Ui.Rethrow();
            layout.CloseWithoutAsking = true;
            layout.Form.Close();
            main.RemoveLayers(layer);
        });

        Assert.Contains(messages, m => m.StartsWith("2 " + ResLibViewerStrings.Pages_will_be_printed_));
        using var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
        Assert.Equal(2, document.PageCount);
    }

    /// <summary>Once the batch print asks for its file, prints to pdf: one multi-page PDF at 50 dpi.</summary>
    internal static void PrintToPdfWhenAsked(string pdf)
        => Ui.WhenShown<BatchPrintToFileForm>(toFile =>
        {
            var format = Ui.Find<ComboBox>(toFile, "comboBox_Format");
            format.SelectedItem = format.Items.Cast<object>().Single(f => f.ToString() == "PDF");
            Ui.Find<RadioButton>(toFile, "radioButton_multipage").Checked = true;
            Ui.Find<TextBox>(toFile, "textBox_output").Text = pdf;
            Ui.Find<TextBox>(toFile, "textBox_dpi").Text = "50";
            Ui.Find<Button>(toFile, "button_start").PerformClick();
        });

    private LayoutViewerManager CreateLayout() => CreateLayout(viewer);

    /// <summary>Create Layout: page setup A4 portrait, rasterized (no PDF printer under Wine).</summary>
    internal static LayoutViewerManager CreateLayout(ViewerFixture viewer)
    {
        Ui.WhenShown<SelectPaperSizeForm>(form =>
        {
            var size = Ui.Find<ComboBox>(form, "comboBox_Size");
            size.SelectedItem = size.Items.Cast<NamedPaperSize>().Single(p => p.Name == "A4");
            // no PDF printer under Wine: the pages are rendered and written by PDFsharp
            Ui.Find<CheckBox>(form, "checkBox_rasterizeAll").Checked = true;
            Ui.Find<Button>(form, "button_OK").PerformClick();
        });
        viewer.Manager.ArrangeableCommands.Values.OfType<CreatePrintLayoutCommand>().Single().OnClick(null!, EventArgs.Empty);
        Ui.Rethrow();
        return Assert.IsType<LayoutViewerManager>(viewer.Manager.GetLayoutManager());
    }

    /// <summary>Parcels 1 (2 x 1, VAL 5) and 2 (3 x 2, VAL 15) in WGS 84.</summary>
    private static string WriteParcels(string dir)
    {
        string json = Path.Combine(dir, "parcels.geojson");
        File.WriteAllText(json, """
            {"type":"FeatureCollection","features":[
            {"type":"Feature","properties":{"VAL":5},"geometry":{"type":"Polygon","coordinates":[[[10,50],[12,50],[12,51],[10,51],[10,50]]]}},
            {"type":"Feature","properties":{"VAL":15},"geometry":{"type":"Polygon","coordinates":[[[13,50],[16,50],[16,52],[13,52],[13,50]]]}}]}
            """);
        return json;
    }

    internal static ToolStrip ContextMenu(BaseLayer layer, MapViewerManager main)
    {
        for (var type = layer.GetType(); type != null; type = type.BaseType)
            if (type.GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is { } method)
                return (ToolStrip)method.Invoke(layer, [main.GetActiveOrFirstMapControl()])!;
        throw new MissingMethodException(layer.GetType().Name, "createContextMenu");
    }

    /// <summary>Answers the viewer's next message boxes with Yes/OK (or No/Cancel); collects their messages.</summary>
    private static IDisposable AnswerMessageBoxes(bool yes, List<string>? messages = null)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 30 };
        timer.Tick += (_, _) =>
        {
            foreach (var box in Application.OpenForms.OfType<MessageBoxExForm>().Where(f => f.Visible).ToList())
            {
                messages?.Add(box.Message);
                var button = yes ? box.AcceptButton as Button : box.CancelButton as Button;
                if (button != null) button.PerformClick(); else box.Close();
            }
        };
        timer.Start();
        return timer;
    }

    private static void AssertPoints(DVector2[] expected, IEnumerable<DVector2> actual)
    {
        var points = actual.ToArray();
        Assert.Equal(expected.Length, points.Length);
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.Equal(expected[i].X, points[i].X, 6);
            Assert.Equal(expected[i].Y, points[i].Y, 6);
        }
    }

    internal static IEnumerable<ToolStripItem> Items(IEnumerable<ToolStrip> strips) => strips.SelectMany(Items);

    internal static IEnumerable<ToolStrip> ToolStrips(Control c) => Controls(c).OfType<ToolStrip>();

    internal static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(Controls).Prepend(c);

    internal static IEnumerable<ToolStripItem> Items(ToolStrip strip) => strip.Items.Cast<ToolStripItem>().SelectMany(Items);

    internal static IEnumerable<ToolStripItem> Items(ToolStripItem item) =>
        item is ToolStripDropDownItem dropDown ? dropDown.DropDownItems.Cast<ToolStripItem>().SelectMany(Items).Prepend(item) : [item];
}
