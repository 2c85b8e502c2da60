/*
 * Collects snap candidates by letting each child append its own positions to the shared list.
 */
using QUARONEX.LibGo.Vector.Helpers;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
    {
        foreach (var geometry in Geometries)
        {
            geometry.AddSnapPositions(pos, maxSnapDist, allowLineSnaps, allowTracing, snapInfo, snapPositions);
        }
    }
}
