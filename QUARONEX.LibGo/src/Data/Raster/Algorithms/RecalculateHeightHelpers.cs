using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Recalculates the heights of a raster with an <see cref="IRecalculateHeight"/>.
/// </summary>
public static class RecalculateHeightHelpers
{
  /// <summary>
  /// Writes a raster like source to targetFilePath (null: in memory) whose pixels hold the heights
  /// the algorithm gives at the pixel centres; no-data pixels stay no-data.
  /// </summary>
  public static DataRaster RecalculateHeight(ProcessInfo processInfo, DataRaster source, string targetFilePath, IRecalculateHeight algorithm, RasterCreationOptions creationOptions)
  {
    var target = RasterCreator.CreateRaster(targetFilePath, new RasterInformation(source), creationOptions);
    try
    {
      using (IProgressBar progress = processInfo.Pbc?.Create(algorithm.Name))
      using (RasterPixels input = source.GetPixels())
      using (RasterPixels output = target.GetPixels())
      {
        for (int y = 0; y < source.Height; y++)
        {
          for (int b = 0; b < source.BandCount; b++)
            for (int x = 0; x < source.Width; x++)
            {
              double val = input[b].GetDouble(x, y);
              output[b].SetDouble(x, y, source.HasNoDataVal && val.Equals(source.DoubleNoDataValue) ? val : algorithm.RecalculateHeight(new DVector3(source.PixelToMap(x, y), val)));
            }
          progress?.IncrementProgress(1.0 / source.Height);
          processInfo.ThrowIfCancellationRequested();
        }
      }
      return target;
    }
    catch
    {
      target.Discard();
      throw;
    }
  }
}
