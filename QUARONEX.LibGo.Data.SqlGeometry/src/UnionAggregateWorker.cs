using QUARONEX.LibGo.Data.SqlGeometry.Helpers;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using Microsoft.SqlServer.Types;

namespace QUARONEX.LibGo.Data.SqlGeometry;

internal sealed class UnionAggregateWorker(GeoOpCheckModeBase geoOpCheckMode) : IItemWorker<UnionAggregateWorkItem>
{
    internal readonly GeoOpCheckModeBase geoOpCheckMode = geoOpCheckMode;
    /// <summary>
    /// Note, the entire geo list has beem preloaded in to the geometries collection
    /// as this is what Sql Server Types geometry union agregate accpets as a param.
    /// As such, all that we need to do is slice it up by the start and count.
    /// </summary>
    public void RunWorkItem(UnionAggregateWorkItem entry)
    {
        // An empty or inverted slice leaves Result untouched rather than producing an empty union.
        if (entry.startIndex >= entry.stopIndex)
            return;

        GeometryUnionAggregate aggregator = new();
        aggregator.Init();

        // The stop index is exclusive, so slices can share boundary values without overlap.
        for (int i = entry.startIndex; i < entry.stopIndex; i++)
        {
            var g = entry.geometries[i].ToSqlGeometry(geoOpCheckMode);
            aggregator.Accumulate(g);
        }
        // Result holds only this slice's union; combining slices is left to the caller.
        entry.Result = aggregator.Terminate();
    }
}
