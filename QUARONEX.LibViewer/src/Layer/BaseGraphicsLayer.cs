/*
 * Turns one geometry into a matching graphics layer, and writes a layer out to an XML graphics
 * file picked through a save dialog. CreateGraphicsLayer and CreateGraphicsGroupLayer call each
 * other. A geometry collection becomes a group layer, and each member goes back through the
 * single-geometry factory, so nested collections recurse. The export handler writes in a fixed
 * order: a MapGraphics root, then application and version, then the optional spatial reference,
 * then this layer's XML under a Layers node. Only after that is the file saved, and any exception
 * is logged rather than rethrown.
 */
using System;

using System.Xml;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Xml;

using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Common base for layers that hold drawn geometry; each concrete subclass must supply its own
    /// KML export.
    /// </summary>
    public abstract class BaseGraphicsLayer : BaseLayer
    {
        // Fields ================================================================================
        public const string CategoryKeyGeometry = "Geometry";

        // 3D Graphics ==========================================================================
        /// <summary>
        /// true - 3D graphics tools (picking rays for 3d and 2d) True
        /// false - 2D coordinates only tools
        /// </summary>
        public const bool UseGraphicsToolsIn3D = true;

        // Methods ===============================================================================
        // ========================
        // ==== Virtual Methods
        // ========================
        // Try to keep these in alphabetical order!

        public abstract System.Xml.XmlNode ExportGraphicsToKml(KmlExport kmlExport);


        // ========================
        // ==== Static Methods
        // ========================
        public static BaseGraphicsLayer CreateGraphicsLayer(MapViewerManager main, Symbology symbology, string layerName,
            DGeometry geometry, string label = "[LayerName]")
        {
            GeometryType geoType;
            BaseGraphicsLayer newLayer;

            // A missing geometry yields null instead of an exception, and the group builder relies
            // on this by skipping null sub-layers.
            if (geometry == null)
            {
                return null;
            }

            geoType = geometry.GeoType;
            switch (geoType)
            {
                case GeometryType.Point:
                    // Each shape case converts the geometry to its concrete type and adjusts it
                    // with the source spatial reference and Z-awareness before the layer is built,
                    // then sets the layer text to the label.
                    newLayer = new PointLayer(main, layerName, geometry.ToPoint().CreateAdjustedPoint(geometry.SpatRef, geometry.IsZAware), symbology) { Text = label };
                    break;
                case GeometryType.MultiPoint:
                    newLayer = new MultiPointLayer(main, layerName, geometry.ToMultiPoint(false).CreateAdjustedMultiPoint(geometry.SpatRef, geometry.IsZAware), symbology) { Text = label };
                    break;
                case GeometryType.Line:
                case GeometryType.Polyline:
                    newLayer = new PolylineLayer(main, layerName, geometry.ToPolyline().CreateAdjustedPolyline(geometry.SpatRef, geometry.IsZAware), symbology) { Text = label };
                    break;
                case GeometryType.Polygon:
                    newLayer = new PolygonLayer(main, layerName, geometry.ToMultiPolygon(false).CreateAdjustedMultiPolygon(geometry.SpatRef, geometry.IsZAware), symbology) { Text = label };
                    break;
                case GeometryType.Envelope:
                    newLayer = new RectangleLayer(main, layerName, geometry.ToEnvelope().CreateAdjustedEnvelope(geometry.SpatRef, geometry.IsZAware), symbology) { Text = label };
                    break;
                // Ring and Unknown are both built as polygon layers, but unlike the other shape
                // cases they do not set Text from the label.
                case GeometryType.Ring:
                case GeometryType.Unknown:
                    newLayer = new PolygonLayer(main, layerName, geometry.ToMultiPolygon(false).CreateAdjustedMultiPolygon(geometry.SpatRef, geometry.IsZAware), symbology);
                    break;
                case GeometryType.GeometryCollection:
                    // Collections leave the switch early and return a group layer built from the
                    // adjusted collection.
                    return CreateGraphicsGroupLayer(main, symbology, layerName, geometry.ToGeometryCollection().CreateAdjustedGeometryCollection(geometry.SpatRef, geometry.IsZAware));
                // None and any type not listed above produce no layer.
                case GeometryType.None:
                default:
                    return null;
            }
            return newLayer;
        }

        public static GraphicsGroupLayer CreateGraphicsGroupLayer(MapViewerManager main, Symbology symbology, string layerName,
            DGeometryCollection geometry, string label = "[LayerName]")
        {
            GraphicsGroupLayer newLayer = new GraphicsGroupLayer(main, layerName);

            // Each member gets its own CreateCopy of the symbology and is named after its geometry
            // type, for example "Polygon".
            foreach (DGeometry geogr in geometry.Geometries)
            {
                BaseGraphicsLayer subLayer = CreateGraphicsLayer(main, symbology.CreateCopy(), geogr.GeoType.ToString(), geogr, label);

                // Members that produce no layer are dropped, so a collection of only None
                // geometries gives an empty group.
                if (subLayer != null)
                {
                    newLayer.SubNodes.Add(subLayer);
                }
            }
            return newLayer;
        }

        /// <summary>
        /// Shorthand constructor for a layer that is not a group layer.
        /// </summary>
        protected BaseGraphicsLayer(MapViewerManager main, string name) : this(main, name, false)
        {
        }

        // Constructor
        protected BaseGraphicsLayer(MapViewerManager main, string name, bool isGroupLayer) :
            base(main, name, isGroupLayer)
        {
        }

        public void OnExportGraphicsToXml(object sender, EventArgs e)
        {
            try
            {
                // A null or empty name means the dialog gave no file, and then nothing is written.
                string fn = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.XGL_file + "|*.xgl", "xgl", Main.OtherSettings.DefaultDataDirectory, GuiHelpers.DataFilesRestoreKey, Name);

                if (!string.IsNullOrEmpty(fn))
                {
                    XmlDocument doc;
                    XmlNode root;

                    // The export settings are rooted at the chosen file's folder, take the
                    // viewer's current spatial reference as the default, and have no target
                    // spatial reference.
                    LayerExportImportSettings sets = new LayerExportImportSettings(Main, System.IO.Path.GetDirectoryName(fn), true, true, false);
                    sets.DefaultSpatRef = Main.SpatialReference;
                    sets.TargetSpatRef = null;

                    // Export variables
                    doc = XmlHelper.CreateEmptyDoc();
                    root = XmlHelper.createNode(doc, doc, "MapGraphics");

                    // Start by exporting the application and version
                    sets.ExportApplicationAndVersion(doc, root);

                    // Export the Spatial Reference
                    if (Main.SpatialReference != null)
                    {
                        XmlHelper.exportValue(sets, doc, root, "SpatialReference", Main.SpatialReference.GetSpatRefWkt());
                    }

                    XmlNode layNd = XmlHelper.createNode(doc, root, "Layers");
                    // The layer's own XML becomes the single child of the Layers node.
                    XmlNode chl = ExportLayerToXml(sets, doc, -1);

                    layNd.AppendChild(chl);

                    // Save the data
                    doc.Save(fn);
                }
            }
            catch (Exception ex)
            {
                // Failures from the dialog, the XML building or the save are logged here and not
                // passed back to the event sender.
                GlobalLog.LogError(ex);
            }
        }
    }
}
