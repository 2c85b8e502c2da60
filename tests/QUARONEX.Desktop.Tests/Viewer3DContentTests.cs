using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Forms;
using static ViewerTestHelpers;

/// <summary>
/// In the running CyraVel: the 3D viewer opened through its Start 3D Viewer command (see
/// Open3DViewer for the device), on a map in UTM zone 32 (a GeoJSON layer the test makes), shows the content the user
/// adds: glTF and Collada models, Google and Cesium 3D tiles from the tileset stand-in; its input
/// configuration and its video of an animation.
/// </summary>
[Collection("Viewer")]
public class Viewer3DContentTests(ViewerFixture viewer)
{
    private static readonly string? services = Environment.GetEnvironmentVariable("CV_WEB_SERVICES");

    /// <summary>
    /// The Add Model tool (Graphics) puts a glTF box (40 x 40 m, 20 m high, its colour texture the sRGB red (200, 40, 40))
    /// and a Collada box (40 x 40 m, 30 m high, blue), which the test writes, on the clicked points; in the 3D viewer a
    /// ray down onto each point hits its model layer at the model's top, and the drawn frame holds the glTF box's red
    /// (the texture's, read as sRGB) and the Collada box's blue.
    /// </summary>
    [Fact]
    public void GltfAndColladaModelsStandInThe3DView()
    {
        string dir = TempDir();
        string gltf = WriteGltfBox(Path.Combine(dir, "box.gltf"), 40, 20);
        string dae = WriteColladaBox(Path.Combine(dir, "box.dae"), 40, 30);
        viewer.Run(() =>
        {
            var map = NewUtmProject(dir);
            var tool = viewer.Viewer.ArrangeableCommands.Values.OfType<GraphicsLoadModelTool>().First();
            ChooseFileInDialog(gltf);
            ViewerGraphicsTests.Sketch(tool, map, (500050, 5300050));
            ChooseFileInDialog(dae);
            ViewerGraphicsTests.Sketch(tool, map, (500150, 5300150));
            var models = viewer.Viewer.AllLayers.OfType<ModelLayer>().ToList();
            Assert.Equal(2, models.Count);

            var session = Open3DViewer();
            Frames(session, 20);
            foreach (var (x, y, top) in new[] { (500050.0, 5300050.0, 20.0), (500150.0, 5300150.0, 30.0) })
            {
                var hit = session.UserInput.getObjectAt(IntersectMode.Normal, new QUARONEX.LibViewer.View3D.Helpers.DRay(
                    new DVector3(x, y, 1000), new DVector3(0, 0, -2000)), out var info);
                Assert.IsType<ModelLayer>(hit);
                Assert.Equal(top, info.isec.Z, 0.5);
            }
            using var frame = Frame(session);
            var colours = Colours(frame);
            frame.Save(Environment.GetEnvironmentVariable("QUARONEX_TEST_3D_SCREENSHOT") ?? Path.Combine(dir, "3d.png"));
            // the stand-in shaders draw flat in the colour texture's and the material colour: the glTF box's red (a
            // texture read as linear would give about (229, 110, 112)) and the Collada box's blue
            Assert.Contains(colours.Keys, c => Math.Abs(c.R - 200) < 20 && c.G < 70 && c.B < 70);
            Assert.Contains(colours.Keys, c => c.B > 150 && c.R < 100 && c.G < 100);
        });
    }

    /// <summary>An old project's Z-up model (no up-axis rotation) keeps its heading 30°, tilt 20°, roll 10° and scale 1
    /// when the model's up axis is taken in.</summary>
    [Fact]
    public void OldProjectZUpModelKeepsItsOrientation()
    {
        var (scaling, heading, tilt, roll) = (new DVector3(1, 1, 1), 30.0, 20.0, 10.0);
        ModelReference.AdjustModelAnglesAndScalingForOldProjects(ModelUpAxis.Z, ref scaling, ref heading, ref tilt, ref roll);
        Assert.Equal((30.0, 20.0, 10.0, new DVector3(1, 1, 1)), (heading, tilt, roll, scaling));
    }

    /// <summary>
    /// Model files the Add Model tool opens: a Collada box whose top is a triangle fan, its bottom a triangle strip and a
    /// side's outline a line strip (count: one fan or strip each) loads with 2 + 2 triangles and 4 lines; a glTF box
    /// whose specular-glossiness diffuse texture names no texCoord (set 0) loads with that colour texture.
    /// </summary>
    [Fact]
    public void ColladaFansAndStripsAndGltfDiffuseTextureWithoutTexCoordLoad()
    {
        string dir = TempDir();
        var dae = QUARONEX.LibViewer.View3D.Drawables.Components.Collada.ColladaLoader.LoadModel(WriteColladaBox(Path.Combine(dir, "strips.dae"), 40, 30, """
            <trifans material="mat" count="1"><input semantic="VERTEX" source="#box-vtx" offset="0"/><p>4 5 6 7</p></trifans>
            <tristrips material="mat" count="1"><input semantic="VERTEX" source="#box-vtx" offset="0"/><p>0 3 1 2</p></tristrips>
            <linestrips material="mat" count="1"><input semantic="VERTEX" source="#box-vtx" offset="0"/><p>0 1 5 4 0</p></linestrips>
            """));
        var parts = Primitives(dae.Root).ToList();
        Assert.Equal(4, parts.Sum(p => p.TriangleCount));
        Assert.Equal(4, parts.Sum(p => p.LineCount));
        var gltf = QUARONEX.LibViewer.View3D.Helpers.GltfLoader.LoadModel(WriteGltfBox(Path.Combine(dir, "specgloss.gltf"), 40, 20,
            """{"extensions":{"KHR_materials_pbrSpecularGlossiness":{"diffuseTexture":{"index":0}}}}"""));
        Assert.NotNull(Primitives(gltf.Root).Single().Material.AlbedoTexture);
    }

    /// <summary>A Collada box whose triangles have normals and texture coordinates loads them as its normals and colour
    /// texture coordinates (the normals went to the colour texture coordinates, the texture coordinates to the vertex
    /// colours).</summary>
    [Fact]
    public void ColladaNormalsAndTexCoordsLoadAsNormalsAndTexCoords()
    {
        var dae = QUARONEX.LibViewer.View3D.Drawables.Components.Collada.ColladaLoader.LoadModel(WriteColladaBox(Path.Combine(TempDir(), "normals.dae"), 40, 30,
            $"""<triangles material="mat" count="12"><input semantic="VERTEX" source="#box-vtx" offset="0"/><input semantic="NORMAL" source="#box-pos" offset="0"/><input semantic="TEXCOORD" source="#box-pos" offset="0"/><p>{string.Join(" ", BoxIndices)}</p></triangles>"""));
        var part = Primitives(dae.Root).Single();
        Assert.Equal(("NORMAL", "TEXCOORD"), (part.Normals?.Semantic.Value, part.ColorTexCoords?.Semantic.Value));
    }

    /// <summary>Two nodes instance the Collada box, binding its material symbol to the blue and to a red material: each
    /// keeps its own (the shared part took the last one bound).</summary>
    [Fact]
    public void ColladaInstancesOfOneGeometryKeepTheirBoundMaterials()
    {
        string dae = WriteColladaBox(Path.Combine(TempDir(), "two.dae"), 40, 30);
        File.WriteAllText(dae, File.ReadAllText(dae)
            .Replace("</library_effects>", """<effect id="red-fx"><profile_COMMON><technique sid="common"><phong><diffuse><color>1 0 0 1</color></diffuse></phong></technique></profile_COMMON></effect></library_effects>""")
            .Replace("</library_materials>", """<material id="red"><instance_effect url="#red-fx"/></material></library_materials>""")
            .Replace("</visual_scene>", """<node id="box2"><instance_geometry url="#box"><bind_material><technique_common><instance_material symbol="mat" target="#red"/></technique_common></bind_material></instance_geometry></node></visual_scene>"""));
        var parts = Primitives(QUARONEX.LibViewer.View3D.Drawables.Components.Collada.ColladaLoader.LoadModel(dae).Root).ToList();
        Assert.Equal(2, parts.Select(p => p.Material).Distinct().Count());
    }

    private static IEnumerable<QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelPrimitives> Primitives(
        QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelNode node)
        => (node.Mesh ?? Enumerable.Empty<QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelPrimitives>())
            .Concat((node.Children ?? []).SelectMany(Primitives));

    /// <summary>
    /// Google3DTiles and a Cesium tileset: a Google 3D Tiles layer of the area 11.02-11.08° E 48.02-48.08° N and the
    /// plain tileset at CV_WEB_SERVICES/3dtiles/tileset.json added as layers (the stand-in's 2 x 2 tiles of 0.1° from
    /// 11° E 48° N); with the 3D viewer open on them, the viewer streams their tiles from the stand-in. The tile cache
    /// folder is the test's own: the one in the user's Documents keeps the tiles of earlier runs, which are not asked again.
    /// The tileset is placed at its origin's height plus the geoid undulation there (the PROJ data folder's grid), and
    /// loading logs no "Could not load GeoidUndulation".
    /// </summary>
    [Fact]
    public void GoogleAndCesium3DTilesStreamFromTheTilesetServer()
    {
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        Google3DTilesDownloadHelper.BaseUrl = services;
        CredentialStore.Instance.AddCredential("GoogleMaps", new ReplaceApiKeyAuthentication { ApiKey = "cv-key" });
        string dir = TempDir(), log = Path.Combine(dir, "errors.log");
        QUARONEX.LibGo.Raster.RasterHelpers.SetTmsChacheFolderPath(dir);
        using var client = new System.Net.Http.HttpClient();
        int before = client.GetStringAsync(services + "/requests").Result.Length; // what the stand-in was asked before this test
        viewer.Run(() =>
        {
            NewProject();
            AddPoints(viewer, Path.Combine(dir, "points.geojson"), false, (1, 650000, 5320000), (2, 660000, 5330000));
            ModelLayer google, cesium;
            using (var errors = new FileLogWriter(log, false, false, false, null, Microsoft.Extensions.Logging.LogLevel.Error))
            {
                GlobalLog.AddLogger(errors);
                try
                {
                    google = Assert.IsType<ModelLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, "Google3DTiles:11.02 48.02 11.08 48.08"));
                    cesium = Assert.IsType<ModelLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, services + "/3dtiles/tileset.json"));
                    viewer.Viewer.AddLayers(google, cesium);
                }
                finally { GlobalLog.RemoveLogger(errors); }
            }
            var session = Open3DViewer();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            string asked = "";
            while (watch.Elapsed < TimeSpan.FromSeconds(20) && !(asked.Contains("/v1/3dtiles/files/") && asked.Contains("/3dtiles/0_")))
            {
                Frames(session, 10);
                asked = client.GetStringAsync(services + "/requests").Result[before..];
            }
            Assert.Contains("/v1/3dtiles/files/", asked);
            Assert.Contains("/3dtiles/0_", asked);
            Assert.DoesNotContain("Could not load GeoidUndulation", File.Exists(log) ? File.ReadAllText(log) : "");
            // the tileset's adjusted location: its origin's height plus the geoid undulation there
            var reference = cesium.ModelInstance.Reference;
            using (var toWgs84 = SpatRefHelpers.GetReprojectionTransform(reference.Location.SpatRef, SpatRefHelpers.GcsWgs84))
                Assert.Equal(reference.Location.Z + Undulation(toWgs84.Transform(reference.Location.Vec2)), reference.GetAdjustedLocation().Z, 3);
        });
    }

    /// <summary>
    /// The 3D viewer's Edit Input Configuration button: move speed 50, turn speed 40 and horizontal touch movement
    /// accepted in its form are the viewer's input settings and are saved in the user's 3D11_InputConfig.xml.
    /// </summary>
    [Fact]
    public void InputConfigurationIsAppliedAndSaved()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            NewUtmProject(dir);
            var session = Open3DViewer();
            Ui.WhenShown<InputConfigurationForm>(form =>
            {
                Ui.Find<NumericUpDown>(form, "numMoveSpeed").Value = 50;
                Ui.Find<NumericUpDown>(form, "numTurnSpeed").Value = 40;
                Ui.Find<CheckBox>(form, "checkBox_HorizontalTouchMovement").Checked = true;
                Ui.Find<Button>(form, "btnAccept").PerformClick();
            });
            ToolbarButton(session, "toolStripButton_InputConfig").PerformClick();
            Ui.Rethrow();
            Assert.Equal(50, session.UserInput.MoveSpeed);
            Assert.Equal(40, session.UserInput.TurnSpeed);
            Assert.True(session.Config.HorizontalTouchMovement);
        });
        var saved = System.Xml.Linq.XDocument.Load(Path.Combine(viewer.AppConfig.UserFolderPath, "3D11_InputConfig.xml"));
        string Saved(string name) => saved.Descendants(name).Single().Value;
        Assert.Equal(40, double.Parse(Saved("TurnSpeed"), System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal("true", Saved("HorizontalTouchMovement"), ignoreCase: true);
    }

    /// <summary>
    /// Video capture: the current position recorded as a view point (Record Current Position), selected, and Create
    /// Video with an AVI file of 64 x 48 at 5 frames a second, uncompressed: the file holds one frame a fifth of a
    /// second of the flight to the view point (and one more), each the drawn 3D view (the scene's background colour).
    /// </summary>
    [Fact]
    public void CreateVideoWritesTheAnimationToAnAviFile()
    {
        string dir = TempDir(), avi = Path.Combine(dir, "flight.avi");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            NewUtmProject(dir);
            viewer.Viewer.OtherSettings.ZoomToFlightTime = 2;
            var session = Open3DViewer();
            Frames(session, 5);
            ToolbarButton(session, "btnRecordCurrentPos").PerformClick();
            var point = viewer.Viewer.AllLayers.OfType<ViewPointLayer>().Single();
            session.Selection.SetSelectedLayer(point);
            session.View3DForm.OnMainStatesChanged();
            Ui.WhenShown<CreateVideoForm>(form =>
            {
                Ui.Find<TextBox>(form, "txtBoxFile").Text = avi;
                Ui.Find<NumericUpDown>(form, "numWidth").Value = 64;
                Ui.Find<NumericUpDown>(form, "numHeight").Value = 48;
                Ui.Find<NumericUpDown>(form, "numFrameRate").Value = 5;
                Ui.Find<CheckBox>(form, "chkAviCompress").Checked = false;
                Ui.Find<Button>(form, "btnOk").PerformClick();
            });
            using (AnswerMessageBoxes(messages))
            {
                ToolbarButton(session, "btnCreateVideo").PerformClick();
                Ui.Rethrow();
                for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(20); }
            }
        });
        var bytes = File.ReadAllBytes(avi);
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
        Assert.Equal("AVI ", System.Text.Encoding.ASCII.GetString(bytes, 8, 4));
        // avih: total frames at 48, width and height at 64 and 68 (RIFF, AVI, LIST hdrl, avih headers before)
        int frames = BitConverter.ToInt32(bytes, 48);
        Assert.Equal(11, frames);
        Assert.Equal(64, BitConverter.ToInt32(bytes, 64));
        Assert.Equal(48, BitConverter.ToInt32(bytes, 68));
        Assert.Contains(messages, m => m.StartsWith("Created video in"));
    }

    /// <summary>
    /// File > New while the 3D viewer is open and another docked window (Show Feature Selection) is the active one:
    /// the 3D viewer closes with the project and the new project's map is the active map control, which a layer is
    /// added to (the closed 3D viewer stayed active, and adding a layer ended in a stack overflow).
    /// </summary>
    [Fact]
    public void NewProjectWithThe3DViewerOpenActivatesTheNewMap()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            NewUtmProject(dir);
            Open3DViewer();
            viewer.Viewer.GetMatchingCommand<ShowFeatureSelectionFormCommand>().OnClick(null, EventArgs.Empty);
            NewProject();
            var map = Assert.IsType<MapControl>(viewer.Viewer.GetActiveMapControl());
            AddPoints(viewer, Path.Combine(dir, "points.geojson"), false, (1, 500000, 5300000));
            Assert.Single(viewer.Viewer.FeatureLayers);
            Assert.Same(map, viewer.Viewer.GetActiveMapControl());
        });
    }

    /// <summary>
    /// Start 3D Viewer with current map extent on a map zoomed into its layers: the 3D viewer keeps the session the
    /// command made, its scene loaded for and clipped to the visible part of the layers (the dock panel passes a new
    /// window through Hidden, which disposed that session; a second one took the layers' full extent, unclipped).
    /// </summary>
    [Fact]
    public void StartWithCurrentMapExtentLoadsAndClipsThatExtent()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            Open3DViewer(); // the 3D device; File > New closes the viewer again
            var map = NewUtmProject(dir);
            viewer.Viewer.SetMapExtent(new Extent(500000, 5300000, 500100, 5300100), map);
            var visible = RelevantFor3DViewerExtent.GetRelevantMapExtent(viewer.Viewer, true);
            viewer.Viewer.GetMatchingCommand<Show3DViewerCommand>().OnClick(null, EventArgs.Empty);
            var transform = viewer.Viewer.View3dExtension.Session!.Transform;
            Assert.True(transform.ClipWithLoadedWorldExtent);
            Assert.Equal(visible, transform.LoadedWorldExtent);
        });
    }

    /// <summary>The 3D drawable of a line layer with its point symbols on (DrawPointsMode), in the 3D viewer's session:
    /// the 3D point symbol at its vertices keeps the scale 1 of a layer without scaling (it took the rotation's 0 and
    /// was not drawn).</summary>
    [Fact]
    public void LinePointSymbolsKeepTheirScale()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            NewUtmProject(dir);
            var lines = AddGeoJson(viewer, Path.Combine(dir, "lines.geojson"),
                ["""{"type":"Feature","properties":{},"geometry":{"type":"LineString","coordinates":[[500000,5300000],[500200,5300200]]}}"""]);
            lines.DrawPointsMode = DrawSymbolMode.On;
            var session = Open3DViewer();
            using var drawable = new QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.LineFeatClassDrawable(session, lines, new Extent(499000, 5299000, 501000, 5301000));
            Assert.False(drawable.WorldBBox.isEmpty); // builds the features' buffers
            var buffers = (System.Collections.IDictionary)drawable.GetType().BaseType!.GetField("cachedBuffers",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(drawable)!;
            var buffer = (QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers.PolylineBuffer)buffers.Values.Cast<object>().Single();
            var options = new QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptions();
            buffer.Parts![0].PointSymbols.SetSymbolRenderOptions(ref options);
            Assert.Equal(System.Numerics.Vector3.One, options.AdditionalScale);
        });
    }

    /// <summary>A seismic profile layer of an RGB image, red all over, along a line at y 5300100 (top 100 m, 50 m deep): the
    /// 3D view's pick across the line hits it with blue as its transparent colour and passes through it with red (red was
    /// matched against the blue band).</summary>
    [Fact]
    public void ProfileLayerTransparentColourIsMatchedByItsBands()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        string dir = TempDir(), png = Path.Combine(dir, "red.png");
        using (var image = new Bitmap(10, 10, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
        {
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.Red);
            image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        }
        viewer.Run(() =>
        {
            NewUtmProject(dir);
            var profile = ProfileLayer.CreateProfileLayer(png, 100, 50, viewer.Viewer.SpatialReference,
                [new QUARONEX.LibGo.Data.Raster.ShotPoint(0, 500000, 5300100), new QUARONEX.LibGo.Data.Raster.ShotPoint(9, 500200, 5300100)], viewer.Viewer);
            viewer.Viewer.AddLayers(profile);
            var session = Open3DViewer();
            session.Viewer.SetChecked(profile, true); // as its check box in the 3D layer tree
            BaseLayer? Pick(Color transparent)
            {
                profile.TransparentColor = transparent;
                Frames(session, 5);
                return session.UserInput.getObjectAt(IntersectMode.Normal, new QUARONEX.LibViewer.View3D.Helpers.DRay(
                    new DVector3(500100, 5300000, 75), new DVector3(0, 200, 0)), out _);
            }
            Assert.IsType<ProfileLayer>(Pick(Color.Blue));
            Assert.IsNotType<ProfileLayer>(Pick(Color.Red));
        });
    }

    /// <summary>File > New with a GeoJSON layer of two points in UTM zone 32 (500000, 5300000 and 500200, 5300200), the
    /// map showing them; returns the map.</summary>
    private MapControl NewUtmProject(string dir)
    {
        NewProject();
        viewer.Viewer.OtherSettings.PromptGraphicsLayerName = false;
        AddPoints(viewer, Path.Combine(dir, "points.geojson"), false, (1, 500000, 5300000), (2, 500200, 5300200));
        var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
        viewer.Viewer.SetMapExtent(new Extent(499950, 5299950, 500250, 5300250), map);
        return map;
    }

    /// <summary>The geoid undulation at a WGS 84 longitude and latitude: bilinear between the centres of the four cells
    /// around it in egm96_15.gtx in the PROJ data folder, read through GDAL.</summary>
    internal static unsafe double Undulation(DVector2 at)
    {
        using var grid = OSGeo.GDAL.Gdal.GdalOpenRaster(Path.Combine(SpatRefHelpers.GetProjDataFolderPath(), "egm96_15.gtx"), OSGeo.GDAL.GDALAccess.GA_ReadOnly);
        var t = new double[6];
        grid.GetGeoTransform(t);
        double x = (at.X - t[0]) / t[1] - 0.5, y = (at.Y - t[3]) / t[5] - 0.5, fx = x - Math.Floor(x), fy = y - Math.Floor(y);
        var v = new float[4];
        fixed (float* p = v)
            grid.GetRasterBand(1).ReadRaster((int)Math.Floor(x), (int)Math.Floor(y), 2, 2, (IntPtr)p, 2, 2, OSGeo.GDAL.GDALDataType.GDT_Float32, 0, 0);
        return (v[0] * (1 - fx) + v[1] * fx) * (1 - fy) + (v[2] * (1 - fx) + v[3] * fx) * fy;
    }

    private void NewProject() => ViewerGraphicsTests.NewProject(viewer.Viewer);

    /// <summary>
    /// Start 3D Viewer (the full extent of the map's layers); returns the viewer's session. Where DeviceCreator's own
    /// device (feature level 12_x) gives no session, the device is made at 11_1 on the adapter DeviceCreator found and
    /// handed to it, as Viewer3DMultiUserTests does, and the command is clicked again.
    /// </summary>
    private View3DSession Open3DViewer()
    {
        var main = viewer.Viewer;
        var command = main.GetMatchingCommand<Show3DViewerFullExtentCommand>();
        try { command.OnClick(null, EventArgs.Empty); }
        catch (NullReferenceException) { } // Start3DViewer focuses the session's viewer, which was not made
        if (main.View3dExtension.Session == null)
        {
            var creator = main.View3dExtension.DeviceCreator;
            var adapter = creator.Adapters![0];
            var result = Vortice.Direct3D11.D3D11.D3D11CreateDevice(adapter.Adapter, Vortice.Direct3D.DriverType.Unknown,
                Vortice.Direct3D11.DeviceCreationFlags.BgraSupport, [Vortice.Direct3D.FeatureLevel.Level_11_1, Vortice.Direct3D.FeatureLevel.Level_11_0],
                out Vortice.Direct3D11.ID3D11Device device);
            Assert.True(result.Success, "no Direct3D 11 device: " + result);
            typeof(QUARONEX.LibViewer.View3D.Helpers.ContentLoading.DeviceCreator).GetField("content", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
                .SetValue(creator, new QUARONEX.LibViewer.View3D.Helpers.ContentLoading.DXContent(creator, adapter, device));
            command.OnClick(null, EventArgs.Empty);
        }
        var session = main.View3dExtension.Session;
        Assert.NotNull(session);
        // a new session returns to where the last one was closed: the toolbar's Full Extent shows this map's layers
        ToolbarButton(session, "btnFullExtent").PerformClick();
        return session;
    }

    private static ToolStripItem ToolbarButton(View3DSession session, string name)
        => session.View3DForm.Controls.OfType<ToolStrip>().Single().Items[name]!;

    /// <summary>Lets the 3D viewer draw count frames (each asked for and painted).</summary>
    private static void Frames(View3DSession session, int count)
    {
        for (int i = 0; i < count; i++)
        {
            session.Viewer.RequestRender();
            Application.DoEvents();
            Thread.Sleep(30);
        }
    }

    /// <summary>The last frame the 3D viewer drew (its render output).</summary>
    private static Bitmap Frame(View3DSession session)
    {
        using var context = session.Content.TryGetImmediateContext();
        Assert.NotNull(context);
        return session.RenderOutput.SaveRenderTargetToBitmap(context.Context);
    }

    private static Dictionary<Color, int> Colours(Bitmap frame)
    {
        var counts = new Dictionary<Color, int>();
        for (int y = 0; y < frame.Height; y++)
            for (int x = 0; x < frame.Width; x++)
            {
                var c = frame.GetPixel(x, y);
                counts[c] = counts.GetValueOrDefault(c) + 1;
            }
        return counts;
    }

    /// <summary>A glTF 2.0 box of size x size metres and height metres (glTF's Y up), its colour texture a 1 x 1 PNG of
    /// (200, 40, 40), buffer and image embedded.</summary>
    private static string WriteGltfBox(string path, float size, float height,
        string material = """{"pbrMetallicRoughness":{"baseColorTexture":{"index":0},"metallicFactor":0}}""")
    {
        float h = size / 2;
        var corners = Corners(h, height).Select(c => (c.X, c.Z, -c.Y)).ToArray(); // Z up to glTF's Y up
        var data = corners.SelectMany(c => new[] { c.X, c.Item2, c.Item3 }).SelectMany(BitConverter.GetBytes)
            .Concat(BoxIndices.SelectMany(i => BitConverter.GetBytes((ushort)i))).Concat(new byte[8 * 8]).ToArray();
        using var texel = new Bitmap(1, 1);
        texel.SetPixel(0, 0, Color.FromArgb(200, 40, 40));
        using var png = new MemoryStream();
        texel.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        string F(float v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        File.WriteAllText(path, $$$"""
            {"asset":{"version":"2.0"},"scene":0,"scenes":[{"nodes":[0]}],"nodes":[{"mesh":0}],
             "materials":[{{{material}}}],
             "textures":[{"source":0}],"images":[{"uri":"data:image/png;base64,{{{Convert.ToBase64String(png.ToArray())}}}"}],
             "meshes":[{"primitives":[{"attributes":{"POSITION":0,"TEXCOORD_0":2},"indices":1,"material":0}]}],
             "buffers":[{"byteLength":{{{data.Length}}},"uri":"data:application/octet-stream;base64,{{{Convert.ToBase64String(data)}}}"}],
             "bufferViews":[{"buffer":0,"byteLength":96,"target":34962},{"buffer":0,"byteOffset":96,"byteLength":72,"target":34963},{"buffer":0,"byteOffset":168,"byteLength":64,"target":34962}],
             "accessors":[{"bufferView":0,"componentType":5126,"count":8,"type":"VEC3","min":[{{{F(-h)}}},0,{{{F(-h)}}}],"max":[{{{F(h)}}},{{{F(height)}}},{{{F(h)}}}]},
                          {"bufferView":1,"componentType":5123,"count":36,"type":"SCALAR"},{"bufferView":2,"componentType":5126,"count":8,"type":"VEC2"}]}
            """);
        return path;
    }

    /// <summary>A Collada 1.4 box of size x size metres and height metres (Z up), blue.</summary>
    private static string WriteColladaBox(string path, float size, float height, string? primitives = null)
    {
        float h = size / 2;
        string positions = string.Join(" ", Corners(h, height).Select(c => FormattableString.Invariant($"{c.X} {c.Y} {c.Z}")));
        primitives ??= $"""<triangles material="mat" count="12"><input semantic="VERTEX" source="#box-vtx" offset="0"/><p>{string.Join(" ", BoxIndices)}</p></triangles>""";
        File.WriteAllText(path, $"""
            <?xml version="1.0" encoding="utf-8"?>
            <COLLADA xmlns="http://www.collada.org/2005/11/COLLADASchema" version="1.4.1">
              <asset><unit name="meter" meter="1"/><up_axis>Z_UP</up_axis></asset>
              <library_effects><effect id="blue-fx"><profile_COMMON><technique sid="common"><phong><diffuse><color>0 0 1 1</color></diffuse></phong></technique></profile_COMMON></effect></library_effects>
              <library_materials><material id="blue" name="blue"><instance_effect url="#blue-fx"/></material></library_materials>
              <library_geometries><geometry id="box"><mesh>
                <source id="box-pos"><float_array id="box-pos-array" count="24">{positions}</float_array>
                  <technique_common><accessor source="#box-pos-array" count="8" stride="3"><param name="X" type="float"/><param name="Y" type="float"/><param name="Z" type="float"/></accessor></technique_common></source>
                <vertices id="box-vtx"><input semantic="POSITION" source="#box-pos"/></vertices>
                {primitives}
              </mesh></geometry></library_geometries>
              <library_visual_scenes><visual_scene id="scene"><node id="box-node"><instance_geometry url="#box"><bind_material><technique_common><instance_material symbol="mat" target="#blue"/></technique_common></bind_material></instance_geometry></node></visual_scene></library_visual_scenes>
              <scene><instance_visual_scene url="#scene"/></scene>
            </COLLADA>
            """);
        return path;
    }

    /// <summary>The corners of a box from -h to h in x and y and 0 to height in z: the bottom four, then the top four.</summary>
    private static (float X, float Y, float Z)[] Corners(float h, float height)
        => [(-h, -h, 0), (h, -h, 0), (h, h, 0), (-h, h, 0), (-h, -h, height), (h, -h, height), (h, h, height), (-h, h, height)];

    /// <summary>The box's 12 triangles, counter-clockwise seen from outside (z up).</summary>
    private static readonly int[] BoxIndices =
        [0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 1, 2, 6, 1, 6, 5, 2, 3, 7, 2, 7, 6, 3, 0, 4, 3, 4, 7];
}
