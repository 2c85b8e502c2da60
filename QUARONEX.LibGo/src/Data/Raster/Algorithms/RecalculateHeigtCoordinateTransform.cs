using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Adapts an <see cref="IRecalculateHeight"/> to <see cref="ICoordTransform3D"/>: X and Y stay, Z is recalculated.
/// The algorithm stays owned by the caller and is not disposed here.
/// </summary>
public sealed class RecalculateHeigtCoordinateTransform : ICoordTransform3D
{
  private readonly IRecalculateHeight algorithm;

  public bool SetSpatRef { get; }
  public ISpatRef TargetSpatRef { get; }

  public RecalculateHeigtCoordinateTransform(IRecalculateHeight algorithm, ISpatRef targetSpatRef, bool setSpatRef)
  {
    this.algorithm = algorithm;
    TargetSpatRef = targetSpatRef;
    SetSpatRef = setSpatRef;
  }

  public DVector3 Transform3D(DVector3 vec)
    => new DVector3(vec.X, vec.Y, algorithm.RecalculateHeight(vec));

  public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
  {
    outVec = Transform3D(inVec);
    return !double.IsNaN(outVec.Z);
  }

  public void Dispose()
  {
  }
}
