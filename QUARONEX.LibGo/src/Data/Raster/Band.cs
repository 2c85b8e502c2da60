/*
 * Runs per-band raster operations: block and pixel access through the band's TBandData storage,
 * sharpening, change and void buffering, hillshade, slope and aspect, masks, data insertion with
 * resampling or coordinate transformation, reduction, value replacement and statistics. Entry
 * points that take an untyped IBand or DataRaster pass Generics.Call a helper closed over Dummy
 * types, followed by the runtime pixel and band-data types of the other band. The helper casts to
 * the concrete Band<,> and calls the strongly typed overload that does the work. Most bulk
 * operations split an extent into block parts and run them through RunForBlocks, split by thread
 * count when WorkerThreadCount exceeds 1. Each part opens its own pixel accessors and disposes
 * them when it ends, and an optional progress bar advances once per part. Counts from parts are
 * summed with Interlocked, and statistics come from the parent raster's Stats store or from the
 * band's data class.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

#nullable enable

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class Band<TPixelType, TBandData> : IBand<TPixelType>
    where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    /// <summary>
    /// Parent raster. Its Stats store is read for this band's statistics by BandIndex, and its
    /// CacheManager is exposed through the CacheManager property.
    /// </summary>
    public readonly DataRaster<TPixelType, TBandData> Raster;
    /// <summary>
    /// Assigned from the same parent object as Raster. It supplies the size, cell size, spatial
    /// reference and no-data settings used by hillshade, resampling and void buffering.
    /// </summary>
    public readonly RasterInformation Info;
    /// <summary>
    /// No-data settings taken from the parent at construction. Sharpening, hillshade, insertion,
    /// HasData and the unique-value counts all read them from here.
    /// </summary>
    public readonly NoDataInfo<TPixelType> NoDataInfo;

    /// <summary>
    /// Index used to look up this band's entry in Raster.Stats. It is passed together with
    /// DataBandIndex whenever the data class computes statistics.
    /// </summary>
    public readonly int BandIndex;
    /// <summary>
    /// Index passed to the band data storage when fetching block pixels. It can differ from
    /// BandIndex, so the two must not be swapped.
    /// </summary>
    public readonly int DataBandIndex;
    /// <summary>
    /// Storage that serves block layout and block pixels. Because TBandData is a struct, this field
    /// holds its own copy of the value handed to the constructor.
    /// </summary>
    private TBandData data;
    /// <summary>
    /// Taken from the band data in the constructor. It answers WasEdited, computes statistics and
    /// snaps extents to block borders.
    /// </summary>
    private readonly IBandDataClass<TPixelType> dataClass;
    /// <summary>
    /// Valid columns run from 0 to Width - 1 and valid rows from 0 to Height - 1. Every whole-band
    /// operation builds its extent from these two values.
    /// </summary>
    public readonly int Width;
    public readonly int Height;

    public ThreadSafeCacheManager CacheManager => Raster.CacheManager;

    /// <summary>
    /// Storage mode of the band data. BufferVoids passes it on so that its temporary mask is
    /// created in the same mode.
    /// </summary>
    public BandDataMode BandDataMode => data.BandDataMode;

    public Type GetPixelType() => typeof(TPixelType);
    public Type GetBandDataType() => typeof(TBandData);
    /// <summary>
    /// Once this is true, TryGetStats without force flags no longer computes statistics on demand.
    /// </summary>
    public bool WasEdited => dataClass.WasEdited;

    NoDataInfo<TPixelType> IBand<TPixelType>.NoDataInfo => NoDataInfo;

    /// <summary>
    /// Internal access for other raster code. Reading BandData returns a copy of the struct, so
    /// changes made to that copy do not reach this band.
    /// </summary>
    internal TBandData BandData => data;
    internal IBandDataClass<TPixelType> DataClass => dataClass;

    public Indices.Index2 Size => new Indices.Index2(Width, Height);

    /// <summary>
    /// Ends are inclusive: a 100 by 50 band gives Start (0,0) and End (99,49). This is the extent
    /// used by every full-band overload.
    /// </summary>
    public Indices.IndexExtent getFullIndexExtent()
    {
        return new Indices.IndexExtent(0, 0, Width - 1, Height - 1);
    }

    /// <summary>
    /// Binds the band to its parent and storage. Width and Height are copied as plain ints here, so
    /// they do not follow later changes on the parent.
    /// </summary>
    public Band(DataRaster<TPixelType, TBandData> parent, int bandIndex, int dataBandIndex, TBandData bandData)
    {
        Raster = parent;
        Info = parent;
        Width = Info.Width; // cached for faster access
        Height = Info.Height; // cached for faster access
        NoDataInfo = parent.NoDataInfo;
        BandIndex = bandIndex;
        DataBandIndex = dataBandIndex;
        data = bandData;
        // The data class comes from the given band data, so statistics and edit state always refer
        // to the same storage as the pixels.
        dataClass = bandData.DataClass;
    }

    IBlockPixels IBand.TryGetSingleBlockPixels()
    {
        return TryGetSingleBlockPixels();
    }

    /// <summary>
    /// May return null, as the MaybeNull annotation states, so callers must check the result before
    /// use.
    /// </summary>
    [return: System.Diagnostics.CodeAnalysis.MaybeNull]
    public BlockPixels<TPixelType> TryGetSingleBlockPixels()
    {
        return data.TryGetSingleBlockPixels(DataBandIndex);
    }

    /// <summary>
    /// Lists the blocks covering the whole band. A split mode other than None lets callers divide
    /// the work into parts for several threads.
    /// </summary>
    public Indices.BlockIndexExtentParts GetAllBlocks(SplitBlockMode splitMode = SplitBlockMode.None)
    {
        return data.GetRelevantBlocks(getFullIndexExtent(), splitMode);
    }

    public Indices.BlockIndexExtentParts GetRelevantBlocks(in Indices.IndexExtent indexExtent, SplitBlockMode splitMode = SplitBlockMode.None)
    {
        return data.GetRelevantBlocks(in indexExtent, splitMode);
    }

    /// <summary>
    /// Takes a block index, not a pixel index. Callers here wrap the result in using, so that
    /// writes requested with RequestWriteOnDispose happen when it is disposed.
    /// </summary>
    public BlockPixels<TPixelType> GetBlockPixels(Indices.Index2 bindex)
    {
        return data.GetBlockPixels(bindex, DataBandIndex);
    }

    /// <summary>
    /// May return null for a block without data. HasData relies on this to skip such blocks without
    /// scanning their pixels.
    /// </summary>
    [return: System.Diagnostics.CodeAnalysis.MaybeNull]
    public BlockPixels<TPixelType> GetBlockPixelsIfHasData(Indices.Index2 bindex)
    {
        return data.GetBlockPixelsIfHasData(bindex, DataBandIndex);
    }

    RasterInformation IBand.Info => Info;

    DataRaster<TPixelType> IBand<TPixelType>.Raster => Raster;
    DataRaster IBand.Raster => Raster;

    int IBand.BandIndex => BandIndex;

    IBlockPixels IBand.GetBlockPixels(Indices.Index2 bindex) => GetBlockPixels(bindex);
    IBandPixels IBand.GetPixels() => GetPixels();
    IBandPixels<TPixelType> IBand<TPixelType>.GetPixels() => GetPixels();

    /// <summary>
    /// Creates a fresh whole-band accessor on each call. Parallel code here opens one per part or
    /// per row instead of sharing one, and disposes it when that work ends.
    /// </summary>
    public BandPixels<TPixelType, TBandData> GetPixels()
    {
        return new BandPixels<TPixelType, TBandData>(this);
    }

    /// <summary>
    /// Filters over the target's full extent, taken from target.Info and not from this band.
    /// </summary>
    public void CreateFilteredVersion(ProcessInfo processInfo, IBand target, FilterKernel filterKernel)
    {
        CreateFilteredVersion(processInfo, target, filterKernel, target.Info.getFullIndexExtent());
    }

    public void CreateFilteredVersion(ProcessInfo processInfo, IBand target, FilterKernel filterKernel, Indices.IndexExtent indexExtent)
    {
        // The helper is named with Dummy type arguments. The target's real pixel and band-data
        // types, passed last, select the instantiation that actually runs.
        Generics.Call(createFilteredVersionGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, target, filterKernel, indexExtent,
            target.GetPixelType(), target.GetBandDataType());
    }

    private void createFilteredVersionGenHelper<TTargetPixelType, TTargetBandData>(
        ProcessInfo processInfo,
        IBand targetI,
        FilterKernel filterKernel,
        Indices.IndexExtent indexExtent
    ) where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
      where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        // The cast throws if the target's runtime type does not match the types Generics.Call
        // chose from it.
        var target = (Band<TTargetPixelType, TTargetBandData>)targetI;
        CreateFilteredVersion(processInfo, target, filterKernel, indexExtent);
    }

    /// <summary>
    /// Globally filters band values of this <see cref="QUARONEX.LibGo.Data.Raster.Band">DataRaster band</see> and hands them to another band, where
    /// <paramref name="target"/> can be the same band as this one.
    /// </summary>
    /// <param name="processInfo"></param>
    /// <param name="target"></param>
    /// <param name="filterLine"></param>
    /// <param name="sharpenFactor"></param>
    /// <param name="sharpenThresh"></param>
    public void SharpenBand(ProcessInfo processInfo, IBand target, double[] filterLine, double sharpenFactor, double sharpenThresh)
    {
        // Runs over this band's full extent; the extent comes from the source band, not from the
        // target.
        SharpenBand(processInfo, target, getFullIndexExtent(), filterLine, sharpenFactor, sharpenThresh);
    }

    public void SharpenBand(ProcessInfo processInfo, IBand target, Indices.IndexExtent indexExtent, double[] filterLine, double sharpenFactor, double sharpenThresh)
    {
        // Resolves the target's pixel and band-data types at run time, then continues in the typed
        // SharpenBand overload.
        Generics.Call(sharpenBandGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, target, indexExtent, filterLine, sharpenFactor, sharpenThresh,
            target.GetPixelType(), target.GetBandDataType());
    }

    private void sharpenBandGenHelper<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo,
        IBand target, Indices.IndexExtent indexExtent, double[] filterLine, double sharpenFactor, double sharpenThresh)
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        SharpenBand(processInfo, (Band<TTargetPixelType, TTargetBandData>)target, indexExtent, filterLine, sharpenFactor, sharpenThresh);
    }

    public void SharpenBand<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo,
        Band<TTargetPixelType, TTargetBandData> target,
        double[] filterLine, double sharpenFactor, double sharpenThresh)
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        SharpenBand(processInfo, target, getFullIndexExtent(), filterLine, sharpenFactor, sharpenThresh);
    }

    /// <summary>
    /// Sharpening is done one row at a time with a separable filter. A vertical pass smooths every
    /// needed column of the row into a line buffer. A horizontal pass then smooths that buffer
    /// again. Each valid pixel is compared with its smoothed value, and the difference is amplified
    /// when it exceeds the threshold. Only valid source pixels are written to the target. Any other
    /// target pixel keeps its old value.
    /// </summary>
    public void SharpenBand<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo,
        Band<TTargetPixelType, TTargetBandData> targetBand,
        Indices.IndexExtent indexExtent,
        double[] filterLine, double sharpenFactor, double sharpenThresh)
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        // The progress bar is optional. Every use below is null-checked, and the finally block
        // disposes it even when a row throws.
        IProgressBar? progressBar = processInfo.Pbc?.Create("Sharpening Raster Band...", ProgressStyle.Continuous);
        try
        {
            int width = Width;
            int height = Height;
            // Integer division: a filter line of length 5 gives radius 2, so taps reach two pixels
            // each way. An even length leaves one tap more on the lower side.
            int filterRadius = filterLine.Length / 2;
            // Each processed row adds one share, so progress reaches 1 after indexExtent.Height
            // rows.
            float progressStep = 1f / indexExtent.Height;
            // The horizontal pass reads up to one radius beyond each side of the requested
            // columns, so the vertical pass covers that widened range clipped to the band. For
            // example, Start.X 0, End.X 99, radius 2 and width 200 give columns 0 to 101.
            int tsX = Math.Max(indexExtent.Start.X - filterRadius, 0);
            int teX = Math.Min(indexExtent.End.X + filterRadius, width - 1);

            // With the double.MinValue default no real value is filtered out. When only the target
            // has a no-data value, source pixels equal to it are also treated as missing, so they
            // neither feed the filter nor get written.
            double additionalInputNoDataValue = double.MinValue;
            if (!NoDataInfo.HasNoDataValue && targetBand.NoDataInfo.HasNoDataValue)
            {
                additionalInputNoDataValue = targetBand.NoDataInfo.DoubleNoDataValue;
            }

            // The parallel and sequential paths run the same row function. Each row uses its own
            // accessors and touches target pixels only in row y.
            if (processInfo.WorkerThreadCount > 1)
            {
                // Each worker gets its own line buffer of teX - tsX + 1 entries from the init
                // delegate. The row function hands the buffer back so the same worker reuses it,
                // and the final delegate disposes it.
                Parallel.For(indexExtent.Start.Y, indexExtent.End.Y + 1, processInfo.CreateParallelOptions(),
                    () => new UnsafeArray<(double value, double filterSum)>(teX - tsX + 1),
                    sharpenBandGenHelperFunc,
                    (line) => line.Dispose());
            }
            else
            {
                // A single buffer is reused for every row. Cancellation is checked between rows
                // only.
                using var threadedData = new UnsafeArray<(double value, double filterSum)>(teX - tsX + 1);
                for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
                {
                    _ = sharpenBandGenHelperFunc(y, null, threadedData);
                    // execute function as if in parallel (in same thread)
                    processInfo.ThrowIfCancellationRequested();
                }
            }

            // Handles row y: the vertical pass fills line[x - tsX] with a weighted sum and its
            // weight for every column tsX..teX. The horizontal pass then combines neighbouring
            // entries for each requested column.
            UnsafeArray<(double value, double filterSum)> sharpenBandGenHelperFunc(
                int y,
                ParallelLoopState? state,
                UnsafeArray<(double value, double filterSum)> line)
            {
                // Opened per row so that parallel rows never share an accessor. Both are disposed
                // when the row finishes.
                using var sourcePixels = GetPixels();
                using var targetPixels = targetBand.GetPixels();

                int filterLineStartY, filterLineEndY;
                // Drops taps that would fall above row 0 or below the last row. Example: radius 2,
                // y 0 gives start tap 2. With height 10, y 9 gives end tap 4 - 2 = 2.
                int startY = 0 - (y - filterRadius);
                if (startY > 0) filterLineStartY = startY; else filterLineStartY = 0;
                startY = y + filterRadius - (height - 1);
                if (startY > 0) filterLineEndY = filterLine.Length - 1 - startY; else filterLineEndY = filterLine.Length - 1;

                for (int x = tsX; x <= teX; x++)
                {
                    double value = 0;
                    double filterSum = 0;
                    for (int filterLineIndex = filterLineStartY; filterLineIndex <= filterLineEndY; filterLineIndex++)
                    {
                        // Skipped taps also drop out of filterSum. The final division then
                        // normalises by the weight actually used, so edges and gaps do not darken
                        // the smoothed value.
                        if (sourcePixels.TryGetValidDoubleUnsafe(x, y - filterRadius + filterLineIndex, out double val) && val != additionalInputNoDataValue)
                        {
                            var lineVal = filterLine[filterLineIndex];
                            value += lineVal * val;
                            filterSum += lineVal;
                        }
                    }

                    // Stores both the sum and its weight. The horizontal pass must weight each
                    // column's weight as well, not only its value.
                    line[x - tsX] = (value, filterSum);
                }

                for (int x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
                {
                    // Pixels without a valid source value are left as they are in the target.
                    if (sourcePixels.TryGetValidDoubleUnsafe(x, y, out double val) && val != additionalInputNoDataValue)
                    {
                        int filterStartX;
                        int filterEndX;
                        // The same edge clipping as the vertical taps, applied to columns: x 0
                        // with radius 2 starts at tap 2, so no buffer slot left of column 0 is
                        // read.
                        int startX = 0 - (x - filterRadius);
                        if (startX > 0) filterStartX = startX; else filterStartX = 0;
                        startX = x + filterRadius - (width - 1);
                        if (startX > 0) filterEndX = filterLine.Length - 1 - startX; else filterEndX = filterLine.Length - 1;

                        double value = 0;
                        double filterSum = 0;
                        // Tap lineIndex reads the buffer slot for column x - filterRadius +
                        // lineIndex. The clipping above keeps that column within tsX..teX. For
                        // example, x 5, radius 2 and tsX 0 read slots 3 to 7.
                        int idDiff = x - filterRadius - tsX;
                        for (int lineIndex = filterStartX; lineIndex <= filterEndX; lineIndex++)
                        {
                            var lineVal = filterLine[lineIndex];
                            var t = line[idDiff + lineIndex];
                            value += lineVal * t.value;
                            // Multiplying the column weights by the tap gives the total 2D weight,
                            // so value / filterSum is a weighted mean of all valid pixels in the
                            // square window.
                            filterSum += lineVal * t.filterSum;
                        }
                        // l is the pixel's distance from its smoothed neighbourhood. Example: val
                        // 100, mean 90, threshold 5, factor 0.5 gives l 10 and a result of 105.
                        // With l 3 the pixel stays 100.
                        var l = val - (value / filterSum);
                        if (l > sharpenThresh || l < -sharpenThresh)
                        {
                            val += sharpenFactor * l;
                        }
                        // The result is clamped to the target pixel type's range rather than
                        // wrapping around.
                        targetPixels.SetDoubleClamped(x, y, val);
                    }
                }

                progressBar?.IncrementProgress(progressStep);

                // Returning the buffer hands it back to Parallel.For as this worker's local state
                // for its next row.
                return line;
            }
        }
        finally
        {
            // Runs on success, cancellation and exceptions alike, so the progress bar never
            // outlives the call.
            if (progressBar != null)
            {
                progressBar.Dispose();
            }
        }
    }

    public void CreateBufferedVersion(ProcessInfo processInfo,
        IBand target, Indices.IndexExtent sourceExtent, double valToBuffer, int buffer)
    {
        // Only the target's band-data type is resolved at run time. The target must therefore have
        // this band's pixel type, or the cast in the helper throws.
        Generics.Call(createBufferedVersionGenHelper<DummyBandData<TPixelType>>, processInfo, target, sourceExtent, valToBuffer, buffer, target.GetBandDataType());
    }

    private void createBufferedVersionGenHelper<TTargetBandData>(
        ProcessInfo processInfo,
        IBand target,
        Indices.IndexExtent sourceExtent,
        double valToBuffer,
        int buffer)
        where TTargetBandData : struct, IBandData<TPixelType>
    {
        // valToBuffer arrives as a double and is converted to this band's pixel type before the
        // typed overload runs.
        CreateBufferedVersion(processInfo, (Band<TPixelType, TTargetBandData>)target, sourceExtent, valToBuffer.FromDouble<TPixelType>(), buffer);
    }

    /// <summary>
    /// In areas where pixel changed compared to this <see cref="QUARONEX.LibGo.Data.Raster.Band">DataRaster band</see>, buffer this area
    /// by <paramref name="buffer"/> pixels.
    /// </summary>
    /// <param name="processInfo"></param>
    /// <param name="target"></param>
    /// <param name="sourceExtent"></param>
    /// <param name="valToBuffer"></param>
    /// <param name="buffer"></param>
    public void CreateBufferedVersion<TTargetBandData>(ProcessInfo processInfo,
        Band<TPixelType, TTargetBandData> target, Indices.IndexExtent sourceExtent,
        TPixelType valToBuffer, int buffer)
        where TTargetBandData : struct, IBandData<TPixelType>
    {
        // Both checks run before any pixel is touched. The second requires the target to be
        // exactly as large as the source extent, because target indices are source indices minus
        // sourceExtent.Start.
        if (buffer < 0)
            throw new System.Exception("Negative buffer not possible");
        if (sourceExtent.Width != target.Width || sourceExtent.Height != target.Height)
            throw new System.Exception("Size of source extent does not match size of target band.");

        // With no buffer the result is a plain copy of the extent to the target origin. It goes
        // through InsertData with insertNoData set and no progress bar.
        if (buffer == 0)
        {
            target.InsertData(ProcessInfo.NoDialog, this, true, new Indices.Index2(0, 0), sourceExtent, false);
            return;
        }

        using var progressBar = processInfo.Pbc?.Create("Creating Buffered Raster...", ProgressStyle.Continuous);
        using var targetPixels = target.GetPixels();

        Indices.Index2[] searchArr0, searchArr1, searchArr2, searchArr3;

        // Produces four precomputed offset arrays for the given radius. The chain below chooses
        // between them according to what is already known about the neighbours.
        Indices.Index2.createCircleIndicesXFast(buffer, out searchArr0, out searchArr1, out searchArr2, out searchArr3);

        // Passed to isInRange with lastGoodRel; for buffer 3 it is 12.
        double multC = (buffer + 1) * buffer;
        // Starts at a position outside the raster, so it cannot coincide with a real pixel before
        // the first search sets it.
        var lastGoodRel = new Indices.Index2(-16384, -16384);
        bool goodL, goodU;
        TPixelType val;

        // Uses target.Height, which equals the extent's height after the check above, so progress
        // reaches 1 after the last row.
        float progressStep = 1f / target.Height;

        using var sourcePixels = GetPixels();
        for (int y = sourceExtent.Start.Y; y <= sourceExtent.End.Y; y++)
        {
            // A new row has no kept left neighbour, so its first pixel cannot take the left-based
            // shortcuts.
            goodL = false;

            for (int x = sourceExtent.Start.X; x <= sourceExtent.End.X; x++)
            {
                val = sourcePixels[x, y];

                // Pixels equal to valToBuffer are copied unchanged. goodL is cleared so the next
                // pixel searches again, and the position is kept in lastGoodRel.
                if (val.IsEqual(valToBuffer))
                {
                    goodL = false;
                    targetPixels[x - sourceExtent.Start.X, y - sourceExtent.Start.Y] = val;
                    lastGoodRel = new Indices.Index2(x, y);
                }
                else
                {
                    // Reads the result already written for the pixel above in the target. The
                    // pixel counts as kept when it differs from valToBuffer, and row 0 has no such
                    // neighbour.
                    if (y > sourceExtent.Start.Y)
                        goodU = targetPixels[x - sourceExtent.Start.X, y - sourceExtent.Start.Y - 1].IsDifferent(valToBuffer);
                    else
                        goodU = false;

                    // Both neighbours kept uses searchArr3, only the left uses searchArr2, and
                    // only the upper uses searchArr1. With neither kept, searchArr0 is searched
                    // only when lastGoodRel is not in range. Otherwise goodL stays false and the
                    // pixel is buffered without a search.
                    if (goodL && goodU)
                        goodL = sourcePixels.IsRegionFullSafe(searchArr3, x, y, valToBuffer, out lastGoodRel);
                    else if (goodL)
                        goodL = sourcePixels.IsRegionFullSafe(searchArr2, x, y, valToBuffer, out lastGoodRel);
                    else if (goodU)
                        goodL = sourcePixels.IsRegionFullSafe(searchArr1, x, y, valToBuffer, out lastGoodRel);
                    else if (!lastGoodRel.isInRange(x, y, multC))
                        goodL = sourcePixels.IsRegionFullSafe(searchArr0, x, y, valToBuffer, out lastGoodRel);

                    // A kept pixel keeps its source value. Every other non-valToBuffer pixel in
                    // the buffered area is overwritten with valToBuffer.
                    if (goodL)
                        targetPixels[x - sourceExtent.Start.X, y - sourceExtent.Start.Y] = val;
                    else
                        targetPixels[x - sourceExtent.Start.X, y - sourceExtent.Start.Y] = valToBuffer;
                }
            }

            if (progressBar != null)
                progressBar.IncrementProgress(progressStep);
        }
    }

    public int BufferVoids(int bufferSize)
    {
        // Returns 0 without work when the raster has no no-data value or the buffer is 1 pixel or
        // less.
        if (!Info.HasNoDataVal || bufferSize <= 1)
            return 0;

        // Passed to the mask creation as the search and replace values. The mask value handed on
        // below is searchVal, so mask pixels equal to 0 count as inside.
        byte searchVal = 0, replaceVal = 1;

        // The temporary mask is disposed when the method returns. It is built from the raster's
        // no-data value in this band's storage mode.
        using var mask = Algorithms.DataMasks.createByteMask(ProcessInfo.NoDialog,
            this, Info.NullableNoDataValue!.Value, searchVal, replaceVal, null, BandDataMode);

        // Uses the mask's runtime types and writes this band's no-data value around the voids.
        // cutValues is false, so pixels inside the mask keep their values.
        return (int)Generics.Call(bufferVoidsGenHelper<DummyNumber, DummyBandData<DummyNumber>>,
            mask[0], (double)searchVal, bufferSize, NoDataInfo.NoDataValue, false, mask.GetPixelType(), mask.GetBandDataType());
    }

    private int bufferVoidsGenHelper<TMaskPixelType, TMaskBandData>(IBand maskOrig, double maskValueDouble, int bufferSize, TPixelType newValue, bool cutValues)
      where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
      where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        var mask = (Band<TMaskPixelType, TMaskBandData>)maskOrig;
        // The mask value arrives as a double and is converted to the mask's pixel type.
        var maskValue = maskValueDouble.FromDouble<TMaskPixelType>();
        return BufferVoids(mask, maskValue, bufferSize, newValue, cutValues);
    }

    /// <summary>
    /// Create a buffer around void areas of this <see cref="QUARONEX.LibGo.Data.Raster.Band">DataRaster band</see>.
    /// </summary>
    /// <param name="mask">Mask which defines void areas</param>
    /// <param name="maskValue">Mask value which defines void areas</param>
    /// <param name="bufferSize">Size of buffer in pixels</param>
    /// <param name="newValue">Value used for buffered areas</param>
    /// <param name="cutValues">Creates empty space around data - no data alone is not buffered.</param>
    /// <returns></returns>
    public int BufferVoids<TMaskPixelType, TMaskBandData>(Band<TMaskPixelType, TMaskBandData> mask, TMaskPixelType maskValue, int bufferSize, TPixelType newValue, bool cutValues)
        where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
        where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        // A buffer of 0 only cuts the masked pixels, or does nothing when cutValues is false. The
        // size check below is skipped in that case, though CutWithMask repeats it.
        if (bufferSize == 0)
        {
            if (cutValues)
                return CutWithMask(mask, maskValue, newValue);
            else
                return 0;
        }

        if (mask.Width != Width || mask.Height != Height)
            throw new System.Exception("Mask has different size");

        int buffer = bufferSize;

        Indices.Index2[] searchArr0, searchArr1, searchArr2, searchArr3;

        Indices.Index2.createCircleIndicesXFast(buffer, out searchArr0, out searchArr1, out searchArr2, out searchArr3);

        int x;
        int xStart = 0, yStart = 0;
        int xEnd = Width - 1, yEnd = Height - 1;
        int retCnt = 0;
        // Here goodL means the pixel is within the buffer and gets newValue, the opposite of its
        // meaning in CreateBufferedVersion. Rows start with it true, and knownGood keeps each
        // column's result from the previous row.
        bool goodL = true;
        bool goodU;
        // Passed to isInRange with lastGoodRel; for a buffer of 3 it is 12.
        double multC = (buffer + 1) * buffer;
        var lastGoodRel = new Indices.Index2(-16384, -16384);
        bool[] knownGood = new bool[Width];

        for (x = xStart; x <= xEnd; x++)
            knownGood[x] = true; // true, because search region of first row is limited

        using var sourcePixels = GetPixels();
        using var maskPixels = mask.GetPixels();
        for (int y = yStart; y <= yEnd; y++)
        {
            goodL = true;

            for (x = xStart; x <= xEnd; x++)
            {
                // Mask pixels are never counted. They mark their column and the next pixel as
                // buffered, so neighbouring searches can use the smaller offset arrays.
                if (maskPixels[x, y].IsEqual(maskValue))
                {
                    goodL = true;

                    if (cutValues)
                        sourcePixels[x, y] = newValue;
                }
                else
                {
                    goodU = knownGood[x]; // look if already known from last run

                    // Neither neighbour buffered uses searchArr3, only the left uses searchArr1,
                    // and only the upper uses searchArr2. With both buffered, searchArr0 is
                    // searched only when lastGoodRel is out of range. Otherwise goodL stays true.
                    // goodL is the negation of IsRegionFullSafe.
                    if (!goodL && !goodU)
                        goodL = !maskPixels.IsRegionFullSafe(searchArr3, x, y, maskValue, out lastGoodRel);
                    else if (!goodU)
                        goodL = !maskPixels.IsRegionFullSafe(searchArr1, x, y, maskValue, out lastGoodRel);
                    else if (!goodL)
                        goodL = !maskPixels.IsRegionFullSafe(searchArr2, x, y, maskValue, out lastGoodRel);
                    else if (!lastGoodRel.isInRange(x, y, multC))
                        goodL = !maskPixels.IsRegionFullSafe(searchArr0, x, y, maskValue, out lastGoodRel);

                    if (goodL)
                    {
                        sourcePixels[x, y] = newValue;
                        retCnt += 1;
                    }
                }

                // Stores this pixel's result for the same column in the next row, for inside and
                // outside pixels alike.
                knownGood[x] = goodL;
            }
        }

        return retCnt;
    }

    public void CreateHillShade(ProcessInfo processInfo, DataRaster target, ColorRamp? ramp,
        double exaggeration, double azimuth, double altitude, DVector3 V,
        double ambient, double specular, double shininess, double stdDevFac, double? hmin, double? hmax)
    {
        // The target must be a raster with byte pixels, or the cast in the helper throws.
        Generics.Call(createHillShadeGenHelper<DummyBandData<byte>>, processInfo, target, ramp, exaggeration, azimuth, altitude, V, ambient, specular, shininess, stdDevFac, hmin, hmax,
            target.GetBandDataType());
    }

    private void createHillShadeGenHelper<TTargetBandData>(
        ProcessInfo processInfo,
        DataRaster targetR,
        ColorRamp? ramp,
        double exaggeration, double azimuth, double altitude, DVector3 V, // DVector3 = view vector
        double ambient, double specular, double shininess, double stdDevFac,
        double? hmin, double? hmax)
      where TTargetBandData : struct, IBandData<byte>
    {
        CreateHillShade(processInfo, (DataRaster<byte, TTargetBandData>)targetR, ramp, exaggeration, azimuth, altitude, V, ambient, specular, shininess, stdDevFac,
            hmin, hmax);
    }

    /// <summary>
    /// Shades the byte target raster in place from this band's heights. It reads the colours
    /// already in the target, brightens them by a highlight and optionally recolours them from a
    /// ramp. With one band and no ramp it writes a grey diffuse shade first.
    /// </summary>
    public void CreateHillShade<TTargetBandData>(ProcessInfo processInfo,
        // raster could have n bands, first 3 bands are dedicated to rgb, 4th band is dedicated to alpha.
        DataRaster<byte, TTargetBandData> target,
        ColorRamp? ramp,
        double exaggeration, double azimuth, double altitude, DVector3 V, // DVector3 = view vector
        double ambient, double specular, double shininess, double stdDevFac,
        double? hmin, double? hmax)
      where TTargetBandData : struct, IBandData<byte>
    {
        // Throws before any work unless the target has the same cell size and cell borders as this
        // band.
        if (!RasterHelpers.HasIdenticalCellSizeAndCellBorders(Info, target))
            throw new System.Exception("Target raster does not match input raster");

        var progressbar = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Hillshade, ProgressStyle.Continuous);
        try
        {
            // Up to three bands are treated as colour channels. A fourth band is read as alpha
            // only when the target has exactly four bands.
            var colorChannelCnt = Math.Min(3, target.BandCount);
            var alphaChannel = target.BandCount == 4 ? 3 : -1;

            var noDataVal = NoDataInfo.DoubleNoDataValue;
            bool hasVoidPixels = NoDataInfo.HasNoDataValue;

            // Without given limits and without stats or ramp, heights are mapped as (h - 0) *
            // 0.0001.
            double minH = 0, scaleH = 0.0001;

            var stats = TryGetStats(GetStatsMode.Approx);

            // Given limits win: hmin 100 and hmax 500 give scaleH 1/400, so height 300 maps to
            // 0.5.
            if (hmin.HasValue && hmax.HasValue)
            {
                minH = hmin.Value;
                scaleH = 1d / (hmax.Value - hmin.Value);
            }
            else if (stats != null || ramp != null)
            {
                // Stats were missing but a ramp needs them, so approximate statistics are computed
                // now.
                if (stats == null)
                    stats = ComputeStats(processInfo, GetStatsMode.Approx);

                // Only an accurate no-data count may clear hasVoidPixels. Otherwise the NoDataInfo
                // setting stays.
                if (stats.noDataValCntIsAccurate)
                    hasVoidPixels = stats.noDataValCnt > 0;

                // Factor 0 maps min..max onto 0..1. Otherwise mean +/- factor * stdDev is used:
                // mean 500, stdDev 100 and factor 2 give minH 300 and scaleH 1/400.
                if (stdDevFac == 0)
                {
                    minH = stats.min;
                    scaleH = 1d / (stats.max - minH);
                }
                else
                {
                    minH = stats.mean - stdDevFac * stats.stdDev;
                    scaleH = 1d / (2 * stdDevFac * stats.stdDev);
                }
            }

            // Builds the light direction from altitude and azimuth, with length 1 before
            // normalising. V is normalised as well so that dot products below stay comparable.
            var L = GeometryHelpers.AnglesToVector3(1, altitude, azimuth);

            L.Normalize();
            V.Normalize();

            // Scales the highlight term to the 0..255 byte range used by the colour arithmetic.
            specular *= 255;
            var cSizeX = Info.CellSize.X;
            var cSizeY = Info.CellSize.Y;
            // For a geographic spatial reference both cell sizes are multiplied by cBorderToMeters
            // before entering NZ. Other references use them as they are.
            if (Info.SpatRef != null && Info.SpatRef.IsGeographic())
            {
                double cBorderToMeters = 111319.49079327358;
                cSizeX *= cBorderToMeters;
                cSizeY *= cBorderToMeters;
            }

            // The target extent is shrunk by half a cell on every side before being mapped to this
            // band's pixel range. The range then follows the target's outer cell centres rather
            // than its outer edges.
            var extentS = target.Extent;
            extentS.Expand(target.CellSize.X / -2, target.CellSize.Y / -2, false);
            var indexExtent = this.Info.getRelevantPixelRange(extentS);

            // Vertical part of the unnormalised normal. Cells of 10 by 10 with exaggeration 2 give
            // -400, and a larger exaggeration shrinks it and steepens the normals.
            var NZ = -8 * cSizeX * cSizeY / exaggeration;

            // Work is split over the target's blocks, so each part writes only its own block.
            var blockParts = target.GetRelevantBlocks(
                target.getFullIndexExtent(),
                processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None
            );

            var progressIncrement = 1f / blockParts.GetPartCount();

            blockParts.RunForBlocks(processInfo, (part) =>
            {
                // Target block holding the colours that are shaded in place. It is disposed when
                // the part ends.
                using var ldres = target.GetBlockPixels(part.Item1);


                // 3 by 3 height window around h22: h1x is the row above and h3x the row below, hx1
                // the left column and hx3 the right column.
                double h11, h12, h13,
                       h21, h22, h23,
                       h31, h32, h33;

                // Each part opens its own accessor to this band's heights.
                using var rpixels = GetPixels();

                int yIndex;
                for (yIndex = 0; yIndex < part.Item2.Height; yIndex++)
                {
                    for (int xIndex = 0; xIndex < part.Item2.Width; xIndex++)
                    {
                        int xPos = xIndex + indexExtent.Start.X + part.Item2.Start.X;

                        // Only valid heights are shaded. With colour channels, a pixel whose first
                        // channel is 0 is skipped as well.
                        if (rpixels.TryGetValidDoubleUnsafe(xIndex, yIndex, out h22) &&
                            (colorChannelCnt == 1 || ldres.GetByteUnsafe(0, xIndex, yIndex) > 0))
                        {
                            BlockRelPosInfo blockPos;

                            // x direction
                            if (ldres.ContainsPixel(xPos, yIndex, out blockPos) && xPos > indexExtent.Start.X)
                            {
                                // Inside the block and away from the range's first column, the
                                // left height is read unchecked. Elsewhere the checked read is
                                // used. Either way an invalid neighbour takes the centre height,
                                // giving zero slope on that side.
                                if (!rpixels.IsValidValueUnsafe(xIndex - 1, yIndex, out h21))
                                    h21 = h22;
                            }
                            else if (rpixels.TryGetValidDouble(xIndex - 1, yIndex, out h21))
                            { }
                            else
                            {
                                h21 = h22;
                            }

                            if (ldres.ContainsPixel(xPos, yIndex, out blockPos) && xPos < indexExtent.End.X)
                            {
                                // Same rule for the right neighbour at the last column of the
                                // range.
                                if (!rpixels.IsValidValueUnsafe(xIndex + 1, yIndex, out h23))
                                    h23 = h22;
                            }
                            else if (rpixels.TryGetValidDouble(xIndex + 1, yIndex, out h23))
                            { }
                            else
                            {
                                h23 = h22;
                            }

                            // y direction
                            if (part.Item1.Y == blockParts.Extent.Start.Y && yIndex == 0 ||
                                xIndex == 0 ||
                                !rpixels.IsValidValueUnsafe(xIndex - 1, yIndex - 1, out h11))
                            {
                                // The upper-left corner falls back to the left height on the first
                                // row of the first block row, at the first column, or when it is
                                // invalid.
                                h11 = h21;
                            }

                            if (part.Item1.Y == blockParts.Extent.Start.Y && yIndex == 0 ||
                                !rpixels.IsValidValueUnsafe(xIndex, yIndex - 1, out h12))
                            {
                                // The upper height falls back to the centre under the same
                                // first-row rule.
                                h12 = h22;
                            }

                            if (part.Item1.Y == blockParts.Extent.Start.Y && yIndex == 0 ||
                                xIndex == part.Item2.Width - 1 ||
                                !rpixels.IsValidValueUnsafe(xIndex + 1, yIndex - 1, out h13))
                            {
                                // The upper-right corner falls back to the right height at the
                                // first row, at the block's last column, or when invalid.
                                h13 = h23;
                            }

                            if (part.Item1.Y == blockParts.Extent.End.Y && yIndex == part.Item2.Height - 1 ||
                                xIndex == 0 ||
                                !rpixels.IsValidValueUnsafe(xIndex - 1, yIndex + 1, out h31))
                            {
                                // The lower corners and lower height use the mirrored rule on the
                                // last row of the last block row.
                                h31 = h21;
                            }

                            if (part.Item1.Y == blockParts.Extent.End.Y && yIndex == part.Item2.Height - 1 ||
                                !rpixels.IsValidValueUnsafe(xIndex, yIndex + 1, out h32))
                            {
                                h32 = h22;
                            }

                            if (part.Item1.Y == blockParts.Extent.End.Y && yIndex == part.Item2.Height - 1 ||
                                xIndex == part.Item2.Width - 1 ||
                                !rpixels.IsValidValueUnsafe(xIndex + 1, yIndex + 1, out h33))
                            {
                                h33 = h23;
                            }

                            // the following might happen on block borders (only caused by save rpixels.TryGetValidDouble) - don't handle it great.
                            if (h12 == noDataVal) h12 = h22;
                            if (h21 == noDataVal) h21 = h22;
                            if (h23 == noDataVal) h23 = h22;
                            if (h32 == noDataVal) h32 = h22;

                            // Sobel gradients over the window. Heights rising 1 per column give RX
                            // = -(2 + 4 + 2) = -8 and RY 0. With cell size 1 and exaggeration 1,
                            // NZ is -8, so the normal leans 45 degrees.
                            var RX = -(h13 - h11 + 2 * (h23 - h21) + h33 - h31);
                            var RY = -(h31 - h11 + 2 * (h32 - h12) + h33 - h13);

                            // Rn is the squared length of the unnormalised normal (RX, RY, NZ).
                            // When it is 0, the highlight is 0 and nothing is written.
                            var Rn = RX * RX + RY * RY + NZ * NZ;

                            double SRn;
                            if (Rn != 0)
                            {
                                // Dot product of the unnormalised normal with the unit light
                                // vector. It feeds both the diffuse grey and the reflection below.
                                var LSn = RX * L.X + RY * L.Y + NZ * L.Z;

                                // The grey shade the highlight below starts from (read back as val): diffuse
                                // light, 255 times the cosine between normal and light, 0 facing away.
                                if (ramp == null && colorChannelCnt == 1)
                                    ldres.GetByteRef(0, xIndex, yIndex) = (byte)Math.Max(0, 255 * LSn / Math.Sqrt(Rn));

                                // LVec = 2 * D( nVec D lVec) - lVec;
                                var LVec = new DVector3(2 * RX * LSn - L.X * Rn,
                                                         2 * RY * LSn - L.Y * Rn,
                                                         2 * NZ * LSn - L.Z * Rn);

                                // With unit L the reflected vector has length Rn exactly, so LVecn
                                // is Rn squared and the division below stays finite whenever Rn is
                                // not 0.
                                var LVecn = LVec.LengthSq();
                                if (LVecn != 0)
                                {
                                    // Highlight from the view vector and the reflection, scaled by
                                    // specular. Negative values, where the view is on the far
                                    // side, are cut to 0.
                                    SRn = DVector3.Dot(V, LVec) * specular / Math.Sqrt(LVecn * Rn);
                                    if (SRn < 0) SRn = 0;
                                }
                                else
                                    SRn = 0;
                            }
                            else
                                SRn = 0;

                            // Everything below, ramp colouring included, runs only for pixels with
                            // a positive highlight. Other pixels keep what is already in the
                            // target.
                            if (SRn > 0)
                            {
                                // A shininess above 1 narrows the highlight for values below 1 and
                                // sharpens it above 1. A shininess of 1 skips the call.
                                if (shininess != 1) SRn = Math.Pow(SRn, shininess);

                                // With an alpha band, only pixels whose alpha exceeds 128 are
                                // brightened.
                                if (alphaChannel < 0 || ldres.GetByteUnsafe(alphaChannel, xIndex, yIndex) > 128)
                                {
                                    // The single channel is used directly. Three channels are
                                    // combined with the Rec. 709 luminance weights, 0.2126, 0.7152
                                    // and 0.0722.
                                    double val;
                                    if (colorChannelCnt == 1)
                                        val = ldres.GetByteUnsafe(0, xIndex, yIndex);
                                    else
                                        val = 0.2126 * ldres.GetByteUnsafe(0, xIndex, yIndex)
                                + 0.7152 * ldres.GetByteUnsafe(1, xIndex, yIndex)
                                + 0.0722 * ldres.GetByteUnsafe(2, xIndex, yIndex);

                                    // The second alternative also demands hasVoidPixels or a
                                    // non-zero first channel. The alpha test here applies only
                                    // when the target has four or more colour channels.
                                    if (val > 1 || ((ambient > 0 || SRn > 0) &&
                                          (colorChannelCnt < 4 || ldres.GetByteUnsafe(alphaChannel, xIndex, yIndex) > 128) &&
                                          (hasVoidPixels || ldres.GetByteUnsafe(0, xIndex, yIndex) > 0)))
                                    {
                                        if (ramp != null)
                                        {
                                            // Replaces the brightness with the normalised height,
                                            // which picks the ramp colour and also scales the
                                            // ambient part.
                                            val = ((h22 - minH) * scaleH);
                                            switch (colorChannelCnt)
                                            {
                                                case 1:
                                                {
                                                    ref byte targetR = ref ldres.GetByteRef(0, xIndex, yIndex);

                                                    if (targetR > 0)
                                                    {
                                                        // Single channel: the ramp's raw value at the height
                                                        // is blended towards 255. A channel already at 0
                                                        // stays 0.
                                                        var rval = ramp.GetRawValueAt(ref val);

                                                        // Example: rval 100, ambient 0.2, val 0.5 and SRn
                                                        // 0.3 give tr1 131 and tr2 162. Both are passed to
                                                        // BandPixels.min with 255.
                                                        var tr1 = (int)(rval + (255 - rval) * ambient);
                                                        var tr2 = (rval + (255 - rval) * (val * ambient + SRn));

                                                        targetR = (byte)BandPixels.min(tr1, tr2, 255);
                                                    }

                                                    break;
                                                }
                                                default:
                                                {
                                                    // Colour ramp: each of the three channels is blended
                                                    // with the same formula as the single-channel case.
                                                    // Channels already at 0 are left unchanged.
                                                    ramp.GetColorAt(ref val, out double rval, out double gval, out double bval, out _);

                                                    ref byte targetR = ref ldres.GetByteRef(0, xIndex, yIndex);
                                                    if (targetR > 0)
                                                    {
                                                        var tr1 = (int)(rval + (255 - rval) * ambient);
                                                        var tr2 = (rval + (255 - rval) * (val * ambient + SRn));
                                                        targetR = (byte)BandPixels.min(tr1, tr2, 255);
                                                    }

                                                    ref byte targetG = ref ldres.GetByteRef(1, xIndex, yIndex);
                                                    if (targetG > 0)
                                                    {
                                                        var tg1 = (int)(gval + (255 - gval) * ambient);
                                                        var tg2 = (gval + (255 - gval) * (val * ambient + SRn));
                                                        targetG = (byte)BandPixels.min(tg1, tg2, 255);
                                                    }

                                                    ref byte targetB = ref ldres.GetByteRef(2, xIndex, yIndex);
                                                    if (targetB > 0)
                                                    {
                                                        var tb1 = (int)(bval + (255 - bval) * ambient);
                                                        var tb2 = (bval + (255 - bval) * (val * ambient + SRn));
                                                        targetB = (byte)BandPixels.min(tb1, tb2, 255);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        else if ((val < 255) && (((int)(val * ambient + SRn + val)) >= 255))
                                        {
                                            // Without a ramp, a pixel whose value val * ambient +
                                            // SRn + val reaches 255 becomes full white. For
                                            // example, val 240, ambient 0.05 and SRn 5 give 257.
                                            switch (colorChannelCnt)
                                            {
                                                case 1:
                                                {
                                                    ref byte targetG = ref ldres.GetByteRef(0, xIndex, yIndex);
                                                    targetG = 255;
                                                    break;
                                                }
                                                default:
                                                {
                                                    // With colour channels only non-zero channels are
                                                    // raised, so a channel already at 0 stays 0.
                                                    ref byte targetR = ref ldres.GetByteRef(0, xIndex, yIndex);
                                                    if (targetR > 0)
                                                        targetR = 255;

                                                    ref byte targetG = ref ldres.GetByteRef(1, xIndex, yIndex);
                                                    if (targetG > 0)
                                                        targetG = 255;

                                                    ref byte targetB = ref ldres.GetByteRef(2, xIndex, yIndex);
                                                    if (targetB > 0)
                                                        targetB = 255;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // One share per block part, and the bar is set to 1 after all parts finish.
                progressbar?.IncrementProgress(progressIncrement);
            });

            if (progressbar != null) progressbar.SetProgress(1.0f);
        }
        finally
        {
            progressbar?.Dispose();
        }
    }

    /// <summary>
    /// Writes slope as percent; CreateSlopeDegree below writes it in degrees through the same
    /// helper.
    /// </summary>
    public void CreateSlopePerc(ProcessInfo processInfo, IBand target, Indices.IndexExtent sourceIndexExtent)
    {
        Generics.Call(createSlopeGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, target, sourceIndexExtent, false, target.GetPixelType(), target.GetBandDataType());
    }

    public void CreateSlopeDegree(ProcessInfo processInfo, IBand target, Indices.IndexExtent sourceIndexExtent)
    {
        Generics.Call(createSlopeGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, target, sourceIndexExtent, true, target.GetPixelType(), target.GetBandDataType());
    }

    private void createSlopeGenHelper<TTargetPixelType, TTargetBandData>(
        ProcessInfo processInfo,
        IBand targetI,
        // sourceIndexExtent is related to target raster and contains start index at source raster for sampling
        Indices.IndexExtent sourceIndexExtent,
        bool inDegree = false
      )
      where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
      where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        CreateSlope(processInfo, (Band<TTargetPixelType, TTargetBandData>)targetI, sourceIndexExtent, inDegree);
    }

    public void CreateSlope<TTargetPixelType, TTargetBandData>(
        ProcessInfo processInfo,
        Band<TTargetPixelType, TTargetBandData> target,
        // sourceIndexExtent is related to target raster and contains start index at source raster for sampling
        Indices.IndexExtent sourceIndexExtent,
        bool inDegree = false
    )
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        // Shared read-only setup for all parts. Each part builds its own NormalComputer over its
        // own pixel accessor.
        var normalComputerInfo = new Algorithms.Helpers.NormalComputerInfo(this, 1);

        var blockParts = target.GetRelevantBlocks(target.getFullIndexExtent(),
            processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

        IProgressBar? progressBar = processInfo.Pbc?.Create("Computing Slope Raster...", ProgressStyle.Continuous);
        try
        {
            float progressIncrement = 1f / blockParts.GetPartCount();
            blockParts.RunForBlocks(processInfo, (targetBlock) =>
            {
                using var targetPixels = target.GetBlockPixels(targetBlock.Item1);

                using var sourcePixels = GetPixels();
                var normalComputer = new Algorithms.Helpers.NormalComputer<TPixelType, TBandData>(sourcePixels, normalComputerInfo);

                var startBlockY = targetBlock.Item2.Start.Y;
                var endBlockY = targetBlock.Item2.End.Y;
                var startBlockX = targetBlock.Item2.Start.X;
                var endBlockX = targetBlock.Item2.End.X;
                // Target pixel (blockX, blockY) samples source pixel (offX + blockX, offY +
                // blockY). With offX 10, target column 0 reads source column 10.
                var offX = sourceIndexExtent.Start.X;
                var offY = sourceIndexExtent.Start.Y;

                for (int blockY = startBlockY; blockY <= endBlockY; blockY++)
                {
                    var y = offY + blockY;
                    for (int blockX = startBlockX; blockX <= endBlockX; blockX++)
                    {
                        var x = offX + blockX;
                        // Source pixels without a valid value leave the target pixel unchanged.
                        if (normalComputer.HasValidValueAt(x, y))
                        {
                            // Both outputs take the ratio of the normal's horizontal length to its
                            // Z component, negated. The percent form scales it by 100, and the
                            // degree form takes its arctangent.
                            var normal = normalComputer.GetNormal(x, y, 1);
                            // Example: horizontal length 0.1 and Z -1 give 10 percent, or
                            // atan(0.1) which is about 5.71 degrees.
                            if (!inDegree)
                                targetPixels.SetDoubleClamped(blockX, blockY,
                                    normal.getVec2().Length() / normal.Z * -100);
                            else
                                targetPixels.SetDoubleClamped(blockX, blockY,
                                    GeometryHelpers.RadianToDegree(Math.Atan(normal.getVec2().Length() / -normal.Z)));
                        }
                    }
                }

                progressBar?.IncrementProgress(progressIncrement);
            });

            progressBar?.SetProgress(1);
        }
        finally
        {
            if (progressBar != null)
                progressBar.Dispose();
        }
    }

    public void CreateAspect(ProcessInfo processInfo, IBand target,
        // sourceIndexExtent is related to target raster and contains start index at source raster for sampling
        Indices.IndexExtent sourceIndexExtent)
    {
        Generics.Call(createAspectGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, target, sourceIndexExtent,
            target.GetPixelType(), target.GetBandDataType());
    }

    private void createAspectGenHelper<TTargetPixelType, TTargetBandData>(
        ProcessInfo processInfo,
        IBand targetI,
        // sourceIndexExtent is related to target raster and contains start index at source raster for sampling
        Indices.IndexExtent sourceIndexExtent
      )
      where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
      where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        CreateAspect(processInfo, (Band<TTargetPixelType, TTargetBandData>)targetI, sourceIndexExtent);
    }

    public void CreateAspect<TTargetPixelType, TTargetBandData>(
        ProcessInfo processInfo,
        Band<TTargetPixelType, TTargetBandData> target,
        // sourceIndexExtent is related to target raster and contains start index at source raster for sampling
        Indices.IndexExtent sourceIndexExtent
    )
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        var normalComputerInfo = new Algorithms.Helpers.NormalComputerInfo(this, 1);

        var blockParts = target.GetRelevantBlocks(target.getFullIndexExtent(),
            processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

        IProgressBar? progressBar = processInfo.Pbc?.Create("Computing Aspect Raster...", ProgressStyle.Continuous);
        try
        {
            float progressIncrement = 1f / blockParts.GetPartCount();
            blockParts.RunForBlocks(processInfo, (targetBlock) =>
            {
                using var targetPixels = target.GetBlockPixels(targetBlock.Item1);

                using var sourcePixels = GetPixels();
                var normalComputer = new Algorithms.Helpers.NormalComputer<TPixelType, TBandData>(sourcePixels, normalComputerInfo);
                {
                    var startBlockY = targetBlock.Item2.Start.Y;
                    var endBlockY = targetBlock.Item2.End.Y;
                    var startBlockX = targetBlock.Item2.Start.X;
                    var endBlockX = targetBlock.Item2.End.X;
                    var offX = sourceIndexExtent.Start.X;
                    var offY = sourceIndexExtent.Start.Y;
                    for (int blockY = startBlockY; blockY <= endBlockY; blockY++)
                    {
                        var y = offY + blockY;
                        for (int blockX = startBlockX; blockX <= endBlockX; blockX++)
                        {
                            var x = offX + blockX;
                            if (normalComputer.HasValidValueAt(x, y))
                            {
                                var normal = normalComputer.GetNormal(x, y, 1);
                                // Result is in degrees from -180 to 180. A normal with X 0 and Y
                                // -1 gives atan2(1, 0), which is 90.
                                targetPixels.SetDoubleClamped(blockX, blockY,
                                    Math.Atan2(-normal.Y, normal.X) * (180 / Math.PI));
                            }
                        }
                    }
                }

                progressBar?.IncrementProgress(progressIncrement);
            });

            progressBar?.SetProgress(1);
        }
        finally
        {
            if (progressBar != null)
                progressBar.Dispose();
        }
    }

    public void SetMask(ProcessInfo processInfo, double searchVal, IBand outputB, double goodValD, int border = 0)
    {
        // The search value is converted to this band's pixel type here; the output value is
        // converted to the mask's type in the helper.
        var searchVal1 = searchVal.FromDouble<TPixelType>();
        Generics.Call(setMaskGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, searchVal1, outputB, goodValD, border, outputB.GetPixelType(), outputB.GetBandDataType());
    }

    private void setMaskGenHelper<TMaskPixelType, TMaskBandData>(
        ProcessInfo processInfo,
        TPixelType searchVal,
        IBand outputBand,
        double goodValDouble,
        int border
      )
      where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
      where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        var output = (Band<TMaskPixelType, TMaskBandData>)outputBand;
        var goodVal = goodValDouble.FromDouble<TMaskPixelType>();
        SetMask(processInfo, searchVal, output, goodVal, border);
    }

    public void SetMask<TMaskPixelType, TMaskBandData>(ProcessInfo processInfo, TPixelType searchVal,
        Band<TMaskPixelType, TMaskBandData> output, TMaskPixelType goodVal, int border)
        where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
        where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        // Iterates over this band's blocks, so each part reads one source block.
        var blockParts = GetRelevantBlocks(getFullIndexExtent(), processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

        IProgressBar? progressBar = processInfo.Pbc?.Create("Creating Mask...", ProgressStyle.Continuous);
        try
        {
            float progressIncrement = 1f / blockParts.GetPartCount();
            blockParts.RunForBlocks(processInfo, (sourceBlock) =>
            {
                using var sourcePixels = GetBlockPixels(sourceBlock.Item1);
                var sourceIndexExtent = sourceBlock.Item2;
                // Shifts the block's extent by border, so source pixel (x, y) lands at output (x +
                // border, y + border). With border 2, source (0,0) goes to output (2,2).
                sourceIndexExtent.Offset(border, border);

                // might return multiple blocks - therefore we create output pixels for every block
                var blockParts2 = output.GetRelevantBlocks(sourceIndexExtent);
                foreach (var targetBlock in blockParts2.EnumerateParts())
                {
                    using var outputPixels = output.GetBlockPixels(targetBlock.Item1);
                    for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                    {
                        for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                        {
                            // Only matching pixels are written; all other output pixels keep their
                            // previous value.
                            if (sourcePixels[x - border, y - border].IsEqual(searchVal))
                                outputPixels[x, y] = goodVal;
                        }
                    }
                }

                progressBar?.IncrementProgress(progressIncrement);
            });
        }
        finally
        {
            if (progressBar != null)
                progressBar.Dispose();
        }
    }

    /// <summary>
    /// Works like SetMask, but marks every valid source pixel at or above the threshold.
    /// </summary>
    public void SetThresholdMask(ProcessInfo processInfo, double threshold, IBand outputB, double greaterOrEqualVal, int border = 0)
    {
        var sThreshold = threshold.FromDouble<TPixelType>();
        Generics.Call(setThresholdMaskGenHelper<DummyNumber, DummyBandData<DummyNumber>>, processInfo, sThreshold, outputB, greaterOrEqualVal, border, outputB.GetPixelType(), outputB.GetBandDataType());
    }

    private void setThresholdMaskGenHelper<TMaskPixelType, TMaskBandData>(
        ProcessInfo processInfo,
        TPixelType searchVal,
        IBand outputBand,
        double greaterOrEqualVal,
        int border
      )
      where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
      where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        var output = (Band<TMaskPixelType, TMaskBandData>)outputBand;
        var greaterOrEqualVal1 = greaterOrEqualVal.FromDouble<TMaskPixelType>();
        SetThresholdMask(processInfo, searchVal, output, greaterOrEqualVal1, border);
    }

    public void SetThresholdMask<TMaskPixelType, TMaskBandData>(ProcessInfo processInfo, TPixelType threshold, Band<TMaskPixelType, TMaskBandData> output, TMaskPixelType greaterOrEqualVal, int border)
        where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
        where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        var sourceIndexExtent1 = getFullIndexExtent();

        var blockParts = GetRelevantBlocks(sourceIndexExtent1, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

        IProgressBar? progressBar = processInfo.Pbc?.Create("Creating Mask...", ProgressStyle.Continuous);
        try
        {
            float progressIncrement = 1f / blockParts.GetPartCount();
            blockParts.RunForBlocks(processInfo, (sourceBlock) =>
            {
                using var sourcePixels = GetBlockPixels(sourceBlock.Item1);
                var sourceIndexExtent = sourceBlock.Item2;
                sourceIndexExtent.Offset(border, border);

                // might return multiple blocks - therefore we create output pixels for every block
                var blockParts2 = output.GetRelevantBlocks(sourceIndexExtent);
                foreach (var targetBlock in blockParts2.EnumerateParts())
                {
                    using var outputPixels = output.GetBlockPixels(targetBlock.Item1);
                    for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                    {
                        for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                        {
                            // Invalid source pixels are skipped, so no-data is never compared with
                            // the threshold.
                            if (sourcePixels.TryGetValidValueUnsafe(x - border, y - border, out var value))
                            {
                                if (value.IsGreaterOrEqual(threshold))
                                    outputPixels[x, y] = greaterOrEqualVal;
                            }
                        }
                    }
                }

                progressBar?.IncrementProgress(progressIncrement);
            });
        }
        finally
        {
            if (progressBar != null)
                progressBar.Dispose();
        }
    }

    /// <summary>
    /// Clips a requested copy to both this band and the source. It updates targetStart and
    /// sourceIndexExtent in place, fills the uncovered target margins with no-data when
    /// insertNoData is set, and picks how pixels are to be copied.
    /// </summary>
    [UnsafeMultiRef]
    public void PrepareInsertData(ProcessInfo processInfo, RasterInformation sourceInfo,
        ref Index2 targetStart, ref IndexExtent sourceIndexExtent,
        bool insertNoData, bool valuesWillBeAdjusted, out InsertDataMode mode)
    {
        // make sourceRect valid
        if (targetStart.X < 0)
        {
            // A negative target start is moved to 0 and the source start moves by the same amount.
            // Target X -3 with source start 0 becomes target 0 and source 3.
            sourceIndexExtent.Start.X -= targetStart.X;
            targetStart.X = 0;
        }
        if (targetStart.Y < 0)
        {
            sourceIndexExtent.Start.Y -= targetStart.Y;
            targetStart.Y = 0;
        }

        var oldValidTargetStart = targetStart; // values that are outside will be set to no data, if insertNoData is set

        // A negative source start is moved to 0 and the target start moves forward by the same
        // amount.
        if (sourceIndexExtent.Start.X < 0)
        {
            targetStart.X -= sourceIndexExtent.Start.X;
            sourceIndexExtent.Start.X = 0;
        }
        if (sourceIndexExtent.Start.Y < 0)
        {
            targetStart.Y -= sourceIndexExtent.Start.Y;
            sourceIndexExtent.Start.Y = 0;
        }

        // Trims the copy to this band: Width 100, target X 95 and source 0..9 give source end 4,
        // covering target columns 95..99.
        if (targetStart.X + sourceIndexExtent.End.X - sourceIndexExtent.Start.X >= Width)
            sourceIndexExtent.End.X = Width - targetStart.X + sourceIndexExtent.Start.X - 1;

        if (targetStart.Y + sourceIndexExtent.End.Y - sourceIndexExtent.Start.Y >= Height)
            sourceIndexExtent.End.Y = Height - targetStart.Y + sourceIndexExtent.Start.Y - 1;

        // Computed before the source-size clipping below, so it still marks where the copy was
        // meant to end.
        var targetEnd = new Index2(targetStart.X + sourceIndexExtent.End.X - sourceIndexExtent.Start.X,
            targetStart.Y + sourceIndexExtent.End.Y - sourceIndexExtent.Start.Y);

        // Trims the extent to the source's own size; this may leave targetEnd beyond what the
        // source can fill.
        if (sourceIndexExtent.End.X >= sourceInfo.Width)
            sourceIndexExtent.End.X = sourceInfo.Width - 1;

        if (sourceIndexExtent.End.Y >= sourceInfo.Height)
            sourceIndexExtent.End.Y = sourceInfo.Height - 1;

        if (insertNoData)
        {
            // set values outside valid input areas to no data
            var noDataVal = NoDataInfo.NoDataValue;
            // Last target column and row actually filled after all clipping.
            int tx2 = targetStart.X + sourceIndexExtent.End.X - sourceIndexExtent.Start.X,
                ty2 = targetStart.Y + sourceIndexExtent.End.Y - sourceIndexExtent.Start.Y;

            // Each strip between the clipped area and the requested target range is set to this
            // band's no-data value. This covers the left, top, right and bottom sides.
            if (oldValidTargetStart.X < targetStart.X)
                SetTo(processInfo, new Indices.IndexExtent(oldValidTargetStart.X, oldValidTargetStart.Y, targetStart.X - 1, targetEnd.Y),
                        noDataVal, false);

            if (oldValidTargetStart.Y < targetStart.Y)
                SetTo(processInfo, new Indices.IndexExtent(oldValidTargetStart.X, oldValidTargetStart.Y, targetEnd.X, targetStart.Y - 1),
                        noDataVal, false);

            if (tx2 < targetEnd.X)
                SetTo(processInfo, new Indices.IndexExtent(tx2 + 1, oldValidTargetStart.Y, targetEnd.X, targetEnd.Y),
                        noDataVal, false);

            if (ty2 < targetEnd.Y)
                SetTo(processInfo, new Indices.IndexExtent(oldValidTargetStart.X, ty2 + 1, targetEnd.X, targetEnd.Y),
                        noDataVal, false);
        }

        // Without source no-data: NoDataIgnored when insertNoData is set, this band has no no-data
        // and values are not adjusted. Otherwise NoDataNotIgnored when insertNoData is set or this
        // band has no-data, else Direct.
        if (!sourceInfo.HasNoDataVal)
            mode = (insertNoData && !NoDataInfo.HasNoDataValue && !valuesWillBeAdjusted) ? InsertDataMode.NoDataIgnored
                        : (insertNoData || NoDataInfo.HasNoDataValue) ? InsertDataMode.NoDataNotIgnored
                        : InsertDataMode.Direct;
        else
        {
            // With source no-data, DirectWithNoData is chosen only for unadjusted inserts with
            // insertNoData set, where this band has no no-data value or the same one. Every other
            // case uses NoDataNotIgnored.
            if (insertNoData && !valuesWillBeAdjusted)
            {
                if (!NoDataInfo.HasNoDataValue ||
                     sourceInfo.DoubleNoDataValue == NoDataInfo.DoubleNoDataValue)
                    mode = InsertDataMode.DirectWithNoData;
                else
                    mode = InsertDataMode.NoDataNotIgnored;
            }
            else
                mode = InsertDataMode.NoDataNotIgnored;
        }
    }

    /// <summary>
    /// Helper method which inserts data from <paramref name="source"/> band into this band.
    /// <see cref="InsertData(QUARONEX.LibGo.Helpers.ProcessInfo,IBand,bool,Index2,bool)"/> HasNoData of
    /// source band has to be taken care of before using this function.
    /// </summary>
    /// <param name="processInfo"></param>
    /// <param name="source"></param>
    /// <param name="insertNoData"></param>
    /// <param name="targetStart"></param>
    /// <param name="requestImmediateWrite"></param>
    public void InsertData(ProcessInfo processInfo, IBand source, bool insertNoData, Indices.Index2 targetStart, bool requestImmediateWrite)
    {
        InsertData(processInfo, source, insertNoData, targetStart, source.Info.getFullIndexExtent(), requestImmediateWrite);
    }

    /// <summary>
    /// Same pixel types skip conversion and take InsertDataSamePixelType. Otherwise a converter for
    /// the two types is created, and its runtime type also selects the generic instantiation.
    /// </summary>
    public void InsertData(ProcessInfo processInfo, IBand source, bool insertNoData, Indices.Index2 targetStart, Indices.IndexExtent sourceIndexExtent, bool requestImmediateWrite)
    {
        if (source.GetPixelType() == GetPixelType())
        {
            Generics.Call(insertDataSamePixelTypeGenHelper<DummyBandData<TPixelType>>, processInfo, source, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite,
                source.GetBandDataType());
        }
        else
        {
            var converter = PixelConverter.CreatePixelConverter(source.GetPixelType(), GetPixelType());
            Generics.Call(insertDataGenHelper<DummyPixelConverter<DummyNumber, TPixelType>, DummyNumber, DummyBandData<DummyNumber>>, processInfo, converter, source, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite,
                converter.GetType(), source.GetPixelType(), source.GetBandDataType());
        }
    }

    /// <summary>
    /// Helper method which inserts data from <paramref name="source"/> band into this band.
    /// <see cref="InsertData(QUARONEX.LibGo.Helpers.ProcessInfo,IBand,bool,Index2,bool)"/> HasNoData of
    /// source band has to be taken care of before using this function.
    /// </summary>
    /// <param name="processInfo"></param>
    /// <param name="source"></param>
    /// <param name="insertNoData"></param>
    /// <param name="targetStart"></param>
    /// <param name="requestImmediateWrite"></param>
    public void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, IBand source, bool insertNoData, Indices.Index2 targetStart, Indices.IndexExtent sourceIndexExtent,
        TValueAdjustment adjustment, bool requestImmediateWrite)
        where TValueAdjustment : struct, IValueAdjustment
    {
        // Source values pass through the adjustment before insertion; the source's types and the
        // adjustment type are resolved at run time.
        Generics.Call(insertAdjustedDataGenHelper<DummyNumber, DummyBandData<DummyNumber>, TValueAdjustment>, processInfo, source, insertNoData, targetStart, sourceIndexExtent, adjustment, requestImmediateWrite,
            source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment));
    }

    private void insertAdjustedDataGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(
        ProcessInfo processInfo, IBand source, bool insertNoData, Indices.Index2 targetStart, Indices.IndexExtent sourceIndexExtent,
        TValueAdjustment adjustment, bool requestImmediateWrite)
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        // Clamps adjusted values into this band's pixel type, using this band's no-data settings.
        InsertData(processInfo, new ClampedAdjustedValueConverter<TSourcePixelType, TPixelType, TValueAdjustment>(NoDataInfo, adjustment),
                (Band<TSourcePixelType, TSourceBandData>)source, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
    }

    private void insertDataGenHelper<TConverter, TSourcePixelType, TSourceBandData>(
        ProcessInfo processInfo, object converter, IBand source, bool insertNoData, Indices.Index2 targetStart, Indices.IndexExtent sourceIndexExtent,
        bool requestImmediateWrite)
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        InsertData(processInfo, (TConverter)converter,
                (Band<TSourcePixelType, TSourceBandData>)source, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
    }

    private void insertDataSamePixelTypeGenHelper<TSourceBandData>(
        ProcessInfo processInfo, IBand source, bool insertNoData, Indices.Index2 targetStart, Indices.IndexExtent sourceIndexExtent,
        bool requestImmediateWrite)
        where TSourceBandData : struct, IBandData<TPixelType>
    {
        InsertDataSamePixelType(processInfo,
                (Band<TPixelType, TSourceBandData>)source, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
    }


    /// <summary>
    /// Always builds a converter, even for equal pixel types. The typed overload reads
    /// IsSamePixelTypeWithoutAdjustment from it to decide whether values can be copied directly.
    /// </summary>
    public void InsertResampled(ProcessInfo processInfo,
        IBand source, ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        bool requestImmediateWrite)
    {
        var converter = PixelConverter.CreatePixelConverter(source.GetPixelType(), GetPixelType());
        Generics.Call(insertResampledGenHelper<DummyPixelConverter<DummyNumber, TPixelType>, DummyNumber, DummyBandData<DummyNumber>>, processInfo, converter, source, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite, converter.GetType(),
            source.GetPixelType(), source.GetBandDataType());
    }
    private void insertResampledGenHelper<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo,
        object converter,
        IBand source, ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        bool requestImmediateWrite)
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        InsertResampled(processInfo,
            (TConverter)converter,
            (Band<TSourcePixelType, TSourceBandData>)source, type, noDataThresh, insertNoData,
            targetIndexExtent,
            requestImmediateWrite);
    }

    public void InsertAdjustedResampled<TValueAdjustment>(ProcessInfo processInfo,
        IBand source, ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent indexExtent,
        TValueAdjustment adjustment, bool requestImmediateWrite)
        where TValueAdjustment : struct, IValueAdjustment
    {
        Generics.Call(insertAdjustedResampledGenHelper<DummyNumber, DummyBandData<DummyNumber>, TValueAdjustment>, processInfo,
            source, type, noDataThresh, insertNoData, indexExtent,
            adjustment, requestImmediateWrite, source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment));
    }

    private void insertAdjustedResampledGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(ProcessInfo processInfo,
        IBand source, ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent indexExtent,
        TValueAdjustment adjustment, bool requestImmediateWrite)
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        InsertResampled(processInfo,
            new ClampedAdjustedValueConverter<TSourcePixelType, TPixelType, TValueAdjustment>(NoDataInfo, adjustment),
            (Band<TSourcePixelType, TSourceBandData>)source, type, noDataThresh, insertNoData,
            indexExtent,
            requestImmediateWrite);
    }

    public void InsertResampled<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo,
        TConverter converter,
        Band<TSourcePixelType, TSourceBandData> source, ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        bool requestImmediateWrite)
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        // Work follows this band's blocks within the target extent. An extent touching no block
        // returns before a progress bar is created.
        var blockParts = GetRelevantBlocks(targetIndexExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

        var blockCount = blockParts.GetPartCount();
        if (blockCount == 0)
            return;

        // The default picks AreaResample when a target cell spans at least 3 source cells on
        // either axis, otherwise Bilinear. Cells of 30 over 10 give 3, so AreaResample.
        if (type == ResamplingTypes.Default)
        {
            var rsx = Info.CellSize.X / source.Info.CellSize.X;

            if (Info.CellSize.Y / source.Info.CellSize.Y >= 3 || rsx >= 3)
                type = ResamplingTypes.AreaResample;
            else
                type = ResamplingTypes.Bilinear;
        }

        IProgressBar? progressBar = processInfo.Pbc?.Create(ResLibGoStrings.Resampling_Raster, ProgressStyle.Continuous);
        try
        {
            float progressIncrement = 1f / blockCount;
            bool canCopyValuesSamePixelType = converter.IsSamePixelTypeWithoutAdjustment;
            blockParts.RunForBlocks(processInfo, (targetBlockInfo) =>
            {
                using var targetBlock = GetBlockPixels(targetBlockInfo.Item1);
                // Fills one target block from the source. RequestWriteOnDispose then makes the
                // disposal at the end of the part write it, immediately if requested.
                RasterBlockHelpers.InsertResampled(converter, targetBlock, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
                targetBlock.RequestWriteOnDispose(requestImmediateWrite);
                progressBar?.IncrementProgress(progressIncrement);
            });
        }
        finally
        {
            if (progressBar != null)
                progressBar.Dispose();
        }
    }

    public void InsertTransformed(ProcessInfo processInfo,
        QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
        IBand source, ProjectionQuality projectionQuality,
        ResamplingTypes resamplingType, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        bool requestImmediateWrite)
    {
        // Like InsertResampled, the converter is built for any pair of pixel types and its runtime
        // type picks the instantiation.
        var converter = PixelConverter.CreatePixelConverter(source.GetPixelType(), GetPixelType());
        Generics.Call(insertTransformedGenHelper<DummyPixelConverter<DummyNumber, TPixelType>, DummyNumber, DummyBandData<DummyNumber>>, processInfo, converter, transf, source, projectionQuality, resamplingType, noDataThresh, insertNoData,
            targetIndexExtent, requestImmediateWrite, converter.GetType(), source.GetPixelType(), source.GetBandDataType());
    }

    private void insertTransformedGenHelper<TConverter, TSourcePixelType, TSourceBandData>(
        ProcessInfo processInfo,
        object converter,
        QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
        IBand source, ProjectionQuality projectionQuality,
        ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        bool requestImmediateWrite)
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        InsertTransformed(processInfo,
            (TConverter)converter,
            transf,
            (Band<TSourcePixelType, TSourceBandData>)source, projectionQuality,
            type, noDataThresh, insertNoData,
            targetIndexExtent,
            requestImmediateWrite);
    }

    public void InsertAdjustedTransformed<TValueAdjustment>(ProcessInfo processInfo,
        QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
        IBand source, ProjectionQuality projectionQuality,
        ResamplingTypes resamplingType, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        TValueAdjustment adjustment, bool requestImmediateWrite)
        where TValueAdjustment : struct, IValueAdjustment
    {
        Generics.Call(insertAdjustedTransformedGenHelper<DummyNumber, DummyBandData<DummyNumber>, TValueAdjustment>, processInfo, transf, source, projectionQuality, resamplingType, noDataThresh, insertNoData,
            targetIndexExtent, adjustment, requestImmediateWrite, source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment));
    }

    private void insertAdjustedTransformedGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(
        ProcessInfo processInfo,
        QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
        IBand source, ProjectionQuality projectionQuality,
        ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        TValueAdjustment adjustment, bool requestImmediateWrite)
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        InsertTransformed(processInfo,
            new ClampedAdjustedValueConverter<TSourcePixelType, TPixelType, TValueAdjustment>(NoDataInfo, adjustment),
            transf,
            (Band<TSourcePixelType, TSourceBandData>)source, projectionQuality,
            type, noDataThresh, insertNoData,
            targetIndexExtent,
            requestImmediateWrite);
    }

    public void InsertTransformed<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo,
        TConverter converter,
        QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
        Band<TSourcePixelType, TSourceBandData> source, ProjectionQuality projectionQuality,
        ResamplingTypes type, double noDataThresh, bool insertNoData,
        Indices.IndexExtent targetIndexExtent,
        bool requestImmediateWrite)
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        // Unlike InsertResampled, the default here is always Bilinear, with no check of cell size
        // ratios.
        if (type == ResamplingTypes.Default)
            type = ResamplingTypes.Bilinear;

        // A null transform means source and target share a coordinate system, so plain resampling
        // is used.
        if (transf == null)
        {
            // no transformation necessary, just resize raster
            InsertResampled(processInfo,
                converter,
                source, type, noDataThresh, insertNoData,
                targetIndexExtent, requestImmediateWrite);
        }
        else
        {
            var blockParts = GetRelevantBlocks(targetIndexExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

            var blockCount = blockParts.GetPartCount();
            if (blockCount == 0)
                return;

            IProgressBar? progressBar = processInfo.Pbc?.Create(ResLibGoStrings.Resampling_Raster, ProgressStyle.Continuous);
            try
            {
                float progressIncrement = 1f / blockCount;
                // Values can be copied directly only for unadjusted values of the same pixel type.
                bool canCopyValuesSamePixelType = !converter.ValuesWillBeAdjusted && typeof(TPixelType) == typeof(TSourcePixelType);
                // The thread-local state is a coordinate transform. Its init delegate gives null,
                // and the final delegate disposes any transform a worker created.
                blockParts.RunForBlocks<QUARONEX.LibGo.CoordinateSystems.ICoordTransform>(processInfo, (targetBlockInfo, state, threadTransform) =>
                {
                    QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf1 = null;
                    // Without a loop state the shared transform is used directly and is never
                    // disposed here. With one, each worker creates its own copy once and keeps it
                    // as its local state.
                    if (threadTransform == null)
                    {
                        if (state == null)
                            transf1 = transf;
                        else
                        {
                            transf1 = threadTransform = transf.CreateVersionForOtherThread();
                        }
                    }
                    else
                    {
                        transf1 = threadTransform;
                    }

                    using var targetBlock = GetBlockPixels(targetBlockInfo.Item1);
                    RasterBlockHelpers.InsertTransformed(Info,
                        converter, targetBlock, projectionQuality,
                        transf1, type, noDataThresh, insertNoData, canCopyValuesSamePixelType,
                        source);
                    targetBlock.RequestWriteOnDispose(requestImmediateWrite);

                    progressBar?.IncrementProgress(progressIncrement);

                    return threadTransform;
                },
                () => null,
                (threadTransf) =>
                {
                    if (threadTransf != null)
                        threadTransf.Dispose();
                });
            }
            finally
            {
                if (progressBar != null)
                    progressBar.Dispose();
            }
        }
    }

    /// <summary>
    /// This band is the source here, writing converted values into a block of another raster
    /// described by targetInfo.
    /// </summary>
    public void InsertTransformed<TTargetPixelType, TConverter>(RasterInformation targetInfo,
        TConverter converter,
        BlockPixels<TTargetPixelType> targetBlock,
        ProjectionQuality projectionQuality,
        QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
        ResamplingTypes type, double noDataThresh, bool insertNoData,
        bool canCopyValuesSamePixelType)
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TConverter : struct, IPixelConverter<TPixelType, TTargetPixelType>
    {
        RasterBlockHelpers.InsertTransformed(targetInfo,
            converter, targetBlock, projectionQuality,
            transf, type, noDataThresh, insertNoData, canCopyValuesSamePixelType,
            this);
    }


    /// <summary>
    /// Creates a reduced version of this <see cref="QUARONEX.LibGo.Data.Raster.Band">DataRaster band</see> in <paramref name="targetBand"/> <see cref="QUARONEX.LibGo.Data.Raster.Band">DataRaster band</see>,
    /// where <paramref name="targetBand"/> is smaller than this <see cref="QUARONEX.LibGo.Data.Raster.Band">DataRaster band</see> (e.g. half the width and height).
    /// </summary>
    /// <param name="processInfo"></param>
    /// <param name="targetBand"></param>
    /// <exception cref="System.Exception"></exception>
    public void CreateReduced(ProcessInfo processInfo,
        IBand targetBand
      )
    {
        // Only the target's band-data type is resolved, so the target must share this band's pixel
        // type.
        Generics.Call(createReducedGenHelper<DummyBandData<TPixelType>>, processInfo, targetBand, targetBand.GetBandDataType());
    }

    private void createReducedGenHelper<TTargetBandData>(
        ProcessInfo processInfo,
        IBand targetBandI
      )
      where TTargetBandData : struct, IBandData<TPixelType>
    {
        CreateReduced(processInfo, (Band<TPixelType, TTargetBandData>)targetBandI);
    }

    public void CreateReduced<TTargetBandData>(ProcessInfo processInfo,
        Band<TPixelType, TTargetBandData> target
      )
      where TTargetBandData : struct, IBandData<TPixelType>
    {
        // The size ratio must be a whole number: width 101 to 51 gives 100 / 50 = 2. Width 100 to
        // 50 gives 99 / 49, which is not whole, so the method throws.
        double factorW = (double)(Width - 1) / (target.Width - 1);
        double factorH = (double)(Height - 1) / (target.Height - 1);

        int factorWInt = (int)factorW;
        int factorHInt = (int)factorH;
        if (factorWInt != factorW || factorHInt != factorH)
            throw new System.Exception("Reduction not possible.");

        var blockParts = target.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);

        IProgressBar? progressBar = processInfo.Pbc?.Create(ResLibGoStrings.Resampling_Raster, ProgressStyle.Continuous);
        try
        {
            float progressIncrement = 1f / blockParts.GetPartCount();
            blockParts.RunForBlocks(processInfo, (targetBlock) =>
            {
                using var targetPixels = target.GetBlockPixels(targetBlock.Item1);

                using var sourcePixels = GetPixels();
                for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                {
                    for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                    {
                        // Nearest sampling without averaging: target (x, y) takes source (2x, 2y)
                        // for a factor of 2.
                        targetPixels[x, y] = sourcePixels[factorWInt * x, factorHInt * y];
                    }
                }
                progressBar?.IncrementProgress(progressIncrement);
            });

            progressBar?.SetProgress(1d);
        }
        finally
        {
            if (progressBar != null)
                progressBar.Dispose();
        }
    }

    public int CutWithMask(IBand mask, double maskValue, double newValue)
    {
        return (int)Generics.Call(cutWithMaskGenHelper<DummyNumber, DummyBandData<DummyNumber>>, mask, maskValue, newValue,
            mask.GetPixelType(), mask.GetBandDataType());
    }

    private int cutWithMaskGenHelper<TMaskPixelType, TMaskBandData>(IBand maskI, double maskValue, double newValue)
        where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
        where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        var mask = (Band<TMaskPixelType, TMaskBandData>)maskI;
        return CutWithMask(mask, maskValue.FromDouble<TMaskPixelType>(), newValue.FromDouble<TPixelType>());
    }

    /// <summary>
    /// Sets every pixel where the mask equals maskValue to newValue and returns how many were set.
    /// The mask must match this band's size.
    /// </summary>
    public int CutWithMask<TMaskPixelType, TMaskBandData>(Band<TMaskPixelType, TMaskBandData> mask, TMaskPixelType maskValue, TPixelType newValue)
        where TMaskPixelType : unmanaged, System.Numerics.IBinaryNumber<TMaskPixelType>
        where TMaskBandData : struct, IBandData<TMaskPixelType>
    {
        if (mask.Width != Width || mask.Height != Height)
            throw new System.Exception("Mask has different size");

        int totalCnt = 0;

        var blockParts = GetAllBlocks(SplitBlockMode.None);
        blockParts.RunForBlocks(ProcessInfo.NoDialog, (part) =>
        {
            int cnt = 0;
            // A block of this band may overlap several mask blocks, so each overlapping mask block
            // is handled with its own accessors.
            foreach (var newBlock in mask.GetRelevantBlocks(part.Item2, SplitBlockMode.None).EnumerateParts())
            {
                using var targetPixels = GetBlockPixels(part.Item1);
                using var maskPixels = mask.GetBlockPixels(newBlock.Item1);

                for (int y = newBlock.Item2.Start.Y; y <= newBlock.Item2.End.Y; y++)
                {
                    for (int x = newBlock.Item2.Start.X; x <= newBlock.Item2.End.X; x++)
                    {
                        if (maskPixels[x,y].IsEqual(maskValue))
                        {
                            targetPixels[x,y] = newValue;
                            cnt++;
                        }
                    }
                }
            }
            // Per-part counts are summed atomically, so the total stays correct if parts run at
            // the same time.
            System.Threading.Interlocked.Add(ref totalCnt, cnt);
        });

        return totalCnt;
    }

    public void SetAllTo(ProcessInfo processInfo, double val, bool requestImmediateWrite)
    {
        SetTo(processInfo, getFullIndexExtent(), val, requestImmediateWrite);
    }

    public void SetTo(ProcessInfo processInfo, in Indices.IndexExtent indexExtent, double val, bool requestImmediateWrite)
    {
        SetTo(processInfo, indexExtent, val.FromDouble<TPixelType>(), requestImmediateWrite);
    }

    public void SetAllTo(ProcessInfo processInfo, TPixelType val, bool requestImmediateWrite)
    {
        SetTo(processInfo, getFullIndexExtent(), val, requestImmediateWrite);
    }

    /// <summary>
    /// Each block within the extent is filled with one value. A write is then requested on dispose,
    /// immediately if asked.
    /// </summary>
    public void SetTo(ProcessInfo processInfo, in Indices.IndexExtent indexExtent, TPixelType val, bool requestImmediateWrite)
    {
        var blockParts = GetRelevantBlocks(indexExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);
        blockParts.RunForBlocks(processInfo, (tuple) =>
        {
            using var pixels = GetBlockPixels(tuple.Item1);
            pixels.SetRangeUnsafe(tuple.Item2, val);
            pixels.RequestWriteOnDispose(requestImmediateWrite);
        });
    }

    public long ReplaceValueWith(ProcessInfo processInfo, double oldValD, double newValD, bool requestImmediateWrite)
    {
        return ReplaceValueWith(processInfo, getFullIndexExtent(), oldValD, newValD, requestImmediateWrite);
    }

    /// <summary>
    /// Both values are converted to the pixel type first. If they are equal after conversion,
    /// nothing is touched and 0 is returned.
    /// </summary>
    public long ReplaceValueWith(ProcessInfo processInfo, in Indices.IndexExtent indexExtent, double oldValD, double newValD, bool requestImmediateWrite)
    {
        long cnt = 0;

        var oldVal = oldValD.FromDouble<TPixelType>();
        var newVal = newValD.FromDouble<TPixelType>();
        if (oldVal.IsDifferent(newVal))
        {
            var blockParts = GetRelevantBlocks(indexExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);
            blockParts.RunForBlocks(processInfo, (tuple) =>
            {
                using var pixels = GetBlockPixels(tuple.Item1);
                long tcnt = 0;
                for (int y = tuple.Item2.Start.Y; y <= tuple.Item2.End.Y; y++)
                {
                    for (int x = tuple.Item2.Start.X; x <= tuple.Item2.End.X; x++)
                    {
                        // Works on a reference to the stored value, so matches are replaced in
                        // place without a separate write call.
                        ref var value = ref pixels.GetRefValueUnsafe(x, y);
                        if (value.IsEqual(oldVal))
                        {
                            value = newVal;
                            tcnt++;
                        }
                    }
                }
                pixels.RequestWriteOnDispose(requestImmediateWrite);

                // Per-block counts are summed atomically into the total returned.
                System.Threading.Interlocked.Add(ref cnt, tcnt);
            });
        }

        return cnt;
    }

    public bool HasData(ProcessInfo processInfo)
    {
        // Without a no-data value every pixel counts as data, so the answer is true at once.
        if (!NoDataInfo.HasNoDataValue)
            return true;

        var blockParts = GetAllBlocks(SplitBlockMode.None);
        bool hasData = false;
        blockParts.RunForBlocks(processInfo, (part, state) =>
        {
            // A part starting after data was found elsewhere returns at once. The first valid
            // pixel also stops the loop through its state when one is given.
            if (hasData)
                return;

            // Blocks the storage reports as having no data yield null and are skipped unread.
            using var pixels = GetBlockPixelsIfHasData(part.Item1);
            if (pixels is not null)
            {
                for (int y = part.Item2.Start.Y; y <= part.Item2.End.Y; y++)
                {
                    for (int x = part.Item2.Start.X; x <= part.Item2.End.X; x++)
                    {
                        if (pixels.IsValidValueUnsafe(x, y))
                        {
                            hasData = true;
                            state?.Stop();
                            return;
                        }
                    }
                }
            }
        });
        return hasData;
    }

    /// <summary>
    /// Scans this band for pixels equal to searchValD and marks those accepted by the region test
    /// with 1 in a new one-band temporary raster of the given pixel type. It also returns their
    /// count and bounding box. The caller owns the returned raster. If no pixel is marked, the
    /// minimums stay int.MaxValue and the maximums int.MinValue.
    /// </summary>
    public DataRaster CreateMeanPlaneMask(double searchValD, int borderMP, RasterPixelType pixelType,
        out int mpCount, out int xMin, out int yMin, out int xMax, out int yMax,
        ThreadSafeCacheManager? cacheManager = null, BandDataMode? bandDataMode = null)
    {
        var maskN = RasterCreator.CreateTmpRaster(new RasterInformation(Info, pixelType, 0, 1), cacheManager, bandDataMode);

        try
        {
            using var maskPixels = GetPixels();
            using var band5 = maskN[0].GetPixels();

            Indices.Index2[] searchArr0, searchArr1, searchArr2, searchArr3;

            Indices.Index2.createCircleIndicesXFast(borderMP, out searchArr0, out searchArr1, out searchArr2, out searchArr3);

            mpCount = 0;

            double multC = (borderMP + 1) * borderMP;
            var lastGoodRel = new Indices.Index2(-16384, -16384);

            int xStart = 0, yStart = 0;
            // Exclusive ends: the loops below run to Width - 1 and Height - 1.
            int xEnd = Width, yEnd = Height;
            var searchVal = searchValD.FromDouble<TPixelType>();
            xMin = int.MaxValue;
            yMin = int.MaxValue;
            xMax = int.MinValue;
            yMax = int.MinValue;

            bool goodL, goodU;
            for (int y = yStart; y < yEnd; y++)
            {
                goodL = false;

                for (int x = xStart; x < xEnd; x++)
                {
                    if (maskPixels[x, y].IsEqual(searchVal))
                    {
                        // The pixel above counts as accepted when the new mask holds a valid value
                        // there; row 0 has none.
                        if (y > 0) goodU = band5.IsValidValue(x, y - 1); else goodU = false;

                        // The chain mirrors CreateBufferedVersion, but uses IsRegionEmptySafe on
                        // this band's pixels. With neither neighbour accepted and lastGoodRel in
                        // range, no search runs and goodL keeps its previous value.
                        if (goodL && goodU)
                            goodL = maskPixels.IsRegionEmptySafe(searchArr3, x, y, searchVal, out lastGoodRel);
                        else if (goodL)
                            goodL = maskPixels.IsRegionEmptySafe(searchArr2, x, y, searchVal, out lastGoodRel);
                        else if (goodU)
                            goodL = maskPixels.IsRegionEmptySafe(searchArr1, x, y, searchVal, out lastGoodRel);
                        else if (!lastGoodRel.isInRange(x, y, multC))
                            goodL = maskPixels.IsRegionEmptySafe(searchArr0, x, y, searchVal, out lastGoodRel);

                        if (goodL)
                        {
                            mpCount++;

                            band5.SetByte(x, y, 1);
                            if (x > xMax) xMax = x;
                            if (y > yMax) yMax = y;
                            if (x < xMin) xMin = x;
                            if (y < yMin) yMin = y;
                        }
                    }
                    else
                        goodL = false;
                }
            }
            return maskN;
        }
        catch
        {
            // On any exception the temporary raster is discarded before rethrowing, so no
            // half-built mask is left behind.
            maskN.Discard();
            throw;
        }
    }

    public BandStats? TryGetStats(GetStatsMode statsMode)
    {
        // Uses NoDialog, so no progress is shown, and forces nothing.
        return TryGetStats(ProcessInfo.NoDialog, false, false, statsMode);
    }

    public BandStats? TryGetStats(ProcessInfo processInfo,
        bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        // Either force flag bypasses the stored statistics and goes through ComputeStats, which
        // may still return stored values when they suffice.
        if (forceStatsComputation || forceHistComputation)
            return ComputeStats(processInfo, forceHistComputation, statsMode);
        else
        {
            var retS = Raster.Stats.GetBandStats(BandIndex);

            // Stats are computed and recorded only for unedited bands that have none yet (and not
            // with GetStatsMode.None); edited bands return what is stored, which may be null.
            if (!WasEdited && retS == null && (statsMode & GetStatsMode.None) == 0)
            {
                return dataClass.ComputeStatistics(processInfo, BandIndex, DataBandIndex, allowCachedStats: true,
                    forceComputation: false, Raster.getFullIndexExtent(), withHist: false, statsMode);
            }

            return retS;
        }
    }


    /// <summary>
    /// Full statistics (the form callers of another version use).
    /// </summary>
    public BandStats ComputeStats(ProcessInfo processInfo, bool withHist = false) => ComputeStats(processInfo, withHist, GetStatsMode.Full);

    public BandStats ComputeStats(ProcessInfo processInfo, GetStatsMode statsMode)
    {
        return ComputeStats(processInfo, false, statsMode);
    }

    public BandStats ComputeStats(ProcessInfo processInfo, bool withHist, GetStatsMode statsMode)
    {
        // Recomputes when nothing is stored, when a histogram is wanted but missing, or when
        // stored stats are approximate and Full is requested. Otherwise the stored object is
        // returned.
        var s = Raster.Stats.GetBandStats(BandIndex);
        if (s == null || (withHist && s.hist == null) || (s.isApprox && statsMode == GetStatsMode.Full))
        {
            return dataClass.ComputeStatistics(processInfo, BandIndex, DataBandIndex, allowCachedStats: true,
                forceComputation: true, Raster.getFullIndexExtent(), withHist, statsMode);
        }
        else
        {
            return s;
        }
    }

    /* DataRaster functions */

    public BandStats ComputeStatistics(ProcessInfo processInfo, bool forceComputation, in Indices.IndexExtent indexExtent, bool withHist, GetStatsMode statsMode)
    {
        // Statistics for an arbitrary extent; cached stats may be used unless forceComputation is
        // set.
        return dataClass.ComputeStatistics(processInfo, BandIndex, DataBandIndex, allowCachedStats: true, forceComputation,
            indexExtent,
   withHist,
            statsMode);
    }

    public BandStats ComputeApproxPartStatistics(ProcessInfo processInfo, bool forceComputation, ref Indices.IndexExtent indexExtent, bool withHist, GetStatsMode statsMode)
    {
        // The extent is widened or narrowed to block borders first. As it is passed by ref, the
        // caller sees the snapped extent.
        dataClass.SnapIndexExtentToBlocks(ref indexExtent);
        return dataClass.ComputeStatistics(processInfo, BandIndex, DataBandIndex, allowCachedStats: true, forceComputation, indexExtent,
            withHist,
            statsMode);
    }

    public Dictionary<double, UniqueValueInfo> ComputeUniqueValueCounts(ProcessInfo processInfo, bool removeNoDataCount)
    {
        var ret = new Dictionary<double, UniqueValueInfo>();
        // Integer bands can reuse a histogram whose bins are exactly one unit wide: each non-empty
        // bin gives one value with its count, and no pixel scan is needed.
        if (RasterInformation.IsIntegerPixelType(Info.PixelType))
        {
            var stats = TryGetStats(processInfo, false, false, GetStatsMode.Full | GetStatsMode.ComputeHistogram);
            if (stats?.hist is not null && stats.hist.BinCount > 0)
            {
                var hist = stats.hist;
                hist.GetBinBorder(0, out double min, out double max);
                var binBorder = max - min;
                // Bins of any other width cannot give exact values, so the code falls through to
                // the full scan.
                if (binBorder == 1)
                {
                    for (int i = 0; i < hist.BinCount; i++)
                    {
                        if (hist.GetCount(i) > 0)
                        {
                            var middle = hist.GetBinIntegerMiddle(i);
                            ret.Add(middle, new UniqueValueInfo() { Value = middle, Count = (long)hist.GetCount(i) });
                        }
                    }
                    if (removeNoDataCount && NoDataInfo.HasNoDataValue)
                        ret.Remove(NoDataInfo.DoubleNoDataValue);

                    return ret;
                }
            }
        }

        // Full scan: every pixel is counted under its value as a double, no-data included, and
        // blocks are read one after another.
        var blockParts = GetAllBlocks(SplitBlockMode.None);
        foreach (var item in blockParts.EnumerateParts())
        {
            using var pixels = GetBlockPixels(item.Item1);

            for (int y = item.Item2.Start.Y; y <= item.Item2.End.Y; y++)
            {
                for (int x = item.Item2.Start.X; x <= item.Item2.End.X; x++)
                {
                    double value = pixels[x, y].ToDouble();
                    if (ret.TryGetValue(value, out var uvi))
                        uvi.Count++;
                    else
                        ret.Add(value, new UniqueValueInfo() { Value = value, Count = 1 });
                }
            }

            // Cancellation is checked after each block.
            processInfo.ThrowIfCancellationRequested();
        }

        // No-data is removed only at the end, and only when asked and when the band has a no-data
        // value.
        if(removeNoDataCount && NoDataInfo.HasNoDataValue)
            ret.Remove(NoDataInfo.DoubleNoDataValue);
        return ret;
    }

    void IBand<TPixelType>.SetTo(ProcessInfo processInfo, in Indices.IndexExtent indexExtent, TPixelType val, bool requestImmediateWrite = false)
        => SetTo(processInfo, indexExtent, val, requestImmediateWrite);

    
    Indices.BlockIndexExtentParts IBand.GetRelevantBlocks(in Indices.IndexExtent indexExtent, SplitBlockMode splitMode = SplitBlockMode.None)
        => GetRelevantBlocks(in indexExtent, splitMode);

    void IBand.SetTo(ProcessInfo processInfo, in Indices.IndexExtent indexExtent, double val, bool requestImmediateWrite = false)
        => SetTo(processInfo, in indexExtent, val, requestImmediateWrite);

    long IBand.ReplaceValueWith(ProcessInfo processInfo, in Indices.IndexExtent indexExtent, double oldValD, double newValD, bool requestImmediateWrite = false)
        => ReplaceValueWith(processInfo, in indexExtent, oldValD, newValD, requestImmediateWrite);

    BandStats IBand.ComputeStatistics(ProcessInfo processInfo, bool forceComputation, in Indices.IndexExtent indexExtent, bool withHist, GetStatsMode statsMode)
        => ComputeStatistics(processInfo, forceComputation, indexExtent, withHist, statsMode);
}
