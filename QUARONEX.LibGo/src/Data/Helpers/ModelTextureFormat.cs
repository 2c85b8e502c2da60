#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {
	/// <summary>
	/// Explicit values; keep the numbers stable.
	/// </summary>
	public enum ModelTextureFormat {
		None = 0,
		Jpeg = 1,
		Png = 2,
		DDS = 3,
		/// <summary>Draco-compressed meshes (their textures are left as they are).</summary>
		Draco = 4
	}

	public enum RasterStoredObjectDataFormat {
		RawSeparateBands = 1,

		Jpeg = 2,
		Png = 3,
		WebP = 4,
		JpegEx = 5
	}

	/// <summary>
	/// One shared slot per type argument; null until assigned.
	/// </summary>
	public static class Singleton<T> {
		public static T? Instance;
	}
}
