using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Processing
{
	/// <summary>
	/// Interface für Bildvor-verarbeitung ohne ONNX-Abhängigkeit im LibGo-Kernel.
	/// </summary>
	public interface IImageNormalizer : IDisposable
	{
		/// <summary>
		/// Normalisiert ein Input-Image für Cloud-Detection
		/// </summary>
		DataRaster NormalizeInput(ProcessInfo processInfo, DataRaster input, int[]? bandMapping = null, string? normalizedInputPath = null);
	}
}
