/*
 * Presents a rectangular part of an existing DataRaster as a raster reader and writer of the
 * part's size. The static helper resolves the pixel and band data types at runtime and calls a
 * generic overload. That overload builds the typed part reader and returns its raster with the
 * requested band data type. The reader holds a usage of the source raster for its lifetime and
 * maps each block pixel to the source by adding the part's start. Writes go back the same way when
 * edit mode is on.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Data.Raster;

public static class OtherRasterReaderWriter
{
  public static DataRaster CreatePartRaster(UsageOffer<DataRaster> rasterUsageOffer, ThreadSafeCacheManager manager,
                                            IndexExtent part, bool editMode,
                                            BandDataMode? mode = null)
  {
    // Without an explicit mode, the new band data takes the first band's mode.
    var givenBandMode = mode ?? rasterUsageOffer.Resource[0].BandDataMode;
    var bandDataType = BandDataHelper.GetBandDataType(rasterUsageOffer.Resource.PixelType, givenBandMode);
    // The dummy type arguments are replaced, in order, by the runtime pixel type, the new band
    // data type and the source band data type.
    return (DataRaster)Generics.Call(CreatePartRaster<DummyNumber, DummyBandData<DummyNumber>, DummyBandData<DummyNumber>>,
                                     rasterUsageOffer,manager,part, editMode,
                                     [rasterUsageOffer.Resource.GetPixelType(),
                                       bandDataType,
                                       rasterUsageOffer.Resource.GetBandDataType()]);
  }
  private static DataRaster<TPixelType, TBandDataNew> CreatePartRaster<TPixelType, TBandDataNew, TBandData>(UsageOffer<DataRaster> rasterUsageOffer, ThreadSafeCacheManager manager,
                                                                                              IndexExtent part, bool editMode)
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TBandDataNew : struct, IBandData<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
  {
    var typedReaderWriter = new OtherRasterReaderWriter<TPixelType,TBandData>(rasterUsageOffer, part, editMode);
    return typedReaderWriter.GetRaster<TBandDataNew>(true, manager);
  }
}

public sealed class OtherRasterReaderWriter<TPixelType,TBandData> : RasterReaderWriter<TPixelType>
  where TPixelType : unmanaged, IBinaryNumber<TPixelType>
  where TBandData : struct, IBandData<TPixelType>
{
  private readonly Usage<DataRaster> origRasterUsage;
  private readonly DataRaster<TPixelType, TBandData> origRaster;
  private readonly IndexExtent part;
  private readonly PinnedAllocatorMode allocatorMode;

  public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

  public override  bool OnlyLocalData => origRaster.OnlyLocalData;

  internal OtherRasterReaderWriter(UsageOffer<DataRaster> rasterUsageOffer,
                                    IndexExtent part, bool editMode) : base()
  {
    // The usage taken here keeps the source raster alive until Dispose releases it.
    origRasterUsage = rasterUsageOffer.Take();
    origRaster = (DataRaster<TPixelType, TBandData>)origRasterUsage.Resource;
    this.part = part;
    var partExtent = origRaster.getExtent(part);
    // Pixel type, no-data value, band count, cell size and spatial reference come from the source.
    // Only the size and origin change to those of the part, with the origin at the minimum of the
    // part's extent.
    info = new RasterInformation(part.Width, part.Height, origRaster.PixelType, origRaster.NullableNoDataValue,
                                 origRaster.BandCount, partExtent.Min, origRaster.CellSize, origRaster.SpatRef);

    origInfo = new RasterInformation(origRaster);

    // Writing is allowed only when the caller asks for it and the source raster is editable.
    this.editMode = editMode && origRaster.EditMode;
    isTempRaster = false;
    filePath = origRaster.FilePath;
    isSecretFilePath = origRaster.IsSecretFilePath;
    isRealRawFile = false;
    name = origRaster.Name + "_Part";
  }

  public override void GetNativeBlockSize(out int w, out int h)
  {
    w = -1;
    h = -1;
  }

  public override void FlushCache()
  {
    
  }

  #region IDisposable Support
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      origRasterUsage.Dispose();
    }
  }
  #endregion

  public override string[]? GetMetaDataDomainList()
  {
    return origRaster?.GetMetaDataDomainList();
  }

  public override string[]? GetMetaData(string domain)
  {
    return origRaster?.GetMetaData(domain);
  }

  public override string? GetMetaDataItem(string name, string domain)
  {
    return origRaster?.GetMetaDataItem(name, domain);
  }

  public override void ClearCachedStats()
  {
  }

  /// <summary>
  /// No statistics are kept for a part, so callers always get null.
  /// </summary>
  public override QUARONEX.LibGo.Raster.BandStats? TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
  {
    return null;
  }

  public override RasterBlockSetup? NativeBlockSetup => null;

  /// <summary>
  /// The block's pixels are the source pixels offset by the start of the part.
  /// </summary>
  public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
  {
    InitBlock(blockSetup, block, false, initValue, allocatorMode);
    foreach (var (band, target) in blockChannels(blockSetup, bandIndex, block))
    {
      using var source = origRaster[band].GetPixels();
      var extent = target.GetIndexExtent();
      // Pixel (x, y) of the part reads source pixel (x + part.Start.X, y + part.Start.Y). For a
      // part starting at (100, 50), part pixel (0, 0) reads source pixel (100, 50).
      for (int y = extent.Start.Y; y <= extent.End.Y; y++)
        for (int x = extent.Start.X; x <= extent.End.X; x++)
          target[x, y] = source[x + part.Start.X, y + part.Start.Y];
    }
  }

  /// <summary>
  /// Writes the block back into the source at the start of the part; only in edit mode.
  /// </summary>
  public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
  {
    // Without edit mode this throws NotSupportedException before any pixel is touched.
    if (!editMode)
      throw new NotSupportedException();
    foreach (var (band, pixels) in blockChannels(blockSetup, bandIndex, block))
    {
      using var target = origRaster[band].GetPixels();
      var extent = pixels.GetIndexExtent();
      for (int y = extent.Start.Y; y <= extent.End.Y; y++)
        for (int x = extent.Start.X; x <= extent.End.X; x++)
          target[x + part.Start.X, y + part.Start.Y] = pixels[x, y];
    }
  }

  /// <summary>
  /// Yields the band and pixel view for each channel of a block. The block's first pixel is its
  /// block index times the block size; for example, block (2, 1) with 256 × 256 blocks starts at
  /// (512, 256). With combined channel indices, each listed band gets its own data index in the
  /// block; otherwise only bandIndex is yielded, at data index 0.
  /// </summary>
  private System.Collections.Generic.IEnumerable<(int band, BlockPixels<TPixelType> pixels)> blockChannels(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
  {
    var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
    var noDataInfo = new NoDataInfo<TPixelType>(Info.NullableNoDataValue);
    if (!blockSetup.CombinedChannelIndices.IsDefault)
    {
      foreach (var chancom in blockSetup.CombinedChannelIndices)
        yield return (chancom.BandIndex, new BlockPixels<TPixelType>(block, chancom.DataIndex, start, Info, noDataInfo));
    }
    else
      yield return (bandIndex, new BlockPixels<TPixelType>(block, 0, start, Info, noDataInfo));
  }
}
