using System.Runtime.InteropServices;

namespace OSGeo.OSR;

/// <summary>Opaque type used for spatial reference system definitions.</summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
internal readonly struct OGRSpatialReferenceH
{
	/// <summary>
	/// Raw native handle; this struct does not own or free it.
	/// </summary>
	internal readonly nint Pointer;
	internal OGRSpatialReferenceH(nint ptr) { Pointer = ptr; }
}

/// <summary>Opaque type used for coordinate transformation definitions.</summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
internal readonly struct OGRCoordinateTransformationH
{
	/// <summary>
	/// Same layout as the other handles: one pointer field, so it can be passed by value to native
	/// calls.
	/// </summary>
	internal readonly nint Pointer;
	internal OGRCoordinateTransformationH(nint ptr) { Pointer = ptr; }
}

/// <summary>Opaque type used for coordinate transformation options.</summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
internal readonly struct OGRCoordinateTransformationOptionsH
{
	internal readonly nint Pointer;
	internal OGRCoordinateTransformationOptionsH(nint ptr) { Pointer = ptr; }
}
