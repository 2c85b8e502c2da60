/*
 * Wraps raw native pointers in separate read-only struct types for each kind of OGR object, so a
 * layer, feature, geometry or other handle cannot be passed where another kind is expected.
 */
using System;

namespace OSGeo.OGR;

internal readonly struct OGRGeocodingSessionH
{
    /// <summary>
    /// Stored exactly as given, with no null or validity check, so a default instance holds
    /// IntPtr.Zero.
    /// </summary>
    internal readonly IntPtr Pointer;
    internal OGRGeocodingSessionH(IntPtr ptr) => Pointer = ptr;
}

internal readonly struct OGRLayerH
{
    internal readonly IntPtr Pointer;
    internal OGRLayerH(IntPtr ptr) => Pointer = ptr;
}

internal readonly struct OGRFeatureH
{
    internal readonly IntPtr Pointer;
    internal OGRFeatureH(IntPtr ptr) => Pointer = ptr;
}

internal readonly struct OGRFeatureDefnH
{
    internal readonly IntPtr Pointer;
    internal OGRFeatureDefnH(IntPtr ptr) => Pointer = ptr;
}

internal readonly struct OGRFieldDefnH
{
    internal readonly IntPtr Pointer;
    internal OGRFieldDefnH(IntPtr ptr) => Pointer = ptr;
}

internal readonly struct OGRGeometryH
{
    internal readonly IntPtr Pointer;
    internal OGRGeometryH(IntPtr ptr) => Pointer = ptr;
}

internal readonly struct OGRPreparedGeometryH
{
    /// <summary>
    /// Copying any of these structs copies only the pointer, not the native object it refers to.
    /// </summary>
    internal readonly IntPtr Pointer;
    internal OGRPreparedGeometryH(IntPtr ptr) => Pointer = ptr;
}
