#nullable enable

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Byte-backed, with Unknown until a block has been checked.
/// </summary>
public enum BlockHasNoData : byte {
	Unknown,
	True,
	False
}

/// <summary>
/// NoDataInfo is null when the pixels have no no-data value.
/// </summary>
public interface IPixels<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	NoDataInfo<TPixelType>? NoDataInfo {
		get;
	}
}

public interface IPixels {
	bool HasNoData {
		get;
	}
}
