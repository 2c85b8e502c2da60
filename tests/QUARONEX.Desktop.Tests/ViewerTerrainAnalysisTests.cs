using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Modules;

/// <summary>
/// The raster and terrain analysis modules of CyraVel Express, loaded as the program loads them, and their
/// jobs run from the menu command through the form's start button on small rasters made by the test (RaLe files, the
/// library's own raster format, so no GDAL is needed).
/// </summary>
[Collection("Viewer")]
public class ViewerTerrainAnalysisTests(ViewerFixture viewer)
{
    private static readonly string[] rasterModules =
    [
        "SlopeRasterCreation", "HillshadeCreation", "PixelReclassification", "RasterCalculator", "ZonalStatistics",
        "RasterClipping", "RasterFiltering", "NoDataSetting", "PixelTypeConversion", "AspectRasterCreation",
        "IsolinesCreation", "RasterInfo",
    ];

    /// <summary>Every module of the Express config loads (AppConfig.InitializeExtensions) and the raster ones add
    /// their commands (LibViewerExtensionLoaderHelper, as CyraVelManager calls it) to those the toolbars offer: Express
    /// has no Tools menu, its default "Modules" toolbar names them.</summary>
    [Fact]
    public void ExpressModulesLoadAndAddTheirCommands()
    {
        var modules = viewer.AppConfig.AllExtensions.ToList();
        Assert.Equal(89, modules.Count);
        Assert.All(modules, m => Assert.True(m.IsValid && m.ExtensionLoader != null, m.ExtensionName));
        Assert.All(rasterModules, name => Assert.Contains(modules, m => m.ExtensionName == name));

        viewer.Run(() =>
        {
            var commands = viewer.Viewer.ArrangeableCommands.Values.Select(c => c.GetType()).ToHashSet();
            Assert.Superset(new HashSet<Type>
            {
                typeof(CreateSlopeRasterCommand), typeof(CreateHillshadeCommand), typeof(ReclassifyPixelsCommand),
                typeof(CalculateZonalStatisticsCommand), typeof(RasterClippingCommand),
                typeof(FilterRasterCommand), typeof(SetNoDataValueCommand), typeof(ConvertToNewPixelType),
                typeof(CreateAspectRasterCommand), typeof(CreateIsolinesCommand),
            }, commands);
        });
    }

    /// <summary>Slope in percent of a plane rising 5 m per 10 m cell eastwards: 50 %.</summary>
    [Fact]
    public void SlopeOfAPlane()
    {
        string dir = TempDir(), output = Path.Combine(dir, "slope.rale");
        viewer.Run(() =>
        {
            ShowDem(WriteRaster(Path.Combine(dir, "dem.rale"), (x, y) => 5 * x));
            var form = Open<CreateSlopeForm, CreateSlopeRasterCommand>();
            Ui.Find<RadioButton>(form, "radioButtonPercent").Checked = true;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(50, ReadPixel(output, 2, 2), 3);
    }

    /// <summary>Reclassification by unique values: the value 2 becomes 20, the others keep theirs.</summary>
    [Fact]
    public void ReclassifiedValue()
    {
        string dir = TempDir(), output = Path.Combine(dir, "reclassified.rale");
        viewer.Run(() =>
        {
            ShowDem(WriteRaster(Path.Combine(dir, "classes.rale"), (x, y) => x % 3 + 1));
            var form = Open<ReclassifyPixelsForm, ReclassifyPixelsCommand>();
            Ui.Find<ComboBox>(form, "cbType").SelectedIndex = 1;
            var grid = Ui.Find<DataGridView>(form, "dataGridView1");
            Assert.Equal([1d, 2d, 3d], grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToDouble(r.Cells[0].Value)));
            grid.Rows[1].Cells[1].Value = 20d;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(20, ReadPixel(output, 1, 3));
        Assert.Equal(3, ReadPixel(output, 2, 3));
    }

    /// <summary>The same with NaN as the no-data value and a column of no-data: the NaN pixels are skipped, the value 2
    /// still becomes 20.</summary>
    [Fact]
    public void ReclassifiedValueBesideNaNNoData()
    {
        string dir = TempDir(), output = Path.Combine(dir, "reclassified.rale");
        viewer.Run(() =>
        {
            ShowDem(WriteRaster(Path.Combine(dir, "classes.rale"), (x, y) => x == 0 ? double.NaN : x % 3 + 1, noData: double.NaN));
            var form = Open<ReclassifyPixelsForm, ReclassifyPixelsCommand>();
            Ui.Find<ComboBox>(form, "cbType").SelectedIndex = 1;
            var grid = Ui.Find<DataGridView>(form, "dataGridView1");
            Assert.Equal([1d, 2d, 3d], grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToDouble(r.Cells[0].Value)));
            grid.Rows[1].Cells[1].Value = 20d;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(20, ReadPixel(output, 4, 3));
        Assert.Equal(3, ReadPixel(output, 2, 3));
    }

    /// <summary>Aspect of the plane rising eastwards, as Band.CreateAspect writes it (atan2(-N.Y, N.X) in degrees of
    /// the surface normal pointing to -Z): the normal's horizontal part points east, up the slope, so 0.</summary>
    [Fact]
    public void AspectOfAPlane()
    {
        string dir = TempDir(), output = Path.Combine(dir, "aspect.rale");
        viewer.Run(() =>
        {
            ShowDem(WriteRaster(Path.Combine(dir, "dem.rale"), (x, y) => 5 * x));
            var form = Open<CreateAspectForm, CreateAspectRasterCommand>();
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(0, ReadPixel(output, 2, 2), 3);
    }

    /// <summary>Setting 7 as the no-data value writes a copy whose 7s are no data.</summary>
    [Fact]
    public void NoDataValueSet()
    {
        string dir = TempDir(), output = Path.Combine(dir, "nodata.rale");
        viewer.Run(() =>
        {
            ShowDem(WriteRaster(Path.Combine(dir, "a.rale"), (x, y) => x == y ? 7 : x));
            var form = Open<SetNoDataValueForm, SetNoDataValueCommand>();
            Ui.Find<TextBox>(form, "textBox_NoDataValue").Text = "7";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        using var raster = RasterCreator.OpenRasterFromFile(output, false);
        Assert.Equal(7, raster.NullableNoDataValue);
        using var pixels = raster[0].GetPixels();
        Assert.Equal(3, pixels.GetDouble(3, 1));
    }

    /// <summary>Entering the raster's own no-data value has nothing to do and leaves a file at the output path as it was.</summary>
    [Fact]
    public void NoDataValueUnchangedKeepsExistingOutput()
    {
        string dir = TempDir(), output = Path.Combine(dir, "nodata.rale");
        File.WriteAllText(output, "kept");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            ShowDem(WriteRaster(Path.Combine(dir, "a.rale"), (x, y) => x));
            var form = Open<SetNoDataValueForm, SetNoDataValueCommand>();
            Ui.Find<TextBox>(form, "textBox_NoDataValue").Text = "-9999";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            using (ViewerTestHelpers.AnswerMessageBoxes(messages))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Nothing_to_do_], messages);
        Assert.Equal("kept", File.ReadAllText(output));
    }

    /// <summary>Clicks the command as the user does in Express (a button of the "Modules" toolbar, added as the
    /// toolbar customisation adds it) and returns the form it opened.</summary>
    private TForm Open<TForm, TCommand>() where TForm : Form where TCommand : ButtonBaseCommand
    {
        var command = viewer.Viewer.ArrangeableCommands.Values.OfType<TCommand>().Single();
        command.AddGuiElements(new ToolStrip());
        command.Button.PerformClick();
        return Application.OpenForms.OfType<TForm>().Single(f => f.Visible);
    }

    /// <summary>Replaces the viewer's layers by the raster at path.</summary>
    private void ShowDem(string path)
    {
        var main = viewer.Viewer;
        main.RemoveLayers(main.AllLayers.Where(l => l is RasterLayer || l is BaseFeatureLayer).ToArray());
        main.AddLayers(RasterLayer.CreateRasterLayer(path, main));
    }

    /// <summary>A 5 x 5 float raster of 10 m cells, no-data -9999 (or noData), without a spatial reference.</summary>
    private static string WriteRaster(string path, Func<int, int, double> value, double noData = -9999)
    {
        using var raster = RasterCreator.CreateRaster(path,
            new RasterInformation(5, 5, RasterPixelType.PT_FLOAT, noData, 1, new DVector2(1000, 2000), new DVector2(10, 10), null));
        using var pixels = raster[0].GetPixels();
        for (int y = 0; y < 5; y++)
            for (int x = 0; x < 5; x++)
                pixels.SetDouble(x, y, value(x, y));
        return path;
    }

    private static double ReadPixel(string path, int x, int y)
    {
        using var raster = RasterCreator.OpenRasterFromFile(path, false);
        using var pixels = raster[0].GetPixels();
        return pixels.GetDouble(x, y);
    }

    private static string TempDir() => Directory.CreateTempSubdirectory("cyravel-modules-").FullName;
}
