/*
 * Renders three mapped bands as red, green and blue, plus an optional fourth band as alpha. The
 * constructor works out a per-channel offset and multiplier once and passes them, with gamma and
 * the no-data and background settings, to a PixelValueTransfer that colors each pixel. With no
 * stretch, values are scaled by 1/255 and gamma is forced to 1. With area-of-view statistics, and
 * any stretch except FixedUserFunction, approximate statistics over fullIndexExtent are used.
 * Otherwise the statistics come from the raster levels, and standard deviation stretches use
 * statistics adjusted for the background. renderToBitMap reads the mapped blocks and hands each
 * pixel's four values to that transfer.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Drawing.Raster;

public sealed class PixelValueRender<TPixelType, TBandData> :
   BaseRasterRender
   where TPixelType : unmanaged, IBinaryNumber<TPixelType>
   where TBandData : struct, IBandData<TPixelType>
{
   /// <inheritdoc />
   public override bool SupportsMultiThreading => true;

   private readonly RasterBandMapping bandMapping;
   private readonly bool useAlphaChannel;

   private readonly DataRaster<TPixelType, TBandData> raster;

   private readonly PixelValueTransfer pixelValueTransfer;

   public PixelValueRender(
      DataRaster<TPixelType, TBandData> raster,
      IndexExtent fullIndexExtent,
      int[] bandMapping,
      ManagedRasterLevels rasterLevels,
      StretchType stretchType,
      double stdDevFactor,
      double gamma,
      StretchStatsType stretchStatsType,
      AdjustedStatsHelper adjustedStatsHelper,
      double alphaFac,
      double backgroundValue,
      double backgroundTolerance,
      ColorValue noDataColor) :
      base(raster)
   {
      // Alpha comes from a band only when a fourth mapping entry exists and is not -1; for example
      // {0,1,2} and {0,1,2,-1} give false, and {0,1,2,3} gives true.
      useAlphaChannel = bandMapping.Length > 3 && bandMapping[3] != -1;
      // trimEnd false keeps every mapping entry, so pixels[3] in renderToBitMap lines up with the
      // fourth entry.
      this.bandMapping = new RasterBandMapping(bandMapping, trimEnd: false);
      this.raster = raster;

      // These arrays hold, for output channels 0 to 2, the offset, the multiplier and the no-data
      // value given to PixelValueTransfer.
      double[] weightedMin = new double[3];
      double[] weightedMul = new double[3];
      double[] noDataTmp = new double[3];

      // Without a stretch, offset 0 and multiplier 1/255 give 255 → 1.0.
      if (stretchType == StretchType.None)
      {
         gamma = 1.0;
         for (int i = 0; i < 3; i++)
         {
            noDataTmp[i] = raster[bandMapping[i]].Info.DoubleNoDataValue;
            weightedMin[i] = 0.0;
            weightedMul[i] = 1.0 / 255.0;
         }
      }
      else if (stretchStatsType == StretchStatsType.AreaOfView && stretchType != StretchType.FixedUserFunction)
      {
         for (int i = 0; i < 3; i++)
         {
            // The statistics are forced fresh and limited to fullIndexExtent, without a histogram,
            // using approximate mode.
            BandStats stats = raster[bandMapping[i]].ComputeStatistics(ProcessInfo.NoDialog, forceComputation: true,
               fullIndexExtent, withHist: false, GetStatsMode.Approx);
            noDataTmp[i] = raster[bandMapping[i]].Info.DoubleNoDataValue;
            if (stretchType == StretchType.StandardDeviation)
            {
               // A standard deviation stretch clips to mean ± stdDevFactor·stdDev, kept inside the actual min
               // and max; e.g. mean 100, stdDev 20, factor 2, min 50 gives 60..140.
               double statsMin = Math.Max(stats.mean - stdDevFactor * stats.stdDev, stats.min);
               double statsMax = Math.Min(stats.mean + stdDevFactor * stats.stdDev, stats.max);

               weightedMin[i] = statsMin;
               // For the range 60..140 the multiplier is 1/80 = 0.0125.
               weightedMul[i] = 1.0 / (statsMax - statsMin);

               // When the clipped limits are equal, the 1/80-style multiplier would be infinite,
               // so the channel falls back to the unstretched scaling.
               if (statsMax == statsMin)
               {
                  weightedMin[i] = 0;
                  weightedMul[i] = 1.0 / 255.0;
               }
            }
            else
            {
               weightedMin[i] = stats.min;
               // For example, min 50 and max 250 give offset 50 and multiplier 1/200 = 0.005.
               weightedMul[i] = 1.0 / (stats.max - stats.min);

               // A band with max equal to min would make this multiplier infinite, so it falls
               // back to the unstretched 1/255 scaling.
               if (stats.max == stats.min)
               {
                  weightedMin[i] = 0;
                  weightedMul[i] = 1.0 / 255.0;
               }
            }
         }
      }
      else
      {
         using IDisposable _ =
            ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoStrings.Computing_Band_Statistics);
         // This branch also covers FixedUserFunction and whole-raster statistics, and it reports
         // progress through the processInfo created above.
         for (int i = 0; i < 3; i++)
         {
            noDataTmp[i] = raster[bandMapping[i]].Info.DoubleNoDataValue;
            if (stretchType == StretchType.StandardDeviation)
            {
               // Whole-raster standard deviation stretches use statistics adjusted for the background
               // value and tolerance, taken from the raster levels.
               BandStats stats = adjustedStatsHelper.GetAdjustedStats(processInfo, backgroundValue,
                  backgroundTolerance, rasterLevels, bandMapping[i]);

               double statsMin = Math.Max(stats.mean - stdDevFactor * stats.stdDev, stats.min);
               double statsMax = Math.Min(stats.mean + stdDevFactor * stats.stdDev, stats.max);

               weightedMin[i] = statsMin;
               weightedMul[i] = 1.0 / (statsMax - statsMin);

               if (statsMax == statsMin)
               {
                  weightedMin[i] = 0;
                  weightedMul[i] = 1.0 / 255.0;
               }
            }
            else
            {
               // A min/max stretch here uses approximate statistics of the full raster level
               // without any background adjustment.
               BandStats stats = rasterLevels.GetFullRaster()[bandMapping[i]]
                  .ComputeStats(processInfo, GetStatsMode.Approx);

               weightedMin[i] = stats.min;
               weightedMul[i] = 1.0 / (stats.max - stats.min);

               if (stats.max == stats.min)
               {
                  weightedMin[i] = 0;
                  weightedMul[i] = 1.0 / 255.0;
               }
            }
         }
      }

      // gamma has been reset to 1 when stretchType is None; otherwise it passes through unchanged.
      pixelValueTransfer = new PixelValueTransfer(weightedMin, weightedMul, noDataTmp, bandMapping, gamma, alphaFac,
         backgroundValue, backgroundTolerance, noDataColor);
   }

   /// <inheritdoc />
   protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent,
      out bool hasTransparentPixels)
   {
      hasTransparentPixels = false;
      ColorValue color;
      double red, green, blue, alpha;
      foreach ((Index2 blockBase, IndexExtent calcExt) 
               in raster.GetRelevantBlocks(in indexExtent, SplitBlockMode.WholeBlocks).EnumerateParts())
      {   
         using MappedRasterBlockPixels<TPixelType> pixels = 
            raster.GetSourceBlockPixels(bandMapping, blockBase);
         
         // The block pixels are indexed by position in the band mapping, not by raster band
         // number.
         BlockPixels<TPixelType> redPixels = pixels[0];
         BlockPixels<TPixelType> greenPixels = pixels[1];
         BlockPixels<TPixelType> bluePixels = pixels[2];
         BlockPixels<TPixelType>? alphaPixels = useAlphaChannel ? pixels[3] : null;
         
         for (int y = calcExt.Start.Y; y <= calcExt.End.Y; y++)
         {
            for (int x = calcExt.Start.X; x <= calcExt.End.X; x++)
            {
               red = redPixels.GetDoubleUnsafe(x, y);
               green = greenPixels.GetDoubleUnsafe(x, y);
               blue = bluePixels.GetDoubleUnsafe(x, y);
               if (alphaPixels != null)
               {
                  alpha = alphaPixels.GetDoubleUnsafe(x, y);
               }
               else
               {
                  // Without an alpha band, every pixel passes the constant 255 as its alpha input.
                  alpha = 255.0;
               }
               color = pixelValueTransfer.Transfer(red, green, blue, alpha);
               span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y, 
                  color.ToARGB(ref hasTransparentPixels));
            }
         }
      }
   }
}
