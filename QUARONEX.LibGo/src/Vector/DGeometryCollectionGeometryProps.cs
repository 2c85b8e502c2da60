/*
 * Reports aggregate geometry facts by folding over the children.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override GeometryType GeoType => GeometryType.GeometryCollection;

    public override int PointCount
    {
        get
        {
            int i = 0;
            // Total vertices across all children, counted recursively.
            foreach (var geometry in this.Geometries) i += geometry.PointCount;
            return i;
        }
    }

    /// <summary>
    /// Sums the children's counts, so nested collections count their own parts rather than one
    /// each.
    /// </summary>
    public override int GeometryCount => Geometries.Sum(g => g.GeometryCount);

    public override IEnumerable<DGeometry> EnumerateParts()
    {
        // Flattens nested collections into their leaf parts, lazily and in child order.
        return Geometries.SelectMany(g => g.EnumerateParts());
    }

    public override DBoundingBox GetBoundingBox()
    {
        // Starts empty so the first child's box becomes the initial result.
        var result = DBoundingBox.Empty;
        foreach (var geometry in Geometries)
        {
            var bBox = geometry.GetBoundingBox();
            result.Union(in bBox);
        }
        return result;
    }
}
