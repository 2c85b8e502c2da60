/*
 * Drives the viewer's mosaic and pan-sharpening dialogs end to end against small rasters written
 * into a temporary folder. Each test shows its inputs in the shared viewer, opens the dialog
 * through its command, fills controls found by name and clicks start inside viewer.Run. It then
 * reopens the written file outside Run to check its size and pixel values. Message boxes raised by
 * the start click are answered and their texts collected, so a test also fixes which prompts
 * appear.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Raster combining modules of CyraVel Express: mosaics and pan sharpening.
/// </summary>
[Collection("Viewer")]
public class ViewerMosaicAndPanSharpeningTests(ViewerFixture viewer)
{
    /// <summary>MosaicCreation: two selected rasters side by side (1 west, 2 east of x = 1050) become one raster of
    /// 10 x 5 cells.</summary>
    [Fact]
    public void MosaicOfTwoRasters()
    {
        string dir = TempDir(), output = Path.Combine(dir, "mosaic.rale");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            // The west raster keeps the default origin and the east one is moved to x0 = 1050, so
            // the two touch without overlapping; with 5 columns each, the mosaic spans 10 columns.
            var layers = Show(viewer, WriteRaster(Path.Combine(dir, "west.rale"), (_, _, _) => 1), WriteRaster(Path.Combine(dir, "east.rale"), (_, _, _) => 2, x0: 1050));
            viewer.Viewer.LayerSelection.ClearSelection();
            // The selection is cleared first so that exactly these two rasters are selected when
            // the dialog opens.
            viewer.Viewer.LayerSelection.Select(layers[0]);
            viewer.Viewer.LayerSelection.Select(layers[1]);
            var form = Open<CreateMosaicForm, CreateMosaicCommand>(viewer);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            // Exactly one prompt is expected, the question about adding the new layer to the map,
            // and it is answered No.
            using (AnswerMessageBoxes(messages, MessageBoxExResult.No))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Add_new_Layer_to_Map], messages);
        using (var raster = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(output, false))
            Assert.Equal((10, 5), (raster.Width, raster.Height));
        // Column 2 lies in the west half (value 1) and column 7 = 5 + 2 in the east half (value
        // 2), both on row 2.
        Assert.Equal(1, ReadPixel(output, 2, 2));
        Assert.Equal(2, ReadPixel(output, 7, 2));
    }

    /// <summary>MosaicCreation with the no-data box checked and "abc" typed as its value: the invalid no-data message,
    /// and no mosaic is written.</summary>
    [Fact]
    public void MosaicWithTextAsNoDataValue()
    {
        string dir = TempDir(), output = Path.Combine(dir, "mosaic.rale");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            var layers = Show(viewer, WriteRaster(Path.Combine(dir, "west.rale"), (_, _, _) => 1));
            viewer.Viewer.LayerSelection.ClearSelection();
            viewer.Viewer.LayerSelection.Select(layers[0]);
            var form = Open<CreateMosaicForm, CreateMosaicCommand>(viewer);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            // Checking the box makes the text field count, and "abc" is not a number, so the start
            // click must end with the single invalid-value message and no output file.
            Ui.Find<CheckBox>(form, "checkBox_UseNoDataValue").Checked = true;
            Ui.Find<TextBox>(form, "textBox_NoDataValue").Text = "abc";
            using (AnswerMessageBoxes(messages))
                Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        Assert.Equal([ResLibViewerStrings.Invalid_NoData_Value_], messages);
        Assert.False(File.Exists(output));
    }

    /// <summary>PanSharpening: a colour raster (60, 90, 120) weighted a third each has the intensity 90; a pan band of
    /// 90 leaves the colours as they are.</summary>
    [Fact]
    public void PanSharpenedColours()
    {
        string dir = TempDir(), output = Path.Combine(dir, "sharp.rale");
        viewer.Run(() =>
        {
            // The pan raster is 90 everywhere; the three-band raster holds 60 + 30 * band, that is
            // 60, 90 and 120 in bands 0, 1 and 2.
            Show(viewer, WriteRaster(Path.Combine(dir, "pan.rale"), (_, _, _) => 90), WriteRaster(Path.Combine(dir, "rgb.rale"), (b, _, _) => 60 + 30 * b, bands: 3));
            var form = Open<PanSharpeningForm, PanSharpeningCommand>(viewer);
            var bag = (PropBag)Ui.Find<PropertyGrid>(form, "propertyGrid1").SelectedObject;
            // Every weight in the property grid gets a third, so the intensity is (60 + 90 + 120)
            // / 3 = 90, the same as the pan value; a ratio of 1 leaves each band unchanged.
            foreach (var weight in bag.PropSpecs.Values)
                weight.Value = 1d / 3;
            Ui.Find<TextBox>(form, "textBox_output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
        });
        // Precision 0 compares the values after rounding to whole numbers.
        Assert.Equal(60, ReadPixel(output, 2, 2, band: 0), 0);
        Assert.Equal(120, ReadPixel(output, 2, 2, band: 2), 0);
    }
}
