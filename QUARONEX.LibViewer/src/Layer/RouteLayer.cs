/*
 * Keeps a polyline of user-placed waypoints together with a separately held drawn route computed
 * for them by a web directions request. The first vertex is the start and each later vertex is a
 * destination. GetRoute sends the waypoints in WGS84, parses the returned shape back into the
 * waypoints' spatial reference and builds a text list of maneuvers. The route is requested again
 * whenever the waypoints or RouteOptions change, but only reprojected when the map's spatial
 * reference changes. Export writes the drawn route as an extra Route child element, so import can
 * restore it without a new request.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapTools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ResLibGoStrings = QUARONEX.LibGo.ResLibGoStrings;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The base polyline holds the waypoints the user edits, while drawnPolyline holds the route
    /// returned for them. The extent, profiles, line conversion and export all use drawnPolyline.
    /// </summary>
    public class RouteLayer : PolylineLayer
    {
        /// <summary>
        /// Sent as the routeType query parameter; the property grid offers fastest, shortest,
        /// pedestrian and bicycle.
        /// </summary>
        private string routeOptions = "fastest";
        /// <summary>
        /// True only while OnSpatRefChanged runs, so OnGeometryChanged reprojects the existing
        /// route instead of requesting a new one.
        /// </summary>
        private bool changingSpatRef;

        public RouteLayer(MapViewerManager main, string name, DPolyline polyline, Symbology symbology, DPolyline route = null) : base(main, name, polyline, symbology)
        {
            // Smoothing is forced on here and then hidden from the grid in
            // UpdatePropertyVisibilityInternal, so users cannot turn it off.
            Smoothing = true;
            // setup extra properties box
            GetPropBag()["RouteOptions"].setListConverter(true, false, new List<string> { "fastest", "shortest", "pedestrian", "bicycle" });
            // Without a stored route, the route for the first part is requested immediately. There
            // is no catch here, so a failed request propagates out of the constructor. The import
            // factories pass the saved route, which skips this request.
            if (route == null)
            {
                var info = GetRoute(Polyline.Lines[0], RouteOptions);
                drawnPolyline = new DPolyline(info.Line);
                Maneuvers = info.Maneuvers;
            }
            else
                drawnPolyline = route;
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();

            propBag["Smoothing"].Browsable = false;
        }

        public override void OnSpatRefChanged()
        {
            changingSpatRef = true;
            // The finally clears the flag even if the base throws, so a later waypoint edit still
            // fetches a fresh route rather than only reprojecting.
            try
            {
                base.OnSpatRefChanged();
            }
            finally
            {
                changingSpatRef = false;
            }
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // The extent comes from the drawn route, not the waypoints. It is empty when the layer
            // is unchecked or no route exists, and a null nodeStates counts as checked.
            return (nodeStates is null || nodeStates.IsChecked(this)) && drawnPolyline != null ? drawnPolyline.Extent : Extent.Empty;
        }

        [PropGrid]
        [Editor(typeof(TextOrHtmlTypeEditor), typeof(UITypeEditor))]
        [Category("General")]
        [ReadOnly(true)]
        public string Maneuvers { get; set; }

        [PropGrid]
        [Category("General")]
        public string RouteOptions
        {
            get => routeOptions;
            set
            {
                // Passing the unchanged polyline to OnGeometryChanged re-requests the route, so a
                // new route type takes effect immediately.
                routeOptions = value;
                OnGeometryChanged(Polyline);
            }
        }

        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            // Snapshot taken before the base call. It is the source for reprojection and the value
            // put back when the request fails or IsCurrentlyInToc is false, in which case no
            // request is made.
            var drawnPoly = drawnPolyline;
            base.OnGeometryChanged(oldGeometry);
            if (IsCurrentlyInToc)
            {
                try
                {
                    if (changingSpatRef)
                        // if it is called by OnSpatRefChanged, just use the new spatial reference without changing anything
                        drawnPolyline = drawnPoly?.To<DPolyline>(Main.SpatialReference);
                    else
                    {
                        // Only the first part of the polyline is routed; any further parts are
                        // ignored.
                        var info = GetRoute(Polyline.Lines[0], RouteOptions);
                        drawnPolyline = new DPolyline(info.Line);
                        Maneuvers = info.Maneuvers;
                    }

                    // An open profile window is redrawn from the first part of the new route.
                    if (drawnPolyline != null && Polyline != null && form_Profile is not null && !form_Profile.IsDisposed)
                        form_Profile.RefreshForm(drawnPolyline.Lines[0].Points);
                }
                catch (Exception xe)
                {
                    // The user sees the error briefly and the previous route is restored, so a
                    // failed request leaves the last good route on the map.
                    Main.ShowMessage($"Problem getting route: {xe.Message}", 2000);
                    drawnPolyline = drawnPoly;
                }
            }
            else
                drawnPolyline = drawnPoly;
        }

        static public (DLine Line, string Maneuvers) GetRoute(DLine vertices, string routeType)
        {
            // A null transform means the points are used unconverted, both when sending the
            // waypoints and when returning the route.
            using var fromTransform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(
                vertices.SpatRef, SpatRefHelpers.GcsWgs84);
            using var toTransform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(SpatRefHelpers.GcsWgs84, vertices.SpatRef);

            var urlQuery =
                "Authentication=ReplaceApiKey:MapQuest|https://www.mapquestapi.com/directions/v2/route?" +
                    "key=[APIKEY]&shapeFormat=raw&fullShape=true&unit=k&routeType=" + routeType;

            // Both calls take the query by ref, so the text finally sent can differ from the
            // literal above. Coordinates are appended only after these calls.
            var queryOptions = WebRequestHelper.GetOpenOptions(ref urlQuery);
            CredentialStore.Instance.ApplyAuthentication(ProcessInfo.NoDialog, ref urlQuery, queryOptions);

            // Each coordinate pair goes out as Y then X, formatted with the invariant culture so a
            // comma decimal separator cannot break the list. For example, X=8.5, Y=47.1 becomes
            // &from=47.1,8.5, and every later vertex becomes its own &to= stop.
            var startPoint = fromTransform is not null ? fromTransform.Transform(vertices.StartPoint) : vertices.StartPoint;
            urlQuery += $"&from={startPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)}," +
                        $"{startPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

            for (var i = 1; i < vertices.PointCount; i++)
            {
                var point = fromTransform is not null ? fromTransform.Transform(vertices.Points[i]) : vertices.Points[i];

                urlQuery += $"&to={point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)}," +
                            $"{point.X.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
            }

            var request = WebRequestHelper.CreateWebRequest(new Uri(urlQuery), 30000);
            var response = request.GetResponse();

            using var stream = response.GetResponseStream();
            using var reader = new StreamReader(stream);

            var linkContent = reader.ReadToEnd();
            response.Close();

            var token = (JToken)JsonConvert.DeserializeObject(linkContent);
            var points = new List<DVector2>();
            // shapePoints is a flat array of alternating Y and X values, and first records that a
            // Y is waiting for its X. For example, [47.1, 8.5, 47.2, 8.6] yields (X 8.5, Y 47.1)
            // and (X 8.6, Y 47.2); an unpaired trailing value is dropped.
            var first = false;
            var vertex = new DVector2();
            foreach (var d in token.SelectToken("route.shape.shapePoints"))
            {
                if (!first)
                {
                    vertex = new DVector2 { Y = d.Value<double>() };
                    first = true;
                }
                else
                {
                    vertex.X = d.Value<double>();
                    points.Add(vertex);
                    first = false;
                }
            }

            // Builds the maneuver text: a "Leg n" header for each leg, each narrative indented by
            // one space, and the distance in km on the next line only when it is positive.
            var sw = new StringWriter();
            var leg = 1;
            foreach (var lt in token.SelectToken("route.legs"))
            {
                sw.WriteLine($"Leg {leg}");
                foreach (var jt in lt.SelectToken("maneuvers"))
                {
                    var distance = jt.SelectToken("distance").Value<double>();
                    sw.WriteLine($" {jt.SelectToken("narrative").Value<string>()}");
                    if (distance > 0)
                        sw.WriteLine($"  {distance}km");
                }
                leg++;
            }

            // Points are built in WGS84 and, when a transform exists, converted back to the
            // waypoints' spatial reference so the route overlays the input.
            var dLine = new DLine(points.ToImmutableArray(), SpatRefHelpers.GcsWgs84);
            if (toTransform is not null)
                dLine = dLine.CreateTransformedLine(toTransform);

            return (dLine, sw.ToString());
        }

        protected override void OnCreateMultiProfile(object sender, EventArgs args)
        {
            // Requires a route of positive length and uses only the first part of the drawn route,
            // after making sure a DEM layer is set.
            if (DrawnPolyline != null && DrawnPolyline.TotalLength > 0)
            {
                Main.ConfirmDemLayerSet();

                MultiProfileTool.CreateMultiProfile(Main, DrawnPolyline.Lines[0]);
            }
        }

        protected override void OnCreateProfile(object sender, EventArgs args)
        {
            try
            {
                // Only the first part is profiled, so the user is warned when the route has more
                // parts. Any profile window already open is closed and replaced, so each layer
                // keeps a single profile form.
                if (DrawnPolyline.Lines.Length > 1)
                    MessageBoxEx.Show(ResLibViewerStrings.Only_first_part_is_used_for_Profile,
                                      ResLibViewerStrings.Create_Height_Profile,
                                      MessageBoxExButtons.OK, MessageBoxExIcon.Error);

                if (form_Profile is not null && !form_Profile.IsDisposed)
                    form_Profile.Close();

                form_Profile = new ProfileForm(null, Main);
                Main.ConfirmDemLayerSet();
                GuiHelpers.ShowOnTopOf(form_Profile, Main.Form);
                form_Profile.RefreshForm(DrawnPolyline.Lines[0].Points);
            }
            catch (Exception xe)
            {
                GlobalLog.LogError(xe);
            }
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            base.CreateAdditionalContextMenuItems(contextmenustrip, mapControl);

            contextmenustrip.Items.Add(new ToolStripSeparator());

            contextmenustrip.Items.Add("Convert to Line", ResLibViewerImages.GraphicsLineTool, OnConvertToLine);
        }

        private void OnConvertToLine(object sender, EventArgs args)
        {
            try
            {
                // The maneuver list is appended to an existing description on a new line, or used
                // alone when there is none.
                string description;
                if (!string.IsNullOrEmpty(Description))
                    description = Description + Environment.NewLine + Maneuvers;
                else
                    description = Maneuvers;

                // The new plain line takes the drawn route geometry and a copy of this symbology,
                // so later changes to either layer's symbology stay separate.
                Main.AddGraphicsLayers([new PolylineLayer(Main, Name + " " + ResLibViewerStrings.Line,
                                                        drawnPolyline, symbology.CreateCopy()) { Description = description }]);
            }
            catch (Exception xe)
            {
                GlobalLog.LogError(xe);
            }
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            var xmlNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

            // Writes the drawn route in a Route child alongside the base export, so reloading
            // restores the same route without a web request.
            var routeNode = XmlDoc.CreateElement("Route");
            xmlNode.AppendChild(routeNode);

            KmlExport.ExportGeometry(exportSettings, XmlDoc, routeNode, drawnPolyline, null);

            return xmlNode;
        }

        public override XmlNode ExportGraphicsToKml(KmlExport kmlExport)
        {
            var node = base.ExportGraphicsToKml(kmlExport);
            // Same extra Route child as the XML export, created in the KML namespace.
            var routeNode = kmlExport.xmlDoc.CreateElement("Route", kmlExport.KmlNs);
            node.AppendChild(routeNode);

            KmlExport.ExportGeometry(kmlExport.ExportSettings,
                                     kmlExport.xmlDoc, routeNode, drawnPolyline, null);

            return node;
        }

        public static new BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings,
                                                       XmlNode xmlNode,
                                                       ImportErrorLogger errorLogger)
        {
            var name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);

            var geom = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger);
            // If the Route child does not read as a polyline, the cast below gives null and the
            // constructor requests a new route.
            var route = KmlImport.ImportGeometry(importSettings, xmlNode.SelectSingleNode("Route"), errorLogger);

            var layer = new RouteLayer(importSettings.Main, name, geom as DPolyline, null, route as DPolyline);
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }

        public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport,
                                                                  XmlNode node,
                                                                  ImportErrorLogger errorLogger)
        {
            // The KML path differs from the XML one: it takes the name via GetNodeName, uses a
            // default Symbology when none is found, and copies an optional description.
            var name = kmlImport.GetNodeName(node, errorLogger);

            var polyline = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPolyline;
            var route = KmlImport.ImportGeometry(kmlImport.ImportSettings, node.SelectSingleNode("Route"), errorLogger) as DPolyline;

            if (!kmlImport.TryGetSymbology(node, out var symbology, errorLogger))
                symbology = new Symbology();

            var layer = new RouteLayer(kmlImport.MapViewerManager, name, polyline, symbology, route);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

            string description = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
                layer.Description = description;

            return layer;
        }
    }
}
