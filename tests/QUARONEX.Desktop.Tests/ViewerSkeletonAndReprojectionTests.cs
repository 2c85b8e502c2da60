using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Extensions.MapCommands;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Vector results of CyraVel Express's raster and terrain group: polygon skeletons.
/// </summary>
[Collection("Viewer")]
public class ViewerSkeletonAndReprojectionTests(ViewerFixture viewer)
{
    /// <summary>SkeletonComputation: the skeleton of a 100 x 20 m rectangle runs along its middle line, 10 m from the
    /// long sides, between the points where the corners' bisectors meet: x = 10 to x = 90.</summary>
    [Fact]
    public void SkeletonOfARectangle()
    {
        string dir = TempDir(), output = Path.Combine(dir, "skeleton.gpkg");
        List<QUARONEX.LibGo.Vector.DVector3> middle = [];
        viewer.Run(() =>
        {
            Show(viewer);
            var polygons = AddPolygons(viewer, Path.Combine(dir, "p.geojson"), ("r", 1, 500000, 5000000, 500100, 5000020));
            var form = Open<SkeletonToolForm, SkeletonToolCommand>(viewer);
            PickInDialog(polygons);
            Ui.Find<Button>(form, "buttonInputLayer").PerformClick();
            Ui.Rethrow();
            Ui.Find<CheckBox>(form, "checkBoxDoWidthCheck").Checked = false;
            Ui.Find<CheckBox>(form, "checkBoxSplitInput").Checked = false;
            Ui.Find<TextBox>(form, "textBoxOutputFile").Text = output;
            // the run's log ends in a message box (the skeleton steps are logged as information)
            using (AnswerMessageBoxes([]))
                Ui.Find<Button>(form, "buttonRun").PerformClick();
            form.Close();
            var skeleton = viewer.Viewer.AllLayers.OfType<FeatureLayer>().Last(l => l.Name == "Skeleton");
            middle = skeleton.Cast<FeatureRow>().SelectMany(r => r.Geometry.AllPoints3D).Where(p => Math.Abs(p.Y - 5000010) < 0.01).ToList();
        });
        Assert.Equal(500010, middle.Min(p => p.X), 1);
        Assert.Equal(500090, middle.Max(p => p.X), 1);
    }

    /// <summary>InspectBinaryStorage (Extras menu): the storage file chosen in the Open dialog is shown with the
    /// minimum blob size it was created with, 16 KB, and no stored objects.</summary>
    [Fact]
    public void BinaryStorageInfo()
    {
        string file = Path.Combine(TempDir(), "store.bst");
        new QUARONEX.LibGo.Data.Helpers.BinaryStorage(file, true, 16).Dispose();
        QUARONEX.LibGo.Data.Helpers.BinaryStorageInfo? info = null;
        viewer.Run(() =>
        {
            // the command is not arrangeable: its item in the main menu (Extras) is clicked
            var menu = viewer.Manager.Form.MainMenuStrip!;
            var item = Items(menu.Items).Single(i => i.Tag is InspectBinaryStorageCommand);
            ChooseFileInDialog(file);
            item.PerformClick();
            var form = Application.OpenForms.OfType<QUARONEX.LibGo.WinForms.Forms.BinaryStorageInfoForm>().Single(f => f.Visible);
            info = (QUARONEX.LibGo.Data.Helpers.BinaryStorageInfo)Ui.Find<PropertyGrid>(form, "propertyGrid").SelectedObject;
            form.Close();
        });
        Assert.Equal(QUARONEX.LibGo.Data.Helpers.StoredObjectInfo.GetSizeString(16 * 1024), info!.MinBlobSize);
        Assert.Empty(info.StoredObjects);
    }

    /// <summary>DataReprojection: a raster in UTM zone 32 from (500000, 0), the point 9° E on the equator, chosen in the
    /// Open dialog and reprojected to WGS 84 in cells of 0.0001°: the output starts at 9° E, 0° N.</summary>
    [Fact]
    public void ReprojectedToWgs84()
    {
        string dir = TempDir(), output = Path.Combine(dir, "wgs84.rale");
        string input = WriteRaster(Path.Combine(dir, "utm.rale"), (_, x, y) => 10 * y + x, x0: 500000, y0: 0,
            spatRef: QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromEpsg(32632));
        var messages = new List<string>();
        viewer.Run(() =>
        {
            var form = Open<ReprojectDataForm, ReprojectDataCommand>(viewer);
            Ui.Find<RadioButton>(form, "radioButton_Raster").Checked = true;
            ChooseFileInDialog(input);
            Ui.Find<Button>(form, "button_browseInput").PerformClick();
            Ui.Find<TextBox>(form, "textBox_targetWKT").Text = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromEpsg(4326).GetSpatRefWkt();
            Ui.Find<TextBox>(form, "textBox_Cellsize").Text = "0.0001";
            Ui.Find<TextBox>(form, "textBox_targetfile").Text = output;
            using (AnswerMessageBoxes(messages, QUARONEX.LibGo.Helpers.MessageBoxExResult.No))
                Ui.Find<Button>(form, "button_Reproject").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Add_Layer_to_map], messages);
        using (var raster = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(output, false))
        {
            Assert.Equal(9, raster.Origin.X, 3);
            Assert.Equal(0, raster.Origin.Y, 3);
            Assert.Equal(4326, raster.SpatRef.GetEPSG());
        }
    }

    /// <summary>DataReprojection, Change Vertical Coordinate System: a DEM in WGS 84 near 9° E 45° N with cells of 0.25°
    /// centred on the nodes of the geoid grid egm96_15.gtx, browsed in the PROJ data folder, from the geoid to the WGS 84
    /// ellipsoid: each cell is its height plus the grid's undulation at its centre. Run first without an output file:
    /// the form asks to check the input and writes nothing.</summary>
    [Fact]
    public void GeoidToEllipsoid()
    {
        string dir = TempDir(), output = Path.Combine(dir, "ellipsoidal.tif");
        var wgs84 = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromEpsg(4326);
        string input = WriteRaster(Path.Combine(dir, "geoidal.rale"), (_, x, y) => 100 + 10 * y + x, x0: 8.875, y0: 44.875, spatRef: wgs84, cell: 0.25);
        string[] before = [], afterCheck = [];
        var messages = new List<string>();
        viewer.Run(() =>
        {
            var dem = Show(viewer, input)[0];
            var form = Open<ChangeVerticalCoordinateSystemForm, ChangeVerticalCoordinateSystemCommand>(viewer);
            PickInDialog(dem);
            Ui.Find<Button>(form, "button_browseInput").PerformClick();
            Ui.Find<RadioButton>(form, "radioButtonInputGeoid").Checked = true;
            var geoid = Path.Combine(QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetProjDataFolderPath(), "egm96_15.gtx");
            ChooseFileInDialog(geoid);
            Ui.Find<Button>(form, "button_BrowseInputGeoid").PerformClick();
            Ui.Find<TextBox>(form, "textBox_targetWKT").Text = wgs84.GetSpatRefWkt();
            using (AnswerMessageBoxes(messages, QUARONEX.LibGo.Helpers.MessageBoxExResult.No))
            {
                before = Directory.GetFiles(dir);
                Ui.Find<Button>(form, "button_Reproject").PerformClick();
                afterCheck = Directory.GetFiles(dir);
                Ui.Find<TextBox>(form, "textBox_targetfile").Text = output;
                Ui.Find<Button>(form, "button_Reproject").PerformClick();
            }
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Check_your_input_, ResLibViewerStrings.Add_Layer_to_map], messages);
        Assert.Equal(before, afterCheck);
        using var raster = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(output, false);
        using var heights = raster[0].GetPixels();
        for (int y = 0; y < 5; y++)
            for (int x = 0; x < 5; x++)
            {
                var centre = raster.PixelToMap(x, y);
                Assert.Equal(ReadPixel(input, x, y) + Viewer3DContentTests.Undulation(centre), heights.GetDouble(x, y), 3);
            }
    }

    private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        => items.Cast<ToolStripItem>().SelectMany(i => (i is ToolStripMenuItem m ? Items(m.DropDownItems) : []).Prepend(i));
}
