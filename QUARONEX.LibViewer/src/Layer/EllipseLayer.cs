/*
 * An ellipse graphics layer that stores only an axis-aligned envelope, inherited from
 * RectangleLayer, and derives the ellipse polygon from it when needed. Center and radius setters
 * build a new envelope and assign it to Geometry, and OnGeometryChanged clears the cached ellipse
 * so the next read of EllipseGeometry rebuilds it. Hit testing and area use the cached polygon,
 * while GetPolygon builds a fresh one each call. Snapping offers the center and four axis end
 * points, and imports from XML or KML reduce the read geometry to its envelope.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
    public sealed class EllipseLayer: RectangleLayer
    {
        /// <summary>
        /// Lazily filled by EllipseGeometry and reset to null in OnGeometryChanged; null means not
        /// yet built.
        /// </summary>
        private DMultiPolygon ellipseGeometry;

        #region overrides

        public override decimal SortIndex => 8.9M;

        #endregion

        #region propgrid

        [PropGrid]
        [Category("Symbology")]
        public bool DrawCenterCross { get; set; } = true;

        #endregion

        public EllipseLayer(MapViewerManager main, string name, DEnvelope envelope, Symbology symbology) : base(main, name, envelope, symbology)
        {
        }

        /// <summary>
        /// With no envelope this yields null and leaves the cache alone; otherwise the 91-point
        /// ellipse is created once and reused until the geometry changes.
        /// </summary>
        private DMultiPolygon EllipseGeometry => Envelope == null ? null : 
            ellipseGeometry ??= GeometryHelpers.CreateEllipse(Envelope, 91);

        #region properties

        [PropGrid]
        [Category("Geometry")]
        public override string Area => EllipseGeometry == null ? "0" : EllipseGeometry.GetMetricAreaString(Main.FeatureEditingSettings.AreaUnit);

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double CenterX
        {
            get => Envelope == null ? 0 : Envelope.Extent.Center.X;
            // Keeps the size and moves only the center's X; without an envelope the assignment is
            // ignored.
            set {
                if (Envelope != null) {
                    Extent extent = Envelope.Extent;
                    extent.CenterAt(value, extent.Center.Y);
                    // A new DEnvelope keeps the original spatial reference and replaces the
                    // geometry through the Geometry setter.
                    Geometry = new DEnvelope(extent, Envelope.SpatRef);
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double CenterY
        {
            get => Envelope == null ? 0 : Envelope.Extent.Center.Y;
            set
            {
                if (Envelope != null) {
                    Extent extent = Envelope.Extent;
                    extent.CenterAt(extent.Center.X, value);
                    Geometry = new DEnvelope(extent, Envelope.SpatRef);
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double RadiusX
        {
            // The X radius is half the extent width, so a width of 10 gives 5.
            get => Envelope == null ? 0 : Envelope.Extent.Width / 2;
            set
            {
                if (Envelope != null) {
                    Extent extent = Envelope.Extent;
                    // Expand receives the change in radius, not the new radius: with a current
                    // radius of 5 and value 8 it is passed 3 in X and 0 in Y.
                    extent.Expand(value - RadiusX, 0, false);
                    Geometry = new DEnvelope(extent, Envelope.SpatRef);
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double RadiusY
        {
            get => Envelope == null ? 0 : Envelope.Extent.Height / 2;
            set {
                if (Envelope != null) {
                    Extent extent = Envelope.Extent;
                    // Same as RadiusX but along Y; a height of 4 set to radius 3 passes 1.
                    extent.Expand(0, value - RadiusY, false);
                    Geometry = new DEnvelope(extent, Envelope.SpatRef);
                }
            }
        }
        #endregion

        protected override void CreatePolygonLayer(object sender, System.EventArgs eventArgs)
        {
            var layerName = Name + " " + ResLibViewerStrings.Polygon;
            layerName = Main.SuggestLayerName(layerName, true);
            // A null or empty suggested name skips creating and adding the polygon layer.
            if (!string.IsNullOrEmpty(layerName)) {
                var polyLayer = CreatePolygonLayer(layerName);
                Main.AddGraphicsLayers(polyLayer);
            }
        }

        public override DMultiPolygon GetPolygon()
        {
            // Built fresh on every call, not cached, and tagged with the manager's spatial
            // reference rather than the envelope's.
            return GeometryHelpers.CreateEllipse(new DEnvelope(Geometry.Extent, Main.SpatialReference), 91);
        }
        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();
            // The raw bounds are hidden because this layer is edited through its center and radii.
            propBag["XMin"].Browsable = false;
            propBag["XMax"].Browsable = false;
            propBag["YMin"].Browsable = false;
            propBag["YMax"].Browsable = false;
        }

        #region layer icon
        public override void UpdateLayerIcon()
        {
            // The circle icon shows a center cross only when DrawCenterCross is set.
            var b = symbology.GetCircleIcon(SymbolCacheInstance.DefaultSymbolCacheInstance, DrawCenterCross);
            AddOverlayIcon(b);
            NodeIcon = new ImageIconDrawer(b);
        }
        #endregion

        #region override GraphicsLayer

        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            // Can be null when the layer has no envelope.
            return EllipseGeometry;
        }

        public override void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, double maxSnapDist, bool checkLines,
            List<SnapPosition> snapPositions)
        {
            // Snapping needs group snapping on and a geometry; a null nodeStates counts as fully
            // checked.
            if (Main.GraphicsGroup.Snapping && Geometry != null) {
                if (nodeStates == null || nodeStates.IsFullyChecked(this)) {
                    // Five snap points: the center, then the left, right, bottom and top points
                    // where the axes meet the ellipse.
                    var coords = new ImmutableArrayFixedSizeBuilder<DVector2>(5);
                    var extent = Envelope.Extent;
                    var center = extent.Center;
                    coords[0] = center;
                    coords[1] = new DVector2(extent.Min.X, center.Y);
                    coords[2] = new DVector2(extent.Max.X, center.Y);
                    coords[3] = new DVector2(center.X, extent.Min.Y);
                    coords[4] = new DVector2(center.X, extent.Max.Y);
                    var mp = new DMultiPoint(coords.MoveToImmutable(), Geometry.SpatRef);
                    // Line snapping is requested only when both the caller and the group allow it.
                    mp.AddSnapPositions(pos, maxSnapDist, checkLines && Main.GraphicsGroup.SnapLines, Main.GraphicsGroup.Tracing, this, snapPositions);
                }
            }
        }
        /// <summary>
        /// Left empty, so an ellipse adds no trace lines.
        /// </summary>
        public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
        {
        }
        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            base.OnGeometryChanged(oldGeometry);
            // Cleared after the base handling so the next read of EllipseGeometry matches the new
            // envelope.
            ellipseGeometry = null;
        }
        #endregion


        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            // Exported with the polygon style, since the ellipse is drawn as a filled outline.
            return kmlExport.ExportPolygonStyle(symbology);
        }

        #region import
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var name = ResLibGoStrings.unnamed;
            // The unnamed resource string stays as the name unless importAttribute supplies one.
            importSettings.importAttribute(xmlNode, "Name", ref name, errorLogger);
            var geometry = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();
            // Created with null symbology; the stored layer properties are applied afterwards.
            EllipseLayer layer = new EllipseLayer(importSettings.Main, name, geometry, null);
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }

        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            var name = kmlImport.GetNodeName(node, errorLogger);
            var geometry = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger).GetEnvelope();
            var layer = new EllipseLayer(kmlImport.MapViewerManager, name, geometry, null);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string desc = null;
            // The description is set only when the optional node is read.
            if (kmlImport.ImportSettings.importOptionalValue(node, "description", ref desc, errorLogger))
                layer.Description = desc;
            return layer;
        }
        #endregion
    }
}
