/*
 * Adds a one-byte, three-state no-data marker for raster blocks, with Unknown as value 0, and a
 * HasNoData flag on the partial IPixels interface.
 */
#nullable enable

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster;

public enum BlockHasNoData : byte {
	Unknown,
	True,
	False
}

// IPixels<TPixelType> with its NoDataInfo stands in IPixels.cs.
public partial interface IPixels {
	bool HasNoData {
		get;
	}
}
