using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Raster processing modules of CyraVel Express: each job from its command (a toolbar
/// button in Express) through its form's start button on rasters the test writes, one value checked by hand.
/// </summary>
[Collection("Viewer")]
public class ViewerRasterProcessingTests(ViewerFixture viewer)
{
    /// <summary>HillshadeCreation: a flat area lit from 30 degrees above the horizon, grey, without highlight:
    /// 255 * sin 30 = 127.5, written as 127.</summary>
    [Fact]
    public void HillshadeOfAFlatArea()
    {
        string dir = TempDir(), output = Path.Combine(dir, "hillshade.rale");
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "flat.rale"), (_, _, _) => 100));
            var form = Open<CreateHillshadeForm, CreateHillshadeCommand>(viewer);
            form.ColorRamp = "gray";
            form.Elevation = 30;
            form.Specular = 0;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(127, ReadPixel(output, 2, 2));
    }

    /// <summary>RasterFiltering: the 3 x 3 maximum of a plane rising 5 per cell eastwards is the value one cell
    /// east: 5 * 3 at column 2.</summary>
    [Fact]
    public void MaximumFilter()
    {
        string dir = TempDir(), output = Path.Combine(dir, "max.rale");
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "plane.rale"), (_, x, _) => 5 * x));
            var form = Open<FilterRasterForm, FilterRasterCommand>(viewer);
            Ui.Find<ComboBox>(form, "cbFilterType").SelectedValue = DataFilter.FilterType.Maximum;
            Ui.Find<NumericUpDown>(form, "numFilterSize").Value = 3;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(15, ReadPixel(output, 2, 2));
    }

    /// <summary>PixelTypeConversion: float to byte without stretch clamps 300 to 255 and keeps 7.</summary>
    [Fact]
    public void FloatToByteClamps()
    {
        string dir = TempDir(), output = Path.Combine(dir, "byte.rale");
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "f.rale"), (_, x, _) => x == 0 ? 300 : 7));
            var form = Open<ChangePixelTypeForm, ConvertToNewPixelType>(viewer);
            Ui.Find<ComboBox>(form, "comboBox_PixelType").SelectedValue = QUARONEX.LibGo.Raster.RasterPixelType.PT_UCHAR;
            Ui.Find<ComboBox>(form, "comboBox_StretchType").SelectedValue = QUARONEX.LibGo.Data.Raster.Algorithms.StretchType.None;
            Ui.Find<CheckBox>(form, "checkBox_UseNoDataValue").Checked = false;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal(255, ReadPixel(output, 0, 1));
        Assert.Equal(7, ReadPixel(output, 1, 1));
    }

    /// <summary>ExportRasterToCsv: a line per pixel with the map position of its centre; the pixel (1, 0) of
    /// 10 m cells from (1000, 2000), 5 rows high, is centred at (1015, 2045).</summary>
    [Fact]
    public void ExportToCsv()
    {
        string dir = TempDir(), output = Path.Combine(dir, "pixels.csv");
        viewer.Run(() =>
        {
            var layer = Show(viewer, WriteRaster(Path.Combine(dir, "v.rale"), (_, x, y) => 10 * y + x))[0];
            var form = Open<ExportRasterToCsvForm, ExportRasterToCSVCommand>(viewer);
            PickInDialog(layer);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Rethrow();
            Ui.Find<ComboBox>(form, "comboBox_columnSeparator").SelectedIndex = 0;
            Ui.Find<ComboBox>(form, "comboBox_numberSeparator").SelectedIndex = 0;
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_Export").PerformClick();
            form.Close();
        });
        var lines = File.ReadAllLines(output);
        Assert.Equal(26, lines.Length);
        Assert.Contains("1015,2045,1", lines);
    }

    /// <summary>RasterBandSplitting: the second band of a two-band raster becomes file two_band2.tif; run again
    /// into the same folder, the form asks before overwriting, and No leaves the file as it was.</summary>
    [Fact]
    public void BandSplitAndExistingOutput()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "bands");
        string band2 = Path.Combine(folder, "two_band2.tif");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "two.rale"), (b, x, _) => 100 * b + x, bands: 2));
            var form = Open<SplitRasterBandsForm, RasterBandSplittingCommand>(viewer);
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            Assert.True(File.Exists(band2));
            var written = File.GetLastWriteTimeUtc(band2);
            using (AnswerMessageBoxes(messages, MessageBoxExResult.No))
            {
                var wait = DateTime.UtcNow.AddSeconds(1);
                while (DateTime.UtcNow < wait) Application.DoEvents();
                form = Open<SplitRasterBandsForm, RasterBandSplittingCommand>(viewer);
                Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
                Ui.Find<Button>(form, "button_start").PerformClick();
            }
            Assert.Equal(written, File.GetLastWriteTimeUtc(band2));
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Overwrite_existing_file_s], messages);
        Assert.Equal(103, ReadPixel(band2, 3, 0));
    }

    /// <summary>BandStacking: two selected one-band rasters become the bands of one raster in their order.</summary>
    [Fact]
    public void BandStack()
    {
        string dir = TempDir(), output = Path.Combine(dir, "stack.rale");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            var layers = Show(viewer, WriteRaster(Path.Combine(dir, "b1.rale"), (_, x, _) => x), WriteRaster(Path.Combine(dir, "b2.rale"), (_, _, y) => 10 + y));
            viewer.Viewer.LayerSelection.ClearSelection();
            viewer.Viewer.LayerSelection.Select(layers[0]);
            viewer.Viewer.LayerSelection.Select(layers[1]);
            var form = Open<CreateBandStackForm, BandStackingCommand>(viewer);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            using (AnswerMessageBoxes(messages, MessageBoxExResult.No))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Add_new_Layer_to_Map], messages);
        Assert.Equal(3, ReadPixel(output, 3, 4, band: 0));
        Assert.Equal(14, ReadPixel(output, 3, 4, band: 1));
    }

    /// <summary>AdvancedRasterCalculator: output = input[0] * 2 over one raster added from the layer dialog.</summary>
    [Fact]
    public void AdvancedCalculator()
    {
        string dir = TempDir(), output = Path.Combine(dir, "double.rale");
        viewer.Run(() =>
        {
            var layer = Show(viewer, WriteRaster(Path.Combine(dir, "in.rale"), (_, x, y) => x + y))[0];
            var form = Open<AdvancedRasterCalculatorForm, AdvancedRasterCalculatorCommand>(viewer);
            PickInDialog(layer);
            Ui.Find<Button>(form, "button_add").PerformClick();
            Ui.Rethrow();
            Ui.Find<TextBox>(form, "textBox_funct1").Text = "output = input[0] * 2;";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_Calculate").PerformClick();
            form.Close();
        });
        Assert.Equal(14, ReadPixel(output, 3, 4));
    }
}
