using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.GoogleMaps;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerVectorProcessingTests;

/// <summary>
/// The web modules of CyraVel Express against the stand-in services of stubs/web-services, which
/// tests/desktop-tests.sh starts on 127.0.0.1 and names in CV_WEB_SERVICES: the feature search's online geocoding,
/// the GeoNames places near a point (ReverseGeocoding) and the Bing/Google Maps tools, whose pages the "browser"
/// opens (Wine's winebrowser, set to fetch the page as a browser would, so the stand-in sees the request).
/// </summary>
[Collection("Viewer")]
public class ViewerWebModulesTests(ViewerFixture viewer)
{
    private static readonly string? services = Environment.GetEnvironmentVariable("CV_WEB_SERVICES");

    /// <summary>FeatureSearch with online geocoding on: "Munich" typed in the search box comes back from the geocoder
    /// as a layer with the place at 11.5756° E 48.1372° N.</summary>
    [Fact]
    public void FeatureSearchFindsAPlaceOnline()
    {
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        viewer.Run(() =>
        {
            NewProject();
            var settings = viewer.Viewer.GeocodingSettings;
            settings.UseOnlineGeocoding = true;
            settings.GeocodingQueryUrl = services + "/search?q=%s&format=xml";
            try
            {
                var command = Command<SearchFeaturesCommand>();
                var toolStrip = new ToolStrip();
                command.AddGuiElements(toolStrip);
                var box = toolStrip.Items.OfType<ToolStripTextBox>().Single();
                box.Text = "Munich";
                typeof(SearchFeaturesCommand).GetMethod("textBox_KeyPress", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .Invoke(command, [box, new KeyPressEventArgs('\r')]);
                command.RemoveGuiElements();
            }
            finally
            {
                settings.UseOnlineGeocoding = false;
            }
            var layer = viewer.Viewer.FeatureLayers.Single(l => l.Name == "OSM Nominatim: Munich");
            var place = Assert.Single(layer);
            var point = ((DPoint)place.Geometry).Vec2;
            Assert.Equal(11.5756, point.X, 1e-6);
            Assert.Equal(48.1372, point.Y, 1e-6);
        });
    }

    /// <summary>ReverseGeocoding (Add Data > GeoNames data, the menu item's click: Express leaves the Add Data menu out
    /// of its File menu): the places within 50 km of 11.45° E 48.75° N are
    /// Ingolstadt (2.6 km) and Freising (44 km), not Munich (68 km).</summary>
    [Fact]
    public void PlacesNearAPoint()
    {
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        string file = Path.Combine(TempDir(), "places.json");
        viewer.Run(() =>
        {
            NewProject();
            MenuItem("menuItem_GeonamesData").PerformClick();
            var form = Application.OpenForms.OfType<LoadGeonamesDataForm>().Last(f => f.Visible);
            Ui.Find<TextBox>(form, "textBox_url").Text = services + "/findNearbyPlaceNameJSON?username=demo";
            Ui.Find<TextBox>(form, "textBox_x").Text = "11.45";
            Ui.Find<TextBox>(form, "textBox_y").Text = "48.75";
            Ui.Find<TextBox>(form, "textBox_Dist").Text = "50";
            Ui.Find<TextBox>(form, "textBox_file").Text = file;
            Ui.Find<Button>(form, "button_Load").PerformClick();
            form.Close();
            var places = viewer.Viewer.FeatureLayers.Single(l => l.Name == "places");
            Assert.Equal(["Ingolstadt", "Freising"], places.Select(f => (string)f["name"]));
            Assert.Equal(new DVector2(11.4258, 48.7665), ((DPoint)places.First().Geometry).Vec2);
        });
    }

    /// <summary>BingMaps: a click in the middle of a map of 10-12° E 47-49° N opens the Bing Maps page at 48° N 11° E
    /// and the zoom level of the map's pixel size (round(log2(156543.04 / metres a pixel))); the page shows its tile.</summary>
    [Fact]
    public void BingMapsOpensThePageOfTheClickedPoint()
    {
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        BingMapsTool.UrlFormat = services + "/bing/maps?cp={0}~{1}&lvl={2}&style=h";
        int level = ClickMiddle<BingMapsTool>(metresAPixel => (int)Math.Round(Math.Log2(156543.04 / metresAPixel)));
        var asked = AskedPages("/bing/maps", level);
        var cp = asked.page.Split("cp=")[1].Split('&')[0].Split('~').Select(double.Parse).ToArray();
        Assert.Equal(48, cp[0], 0.05);
        Assert.Equal(11, cp[1], 0.05);
        Assert.EndsWith("lvl=" + level + "&style=h", asked.page);
    }

    /// <summary>GoogleMaps: the same click opens the Google Maps page at 48° N 11° E from 537 times the metres a
    /// pixel; the page shows the tile of that point.</summary>
    [Fact]
    public void GoogleMapsOpensThePageOfTheClickedPoint()
    {
        Assert.SkipWhen(services == null, "CV_WEB_SERVICES not set (tests/desktop-tests.sh starts the stand-in)");
        GoogleMapsForm.UrlFormat = services + "/google/maps/@{0},{1},{2:0}m/data=!3m1!1e3";
        double altitude = 0;
        int level = ClickMiddle<GoogleMapsTool>(metresAPixel => (int)Math.Round(Math.Log2(156543.04 * 537 / Math.Round(altitude = metresAPixel * 537))));
        var asked = AskedPages("/google/maps/@", level);
        var at = asked.page.Split('@')[1].Split('/')[0].TrimEnd('m').Split(',').Select(double.Parse).ToArray();
        Assert.Equal(48, at[0], 0.05);
        Assert.Equal(11, at[1], 0.05);
        Assert.Equal(Math.Round(altitude), at[2]);
    }

    /// <summary>Shows 10-12° E 47-49° N (a WGS 84 point layer) and clicks the tool in the middle of the map; returns
    /// the zoom level the stand-in will draw, from the map's metres a pixel (degrees * 111000 as the tools take it).
    /// </summary>
    private int ClickMiddle<TTool>(Func<double, int> level) where TTool : BaseTool
    {
        // winebrowser opens a page with the first program of this list that starts: python3 fetching it
        using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Wine\WineBrowser"))
            key.SetValue("Browsers", "python3 -c \"import sys;import urllib.request as u;u.urlopen(sys.argv[1])\"");
        int result = 0;
        string json = Path.Combine(TempDir(), "pts.geojson");
        File.WriteAllText(json, """
            {"type":"FeatureCollection","features":[
            {"type":"Feature","properties":{"name":"A"},"geometry":{"type":"Point","coordinates":[10.0,47.0]}},
            {"type":"Feature","properties":{"name":"B"},"geometry":{"type":"Point","coordinates":[12.0,49.0]}}]}
            """);
        viewer.Run(() =>
        {
            NewProject();
            viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
            var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
            viewer.Viewer.SetMapExtent(new Extent(10, 47, 12, 49), map);
            var middle = map.MapInfo.MapToDPixel(new DVector2(11, 48));
            result = level(map.MapInfo.MinCellSize * 111000);
            Command<TTool>().OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(middle.X), (int)Math.Round(middle.Y), 0));
        });
        return result;
    }

    /// <summary>Waits (at most 30 s) for the stand-in to have been asked for a page starting with prefix and for the
    /// tile it sends the browser on to: the tile of 48° N 11° E at the level.</summary>
    private static (string page, string tile) AskedPages(string prefix, int level)
    {
        int n = 1 << level;
        int x = (int)((11 + 180) / 360.0 * n), y = (int)((1 - Math.Asinh(Math.Tan(48 * Math.PI / 180)) / Math.PI) / 2 * n);
        string tile = $"/tiles/{level}/{x}/{y}.png";
        using var client = new HttpClient();
        for (int i = 0; i < 60; i++)
        {
            var lines = client.GetStringAsync(services + "/requests").Result.Split('\n');
            var page = lines.LastOrDefault(l => l.StartsWith(prefix));
            if (page != null && lines.Contains(tile))
                return (page, tile);
            Thread.Sleep(500);
        }
        Assert.Fail("the stand-in was not asked for " + prefix + "... and " + tile);
        return default;
    }

    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { Command<NewProjectCommand>().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private ToolStripMenuItem MenuItem(string name)
        => (ToolStripMenuItem)viewer.Manager.Form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(viewer.Manager.Form)!;
}
