/*
 * Runs the viewer's raster analysis dialogs against rasters, point and polygon layers and a text
 * file built in a temporary folder, then checks the numbers each dialog produces. Each test
 * prepares its inputs, opens the dialog through its command, sets controls by their names and
 * clicks start. Where a dialog takes a layer from a selection dialog, PickInDialog is called with
 * that layer before the button that opens the selection is clicked. Results are read either from
 * the written raster after viewer.Run returns or from the newest feature layer while still inside
 * Run.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Raster analysis modules of CyraVel Express: buffered classes, volumes, XYZ files,
/// interpolation from points and zonal statistics.
/// </summary>
[Collection("Viewer")]
public class ViewerRasterAnalysisTests(ViewerFixture viewer)
{
    /// <summary>BufferClassificationRaster: class 1 at the centre cell of zeros, buffered by one cell, reaches the cell
    /// north of it but not the corner.</summary>
    [Fact]
    public void BufferedClass()
    {
        string dir = TempDir(), output = Path.Combine(dir, "buffered.rale");
        viewer.Run(() =>
        {
            var layer = Show(viewer, WriteRaster(Path.Combine(dir, "c.rale"), (_, x, y) => x == 2 && y == 2 ? 1 : 0))[0];
            var form = Open<BufferClassRasterForm, BufferClassRasterCommand>(viewer);
            PickInDialog(layer);
            Ui.Find<Button>(form, "button_SelectRaster").PerformClick();
            Ui.Rethrow();
            Ui.Find<NumericUpDown>(form, "numericUpDown_class").Value = 1;
            Ui.Find<NumericUpDown>(form, "numericUpDown_buffer").Value = 1;
            Ui.Find<TextBox>(form, "textBox_output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        // Cell (2, 1) is the direct neighbour above the class cell and takes class 1 from a
        // one-cell buffer; (0, 0) is two cells away on both axes and keeps 0.
        Assert.Equal(1, ReadPixel(output, 2, 1));
        Assert.Equal(0, ReadPixel(output, 0, 0));
    }

    /// <summary>CalculateVolume: a surface 3 m high over 5 x 5 cells of 10 m against the constant 1: 2 m * 2500 m²
    /// = 5000 m³, all of it above the constant (removed).</summary>
    [Fact]
    public void VolumeAgainstAConstant()
    {
        string dir = TempDir(), output = Path.Combine(dir, "volume.shp");
        FeatureRow? row = null;
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "dem.rale"), (_, _, _) => 3));
            var form = Open<CalculateVolumeForm, CalculateVolumeCommand>(viewer);
            // The surface is compared with the constant 1 rather than a second raster: each cell
            // differs by 3 - 1 = 2 m over 10 m x 10 m, so 25 cells give 25 * 100 * 2 = 5000 m³.
            Ui.Find<RadioButton>(form, "radioButton_ConstValue").Checked = true;
            Ui.Find<TextBox>(form, "textBox_ConstValue").Text = "1";
            Ui.Find<RadioButton>(form, "radioButton_CreateNewShape").Checked = true;
            Ui.Find<TextBox>(form, "textBox_outfile").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            // The new volume layer is the last feature layer and must hold exactly one row; the
            // row is taken here and its fields are checked after Run.
            row = viewer.Viewer.FeatureLayers.Last().Cast<FeatureRow>().Single();
        });
        Assert.Equal(5000, Convert.ToDouble(row!["all_m3"]), 3);
        Assert.Equal(5000, Convert.ToDouble(row["rem_m3"]), 3);
        Assert.Equal(0, Convert.ToDouble(row["add_m3"]), 3);
    }

    /// <summary>ProcessXYZ: points every 10 m with Z = x + y become a raster of 10 m cells centred on them; the cell
    /// of the point (10, 40) holds 50.</summary>
    [Fact]
    public void RasterFromXyz()
    {
        string dir = TempDir(), xyz = Path.Combine(dir, "points.xyz"), output = Path.Combine(dir, "xyz.rale");
        // A header line, then 25 comma-separated points on a 10 m grid from 0 to 40 on both axes,
        // with Z = 10 * (i + j), which equals X + Y.
        File.WriteAllLines(xyz, new[] { "X,Y,Z" }.Concat(
            from y in Enumerable.Range(0, 5) from x in Enumerable.Range(0, 5) select $"{10 * x},{10 * y},{10 * (x + y)}"));
        viewer.Run(() =>
        {
            Show(viewer);
            var form = Open<XYZParserForm, XYZParserCommand>(viewer);
            Ui.Find<RadioButton>(form, "radioButton_xyzfile").Checked = true;
            Ui.Find<ComboBox>(form, "comboBox_columnSeparator").SelectedIndex = 0;
            Ui.Find<ComboBox>(form, "comboBox_numberSeparator").SelectedIndex = 0;
            Ui.Find<TextBox>(form, "textBox_xyzfile").Text = xyz;
            // readHdr is called directly after the file path is set so the header list has
            // entries; setting SelectedIndex to 0 on an empty ListBox would throw.
            form.readHdr();
            Ui.Find<ListBox>(form, "lbHdr").SelectedIndex = 0;
            Ui.Find<RadioButton>(form, "rbCellsize").Checked = true;
            Ui.Find<NumericUpDown>(form, "numCellsize").Value = 10;
            Ui.Find<TextBox>(form, "textBox_output").Text = output;
            Ui.Find<Button>(form, "btnOK").PerformClick();
            form.Close();
        });
        // Column 1 covers X = 10 and row 0 is the northern row, Y = 40, so the cell holds 10 + 40
        // = 50.
        Assert.Equal(50, ReadPixel(output, 1, 0), 3);
    }

    /// <summary>RasterInterpolation: a thin-plate spline through points of a plane (VAL = x - 500000) is the plane;
    /// the cell centred 15 m east of the western points holds 15.</summary>
    [Fact]
    public void InterpolatedPlane()
    {
        string dir = TempDir(), output = Path.Combine(dir, "tps.rale");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            Show(viewer);
            var points = AddPoints(viewer, Path.Combine(dir, "pts.geojson"), false,
                (0, 500000, 5000000), (40, 500040, 5000000), (0, 500000, 5000040), (40, 500040, 5000040), (20, 500020, 5000020), (10, 500010, 5000030));
            var form = Open<InterpolateRasterForm, InterpolateRasterCommand>(viewer);
            PickInDialog(points);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Rethrow();
            Ui.Find<RadioButton>(form, "radioButtonAttribute").Checked = true;
            Ui.Find<ComboBox>(form, "comboBoxField").SelectedItem = "VAL";
            // A thin-plate spline reproduces a linear function exactly, so with every point on a
            // plane the result equals the plane at every cell.
            Ui.Find<ComboBox>(form, "comboBoxMethod").SelectedValue = QUARONEX.LibGo.Data.Numerics.InterpolationMethod.TPS;
            Ui.Find<TextBox>(form, "textBox_cellsize").Text = "10";
            Ui.Find<TextBox>(form, "textBoxExponent").Text = "2";
            Ui.Find<TextBox>(form, "textBoxMinQuadrantPoints").Text = "1";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            using (AnswerMessageBoxes(messages, MessageBoxExResult.No))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Add_Layer_to_map], messages);
        // With 10 m cells starting at x = 500000, column 1 has its centre at 500015, which gives
        // VAL 15.
        Assert.Equal(15, ReadPixel(output, 1, 1), 2);
    }

    /// <summary>ZonalStatistics: the mean of the raster 10 * row + column under a polygon covering the cells of
    /// columns 1-2 and rows 2-3: (21 + 22 + 31 + 32) / 4 = 26.5, written into the polygon's real field VAL; the same for
    /// a shapefile of a plain single polygon (OGR's POLYGON, not a multipolygon).</summary>
    [Fact]
    public void ZonalMean()
    {
        string dir = TempDir();
        var messages = new List<string>();
        var means = new List<double>();
        viewer.Run(() =>
        {
            // Values of 10 * row + column make each cell's value name its position; for example,
            // row 2, column 1 holds 21.
            var raster = Show(viewer, WriteRaster(Path.Combine(dir, "v.rale"), (_, x, y) => 10 * y + x))[0];
            // x from 1010 to 1030 and y from 2030 down to 2010 cover columns 1-2 and, counted from
            // the top edge at 2050, rows 2-3.
            var multi = AddPolygons(viewer, Path.Combine(dir, "zones.geojson"), ("z", 0.5, 1010, 2010, 1030, 2030));
            var shp = Path.Combine(dir, "single.shp");
            // A second zone layer is written with GDAL/OGR as a shapefile: one polygon layer in
            // EPSG:32632 with a real field VAL and one square feature with the same corners as the
            // GeoJSON zone.
            using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(shp, 0, 0, 0, OSGeo.GDAL.GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("single", QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference,
                    OSGeo.OGR.OGRwkbGeometryType.wkbPolygon, null);
                using (var field = new OSGeo.OGR.FieldDefn("VAL", OSGeo.OGR.OGRFieldType.OFTReal))
                    layer.CreateField(field, 1);
                // The feature is declared inside the using block, so it and then the dataset are
                // disposed, closing the shapefile on disk, before the viewer loads it.
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                feature.SetGeometryDirectlyAndDispose(OSGeo.OGR.Ogr.GeometryCreateFromWkt("POLYGON ((1010 2010, 1030 2010, 1030 2030, 1010 2030, 1010 2010))"));
                layer.CreateFeature(feature);
            }
            var single = Assert.IsAssignableFrom<QUARONEX.LibViewer.Layer.FeatureLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, shp));
            viewer.Viewer.AddLayers(single);
            foreach (var zones in new[] { multi, single })
            {
                var form = Open<CalculateZonalStatisticsForm, CalculateZonalStatisticsCommand>(viewer);
                PickInDialog(zones);
                Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
                PickInDialog(raster);
                Ui.Find<Button>(form, "button_SelectValueLayer").PerformClick();
                Ui.Rethrow();
                Ui.Find<ComboBox>(form, "comboBox_mode").SelectedItem = ResLibViewerStrings.Mean;
                var bag = (PropBag)Ui.Find<PropertyGrid>(form, "propertyGrid1").SelectedObject;
                bag.PropSpecs.Values.First().Value = "VAL";
                // Each pass must raise exactly one prompt, the edit-session notice.
                using (AnswerMessageBoxes(messages))
                    Ui.Find<Button>(form, "button_start").PerformClick();
                form.Close();
                // VAL is read from the layer's only row while the edit session is still open;
                // StopEditing then ends the session with ProcessInfo.NoDialog, so no further
                // prompt is added to the list.
                means.Add(Convert.ToDouble(zones.Cast<FeatureRow>().Single()["VAL"]));
                zones.StopEditing(ProcessInfo.NoDialog, false);
            }
        });
        Assert.Equal([ResLibViewerStrings.Starting_Edit_Session_, ResLibViewerStrings.Starting_Edit_Session_], messages);
        // Rounding to three decimals absorbs floating-point noise in the computed mean.
        Assert.Equal([26.5, 26.5], means.Select(m => Math.Round(m, 3)));
    }
}
