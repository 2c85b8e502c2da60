/*
 * Returns a new array holding five types in a fixed order: the raster, feature row, special
 * column, raster calculator function and dataset types.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Raster.Algorithms;

namespace QUARONEX.LibGo.Data.Helpers;

public static class DataScriptingTypes
{
	public static Type[] GetScriptingTypes()
	{
		return new[]
		{
			typeof(DataRaster), typeof(FeatureRow),
			typeof(SpecialColumn), typeof(ActionRasterCalculatorFunction), typeof(VRFDataset)
		};
	}
}
