/*
 * Renders one raster band as colors. Each pixel value goes through the band's own transfer
 * function and then a color ramp, and the ramp's alpha is scaled by alphaFac. Pixels equal to the
 * band's no-data value, or within backgroundTolerance of backgroundValue, get one fixed no-data
 * color instead. Rendering walks the blocks that cover the requested extent and writes each pixel
 * at its offset from the extent's start.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Raster;

public sealed class ColorRampRenderCustomStretch<TPixelType, TBandData>(
   DataRaster<TPixelType, TBandData> raster,
   int band,
   RasterTransferFunctions stretchFunctions,
   ColorRamp colorRamp,
   double alphaFac,
   double backgroundValue,
   double backgroundTolerance,
   ColorValue noDataColor
) :
   BaseRasterRender(raster)
   where TPixelType : unmanaged, IBinaryNumber<TPixelType>
   where TBandData : struct, IBandData<TPixelType>
{
   /// <inheritdoc />
   public override bool SupportsMultiThreading => true;

   /// <inheritdoc />
   public override ColorValue GetColor(double val)
   {
      // GetColor applies only the stretch and the ramp lookup, so unlike renderToBitMap it skips
      // the alphaFac scaling and the no-data and background test.
      val = stretchFunction.Transfer(val);

      return colorRamp.getColorUnsafe(val);
   }

   /// <inheritdoc />
   public override MinMax? GetUsedMinMax()
   {
      // The used range runs from the X of the first transfer point to the X of the last one, so
      // the transfer needs at least one point.
      return new MinMax(stretchFunction.points[0].X, stretchFunction.points[^1].X);
   }

   private readonly DataRaster<TPixelType, TBandData> raster = raster;

   private readonly int bandIdx = band;

   private readonly Band<TPixelType, TBandData> rasterBand = raster[band];
   /// <summary>
   /// Only the transfer of the chosen band is kept, indexed by the same band number as rasterBand.
   /// </summary>
   private readonly BandTransferFunction stretchFunction = stretchFunctions.Transfers[band];

   private readonly double noDataValue = raster[band].Info.DoubleNoDataValue;
   private readonly double backgroundValue = backgroundValue;
   private readonly double backgroundTolerance = backgroundTolerance;
   private readonly double alphaFac = alphaFac;

   /// <summary>
   /// The no-data alpha is scaled by alphaFac once here, so the per-pixel no-data path is a plain
   /// copy.
   /// </summary>
   private readonly ColorValue noDataColorAdj = new ColorValue
   {
      Alpha = noDataColor.Alpha * alphaFac,
      Red = noDataColor.Red,
      Green = noDataColor.Green,
      Blue = noDataColor.Blue,
   };

   private readonly ColorRamp colorRamp = colorRamp;

   /// <inheritdoc />
   protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent,
      out bool hasTransparentPixels)
   {
      hasTransparentPixels = false;
      ColorValue color = default;
      double val;

      // Each part pairs a block's base index with calcExt, the pixels of that block inside the
      // requested extent, given in raster coordinates.
      foreach ((Index2 blockBase, IndexExtent calcExt) in raster[bandIdx]
                  .GetRelevantBlocks(in indexExtent, SplitBlockMode.WholeBlocks).EnumerateParts())
      {
         using BlockPixels<TPixelType> pixels = rasterBand.GetBlockPixels(blockBase);

         for (int y = calcExt.Start.Y; y <= calcExt.End.Y; y++)
         {
            for (int x = calcExt.Start.X; x <= calcExt.End.X; x++)
            {
               val = pixels.GetDoubleUnsafe(x, y);
               // For example, with background 0 and tolerance 0.5, a value of 0.3 takes the
               // no-data color and 0.6 goes through the ramp.
               if (val == noDataValue || Math.Abs(val - backgroundValue) <= backgroundTolerance)
               {
                  color = noDataColorAdj;
               }
               else
               {
                  val = stretchFunction.Transfer(val);
                  color = colorRamp.getColorUnsafe(val);
                  // The alpha is scaled after the ramp lookup, so the ramp's own transparency and
                  // alphaFac multiply.
                  color.Alpha *= alphaFac;
               }

               // Subtracting the extent start turns raster coordinates into span coordinates, and
               // ToARGB sets hasTransparentPixels for the caller.
               span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y, 
                  color.ToARGB(ref hasTransparentPixels));
            }
         }
      }
   }
}
