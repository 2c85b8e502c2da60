/*
 * Binds a work-layer edit constraint for one feature table to the map viewer. It wraps the base
 * constraint's geometry-change, delete and fix operations so that the active edit tool's sketch is
 * redrawn and the viewer batches its updates. When enabled, it also draws red markers for loose
 * ends and unconnected vertices. ShowLooseEnds is the only state it adds to the base class, and
 * the ExportToXml and ImportFromXml pair carries it. IsGeometryTypeSupported accepts only polyline
 * geometry.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class WorkLayerEditConstraint : BaseWorkLayerEditConstraint, IMapViewerFeatureEditConstraint
    {

        /// <summary>
        /// Viewer manager, used to find the active tool and the layers that show this table, and to
        /// bracket fixes in update batches.
        /// </summary>
        private readonly MapViewerManager main;

        /// <summary>
        /// Hollow red circle, 8 by 8, drawn at each point returned by GetLooseEnds.
        /// </summary>
        public readonly Symbology LooseEndSymbology = new Symbology
        {
            PointSymbol = MultiPointSymbol.Create("Loose End", null, new PointSymbol[]
                        {
                            SimplePointSymbol.Create(SimplePointSymbolType.Circle, 8, 8, 4, FillBrush.Hollow,
                                MultiPen.CreateSimplePen("Red", null, System.Drawing.Color.Red, 1), 0.5f, 0.5f, 0)
                        })
        };

        /// <summary>
        /// Same size and pen as LooseEndSymbology but shaped as a cross, so unconnected vertices
        /// look different from loose ends.
        /// </summary>
        public readonly Symbology UnconnectedSymbology = new Symbology
        {
            PointSymbol = MultiPointSymbol.Create("Unconnected Vertex", null, new PointSymbol[]
                        {
                            SimplePointSymbol.Create(SimplePointSymbolType.Cross, 8, 8, 4, FillBrush.Hollow,
                                MultiPen.CreateSimplePen("Red", null, System.Drawing.Color.Red, 1), 0.5f, 0.5f, 0)
                        })
        };
         

        public WorkLayerEditConstraint(MapViewerManager main, FeatureTable featureClass) : base(featureClass)
        {
            this.main = main;                
        }

        /// <summary>
        /// Lazily yields each viewer layer whose FeatureTable is this constraint's table by
        /// reference equality. A table shown in two layers yields both.
        /// </summary>
        private IEnumerable<FeatureLayer> featureLayers
        {
            get
            {
                foreach (FeatureLayer featureLayer in main.FeatureLayers)
                    if (featureLayer.FeatureTable == featureClass)
                        yield return featureLayer;
            }
        }

        public bool ShowLooseEnds { get; set; }

        public override void GeometryChanged(FeatureRow changedFeature, DGeometry oldGeometry)
        {
            OrderedUniqueLinkedList<FeatureRow> fixedFeatures;
            // fixedFeatures stays null when the base call reports no fixes, and then neither the
            // sketch nor any layer selection is touched.
            GeometryChangedEx(changedFeature, oldGeometry, out fixedFeatures);
            if (fixedFeatures!=null)
            {
                var tool = main.ActiveTool as FeatureEditTool;
                // Only a FeatureEditTool has a sketch to refresh, so any other active tool is left
                // alone.
                if (tool != null)
                    tool.RefreshSketch();
                // Every layer showing this table receives the fixed features, so no view of the
                // table is left out of the update.
                foreach (var featureLayer in featureLayers)
                {
                    featureLayer.SetFeatureSelection(false, false, fixedFeatures);
                }
            }
        }

        public override void FeaturesDeleted(params FeatureRow[] deletedFeatures)
        {
            base.FeaturesDeleted(deletedFeatures);
            // Runs after the base deletion, so the sketch is redrawn from the already updated
            // state.
            var tool = main.ActiveTool as FeatureEditTool;
            if (tool != null)
                tool.RefreshSketch();
        }

        public override void FixWorkLayer()
        {
            // EndUpdate sits in finally, so the update bracket is closed even if base.FixWorkLayer
            // throws.
            main.BeginUpdate();
            try
            {
                base.FixWorkLayer();
            }
            finally
            {
                main.EndUpdate();
            }
        }


        public void DrawBgGraphics(DrawMapInfo mapInfo, Renderer renderer, FeatureLayer layer)
        {
            // When the flag is off, nothing is drawn and the base lookups are skipped entirely.
            if (ShowLooseEnds)
            {
                foreach (var looseEntry in GetLooseEnds())
                    renderer.DrawPointSymbol(looseEntry.Point, mapInfo, LooseEndSymbology, 1);
                foreach (var unconnectedEntry in GetUnconnectedEntries())
                    renderer.DrawPointSymbol(unconnectedEntry.Point, mapInfo, UnconnectedSymbology, 1);
            }
        }

        public override void ExportToXml(QUARONEX.LibGo.Xml.ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "ShowLooseEnds", ShowLooseEnds);
        }

        public static BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, FeatureTable featureTable, ImportErrorLogger errorLogger)
        {
            // Holds false unless importValue assigns the stored value.
            bool showLooseEnds=false;
            XmlHelper.importValue(importSettings, xmlNode, "ShowLooseEnds", ref showLooseEnds, errorLogger);
            // The new constraint is bound to the viewer from importSettings.Main and the table
            // passed in.
            var result = new WorkLayerEditConstraint(importSettings.Main, featureTable);
            result.ShowLooseEnds = showLooseEnds;
            return result;
        }

        public static bool IsGeometryTypeSupported(GeometryType geometryType, bool zAware)
        {
            // zAware is ignored, so a Z-aware polyline table is accepted just as a plain one.
            return geometryType == GeometryType.Polyline;
        }
    }
}
