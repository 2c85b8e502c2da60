namespace QUARONEX.LibGo.Data.Raster;

using Collections;
using Helpers;
using Helpers.GenericMath;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUARONEX.LibGo.Indices;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using static Helpers.BackportHelpers;
using static QUARONEX.LibGo.Helpers.GenericMath.GenericMath;
using static NumericConverters.NumConverter;

/// <summary>
/// Provides information about the raster band.
/// </summary>
public sealed partial class RasterBand<TPixelType, TBandData>
        : RasterDataInfo<TPixelType>, IRasterBand<TPixelType>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    where TBandData : struct, IRasterBandData<TPixelType>
{
    private TBandData bandData;
    private BandInfo bandInfo;

    public Type GetPixelType() => typeof(TPixelType);
    public Type GetBandDataType() => typeof(TBandData);

    #region public properties

    public RasterData<TPixelType, TBandData> Parent { get; }

    /// <summary>
    /// Returns the index of the band, i.e. the number of the band. Counting starts with zero.
    /// </summary>
    public int BandIndex { get; }

    /// <summary>
    /// Returns the index of the data-band, i.e. the number of the band within the band data. Counting starts with zero.
    /// </summary>
    public int DataBandIndex { get; }

    #endregion public properties

    #region public methods

    /// <summary>
    /// Initializes a new instance of the <see cref="RasterBand{TPixelType,TBandData}"/> class.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="bandIndex">The band index.</param>
    /// <param name="dataBandIndex">The data-band index.</param>
    /// <param name="bandData">The band data.</param>
    /// <param name="bandInfo">band info.</param>
    public RasterBand(RasterData<TPixelType, TBandData> parent, int bandIndex, int dataBandIndex, TBandData bandData, BandInfo bandInfo)
        : base(parent, 1)
    {
        Parent = parent;
        BandIndex = bandIndex;
        DataBandIndex = dataBandIndex;
        this.bandData = bandData;
        this.bandInfo = bandInfo;
    }

    /// <inheritdoc />
    public override bool SetNoDataVal(double? newNoDataVal)
    {
        // The no-data value belongs to the parent raster, so individual bands refuse to change it.
        throw new NotSupportedException("Changing NoDataValue of RasterBand is not supported. Call on RasterData instead.");
    }

    /// <summary>
    /// Enumerates all relevant blocks that intersect <paramref name="indexExtent" /> and returns the intersection size and offsets.
    /// </summary>
    /// <param name="indexExtent">The index extent of required pixels.</param>
    /// <param name="splitSimple">If set to <c>true</c> it tries to split into blocks along a single axis.</param>
    /// <returns>The enumerable containing the block indices and their relative extents.</returns>
    public IEnumerable<(Index2 blockIndex, IndexExtent relExtent)> EnumerateRelevantBlocks(in IndexExtent indexExtent, bool splitSimple)
        => bandData.EnumerateRelevantBlocks(in indexExtent, splitSimple);

    /// <summary>
    /// Returns the pixels of the requested block. 
    /// </summary>
    /// <param name="bindex">The index of the requested block.</param>
    /// <returns><see cref="RasterBlockPixels{TPixelType}"/>.</returns>
    public RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex)
        => bandData.GetBlockPixels(bindex, DataBandIndex);

    RasterInformation IRasterBand.Info => this;
    IRasterBlockPixels IRasterBand.GetBlockPixels(Index2 bindex) => GetBlockPixels(bindex);
    IRasterBandPixels IRasterBand.GetPixels() => GetPixels();

    /// <summary>
    /// Each call creates a new pixel accessor, and the caller must dispose it.
    /// </summary>
    public RasterBandPixels<TPixelType, TBandData> GetPixels() => new(bandData, DataBandIndex, Parent);

    /// <summary>
    /// Filters this band and stores the result in target.
    /// </summary>
    /// <param name="progressBar">The process dialog. Can be null.</param>
    /// <param name="target">Target band.</param>
    /// <param name="filterLine">Array of filter weights. Later elements will be set to the left and right of a current pixel.</param>
    /// <param name="weightThreshold">Output pixels will only get set if computed weight per pixel is greater than the specified weight-threshold.</param>
    /// <remarks>filterLine must have an odd number of elements, we use median filters, or values will have a different meaning.</remarks>
    public void FilterBand(ProcessInfo processInfo, IProgressBar? progressBar,
        IRasterBand target, double[] filterLine, double weightThreshold) =>
        FilterBand(processInfo, progressBar, target, 0, 0, Width - 1, Height - 1, filterLine, weightThreshold);

    /// <summary>
    /// Filters this band's x/y-region and stores the result in target.
    /// </summary>
    /// <param name="progressBar">The process dialog. Can be null.</param>
    /// <param name="target">Target rasterband.</param>
    /// <param name="sX">Start x-coordinate of filter-region.</param>
    /// <param name="sY">Start y-coordinate of filter-region.</param>
    /// <param name="eX">End x-coordinate of filter-region.</param>
    /// <param name="eY">End y-coordinate of filter-region.</param>
    /// <param name="filterLine">Array of filter weights. Later elements will be set to the left and right of a current pixel.</param>
    /// <param name="weightThreshold">Output pixels will only get set if computed weight per pixel is greater than the specified weight-threshold.</param>
    /// <remarks>filterLine must have an odd number of elements, we use median filters, or values will have a different meaning.</remarks>
    public void FilterBand(ProcessInfo processInfo, IProgressBar? progressBar, IRasterBand target,
        int sX, int sY, int eX, int eY, double[] filterLine, double weightThreshold)
    {
        // This dispatches on the target's runtime pixel and band-data types, so the typed overload
        // can cast the target to its concrete RasterBand type.
        Generics.Call(FilterBandGenHelper, processInfo, progressBar, target, sX, sY, eX, eY, filterLine, weightThreshold,
            target.GetPixelType(), target.GetBandDataType());
    }

    public void FilterBandGenHelper<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo, IProgressBar? progressBar, IRasterBand target,
        int sX, int sY, int eX, int eY, double[] filterLine, double weightThreshold)
        where TTargetPixelType : unmanaged, IConvertible, IComparable<TTargetPixelType>
        where TTargetBandData : struct, IRasterBandData<TTargetPixelType>
    {
        // The cast throws if the target is not a RasterBand with exactly these type arguments.
        FilterBand(processInfo, progressBar, (RasterBand<TTargetPixelType, TTargetBandData>)target, sX, sY, eX, eY, filterLine, weightThreshold);
    }

        /// <summary>
    /// Filters this band's x/y-region and stores the result in target.
    /// </summary>
    /// <param name="progressBar">The process dialog. Can be null.</param>
    /// <param name="target">Target rasterband.</param>
    /// <param name="sX">Start x-coordinate of filter-region.</param>
    /// <param name="sY">Start y-coordinate of filter-region.</param>
    /// <param name="eX">End x-coordinate of filter-region.</param>
    /// <param name="eY">End y-coordinate of filter-region.</param>
    /// <param name="filterLine">Array of filter weights. Later elements will be set to the left and right of a current pixel.</param>
    /// <param name="weightThreshold">Output pixels will only get set if computed weight per pixel is greater than the specified weight-threshold.</param>
    /// <remarks>filterLine must have an odd number of elements, we use median filters, or values will have a different meaning.</remarks>
    public void FilterBand<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo, IProgressBar? progressBar,
        RasterBand<TTargetPixelType, TTargetBandData> target, double[] filterLine, double weightThreshold)
            where TTargetPixelType : unmanaged, IConvertible, IComparable<TTargetPixelType>
            where TTargetBandData : struct, IRasterBandData<TTargetPixelType>
    => FilterBand(processInfo, progressBar, target, 0, 0, Width - 1, Height - 1, filterLine, weightThreshold);

    /// <summary>
    /// Filters this band's x/y-region and stores the result in targetBand.
    /// </summary>
    /// <param name="progressBar">The process dialog. Can be null.</param>
    /// <param name="targetBand">Target rasterband.</param>
    /// <param name="sX">Start x-coordinate of filter-region.</param>
    /// <param name="sY">Start y-coordinate of filter-region.</param>
    /// <param name="eX">End x-coordinate of filter-region.</param>
    /// <param name="eY">End y-coordinate of filter-region.</param>
    /// <param name="filterLine">Array of filter weights. Later elements will be set to the left and right of a current pixel.</param>
    /// <param name="weightThreshold">Output pixels will only get set if computed weight per pixel is greater than the specified weight-threshold.</param>
    /// <remarks>filterLine must have an odd number of elements, we use median filters, or values will have a different meaning.</remarks>
    public void FilterBand<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo, IProgressBar? progressBar,
        RasterBand<TTargetPixelType, TTargetBandData> targetBand, int sX, int sY, int eX, int eY,
        double[] filterLine, double weightThreshold)
        where TTargetPixelType : unmanaged, IConvertible, IComparable<TTargetPixelType>
        where TTargetBandData : struct, IRasterBandData<TTargetPixelType>
    {

        // The filter is applied separably: a vertical pass per column, then a horizontal pass over
        // those column results, both with the same weights. With 5 weights the radius is 2 and
        // index 2 is the centre weight.
        int filterRadius = filterLine.Length / 2;

        int height = Height;
        int width = Width;

        // Progress is split over the full band height, so filtering a sub-region reports less than
        // the whole bar.
        float progressStep = 1f / height;

        // The vertical pass must also cover up to filterRadius columns on each side of the region,
        // because the horizontal pass reads them. The range is clamped to the band edges.
        int tsX = Math.Max(sX - filterRadius, 0);
        int teX = Math.Min(eX + filterRadius, Width - 1);

        // Each parallel worker gets its own line buffer. The buffer is reused for every row that
        // worker handles and disposed when the worker finishes, so rows never share a buffer.
        if (ApplicationInfo.WorkerThreadCount > 1)
        {
            // eY is inclusive, and Parallel.For takes an exclusive upper bound, so eY + 1 is
            // passed. Cancelling the token stops the loop with an OperationCanceledException.
            Parallel.For(sY, eY + 1,
                new ParallelOptions
                {
                    MaxDegreeOfParallelism = ApplicationInfo.WorkerThreadCount,
                    CancellationToken = processInfo.Cancellation.Token,
                },
                () => new UnsafeArray<(double Value, double Weight)>(teX - tsX + 1),
                FilterBandLine, line => { line.Dispose(); });
        }
        else
        {
            // The buffer length matches the widened column range tsX..teX, and index 0 corresponds
            // to column tsX.
            using var line = new UnsafeArray<(double Value, double Weight)>(teX - tsX + 1);
            for (int y = sY; y <= eY; y++)
                FilterBandLine(y, null, line);
        }

        ////////////////////
        // local functions
        UnsafeArray<(double Value, double Weight)> FilterBandLine(int y,
            ParallelLoopState? state, UnsafeArray<(double Value, double Weight)> line)
        {
            // Pixel accessors are created per row, so no accessor is shared between threads.
            using var pixels = GetPixels();
            using var targetBandPixels = targetBand.GetPixels();
            int ssY, seY;

            // ssY is the first filter index whose source row exists. For y = 1 and radius 2, diff
            // is 1, so weight 0 (row -1) is skipped.
            int diff = 0 - (y - filterRadius); // can start above (y - filterRadius)
            if (diff > 0)
                ssY = diff;
            else
                ssY = 0;

            // seY is the last usable filter index. For height 10, y = 8 and radius 2, diff is 0
            // and all weights are used. For y = 9, diff is 1 and the last weight (row 11... that
            // is, row 10) is dropped.
            diff = y + filterRadius - (height - 1); // need to stop before we would get above height - 1
            if (diff > 0)
                seY = filterLine.Length - 1 - diff;
            else
                seY = filterLine.Length - 1;

            /// Now compute for every pixel the weighted value 
            double weight, value;
            for (int x = tsX; x <= teX; x++)
            {
                value = 0;
                weight = 0;
                for (int i = ssY; i <= seY; i++)
                {
                    // Only valid pixels add to both value and weight. A no-data pixel therefore
                    // drops out, and the later division renormalises over the remaining weights.
                    if (pixels.TryGetValidDoubleUnsafe(x, y - filterRadius + i, out double px))
                    {
                        double w = filterLine[i];
                        value += w * px;
                        weight += w;
                    }
                }

                // Each entry keeps the unnormalised weighted sum together with the weight actually
                // collected, so the horizontal pass can combine them before dividing.
                line[x - tsX] = (value, weight);
            }

            for (int x = sX; x <= eX; x++)
            {
                // The same edge clipping as the vertical pass, now applied along x. The variables
                // ssY and seY are reused here as horizontal filter bounds.
                diff = 0 - (x - filterRadius); // can start left of (x - filterRadius)
                if (diff > 0)
                    ssY = diff;
                else
                    ssY = 0;

                diff = x + filterRadius - (width - 1); // need to stop before we would go past width - 1
                if (diff > 0)
                    seY = filterLine.Length - 1 - diff;
                else
                    seY = filterLine.Length - 1;

                ///Now compute for every pixel the weighted value 
                value = 0;
                weight = 0;

                // Maps filter index i to its buffer slot. Column x - filterRadius + i sits at
                // buffer index (x - filterRadius + i) - tsX.
                int offset = (x - filterRadius) - tsX;
                for (int i = ssY; i <= seY; i++)
                {
                    double filterValue = filterLine[i];
                    var lp = line[offset + i];
                    value += filterValue * lp.Value;
                    // Weights are multiplied, so the final divisor is the sum of the 2-D weights
                    // of the valid pixels only.
                    weight += filterValue * lp.Weight;
                }

                // If the weight does not exceed the threshold, the target pixel is not written and
                // keeps its previous value. With a threshold of 0 or more, this also prevents
                // dividing by zero when no valid pixel was found.
                if (weight > weightThreshold)
                {
                    targetBandPixels.SetDoubleUnsafe(x, y, value / weight);
                }
            }

            progressBar?.IncrementProgress(progressStep);
            // The buffer is returned so Parallel.For passes it to the next row of the same worker.
            return line;
        }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        bandData.Dispose();
    }

    /// <summary>
    /// Turns this band into a dummy band. 
    /// Method for writing otherwise unused results to disk. 
    /// </summary>
    public void Discard()
    {
        bandData.Discard();
    }

    /// <summary>
    /// Tries to get already computed statistics.
    /// </summary>
    /// <param name="statsMode">Mode used for getting statistics.</param>
    /// <returns>Returns the stats if already computed.</returns>
    public BandStats? TryGetStats(GetStatsMode statsMode)
        => TryGetStats(false, false, statsMode);

    /// <summary>
    /// Tries to compute statistics. If forceStatsComputation or forceHistComputation is true forces computation of stats.
    /// </summary>
    /// <param name="forceStatsComputation">Force computation of stats even if already computed.</param>
    /// <param name="forceHistComputation">Force computation of histogram (also forces computation of stats).</param>
    /// <param name="statsMode">Mode used for calculating statistics.</param>
    /// <returns>Returns the (forced) computed stats.</returns>
    public BandStats? TryGetStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        // Without a forcing flag, this returns null rather than any previously computed
        // statistics.
        if (forceStatsComputation || forceHistComputation)
            return ComputeStats(ProcessInfo.NoDialog, forceHistComputation, statsMode);
        return null;
    }

    public BandStats ComputeStats(ProcessInfo processInfo, bool withHist, GetStatsMode mode)
    {
        var ie = getFullIndexExtent();
        return ComputeStatistics(processInfo, in ie, withHist);
    }

    /// <summary>
    /// Computes band statistics.
    /// </summary>
    /// <param name="processInfo">Process info used for blocking process ui.</param>
    /// <param name="indexExtent">The index extent.</param>
    /// <param name="withHist">if set to <c>true</c> [with hist].</param>
    /// <returns>Band statistics.</returns>
    public BandStats ComputeStatistics(ProcessInfo processInfo, in IndexExtent indexExtent, bool withHist)
    {
        // Blocks may be processed in parallel, so combining into the shared accumulator is
        // serialised by this lock.
        object lockObject = new();
        var totalStats = new SimpleStats();
        RunForBlocks(processInfo, in indexExtent, tuple =>
        {
            using var pixels = GetBlockPixels(tuple.blockIndex);
            pixels.ComputeStats(in tuple.relExtent, out var stats);
            lock (lockObject)
                totalStats.CombineWith(in stats);
        });
    
        // Pixels inside the extent that were not counted as valid are reported as no-data. For a
        // 10x10 extent with 93 valid pixels, noDataCnt is 7.
        long noDataCnt = indexExtent.TotalNumber - totalStats.Count;

        return new BandStats(true, noDataCnt, totalStats.Min, totalStats.Max, totalStats.Mean, totalStats.StdDev, false);
    }

    /// <summary>
    /// Clears the cache. Saves changed rasters if needed.
    /// </summary>
    /// <param name="saveChanges">if set to <c>true</c> saves changed rasters.</param>
    public void ClearCache(bool saveChanges)
    {
        bandData.ClearCache(saveChanges);
    }

    /// <summary>
    /// Checks for unread blocks.
    /// </summary>
    /// <param name="indexExtent">The index extent.</param>
    /// <param name="missingBlocks">If this is null, returns true on any unread block, other returns all relevant unread blocks.</param>
    public void CheckForUnreadBlocks(IndexExtent indexExtent, UniqueList<IndexExtent> missingBlocks) { }

    /// <summary>
    /// Inserts the data (including no-value-support).
    /// </summary>
    /// <param name="processInfo">Process info used for blocking process ui.</param>
    /// <param name="source">The source.</param>
    /// <param name="insertNoData">if set to <c>true</c> [insert no data].</param>
    /// <param name="targetStart">The target start.</param>
    /// <param name="sourceIndexExtent">The source index extent.</param>
    /// <param name="requestImmediateWrite">if set to <c>true</c> requests write immediately (e.g. for a progress bar).</param>
    public void InsertData(ProcessInfo processInfo, IRasterBand source, bool insertNoData,
        Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite = false
    )
    {
        // With equal pixel types, values are copied without a converter. Otherwise a converter is
        // created for the source-to-target pixel type pair.
        if (source.GetPixelType() == GetPixelType())
        {
            Generics.Call(insertDataSamePixelTypeGenHelper, processInfo, source, insertNoData,
                    targetStart, sourceIndexExtent, requestImmediateWrite, source.GetBandDataType());
        }
        else
        {
            var converter = PixelConverter.CreatePixelConverter(source.GetPixelType(), GetPixelType());
            // The converter's runtime type becomes a generic argument, so the typed InsertData
            // receives it as a struct.
            Generics.Call(insertDataGenHelper, processInfo, converter, source, insertNoData,
                targetStart, sourceIndexExtent, requestImmediateWrite, converter.GetType(), source.GetPixelType(), source.GetBandDataType());
        }
    }

    public void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, IRasterBand source, bool insertNoData,
        Index2 targetStart, IndexExtent sourceIndexExtent, TValueAdjustment adjustment, bool requestImmediateWrite = false
        )
        where TValueAdjustment : struct, IValueAdjustment
    {
        Generics.Call(insertAdjustedDataGenHelper, processInfo, source, insertNoData,
            targetStart, sourceIndexExtent, adjustment, requestImmediateWrite,
            source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment));
    }

    private void insertAdjustedDataGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(
        ProcessInfo processInfo, IRasterBand source, bool insertNoData,
            Index2 targetStart, IndexExtent sourceIndexExtent, TValueAdjustment adjustment, bool requestImmediateWrite = false)
        where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
        where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        InsertData(processInfo, 
            new AdjustedValuePixelConverter<TSourcePixelType, TPixelType, TValueAdjustment>(adjustment),
            (RasterBand<TSourcePixelType, TSourceBandData>)source,
            insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite); 
    }

    private void insertDataGenHelper<TConverter, TSourcePixelType, TSourceBandData>(
        ProcessInfo processInfo, object converter, IRasterBand source, bool insertNoData,
            Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
            where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
    {
        InsertData(processInfo, (TConverter)converter, (RasterBand<TSourcePixelType, TSourceBandData>)source,
            insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
    }

    private void insertDataSamePixelTypeGenHelper<
        TSourceBandData>(ProcessInfo processInfo, IRasterBand source, bool insertNoData,
            Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
            where TSourceBandData : struct, IRasterBandData<TPixelType>
    {
        InsertDataSamePixelType(processInfo, (RasterBand<TPixelType, TSourceBandData>)source, insertNoData,
            targetStart, sourceIndexExtent, requestImmediateWrite);
    }

    /// <summary>
    /// Preprocesses and checks that data can be inserted in this raster band.
    /// </summary>
    /// <param name="processInfo">Process info used for blocking process ui.</param>
    /// <param name="sourceInfo">The source information.</param>
    /// <param name="targetStart">The target start.</param>
    /// <param name="sourceIndexExtent">The source index extent.</param>
    /// <param name="insertNoData">if true, also sets missing values to NoDataValue in this.</param>
    /// <param name="valuesWillBeAdjusted">Hint if values will be adjusted (will disable InsertDataMode.AppendData)</param>
    /// <param name="mode">The recommended <see cref="InsertDataMode"/>.</param>
    [Helpers.UnsafeMultiRef]
    public void PrepareInsertData(ProcessInfo processInfo, RasterInformation sourceInfo,
            ref Index2 targetStart, ref IndexExtent sourceIndexExtent, bool insertNoData, bool valuesWillBeAdjusted,
            out InsertDataMode mode)
    {
        // A negative target start is removed by shifting the source start by the same amount. For
        // targetStart.X = -3, the source start moves 3 to the right and the target starts at
        // column 0.
        if (targetStart.X < 0)
        {
            sourceIndexExtent.Start.X -= targetStart.X;
            targetStart.X = 0;
        }

        if (targetStart.Y < 0)
        {
            sourceIndexExtent.Start.Y -= targetStart.Y;
            targetStart.Y = 0;
        }


        // This records the target position after clipping to the band but before adjusting for a
        // negative source start. The no-data fill below reaches back to this position.
        var realTargetStart = targetStart;

        // A negative source start is handled the other way round: the target start moves right,
        // and the target area in front of the copied data is left for the no-data fill.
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

        // Clip the source end so the copied area ends at the last target column. For Width 100,
        // targetStart.X 90 and source 0..19, End.X becomes 9.
        if (targetStart.X + (sourceIndexExtent.End.X - sourceIndexExtent.Start.X) >= Width)
        {
            sourceIndexExtent.End.X = Width - targetStart.X + sourceIndexExtent.Start.X - 1;
        }

        if (targetStart.Y + (sourceIndexExtent.End.Y - sourceIndexExtent.Start.Y) >= Height)
        {
            sourceIndexExtent.End.Y = Height - targetStart.Y + sourceIndexExtent.Start.Y - 1;
        }

        // These are the last target column and row of the requested area. They are taken before
        // clipping to the source size, so they also cover target pixels that no source pixel
        // reaches.
        int sizeXLeft = targetStart.X + (sourceIndexExtent.End.X - sourceIndexExtent.Start.X);
        int sizeYLeft = targetStart.Y + (sourceIndexExtent.End.Y - sourceIndexExtent.Start.Y);

        // Clip to the source's own size. Any target area beyond this point is covered only by the
        // no-data fill.
        if (sourceIndexExtent.End.X >= sourceInfo.Width)
        {
            sourceIndexExtent.End.X = sourceInfo.Width - 1;
        }

        if (sourceIndexExtent.End.Y >= sourceInfo.Height)
        {
            sourceIndexExtent.End.Y = sourceInfo.Height - 1;
        }

        if (insertNoData)
        {
            // These are the last target column and row that actually receive source data.
            int sizeXRightBlockEnd = targetStart.X + (sourceIndexExtent.End.X - sourceIndexExtent.Start.X);
            int sizeYRightBlockEnd = targetStart.Y + (sourceIndexExtent.End.Y - sourceIndexExtent.Start.Y);

            /* fills the target area to the left of this block - might be optimized because it can happen several times in the loop that we read and write to the same block */
            if (realTargetStart.X < targetStart.X)
            {
                // Each fill writes NoDataValue into a strip of the requested target area that
                // receives no source data. The strips can overlap, which only rewrites the same
                // value.
                SetTo(processInfo, new(realTargetStart.X, realTargetStart.Y, targetStart.X - 1, sizeYLeft), NoDataValue, false);
            }

            /* fills the target area to the top of this block - might be optimized because it can happen several times in the loop that we read and write to the same block */
            if (realTargetStart.Y < targetStart.Y)
            {
                SetTo(processInfo, new(realTargetStart.X, realTargetStart.Y, sizeXLeft, targetStart.Y - 1), NoDataValue, false);
            }

            /* fills the target area to the right of this block - might be optimized because it can happen several times in the loop that we read and write to the same block */
            if (sizeXRightBlockEnd < sizeXLeft)
            {
                SetTo(processInfo, new(sizeXRightBlockEnd + 1, realTargetStart.Y, sizeXLeft, sizeYLeft), NoDataValue, false);
            }

            /* fills the target area below of this block - might be optimized because it can happen several times in the loop that we read and write to the same block */
            if (sizeYRightBlockEnd < sizeYLeft)
            {
                SetTo(processInfo, new(realTargetStart.X, sizeYRightBlockEnd + 1, sizeXLeft, sizeYLeft), NoDataValue, false);
            }
        }

        // A source without a no-data value needs no per-pixel no-data checks. Only the target's
        // own no-data handling decides the mode.
        if (!sourceInfo.HasNoDataVal)
        {
            mode = HasNoDataVal && !insertNoData && !valuesWillBeAdjusted ? InsertDataMode.NoDataTo0 : insertNoData
                ? InsertDataMode.DirectWithNoData
                : InsertDataMode.JustCopy;
            return;
        }

        if (insertNoData && !valuesWillBeAdjusted)
        {
            // Values can be copied directly when the target has no no-data value or both no-data
            // values are equal.
            if (!HasNoDataVal || sourceInfo.DoubleNoDataValue == DoubleNoDataValue)
            {
                mode = InsertDataMode.DirectWithNoData;
                return;
            }
        }

        // The remaining cases need a per-pixel no-data check. With insertNoData, matching no-data
        // pixels are written as the target's NoDataValue; without it, they are handled by the
        // check-and-set mode.
        mode = insertNoData ? InsertDataMode.CopyAndSetNoDataMatches : InsertDataMode.CheckNoDataAndSetIfNeeded;
    }

    /// <summary>
    /// Sets the specified index extent to val.
    /// </summary>
    /// <param name="indexExtent">The index extent to set to val.</param>
    /// <param name="val">The value to set.</param>
    /// <param name="requestImmediateWrite">if set to <c>true</c> requests write immediately (e.g. for a progress bar).</param>
    public void SetTo(ProcessInfo processInfo, in IndexExtent indexExtent, TPixelType val, bool requestImmediateWrite = false)
    {
        RunForBlocks(processInfo, in indexExtent, tuple =>
        {
            using var rbda = GetBlockPixels(tuple.blockIndex);
            rbda.SetRangeUnsafe(in tuple.relExtent, val);
            // Requesting a write on dispose makes sure the changed block is saved.
            rbda.RequestWriteOnDispose(requestImmediateWrite);
        });
    }

    #endregion public methods

    #region RunForBlocks functions
    ////////////////////
    // RunForBlocks functions
    //
    // to avoid code duplication

    /// <summary>
    /// Runs the for blocks, calculates all blocks relevant for the extent.
    /// </summary>
    /// <param name="processInfo">Process info used for blocking process ui.</param>
    /// <param name="indexExtent">The index extent.</param>
    /// <param name="action">The action.</param>
    public void RunForBlocks(ProcessInfo processInfo, in IndexExtent indexExtent, Action<(Index2 blockIndex, IndexExtent relExtent)> action)
    {
        // On a single thread, blocks are taken whole and cancellation is checked before each one.
        // The parallel path relies on the cancellation token in the parallel options.
        if (processInfo.WorkerThreadCount == 1)
        {
            foreach (var tuple in EnumerateRelevantBlocks(in indexExtent, splitSimple: false))
            {
                processInfo.ThrowIfCancellationRequested();
                action(tuple);
            }
        }
        else
        {
            // In parallel, blocks are split along one axis, so work items can be spread across
            // threads.
            Parallel.ForEach(EnumerateRelevantBlocks(in indexExtent, splitSimple: true), processInfo.CreateParallelOptions(), action);
        }
    }

    /// <summary>
    /// Runs the for blocks.
    /// </summary>
    /// <param name="processInfo">Process info used for blocking process ui.</param>
    /// <param name="blocks">The blocks.</param>
    /// <param name="action">The action.</param>
    public void RunForBlocks(ProcessInfo processInfo, List<(Index2 blockIndex, IndexExtent relExtent)> blocks, Action<(Index2 blockIndex, IndexExtent relExtent)> action)
    {
        // A single block gains nothing from Parallel.ForEach, so it runs inline.
        if (blocks.Count <= 1 || processInfo.WorkerThreadCount == 1)
        {
            foreach (var tuple in blocks)
            {
                processInfo.ThrowIfCancellationRequested();
                action(tuple);
            }
        }
        else
        {
            Parallel.ForEach(blocks, processInfo.CreateParallelOptions(), action);
        }
    }
    #endregion RunForBlocks functions

    IEnumerable<(Index2 blockIndex, IndexExtent relExtent)> IRasterBand.EnumerateRelevantBlocks(in IndexExtent indexExtent, bool splitSimple) => bandData.EnumerateRelevantBlocks(in indexExtent, splitSimple);

    BandStats? IRasterBand.ComputeStatistics(ProcessInfo processInfo, in IndexExtent indexExtent, bool withHist)
        => ComputeStatistics(processInfo, in indexExtent, withHist);
}

public static class RasterBandDataCreator
{
    public static TBandData Create<TPixelType, TBandData>(IRasterReaderWriter<TPixelType> rasterReaderWriter, RasterData<TPixelType, TBandData> raster,
            bool hasData, int bandIndex, RasterDataStats? stats, ThreadSafeCacheManager cacheManager)
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IRasterBandData<TPixelType>
        => (TBandData)Activator.CreateInstance(typeof(TBandData), rasterReaderWriter, raster, hasData, bandIndex, stats, cacheManager)!;
}
