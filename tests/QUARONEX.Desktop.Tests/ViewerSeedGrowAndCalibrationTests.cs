using System.Windows.Forms;
using PdfSharp.Pdf.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Modules of CyraVel Express's raster group: Seed &amp; Grow on a raster into the
/// edited polygon layer, the radiometric calibration of a mosaic (raster catalog) layer's items, and the layout's
/// batch print with the scenes' quicklooks.
/// </summary>
[Collection("Viewer")]
public class ViewerSeedGrowAndCalibrationTests(ViewerFixture viewer)
{
    private static readonly ISpatRef Utm32 = SpatRefHelpers.CreateFromEpsg(32632);

    /// <summary>SeedGrowTool (Seed &amp; Grow, preview off): a click on the block of 100s (columns 1-3, rows 1-2 of a
    /// raster of 0s, 10 m cells from 500000, 5000000) adds that block to the edited polygon layer: 30 x 20 m, from
    /// (500010, 5000020) to (500040, 5000040).</summary>
    [Fact]
    public void SeedGrowAddsTheClickedRegion()
    {
        string dir = TempDir();
        DGeometry? grown = null;
        viewer.Run(() =>
        {
            Show(viewer, WriteRaster(Path.Combine(dir, "r.rale"), (_, x, y) => x is >= 1 and <= 3 && y is >= 1 and <= 2 ? 100 : 0,
                x0: 500000, y0: 5000000, spatRef: Utm32));
            var parcels = AddPolygons(viewer, Path.Combine(dir, "parcels.geojson"), ("far", 0, 500200, 5000200, 500210, 5000210));
            viewer.Viewer.SetEditedFeatureLayer(parcels);
            using (AnswerMessageBoxes([]))
                viewer.Viewer.ArrangeableCommands.Values.OfType<StartFeatureEditingCommand>().First().OnClick(null, EventArgs.Empty);
            var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
            viewer.Viewer.SetMapExtent(new Extent(499990, 4999990, 500060, 5000060), map);
            var form = Open<SeedAndGrowForm, SeedAndGrowCommand>(viewer);
            Ui.Find<CheckBox>(form, "checkBox_Preview").Checked = false;
            // no Seed & Grow preset is installed to fill it: the cell size is typed, as the user does
            Ui.Find<TextBox>(form, "textBox_cellsize").Text = "10";
            var seed = map.MapInfo.MapToDPixel(new DVector2(500015, 5000035));
            viewer.Viewer.ActiveTool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, (int)seed.X, (int)seed.Y, 0));
            grown = parcels.SelectedFeatures.SingleOrDefault()?.Geometry;
            form.Close();
            parcels.StopEditing(ProcessInfo.NoDialog, false);
        });
        Assert.NotNull(grown);
        Assert.Equal(600, grown.Area(), 3);
        Assert.Equal((500010.0, 5000020.0, 500040.0, 5000040.0), (grown.Extent.Min.X, grown.Extent.Min.Y, grown.Extent.Max.X, grown.Extent.Max.Y));
    }

    /// <summary>MosaicLayerRadiometricCalibration (the raster catalog layer's context menu, Radiometric Calibration,
    /// constant offset): item b reads 20 more than the reference a where they overlap, so b's stretch is shifted by
    /// 20: from (TargetMin + 20, 0) to (TargetMax + 20, 1).</summary>
    [Fact]
    public void MosaicItemIsCalibratedToTheReference()
    {
        string dir = TempDir();
        // one ramp over the ground (10 per row, 1 per column); b starts two columns east and reads 20 more
        WriteRaster(Path.Combine(dir, "a.rale"), (_, x, y) => 100 + 10 * y + x, x0: 500000, y0: 5000000, spatRef: Utm32);
        WriteRaster(Path.Combine(dir, "b.rale"), (_, x, y) => 120 + 10 * y + x + 2, x0: 500020, y0: 5000000, spatRef: Utm32);
        DVector2[] shifted = [];
        (double Min, double Max) target = default;
        var messages = new List<string>();
        viewer.Run(() =>
        {
            Show(viewer);
            typeof(QUARONEX.CyraVel.Forms.CyraVelForm).GetMethod("menuItem_Add_RasterCatalog_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .Invoke(viewer.Manager.Form, [null, EventArgs.Empty]);
            var open = Application.OpenForms.OfType<OpenRasterCatalogForm>().Last(f => f.Visible);
            Ui.Find<TextBox>(open, "textBox_folder").Text = dir;
            Ui.Find<TextBox>(open, "textBox_filter").Text = "*.rale";
            using (AnswerMessageBoxes(messages, MessageBoxExResult.Yes))
                Ui.Find<Button>(open, "button_Load").PerformClick();
            open.Close();
            var catalog = viewer.Viewer.AllLayers.OfType<SimpleRasterCatalogLayer>().Last();
            SimpleRasterCatalogItemLayer Item(string name)
                => catalog.SubNodes.OfType<SimpleRasterCatalogItemLayer>().Single(l => Path.GetFileName(l.SimpleRasterCatalogItem.FilePath) == name);
            Ui.WhenShown<SelectFromTreeForm>(dialog =>
            {
                dialog.Controls.OfType<SelectFromTreeControl>().Single().setSelectedObjects(Item("a.rale"));
                Ui.Find<Button>(dialog, "button_OK").PerformClick();
            });
            Ui.WhenShown<SelectObjectForm>(form =>
            {
                Ui.Find<ComboBox>(form, "comboBoxValues").SelectedItem = RadiometricCalibrationType.ConstantOffset;
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            // the catalog's items start inactive: Activate Items in View Extent over both, then Radiometric Calibration
            viewer.Viewer.SetMapExtent(new Extent(499990, 4999990, 500080, 5000060), viewer.Viewer.MapControls.OfType<MapControl>().First());
            ToolStripItem MenuItem(string text)
                => ViewerPrintAndExportTests.ContextMenu(catalog, viewer.Viewer).Items.Cast<ToolStripItem>().Single(i => i.Text == text);
            MenuItem(ResLibViewerStrings.Activate_items_in_view_extent).PerformClick();
            MenuItem(ResLibViewerStrings.Radiometric_Calibration).PerformClick();
            Ui.Rethrow();
            shifted = Item("b.rale").SimpleRasterCatalogItem.StretchFunctions.Transfers[0].points;
            target = (catalog.TargetMin, catalog.TargetMax);
            viewer.Viewer.RemoveLayers(catalog);
        });
        Assert.Equal([string.Format(ResLibViewerStrings.Load_raster_catalog_with__0__files_, 2)], messages);
        Assert.Equal([new DVector2(target.Min + 20, 0), new DVector2(target.Max + 20, 1)], shifted);
    }

    /// <summary>BatchPrintQuicklooks: the layout's batch print of two scenes whose QL_Image is a 20 x 10 picture
    /// (QL_wf "Calculate": tied to the scene's corners) with Add Quicklooks checked: each scene's quicklook is
    /// rectified into the scene's folder as ql_ID.tif, covering the scene (scene 2: 500100-500300 x 5000000-5000100),
    /// and printed on its page of the two-page PDF.</summary>
    [Fact]
    public void BatchPrintAddsEachScenesQuicklook()
    {
        string dir = TempDir(), picture = Path.Combine(dir, "ql.png"), pdf = Path.Combine(dir, "scenes.pdf");
        using (var bitmap = new System.Drawing.Bitmap(20, 10))
        {
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
                g.Clear(System.Drawing.Color.OrangeRed);
            bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
        }
        string Scene(int id, double x0, double x1) => "{\"type\":\"Feature\",\"properties\":{\"Id\":" + id + ",\"QL_Image\":"
            + System.Text.Json.JsonSerializer.Serialize(picture) + ",\"QL_wf\":\"Calculate\"},\"geometry\":{\"type\":\"MultiPolygon\",\"coordinates\":[[[["
            + x0 + ",5000000],[" + x1 + ",5000000],[" + x1 + ",5000100],[" + x0 + ",5000100],[" + x0 + ",5000000]]]]}}";
        var messages = new List<string>();
        viewer.Run(() =>
        {
            Show(viewer);
            var scenes = AddGeoJson(viewer, Path.Combine(dir, "scenes.geojson"), [Scene(1, 500000, 500100), Scene(2, 500100, 500300)]);
            var layout = ViewerPrintAndExportTests.CreateLayout(viewer);
            ViewerPrintAndExportTests.Items(ViewerPrintAndExportTests.ToolStrips(layout.Form)).Single(i => i.Name == "toolStripButton_BatchPrintFeatureClass").PerformClick();
            var form = Application.OpenForms.OfType<BatchPrintForm>().Single();
            PickInDialog(scenes);
            Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
            Ui.Find<CheckBox>(form, "checkBoxQuicklooks").Checked = true;
            ViewerPrintAndExportTests.PrintToPdfWhenAsked(pdf);
            using (AnswerMessageBoxes(messages, MessageBoxExResult.Yes))
                Ui.Find<Button>(form, "button_OK").PerformClick();
            form.Close();
            Ui.Rethrow();
            layout.CloseWithoutAsking = true;
            layout.Form.Close();
            viewer.Viewer.RemoveLayers(scenes);
        });
        Assert.Contains(messages, m => m.StartsWith("2 " + ResLibViewerStrings.Pages_will_be_printed_));
        using (var quicklook = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterFromFile(Path.Combine(dir, "ql_2.tif"), false))
        {
            var extent = quicklook.Extent;
            // the rectified picture covers the scene, to a cell of the picture (200 m / 20 pixels)
            Assert.Equal(500100, extent.Min.X, 10.0);
            Assert.Equal(5000000, extent.Min.Y, 10.0);
            Assert.Equal(500300, extent.Max.X, 10.0);
            Assert.Equal(5000100, extent.Max.Y, 10.0);
        }
        Assert.True(File.Exists(Path.Combine(dir, "ql_1.tif")));
        using var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
        Assert.Equal(2, document.PageCount);
    }
}
