/*
 * Shows a multi-polygon geometry as a map layer, with optional smoothing of its outline. The
 * smoothed shape is built lazily, cached in drawnPolygon and cleared whenever the geometry
 * changes. Drawing, selection, hit testing, area and perimeter all use this drawn shape. Snapping,
 * map extent and the derived rectangle work from the raw Polygon. The layer also adds a
 * coordinate-editing context menu entry with undo support. Static importers build layers from XML
 * and KML nodes and then apply the stored layer properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using WinForms = System.Windows.Forms;

namespace QUARONEX.LibViewer.Layer
{
    public class PolygonLayer : GraphicsElementLayer
    {
        #region Basic Methods
        public override decimal SortIndex => 8;
        protected const double smoothingTolerance = 2;
        /// <summary>
        /// Yields null when the geometry is missing or is not a DMultiPolygon; every consumer below
        /// checks for that.
        /// </summary>
        protected DMultiPolygon Polygon => Geometry as DMultiPolygon;
        protected DMultiPolygon drawnPolygon;
        protected DMultiPolygon DrawnPolygon
        {
            get
            {
                // Without smoothing the raw polygon is returned directly and the cache is not
                // used.
                if (Polygon == null) { return null; }
                if (!Smoothing) { return Polygon; }
                if (drawnPolygon == null)
                {
                    // A failed smoothing is logged and the raw polygon is cached in its place, so
                    // it is not retried until the geometry changes.
                    try
                    {
                        drawnPolygon = Polygon.CreateSmoothedVersion(smoothingTolerance);
                    }
                    catch (Exception e)
                    {
                        drawnPolygon = Polygon;
                        GlobalLog.LogError(e, "Polygon Smoothing failed.");
                    }
                }
                return drawnPolygon;
            }
        }

        public PolygonLayer(MapViewerManager main, string name, DMultiPolygon polygon, Symbology symbology) :
            this(main, name, polygon)
        {
            // A null symbology falls back to a blue default polygon symbology.
            if (symbology == null)
            {
                symbology = Symbology.GetDefaultPolygonSymbology("Blue", Color.Blue);
            }
            this.symbology = symbology;
            UpdateLayerIcon();
        }

        /// <summary>
        /// This constructor leaves symbology and the icon unset; only the public constructor fills
        /// them in.
        /// </summary>
        protected PolygonLayer(MapViewerManager main, String name, DMultiPolygon polygon) :
            base(main, name, polygon, false)
        { }

        public override void UpdateLayerIcon()
        {
            Bitmap bm = symbology.GetPolygonIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            AddOverlayIcon(bm);
            NodeIcon = new ImageIconDrawer(bm);
        }

        #endregion

        public override bool CanRotate => true;

        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            base.OnGeometryChanged(oldGeometry);
            // Clears the cache so the next DrawnPolygon access smooths the new geometry again.
            drawnPolygon = null;
        }

        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            // Hit tests match what is on screen, so the smoothed shape is used when smoothing is
            // on.
            return DrawnPolygon;
        }

        #region Snapping
        public override void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, double maxSnapDist, bool checkLines, List<SnapPosition> snapPositions)
        {
            if (Main.GraphicsGroup.Snapping && Geometry != null)
            {
                // A null nodeStates counts as checked; otherwise only a fully checked layer offers
                // snap positions.
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    DMultiPolygon poly = Polygon;
                    if (poly != null)
                    {
                        // Snap positions come from the unsmoothed Polygon, so line snapping and
                        // tracing are turned off while smoothing, when those lines differ from the
                        // drawn outline.
                        poly.AddSnapPositions(pos, maxSnapDist, checkLines && !Smoothing && Main.GraphicsGroup.SnapLines,
                            !Smoothing && Main.GraphicsGroup.Tracing, this, snapPositions);
                    }
                }
            }
        }

        public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
        {
            // With smoothing on, no trace lines are contributed at all.
            if (!Smoothing)
            {
                base.AddTraceLines(nodeStates, mapInfo, lines);
            }
        }
        #endregion

        #region Drawing

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (DrawnPolygon != null)
                {
                    if (nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                    {
                        float ewz = 1f;
                        if (referenceScaleRendering)
                        {
                            // Reference-scale rendering scales symbols by referenceScale /
                            // MapScale. Example: reference 1000 and map scale 2000 give 0.5, so
                            // symbols are drawn half size when zoomed out.
                            ewz = (float)(referenceScale / mapInfo.MapScale);
                        }
                        renderer.DrawGeometry(DrawnPolygon, mapInfo, symbology, ewz);
                        if (symbology.ShowLabel)
                        {
                            // One label is drawn per label point of the drawn polygon, all with
                            // the same replaced text.
                            foreach (DVector2 pos in DrawnPolygon.LabelPoints)
                            {
                                renderer.DrawLabel(GetReplacedText(), mapInfo.MapToPixelX(pos.X), mapInfo.MapToPixelY(pos.Y), mapInfo, symbology, ewz);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if ((DrawnPolygon != null) && IsSelected && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    // The selection is drawn over the same smoothed shape, using the viewer's
                    // selection symbology instead of the layer's own.
                    renderer.DrawGeometry(DrawnPolygon, mapInfo, Main.ViewingSettings.SelectedSymbology);
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }
        #endregion

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // A null nodeStates is treated as checked; an unchecked layer or missing polygon
            // contributes Extent.Empty.
            if (nodeStates == null || nodeStates.IsChecked(this))
            {
                if (Polygon != null)
                {
                    return Polygon.Extent;
                }
            }
            return Extent.Empty;
        }

        #region Context Menu

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            // The coordinates entry is added only when there is geometry to edit.
            if (Geometry != null)
            {
                contextmenustrip.Items.Add(new WinForms.ToolStripSeparator());
                contextmenustrip.Items.Add(ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY,
                    new EventHandler(OnShowCoordinates));
            }
        }

        public void OnShowCoordinates(object sender, EventArgs args)
        {
            using (CoordinatesForm form = new CoordinatesForm(Main, Geometry, IsLayerAdjustable))
            {
                if (form.ShowDialogEx() == WinForms.DialogResult.OK)
                {
                    // The undo entry records the current and original geometry before the dialog's
                    // result replaces it, then the maps are redrawn.
                    Main.UndoRedoManager.AddUndo(new GeometryChangeOperation(this, Geometry, OrigGeometry));
                    Geometry = form.ResultGeometry;
                    Main.RefreshMaps(UsedDrawPhasesEx);
                }
            }
        }

        protected virtual void CreateRectangleLayer(object sender, EventArgs eventArgs)
        {
            String name = Name + " " + ResLibViewerStrings.Polygon;
            name = Main.SuggestLayerName(name, true);
            // A null or empty suggested name cancels creation.
            if (!String.IsNullOrEmpty(name))
            {
                RectangleLayer layer = CreateRectangleLayer(name);
                Main.AddGraphicsLayers(layer);
            }
        }

        public RectangleLayer CreateRectangleLayer(string name)
        {
            // The rectangle covers the extent of the raw geometry, not the smoothed one, and takes
            // its own copy of the symbology.
            return new RectangleLayer(Main, name, new DEnvelope(Geometry.Extent, Geometry.SpatRef), Symbology.CreateCopy());
        }
        #endregion

        #region Symbology
        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Polygon;

        [PropGrid]
        [Category("Geometry")]
        public String Area
        {
            get
            {
                if (DrawnPolygon == null)
                {
                    return "0";
                }
                // Area is measured on the drawn shape; when the metric helper returns nothing, the
                // raw Area number is shown instead.
                string areaText = SpatRefHelpers.GetMetricAreaString(DrawnPolygon, Main.FeatureEditingSettings.AreaUnit);
                if (string.IsNullOrEmpty(areaText))
                {
                    areaText = DrawnPolygon.Area.ToString();
                }
                return areaText;
            }
        }

        [PropGrid]
        [Category("Geometry")]
        public string OuterPerimeter
        {
            get
            {
                if (DrawnPolygon == null)
                {
                    return "0";
                }
                // Follows the same fallback as Area, using the plain OuterPerimeter value when no
                // metric text is produced.
                string lengthText = SpatRefHelpers.GetMetricLengthString(DrawnPolygon, Main.FeatureEditingSettings.LengthUnit, false);
                if (string.IsNullOrEmpty(lengthText))
                {
                    lengthText = DrawnPolygon.OuterPerimeter.ToString();
                }
                return lengthText;
            }
        }

        private bool smoothing;
        [PropGrid]
        [Category("Symbology")]
        public bool Smoothing
        {
            get => smoothing;
            // Setting this does not clear the drawnPolygon cache.
            set => smoothing = value;
        }
        #endregion

        #region IKmlExportable
        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            return kmlExport.ExportPolygonStyle(symbology);
        }
        #endregion

        #region Xml import/export
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            // A node whose geometry is not a multi-polygon yields a null polygon; the layer is
            // still created and then draws nothing.
            DMultiPolygon polygon = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DMultiPolygon;
            PolygonLayer layer = new PolygonLayer(importSettings.Main, name, polygon, null);
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }
        #endregion

        #region Kml import
        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            DMultiPolygon polygon = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DMultiPolygon;
            // KML without a usable style still yields a layer, using an empty Symbology rather
            // than the blue default.
            if (!kmlImport.TryGetSymbology(node, out Symbology symbology, errorLogger))
            {
                symbology = new Symbology();
            }
            PolygonLayer layer = new PolygonLayer(kmlImport.MapViewerManager, name, polygon, symbology);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string descr = null;
            // The description is set only when the node contains one.
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref descr, errorLogger))
            {
                layer.Description = descr;
            }
            return layer;
        }
        #endregion
    }
}
