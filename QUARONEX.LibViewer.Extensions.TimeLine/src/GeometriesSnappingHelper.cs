/*
 * Gathers snap candidates for map tools. It first collects the layer snaps from an
 * AllLayersSnappingHelper, then appends the snaps of each supplied geometry to the same list. Line
 * tracing is handled by the layer helper alone.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    /// <summary>
    /// Snaps to the layers as the tools' default helper does, and also to the given geometries
    /// (geometry, line snaps allowed, tracing allowed, snap info), such as the map's shape elements.
    /// </summary>
    internal sealed class GeometriesSnappingHelper : SnappingHelper
    {
        private readonly AllLayersSnappingHelper layersHelper;
        /// <summary>
        /// Enumerated anew on every AddSnapPositions call, and null geometries are skipped.
        /// </summary>
        private readonly IEnumerable<(DGeometry geometry, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo)> geometries;

        public GeometriesSnappingHelper(MapViewerManager main, IEnumerable<(DGeometry geometry, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo)> geometries)
        {
            this.layersHelper = new AllLayersSnappingHelper(main);
            this.geometries = geometries;
        }

        public override void AddSnapPositions(MapControl mapControl, DVector2 pos, double maxSnapDist, bool allowLineSnap, List<SnapPosition> snapPositions)
        {
            // Layer snaps are added before the geometries' snaps, so they come first in
            // snapPositions.
            this.layersHelper.AddSnapPositions(mapControl, pos, maxSnapDist, allowLineSnap, snapPositions);
            foreach (var g in this.geometries)
            {
                // A geometry offers line snaps only when both the caller and its own flag allow
                // them. For example, allowLineSnap true with allowLineSnaps false gives none.
                g.geometry?.AddSnapPositions(pos, maxSnapDist, allowLineSnap && g.allowLineSnaps, g.allowTracing, g.snapInfo, snapPositions);
            }
        }

        public override DLine? TraceLine(MapControl mapControl, DVector2 fromPoint, DVector2 toPoint, bool zAware, List<DGeometry>? additionalTraceGeometries, Func<DVector2, double> getHeightFunc)
        {
            return this.layersHelper.TraceLine(mapControl, fromPoint, toPoint, zAware, additionalTraceGeometries, getHeightFunc);
        }
    }
}
