using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Ellipsoid heights to heights above the geoid of a grid file.
/// </summary>
public sealed class EllipsoidToGeoid : IRecalculateHeight
{
  private readonly GeoidGrid geoid;

  public EllipsoidToGeoid(ISpatRef spatRefIn, string geoidFile)
  {
    geoid = new GeoidGrid(spatRefIn, geoidFile);
  }

  public string Name => geoid.Name;

  public double RecalculateHeight(DVector3 position)
  {
    var p = geoid.ToGrid(position);
    return p.Z - geoid.GetUndulation(p);
  }

  public void Dispose() => geoid.Dispose();
}
