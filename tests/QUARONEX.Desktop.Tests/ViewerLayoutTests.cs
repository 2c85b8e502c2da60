using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using static ViewerGraphicsTests;

/// <summary>
/// Graphics the other classes leave out, and the layout viewer with
/// the page scale: image and model graphics, sight lines and viewshed points on a GeoTIFF DEM in
/// the main map, text and attribute blocks, the north arrow, the legend and map frames in the layout; each saved with
/// its project (.xmp, or the layout's .xmt) and read back.
/// </summary>
[Collection("Viewer")]
public class ViewerLayoutTests(ViewerFixture viewer)
{
    private MapControl Map() => viewer.Viewer.MapControls.OfType<MapControl>().First();

    private T Command<T>() where T : BaseTool => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    /// <summary>
    /// A 5 x 3 GeoTIFF DEM (UTM 32, cell 10 from (500000, 5000030)) flat at 0 but for a wall 50 high in column 2
    /// (x 500020..500030). A sight line clicked from (500005, 5000015) (eye 1.75 above ground) to (500045, 5000015)
    /// (target on the ground): the ray drops from 1.75 to 0 while the terrain rises from the last flat cell centre
    /// (500015) to the wall's centre at 5 per metre, so the first sample past 500015 (a metre on) is under ground:
    /// seen up to x = 500016, hidden from there to the target. One from (500035, 5000005) to (500045, 5000005) runs
    /// over flat ground and is seen whole. A viewshed point clicked at (500005, 5000025) turns the map's viewshed on:
    /// the map shows the ground before the wall seen, behind it not. The project saved and opened again gives back
    /// both lines, with the same parts, and the viewshed point with its viewshed.
    /// </summary>
    [Fact]
    public unsafe void SightLinesAndViewshedPointOnAGeoTiffDemComeBack()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        var folder = Directory.CreateTempSubdirectory("cv23l");
        var tif = Path.Combine(folder.FullName, "wall.tif");
        float[] heights = new float[15];
        for (int i = 0; i < 15; i++)
            heights[i] = i % 5 == 2 ? 50 : 0;
        using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("GTiff"))
        using (var created = driver.Create(tif, 5, 3, 1, OSGeo.GDAL.GDALDataType.GDT_Float32, null))
        {
            created.SetSpatialRef(QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference);
            created.SetGeoTransform([500000, 10, 0, 5000030, 0, -10]);
            fixed (float* p = heights)
                created.GetRasterBand(1).WriteRaster(0, 0, 5, 3, (IntPtr)p, 5, 3, OSGeo.GDAL.GDALDataType.GDT_Float32, 0, 0);
        }
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject(m);
            m.OtherSettings.PromptGraphicsLayerName = false;
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, tif);
            var dem = m.AllLayers.OfType<RasterLayer>().Single();
            dem.UseAsDem = true; // as the settings' DEM tab classifies it
            m.SetMapExtent(new Extent(500000, 5000000, 500050, 5000030), Map());

            var sightLine = Command<GraphicsSightLineTool>();
            sightLine.OnClick(null, EventArgs.Empty);
            Click(sightLine, 500005, 5000015);
            Click(sightLine, 500045, 5000015);
            Click(sightLine, 500035, 5000005);
            Click(sightLine, 500045, 5000005);
            var viewShed = Command<GraphicsViewShedTool>();
            viewShed.OnClick(null, EventArgs.Empty);
            Click(viewShed, 500005, 5000025);
            CheckSightLines();
            Assert.True(Map().ViewShed);
            CheckViewShed();

            var path = Path.Combine(folder.FullName, "sight" + m.ProjectExtension);
            m.SaveProjectAs(path);
            NewProject(m);
            Assert.Empty(m.AllLayers.OfType<SightLineLayer>());
            m.LoadProject(path);
            Assert.True(m.AllLayers.OfType<RasterLayer>().Single().UseAsDem);
            CheckSightLines();
            var point = m.AllLayers.OfType<PointLayer>().Single(l => l.UseForViewShed);
            Assert.Equal(500005, point.Point3D.X, 0.5);
            Assert.Equal(5000025, point.Point3D.Y, 0.5);
            Assert.True(point.RelativeHeights);
            Assert.Equal(m.ViewingSettings.EyeHeight, point.Height, 6);
            Assert.True(Map().ViewShed);
            CheckViewShed();
        });

        // the map drawn with its viewshed: green where the point sees the ground (x = 500012, before the wall),
        // red where it does not (x = 500038, behind it)
        void CheckViewShed()
        {
            var seen = Colour(Map(), 500012, 5000022);
            var hidden = Colour(Map(), 500038, 5000022);
            Assert.True(seen.G > seen.R && hidden.R > hidden.G, $"seen {seen}, hidden {hidden}");
        }

        void CheckSightLines()
        {
            var lines = viewer.Viewer.AllLayers.OfType<SightLineLayer>().OrderByDescending(l => ((DPolyline)l.Geometry!).TotalLength).ToList();
            Assert.Equal(2, lines.Count);
            lines[0].GetLineParts(out var visible, out var hidden, out _);
            Assert.Equal(500016, visible.EndPoint.X, 0.5);
            Assert.Equal(visible.EndPoint.X, hidden.StartPoint.X, 9);
            Assert.Equal(500045, hidden.EndPoint.X, 0.5);
            lines[1].GetLineParts(out visible, out hidden, out _);
            Assert.Null(hidden);
            Assert.Equal(500045, visible.EndPoint.X, 0.5);
        }
    }

    /// <summary>
    /// An image dragged over the map pixels (20, 20)-(60, 50) with the image tool (a PNG chosen in the file dialog)
    /// and a model placed at (10.05, 50.05) with the model tool (an ASCII PLY triangle): both are saved with the
    /// project and come back with their file and place.
    /// </summary>
    [Fact]
    public void ImageAndModelGraphicsComeBack()
    {
        var folder = Directory.CreateTempSubdirectory("cv23m");
        var png = WriteImage(folder.FullName, 20, 40);
        var ply = Path.Combine(folder.FullName, "triangle.ply");
        File.WriteAllText(ply, "ply\nformat ascii 1.0\nelement vertex 3\nproperty float x\nproperty float y\nproperty float z\n"
            + "element face 1\nproperty list uchar int vertex_indices\nend_header\n0 0 0\n1 0 0\n0 1 0\n3 0 1 2\n");
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewWgs84Project(m, folder.FullName);
            ViewerTestHelpers.ChooseFileInDialog(png);
            Drag(Map(), Command<GraphicsImageTool>(), (20, 20), (60, 50));
            var mapInfo = Map().MapInfo;
            var expected = new Extent(mapInfo.PixelToMap(20, 50).X, mapInfo.PixelToMap(20, 50).Y, mapInfo.PixelToMap(60, 20).X, mapInfo.PixelToMap(60, 20).Y);
            ViewerTestHelpers.ChooseFileInDialog(ply);
            Sketch(Command<GraphicsLoadModelTool>(), Map(), (10.05, 50.05));

            var path = Path.Combine(folder.FullName, "m" + m.ProjectExtension);
            m.SaveProjectAs(path);
            NewProject(m);
            m.LoadProject(path);
            var image = m.AllLayers.OfType<GraphicsImageLayer>().Single();
            Assert.Equal(png, image.FilePath, ignoreCase: true);
            var extent = image.Geometry!.Extent;
            AssertExtent(expected, extent);
            var model = m.AllLayers.OfType<ModelLayer>().Single();
            Assert.Equal(ply, model.ModelFile, ignoreCase: true);
            Assert.Equal(new DVector2(10.05, 50.05), model.Point!.Vec2);
        });
    }

    /// <summary>An SVG picture whose viewBox and drawing start at the origin (a 30 x 20 rectangle) loads.</summary>
    [Fact]
    public void SvgFromTheOriginLoads()
    {
        var svg = Path.Combine(Directory.CreateTempSubdirectory("cv23s").FullName, "box.svg");
        File.WriteAllText(svg, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 30 20\"><rect width=\"30\" height=\"20\" fill=\"red\"/></svg>");
        viewer.Run(() =>
        {
            using var image = QUARONEX.LibGo.Drawing.Vector.ImageLoader.Default.LoadImage(svg);
            Assert.Equal((30, 20), (image.Width, image.Height));
        });
    }

    /// <summary>
    /// The layout viewer opened with Create Layout (A4 portrait) shows a map frame of the main map (drawn on the
    /// white page in the colour the main map draws the parcel that fills it): its envelope is
    /// the page (1 x 11.69 / 8.27) shrunk to 0.7 about its centre, it shows the main map's extent, and its scale is
    /// that extent's width over the frame's 0.7 * 8.27 inches of paper. Page scale 200 % in the layout's tool bar
    /// zooms the page to 2 x 96 dpi: a pixel spans 1 / (192 * 8.27) of the page width, the centre stays. The map frame
    /// zoom in clicked in the frame halves the map extent it shows, and its scale.
    /// </summary>
    [Fact]
    public void LayoutShowsTheMapFrameAndPageScaleZoomsThePage()
    {
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject(m);
            ViewerTestHelpers.AddPolygons(viewer, Path.Combine(ViewerTestHelpers.TempDir(), "parcels.geojson"), ("a", 1, 0, 0, 200, 100));
            m.SetMapExtent(new Extent(0, 0, 200, 100), Map());
            var shown = Map().MapInfo.Extent;
            var layout = ViewerPrintAndExportTests.CreateLayout(viewer);
            try
            {
                Assert.True(layout.Form.Visible);
                var frame = layout.AllLayers.OfType<MapControlLayer>().Single();
                double pageHeight = 11.69 / 8.27;
                var envelope = frame.Geometry!.Extent;
                Assert.Equal(0.15, envelope.xmin, 9);
                Assert.Equal(0.85, envelope.xmax, 9);
                Assert.Equal(pageHeight / 2 - 0.35 * pageHeight, envelope.ymin, 9);
                Assert.Equal(pageHeight / 2 + 0.35 * pageHeight, envelope.ymax, 9);
                Assert.Equal(shown, frame.MapControlExtent);
                double fittedWidth = Math.Max(shown.Width, shown.Height / pageHeight);
                Assert.Equal((int)Math.Round(fittedWidth / (0.7 * 8.27 * 0.0254)), frame.MapScale);

                var page = layout.MapControl;
                // the page drawn: white paper, and inside the frame the parcel as the main map draws it
                Assert.Equal(System.Drawing.Color.White.ToArgb(), Colour(page, 0.05, 0.05).ToArgb());
                Assert.Equal(Colour(Map(), 100, 50).ToArgb(), Colour(page, 0.5, pageHeight / 2).ToArgb());
                var center = page.MapInfo.Extent.Center;
                var scale = ViewerPrintAndExportTests.Items(ViewerPrintAndExportTests.ToolStrips(layout.Form)).OfType<ToolStripComboBox>().Single(c => c.Name == "toolStripComboBox_pageScale");
                scale.SelectedItem = scale.Items.Cast<PageScale>().Single(s => s.Scale == 200);
                float dpi = QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi;
                Assert.Equal(2 * dpi, page.MapInfo.DPI, 2);
                Assert.Equal(1 / (2 * dpi * 8.27), page.MapInfo.CellSize.X, 9);
                Assert.Equal(center.X, page.MapInfo.Extent.Center.X, 6);
                Assert.Equal(center.Y, page.MapInfo.Extent.Center.Y, 6);

                // the frame's own zoom in, clicked in the frame: half the map extent about its centre, half the scale
                var zoomIn = Tool(layout, "toolStripButton_ZoomInMapControlLayer");
                var (px, py) = Px(page, 0.5, pageHeight / 2);
                zoomIn.OnMouseDown(page, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
                zoomIn.OnMouseUp(page, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
                Assert.Equal(shown.Width / 2, frame.MapControlExtent.Width, 9);
                Assert.Equal(shown.Center, frame.MapControlExtent.Center);
                Assert.Equal((int)Math.Round(fittedWidth / 2 / (0.7 * 8.27 * 0.0254)), frame.MapScale);
            }
            finally
            {
                layout.CloseWithoutAsking = true;
                layout.Form.Close();
            }
        });
    }

    /// <summary>
    /// In the layout, dragged with the layout's own tools: a north arrow (a 20 x 40 PNG chosen in the file dialog,
    /// its box narrowed to the image's 1 : 2 about its centre), a legend of the parcels layer, a text block of two
    /// lines, an attribute block and an attribute label of [NAME] showing the selected parcel's "a", and a second map
    /// frame. The layout saved as .xmt and opened again gives them all back.
    /// </summary>
    [Fact]
    public void LayoutGraphicsComeBackWithTheSavedLayout()
    {
        var dir = ViewerTestHelpers.TempDir();
        var png = WriteImage(dir, 20, 40);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject(m);
            m.OtherSettings.PromptGraphicsLayerName = false;
            var parcels = ViewerTestHelpers.AddPolygons(viewer, Path.Combine(dir, "parcels.geojson"), ("a", 1, 0, 0, 100, 100), ("b", 2, 200, 0, 300, 100));
            m.SetMapExtent(new Extent(0, 0, 300, 100), Map());
            parcels.SelectFeatures(Map().LayerNodeStates, Map().MapInfo, new Extent(10, 10, 20, 20), false, false);
            Assert.Equal(["a"], parcels.SelectedFeatures.Select(f => (string)f["NAME"]));
            var layout = ViewerPrintAndExportTests.CreateLayout(viewer);
            var page = layout.MapControl;
            // the layer picked, then its field typed as the label expression
            void Expression()
            {
                ViewerTestHelpers.PickInDialog(parcels);
                Ui.WhenShown<EnterExpressionForm>(form =>
                {
                    Ui.Find<TextBox>(form, "textBox_expression").Text = "[NAME]";
                    Ui.Find<Button>(form, "button_OK").PerformClick();
                });
            }
            try
            {
                ViewerTestHelpers.ChooseFileInDialog(png);
                Drag(page, Tool(layout, "toolStripButton_AddNorthArrow"), Px(page, 0.05, 0.05), Px(page, 0.15, 0.15));
                ViewerTestHelpers.PickInDialog(parcels);
                Drag(page, Tool(layout, "toolStripButton_AddLegend"), Px(page, 0.2, 0.05), Px(page, 0.4, 0.12));
                Ui.WhenShown<GetMultiLineStringForm>(form =>
                {
                    Ui.Find<TextBox>(form, "textBoxString").Text = "Line 1\r\nLine 2";
                    Ui.Find<Button>(form, "btnOK").PerformClick();
                });
                Drag(page, Tool(layout, "toolStripButton_AddTextBlock"), Px(page, 0.45, 0.05), Px(page, 0.6, 0.12));
                Expression();
                Drag(page, Tool(layout, "toolStripButton_AddFeatureAttributeBlock"), Px(page, 0.65, 0.05), Px(page, 0.8, 0.12));
                Expression();
                Sketch((BaseSketchTool)Tool(layout, "toolStripButton_AddFeatureAttributeLayer"), page, (0.9, 0.1));
                Drag(page, Tool(layout, "toolStripButton_AddMap"), Px(page, 0.1, 1.3), Px(page, 0.3, 1.38));
                Ui.Rethrow();
                var drawn = Snapshot(layout);
                Assert.Equal("a", layout.AllLayers.OfType<FeatureAttributeBlockLayer>().Single().Text);
                Assert.Equal("a", layout.AllLayers.OfType<FeatureAttributeLayer>().Single().Text);
                var arrow = layout.AllLayers.OfType<GraphicsImageLayer>().Single().Geometry!.Extent;
                Assert.Equal(0.5, arrow.Width / arrow.Height, 9);
                Assert.Equal(0.1, arrow.Center.X, 2);

                var xmt = Path.Combine(dir, "layout" + layout.ProjectExtension);
                layout.SaveProjectAs(xmt);
                layout.CloseWithoutAsking = true;
                layout.Form.Close();
                layout = (LayoutViewerManager)m.CreateLayoutViewer(xmt);
                var back = Snapshot(layout);
                Assert.Equal(drawn.Select(d => (d.Kind, d.Text)).Order(), back.Select(d => (d.Kind, d.Text)).Order());
                foreach (var (before, after) in drawn.OrderBy(d => d.Kind).ThenBy(d => d.Text).Zip(back.OrderBy(d => d.Kind).ThenBy(d => d.Text)))
                    AssertExtent(before.Extent, after.Extent);
                Assert.Equal(png, ((GraphicsImageLayer)back.Single(d => d.Kind == nameof(GraphicsImageLayer)).Layer).FilePath, ignoreCase: true);
                Assert.Equal([parcels], Legend(back.Single(d => d.Kind == nameof(LegendLayer)).Layer));
            }
            finally
            {
                layout.CloseWithoutAsking = true;
                layout.Form.Close();
            }
        });
    }

    /// <summary>
    /// A scale bar of a fixed step of 500 m over 5000 m (a map frame's scale bar set by hand), drawn 500 px wide: its
    /// ten steps of 50 px fill the whole width, though the width alone would step in kilometres.
    /// </summary>
    [Fact]
    public void ScalebarOfAFixedStepInMetresFillsItsWidth()
    {
        viewer.Run(() =>
        {
            var settings = QUARONEX.LibViewer.Rendering.DrawMapSettings.CreateDefault(Map(), false);
            var extent = new Extent(0, 0, 5000, 1000);
            var info = new QUARONEX.LibGo.Drawing.Vector.DrawMapInfo(extent, 500, 100, null, extent, 96f);
            using var target = settings.RenderingCore.CreateRenderingTarget(500, 100, 96f, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, true);
            using (var renderer = target.StartRendering(settings.CacheInstance, QUARONEX.LibGo.Drawing.Vector.RendererFlag.BackgroundTransparent))
            {
                renderer.Clear(System.Drawing.Color.Transparent);
                renderer.DrawScalebar(info, 5000, 500, new Extent(0, 400, 5000, 600), settings.ScalebarSymbology, false, System.Drawing.Color.Empty);
            }
            using var data = target.Bitmap.GetData(System.Drawing.Imaging.ImageLockMode.ReadOnly);
            unsafe
            {
                // the bar's middle row, from the first step to the last: all drawn
                for (int x = 5; x < 495; x++)
                    Assert.True(data.DataPointer[50 * data.Stride + x * 4 + 3] == 255, $"pixel {x} of the bar not drawn");
            }
        });
    }

    private record Drawn(string Kind, string Text, Extent Extent, BaseLayer Layer);

    /// <summary>The layout's graphics but the map frames' scale bars and scale texts, by kind, text and extent.</summary>
    private static List<Drawn> Snapshot(LayoutViewerManager layout)
        => layout.AllLayers.OfType<GraphicsElementLayer>().Where(l => l is not ScalebarLayer && l is not ScaleTextLayer)
            .Select(l => new Drawn(l.GetType().Name, l.Text ?? "", l.Geometry!.Extent, l)).ToList();

    private static List<BaseLayer> Legend(BaseLayer legend)
        => (List<BaseLayer>)typeof(LegendLayer).GetField("layers", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(legend)!;

    private static void AssertExtent(Extent expected, Extent actual)
    {
        Assert.Equal(expected.xmin, actual.xmin, 9);
        Assert.Equal(expected.ymin, actual.ymin, 9);
        Assert.Equal(expected.xmax, actual.xmax, 9);
        Assert.Equal(expected.ymax, actual.ymax, 9);
    }

    /// <summary>Clicks the layout's tool bar button; the tool it activates.</summary>
    private static BaseTool Tool(LayoutViewerManager layout, string button)
    {
        ViewerPrintAndExportTests.Items(ViewerPrintAndExportTests.ToolStrips(layout.Form)).Single(i => i.Name == button).PerformClick();
        return layout.ActiveTool;
    }

    private static (int X, int Y) Px(MapControl map, double x, double y)
    {
        map.MapInfo.MapToPixel(new DVector2(x, y), out int px, out int py);
        return (px, py);
    }

    /// <summary>A left click of the tool at a map point.</summary>
    private void Click(BaseTool tool, double x, double y)
    {
        var (px, py) = Px(Map(), x, y);
        tool.OnMouseDown(Map(), new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
        tool.OnMouseUp(Map(), new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
    }

    /// <summary>The colour that the map control draws at a map point.</summary>
    private static unsafe System.Drawing.Color Colour(MapControl map, double x, double y)
    {
        using var image = map.CreateMapImage();
        using var data = image.Bitmap.GetData(System.Drawing.Imaging.ImageLockMode.ReadOnly);
        var (px, py) = Px(map, x, y);
        Assert.True(px >= 0 && py >= 0 && px < image.Width && py < image.Height, $"({x}, {y}) at pixel ({px}, {py}) of {image.Width} x {image.Height}");
        byte* p = data.DataPointer + py * data.Stride + px * 3;
        return System.Drawing.Color.FromArgb(p[2], p[1], p[0]);
    }

    private static string WriteImage(string dir, int width, int height)
    {
        var png = Path.Combine(dir, "arrow.png");
        using var bitmap = new System.Drawing.Bitmap(width, height);
        bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        return png;
    }
}
