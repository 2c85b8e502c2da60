/*
 * Rotates 2D points about a fixed center by an angle in degrees, as an ICoordTransform with no
 * spatial reference. The Angle setter caches the sine and cosine of the negated angle, and
 * Transform applies them. A new angle therefore takes effect on the next transform.
 * SetRotationPoint sets the angle from a point instead of a number.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.CoordinateSystems;

public sealed class RotationTransform : ICoordTransform
{
    private DVector2 center;
    private double sin;
    private double cos;
    private double angle;

    public double Angle
    {
        get => this.angle;
        set
        {
            this.angle = value;
            // Both cached values come from the negated angle. For an angle of 90, sin is -1 and
            // cos is 0, so a point one unit right of the center maps to one unit below it.
            this.sin = Math.Sin(GeometryHelpers.DegreeToRadian(-this.angle));
            this.cos = Math.Cos(GeometryHelpers.DegreeToRadian(-this.angle));
        }
    }

    public double SetRotationPoint(DVector2 rotationPoint)
    {
        // The angle becomes the azimuth of the offset from the center to the given point, read as
        // degrees by the setter.
        Angle = GeometryHelpers.GetAzimuth(rotationPoint - this.center);
        return Angle;
    }

    public RotationTransform(DVector2 center, double angle = 0.0)
    {
        this.center = center;
        Angle = angle;
    }

    public bool SetSpatRef => false;
    public ISpatRef? TargetSpatRef => null;

    public DVector2 Transform(DVector2 vec)
    {
        double x = vec.X - this.center.X;
        double y = vec.Y - this.center.Y;
        return new DVector2(
            this.center.X + x * this.cos - y * this.sin,
            this.center.Y + x * this.sin + y * this.cos);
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

    /// <summary>
    /// Returns the same mutable instance, so a later Angle change is seen by every holder.
    /// </summary>
    public ICoordTransform CreateVersionForOtherThread()
    {
        return this;
    }

    public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef? spatRef)
    {
        return this;
    }
}
