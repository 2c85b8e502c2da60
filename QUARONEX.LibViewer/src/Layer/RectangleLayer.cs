/*
 * Shows an axis-aligned rectangle (a DEnvelope) as a map layer with polygon symbology, drawing its
 * label at the rectangle's centre. Its four bounds can be edited in the property grid; each setter
 * checks min against max, rebuilds the envelope through a builder and assigns it to Geometry, and
 * CreatePropertyChangeUndo records those edits as geometry changes for undo. A context-menu action
 * turns the rectangle into a separate polygon layer with a copy of the symbology. The static
 * importers build the layer from layer XML or KML nodes by reducing the imported geometry to its
 * envelope.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class RectangleLayer : GraphicsElementLayer
    {
        public override decimal SortIndex
        {
            get { return 9; }
        }

        protected DEnvelope Envelope
        {
            // Null whenever Geometry is unset or is not a DEnvelope; each property and draw method
            // checks for this.
            get { return Geometry as DEnvelope; }
        }

        public RectangleLayer(MapViewerManager main, string name, DEnvelope envelope, Symbology symbology)
            : this(main, name, envelope)
        {
            // Calls the protected constructor first, then fills in the default blue polygon
            // symbology when null is passed, so symbology is set before UpdateLayerIcon reads it.
            if (symbology == null)
                symbology = Symbology.GetDefaultPolygonSymbology("Blue", Color.Blue);

            this.symbology = symbology;
            UpdateLayerIcon();
        }

        protected RectangleLayer(MapViewerManager main, string name, DEnvelope envelope)
            : base(main, name, envelope)
        { }

        public override void UpdateLayerIcon()
        {
            // The rectangle icon bitmap serves both as overlay icon and as tree-node icon.
            Bitmap b = symbology.GetRectangleIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            AddOverlayIcon(b);
            NodeIcon = new ImageIconDrawer(b);
        }

        public override bool CanRotate
        {
            get { return true; }
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // nodeStates is used without a null check here, so the paint caller must supply
                // one.
                if ((Envelope != null) && (nodeStates.IsChecked(this)) && IsInScaleRange(mapInfo.MapScale))
                {
                    float scaleMult = 1;
                    // Reference-scale rendering scales symbols by reference scale over map scale,
                    // e.g. 5000 / 10000 gives 0.5; otherwise the multiplier is 1.
                    if (referenceScaleRendering)
                        scaleMult = (float)(referenceScale / mapInfo.MapScale);
                    renderer.DrawGeometry(Envelope, mapInfo, symbology, scaleMult);

                    // Draw the label
                    if (symbology.ShowLabel)
                    {
                        // A single label is placed at the pixel position of the envelope's extent
                        // centre.
                        mapInfo.MapToPixel(Envelope.Extent.Center.X, Envelope.Extent.Center.Y, out int x, out int y);
                        renderer.DrawLabel(GetReplacedText(), x, y, mapInfo, symbology, scaleMult);
                    }
                }
            }
            catch (Exception e)
            {
                // Drawing errors are passed to OnDrawException instead of leaving the paint
                // handler.
                OnDrawException(e);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // The selection outline uses the shared selection symbology without a scale
                // multiplier.
                if (Envelope != null && IsSelected && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                    renderer.DrawGeometry(Envelope, mapInfo, Main.ViewingSettings.SelectedSymbology);
            }
            catch (Exception e)
            {
                OnDrawException(e);
            }
        }

        /// <summary>
        /// Calculates the map extent of the layer and saves it internally. It is not
        /// done in the property as we don't want to get errors when the geometry is not already set.
        /// </summary>
        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // If nodeStates is null it means all nodes are checked. Get the full map extent
            if ((nodeStates == null) || (nodeStates.IsChecked(this)))
            {
                if (Envelope != null)
                    return Envelope.Extent;
            }
            // Return empty extent if geometry is empty
            return Extent.Empty;
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            // The conversion item is offered only for adjustable layers.
            if (IsLayerAdjustable)
            {
                contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                contextmenustrip.Items.Add(ResLibViewerStrings.Create_Polygon_Layer, null, CreatePolygonLayer);
            }
        }

        protected virtual void CreatePolygonLayer(object sender, EventArgs eventArgs)
        {
            // The suggested name is this layer's name followed by the polygon text; nothing is
            // added when SuggestLayerName returns null or empty.
            string name = Name + " " + ResLibViewerStrings.Polygon;
            // By default create the validation name with extracting everyting in round brackets
            name = Main.SuggestLayerName(name, true);
            if (!string.IsNullOrEmpty(name))
            {
                PolygonLayer polylayer = CreatePolygonLayer(name);
                Main.AddGraphicsLayers(new BaseGraphicsLayer[] { polylayer });
            }
        }

        /// <summary>
        /// Returns a polygon layer that has the same symbology and extent as this layer
        /// </summary>
        public PolygonLayer CreatePolygonLayer(string name)
        {
            // The new layer gets a copy from Symbology.CreateCopy, not this layer's own object,
            // and its own polygon geometry; this layer stays unchanged.
            return new PolygonLayer(Main, name, GetPolygon(), Symbology.CreateCopy());
        }

        public virtual DMultiPolygon GetPolygon()
        {
            // The polygon is built from the geometry's extent in the map's current spatial
            // reference; derived layers can override this.
            return new DMultiPolygon(this.Geometry.Extent, Main.SpatialReference);
        }

        public override SymbologyPropertyType SymbPropType
        {
            get { return SymbologyPropertyType.Polygon; }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double XMin
        {
            get
            {
                // Without an envelope the getter reports 0 and the setter ignores the value.
                if (Envelope == null)
                    return 0;
                return Envelope.XMin;
            }
            set
            {
                if (Envelope != null)
                {
                    // A new minimum must be strictly below the current maximum; e.g. with XMax at
                    // 100, setting 100 or more throws and leaves the geometry as it was.
                    if (value >= Envelope.XMax)
                        throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
                    // The envelope is not changed in place: a builder copy gets the new bound and
                    // a new envelope is assigned, which goes through the Geometry setter.
                    DEnvelopeBuilder b = Envelope.CreateEnvelopeBuilder();
                    b.Extent.Min.X = value;
                    Geometry = b.BuildEnvelope();
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double YMin
        {
            get
            {
                if (Envelope == null)
                    return 0;
                return Envelope.YMin;
            }
            set
            {
                if (Envelope != null)
                {
                    // The same strict rule as XMin, applied to YMin against YMax.
                    if (value >= Envelope.YMax)
                        throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
                    DEnvelopeBuilder b = Envelope.CreateEnvelopeBuilder();
                    b.Extent.Min.Y = value;
                    Geometry = b.BuildEnvelope();
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double XMax
        {
            get
            {
                if (Envelope == null)
                    return 0;
                return Envelope.XMax;
            }
            set
            {
                if (Envelope != null)
                {
                    // The new maximum must be strictly above the current minimum, or the
                    // minimum-smaller-than-maximum error is thrown.
                    if (value <= Envelope.XMin)
                        throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
                    DEnvelopeBuilder b = Envelope.CreateEnvelopeBuilder();
                    b.Extent.Max.X = value;
                    Geometry = b.BuildEnvelope();
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        [NotImportable]
        [NotExportable]
        public double YMax
        {
            get
            {
                if (Envelope == null)
                    return 0;
                return Envelope.YMax;
            }
            set
            {
                if (Envelope != null)
                {
                    // The same strict rule applied to YMax against YMin.
                    if (value <= Envelope.YMin)
                        throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
                    DEnvelopeBuilder b = Envelope.CreateEnvelopeBuilder();
                    b.Extent.Max.Y = value;
                    Geometry = b.BuildEnvelope();
                }
            }
        }

        [PropGrid]
        [Category("Geometry")]
        public virtual string Area
        {
            get
            {
                // Gives the metric area of the rectangle as a polygon; when no metric string can
                // be built, width times height in map units is used, e.g. 10 by 4 gives "40".
                if (Envelope == null)
                    return "0";

                string s = SpatRefHelpers.GetMetricAreaString(Envelope.ToPolygon(), Main.FeatureEditingSettings.AreaUnit);
                if (string.IsNullOrEmpty(s))
                    s = (Envelope.Width * Envelope.Height).ToString();
                return s;
            }
        }

        protected override IUndoRedoOperation CreatePropertyChangeUndo(PropBag.APropSpec propSpec)
        {
            // The four bound properties replace Geometry, so their undo entry is a geometry change
            // holding the current geometry; other properties use the base class handling.
            if (propSpec.Name == "XMin" || propSpec.Name == "XMax" || propSpec.Name == "YMin" || propSpec.Name == "YMax")
                return new GeometryChangeOperation(this, Geometry, OrigGeometry);

            return base.CreatePropertyChangeUndo(propSpec);
        }

        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            // KML export writes the symbology as a polygon style.
            return kmlExport.ExportPolygonStyle(symbology);
        }

        /// <summary>
        /// Creates a new rectangle layer from xml node
        /// </summary>
        /// <param name="importSettings"></param>
        /// <param name="xmlNode"></param>
        /// <param name="errorLogger"></param>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute<string>(importSettings, xmlNode, "Name", ref name, errorLogger);
            // Any imported geometry is reduced to its envelope with GetEnvelope before the layer
            // is built.
            DEnvelope env = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();

            // Create the new layer
            RectangleLayer layer = new RectangleLayer(importSettings.Main, name, env, null);

            // Import and apply the layer properties and symbology
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }

        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            DEnvelope env = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger).GetEnvelope();

            // KML styles are not read for rectangles; the default symbology is set and any
            // properties in the node are imported on top of it.
            RectangleLayer layer = new RectangleLayer(kmlImport.MapViewerManager, name, env, null);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

            // Import the description
            string description = null;
            // The description is set only when the optional description value is present.
            if (XmlHelper.importOptionalValue<string>(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
                layer.Description = description;

            return layer;
        }
    }
}
