/*
 * Does the same range-split union as the GEOS workers, but with OGR geometries. Each work item
 * collects its slice into a multipolygon and calls UnionCascaded. The accumulating worker then
 * merges each non-null result into one shared final multipolygon through a helper.
 */
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using OgrGeometry = OSGeo.OGR.Geometry;
namespace QUARONEX.LibGo.Data.GDAL.Vector;

internal sealed class UnionCascadedWorkItem
{
    internal readonly DSinglePolygon[] polygons;
    internal readonly int startIndex;
    internal readonly int stopIndex;
    internal OgrGeometry Result = null;
    public UnionCascadedWorkItem(int numWorkItems, DSinglePolygon[] polygons, ref int start)
    {
        this.polygons = polygons;
        this.startIndex = start;
        // Ranges are sized the same way, so 10 polygons over 3 items gives 0–4, 4–8 and 8–10, with
        // start advanced each time.
        this.stopIndex = Math.Min(startIndex + 1 + polygons.Length / numWorkItems, polygons.Length);
        start = stopIndex;
    }
}


internal sealed class AccumulateResultsWorker : IItemWorker<UnionCascadedWorkItem>
{
    public OgrGeometry FinalAggregate;
    public AccumulateResultsWorker(OgrGeometry finalAggregate)
    {
        FinalAggregate = finalAggregate;
    }
    public void RunWorkItem(UnionCascadedWorkItem workItem)
    {
        if (workItem.Result != null)
        {
            // Merges this item's unioned geometry into the shared FinalAggregate.
            GDALGeometryOperator.AddSingleOrMultiPolygonToMultiPolygonAndDispose(FinalAggregate, workItem.Result);
        }
    }
}


internal sealed class UnionCascadedWorker : IItemWorker<UnionCascadedWorkItem>
{

    public void RunWorkItem(UnionCascadedWorkItem entry)
    {
        // An empty range leaves Result null, so the accumulator skips it.
        if (entry.startIndex >= entry.stopIndex)
            return;

        if (entry.stopIndex - entry.startIndex == 1)
        {
            entry.Result = GDALGeometryConverter.GetGDALSinglePolygon(entry.polygons[entry.startIndex]);
            return;
        }
        // Z awareness is taken from polygons[0], the array's first polygon, not the slice's. The
        // aggregate is disposed after UnionCascaded has produced its separate result.
        using var aggregate = new OgrGeometry(GDALFeatureTableHelpers.GetGeometryType(GeometryType.MultiPolygon, entry.polygons[0].IsZAware, false));
        for (int i = entry.startIndex; i < entry.stopIndex; i++)
        {
            DSinglePolygon poly = entry.polygons[i];
            // Each converted polygon is handed straight to the aggregate rather than kept here.
            aggregate.AddGeometryDirectlyAndDispose(GDALGeometryConverter.GetGDALSinglePolygon(poly));
        }
        entry.Result = aggregate.UnionCascaded();
    }
}
