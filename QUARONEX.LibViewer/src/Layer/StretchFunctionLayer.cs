/*
 * Draws a band stretch transfer function as a polyline on a map view whose horizontal axis runs
 * from min to max and whose vertical axis runs from 0 to 1. The breakpoints are read from the
 * shared transfer function settings on every draw, snap and trace call, so edits to that object
 * show on the next redraw without any call on the layer. UpdateMinMax changes only the extent that
 * GetMapExtent reports; it triggers no redraw itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class StretchFunctionLayer : GraphicsElementLayer
    {
        /// <summary>
        /// Held by reference; its points list supplies the breakpoints in the same map coordinates
        /// as the extent built from min, max and 0 to 1.
        /// </summary>
        private readonly BandTransferFunctionSettings transferFunction;

        /// <summary>
        /// Horizontal bounds reported by GetMapExtent; the vertical range there is fixed at 0 to 1.
        /// </summary>
        private double min, max;
        public void UpdateMinMax(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// A null symbology falls back to a black default line, and the icon is built only after
        /// the symbology field is set because UpdateLayerIcon reads it.
        /// </summary>
        public StretchFunctionLayer(MapViewerManager main, string name,
            BandTransferFunctionSettings transferFunction, double min, double max,
            Symbology symbology)
            : base(main, name, null, false)
        {
            this.transferFunction = transferFunction;
            this.min = min;
            this.max = max;
            symbology = symbology ?? Symbology.GetDefaultLineSymbology("Black", Color.Black);
            this.symbology = symbology;
            UpdateLayerIcon();
        }

        public override void UpdateLayerIcon()
        {
            var bmp = this.symbology.GetPolylineIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            this.AddOverlayIcon(bmp);
            this.NodeIcon = new ImageIconDrawer(bmp, Symbology.GetDefaultIconSize());
        }

        public override void AddSnapPositions(ILayerCheckStateProvider nodeStates,
            DrawMapInfo mapInfo,
            DVector2 pos,
            double maxSnapDist, bool checkLines,
            List<SnapPosition> snapPositions)
        {
            if (this.Geometry != null)
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    // Snapping uses the raw breakpoints, not the padded line drawn in
                    // DrawFgGraphics, so the horizontal extensions to the view edges offer no snap
                    // targets.
                    new DPolyline(ImmutableArray.Create(this.transferFunction.points.ToArray())).AddSnapPositions(pos,
                        maxSnapDist, checkLines, true, this,
                        snapPositions);
                }
        }

        public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            List<DPolyline> lines)
        {
            if (this.Geometry != null)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    DPolyline line = new DPolyline(ImmutableArray.Create(this.transferFunction.points.ToArray()));
                    // The line is offered for tracing only if it touches the current view extent.
                    if (line.HitTest(mapInfo.Extent))
                        lines.Add(line);
                }
            }
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            Renderer renderer)
        {
            try
            {
                if (nodeStates.IsChecked(this))
                {
                    float fontScale = 1.0f;
                    // With reference scale rendering the symbol size follows the map:
                    // referenceScale 10000 at MapScale 20000 gives fontScale 0.5.
                    if (this.referenceScaleRendering)
                        fontScale = (float)(this.referenceScale / mapInfo.MapScale);
                    
                    // Two extra slots frame the breakpoints. With points (10,0.2) and (50,0.8) and
                    // a view from X 0 to 100, the line becomes (0,0.2), (10,0.2), (50,0.8),
                    // (100,0.8), so the function reads as flat beyond its first and last
                    // breakpoint across the visible width.
                    var pts = new DVector2[this.transferFunction.points.Count + 2];
                    this.transferFunction.points.CopyTo(pts, 1);
                    pts[0] = new DVector2(mapInfo.Extent.Min.X, pts[1].Y);
                    pts[pts.Length - 1] = new DVector2(mapInfo.Extent.Max.X, pts[pts.Length - 2].Y);
                    DGeometry transferFunctionLine = new DPolyline(ImmutableArray.Create(pts));
                    renderer.DrawGeometry(transferFunctionLine, mapInfo, this.symbology, fontScale);

                    foreach (var pt in this.transferFunction.points)
                    {
                        // Each breakpoint also gets a size 7 quad marker on top of the line.
                        renderer.DrawQuad(new DPoint(pt), mapInfo, this.symbology, 7, 1.0f);
                    }
                }
            }
            catch (Exception ex)
            {
                // A drawing error goes to the base layer handler instead of propagating to the
                // caller of the draw.
                this.OnDrawException(ex);
            }
        }
        
        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            Renderer renderer)
        {

        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            if (nodeStates == null || nodeStates.IsChecked(this))
            {
                // Zooming to this layer frames min to max horizontally and 0 to 1 vertically; an
                // unchecked layer reports an empty extent.
                return new Extent(this.min, 0, this.max, 1);
            }
            return Extent.Empty;
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Line;

        public override bool AllowKmlExport => false;

        protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

        public override bool AllowGpkgShapeExport => false;

    }
}
