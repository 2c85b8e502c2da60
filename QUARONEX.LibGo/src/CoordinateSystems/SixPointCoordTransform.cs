/*
 * Maps points through a second-order polynomial with six coefficients for each output axis, as an
 * ICoordTransform with no spatial reference. Each input is shifted by a source offset, then the
 * polynomial is evaluated, then a target offset is added. Coefficients and offsets are fixed at
 * construction. For that reason the same instance is returned for thread versions, approximations
 * and matching transforms.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems;

public sealed partial class SixPointCoordTransform : ICoordTransform
{
    private readonly DVector2 fromOffset;
    private readonly DVector2 toOffset;

    /// <summary>
    /// The coefficient order for each axis is: constant, x, y, x*y, x squared, y squared.
    /// </summary>
    private readonly double xp0, xp1, xp2, xp3, xp4, xp5;
    private readonly double yp0, yp1, yp2, yp3, yp4, yp5;

    public bool SetSpatRef => false;
    public ISpatRef? TargetSpatRef => null;

    public SixPointCoordTransform(
        DVector2 fromOffset, DVector2 toOffset,
        double[] xp, double[] yp)
    {
        this.fromOffset = fromOffset;
        this.toOffset = toOffset;

        // Only the first six entries of each array are read, and a shorter array throws
        // IndexOutOfRangeException.
        xp0 = xp[0];
        xp1 = xp[1];
        xp2 = xp[2];
        xp3 = xp[3];
        xp4 = xp[4];
        xp5 = xp[5];

        yp0 = yp[0];
        yp1 = yp[1];
        yp2 = yp[2];
        yp3 = yp[3];
        yp4 = yp[4];
        yp5 = yp[5];
    }

    public void transform(
        double inX, double inY, out double outX, out double outY)
    {
        inX -= fromOffset.X;
        inY -= fromOffset.Y;

        // With xp = {0,1,0,0,0,0}, outX is toOffset.X plus the shifted input x, which is a pure
        // offset change.
        outX = toOffset.X +
               xp0 + xp1 * inX + xp2 * inY +
               xp3 * inX * inY +
               xp4 * inX * inX +
               xp5 * inY * inY;

        outY = toOffset.Y +
               yp0 + yp1 * inX + yp2 * inY +
               yp3 * inX * inY +
               yp4 * inX * inX +
               yp5 * inY * inY;
    }

    public bool TryTransform(DVector2 inVec, out DVector2 outVec)
    {
        outVec = Transform(inVec);
        return true;
    }

    public void Dispose() { }

    public IEnumerable<ICoordTransform> GetSingleTransforms()
    {
        yield return this;
    }

    public bool CanCreateFasterApproxTransform => false;

    public ICoordTransform CreateFastApproxTransform(
        DVector2[] fromPoints,
        out DVector2[]? toPoints,
        out bool mustBeUsed)
    {
        mustBeUsed = true;
        toPoints = null;
        return this;
    }

    public ICoordTransform CreateVersionForOtherThread()
    {
        return this;
    }

    public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef? spatRef)
    {
        return this;
    }
}
