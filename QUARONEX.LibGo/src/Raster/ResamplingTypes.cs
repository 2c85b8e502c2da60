/*
 * Resampling methods followed by alias names that share their values, so both names compare equal.
 */
namespace QUARONEX.LibGo.Raster
{
	public enum ResamplingTypes
	{
		Automatic,
		Bilinear,
		AreaResample,
		NearestNeighbor,
		MaxValueNeighbor,
		MinValueNeighbor,
		MaxValueAreaResample,
		MinValueAreaResample,
		Bicubic,
		// names other callers use for the same methods
		Default = Automatic,
		NearestNeighbour = NearestNeighbor,
		/// <summary>
		/// None is an alias for NearestNeighbor (3), not a way to switch resampling off.
		/// </summary>
		None = NearestNeighbor,
		Average = AreaResample,
		NEAREST = NearestNeighbor,
		Nearest_Neighbour = NearestNeighbor,
		BILINEAR = Bilinear,
		Cubic = Bicubic,
		CUBIC = Bicubic,
		CubicConvolution = Bicubic,
		SinglePixel = NearestNeighbor,
	}
}
