/*
 * Defines the raster band contracts. IBand works on a band through doubles, by blocks and by
 * pixels, and covers inserts from other bands (plain, resampled and transformed, each with a
 * value-adjusted variant), masks, filters, terrain products and statistics. IBand<TPixelType>
 * narrows the same band to one unmanaged numeric pixel type. IBandData hands out typed block
 * pixels and takes blocks back, while IBandDataClass manages the cache and block statistics.
 * IBandPixels and IBlockPixels are the pixel views, and IPixelConverter, IPinnedSpanOwner and
 * IBandStatsProvider support conversion, span lifetimes and stats sources.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;


namespace QUARONEX.LibGo.Data.Raster;

public interface IBand {
	public ThreadSafeCacheManager? CacheManager {
		get;
	}

	/// <summary>
	/// [NotNull] tells the nullable analysis that the getter returns non-null even though the type
	/// is written as nullable.
	/// </summary>
	[NotNull]
	public RasterInformation? Info {
		get;
	}

	public DataRaster Raster {
		get;
	}

	public int BandIndex {
		get;
	}

	public BandDataMode BandDataMode {
		get;
	}

	/// <summary>
	/// Gives the pixel type as a runtime Type, for callers that hold only the untyped IBand.
	/// </summary>
	Type GetPixelType();
	Type GetBandDataType();
	bool WasEdited {
		get;
	}

	// Works with block indices
	public BlockIndexExtentParts GetAllBlocks(SplitBlockMode splitMode = SplitBlockMode.None);
	/// <summary>
	/// The in parameter passes the extent struct by reference without letting the method change it;
	/// like GetAllBlocks, the split mode defaults to None.
	/// </summary>
	public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode = SplitBlockMode.None);

	/// <summary>
	/// Takes a block index, not a pixel index, and returns a disposable view that the caller
	/// disposes when finished.
	/// </summary>
	public IBlockPixels GetBlockPixels(Index2 bindex);

	// Works with pixel indices
	public IBandPixels GetPixels();

	IBlockPixels? TryGetSingleBlockPixels();

	/// <summary>
	/// The next overload limits the copy to sourceIndexExtent; without it, the copy places source
	/// at targetStart, and requestImmediateWrite defaults to false.
	/// </summary>
	public void InsertData(ProcessInfo processInfo, IBand source, bool insertNoData, Index2 targetStart, bool requestImmediateWrite = false);
	public void InsertData(ProcessInfo processInfo, IBand source, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite = false);
	/// <summary>
	/// TValueAdjustment is constrained to struct, so the runtime specialises the code per
	/// adjustment type and passes the adjustment without boxing.
	/// </summary>
	public void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, IBand source, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, TValueAdjustment adjustment, bool requestImmediateWrite = false) where TValueAdjustment : struct, IValueAdjustment;

	/// <summary>
	/// Unlike InsertData, which takes a start index and a source extent, the resampled insert names
	/// the target extent in this band.
	/// </summary>
	public void InsertResampled(ProcessInfo processInfo, IBand source, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite = false);
	public void InsertAdjustedResampled<TValueAdjustment>(ProcessInfo processInfo, IBand source, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent indexExtent, TValueAdjustment adjustment, bool requestImmediateWrite = false) where TValueAdjustment : struct, IValueAdjustment;

	public void InsertTransformed(ProcessInfo processInfo, ICoordTransform transf, IBand source, ProjectionQuality projectionQuality, ResamplingTypes resamplingType, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite = false);
	public void InsertAdjustedTransformed<TValueAdjustment>(ProcessInfo processInfo, ICoordTransform transf, IBand source, ProjectionQuality projectionQuality, ResamplingTypes resamplingType, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment adjustment, bool requestImmediateWrite = false) where TValueAdjustment : struct, IValueAdjustment;

	public void CreateReduced(ProcessInfo processInfo, IBand targetBand);

	public int CutWithMask(IBand mask, double maskValue, double newValue);

	public void SetAllTo(ProcessInfo processInfo, double val, bool requestImmediateWrite = false);
	public void SetTo(ProcessInfo processInfo, in IndexExtent indexExtent, double val, bool requestImmediateWrite = false);
	public long ReplaceValueWith(ProcessInfo processInfo, double oldValD, double newValD, bool requestImmediateWrite = false);
	public long ReplaceValueWith(ProcessInfo processInfo, in IndexExtent indexExtent, double oldValD, double newValD, bool requestImmediateWrite = false);

	public bool HasData(ProcessInfo processInfo);

	/// <summary>
	/// Returns a new raster and, through out parameters, a count and the xMin, yMin, xMax and yMax
	/// bounds; cacheManager and bandDataMode default to null.
	/// </summary>
	public DataRaster CreateMeanPlaneMask(double searchValD, int borderMP, RasterPixelType pixelType, out int mpCount, out int xMin, out int yMin, out int xMax, out int yMax, ThreadSafeCacheManager? cacheManager = default, BandDataMode? bandDataMode = default);

	/// <summary>
	/// One overload covers the whole band and the other is limited to indexExtent; SharpenBand
	/// follows the same pattern.
	/// </summary>
	public void CreateFilteredVersion(ProcessInfo processInfo, IBand target, FilterKernel filterKernel);
	public void CreateFilteredVersion(ProcessInfo processInfo, IBand target, FilterKernel filterKernel, IndexExtent indexExtent);
	public void SharpenBand(ProcessInfo processInfo, IBand target, double[] filterLine, double sharpenFactor, double sharpenThresh);
	public void SharpenBand(ProcessInfo processInfo, IBand target, IndexExtent indexExtent, double[] filterLine, double sharpenFactor, double sharpenThresh);

	public void CreateBufferedVersion(ProcessInfo processInfo, IBand target, IndexExtent sourceExtent, double valToBuffer, int buffer);
	public int BufferVoids(int bufferSize);

	/// <summary>
	/// hmin and hmax are nullable, so either bound can be left unset.
	/// </summary>
	public void CreateHillShade(ProcessInfo processInfo, DataRaster target, ColorRamp ramp, double exaggeration, double azimuth, double altitude, DVector3 V, double ambient, double specular, double shininess, double stdDevFac, double? hmin, double? hmax);
	public void CreateSlopePerc(ProcessInfo processInfo, IBand target, IndexExtent sourceIndexExtent);
	public void CreateSlopeDegree(ProcessInfo processInfo, IBand target, IndexExtent sourceIndexExtent);
	public void CreateAspect(ProcessInfo processInfo, IBand target, IndexExtent sourceIndexExtent);

	public void SetMask(ProcessInfo processInfo, double searchVal, IBand outputB, double goodValD, int border = 0);
	public void SetThresholdMask(ProcessInfo processInfo, double threshold, IBand outputB, double greaterOrEqualVal, int border = 0);

	/// <summary>
	/// GetStatsMode is a byte flags enum, so ComputeHistogram (4) can be combined with Full (1) to
	/// give 5; Approximate is 0, the value when no flag is set.
	/// </summary>
	public BandStats? TryGetStats(GetStatsMode statsMode);
	/// <summary>
	/// Stored statistics, or approximate ones computed for an unedited band.
	/// </summary>
	public BandStats? TryGetStats() => TryGetStats(GetStatsMode.Approx);
	/// <summary>
	/// Stored statistics, or approximate ones computed (for an edited band too), reported to the process info.
	/// </summary>
	public BandStats? TryGetStats(ProcessInfo processInfo) => TryGetStats(processInfo, false, false, GetStatsMode.Approx) ?? ComputeStats(processInfo, GetStatsMode.Approx);
	/// <summary>
	/// The single-ProcessInfo overload above calls this with both force flags false and Approx, and
	/// falls back to ComputeStats with Approx when the result is null.
	/// </summary>
	public BandStats? TryGetStats(ProcessInfo processInfo, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode);

	public BandStats ComputeStats(ProcessInfo processInfo, GetStatsMode statsMode);
	/// <summary>
	/// A call with only a ProcessInfo binds to the default-bodied overload below, which passes
	/// withHist false and GetStatsMode.Full here; as a default interface member, it is reachable
	/// only through an interface reference.
	/// </summary>
	public BandStats ComputeStats(ProcessInfo processInfo, bool withHist, GetStatsMode statsMode);
	/// <summary>
	/// Full statistics.
	/// </summary>
	public BandStats ComputeStats(ProcessInfo processInfo, bool withHist = false) => ComputeStats(processInfo, withHist, GetStatsMode.Full);

	public BandStats ComputeStatistics(ProcessInfo processInfo, bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode);
	/// <summary>
	/// Through ref, the method can change the caller's extent; withHist defaults to false and the
	/// mode to Approximate.
	/// </summary>
	public BandStats ComputeApproxPartStatistics(ProcessInfo processInfo, bool forceComputation, ref IndexExtent indexExtent, bool withHist = false, GetStatsMode statsMode = GetStatsMode.Approximate);

	/// <summary>
	/// Keyed by value as a double, with one UniqueValueInfo for each key.
	/// </summary>
	public Dictionary<double, UniqueValueInfo> ComputeUniqueValueCounts(ProcessInfo processInfo, bool removeNoDataCount);
}

/// <summary>
/// Typed data store behind a band: cache size, flush, clear and discard, block snapping of extents,
/// statistics, read advice for extents, and block statistics whose computation on block unload is
/// switched on and off separately for statistics and for histograms.
/// </summary>
public interface IBandDataClass<TPixelType> : IBandData<TPixelType>, IDisposable where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	bool WasEdited {
		get;
	}

	long GetCachedBytes();
	void FlushCache();
	void ClearCache();
	void Discard();

	/// <summary>
	/// Rewrites the extent in place through ref, so the caller's variable holds the snapped extent
	/// afterwards.
	/// </summary>
	void SnapIndexExtentToBlocks(ref IndexExtent indexExtent);

	/// <summary>
	/// Takes the band index and the data band index as separate values, together with flags for
	/// cached statistics and forced computation.
	/// </summary>
	BandStats ComputeStatistics(ProcessInfo processInfo, int bandIndex, int dataBandIndex, bool allowCachedStats, bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode);

	IAdviseReadHelper AdviseRead(List<IndexExtent> indexExtents);

	RasterBlockStats GetBlockStats(ProcessInfo processInfo, bool forceStatsComputation, bool withHist);

	/// <summary>
	/// Loads the block statistics from the image reader.
	/// </summary>
	/// <remarks>
	/// Use this method only if the Raster was created by a reader that supports block statistics.
	/// </remarks>
	void LoadBlockStatsFromReader();

	void EnableComputeBlockStatsWhenUnloadingBlock();
	void EnableComputeBlockHistWhenUnloadingBlock();
	void DisableComputeBlockStatsWhenUnloadingBlock();
	void DisableComputeBlockHistWhenUnloadingBlock();
}

/// <summary>
/// Block-level access to a typed band: it hands out BlockPixels for a data band index, takes blocks
/// back through ReleaseBlock or TryUnloadBlock, and offers a CachedBlock struct for repeated
/// access.
/// </summary>
public interface IBandData<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	BandDataMode BandDataMode {
		get;
	}

	IBandDataClass<TPixelType> DataClass {
		get;
	}

	void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags);

	bool TryUnloadBlock(RasterBlock<TPixelType> block);

	/// <summary>
	/// InitCachedBlock sets the struct up through out, and CheckCachedBlock and FlushCachedBlock
	/// then take it by ref, so all three must act on the same variable; CheckCachedBlock may change
	/// both the block and the index.
	/// </summary>
	void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock);
	void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock);
	void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index);

	BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex);
	BlockPixels<TPixelType> GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex);

	BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode);

	BlockPixels<TPixelType> TryGetSingleBlockPixels(int dataBandIndex);
}

/// <summary>
/// Band-wide pixel view over doubles: samples at fractional X and Y, neighbourhood minimum and
/// maximum, region checks against a no-data value, polygon cuts, and factories for no-data
/// checkers, value setters and interpolation functions; it is disposable and has a Flush.
/// </summary>
public interface IBandPixels : IPixels, ISpan2D, IDisposable {
	IBand Band {
		get;
	}

	void Flush();

	double GetNearestNeighbor(double X, double Y);
	double GetSafeBilinear(double X, double Y);
	double GetSafeNearestNeighbor(double X, double Y);
	double GetBilinear(double X, double Y);
	double GetBilinear(double X, double Y, double thresh);
	double GetBicubic(double X, double Y);

	double GetMaxInNeigh(double X, double Y);
	double GetMinInNeigh(double X, double Y);

	MinMax GetMinMax(double X, double Y);

	bool TryGetInterpolatedValue(FilterKernel filterKernel, int X, int Y, out double result);

	/// <summary>
	/// Each region check has a plain form and a Safe form, and each reports an Index2 through
	/// idxFound.
	/// </summary>
	bool CheckRegionEmpty(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound);
	bool CheckRegionEmptySafe(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound);
	bool CheckRegionFull(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound);
	bool CheckRegionFullSafe(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound);

	long CutWithPolygon(DMultiPolygon poly, bool cutInside, double cutValueD);
	long CutWithZPolygon(DMultiPolygon poly, bool cutInside);

	/// <summary>
	/// Returns a predicate on x and y; null for overrideNoDataValue means no override is given.
	/// </summary>
	Func<int, int, bool> GetSafeNoDataPixelChecker(double? overrideNoDataValue);

	BandValSetter CreateBandValSetter(double val);

	/// <summary>
	/// Returns a function of X and Y, so a caller chooses the resampling type once and then calls
	/// the function for each position.
	/// </summary>
	Func<double, double, double> GetInterpolationFunc(ResamplingTypes resamplingType);
}

/// <summary>
/// Typed pixel view that adds region checks taking the search value in the pixel type instead of a
/// double, and a nearest-valid-value lookup.
/// </summary>
public interface IBandPixels<TPixelType> : IPixels<TPixelType>, ISpan2D<TPixelType>, IBandPixels where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	/// <summary>
	/// new hides the base Band: through this interface Band is IBand&lt;TPixelType&gt;, through
	/// IBandPixels it is IBand, and an implementer supplies both.
	/// </summary>
	new IBand<TPixelType> Band {
		get;
	}

	bool TryGetNearestValidValue(double X, double Y, out TPixelType val);

	bool IsRegionEmpty(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound);
	bool IsRegionEmptySafe(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound);
	bool IsRegionFull(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound);
	bool IsRegionFullSafe(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound);
}

/// <summary>
/// Disposable view of one block with its index extent, a write request applied on dispose, and
/// simple statistics over an extent.
/// </summary>
public interface IBlockPixels : IPixels, ISpan2D, IDisposable {
	IndexExtent GetIndexExtent();

	void RequestWriteOnDispose(bool request);

	void RequestWriteOnDispose();

    void ComputeStats(in IndexExtent indexExtent, out SimpleStats stats);
}

/// <summary>
/// Band narrowed to one unmanaged binary-number pixel type: typed no-data info, raster and views,
/// typed fill values, and a transformed insert into a single target block through a converter
/// struct.
/// </summary>
public interface IBand<TPixelType> : IBand where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	[NotNull]
	NoDataInfo<TPixelType>? NoDataInfo {
		get;
	}

	/// <summary>
	/// These new members hide the IBand ones with typed results, so an implementing class must also
	/// provide the untyped IBand members, for example by explicit implementation.
	/// </summary>
	new DataRaster<TPixelType> Raster {
		get;
	}

	new BlockPixels<TPixelType> GetBlockPixels(Index2 bindex);

	new IBandPixels<TPixelType> GetPixels();

	/// <summary>
	/// Overloads of the double-valued SetAllTo and SetTo from IBand that take the value in the
	/// pixel type.
	/// </summary>
	void SetAllTo(ProcessInfo processInfo, TPixelType val, bool requestImmediateWrite = false);
	void SetTo(ProcessInfo processInfo, in IndexExtent indexExtent, TPixelType val, bool requestImmediateWrite = false);

	new BlockPixels<TPixelType> TryGetSingleBlockPixels();

	/// <summary>
	/// TConverter is a struct implementing IPixelConverter from this band's pixel type to
	/// TTargetPixelType, so each pair of pixel types gets its own specialised code.
	/// </summary>
	void InsertTransformed<TTargetPixelType, TConverter>(RasterInformation targetInfo, TConverter converter, BlockPixels<TTargetPixelType> targetBlock, ProjectionQuality projectionQuality, ICoordTransform transf, ResamplingTypes type, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType) where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType> where TConverter : struct, IPixelConverter<TPixelType, TTargetPixelType>;
}

public interface IPinnedSpanOwner {
	void FinishedWithSpan(RasterBlockFlags addFlags);
}

/// <summary>
/// Converts source pixel values to the target type, either directly or through double, and reports
/// whether values are adjusted and whether source and target are the same type with no adjustment.
/// </summary>
public interface IPixelConverter<TSourcePixelType, TTargetPixelType> where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType> where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType> {
	bool ValuesWillBeAdjusted {
		get;
	}

	bool IsSamePixelTypeWithoutAdjustment {
		get;
	}

	TTargetPixelType ToPixelType(TSourcePixelType a);

	double ToDouble(TSourcePixelType a);

	TTargetPixelType FromDouble(double a);
}

/// <summary>
/// Statistics source with capability flags; both getters default to no histogram and
/// GetStatsMode.Full, and only GetStats takes a ProcessInfo.
/// </summary>
public interface IBandStatsProvider {
	bool CanRecomputeStats {
		get;
	}
	bool CanGetHist {
		get;
	}
	bool CanGetStdDev {
		get;
	}

	BandStats TryGetStats(bool withHist = false, GetStatsMode statsMode = GetStatsMode.Full);
	BandStats GetStats(ProcessInfo processInfo, bool withHist = false, GetStatsMode statsMode = GetStatsMode.Full);
}
