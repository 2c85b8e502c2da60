/*
 * Colors one band by looking up each pixel value in a unique-value color table. Alpha is scaled by
 * alphaFac and rounded to a byte. Any value without an entry gets the no-data color, whose alpha
 * is scaled the same way once at construction. Rendering walks the blocks that cover the extent
 * and writes ARGB values directly, tracking transparency itself.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Drawing.Raster;

public sealed class UniqueValueRender<TPixelType, TBandData>(
   DataRaster<TPixelType, TBandData> raster,
   IndexExtent fullIndexExtent,
   int bandIdx,
   UniqueValueColors uniqueValueColors,
   double alphaFac,
   double backgroundValue,
   double backgroundTolerance,
   ARGB noDataColor) :
   BaseRasterRender(raster)
   where TPixelType : unmanaged, IBinaryNumber<TPixelType>
   where TBandData : struct, IBandData<TPixelType>
{
   /// <inheritdoc />
   public override bool SupportsMultiThreading => true;

   private readonly DataRaster<TPixelType, TBandData> raster = raster;
   private readonly int bandIdx = bandIdx;

   private readonly UniqueValueColors uniqueValueColors = uniqueValueColors;
   private readonly double alphaFac = alphaFac;
   private readonly double backgroundValue = backgroundValue;
   private readonly double backgroundTolerance = backgroundTolerance;

   /// <summary>
   /// Adding 0.5 before the byte cast rounds half up; for example 255 × 0.5 + 0.5 = 128.0 gives
   /// 128.
   /// </summary>
   private readonly ARGB noDataColorAdj = noDataColor with
   {
      Alpha = (byte)(noDataColor.Alpha * alphaFac + 0.5)
   };

   private readonly double noData = raster.DoubleNoDataValue;

   /// <inheritdoc />
   protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent, out bool hasTransparentPixels)
   {
      hasTransparentPixels = false;

      double val;
      ARGB color;
      foreach ((Index2 blockBase, IndexExtent calcExt) in raster[bandIdx]
                  .GetRelevantBlocks(in indexExtent, SplitBlockMode.WholeBlocks).EnumerateParts())
      {
         using BlockPixels<TPixelType> pixels = raster[bandIdx].GetBlockPixels(blockBase);

         for (int y = calcExt.Start.Y; y <= calcExt.End.Y; y++)
         {
            for (int x = calcExt.Start.X; x <= calcExt.End.X; x++)
            {
               val = pixels.GetDoubleUnsafe(x, y);
               // A value that TryGetColor does not find takes the no-data color, and no separate
               // no-data or background test is made here.
               if (uniqueValueColors.TryGetColor(val, out color))
               {
                  color.Alpha = (byte)(alphaFac * color.Alpha + 0.5);
               }
               else
               {
                  color = noDataColorAdj;
               }

               // The color is written as ARGB without ToARGB, so the transparency flag is set here
               // for any alpha below 255.
               hasTransparentPixels = (hasTransparentPixels || color.Alpha != 255);

               span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y, 
                  color);
            }
         }
      }
   }
}
