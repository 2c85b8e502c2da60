/*
 * Defines a point layer that marks a reference location and names itself after the point's
 * coordinates. UpdateName rebuilds the name whenever the geometry changes. While the layer is in
 * the tree, it also rebuilds the name whenever the viewer raises its settings-changed event, so
 * the text follows the current coordinate display format and custom spatial reference. Hand
 * editing of the node label is turned off to match. Two static factories rebuild the layer from
 * the viewer's XML layer export and from KML, and both apply the stored layer properties after the
 * layer is constructed.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using ResLibGoStrings = QUARONEX.LibGo.ResLibGoStrings;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class ReferencePointLayer : PointLayer
    {
        /// <summary>
        /// Default 3D symbol: an embedded icon image paired with a single simple point symbol,
        /// drawn as a red cross sized in pixels.
        /// </summary>
        public static readonly MultiPointSymbol3D DefaultPointSymbol3D =
            MultiPointSymbol3D.Create("ReferencePoint", "General", 30, 30,
                ImageResource.Create(new Guid("5114f087-4173-49eb-9053-5414569d669c"),
                    "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAi7SURBVHhe7ZhrbBTnFYbx3i/2rg0mJDJuIQSipK1IaChVGjklRO2PIqjkqEnVNEmjFEqiUqBpqSqlS6XcGoLaEFclTogcLuIS0YBLwBAbxzgYsGtw7PqG78a79tpr73q9u0lbNafPsddShPqnPyLGaI70aGdmZ2e/9z3nO9/MzDLDDDPMMMMMM8wwwwwzzDDDDDPM+KLjKYv12zu9mYE/+/2B4zmzK4/CDra3ebyB1XyXPu3Gig0Iq8rNrez2z5Yep1e6XF7psDqk3eGSZptDGtiuc3vlI7tbTvtz5Dm/L7Ai4wYw4xmE1+TOqQz5/DJod8mgxS4hq12CFqv0Q0+GRTqhDZrYr8+wSo3FJhUYctzhkWd9vsCimWrEOy5PYChntoyQ1YjVNgUih2HIYpEQXIXez5sA9VADFZx3zOaUkpwcKXS6A+nLzozY5/YEIll+GaPEYwiPIUaJWq0yCiNsh2HahB7oQHQLfAy1cBZOcc4RquFtV6YUumaICQcQP0rJj1PyccRPgH7GbRgBURiFYY4NYYZOhz4M6IKpKsigCjKoggw5w/77fH8AE4q8PlnDtdN/Y8x4x+EKjGXnTIqfYK4nEJmw8Wl3yITDIXGHU2IwxvaI3S5hjAhxTj9GdGPAFWhG9GXEX4QqKGP/CL1hNya8jLFfs7uMacImGl4kN1fGaV4JxCcVhCedTkm63ZLweiWemSnjMMZ2xOWWMGaEMOIqJvRgQgcGtEADomsRXw2n4Sj7+2iOO51ueZaekG3ExniIORrz+2WCxpUk6ynEpVwuSXm8kuR4Ys4cmZg7V8YxKUpzjPh8EvZ4JIRBVzl/ygDrpAHaB+rgI8SXw9/YPgC77E7Z5s2SAre3Mv23xog/WB2BCJkZR2yCdT2lqHhvpqQ4nrr5ZkkuWCCJRYskfuutEp0/XyKYEcaEENVxlSnRw3TowIRrDaiA42wfgmIq6kWHW9ZjaLaRbpr2252BKIOKM7gEWUox0JTbIyl/tqRuuUVSS5bIJ/fcI5/cd58kVqyQ2J13SiQ/X8JURYgp0U8VdDMVrkwaYJUGTJgygOUQpg14k+9e4fo/92XJYrvLOFUQ8mRJlEHFWfa04SW1/JnnKco9ReY/Xb5c/r12rXz2xBPyz8JCGb/3XoksXixD8+ZJkCroox90YUA7vaA5bYAuhdVQDjoFDnF8N81wO9W1OdMrS7mbTP/99Y2NlGLYkylRBhWn7BNOF40PsrIkedNNk9n/dOVKkXXrRALb5LMNGyS+apVE7rhDBqmOASqnl2nQyTRoYxroHeElDLiIaL0X+ABK4SDi3+I7NWCLxy3fpCEaYhoU25yBsMtDZ/fIOMInKNEJyj+R5ZMEGU5o+d9/v/yH7MuWLfKvxx6TWEGBDC+5XUL0hn6Wth4qoIPKacWARqZBPZxHbBX7pxB/DA5gwBtUyCs0zE0YvYpqm2OE1YD1OTDI3B8lizEGNk75x8lOPJMpwRSIL1goE8uWSfLBByW5erWMr3xAIkuXytCXF8hA7lzppVK6+F07BjQjroGpUIfQcxhQifCTfP4V8boM/oXjL3HeJv6jgErIt9qv/z1BCYMIkfURBjWGkChVEMOAGCtCjJuiGGUeW3SbRL/yVRlD+AgNcGjhQgnOI/vZ2dLNeR00wVbENyLwEtsX2a5GeDnoneC7sAdjijj+PFPlaT6/zn3GlywGMGA3BgyQjSGIYMIoJoxR0mNMg7FMn4zqmo/YEZa+YTr/UF6eBOkN/ZjTQ5V0cm4bv/sHv2/gt3WI0yfCD+EUlMJBjHmb4zsddnmOzyfZX4YB+UYwYBcG9HGbqo+5YQY3rLe5CIkwJUZYCUboBcMsh/pkOMiUCPI5Oe+5oekk++0Y0MINUSPn1/O7C1ynGoEVcILrvQf7yf4biN/O9laO/4iKuJtHa0MY8AyNqJNB9zMwva8fZJBhTAgjJky3HsKEQdb6INkegH6E97BqdFIhV1Q8zayJCrjM3K6Fc/AhnIJSOMy1ShD/Og3xBYT/Ar4Pd2FAnhF6wOMsRa1UQDelqi85BjAhyGCDDD7IfA6S2QEy3I8RvaBzvpP9ycxDEz3jMufVQQ1UYUa50yHvwxHEa/aLueYOrv07eIrG+A2a4lIMyLbYjHE3qK+02jCgiwH2Qh9oRfRTDX0Y0YuwHiqiCzM6oB1aoMmNeJ33cN7llLOcVwEnEX4U4QcxsoQlsYjrvYDwX0Ih3J02IP331z8OWZ2VjRjQxkD1gUaNULoxoQs6MaIDdKlrRVwzWW5E6HTmz3OsGs4guozzSvnNu7CHa+zipmg7on8LP4VvpQ3It9iuf/lPx8NMg/NUwccMWG9lW0HNaE9/6n4LgppBl7oGqCe7tYitgbMYc4b9Mo6Xcq4ue3sRWgx/hN/DRvgBTGc/j/uP9N8bI/Za7JUXqIJLDL6Rger7vSayp7e2jaDmNEA91MEF0JudKkq8HOFlbE+K53f74C14DbT0fwU/hmVwV4aN9d9qLPEaa6iCCjJzDhNqydLfGay+4JxG9/UB5wKcg7OYUwmnEX0Cjl0j/nV4CX4DT0IBTGffMM3v2tjMsnSSAVYxUH2SU6H6hlc/FT1WBfquT5/y9HWXPuq+B/q4uwfehJ3wIqj49fBdmBJvM9bc/1/xawZ4lIGWMWAVqWL1mV639clOH25OgD7iqnDN+n4ogV2gc17LfiusgzWg4rX0DS9+OtYz0MOYoC8z9VFWUcH6qe/3jsBhmBauWS8C7fba8HTO/wQegEnxMyHz18ZDdOlipsNeBOybZEqwdncVvRs041rur8LzoCX/NDwCUw1vas7Pn2niPx8/pGO/SgZfQ0wRqOA/wQ54GbaBCtdl7lH4DudMCbfJ7awshnwD/P/GwpycwPcwYgvZ3IqwzcznjYj8GTwKa2G5iua4ZnyJCjfC254vIlRYHk9xOqdV6GLQbT12Q2TbDDPMMMMMM8wwwwwzzDDDDDPMMHjMmvVfJ8Jy/RG/C04AAAAASUVORK5CYII=",
                    null), 2, new PointSymbol3D[] { SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, SizeUnit.Pixel, 1, 10, 15, 0, 0, true, true, PointType.Cross, Color.Red, 0.35f, 0.0f) });

        /// <summary>
        /// Default label placement: a right-aligned text label sized in pixels, using black and
        /// white colours.
        /// </summary>
        public static readonly LabelPlacement3D DefaultLabelPlacement3D =
            LabelPlacement3D.Create("ReferencePoint", "General", LabelType.Text, SizeUnit.Pixel, 40, 20, 10,
                HorizontalAlignment.Right, LabelMonitorAlignment.False, SizeUnit.Pixel, 2, 1f, 0.5f, RestrictLabelSizeFlags.None, 0.1f, 2.0f, 0, 0, true, Color.Black, Color.White, true, true);
        public ReferencePointLayer(MapViewerManager main, string name, DPoint point, Symbology symbology) : base(main, name, point, symbology)
        {
            // Height is taken from the point's Z value and the layer is flagged Z-aware, so the
            // reference point keeps the elevation it was created with.
            Height = point.Z;
            this.IsZAware = true;
        }

        protected override void OnAddingToTree()
        {
            base.OnAddingToTree();

            // Subscribed here and unsubscribed in RemoveLayerInternal. The two must stay paired,
            // or a removed layer would stay attached to the viewer and keep renaming itself on
            // every settings change.
            Main.SettingsChangedEvent += UpdateName;
        }

        public override void RemoveLayerInternal()
        {
            base.RemoveLayerInternal();

            Main.SettingsChangedEvent -= UpdateName;
        }

        /// <summary>
        /// Label edits are refused because UpdateName would overwrite any typed name on the next
        /// geometry or settings change.
        /// </summary>
        public override bool IsNodeLabelEditAllowed => false;

        public override void UpdateLayerIcon()
        {
            // Starts from the symbology's point icon and stamps a small grey "R" in its top-left
            // corner, so reference points stand apart from plain points in the tree.
            var bmp = symbology.GetPointIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            var graphics = Graphics.FromImage(bmp);

            graphics.DrawString("R", new Font("Arial", 8.25f, FontStyle.Regular),
                Brushes.DimGray, new PointF(0, 0));

            graphics.Dispose();

            AddOverlayIcon(bmp);
            this.NodeIcon = new ImageIconDrawer(bmp);
        }

        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            base.OnGeometryChanged(oldGeometry);

            // Moving the point changes its coordinates, so the derived name is recomputed right
            // after the base handling.
            UpdateName(Main);
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();

            // Hides the viewshed flag and the free text property that the point layer would
            // otherwise show, since the name already carries the text.
            propBag["UseForViewShed"].Browsable = false;
            propBag["Text"].Browsable = false;
        }

        /// <summary>
        /// The name comes from Point and Main's current viewing settings, not from the argument.
        /// The same point therefore gets a differently formatted name after the display format or
        /// custom spatial reference changes.
        /// </summary>
        protected virtual void UpdateName(MapViewerManager main)
        {
            SetName(MiscViewerHelpers.GetCoordinateString(Point, Main.ViewingSettings.CoordinateDisplayFormat, Main.ViewingSettings.CustomSpatRef));
        }

        public static new BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings,
            XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Falls back to the localized unnamed text when the XML has no Name attribute. The
            // geometry is read as a DPoint, symbology is null at construction, and
            // ImportLayerPropertiesFromXml fills in the stored properties afterwards.
            var name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);

            var geom = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger);

            var layer = new ReferencePointLayer(importSettings.Main, name,
                    geom as DPoint, null);

            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }

        public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            // Unlike the XML path, this takes the name via GetNodeName, uses a fresh default
            // Symbology when the node carries none, and copies an optional description element.
            var name = kmlImport.GetNodeName(node, errorLogger);

            var point = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPoint;
            if (!kmlImport.TryGetSymbology(node, out var symbology, errorLogger))
                symbology = new Symbology();

            var layer = new ReferencePointLayer(kmlImport.MapViewerManager, name, point, symbology);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

            string description = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
                layer.Description = description;

            return layer;
        }
    }
}
