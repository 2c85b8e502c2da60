/*
 * Wraps a source raster so that it is read at another size or pixel type. The static factory gets
 * per-band adjustments and converter objects. It finds the target pixel type, converter type,
 * source pixel type and source band-data type at run time, and Generics.Call swaps these, in that
 * order, for the dummy type arguments of the generic helper. The generic reader takes the source
 * raster usage and an optional shared level set. It resamples one source band into each requested
 * block, and forwards metadata and stats. Pyramid levels become new resampled readers over the
 * matching source level, and writes throw.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Numerics;
using DummyNumber = QUARONEX.LibGo.Helpers.NumericConverters.DummyNumber;

namespace QUARONEX.LibGo.Data.Raster;

public static class ResampledRasterReader
{
    public static IRasterReaderWriter CreateResampledReader(RasterInformation info, UsageOffer<DataRaster> origRasterOffer, ResamplingTypes resampleType, ValueAdjustments? valueAdjustments = null, SharedUsageOffer<ManagedRasterLevels>? origLevels = null, int levelOffset = 0)
    {
        // The type of the first converter becomes the generic converter type, so the helper's
        // typed array needs every band's converter to be of that type.
        AdjustedValueConverter.GetSimpleAdjustments(valueAdjustments, info, origRasterOffer.Resource.PixelType, out var adjustments, out var converter);

        IRasterReaderWriter result = (IRasterReaderWriter)Generics.Call(createResampledReaderGenHelper<DummyNumber, DummyPixelConverter<DummyNumber, DummyNumber>, DummyNumber, DummyBandData<DummyNumber>>,
            info, origRasterOffer, resampleType, converter, adjustments, origLevels, levelOffset,
            RasterInformation.GetPixelType(info.PixelType), converter[0].GetType(), origRasterOffer.Resource.GetPixelType(), origRasterOffer.Resource.GetBandDataType());
        return result;
    }

    private static ResampledRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData> createResampledReaderGenHelper<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
        (RasterInformation info, UsageOffer<DataRaster> origRasterOffer, ResamplingTypes resampleType, object[] converter, IValueAdjustment[]? valueAdjustment, SharedUsageOffer<ManagedRasterLevels>? origLevels, int levelOffset)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        // The object array is turned into a TConverter array so the reader can call the converter
        // without boxing per band.
        var conv = converter.GetTypedArray<TConverter>();
        return new ResampledRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(info, origRasterOffer, resampleType, conv, valueAdjustment, origLevels, levelOffset);
    }
}

public sealed class ResampledRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
    : RasterReaderWriter<TPixelType>, IOtherRasterReaderWriter<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
    where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
    where TSourceBandData : struct, IBandData<TSourcePixelType>
{
    /// <summary>
    /// Holds the taken usage of the source raster. origRaster is the same resource cast to its
    /// concrete generic type, and only this usage is released in Dispose.
    /// </summary>
    readonly Usage<DataRaster> origRasterUsage;
    readonly DataRaster<TSourcePixelType, TSourceBandData> origRaster;
    /// <summary>
    /// When set, pyramid levels come from this shared level set instead of the base class.
    /// </summary>
    readonly SharedUsage<ManagedRasterLevels>? origLevels;
    readonly int levelOffset;

    ResamplingTypes resampleType;
    readonly TConverter[] converter;
    readonly IValueAdjustment[]? valueAdjustment;
    /// <summary>
    /// True only when there are no value adjustments and the source and target pixel types are
    /// equal. It is passed to the resampling helper for every block.
    /// </summary>
    readonly bool copyValuesSamePixelType;

    readonly QUARONEX.LibGo.Helpers.PinnedSpan.PinnedAllocatorMode allocatorMode;

    public override bool UsesResampleType => true;
    public override ResamplingTypes ResampleType => resampleType;
    public override RasterBlockSetup? NativeBlockSetup => null;

    public override int GetMaxPyramidLevel()
    {
        return origRaster.RasterReaderWriter.GetMaxPyramidLevel();
    }

    /// <summary>
    /// Returns true only when the type actually changes, so callers can tell whether cached blocks
    /// are stale.
    /// </summary>
    public override bool SetResampleType(ResamplingTypes resampleType)
    {
        if (this.resampleType != resampleType)
        {
            this.resampleType = resampleType;
            return true;
        }
        return false;
    }

    public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;
    public OtherRasterReaderType OtherRasterReaderType => OtherRasterReaderType.Resampled;
    public override bool HasPyramids
    {
        get
        {
            if (origLevels != null)
                return origLevels.Resource.HasPyramids;
            return base.HasPyramids;
        }
    }

    public override bool OnlyLocalData => origRaster.OnlyLocalData;

    /// <summary>
    /// Each missing extent of this raster is mapped to the source pixel range it needs. Only
    /// non-empty ranges of at most 1048576 pixels in total are forwarded, so larger requests are
    /// not pre-read. Cancellation is checked after each extent.
    /// </summary>
    public override void AdviseReadInternal(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<Indices.IndexExtent> missingExtents)
    {
        List<Indices.IndexExtent> origRasterAdviseExtents = new List<Indices.IndexExtent>();
        foreach(var missingExtent in missingExtents)
        {
            var extent = info.getExtent(missingExtent);
            var ext = origRaster.getRelevantPixelRange(extent);
            if (!ext.isEmpty && ext.TotalNumber <= 1048576)
                origRasterAdviseExtents.Add(ext);

            processInfo.ThrowIfCancellationRequested();
        }
        origRaster.AdviseRead(processInfo, bands, origRasterAdviseExtents);
    }
    
    /// <summary>
    /// The offers are taken here and the usages are held until Dispose. The cast requires the
    /// source raster to match the type arguments the factory resolved.
    /// </summary>
    internal ResampledRasterReader(RasterInformation info, UsageOffer<DataRaster> origRasterOffer, ResamplingTypes resampleType
        , TConverter[] converter, IValueAdjustment[]? valueAdjustment, SharedUsageOffer<ManagedRasterLevels>? origLevels, int levelOffset)
    {
        this.info = info;
        origRasterUsage = origRasterOffer.Take();
        origRaster = (DataRaster<TSourcePixelType, TSourceBandData>)origRasterUsage.Resource;
        this.origLevels = origLevels?.Take();
        this.levelOffset = levelOffset;
        this.resampleType = resampleType;
        this.origInfo = new RasterInformation(origRaster);
        this.editMode = false;
        this.isTempRaster = false;
        this.filePath = origRaster.FilePath;
        this.isSecretFilePath = origRaster.IsSecretFilePath;
        this.isRealRawFile = false;
        // The reader takes its file path and secrecy flag from the source, and its name is the
        // source name with a suffix.
        this.name = origRaster.Name + "_Resampled";

        this.converter = converter;
        this.valueAdjustment = valueAdjustment;
        this.copyValuesSamePixelType = this.valueAdjustment == null && typeof(TPixelType) == typeof(TSourcePixelType);
    }

    /// <summary>
    /// -1 for both sizes means this reader has no native block layout.
    /// </summary>
    public override void GetNativeBlockSize(out int w, out int h)
    {
        w = -1;
        h = -1;
    }

    /// <summary>
    /// The source level is this level plus levelOffset, clamped to between 0 and MaxLevel. For
    /// example, level 3 with offset 1 and MaxLevel 3 uses level 3. The new reader gets no level set
    /// or offset, so its own levels fall back to the base behaviour.
    /// </summary>
    public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
    {
        if (origLevels != null)
        {
            // You must be able to use this all the way to the highest level
            var newLevelInfo = RasterInformation.GetLevelRasterInfo(info, newLevelIdx);
            var newLevelOffer = origLevels.Resource.GetLevelRasterOffer(Math.Max(0, Math.Min(newLevelIdx + levelOffset, origLevels.Resource.MaxLevel)));

            // The value adjustments are rebuilt from this reader's adjustments, so the level shows
            // the same adjusted values.
            var result = ResampledRasterReader.CreateResampledReader(newLevelInfo, newLevelOffer
                , resampleType, ValueAdjustments.Create(this.valueAdjustment));
            return (IRasterReaderWriter<TPixelType>)result;
        }
        return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
    }

    /// <summary>
    /// Nothing is ever written, so there is nothing to flush.
    /// </summary>
    public override void FlushCache()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            origRasterUsage.Dispose();
            origLevels?.Dispose();
        }
    }

    /// <summary>
    /// Resamples the source band with this band's converter into the target block, using the
    /// current resampling type.
    /// </summary>
    public void FillBlock(int bandIndex, bool insertNoData, BlockPixels<TPixelType> targetBlock)
    {
        RasterBlockHelpers.InsertResampled(converter[bandIndex], targetBlock
            , resampleType, 0, insertNoData, copyValuesSamePixelType, origRaster[bandIndex]);
    }

    /// <summary>
    /// Passes this reader to the shared helper that fills blocks from another raster.
    /// </summary>
    public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
        => FillBlockFromOther(this, blockSetup, bandIndex, block, initValue, allocatorMode);

    public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
    {
        throw new NotSupportedException();
    }

    public override string[]? GetMetaDataDomainList() => origRaster?.GetMetaDataDomainList();
    public override string[]? GetMetaData(string domain) => origRaster?.GetMetaData(domain);
    public override string? GetMetaDataItem(string name, string domain) => origRaster?.GetMetaDataItem(name, domain);

    public override void ClearCachedStats() { }
    /// <summary>
    /// Stats come from the source band. When adjustments exist, they pass through that band's
    /// adjustment so they describe the values this reader returns.
    /// </summary>
    public override BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        var stats = origRaster[band].TryGetStats(processInfo, forceStatsComputation, forceHistComputation, statsMode);
        if (valueAdjustment != null)
            stats = valueAdjustment[band].AdjustStats(stats);
        return stats;
    }
}
