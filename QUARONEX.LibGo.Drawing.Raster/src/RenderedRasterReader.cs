/*
 * Exposes a BaseRasterRender's output as a read-only byte raster with three color bands and an
 * optional alpha band, in 512×512 blocks. A block read renders the block's extent straight into
 * the block buffer as interleaved ARGB pixels, so one render fills every band. The band setup maps
 * each band to a byte within the 4-byte pixel. When a no-data byte is given, visible pixels whose
 * color channels equal it are nudged to a neighbouring value. Writing throws, and there are no
 * statistics or pyramids.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Drawing.Raster;

public class RenderedRasterReader : RasterReaderWriter<byte>
{
   public const int BlockSizeX = 512;
   public const int BlockSizeY = 512;

   private readonly BaseRasterRender renderer;
   private readonly bool useAlphaChannel;
   private readonly bool useNoDataValue;
   private readonly byte noDataValue;
   private readonly byte replacementValue;
   private readonly bool disposeRenderer;

   public RenderedRasterReader(BaseRasterRender renderer, bool useAlphaChannel,
      byte? noDataValue, bool disposeRenderer)
   {
      this.renderer = renderer;
      this.useAlphaChannel = useAlphaChannel;
      if (noDataValue != null)
      {
         useNoDataValue = true;
         this.noDataValue = noDataValue.Value;
         // The replacement is the next byte up, and 254 for 255 because 256 does not fit a byte;
         // for example no-data 0 becomes 1.
         replacementValue = this.noDataValue == 255 ? (byte)254 : (byte)(this.noDataValue + 1);
      }

      this.disposeRenderer = disposeRenderer;

      // The fourth band exists only when the alpha channel is requested.
      int numBands = this.useAlphaChannel ? 4 : 3;

      RasterInformation rendInfo = this.renderer.GetRenderedRasterInfo();

      // The rendered raster info is reused with the pixel type switched to byte, the given no-data
      // value and the band count.
      info = new RasterInformation(rendInfo, RasterPixelType.PT_UCHAR, noDataValue, numBands);

      // We have to set these manually...
      origInfo = null;
      editMode = false;
      isTempRaster = false;
      filePath = null;
      openOptions = null;
      isSecretFilePath = false;
      isRealRawFile = false;
      name = "Rendered Raster";

      BandIndexPair[] bandInfos = new BandIndexPair[numBands];
      // Bands 0, 1 and 2 read bytes 2, 1 and 0 of each pixel, and band 3 reads byte 3, so the
      // color band order is the reverse of the byte order.
      bandInfos[0] = new BandIndexPair(bandIndex: 0, dataIndex: 2);
      bandInfos[1] = new BandIndexPair(bandIndex: 1, dataIndex: 1);
      bandInfos[2] = new BandIndexPair(bandIndex: 2, dataIndex: 0);
      if (this.useAlphaChannel)
      {
         bandInfos[3] = new BandIndexPair(bandIndex: 3, dataIndex: 3);
      }

      nativeBlockSetup = new RasterBlockSetup(new Index2(BlockSizeX, BlockSizeY), false,
         true, 4, bandInfos.ToImmutableArray());
   }

   /// <inheritdoc />
   public override void GetNativeBlockSize(out int w, out int h)
   {
      w = nativeBlockSetup!.BlockSize.X;
      h = nativeBlockSetup!.BlockSize.Y;
   }

   /// <inheritdoc />
   public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

   /// <inheritdoc />
   public override void FlushCache()
   {
   }

   /// <inheritdoc />
   protected override void Dispose(bool disposing)
   {
      if (disposing)
      {
         // The renderer is disposed only when the constructor was told this reader owns it.
         if (disposeRenderer)
            renderer.Dispose();
      }
   }

   // Cache of statistics of bands.
#pragma warning disable IDE0060
   /// <inheritdoc />
   public override void ClearCachedStats()
   {
      // Nothing here...
   }

   /// <inheritdoc />
   public override BandStats? TryGetBandStats(ProcessInfo processInfo,
      int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
   {
      // No statistics are kept for rendered output, so callers always get null.
      return null;
   }
#pragma warning restore IDE0060

   /// <inheritdoc />
   public override bool HasPyramids => false;

#pragma warning disable IDE0060
   /// <inheritdoc />
   public override IRasterReaderWriter<byte>? GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
   {
      return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
   }
#pragma warning restore IDE0060

   private RasterBlockSetup nativeBlockSetup;

   /// <inheritdoc />
   public override RasterBlockSetup NativeBlockSetup => nativeBlockSetup;

   private PinnedAllocatorMode allocatorMode;

   /// <summary>
   /// Only pixels with non-zero alpha are changed, so fully transparent pixels keep their bytes;
   /// for example, with no-data 0 an opaque pixel with red 0 gets red 1.
   /// </summary>
   private void adjustNoData(in PinnedSpan2D<ARGB> spanARGB)
   {
      // Necessary, because we use the byte No-Data value to feed this renderer.
      // In combination the alpha channel we use on the rendered image.

      if (useNoDataValue)
      {
         for (int y = 0; y < spanARGB.Size.Y; y++)
         {
            for (int x = 0; x < spanARGB.Size.X; x++)
            {
               ref ARGB bgra = ref spanARGB.GetRefValueUnsafe(x, y);
               if (bgra.Alpha != 0)
               {
                  if (bgra.Blue == noDataValue)
                  {
                     bgra.Blue = replacementValue;
                  }

                  if (bgra.Green == noDataValue)
                  {
                     bgra.Green = replacementValue;
                  }

                  if (bgra.Red == noDataValue)
                  {
                     bgra.Red = replacementValue;
                  }
               }
            }
         }
      }
   }

   /// <inheritdoc />
   public override unsafe void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex,
      RasterBlock<byte> block, byte initValue)
   {
      // The block holds all channels interleaved as ARGB pixels, so one render fills every band.
      InitBlock(blockSetup, block, false, initValue, allocatorMode);
      // The block's first pixel is its block index times the block size; for example block (1,2)
      // starts at (512,1024).
      var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
      // The end uses ValidSize, so a block at the raster edge renders only its valid pixels.
      var indexExtent = new IndexExtent(start.X, start.Y, start.X + block.ValidSize.X - 1, start.Y + block.ValidSize.Y - 1);
      // The block stride is in bytes, so dividing by the ARGB size gives the stride in pixels for
      // the span.
      var spanARGB = new PinnedSpan2D<ARGB>((ARGB*)block.data, block.ValidSize,
         new LongIndex2(block.PixelStride.X / sizeof(ARGB), block.PixelStride.Y / sizeof(ARGB)));
      renderer.Render(spanARGB, indexExtent, 1, out _);
      // The no-data adjustment must run after rendering because it rewrites the rendered bytes in
      // place.
      adjustNoData(in spanARGB);
   }

   /// <inheritdoc />
   public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex,
      RasterBlock<byte> block)
   {
      // Rendered output is read-only, so any block write throws.
      throw new NotSupportedException();
   }
}
