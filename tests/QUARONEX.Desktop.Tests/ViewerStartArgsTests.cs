/*
 * Checks that a command line handed to the running instance is applied to the viewer. A fresh
 * project gets a two-point GeoJSON layer, and the argument string is sent to the current process's
 * main window. A second Run call, made after the one that sent the message, then reads what was
 * left behind: the selected feature, the map centre and scale, and the point layer named in
 * -SetPoint.
 */
using System.Diagnostics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;

/// <summary>
/// The command-line arguments a second start hands to the running instance (-SameInstance sends its
/// command line to the main window with WM_COPYDATA, which CyraVelForm splits and applies).
/// </summary>
[Collection("Viewer")]
public class ViewerStartArgsTests(ViewerFixture viewer)
{
    [Fact]
    public void ArgumentsSentToTheRunningInstanceSelectCenterScaleAndSetAPoint()
    {
        var folder = Directory.CreateTempSubdirectory("cv21");
        var json = Path.Combine(folder.FullName, "pts.geojson");
        File.WriteAllText(json, """
            {"type":"FeatureCollection","features":[
            {"type":"Feature","properties":{"name":"A"},"geometry":{"type":"Point","coordinates":[10.0,50.0]}},
            {"type":"Feature","properties":{"name":"B"},"geometry":{"type":"Point","coordinates":[12.0,52.0]}}]}
            """);
        viewer.Run(() =>
        {
            // Setting CloseWithoutAsking lets New Project drop the current project without a
            // prompt. The finally block restores it even if the command throws.
            viewer.Viewer.CloseWithoutAsking = true;
            try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
            finally { viewer.Viewer.CloseWithoutAsking = false; }
            // -Select below names this layer as pts, the file's base name.
            viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);

            // as Program does for -SameInstance: the joined command line to the running process's main window
            SendMessageToOtherProcessHelper.SendMessageString(Process.GetCurrentProcess(),
                "-Select pts \"name = 'B'\" -Center 11 51 -MapScale 25000 -SetPoint Marker 10.5 50.5");
        });

        viewer.Run(() =>
        {
            var layer = viewer.Viewer.FeatureLayers.Single();
            // Of A and B, only B matches the filter name = 'B'.
            Assert.Equal(["B"], layer.SelectedFeatures.Select(f => (string)f["name"]));
            var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
            // -Center 11 51 must move the extent's centre to (11, 51), within 1e-6.
            Assert.Equal(11, map.MapInfo.Extent.Center.X, 1e-6);
            Assert.Equal(51, map.MapInfo.Extent.Center.Y, 1e-6);
            Assert.Equal(25000, map.MapScale, 1e-3);
            // -SetPoint Marker 10.5 50.5 must leave exactly one point layer named Marker in the
            // graphics group.
            var marker = viewer.Viewer.GraphicsGroup.NodeAndRealSubNodes.OfType<PointLayer>().Single(p => p.Name == "Marker");
            var point = Assert.IsType<DPoint>(marker.Geometry);
            Assert.Equal(10.5, point.Vec2.X, 1e-9);
            Assert.Equal(50.5, point.Vec2.Y, 1e-9);
        });
    }
}
