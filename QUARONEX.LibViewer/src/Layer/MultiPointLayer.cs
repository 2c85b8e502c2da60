/*
 * Shows one multi-point geometry as a map layer that draws its points with a point symbology, can
 * label every label point, and can be rotated. Drawing, selection highlighting and the extent all
 * require a DMultiPoint geometry, and drawing also requires the layer to be checked and within its
 * scale range. Both import paths first build the geometry, then create the layer, then apply the
 * stored layer properties on top. Editing coordinates goes through a dialog and records an undo
 * step before the geometry is replaced.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
    public class MultiPointLayer : GraphicsElementLayer
    {
        public override decimal SortIndex => 6.1m;
        /// <summary>
        /// Null when Geometry is missing or is not a DMultiPoint; every method below that uses it
        /// checks for null and then draws nothing or returns an empty extent.
        /// </summary>
        protected DMultiPoint MultiPoint => Geometry as DMultiPoint;
        public MultiPointLayer(MapViewerManager main, string name, DMultiPoint multiPoint, Symbology symbology)
            : base(main, name, multiPoint)
        {
            // A null symbology is replaced with the default point style, so XML import (which
            // passes null) always has a style before the icon is built.
            if (symbology == null)
                symbology = Symbology.GetDefaultPointSymbology("Blue", Color.Blue,8);
            this.symbology = symbology;
            this.UpdateLayerIcon();
        }
        /// <summary>
        /// Unlike the public constructor, this one uses an empty Symbology and does not build the
        /// layer icon, so a derived type has to do both.
        /// </summary>
        protected MultiPointLayer(MapViewerManager main, string name, DMultiPoint multiPoint) : base(main, name, multiPoint)
        {
            this.symbology = new Symbology();
        }
        public override bool CanRotate => true;
        public override void UpdateLayerIcon()
        {
            Bitmap symbol = this.symbology.GetPointIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            this.AddOverlayIcon(symbol);
            this.NodeIcon = new ImageIconDrawer(symbol, Symbology.GetDefaultIconSize());
        }
        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (MultiPoint != null && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    float scale = 1f;
                    // With reference-scale rendering, symbols grow or shrink with the map scale: a
                    // reference scale of 10000 viewed at 20000 gives 0.5, so symbols and labels
                    // draw at half size.
                    if (referenceScaleRendering)
                    {
                        scale = (float)(referenceScale / mapInfo.MapScale);
                    }
                    renderer.DrawGeometry(MultiPoint, mapInfo, this.symbology, scale);
                    if (this.symbology.ShowLabel)
                    {
                        // Every label point gets the same text from GetReplacedText, placed at
                        // that point converted to pixel coordinates.
                        foreach (DVector2 labelPoint in MultiPoint.LabelPoints)
                        {
                            renderer.DrawLabel(GetReplacedText(), mapInfo.MapToPixelX(labelPoint.X), mapInfo.MapToPixelY(labelPoint.Y), mapInfo, symbology, scale);
                        }
                    }
                }
            }
            catch (Exception ex) { this.OnDrawException(ex); }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (MultiPoint != null && IsSelected && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    // The selection highlight uses the shared selected symbology at a fixed scale
                    // of 1, so reference-scale rendering does not affect it.
                    renderer.DrawGeometry(MultiPoint, mapInfo, Main.ViewingSettings.SelectedSymbology, 1);
                }
            }
            catch (Exception ex) { this.OnDrawException(ex); }
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // A null provider skips the check-state test, so the geometry extent is returned
            // whether or not the layer is checked.
            if (nodeStates == null || nodeStates.IsChecked(this))
            {
                if (MultiPoint != null)
                {
                    return MultiPoint.Extent;
                }
            }
            return Extent.Empty;
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            if (Geometry != null)
            {
                contextmenustrip.Items.Add(new ToolStripSeparator());
                contextmenustrip.Items.Add(ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY, OnShowCoordinates);
            }
        }

        void OnShowCoordinates(object sender, EventArgs args)
        {
            using (CoordinatesForm form = new CoordinatesForm(Main, this.Geometry, IsLayerAdjustable))
            {
                if (form.ShowDialogEx() == DialogResult.OK)
                {
                    // The undo step must be recorded before the assignment below, because it
                    // captures the current Geometry, which the assignment then replaces.
                    Main.UndoRedoManager.AddUndo(new GeometryChangeOperation(this,  this.Geometry, this.OrigGeometry));
                    this.Geometry = form.ResultGeometry;

                    Main.RefreshMaps(this.UsedDrawPhasesEx);
                }           
            }
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Point;

        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            return kmlExport.ExportIcon(this.symbology);
        }
        public static new BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = ResLibGoStrings.unnamed;
            importSettings.importAttribute(xmlNode, "Name", ref name, errorLogger);
            // If the stored geometry is not a DMultiPoint, the cast yields null and the layer is
            // still created; drawing and extent then treat it as empty.
            DMultiPoint multiPoint = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DMultiPoint;
            var multiPointLayer = new MultiPointLayer(importSettings.Main, name, multiPoint, null);
            multiPointLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return multiPointLayer;
        }

        public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            DMultiPoint multiPoint = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DMultiPoint;
            // When the KML node has no usable style, an empty Symbology is used instead of the
            // blue default from the constructor.
            if (!kmlImport.TryGetSymbology(node, out var symbology, errorLogger))
            {
                symbology = new Symbology();
            }
            MultiPointLayer multiPointLayer = new MultiPointLayer(kmlImport.MapViewerManager, name, multiPoint, symbology);
            multiPointLayer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string description = null;
            // Description is set only when the node contains the optional element, so otherwise it
            // keeps its default value.
            if (kmlImport.ImportSettings.importOptionalValue(node, "description", ref description, errorLogger))
            {
                multiPointLayer.Description = description;
            }
            return multiPointLayer;
        }
    }
}
