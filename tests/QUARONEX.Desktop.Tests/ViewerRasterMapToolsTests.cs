using System.Windows.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// Raster tools of CyraVel Express that work on the map: the pixel inspector and the raster
/// display properties.
/// </summary>
[Collection("Viewer")]
public class ViewerRasterMapToolsTests(ViewerFixture viewer)
{
    /// <summary>RasterInfo: the pixel inspector clicked at the map's centre, with the raster 10 * row + column zoomed
    /// to, shows the value of the cell under the clicked point in the middle of its grid.</summary>
    [Fact]
    public void PixelInspectorShowsTheClickedCell()
    {
        string dir = TempDir();
        string? shown = null;
        double expected = 0;
        viewer.Run(() =>
        {
            var layer = Show(viewer, WriteRaster(Path.Combine(dir, "v.rale"), (_, x, y) => 10 * y + x))[0];
            var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
            viewer.Viewer.ZoomTo(layer, map);
            var tool = viewer.Viewer.ArrangeableCommands.Values.OfType<PixelInspectorTool>().Single();
            tool.OnClick(null, EventArgs.Empty);
            int px = map.Width / 2, py = map.Height / 2;
            var point = map.MapInfo.PixelToMap(px, py);
            expected = 10 * Math.Floor((2050 - point.Y) / 10) + Math.Floor((point.X - 1000) / 10);
            tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
            var form = Application.OpenForms.OfType<PixelInspectorForm>().Single(f => f.Visible);
            var grid = AllControls(form).OfType<RasterPixelsControl>().First().DataGridView;
            shown = grid.Rows[grid.RowCount / 2].Cells[grid.ColumnCount / 2].Value?.ToString();
            form.Close();
        });
        Assert.Equal(expected, double.Parse(shown!, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>SetRasterProps: the standard deviation factor set in the window stretches the chosen layer by
    /// standard deviations with that factor.</summary>
    [Fact]
    public void StretchFactorOfALayer()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            var layer = Show(viewer, WriteRaster(Path.Combine(dir, "v.rale"), (_, x, y) => 10 * y + x))[0];
            var form = Open<SetRasterPropsForm, SetRasterPropsCommand>(viewer);
            PickInDialog(layer);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Rethrow();
            Ui.Find<NumericUpDown>(form, "numericUpDownStdDevFactor").Value = 3;
            form.Close();
            Assert.Equal(QUARONEX.LibGo.Data.Raster.Algorithms.StretchType.StandardDeviation, layer.StretchType);
            Assert.Equal(3, layer.StandardDeviationFactor);
        });
    }

    /// <summary>RasterPreparation: statistics computed for the rasters of a folder are stored with the raster: the
    /// mean of 10 * row + column over 5 x 5 cells is 10 * 2 + 2 = 22.</summary>
    [Fact]
    public void StatisticsOfAFolder()
    {
        string dir = TempDir(), file = WriteRaster(Path.Combine(dir, "p.rale"), (_, x, y) => 10 * y + x);
        viewer.Run(() =>
        {
            Show(viewer);
            var form = Open<PrepareRastersForm, PrepareRastersCommand>(viewer);
            Ui.Find<TextBox>(form, "textBox_folder").Text = dir;
            Ui.Find<TextBox>(form, "textBox_filter").Text = "*.rale";
            Ui.Find<CheckBox>(form, "checkBox_Pyramids").Checked = false;
            Ui.Find<CheckBox>(form, "checkBox_Hist").Checked = false;
            Ui.Find<CheckBox>(form, "checkBox_Stats").Checked = true;
            Ui.Find<Button>(form, "button_Load").PerformClick();
            form.Close();
        });
        using var raster = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(file, false);
        var stats = raster[0].TryGetStats(QUARONEX.LibGo.Data.Raster.GetStatsMode.CacheOnly);
        Assert.NotNull(stats);
        Assert.Equal(22, stats.mean, 6);
    }

    /// <summary>MultiProfile: a line sketched with the multi-profile tool along the middle row of the DEM
    /// 10 * row + column opens the profile viewer; its height 20 m along the line (x = 1025) is that cell's, 22.</summary>
    [Fact]
    public void MultiProfileAlongARow()
    {
        string dir = TempDir();
        double height = 0;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            var dem = Show(viewer, WriteRaster(Path.Combine(dir, "dem.rale"), (_, x, y) => 10 * y + x))[0];
            dem.UseAsDem = true;
            var tool = main.ArrangeableCommands.Values.OfType<MultiProfileTool>().Single();
            tool.OnClick(null, EventArgs.Empty);
            var mapInfo = main.GetActiveOrFirstLinkedMapControl()!.MapInfo;
            tool.AddPoint(mapInfo, new QUARONEX.LibGo.Vector.DVector3(1005, 2025, 0), QUARONEX.LibViewer.Helpers.SketchSource.Viewer2D);
            tool.AddPoint(mapInfo, new QUARONEX.LibGo.Vector.DVector3(1045, 2025, 0), QUARONEX.LibViewer.Helpers.SketchSource.Viewer2D);
            tool.FinishSketch();
            var form = Application.OpenForms.OfType<QUARONEX.LibViewer.ViewerForms.MultiProfileViewerForm>().Single(f => f.Visible);
            var profile = (MultiProfileViewerManager)form.MapControl.Main;
            var row = profile.heightsTable.Rows.Cast<System.Data.DataRow>().Single(r => Math.Abs((double)r["X"] - 1025) < 1e-6);
            height = (double)row[3];
            form.Close();
            main.RemoveLayers(main.AllLayers.OfType<QUARONEX.LibViewer.Layer.PolylineLayer>().ToArray());
            dem.UseAsDem = false;
        });
        Assert.Equal(22, height, 6);
    }

    private static IEnumerable<Control> AllControls(Control parent)
        => parent.Controls.Cast<Control>().SelectMany(c => AllControls(c).Prepend(c));
}
