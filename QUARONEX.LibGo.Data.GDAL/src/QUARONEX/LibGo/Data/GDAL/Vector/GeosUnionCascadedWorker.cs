/*
 * Unions polygons with GEOS by splitting the input array into adjacent index ranges, one work item
 * per range. The union worker converts a slice to GEOS and runs a unary union, leaving the result
 * on the item. The accumulating worker appends each non-null result to a shared list. Items must
 * be built in order with the same start variable so that their ranges follow one another.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;
namespace QUARONEX.LibGo.Data.GDAL.Vector;

internal sealed class GeosUnionCascadedWorkItem
{
    internal readonly DSinglePolygon[] polygons;
    internal readonly int startIndex;
    internal readonly int stopIndex;
    internal GeosGeometry Result = null;
    public GeosUnionCascadedWorkItem(int numWorkItems, DSinglePolygon[] polygons, ref int start)
    {
        this.polygons = polygons;
        this.startIndex = start;
        // Each range holds at most Length/numWorkItems + 1 polygons. For example, 10 polygons over
        // 3 items gives 0–4, 4–8 and 8–10.
        this.stopIndex = Math.Min(startIndex + 1 + polygons.Length / numWorkItems, polygons.Length);
        start = stopIndex;
    }
}

internal sealed class GeosAccumulateResultsWorker : IItemWorker<GeosUnionCascadedWorkItem>
{
    public List<GeosGeometry> Parts;
    public GeosAccumulateResultsWorker(List<GeosGeometry> parts)
    {
        Parts = parts;
    }
    public void RunWorkItem(GeosUnionCascadedWorkItem workItem)
    {
        // Items with empty ranges leave Result null and are skipped.
        if (workItem.Result != null)
        {
            Parts.Add(workItem.Result);
        }
    }
}


internal sealed class GeosUnionCascadedWorker : IItemWorker<GeosUnionCascadedWorkItem>
{
    internal readonly GeoOpCheckModeBase geoOpCheckMode;
    public GeosUnionCascadedWorker(GeoOpCheckModeBase geoOpCheckMode)
    {
        this.geoOpCheckMode = geoOpCheckMode;
    }

    public void RunWorkItem(GeosUnionCascadedWorkItem entry)
    {
        // Empty ranges, which appear once earlier items have reached the array's end, produce no
        // result.
        if (entry.startIndex >= entry.stopIndex)
            return;

        // A single polygon needs no union and is converted directly.
        if (entry.stopIndex - entry.startIndex == 1)
        {
            entry.Result = GeosGeometryConverter.GetGeos(entry.polygons[entry.startIndex], geoOpCheckMode);
            return;
        }
        var parts = new List<DGeometry>(entry.stopIndex - entry.startIndex);
        for (int i = entry.startIndex; i < entry.stopIndex; i++)
        {
            parts.Add(entry.polygons[i]);
        }
        // The spatial reference and Z awareness come from the slice's first polygon. The temporary
        // collection is disposed after the union, and the union's own geometry is kept on the
        // item.
        using var geosParts = GeosGeometryConverter.GetGeos(new DGeometryCollection(parts.ToImmutableArray(), parts[0].SpatRef, parts[0].IsZAware), geoOpCheckMode);
        entry.Result = geosParts.UnaryUnion();
    }
}
