/*
 * Exposes an existing data raster under a different raster grid whose origin lands on a whole
 * source pixel, converting each band's pixels to TPixelType through a per-band converter. The
 * constructor takes the source raster from a usage offer and keeps that usage until Dispose. Block
 * reads go through FillBlockFromOther into FillBlock, which copies source pixels by
 * nearest-neighbour sampling. Metadata and band statistics come from the source, and statistics
 * are passed through the band's value adjustment when one is set. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class ShiftedRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData> : RasterReaderWriter<TPixelType>, IOtherRasterReaderWriter<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
    where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
    where TSourceBandData : struct, IBandData<TSourcePixelType>
{
    /// <summary>
    /// Usage taken from the offer in the constructor; it keeps the source raster alive and is
    /// released only in Dispose(true).
    /// </summary>
    private readonly Usage<DataRaster> origRasterUsage;
    private readonly DataRaster<TSourcePixelType, TSourceBandData> origRaster;
    /// <summary>
    /// One converter per band, indexed by band index in FillBlock; only converter[0] decides
    /// isSamePixelType.
    /// </summary>
    private readonly TConverter[] converter;
    /// <summary>
    /// May be null; when set, it is indexed by band index in TryGetBandStats.
    /// </summary>
    private readonly IValueAdjustment[] valueAdjustment;
    private readonly QUARONEX.LibGo.Helpers.PinnedSpan.PinnedAllocatorMode allocatorMode;
    /// <summary>
    /// Source pixel index of the map point at this raster's pixel (0,0); e.g. if that point falls
    /// in source pixel (3,5), the shift is (3,5).
    /// </summary>
    private readonly Index2 shift;
    private readonly bool isSamePixelType;

    public override int GetMaxPyramidLevel()
    {
        return origRaster.RasterReaderWriter.GetMaxPyramidLevel();
    }

    public override RasterReaderType ReaderType
    {
        get { return RasterReaderType.DataRasterReader; }
    }

    public OtherRasterReaderType OtherRasterReaderType => OtherRasterReaderType.Direct;

    public override bool OnlyLocalData => origRaster.OnlyLocalData;

    /// <summary>
    /// Converts each missing extent of this raster to a map extent, then to the matching source
    /// pixel range, and drops empty ranges. All ranges are then sent to the source in a single
    /// AdviseRead call, with a cancellation check after each extent.
    /// </summary>
    public override void AdviseReadInternal(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents)
    {
        List<IndexExtent> pixelRanges = new();
        foreach (IndexExtent relevantMissing in missingExtents)
        {
            Extent extent = info.getExtent(relevantMissing);
            IndexExtent pixelRange = origRaster.getRelevantPixelRange(extent);
            if (!pixelRange.isEmpty)
            {
                pixelRanges.Add(pixelRange);
            }

            processInfo.ThrowIfCancellationRequested();
        }

        origRaster.AdviseRead(processInfo, bands, pixelRanges);
    }

    internal ShiftedRasterReader(RasterInformation info, UsageOffer<DataRaster> origRasterOffer, TConverter[] converter, IValueAdjustment[] valueAdjustment)
    {
        this.info = new RasterInformation(info);
        this.origRasterUsage = origRasterOffer.Take();
        // The cast requires the offered resource to be a DataRaster with exactly these source
        // pixel and band data types; any other type throws InvalidCastException here.
        this.origRaster = (DataRaster<TSourcePixelType, TSourceBandData>)this.origRasterUsage.Resource;
        this.origInfo = new RasterInformation(origRaster);
        this.editMode = false;
        this.isTempRaster = false;

        filePath = origRaster.FilePath;
        isSecretFilePath = origRaster.IsSecretFilePath;
        isRealRawFile = false;

        name = origRaster.Name + "_Shifted";
        this.converter = converter;
        this.valueAdjustment = valueAdjustment;

        DVector2 pt0 = Info.PixelToMap(0, 0);
        this.shift = origRaster.MapToPixel(pt0);
        // The flag comes from the first band's converter alone and is passed unchanged to every
        // band's FillBlock.
        isSamePixelType = converter[0].IsSamePixelTypeWithoutAdjustment;
    }

    /// <summary>
    /// Returns -1 for both sizes, and NativeBlockSetup below is likewise null.
    /// </summary>
    public override void GetNativeBlockSize(out int w, out int h)
    {
        w = -1;
        h = -1;
    }

    public override void FlushCache()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.origRasterUsage.Dispose();
        }
    }

    public override string[] GetMetaDataDomainList()
    {
        // The null-conditional makes every metadata call return null when origRaster is null.
        return origRaster?.GetMetaDataDomainList();
    }

    public override string[] GetMetaData(string domain)
    {
        return origRaster?.GetMetaData(domain);
    }

    public override string GetMetaDataItem(string name, string domain)
    {
        return origRaster?.GetMetaDataItem(name, domain);
    }
    
    public override RasterBlockSetup NativeBlockSetup
    {
        get { return null; }
    }

    /// <summary>
    /// The source cells are the same size and shifted by whole pixels, so nearest sampling copies
    /// each source pixel through the band's converter.
    /// </summary>
    public void FillBlock(int bandIndex, bool insertNoData, BlockPixels<TPixelType> targetBlock)
    {
        // Band bandIndex of the source is filled into the target block with the same band's
        // converter.
        RasterBlockHelpers.InsertResampled(converter[bandIndex], targetBlock, ResamplingTypes.NearestNeighbor, 0, insertNoData, isSamePixelType, origRaster[bandIndex]);
    }

    /// <summary>
    /// Delegates to the shared FillBlockFromOther helper, passing this reader and the stored
    /// allocator mode.
    /// </summary>
    public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
        => FillBlockFromOther(this, blockSetup, bandIndex, block, initValue, allocatorMode);

    /// <summary>
    /// Read-only reader: every write attempt throws.
    /// </summary>
    public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
    {
        throw new NotSupportedException();
    }

    public override void ClearCachedStats()
    {
    }

    public override BandStats? TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        // Statistics are always those of the source band; the adjustment below is applied only to
        // the returned value.
        BandStats? stats = origRaster[band].TryGetStats(processInfo, forceStatsComputation, forceHistComputation, statsMode);
        if (valueAdjustment != null)
        {
            stats = valueAdjustment[band].AdjustStats(stats);
        }

        return stats;
    }
}
