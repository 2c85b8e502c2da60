/*
 * Draws a text label anchored at a point, with a symbology whose point symbols, line and fill are
 * cleared so that only the label shows. The label's map-space box is computed from the GDI label
 * bounds at the current scale and DPI. That box is used both for hit testing and for outlining the
 * selection. When disentangle is set, the layer geometry is drawn and hit-tested along with the
 * label. Static importers rebuild the layer from project XML or KML.
 */
using System;
using System.Collections.Immutable;
using System.Drawing;
using Environment_NET = System.Environment;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class TextLayer : PointLayer
    {
        /// <summary>
        /// Sort key just below TextBlockLayer's 2.1.
        /// </summary>
        public override decimal SortIndex => 2.0M;

        public TextLayer(MapViewerManager main, string name, DGeometry geometry, Symbology symbology)
            : base(main, name, geometry, symbology ?? Symbology.GetDefaultLabelingSymbology(ResLibViewerStrings.Label_Symbol,Color.Black))
        {
            // Whatever symbology arrives, point symbols, line and fill are cleared and labels
            // turned on in 2D and 3D.
            this.symbology.PointSymbol = QUARONEX.LibGo.Drawing.Vector.MultiPointSymbol.Empty;
            this.symbology.PointSymbol3D = MultiPointSymbol3D.Empty;
            this.symbology.LinePen = MultiPen.Default;
            this.symbology.FillBrush = FillBrush.Hollow;
            this.symbology.ShowLabel = true;
            this.symbology.ShowLabel3D = true;
            // A name with a line break inside it, not only at its end, also becomes the label
            // text; with NewLine "\r\n", "A\r\nB" qualifies, while "A\r\n" trims to "A" and does
            // not.
            if (name.TrimEnd(Environment_NET.NewLine.ToCharArray()).Contains(Environment_NET.NewLine))
            {
                this.text = name;
            }
            this.UpdateLayerIcon();
        }


        public override void UpdateLayerIcon()
        {
            var bmp = this.symbology.GetTextLabelIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            // Z-aware layers get an extra overlay mark before the common overlay icon is added.
            if (this.IsZAware)
            {
                bmp.DrawOverlayIcon(ResLibViewerImages.overlayZAware, OverlayIconPosition.BottomRight, GuiHelpers.DpiScaling);
            }
            this.AddOverlayIcon(bmp);
            this.NodeIcon = new ImageIconDrawer(bmp);
        }
        
        
        /// <summary>
        /// Measures the text after replacement, the same string DrawFgGraphics draws.
        /// </summary>
        public virtual DEnvelope GetTextEnvelope(SymbolCacheInstance cacheInstance,
            DrawMapInfo mapInfo)
        {
            return GetTextEnvelope(cacheInstance, mapInfo, GetReplacedText());
        }

        public virtual DEnvelope GetTextEnvelope(SymbolCacheInstance cacheInstance,
            DrawMapInfo mapInfo, string drawnText)
        {
            // Returns null when there is no anchor point or no usable labeling, so there is no box
            // to hit-test or outline.
            if (DrawPoint == null || this.symbology?.Labeling == null || this.symbology.Labeling.IsEmpty)
            {
                return null;
            } 
            float fontScale = 1.0f;
            // With reference scale rendering, the label is measured at a scaled DPI:
            // referenceScale 5000 at MapScale 10000 measures it at half the map DPI.
            if (referenceScaleRendering)
                fontScale = (float)(referenceScale / mapInfo.MapScale);
            var symb = this.symbology.GetGdiSymbology(new SymbolSettings(cacheInstance, mapInfo.DPI * fontScale));
            var bounds = symb.Labeling.GetBounds(drawnText);
            
            Extent extent = new Extent();
            // Pixel bounds relative to the anchor become map units through the cell size, with Y
            // flipped. For anchor (100,200), bounds X -10, Y -5, width 40, height 12 and cell size
            // 0.5, this gives Min.X 95, Max.Y 202.5, Max.X 115 and Min.Y 196.5.
            extent.Min.X = DrawPoint.X + bounds.X * mapInfo.CellSize.X;
            extent.Max.Y = DrawPoint.Y - bounds.Y * mapInfo.CellSize.Y;
            extent.Max.X = extent.Min.X + bounds.Width * mapInfo.CellSize.X;
            extent.Min.Y = extent.Max.Y - bounds.Height * mapInfo.CellSize.Y;
            return new DEnvelope(extent, Main.SpatialReference);
        }
        
        
        
        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            // Without view info there is no pixel scale to size the text, so the raw geometry is
            // used.
            if (mapInfo == null)
                return Geometry;
            return GetDrawnTextHitTestGeometry(mapInfo, this.GetReplacedText());
        }
        
        public DGeometry GetDrawnTextHitTestGeometry(DrawMapInfo mapInfo, string drawnText)
        {
            var env = GetTextEnvelope(SymbolCacheInstance.DefaultSymbolCacheInstance, mapInfo, drawnText);
            // With disentangle on, the hit test covers the label box and the layer geometry
            // together.
            if (this.disentangle)
            {
                ImmutableArray<DGeometry> geometries
                    = new ImmutableArrayFixedSizeBuilder<DGeometry>(2)
                    {
                        [0] = env,
                        [1] = this.Geometry
                    }.MoveToImmutable();
                return new DGeometryCollection(geometries, Main.SpatialReference, false);
            }
            return env;
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            Renderer renderer)
        {
            try
            {
                if (!(DrawPoint is null) && nodeStates.IsChecked(this) && this.IsInScaleRange(mapInfo.MapScale))
                {
                    float fontScale = 1.0f;
                    if (this.referenceScaleRendering)
                        fontScale = (float)(this.referenceScale / mapInfo.MapScale);
                    // The geometry is drawn under the label only in disentangle mode, which
                    // matches the hit test geometry.
                    if (this.disentangle)
                        renderer.DrawGeometry(this.Geometry, mapInfo, this.symbology, fontScale);
                    // The label is placed at the pixel position of DrawPoint.
                    mapInfo.MapToPixel(DrawPoint.X, DrawPoint.Y, out int x, out int y);
                    renderer.DrawLabel(this.GetReplacedText(), x, y, mapInfo, this.symbology, fontScale);
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            Renderer renderer)
        {
            try
            {
                if (Point != null && IsSelected && nodeStates.IsChecked(this) && this.IsInScaleRange(mapInfo.MapScale))
                {
                    // The selection is outlined by the computed label box in the selected
                    // symbology, not by the anchor point.
                    renderer.DrawGeometry(GetTextEnvelope(renderer.CacheInstance, mapInfo), mapInfo, Main.ViewingSettings.SelectedSymbology);
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Label;
        
        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();
            // The inherited UseForViewShed property is hidden from the property grid for this
            // layer.
            this.propBag["UseForViewShed"].Browsable = false;
        }

        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            return kmlExport.ExportLabelStyle(this.symbology);
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Starts as "text" and is replaced when the node carries a Name attribute.
            string name = "text";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            DGeometry geom = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger);
            var result = new TextLayer(importSettings.Main, name, geom, null);
            result.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return result;
        }

        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            // A geometry that is not a point becomes null through the as cast.
            DPoint geom = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPoint;
            // Without a KML style, a plain new Symbology is passed, so the constructor's default
            // label symbology is not used, though its clearing of symbols, line and fill still
            // applies.
            if (!kmlImport.TryGetSymbology(node, out var symb, errorLogger))
                symb = new Symbology();
            var result = new TextLayer(kmlImport.MapViewerManager, name, geom, symb);
            result.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string desc = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref desc, errorLogger))
                result.Description = desc;
            return result;
        }
    }
}
