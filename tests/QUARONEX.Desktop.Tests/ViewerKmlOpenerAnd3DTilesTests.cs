using System.Windows.Forms;
using Microsoft.Win32;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// Modules of CyraVel Express's vector and web group: the KML opener tool
/// and the offline pack of Google 3D Tiles (from the tileset stand-in of stubs/web-services, CV_WEB_SERVICES).
/// </summary>
[Collection("Viewer")]
public class ViewerKmlOpenerAnd3DTilesTests(ViewerFixture viewer)
{
    private static readonly string? services = Environment.GetEnvironmentVariable("CV_WEB_SERVICES");

    /// <summary>KMLOpener (Open KML Point tool): a click on the point 500000, 0 of UTM zone 32 (9° E on the equator)
    /// writes a KML placemark there in WGS 84 and opens it with the program registered for .kml (here Wine's cmd,
    /// copying the file it is handed).</summary>
    [Fact]
    public void KmlOpenerOpensTheClickedPointAsKml()
    {
        string dir = TempDir(), opened = Path.Combine(dir, "opened.kml");
        using (var key = Registry.ClassesRoot.CreateSubKey(".kml"))
            key.SetValue("", "CyraVelTests.kml");
        using (var key = Registry.ClassesRoot.CreateSubKey(@"CyraVelTests.kml\shell\open\command"))
            key.SetValue("", $"C:\\windows\\system32\\cmd.exe /c copy \"%1\" \"{opened}\"");
        viewer.Run(() =>
        {
            NewProject();
            AddPoints(viewer, Path.Combine(dir, "points.geojson"), false, (1, 499900, -100), (2, 500100, 100));
            var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
            viewer.Viewer.SetMapExtent(new Extent(499900, -100, 500100, 100), map);
            var at = map.MapInfo.MapToDPixel(new DVector2(500000, 0));
            var tool = viewer.Viewer.ArrangeableCommands.Values.OfType<KmlOpenerTool>().First();
            tool.OnClick(null, EventArgs.Empty);
            tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(at.X), (int)Math.Round(at.Y), 0));
            tool.Deactivate();
        });
        for (int i = 0; i < 100 && !File.Exists(opened); i++)
            Thread.Sleep(200);
        var coordinates = System.Xml.Linq.XDocument.Load(opened).Descendants().Single(e => e.Name.LocalName == "coordinates").Value
            .Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.Equal(9, coordinates[0], 1e-5);
        Assert.Equal(0, coordinates[1], 1e-5);
        Assert.Equal(0, coordinates[2]);
    }

    /// <summary>Google3DTiles and Google3DTilesOfflinePackAndGo: a Google 3D Tiles layer of 11.02-11.08° E
    /// 48.02-48.08° N (the stand-in's tileset: 2 x 2 tiles of 0.1° from 11° E 48° N), packed with Pack &amp; Go into a
    /// folder, takes the one tile that area touches, 0_0, into the pack as downloaded (the 3D viewer is not needed).
    /// </summary>
    [Fact]
    public void Google3DTilesOfAnAreaArePackedForOffline()
    {
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        QUARONEX.LibViewer.View3D.Drawables.Components.Google3DTilesDownloadHelper.BaseUrl = services;
        // the key the user entered for Google Maps
        CredentialStore.Instance.AddCredential("GoogleMaps", new ReplaceApiKeyAuthentication { ApiKey = "cv-key" });
        string dir = TempDir();
        viewer.Run(() =>
        {
            NewProject();
            var tiles = Assert.IsType<ModelLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, "Google3DTiles:11.02 48.02 11.08 48.08"));
            viewer.Viewer.AddLayers(tiles);
            ((IEnumerable<BaseCommand>)typeof(MapViewerManager).GetField("MapCommands", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .GetValue(viewer.Viewer)!).OfType<PackAndGoCommand>().Single().OnClick(null, EventArgs.Empty);
            var pack = Application.OpenForms.OfType<PackAndGoForm>().Single();
            Ui.Find<CheckBox>(pack, "checkBoxContainerStorage").Checked = false;
            Ui.Find<TextBox>(pack, "textBoxOutput").Text = dir;
            Ui.Find<TextBox>(pack, "textBoxName").Text = "offline";
            Ui.Find<Button>(pack, "buttonOK").PerformClick();
            pack.Close();
        });
        var packed = Assert.Single(Directory.GetFiles(Path.Combine(dir, "offline"), "*.glb", SearchOption.AllDirectories));
        using var client = new System.Net.Http.HttpClient();
        Assert.Equal(client.GetByteArrayAsync(services + "/v1/3dtiles/files/0_0.glb?key=cv-key&session=cv-session").Result, File.ReadAllBytes(packed));
    }

    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }
}
