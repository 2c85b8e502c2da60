/*
 * Lazily shared handle to raster levels that remembers the resampling type used for on-the-fly
 * levels. It opens them through the chosen or default levels pool and never builds a pyramid.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
namespace QUARONEX.LibGo.Data.Raster;

public class EventualRasterLevels : EventuallyShared<ManagedRasterLevels>
{
	private ResamplingTypes resamplingType = ResamplingTypes.NearestNeighbor;
	public EventualRasterLevels(SharedUsageOffer<ManagedRasterLevels> rasterLevelsOffer) : base(rasterLevelsOffer.Resource.FilePath, rasterLevelsOffer)
	{
		// Takes the resampling type from the offered resource, so the setter below treats it as
		// already matching.
		resamplingType = Usage.Resource.OnTheFlyResampleType;
	}
	public EventualRasterLevels(string rasterPath) : base(rasterPath)
	{
	}
	public EventualRasterLevels(string rasterPath, SharedRasterLevelsPool levelsPool) : base(rasterPath)
	{
		LevelsPool = levelsPool;
	}

	public override bool CheckPath => false;

	public SharedRasterLevelsPool? LevelsPool { get; set; }

	public ResamplingTypes ResamplingType
	{
		get => resamplingType;
		set
		{
			resamplingType = value;
			// If the loaded levels use a different resampling type, they are unloaded so that the
			// next load reopens them with the new type.
			if (IsLoaded && Usage.Resource.OnTheFlyResampleType != resamplingType)
				Unload();
		}
	}


	protected override SharedUsage<ManagedRasterLevels> LoadUsage() => RasterCreator.OpenRasterLevelsShared(LevelsPool ?? SharedRasterLevelsPool.Default, Path, ResamplingType, NeverCreatePyramid.Instance);
}
