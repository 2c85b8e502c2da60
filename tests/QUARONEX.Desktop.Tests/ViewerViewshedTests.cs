using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// Viewsheds in CyraVel Express: the viewshed point placed on the map with the viewshed
/// tool (ViewshedVisualization) and the viewshed raster computed from it (ViewshedCreation).
/// </summary>
[Collection("Viewer")]
public class ViewerViewshedTests(ViewerFixture viewer)
{
    /// <summary>A flat terrain at 0 with a wall 100 m high in column 3; the viewshed point clicked in column 1 at
    /// eye height: column 0 is seen (1), column 4 behind the wall is not (0).</summary>
    [Fact]
    public void ViewshedBehindAWall()
    {
        string dir = TempDir(), output = Path.Combine(dir, "viewshed.rale");
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            // in UTM zone 32: the viewshed tool works on a map in metres
            var dem = Show(viewer, WriteRaster(Path.Combine(dir, "wall.rale"), (_, x, _) => x == 3 ? 100 : 0,
                spatRef: QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromEpsg(32632)))[0];
            dem.UseAsDem = true; // as classified in the settings' DEM tab, which the program asks for otherwise
            foreach (var old in main.AllLayers.OfType<PointLayer>().ToArray())
                main.RemoveLayers(old);
            var map = main.MapControls.OfType<MapControl>().First();
            main.ZoomTo(dem, map);

            var tool = main.ArrangeableCommands.Values.OfType<GraphicsViewShedTool>().Single();
            tool.OnClick(null, EventArgs.Empty);
            map.MapInfo.MapToPixel(new DVector2(1015, 2025), out int px, out int py);
            tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
            tool.OnMouseUp(map, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
            var point = main.AllLayers.OfType<PointLayer>().Single(l => l.UseForViewShed);
            Assert.InRange(point.Point3D.X, 1010, 1020); // within the clicked cell (screen pixels are coarser than a metre)

            var form = Open<CreateViewShedForm, CreateViewShedCommand>(viewer);
            Ui.Find<RadioButton>(form, "radioButton_InputRasterLayer").Checked = true;
            PickInDialog(dem);
            Ui.Find<Button>(form, "button_SelectRasterLayer").PerformClick();
            PickInDialog(point);
            Ui.Find<Button>(form, "buttonSelectPointLayers").PerformClick();
            Ui.Rethrow();
            Ui.Find<ExtentControl>(form, "extentControl1").SetExtent(new Extent(1000, 2000, 1050, 2050));
            Ui.Find<TextBox>(form, "textBox_cellsize").Text = "10";
            Ui.Find<TextBox>(form, "textBox_targetElevation").Text = "0";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            main.RemoveLayers(point);
            dem.UseAsDem = false;
        });
        Assert.Equal(1, ReadPixel(output, 0, 2));
        Assert.Equal(0, ReadPixel(output, 4, 2));
    }

    /// <summary>CreateZAwareVectorLayerWithDemHeight: a point at the centre of the DEM's cell (2, 1), height
    /// 10 * row + column = 12, raised by the vertical offset 5: Z = 17 in the new GeoPackage layer.</summary>
    [Fact]
    public void PointGetsTheDemHeight()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "out");
        Directory.CreateDirectory(folder);
        var messages = new List<string>();
        double z = 0;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var dem = Show(viewer, WriteRaster(Path.Combine(dir, "dem.rale"), (_, x, y) => 10 * y + x))[0];
            dem.UseAsDem = true;
            var points = AddPoints(viewer, Path.Combine(dir, "pts.geojson"), true, (1, 1025, 2035));
            var form = Open<CreateZAwareVectorLayerWithDemHeightForm, CreateZAwareVectorLayerWithDemHeightCommand>(viewer);
            PickInDialog(points);
            Ui.Find<Button>(form, "button_SelectInputLayer").PerformClick();
            Ui.Rethrow();
            Ui.Find<TextBox>(form, "textBoxVerticalOffset").Text = "5";
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            using (ViewerTestHelpers.AnswerMessageBoxes(messages))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            var created = main.FeatureLayers.Single(l => l != points);
            z = created.Cast<QUARONEX.LibGo.Data.Feature.FeatureRow>().Single().Geometry.AllPoints3D.Single().Z;
            dem.UseAsDem = false;
        });
        Assert.Equal([ResLibViewerStrings.Add_new_Layer_to_Map], messages);
        Assert.Equal(17, z, 6);
    }
}
