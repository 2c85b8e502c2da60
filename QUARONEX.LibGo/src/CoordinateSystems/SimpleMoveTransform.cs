/*
 * Wraps a fixed two-dimensional offset, dif, as an ICoordTransform that has no target spatial
 * reference and no faster approximation. Create returns null instead of an instance when both
 * components are zero, so callers must handle a null transform. The factory members for other
 * threads, matching and approximation all return this same instance, and CreateFastApproxTransform
 * reports mustBeUsed false with no points.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems;

public sealed partial class SimpleMoveTransform : ICoordTransform
{
    private readonly DVector2 dif;

    public static SimpleMoveTransform Create(DVector2 dif)
    {
        if (dif.X == 0 && dif.Y == 0)
            return null;
        return new SimpleMoveTransform(dif);
    }

    private SimpleMoveTransform(DVector2 dif)
    {
        this.dif = dif;
    }

    public bool SetSpatRef => false;

    #region ICoordTransformBase Members

    public ISpatRef TargetSpatRef => null;

    public void Dispose()
    {
    }

    public IEnumerable<ICoordTransform> GetSingleTransforms()
    {
        yield return this;
    }

    public bool CanCreateFasterApproxTransform => false;

    public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
    {
        mustBeUsed = false;
        toPoints = null;
        return this;
    }

    public ICoordTransform CreateVersionForOtherThread()
    {
        return this;
    }

    public ICoordTransform CreateMatching(Extent extent, Indices.Index2 size, ISpatRef spatRef)
    {
        return this;
    }

    #endregion
}
