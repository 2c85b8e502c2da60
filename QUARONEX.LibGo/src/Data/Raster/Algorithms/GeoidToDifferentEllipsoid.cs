using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Heights above the geoid of a grid file to heights above the ellipsoid of a target spatial reference.
/// </summary>
public sealed class GeoidToDifferentEllipsoid : IRecalculateHeight
{
  private readonly GeoidGrid geoid;
  private readonly IReprojectionTransform? toTarget;
  private readonly string targetName;

  public GeoidToDifferentEllipsoid(ISpatRef spatRefIn, string geoidFile, ISpatRef spatRefTarget)
  {
    geoid = new GeoidGrid(spatRefIn, geoidFile);
    toTarget = geoid.SpatRef.GetReprojectionTransformIfNeededAndPossible(spatRefTarget);
    targetName = spatRefTarget.GetSpheroidName();
  }

  public string Name => geoid.Name + " -> " + targetName;

  public double RecalculateHeight(DVector3 position)
  {
    var p = geoid.ToGrid(position);
    p.Z += geoid.GetUndulation(p);
    return (toTarget?.Transform3D(p) ?? p).Z;
  }

  public void Dispose()
  {
    toTarget?.Dispose();
    geoid.Dispose();
  }
}
