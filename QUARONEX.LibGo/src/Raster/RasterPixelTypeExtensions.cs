using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace QUARONEX.LibGo.Raster
{
	/// <summary>
	/// Class containing extension methods for PixelType.
	/// </summary>
	public static class RasterPixelTypeExtensions
	{
		/// <summary>
		/// Every enum member has an entry here. Values not in the map fall back to "Unknown" in
		/// ToInvariantString.
		/// </summary>
		private static readonly IDictionary<RasterPixelType, string> pixelTypeMap=new Dictionary<RasterPixelType, string>
		{
			{RasterPixelType.PT_CHAR, "8 Bit Integer"},
			{RasterPixelType.PT_DOUBLE, "64 Bit Floating Point"},
			{RasterPixelType.PT_FLOAT, "32 Bit Floating Point"},
			{RasterPixelType.PT_HALF, "16 Bit Floating Point"},
			{RasterPixelType.PT_Int64, "64 Bit Integer"},
			{RasterPixelType.PT_LONG, "32 Bit Integer"},
			{RasterPixelType.PT_SHORT, "16 Bit Integer"},
			{RasterPixelType.PT_U1, "1 Bit Unsigned"},
			{RasterPixelType.PT_U2, "2 Bit Unsigned"},
			{RasterPixelType.PT_U4, "4 Bit Unsigned"},
			{RasterPixelType.PT_UCHAR, "8 Bit Unsigned"},
			{RasterPixelType.PT_UInt64, "64 Bit Unsigned"},
			{RasterPixelType.PT_ULONG, "32 Bit Unsigned"},
			{RasterPixelType.PT_USHORT, "16 Bit Unsigned"},
			{RasterPixelType.PT_UNKNOWN, "Unknown"}
		};

		/// <summary>
		/// Returns a <see cref="string" /> that represents the current <see cref="RasterPixelType" />.
		/// </summary>
		/// <param name="pixelType">Type of this <see cref="RasterPixelType" />.</param>
		/// <returns>
		/// A <see cref="string" /> that represents the current <see cref="RasterPixelType" />.
		/// </returns>
		public static string ToInvariantString(this RasterPixelType pixelType)
		{
			// Uses fixed English labels, independent of culture, to describe the bit depth and
			// signedness of each pixel type.
			if(pixelTypeMap.TryGetValue(pixelType, out var result))
				return result;

			return "Unknown";
		}
	}
}
