/*
 * Renders up to three bands, plus an optional alpha band, through per-band transfer functions into
 * an ARGB bitmap. The constructor resolves each mapped channel's no-data value and transfer
 * function once into ChannelStretch objects. renderToBitMap then walks the requested extent block
 * by block and reads each mapped channel's raw value. It asks each ChannelStretch whether that
 * value holds data, then either stretches every channel to the 0..255 range or writes the dimmed
 * no-data colour. AlphaChannel exists exactly when useAlphaChannel is true, because both use the
 * same test, so the null-forgiving uses in the loop depend on the two staying in step.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Drawing.Raster;

/// <summary>
/// Each output channel has its own band, transfer function and no-data value; a pixel counts as
/// data if any channel holds data.
/// </summary>
public sealed class PixelValueRenderCustomStretch<TPixelType, TBandData>(
   DataRaster<TPixelType, TBandData> raster,
   int[] bandMapping,
   RasterTransferFunctions stretchFunctions,
   double alphaFac,
   double backgroundValue,
   double backgroundTolerance,
   ColorValue noDataColor) :
   BaseRasterRender(raster)
   where TPixelType : unmanaged, IBinaryNumber<TPixelType>
   where TBandData : struct, IBandData<TPixelType>
{
   /// <inheritdoc />
   public override bool SupportsMultiThreading => true;

   private readonly RasterBandMapping bandMapping = new(bandMapping, trimEnd: false);
   /// <summary>
   /// A fourth entry of -1 means there is no alpha band. This test must match the one that builds
   /// AlphaChannel, because the render loop dereferences AlphaChannel whenever this flag is true.
   /// </summary>
   private readonly bool useAlphaChannel = bandMapping.Length > 3 && bandMapping[3] != -1;

   private readonly RasterTransferFunctions stretchFunctions = stretchFunctions;
   private readonly double alphaFac = alphaFac;
   private readonly double backgroundValue = backgroundValue;
   private readonly double backgroundTolerance = backgroundTolerance;
   private readonly ColorValue noDataColor = noDataColor;
   private readonly DataRaster<TPixelType, TBandData> raster = raster;

   /// <summary>
   /// Built once so every no-data pixel reuses the same colour; only alpha is scaled by the factor,
   /// and red, green and blue stay as given.
   /// </summary>
   private readonly ColorValue noDataColorAdj = new ColorValue
   {
      Alpha = noDataColor.Alpha * alphaFac,
      Red = noDataColor.Red,
      Green = noDataColor.Green,
      Blue = noDataColor.Blue,
   };

   /// <summary>
   /// Transfer functions are looked up by the mapped raster band number, not by channel position,
   /// so Transfers needs an entry for each band the mapping names; e.g. a mapping of 4, 3, 2 uses
   /// Transfers[4] for red.
   /// </summary>
   private readonly ChannelStretch RedChannel = new(
      noDataValue: raster[bandMapping[0]].Info.DoubleNoDataValue,
      stretch: stretchFunctions.Transfers[bandMapping[0]],
      backgroundValue,
      backgroundTolerance);

   private readonly ChannelStretch GreenChannel = new(
      noDataValue: raster[bandMapping[1]].Info.DoubleNoDataValue,
      stretch: stretchFunctions.Transfers[bandMapping[1]],
      backgroundValue,
      backgroundTolerance);

   private readonly ChannelStretch BlueChannel = new(
      noDataValue: raster[bandMapping[2]].Info.DoubleNoDataValue,
      stretch: stretchFunctions.Transfers[bandMapping[2]],
      backgroundValue,
      backgroundTolerance);

   private readonly ChannelStretch? AlphaChannel = bandMapping.Length > 3 && bandMapping[3] != -1
      ? new(
         noDataValue: raster[bandMapping[3]].Info.DoubleNoDataValue,
         stretch: stretchFunctions.Transfers[bandMapping[3]],
         backgroundValue,
         backgroundTolerance)
      : null;

   /// <inheritdoc />
   protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent, 
      out bool hasTransparentPixels)
   {
      hasTransparentPixels = false;
      // One colour value is reused for every pixel; all four channels are assigned before each
      // write, so nothing carries over from the previous pixel.
      ColorValue color = default;
      bool hasData;
      foreach ((Index2 blockBase, IndexExtent calcExt)
               in raster.GetRelevantBlocks(in indexExtent, SplitBlockMode.WholeBlocks).EnumerateParts())
      {
         using MappedRasterBlockPixels<TPixelType> pixels =
            raster.GetSourceBlockPixels(bandMapping, blockBase);

         // The mapped block pixels are indexed by output channel, in red, green, blue, alpha
         // order.
         BlockPixels<TPixelType> redPixels = pixels[0];
         BlockPixels<TPixelType> greenPixels = pixels[1];
         BlockPixels<TPixelType> bluePixels = pixels[2];
         BlockPixels<TPixelType>? alphaPixels = useAlphaChannel ? pixels[3] : null;

         for (int y = calcExt.Start.Y; y <= calcExt.End.Y; y++)
         {
            for (int x = calcExt.Start.X; x <= calcExt.End.X; x++)
            {
               hasData = false;

               // color.Red first holds the raw band value, which IsValueSet checks and the
               // transfer function later converts in place.
               color.Red = redPixels.GetDoubleUnsafe(x, y);
               // The checks are ORed, so a pixel turns into the no-data colour only when all
               // mapped channels are no-data or background.
               hasData |= RedChannel.IsValueSet(in color.Red);

               color.Green = greenPixels.GetDoubleUnsafe(x, y);
               hasData |= GreenChannel.IsValueSet(in color.Green);

               color.Blue = bluePixels.GetDoubleUnsafe(x, y);
               hasData |= BlueChannel.IsValueSet(in color.Blue);

               if (alphaPixels != null)
               {
                  color.Alpha = alphaPixels.GetDoubleUnsafe(x, y);
                  hasData |= AlphaChannel!.IsValueSet(in color.Alpha);
               }
               else
               {
                  // Without an alpha band the pixel is opaque, scaled only by the alpha factor.
                  color.Alpha = alphaFac * 255.0;
               }

               // Once any channel holds data, every channel is stretched, so a channel that is
               // no-data on its own still goes through its transfer function.
               if (hasData)
               {
                  // Transfer results are scaled by 255, so the transfer functions are taken to
                  // return 0..1.
                  color.Red = 255.0 * RedChannel.stretch.Transfer(color.Red);
                  color.Green = 255.0 * GreenChannel.stretch.Transfer(color.Green);
                  color.Blue = 255.0 * BlueChannel.stretch.Transfer(color.Blue);
                  // Without an alpha band, Alpha keeps the alphaFac · 255 set above; e.g. a factor
                  // of 0.5 gives 127.5 before conversion.
                  if (useAlphaChannel)
                  {
                     color.Alpha = alphaFac * 255.0 * AlphaChannel!.stretch.Transfer(color.Alpha);
                  }
               }
               else
               {
                  // Assigning the whole struct also discards the raw values read into it.
                  color = noDataColorAdj;
               }

               span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y,
                  color.ToARGB(ref hasTransparentPixels));
            }
         }
      }
   }


   /// <summary>
   /// Holds one channel's transfer function together with the values that mark that channel as
   /// empty.
   /// </summary>
   private sealed class ChannelStretch
   {
      /// <summary>
      /// Kept public so the render loop can apply it directly once IsValueSet has decided that the
      /// pixel holds data.
      /// </summary>
      public readonly BandTransferFunction stretch;
      private readonly double noDataValue;

      private readonly double backgroundValue;

      private readonly double backgroundTolerance;

      public ChannelStretch(
         double noDataValue,
         BandTransferFunction stretch,
         double backgroundValue,
         double backgroundTolerance
      )
      {
         this.stretch = stretch;
         this.noDataValue = noDataValue;
         this.backgroundValue = backgroundValue;
         this.backgroundTolerance = backgroundTolerance;
      }

      public bool IsValueSet(in double val)
      {
         // Exact equality is used for no-data; background uses a strict tolerance, so a value
         // exactly at the tolerance edge is still treated as background.
         return val != noDataValue
                && Math.Abs(val - backgroundValue) > backgroundTolerance;
      }
   }
}
