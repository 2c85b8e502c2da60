/*
 * Finds the closest snap among all children within the maximum distance.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
    {
        var ret = false;
        // Starting at MaxValue lets the first successful child always be taken.
        snapDist = double.MaxValue;
        snapPos = DVector2.Zero;
        foreach (var geometry in Geometries)
        {
            if (geometry.Snap(pos, maxSnapDist, checkLines, out var subSnapPos, out var subSnapDist))
            {
                // Strict comparison keeps the earlier child when two distances are equal.
                if (snapDist > subSnapDist)
                {
                    snapDist = subSnapDist;
                    snapPos = subSnapPos;
                }
                // A zero distance cannot be beaten, so the remaining children are skipped.
                if (snapDist == 0.0) return true;
                ret = true;
            }
        }
        return ret;
    }
}
