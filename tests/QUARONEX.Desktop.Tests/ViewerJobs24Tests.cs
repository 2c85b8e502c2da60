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

/// <summary>Issue 24: printing and export, settings, profiles in the running viewer.</summary>
[Collection("Viewer")]
public class ViewerJobs24Tests(ViewerFixture viewer)
{
    /// <summary>
    /// Job 14, print to file: Create Layout (page setup A4 portrait, rasterize all), then the layout viewer's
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
    /// Job 14, export map: an AOI rectangle (0, 0)-(100, 50) as the AOI tool makes it, its context menu's Export Map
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
    /// Job 18, DEM profile: a 3 x 2 DEM (ASCII grid, UTM 33N, cell 10 from (0, 0)) whose heights rise 2 per metre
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

    private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(Controls).Prepend(c);

    private static IEnumerable<ToolStripItem> Items(ToolStrip strip) => strip.Items.Cast<ToolStripItem>().SelectMany(Items);

    private static IEnumerable<ToolStripItem> Items(ToolStripItem item) =>
        item is ToolStripDropDownItem dropDown ? dropDown.DropDownItems.Cast<ToolStripItem>().SelectMany(Items).Prepend(item) : [item];
}
