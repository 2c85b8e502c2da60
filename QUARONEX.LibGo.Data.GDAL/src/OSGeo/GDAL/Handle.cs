/*
 * Each native handle kind gets its own internal readonly struct holding one IntPtr, so the
 * compiler rejects passing one kind of handle where another is expected. The structs do no freeing
 * or lifetime tracking, and a default instance holds IntPtr.Zero.
 */
using System;

namespace OSGeo.GDAL
{
    internal readonly struct GDALMajorObjectH
    {
        /// <summary>
        /// Readonly, so the address cannot change after construction; copying the struct copies
        /// only the pointer.
        /// </summary>
        internal readonly IntPtr Pointer;
        internal GDALMajorObjectH(IntPtr ptr) => Pointer = ptr;
    }

    internal readonly struct GDALDatasetH
    {
        internal readonly IntPtr Pointer;
        internal  GDALDatasetH(IntPtr ptr) => Pointer = ptr;
    }

    internal readonly struct OGRFieldDomainH
    {
        internal readonly IntPtr Pointer;
        internal OGRFieldDomainH(IntPtr ptr) => Pointer = ptr;
    }

    internal readonly struct GDALDriverH
    {
        internal readonly IntPtr Pointer;
        internal GDALDriverH(IntPtr ptr) => Pointer = ptr;
    }

    internal readonly struct GDALRasterBandH
    {
        internal readonly IntPtr Pointer;
        internal GDALRasterBandH(IntPtr ptr) => Pointer = ptr;
    }

    internal readonly struct GDALColorTableH
    {
        internal readonly IntPtr Pointer;
        internal GDALColorTableH(IntPtr ptr) => Pointer = ptr;
    }

    /// <summary>
    /// Despite the name, this holds only a native pointer, not the option values themselves.
    /// </summary>
    internal readonly struct GDALInfoOptions
    {
        internal readonly IntPtr Pointer;
        internal GDALInfoOptions(IntPtr ptr) => Pointer = ptr;
    }

    internal readonly struct GDALInfoOptionsForBinary
    {
        internal readonly IntPtr Pointer;
        internal GDALInfoOptionsForBinary(IntPtr ptr) => Pointer = ptr;
    }
}
