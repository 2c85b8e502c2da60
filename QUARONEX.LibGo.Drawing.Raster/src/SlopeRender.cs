/*
 * Colors one band by its slope. For each pixel that is neither no-data nor background,
 * NormalComputer gives a surface normal. The length of its horizontal part divided by Z, times
 * -100, is looked up in the class break colors, and the alpha is scaled by alphaFac. Other pixels
 * get the pre-scaled no-data color. Unlike the block-based renderers, it reads the band through
 * GetPixels and loops over the extent directly.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Drawing.Raster;

public sealed class SlopeRender<TPixelType, TBandData>(DataRaster<TPixelType, TBandData> raster,
   IndexExtent fullIndexExtent, int bandIdx, ClassBreakColors classBreakColors, double alphaFac,
   double backgroundValue, double backgroundTolerance, ColorValue noDataColor) :
   BaseRasterRender(raster)
   where TPixelType : unmanaged, IBinaryNumber<TPixelType>
   where TBandData : struct, IBandData<TPixelType>
{
   /// <inheritdoc />
   public override bool SupportsMultiThreading => true;

   private readonly DataRaster<TPixelType, TBandData> raster = raster;
   private readonly int bandIdx = bandIdx;

   private readonly ClassBreakColors classBreakColors = classBreakColors;
   private readonly double alphaFac = alphaFac;
   private readonly double backgroundValue = backgroundValue;
   private readonly double backgroundTolerance = backgroundTolerance;

   private readonly ColorValue noDataColorAdj = new ColorValue
   {
      Alpha = noDataColor.Alpha * alphaFac,
      Red = noDataColor.Red,
      Green = noDataColor.Green,
      Blue = noDataColor.Blue,
   };

   /// <summary>
   /// The no-data value is read from the raster, not from the band's info.
   /// </summary>
   private readonly double noData = raster.DoubleNoDataValue;

   /// <summary>
   /// The normal setup is built once for the band with factor 1.0, and each render pairs it with
   /// that render's pixel access.
   /// </summary>
   private readonly NormalComputerInfo normalComputerInfo = new NormalComputerInfo(raster[bandIdx], 1.0);

   /// <inheritdoc />
   protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent, out bool hasTransparentPixels)
   {
      hasTransparentPixels = false;
      ColorValue color;
      using var bandPixels = raster[bandIdx].GetPixels();
      NormalComputer<TPixelType, TBandData> normalComputer =
         new NormalComputer<TPixelType, TBandData>(bandPixels, normalComputerInfo);

      for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
      {
         for (int x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
         {
            double val = bandPixels.GetDouble(x, y);

            // A pixel is colored by slope only when it is not no-data and lies farther than the
            // tolerance from the background value.
            if (val != noData && Math.Abs(val - backgroundValue) > backgroundTolerance)
            {
               var normalV = normalComputer.GetNormal(x, y, 1);
               // For example, a normal (0.6, 0, -0.8) gives 0.6 / -0.8 × -100 = 75.
               double slope = normalV.getVec2().Length() / normalV.Z * -100.0;
               ARGB colorTmp = classBreakColors.GetColor(slope);
               // Class break alpha is multiplied by alphaFac, while the color channels are copied
               // unchanged.
               color.Alpha = alphaFac * colorTmp.Alpha;
               color.Red = colorTmp.Red;
               color.Green = colorTmp.Green;
               color.Blue = colorTmp.Blue;
            }
            else
            {
               color = noDataColorAdj;
            }

            // ToARGB sets hasTransparentPixels for the caller.
            span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y, 
               color.ToARGB(ref hasTransparentPixels));
         }
      }
   }
}
