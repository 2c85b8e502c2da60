using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Processing
{
	/// <summary>
	/// Factory für Cloud Detection - ermöglicht Implementierungen verschiedener Plugins
	/// </summary>
	public interface ICloudDetectorFactory
	{
		/// <summary>
		/// Erstellt einen neuen ICloudDetector mit optionalem Modell-Pfad
		/// </summary>
		/// <param name="processInfo">Process Info für Logging</param>
		/// <param name="modelPath">Pfad zum ONNX Modell (optional, verwendet Default)</param>
		/// <returns>IcloudDetector Implementierung</returns>
		ICloudDetector Create(ProcessInfo processInfo, string? modelPath = null);
	}
}
