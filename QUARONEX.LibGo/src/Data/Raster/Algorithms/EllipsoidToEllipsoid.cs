using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Heights above the ellipsoid of an input spatial reference to heights above the ellipsoid of a target one.
/// </summary>
public sealed class EllipsoidToEllipsoid : IRecalculateHeight
{
  private readonly IReprojectionTransform? toInput;
  private readonly IReprojectionTransform? toTarget;
  private readonly string name;

  /// <param name="spatRefIn">The spatial reference of the positions.</param>
  public EllipsoidToEllipsoid(ISpatRef spatRefIn, ISpatRef spatRefInput, ISpatRef spatRefTarget)
  {
    toInput = spatRefIn.GetReprojectionTransformIfNeededAndPossible(spatRefInput);
    toTarget = spatRefInput.GetReprojectionTransformIfNeededAndPossible(spatRefTarget);
    name = spatRefInput.GetSpheroidName() + " -> " + spatRefTarget.GetSpheroidName();
  }

  public string Name => name;

  public double RecalculateHeight(DVector3 position)
  {
    // Only the horizontal position is taken into the input reference; its height stays the input height.
    var p = toInput?.Transform3D(new DVector3(position.X, position.Y, 0)) ?? position;
    p.Z = position.Z;
    return (toTarget?.Transform3D(p) ?? p).Z;
  }

  public void Dispose()
  {
    toInput?.Dispose();
    toTarget?.Dispose();
  }
}
