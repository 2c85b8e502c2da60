/*
 * Exercises the viewer's conversions between raster and vector data: isolines, raster extents,
 * polygonization, burning polygons into rasters, clipping a raster by polygons, and the raster
 * calculator reached from an area of interest. Input rasters get their values from a function of
 * band, column and row, and polygons are written as small GeoJSON files. Each test drives its
 * dialog by control names, then inspects either the newest layer in the viewer or the file written
 * to the temporary folder.
 */
using System.Data;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Raster and vector conversions of CyraVel Express: isolines, raster extents, polygons
/// from rasters and rasters from polygons, clipping, and the raster calculator of an area of interest.
/// </summary>
[Collection("Viewer")]
public class ViewerRasterVectorConversionTests(ViewerFixture viewer)
{
    /// <summary>IsolinesCreation: a plane rising 5 per 10 m cell eastwards, lines every 10 from 2.5: the line of 12.5
    /// runs straight north-south through x = 1000 + 10 * (12.5 / 5 + 0.5) = 1030. Without an output file the form
    /// says so and writes nothing.</summary>
    [Fact]
    public void IsolinesOfAPlane()
    {
        string dir = TempDir(), output = Path.Combine(dir, "iso.shp");
        var messages = new List<string>();
        DGeometry? line = null;
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "plane.rale"), (_, x, _) => 5 * x));
            var form = Open<CreateIsolinesForm, CreateIsolinesCommand>(viewer);
            // textBox1 takes the first level, 2.5, and textBox2 the step, 10, giving levels 2.5,
            // 12.5, 22.5 and so on.
            Ui.Find<TextBox>(form, "textBox1").Text = "2.5";
            Ui.Find<TextBox>(form, "textBox2").Text = "10";
            Ui.Find<CheckBox>(form, "checkBox_smoothing").Checked = false;
            // The first click comes before any output path is set and must raise only the
            // missing-path message; the second click, after textBox_file is filled, does the work.
            using (AnswerMessageBoxes(messages))
                Ui.Find<Button>(form, "button_start").PerformClick();
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            var layer = viewer.Viewer.FeatureLayers.Last();
            // The line of level 12.5 is picked by its western extent at 1030; Single fails if no
            // line, or more than one line, lies there.
            line = layer.Cast<FeatureRow>().Select(r => r.Geometry).Single(l => Math.Abs(l.Extent.Min.X - 1030) < 0.01);
        });
        Assert.Equal([ResLibViewerStrings.No_file_path_specified], messages);
        Assert.Equal(1030, line!.Extent.Max.X, 2);
        // A Max X of 1030 as well means the line is vertical, and a length equal to its extent
        // height means it is one straight run without back-tracking.
        Assert.Equal(line.Extent.Height, line.Length(), 2);
    }

    /// <summary>CreateRasterExtentShape: the extent polygon of the raster in the table of contents, 5 x 5 cells of
    /// 10 m from (1000, 2000).</summary>
    [Fact]
    public void RasterExtentShape()
    {
        string dir = TempDir(), output = Path.Combine(dir, "extents.shp");
        FeatureRow? row = null;
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "r.rale"), (_, x, _) => x));
            var form = Open<CreateRasterExtentShapeForm, CreateRasterExtentShapeCommand>(viewer);
            Ui.Find<RadioButton>(form, "radioButtonFromToc").Checked = true;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_Load").PerformClick();
            form.Close();
            row = viewer.Viewer.FeatureLayers.Last().Cast<FeatureRow>().Single();
        });
        // The extent matches the raster, 1000 + 5 * 10 = 1050 on x and 2000 + 5 * 10 = 2050 on y,
        // while the Width field counts cells rather than metres.
        Assert.Equal(new Extent(1000, 2000, 1050, 2050), row!.Geometry.Extent);
        Assert.Equal(1050, Convert.ToDouble(row["XMax"]));
        Assert.Equal(5, Convert.ToInt32(row["Width"]));
    }

    /// <summary>RasterPolygonization: 1 in the two western columns, 2 elsewhere: the polygon of 1 is 20 x 50 m.</summary>
    [Fact]
    public void PolygonsOfARaster()
    {
        string dir = TempDir(), output = Path.Combine(dir, "zones.shp");
        double area = 0;
        viewer.Run(() =>
        {
            // Columns 0 and 1 hold 1 and columns 2 to 4 hold 2, so the 1-zone is 20 m wide and 50
            // m tall.
            Show(viewer, WriteRaster(Path.Combine(dir, "zones.rale"), (_, x, _) => x < 2 ? 1 : 2));
            var form = Open<PolygonizeRasterForm, PolygonizeRasterCommand>(viewer);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            var layer = viewer.Viewer.FeatureLayers.Last();
            // The value field is the column the layer is rendered by, taken from
            // UniqueRendererFields rather than a fixed name.
            var valueColumn = layer.FeatureTable.Columns[layer.UniqueRendererFields];
            // The areas of all polygons with value 1 are summed, so the total is 20 * 50 = 1000 m²
            // even if the zone came out in several pieces.
            area = layer.Cast<FeatureRow>().Where(r => Convert.ToDouble(r[valueColumn]) == 1).Sum(r => r.Geometry.Area());
        });
        Assert.Equal(1000, area, 3);
    }

    /// <summary>PolygonToRaster: a 30 x 20 m rectangle with VAL 7 burnt into a new byte raster of 10 m cells: 3 x 2 cells
    /// of 7.</summary>
    [Fact]
    public void RasterOfAPolygon()
    {
        string dir = TempDir(), output = Path.Combine(dir, "burnt.rale");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            Show(viewer);
            var polygons = AddPolygons(viewer, Path.Combine(dir, "p.geojson"), ("a", 7, 500000, 5000000, 500030, 5000020));
            var form = Open<PolygonToRasterForm, PolygonToRasterCommand>(viewer);
            PickInDialog(polygons);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Rethrow();
            var field = Ui.Find<ComboBox>(form, "comboBox_NameField");
            // The combo box holds DataColumn items, so the VAL column object itself is selected,
            // not its name.
            field.SelectedItem = field.Items.Cast<DataColumn>().Single(c => c.ColumnName == "VAL");
            Ui.Find<ComboBox>(form, "comboBox_PixelType").SelectedValue = QUARONEX.LibGo.Raster.RasterPixelType.PT_UCHAR;
            Ui.Find<TextBox>(form, "textBox_cellsize").Text = "10";
            // An anchor of 0, 0 puts grid lines on multiples of 10 m, which fall on the
            // rectangle's corners: 30 / 10 = 3 columns and 20 / 10 = 2 rows.
            Ui.Find<TextBox>(form, "textBox_APX").Text = "0";
            Ui.Find<TextBox>(form, "textBox_APY").Text = "0";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            using (AnswerMessageBoxes(messages, QUARONEX.LibGo.Helpers.MessageBoxExResult.No))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Add_new_Layer_to_Map], messages);
        using var raster = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(output, false);
        Assert.Equal((3, 2), (raster.Width, raster.Height));
        // Cell (2, 1) is the last column of the last row, still inside the rectangle, so it holds
        // the burnt value 7.
        Assert.Equal(7, ReadPixel(output, 2, 1));
    }

    /// <summary>PolygonToRaster of a 29 x 19 m rectangle off the anchor grid, (500008, 5000008) to (500037, 5000027): the grid
    /// of 10 m cells starts at (500000, 5000000), so 4 x 3 cells reach the far corner, and the top right cell is 7.</summary>
    [Fact]
    public void RasterOfAPolygonOffTheGrid()
    {
        string dir = TempDir(), output = Path.Combine(dir, "burnt.rale");
        viewer.Run(() =>
        {
            Show(viewer);
            // On the 10 m grid from 500000, x from 500008 to 500037 reaches into 4 columns (500000
            // to 500040), and y from 5000008 to 5000027 into 3 rows (5000000 to 5000030).
            var polygons = AddPolygons(viewer, Path.Combine(dir, "p.geojson"), ("a", 7, 500008, 5000008, 500037, 5000027));
            var form = Open<PolygonToRasterForm, PolygonToRasterCommand>(viewer);
            PickInDialog(polygons);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Rethrow();
            var field = Ui.Find<ComboBox>(form, "comboBox_NameField");
            field.SelectedItem = field.Items.Cast<DataColumn>().Single(c => c.ColumnName == "VAL");
            Ui.Find<ComboBox>(form, "comboBox_PixelType").SelectedValue = QUARONEX.LibGo.Raster.RasterPixelType.PT_UCHAR;
            Ui.Find<TextBox>(form, "textBox_cellsize").Text = "10";
            Ui.Find<TextBox>(form, "textBox_APX").Text = "0";
            Ui.Find<TextBox>(form, "textBox_APY").Text = "0";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            // An empty list is passed because the prompts are not checked here; they are still
            // answered No.
            using (AnswerMessageBoxes([], QUARONEX.LibGo.Helpers.MessageBoxExResult.No))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        using (var raster = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(output, false))
            Assert.Equal((4, 3), (raster.Width, raster.Height));
        // Cell (3, 0) spans 500030-500040 by 5000020-5000030; the rectangle, which ends at 500037
        // and 5000027, covers the cell's centre (500035, 5000025).
        Assert.Equal(7, ReadPixel(output, 3, 0));
    }

    /// <summary>RasterClipping: the raster under a polygon from (1012, 2012) to (1028, 2028) goes to a GeoTIFF named
    /// after the polygon: 2 x 2 cells whose first is the raster's cell (1, 2), value 10 * 2 + 1.</summary>
    [Fact]
    public void ClipByPolygon()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "clips");
        // The output folder is created up front; the clip is then expected there as p1.tif, from
        // the polygon named p1.
        Directory.CreateDirectory(folder);
        viewer.Run(() =>
        {
            var raster = Show(viewer, WriteRaster(Path.Combine(dir, "v.rale"), (_, x, y) => 10 * y + x))[0];
            // The polygon from 1012 to 1028 lies within columns 1-2 and, counted down from the top
            // edge at 2050, rows 2-3, so the clip is 2 x 2 cells.
            var polygons = AddPolygons(viewer, Path.Combine(dir, "p.geojson"), ("p1", 1, 1012, 2012, 1028, 2028));
            var form = Open<ClipRasterForm, RasterClippingCommand>(viewer);
            PickInDialog(polygons);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            PickInDialog(raster);
            Ui.Find<Button>(form, "button_SelectRaster").PerformClick();
            Ui.Rethrow();
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        string clip = Path.Combine(folder, "p1.tif");
        using (var clipped = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(clip, false))
            Assert.Equal((2, 2), (clipped.Width, clipped.Height));
        Assert.Equal(21, ReadPixel(clip, 0, 0));
    }

    /// <summary>RasterCalculator (Express has no Tools menu: the command is offered by an area of interest's context
    /// menu): the raster times the constant 3.</summary>
    [Fact]
    public void CalculatorOfAnAreaOfInterest()
    {
        string dir = TempDir();
        double value = 0;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            Show(viewer, WriteRaster(Path.Combine(dir, "v.rale"), (_, x, y) => 10 * y + x));
            // The area of interest gets the raster's full extent, 1000-1050 by 2000-2050, in the
            // map's spatial reference.
            var aoi = new AoiLayer(main, "AOI", new DEnvelope(new Extent(1000, 2000, 1050, 2050), main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create());
            main.AddGraphicsLayers(aoi);
            var map = main.MapControls.OfType<MapControl>().First();
            // createContextMenu is non-public on BaseLayer, so it is invoked by reflection on the
            // AOI layer, with the first map control, to obtain the layer's context menu.
            var menu = (ContextMenuStrip)typeof(BaseLayer).GetMethod("createContextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(aoi, [map])!;
            // Single demands exactly one item titled with the calculator string; clicking it shows
            // the calculator form, found among the open forms as the only visible one of its type.
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == ResLibViewerStrings.Raster_Calculator).PerformClick();
            var form = Application.OpenForms.OfType<BasicRasterCalculatorForm>().Single(f => f.Visible);
            Ui.Find<RadioButton>(form, "radioButton_Multiply").Checked = true;
            Ui.Find<RadioButton>(form, "radioButton_constant").Checked = true;
            Ui.Find<TextBox>(form, "textBox_constant").Text = "3";
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            // The result is found by its name prefix, which is why it is removed below; a leftover
            // result would make this Single fail if the test ran again on the same viewer.
            var result = main.RasterLayers.Single(l => l.Name.StartsWith("Calculation_"));
            using var pixels = result.RasterLevels.GetFullRaster()[0].GetPixels();
            // GetDouble(1, 2) reads column 1, row 2, whose input is 10 * 2 + 1 = 21, so
            // multiplying by 3 gives 63.
            value = pixels.GetDouble(1, 2);
            main.RemoveLayers(aoi, result);
        });
        Assert.Equal(63, value, 3);
    }
}
