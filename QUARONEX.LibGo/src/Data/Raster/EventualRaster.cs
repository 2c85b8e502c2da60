/*
 * Lazily shared handle to a raster, created from a path, an existing usage offer or a raster it
 * takes over. On first use it opens the file through the chosen pool, or SharedRastersPool.Default
 * when none is set.
 */
using QUARONEX.LibGo.Helpers;
namespace QUARONEX.LibGo.Data.Raster;

public sealed class EventualRaster : EventuallyShared<DataRaster>
{
	public EventualRaster(SharedUsageOffer<DataRaster> rasterOffer, SharedRastersPool? rastersPool = null) : base(rasterOffer.Resource.FilePath, rasterOffer)
	{
		RastersPool = rastersPool;
	}

	/// <summary>
	/// The raster is shared through the given pool or Default, but RastersPool keeps the value
	/// passed, which may be null.
	/// </summary>
	public EventualRaster(DataRaster ownedRaster, SharedRastersPool? rastersPool = null) : base(ownedRaster.FilePath, (rastersPool ?? SharedRastersPool.Default).MakeShared(ownedRaster))
	{
		RastersPool = rastersPool;
	}

	public EventualRaster(string rasterPath) : base(rasterPath)
	{
	}
	public EventualRaster(string rasterPath, SharedRastersPool? rastersPool) : base(rasterPath)
	{
		RastersPool = rastersPool;
	}

	public override bool CheckPath => false;
	internal SharedUsage<DataRaster> InternalUsage => Usage;

	public SharedRastersPool? RastersPool { get; set; }

	protected override SharedUsage<DataRaster> LoadUsage() => RasterCreator.OpenRasterFromFileShared(RastersPool ?? SharedRastersPool.Default, Path);
	public EventualRaster CreateCopy()
	{
		if (!IsLoaded)
		{
			return new EventualRaster(Path, RastersPool);
		}
		else {
			// A loaded handle gives the copy its own usage of the same raster; an unloaded one
			// only passes on the path and pool.
			return new EventualRaster(Offer(), RastersPool);
		}
	}
}
