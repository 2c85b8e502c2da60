using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing
{
	/// <summary>
	/// Interface für Cloud Detection ohne ONNX-Abhängigkeit im LibGo-Kernel.
	/// Implementierung wird später mit ONNX-Plugin bereitgestellt oder als separate Assembly.
	/// </summary>
	public interface ICloudDetector : IDisposable
	{
		/// <summary>
		/// Gibt Cloud Polygons aus einem RGB-Image zurück.
		/// Führt Normalisierung und ML-Inferenz automatisch durch.
		/// Bei größeren Bildern wird tiling verwendet.
		/// </summary>
		List<DMultiPolygon> GetCloudPolygons(
			ProcessInfo processInfo,
			IImageNormalizer imageNormalizer,
			DataRaster inputRaster,
			int threshold = 50,
			double simplifyTolerance = 0.8,
			string? normalizedRasterPath = null,
			string? probabilitiesRasterPath = null,
			int tileSize = 512,
			int tileOverlap = 32);

		/// <summary>
		/// Führt Cloud Detection auf ein bereits normalisiertes Image aus (effizienter).
		/// </summary>
		DataRaster DetectClouds(
			ProcessInfo processInfo,
			DataRaster normRaster,
			string? probabilitiesRasterPath = null,
			int tileSize = 512,
			int tileOverlap = 32);

		/// <summary>
		/// The threshold is compared with probability raster values; the transform, when given,
		/// maps pixel to world coordinates.
		/// </summary>
		List<DMultiPolygon> ConvertProbabilityRasterToPolygons(
			ProcessInfo processInfo,
			DataRaster probsRaster,
			ICoordTransform? transform = null,
			int threshold = 50,
			double simplifyTolerance = 0.8);
	}
}
