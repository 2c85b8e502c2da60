/*
 * Exposes points and paths of all children as lazily flattened sequences in child order. Each
 * enumeration walks the children again, and nested collections recurse through these same members,
 * so arbitrarily deep nesting yields a single flat stream.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override IEnumerable<DVector2> OnePointPerPart
    {
        get
        {
            foreach (var geometry in Geometries)
            {
                // Each child contributes its own one point per part, so a child multipolygon
                // yields several.
                foreach (var point in geometry.OnePointPerPart)
                {
                    yield return point;
                }
            }
        }
    }

    public override IEnumerable<DVector2> AllPoints
    {
        get
        {
            foreach (var geometry in Geometries)
            {
                foreach (var point in geometry.AllPoints)
                {
                    yield return point;
                }
            }
        }
    }

    public override IEnumerable<DVector3> AllPoints3D
    {
        get
        {
            foreach (var geometry in Geometries)
            {
                // 3D points come from each child's own AllPoints3D, so Z handling follows the
                // child.
                foreach (var point in geometry.AllPoints3D)
                {
                    yield return point;
                }
            }
        }
    }

    public override IEnumerable<DPath> EnumeratePaths()
    {
        foreach (var geometry in Geometries)
        {
            // Paths come from the children's own EnumeratePaths.
            foreach (var path in geometry.EnumeratePaths())
            {
                yield return path;
            }
        }
    }
}
