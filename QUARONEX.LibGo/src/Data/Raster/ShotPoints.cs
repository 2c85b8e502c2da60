/*
 * Stores a shot-point line as a DLine of positions plus a parallel array of trace ids, where entry
 * i belongs to Path.Points[i]. Lookups rebuild ShotPoint values from both arrays. Transforming a
 * ShotPoints object produces a new line over the same trace-id array, and it returns this object
 * when no reprojection applies.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class ShotPoints
{
    /// <summary>
    /// Its order matches Path.Points, so an index addresses both arrays.
    /// </summary>
    readonly int[] traceIds;
    public ISpatRef? SpatialReference => this.Path.SpatRef;
    public DLine Path { get; }
    public Extent Extent => this.Path.Extent;
    public int ShotPointCount => this.traceIds.Length;

    public ShotPoints(ISpatRef? spatRef, ShotPoint[] shotPoints)
    {
        var dPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(shotPoints.Length);
        this.traceIds = new int[shotPoints.Length];

        for (int i = 0; i < dPoints.Length; i++)
        {
            dPoints[i] = shotPoints[i].Position;
            this.traceIds[i] = shotPoints[i].trace;
        }

        this.Path = new DLine(dPoints.MoveToImmutable(), spatRef);
    }

    ShotPoints(int[] traceIds, DLine path)
    {
        this.traceIds = traceIds;
        this.Path = path;
    }

    public ShotPoint GetShotPointByIdx(int idx)
    {
        var trace = this.traceIds[idx];
        var p = this.Path.Points[idx];
        return new ShotPoint(trace, p);
    }

    public ShotPoint GetShotPoint(int traceId, out int prevIdx, out int nextIdx)
    {
        return GetShotPoint(traceId, 0, out prevIdx, out nextIdx);
    }

    /// <summary>
    /// The second lookup starts from the index the first one returned. The result holds start, the
    /// stored points from mid1Idx to mid2Idx, and end; for example, mid1Idx 3 and mid2Idx 5 give
    /// five entries.
    /// </summary>
    public ShotPoint[] GetShotPoints(int startX, int endX, out int prevIdx, out int nextIdx)
    {
        int mid1Idx;
        var start = GetShotPoint(startX, 0, out prevIdx, out mid1Idx);
        int mid2Idx;
        var end = GetShotPoint(endX, mid1Idx, out mid2Idx, out nextIdx);

        var ret = new ShotPoint[2 + (mid2Idx - mid1Idx) + 1];
        ret[0] = start;
        ret[ret.Length - 1] = end;

        var rIdx = 1;
        for (; mid1Idx <= mid2Idx; mid1Idx++)
        {
            ret[rIdx++] = GetShotPointByIdx(mid1Idx);
        }
        return ret;
    }

    /// <summary>
    /// The new object shares this object's trace-id array. That array is readonly and never changed
    /// here.
    /// </summary>
    public ShotPoints CreateTransformed(ICoordTransform transform)
    {
        var newPath = this.Path.CreateTransformedLine(transform);
        return new ShotPoints(traceIds, newPath);
    }

    public ShotPoints GetTransformed(ISpatRef targetSpatRef)
    {
        // Gleiches KBS?
        if (SpatRefHelpers.IsEqualOrCannotTransform(this.SpatialReference, targetSpatRef))
            return this;

        var transform = SpatRefHelpers.GetReprojectionTransform(this.SpatialReference, targetSpatRef);
        return CreateTransformed(transform);
    }
}
