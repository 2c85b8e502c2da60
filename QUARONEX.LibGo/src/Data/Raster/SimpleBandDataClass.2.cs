/*
 * Holds a whole band in memory as a single block of Width × Height pixels, stored row by row in
 * one flat array at index x + y * Width. LoadInitialData must run before pixel access: it reads
 * the block through the band reader, or fills it with no-data for a band without data. Writes only
 * set a cheap flag. checkForLastEdits later turns that flag into the edited and unsaved state and
 * drops cached statistics. Statistics come from the cache, from the reader, or from a direct scan,
 * and whole-band results are cached and passed to the reader. FlushCache writes the block back in
 * edit mode, and Dispose flushes unless the raster is temporary.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class SimpleBandDataClass<TPixelType,TBandData> : IBandDataClass<TPixelType>, IDisposable
				where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
				where TBandData : struct, IBandData<TPixelType>
{
	public readonly DataRasterInfo<TPixelType> RasterInfo;
	private readonly SimpleDataBlock<TPixelType> _dataBlock;
	/// <summary>
	/// Aliases _dataBlock.data after loading, so indexer writes land in the block that FlushCache
	/// hands to writeBlock.
	/// </summary>
	private TPixelType[] array;
	private bool isDisposed;
	/// <summary>
	/// Set by every write path; folded into _wasEdited and _unsavedChanges by checkForLastEdits.
	/// </summary>
	private bool _wasEditedSinceLastCheck;
	private bool _wasEdited;
	/// <summary>
	/// True while edits have not been written; cleared by FlushCache and by ClearCache(false).
	/// </summary>
	private bool _unsavedChanges;
	private BandStats _stats { get; set; }
	/// <summary>
	/// Bit flags recording which reader statistics requests were made, so the same mode and force
	/// combination is not asked twice until ClearCachedStats resets them.
	/// </summary>
	private ReaderStatsMode readerStatsMode;

	private SimpleDataBlock<TPixelType> dataBlock
	{
		get
		{
			// Once the band is edited, the block is marked as having data. This getter never
			// clears the flag.
			if (!_dataBlock!.hasData)
			{
				_dataBlock.hasData = WasEdited;
			}

			return _dataBlock;
		}
	}

	public int BlockCountX => 1;
	public int BlockCountY => 1;
	/// <summary>
	/// The single block spans the whole raster, so block size equals raster width and height.
	/// </summary>
	public int BlockSizeX { get; }
	public int BlockSizeY { get; }

	public bool SaveEditedBlockImmediately
	{
		get => false;
		set { }
	}

	/// <summary>
	/// Calls to this method are removed from builds where DEBUG is not defined.
	/// </summary>
	[Conditional("DEBUG")]
	private void testPixelIndex(int x, int y) {
		if (x < 0 || y < 0 || x >= BlockSizeX || y >= BlockSizeY)
			throw new IndexOutOfRangeException("Pixel (" + x + "," + y + ") is out of bounds.");
	}

	public TPixelType this[int x, int y]
	{
		// Only the array's own bounds are checked: an x past the width but inside the array
		// addresses the next row, so callers must keep 0 ≤ x < BlockSizeX.
		get { return array![x + (y * BlockSizeX)]; }
		set {
			array![x + (y * BlockSizeX)] = value;
			_wasEditedSinceLastCheck = true;
		}
	}

	public SimpleBandDataClass(DataRasterInfo<TPixelType> rasterInfo, IBandReaderWriter<TPixelType> bandReaderWriter, 
												BandInfo bandInfo, CacheManager cacheManager) {
		RasterInfo = rasterInfo;
		BandReader = bandReaderWriter;
		BlockSizeX = rasterInfo.Width;
		BlockSizeY = rasterInfo.Height;
		CacheManager = cacheManager;
		// A new raster reports WasEdited from the start, which also makes dataBlock mark itself as
		// having data.
		_wasEdited = bandInfo.IsNewRaster;

		_stats = bandInfo.BandStats;
		// Data is not read here; LoadInitialData does that.
		_dataBlock = new SimpleDataBlock<TPixelType>(0, 0, BlockSizeX, BlockSizeY, bandInfo.HasData);
	}

	/// <summary>
	/// Must be called once before the indexer or the block accessors are used, since array stays
	/// null until then.
	/// </summary>
	public void LoadInitialData() {
		if (_dataBlock!.hasData) readDataSafe();
		else
		{
			_dataBlock.CreateDataArray();
			BlockDataHelpers.InsertNoDataValue(RasterInfo, _dataBlock.data, false);
		}

		array = _dataBlock.data;
	}

	/// <summary>
	/// A failed read does not throw: the block is filled with the no-data value and the error goes
	/// to RasterReadingWriting.OnReadWriteError, so the band stays usable.
	/// </summary>
	private void readDataSafe() {
		try {
			BandReader.readBlock(_dataBlock);
		} catch (Exception error) {
			if (_dataBlock.data is null) _dataBlock.CreateDataArray();
			BlockDataHelpers.InitBlock(_dataBlock.data, RasterInfo.NoDataValue);
			RasterReadingWriting.OnReadWriteError(BandReader.ReaderWriter, 
																						 _dataBlock.startX, _dataBlock.startY, false, error);
		}
	}

	/// <summary>
	/// Returns null when edits since the last check have discarded the cached statistics; otherwise
	/// returns the cached statistics, which may also be null.
	/// </summary>
	private BandStats? checkForLastEdits() {
		if (_wasEditedSinceLastCheck) {
			_wasEditedSinceLastCheck = false;
			_stats = null;
			_wasEdited = true;
			_unsavedChanges = true;
		}

		return _stats;
	}

	public CacheManager CacheManager { get; }

	public IBandReaderWriter<TPixelType> BandReader { get; }

	/// <summary>
	/// bx and by are ignored because there is only one block.
	/// </summary>
	public bool BlockHasData(int bx, int by) => dataBlock.hasData;

	public bool WasEdited => _wasEdited || _wasEditedSinceLastCheck;

	public bool SetResampleType(ResamplingTypes resampleType) {
		return false;
	}

	public void CheckForUnreadBlocks(IndexExtent indexExtent, UniqueList<IndexExtent> missingBlocks) { }

	/// <summary>
	/// The ref arguments are left unchanged, and the computation is the same exact one
	/// ComputeStatistics performs.
	/// </summary>
	[UnsafeMultiRef]
	public BandStats ComputeApproxPartStatistics(bool forceComputation, ref int posX, ref int posY, 
															       ref int sizeX, ref int sizeY, bool withHist, GetStatsMode statsMode) {
		return ComputeStatistics(forceComputation, posX, posY, sizeX, sizeY, withHist, statsMode);
	}

	public BandStats ComputeStatistics(bool forceComputation, int posX, int posY, int sizeX, int sizeY, bool withHist, GetStatsMode statsMode) {
		return computeStatistics(forceComputation, posX, posY, sizeX, sizeY, withHist, statsMode);
	}

	private BandStats computeStatistics(bool forceComputation, int posX, int posY, int sizeX, int sizeY, bool withHist, GetStatsMode statsMode) {
		// Cached or reader statistics are used and updated only for a request covering the whole
		// band; a sub-region is always scanned.
		bool wholeBand = (posX == 0 && posY == 0 && sizeX == BlockSizeX && sizeY == BlockSizeY);
		BandStats stats = null;

		if (wholeBand) {
			BandStats lastStats = checkForLastEdits();
			// The reader is asked only when the cache has nothing, lacks a wanted histogram, or
			// holds approximate stats where full ones are wanted.
			if (lastStats is null || (withHist && lastStats.hist is null) 
																							  || (statsMode == GetStatsMode.Full && lastStats.isApprox)) {
				// A histogram is requested from the reader only when computation is forced
				// (withHist & forceComputation).
				BandStats readerStats = tryGetReaderStats(forceComputation, withHist & forceComputation, statsMode);
				if (readerStats != null) {
					lastStats = readerStats;
					_stats = lastStats;
					SaveBandStatsMode = SaveStatsMode.ReaderStats;
				}
			}

			if (lastStats != null) {
				// Cached stats are returned unless a forced computation asks for a histogram they
				// lack or for full stats when they are approximate.
				if (!forceComputation || ((!withHist || lastStats.hist is not null)
						&& !(statsMode == GetStatsMode.Full && lastStats.isApprox))) return lastStats;
			}
		}

		int maxX = posX + sizeX - 1;
		int maxY = posY + sizeY - 1;

		var statsComputer = NumericConverters.NumericConverter<TPixelType>.StatsComputer;

		statsComputer.computeStats(array, BlockSizeX, RasterInfo.NoDataValue, RasterInfo.HasNoDataVal,
															 posX, posY, maxX, maxY, 
															 out double min, out double max, out int validCount, out double sum, out double sumOfSquares);
		// An inverted range is treated as empty, and all values are reset to zero, so the result
		// reports 0..0 with zero sums.
		if (min > max) {
			double zero = 0;
			sumOfSquares = zero;
			sum = zero;
			max = zero;
			min = zero;
		}

		stats = new BandStats(cheapToGet: true, validCount, min, max, sum, sumOfSquares);

		if (withHist) {
			if (stats.min <= stats.max)
				stats.hist = statsComputer.computeHistogram(array, BlockSizeX, RasterInfo.NoDataValue, RasterInfo.HasNoDataVal,
																									posX, posY, maxX, maxY, stats);
			else stats.hist = new ByteHistogram(BinArrayType.UShort);
		}

		// Whole-band results replace the cache, are marked for saving, and are handed to the
		// reader.
		if (wholeBand) {
			_stats = stats;
			SaveBandStatsMode = SaveStatsMode.SaveStats;
			BandReader.SetCachedStats(stats);
		}

		return stats;
	}

	/// <summary>
	/// Asks the reader only outside edit mode, and only for a mode and force combination not tried
	/// before. Example: a first unforced Approx call sets TriedGettingApprox and queries; a repeat
	/// returns null; a forced Approx call still queries, because ForcedStatsApprox is unset.
	/// </summary>
	private BandStats tryGetReaderStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode) {
		if (!BandReader.EditMode)
		{
			if ((statsMode == GetStatsMode.Approx &&
					((readerStatsMode & ReaderStatsMode.TriedGettingApprox) is ReaderStatsMode.Nothing||
					 ((forceStatsComputation) && (readerStatsMode & ReaderStatsMode.ForcedStatsApprox) is ReaderStatsMode.Nothing) ||
					 ((forceHistComputation) && (readerStatsMode & ReaderStatsMode.ForcedStatsAndHistApprox) is ReaderStatsMode.Nothing))
					)
				|| (statsMode == GetStatsMode.Full 
					&& ((readerStatsMode & ReaderStatsMode.TriedGettingFull) is ReaderStatsMode.Nothing
					||	((forceStatsComputation) && (readerStatsMode & ReaderStatsMode.ForcedStatsFull) is ReaderStatsMode.Nothing) ||
					   ((forceHistComputation) && (readerStatsMode & ReaderStatsMode.ForcedStatsAndHistFull) is ReaderStatsMode.Nothing)) )
					)
			{
				if (statsMode == GetStatsMode.Approx)
				{
					readerStatsMode |= ReaderStatsMode.TriedGettingApprox;
					if (forceStatsComputation) readerStatsMode |= ReaderStatsMode.ForcedStatsApprox;
					if (forceHistComputation) readerStatsMode |= ReaderStatsMode.ForcedStatsAndHistApprox;

				} else if (statsMode == GetStatsMode.Full)
				{
					readerStatsMode |= ReaderStatsMode.TriedGettingFull;
					if (forceStatsComputation) readerStatsMode |= ReaderStatsMode.ForcedStatsFull;
					if (forceHistComputation) readerStatsMode |= ReaderStatsMode.ForcedStatsAndHistFull;
				}

				return BandReader.TryGetBandStats(forceStatsComputation,forceHistComputation,statsMode);
			}
		}

		return null;
	}

	/// <summary>
	/// Reuses the cached statistics when they suit the request; otherwise computes with
	/// forceComputation set.
	/// </summary>
	public BandStats ComputeStats(bool withHist, GetStatsMode statsMode) {
		BandStats stats = checkForLastEdits();
		if (stats is null || (withHist && stats.hist is null) || (statsMode == GetStatsMode.Full && stats.isApprox)) {
			stats = ComputeStatistics(forceComputation: true, 0, 0, BlockSizeX, BlockSizeY, withHist, statsMode);
		}

		return stats;
	}

	/// <summary>
	/// Clears the cache and the reader-attempt flags first, so the fresh computation does not pick
	/// up stale results.
	/// </summary>
	public BandStats RecomputeStats(bool withHist, GetStatsMode statsMode) {
		ClearCachedStats();
		return computeStatistics(forceComputation: true, 0, 0, BlockSizeX, BlockSizeY, withHist, statsMode);
	}

	public void ClearCachedStats() {
		BandReader.ClearCachedStats();
		_stats = null;
		SaveBandStatsMode = SaveStatsMode.RemoveStats;
		readerStatsMode = ReaderStatsMode.Nothing;
	}

	/// <summary>
	/// A forced call goes through ComputeStats, with forceHistComputation deciding the histogram.
	/// Otherwise statistics are computed unforced only for a band never edited and without cached
	/// stats, so an edited band can return null.
	/// </summary>
	public BandStats TryGetStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode) {
		if (forceStatsComputation | forceHistComputation) {
			return ComputeStats(forceHistComputation, statsMode);
		}
		
		BandStats stats = checkForLastEdits();
		if (!WasEdited && stats is null) {
			stats = ComputeStatistics(false, 0, 0, BlockSizeX, BlockSizeY, false, statsMode);
		}

		return stats;
	}

	public SaveStatsMode SaveBandStatsMode { get; private set; }

	public SaveStatsMode SaveBlockStatsMode => SaveStatsMode.RemoveStats;

	public BandBlockStats GetBlockStats(bool forceStatsComputation, bool withHist) {
		return null;
	}

	/// <summary>
	/// checkForLastEdits runs before the write so flags and cached stats match the written data,
	/// and the dataBlock getter marks the block as having data. The reader cache is cleared even
	/// outside edit mode.
	/// </summary>
	public void FlushCache() {
		if (BandReader.EditMode) {
			if (_unsavedChanges || _wasEditedSinceLastCheck) {
				checkForLastEdits();
				_unsavedChanges = false;
				BandReader.writeBlock(dataBlock);
			}
		}

		BandReader.ClearCache();
	}

	/// <summary>
	/// Without saving, edits are dropped by rereading the block from the reader and resetting every
	/// edit flag and cached stat.
	/// </summary>
	public void ClearCache(bool saveChanges) {
		if (saveChanges) FlushCache();
		else {
			BandReader.SetCachedStats(null);
			_wasEditedSinceLastCheck = false;
			_stats = null;
			_wasEdited = false;
			_unsavedChanges = false;
			readDataSafe();
			array = _dataBlock.data;
		}
	}

	/// <summary>
	/// A temporary raster is discarded without writing; any other raster is flushed before the
	/// reader is released.
	/// </summary>
	public void Dispose() {
		if (!isDisposed) {
			if (BandReader.ReaderWriter.IsTempRaster) {
				Discard();
				return;
			}

			isDisposed = true;
			if (!BandReader.ReaderWriter.IsTempRaster)
				FlushCache();

			BandReader.ClearCache();
			BandReader.Dispose();
			array = null;
			_dataBlock.data = null;
		}
	}

	public void Discard() {
		if (!isDisposed) {
			isDisposed = true;
			BandReader.ClearCache();
			BandReader.Dispose();
			array = null;
			_dataBlock!.data = null;
		}
	}

	public void CacheRelatedBlock(int x, int y) { }

	/// <summary>
	/// Pixel count times bytes per pixel, e.g. 100 × 50 pixels at 4 bytes each gives 20000.
	/// </summary>
	public long GetCachedBytes() {
		return array.Length * NumericConverters.NumericConverter<TPixelType>.BytesPerPixel;
	}

	/// <summary>
	/// Returns the live array, not a copy; writes through it are not tracked until
	/// CopyBlockDataFrom or AcceptBlockChanges is called.
	/// </summary>
	public TPixelType[] GetBlockData(int bx, int by) {
		return array;
	}

	/// <summary>
	/// dataObj must use the same full-raster layout, since both arrays use index x + y *
	/// BlockSizeX. The inclusive extent end becomes an exclusive bound, e.g. extent (2,1)-(4,3) on
	/// a 10 × 10 band copies x 2..4 and y 1..3, starting at index 12. Passing the band's own array
	/// skips copying but still flags an edit.
	/// </summary>
	public void CopyBlockDataFrom(int bx, int by, TPixelType[] dataObj, IndexExtent writeExtent) {
		int minX = Math.Max(0, writeExtent.Start.X);
		int minY = Math.Max(0, writeExtent.Start.Y);
		int maxX = Math.Min(BlockSizeX, writeExtent.End.X + 1); // exclusive
		int maxY = Math.Min(BlockSizeY, writeExtent.End.Y + 1); // exclusive
		
		if (minX == 0 && minY == 0 && maxX == BlockSizeX && maxY == BlockSizeY) {
			if (!ReferenceEquals(dataObj, array)) {
				dataObj.CopyTo(array, 0);
			}
			_wasEditedSinceLastCheck = true;
		} else {
			// A clamped extent that is empty copies nothing and flags no edit.
			if(minX < maxX && minY < maxY) {
				if (!ReferenceEquals(dataObj, array)) {
					for (int y = minY; y < maxY; y++) {
						for (int x = minX; x < maxX; x++) {
							int index = x + (y * BlockSizeX);
							array[index] = dataObj[index];
						}
					}
				}

				_wasEditedSinceLastCheck = true;
			}
		}
	}

	public long GetBlockCount() { return 1; }

	/// <summary>
	/// Only block (0,0) exists, so any non-empty clamped extent maps to it.
	/// </summary>
	public IndexExtent GetRelevantBlockIndexExtent(ref IndexExtent indexExtent) {
		RasterInfo.ClampIndexExtent(ref indexExtent);

		if (indexExtent.isEmpty) return IndexExtent.Empty;

		return new IndexExtent(0, 0, 0, 0);
	}

	public BlockData<TPixelType> GetBlock(int bx, int by) {
		return new BlockData<TPixelType>(array, BlockSizeX, 
																		 0, 0, 0, 0, 
																		 RasterInfo.Width-1, RasterInfo.Height-1);
	}

	/// <summary>
	/// Yields at most one view. The finally block runs when enumeration completes or is disposed,
	/// so edits made through the view are recorded then unless ignoreChanges is set.
	/// </summary>
	public System.Collections.Generic.IEnumerable<BlockData<TPixelType>> 
								EnumerateRelevantBlocks(IndexExtent indexExtent, bool ignoreChanges) {
		RasterInfo.ClampIndexExtent(ref indexExtent);

		if (!indexExtent.isEmpty) {
			var block = new BlockData<TPixelType>(array, BlockSizeX, 0, 0, 
																			      indexExtent.Start.X, indexExtent.Start.Y, indexExtent.End.X, indexExtent.End.Y);
				try
				{
					yield return block;
				}
				finally
				{
					if (!ignoreChanges && block.WasEdited) _wasEditedSinceLastCheck = true;
				}
		}
	}

	/// <summary>
	/// Edits made through a view from GetBlock are recorded only when it is passed back here.
	/// </summary>
	public void AcceptBlockChanges(BlockData<TPixelType> block) {
		if (block.WasEdited) _wasEditedSinceLastCheck = true;
	}
}
