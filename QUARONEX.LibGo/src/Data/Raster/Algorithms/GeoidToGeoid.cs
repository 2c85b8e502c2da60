using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Heights above the geoid of one grid file to heights above the geoid of another.
/// </summary>
public sealed class GeoidToGeoid : IRecalculateHeight
{
  private readonly GeoidGrid input;
  private readonly GeoidGrid target;

  public GeoidToGeoid(ISpatRef spatRefIn, string inputGeoidFile, string targetGeoidFile)
  {
    input = new GeoidGrid(spatRefIn, inputGeoidFile);
    target = new GeoidGrid(spatRefIn, targetGeoidFile);
  }

  public string Name => input.Name + " -> " + target.Name;

  public double RecalculateHeight(DVector3 position)
  {
    // The ellipsoid height over the input grid's datum, taken back to the datum of the positions.
    var pIn = input.ToGrid(position);
    double ellipsoidHeight = position.Z + input.GetUndulation(pIn) - (pIn.Z - position.Z);
    var p = target.ToGrid(new DVector3(position.X, position.Y, ellipsoidHeight));
    return p.Z - target.GetUndulation(p);
  }

  public void Dispose()
  {
    input.Dispose();
    target.Dispose();
  }
}
