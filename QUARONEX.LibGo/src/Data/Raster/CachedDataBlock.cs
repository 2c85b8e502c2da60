/*
 * Holds one block of a cached band, whose pixel arrays come from the shared CachedBlocksShared
 * pool. Loading either reads the block through the owning band or fills a pooled array with
 * no-data. Unloading saves edits before the array is released.
 */
using System;
using QUARONEX.LibGo.Helpers;

#pragma warning disable 1591

namespace QUARONEX.LibGo.Data.Raster;

public sealed class CachedDataBlock<TPixelType, TBandData, TBlockProvider> : ReaderWriterBlock<TPixelType>
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TBandData : struct, IBandData<TPixelType>
			where TBlockProvider : struct, IBlockProvider<TPixelType, TBandData, TBlockProvider> 
{
	private readonly CachedBandDataClass<TPixelType, TBandData, TBlockProvider> band;
	public bool wasEdited = false;

	internal CachedDataBlock(CachedBandDataClass<TPixelType, TBandData, TBlockProvider> band,
				int startX, int startY, int bW, int bH, bool hasData)
						: base(startX, startY, bW, bH, hasData) {
		this.band = band;
		this.hasData = hasData;
	}

	/// <summary>
	/// Blocks that have stored data are read through the band; otherwise a pooled array is filled
	/// with the no-data value.
	/// </summary>
	public override void loadData(CacheBlockSentinelEnd end) {
		if (hasData) band.readBlock(this);
		else {
			CreateDataArray();
			BlockDataHelpers.InitBlock(data, band.RasterInfo.NoDataValue);
		}
		base.loadData(end);
	}

	/// <summary>
	/// Resets blockUsage so that a freshly taken array can be returned to the pool on unload.
	/// </summary>
	public override TPixelType[] CreateDataArray() {
		data = CachedBlocksShared.GetArray<TPixelType>();
		blockUsage = 0;
		return data;
	}

	/// <summary>
	/// Edits must be saved while data is still set. The array goes back to the pool only if
	/// blockUsage is 0, and the band is told last that the block can be removed.
	/// </summary>
	public override void unloadData() {
		band.blockUnloading(this);
		if (wasEdited) {
			band.saveBlock(this);
			wasEdited = false;
		}
		if (blockUsage == 0) CachedBlocksShared.ReturnBlock(data);
		data = null;
		base.unloadData();
		band.blocks.CanRemoveBlock(this);
	}

	public override int SizeInBytes => Blocks<TPixelType>.BSIZEINBYTES;
	public override int TotalWidth => Blocks<TPixelType>.XSIZE;
	public override int TotalHeight => Blocks<TPixelType>.YSIZE;
}
