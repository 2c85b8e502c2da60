/*
 * Describes one managed raster-levels entry: name, file path, raster info, a shared usage handle,
 * optional value adjustments, a target pixel type, a projected extent with optional forward and
 * backward transforms, and the bands it uses.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Raster {

	public interface IManagedRasterLevelsItem {
		string Name {
			get;
		}

		string FilePath {
			get;
		}

		RasterInformation RasterInfo {
			get;
		}

		SharedUsage<ManagedRasterLevels> GetSharedUsage();

		ValueAdjustments? ValueAdjustments {
			get;
		}

		RasterPixelType TargetPixelType {
			get;
		}

		Extent ProjectedExtent {
			get;
		}

		ICoordTransform? FwTransform {
			get;
		}

		ICoordTransform? BwTransform {
			get;
		}

		ReadOnlySpan<int> GetUsedBands();
	}

}
