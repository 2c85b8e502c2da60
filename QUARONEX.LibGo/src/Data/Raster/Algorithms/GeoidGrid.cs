using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// A geoid undulation grid file (e.g. us_nga_egm96_15.tif or a .gtx) read for positions of one spatial reference.
/// </summary>
internal sealed class GeoidGrid : IDisposable
{
  private readonly DataRaster<float, SimpleBandData<float>> raster;
  private readonly BandPixels<float, SimpleBandData<float>> pixels;
  private readonly IReprojectionTransform? toGrid;

  public readonly string Name;

  public ISpatRef SpatRef => pixels.Info.SpatRef;

  public GeoidGrid(ISpatRef spatRefIn, string file)
  {
    raster = (DataRaster<float, SimpleBandData<float>>)RasterCreator.OpenRasterFromFile(
      file, false, NeverCreatePyramid.Instance, null, BandDataMode.Simple);
    pixels = raster[0].GetPixels();
    toGrid = spatRefIn.GetReprojectionTransformIfNeededAndPossible(SpatRef);
    Name = Path.GetFileNameWithoutExtension(file);
  }

  /// <summary>
  /// The position in the grid's spatial reference; the height changes by the ellipsoid difference to the grid's datum.
  /// </summary>
  public DVector3 ToGrid(DVector3 position)
    => toGrid?.Transform3D(position) ?? position;

  /// <summary>
  /// The undulation (geoid above the ellipsoid) at a position in the grid's spatial reference.
  /// </summary>
  public double GetUndulation(DVector3 gridPosition)
    => pixels.GetBilinear(pixels.Info.MapToDPixelX(gridPosition.X), pixels.Info.MapToDPixelY(gridPosition.Y));

  public void Dispose()
  {
    toGrid?.Dispose();
    pixels.Dispose();
    raster.Dispose();
  }
}
