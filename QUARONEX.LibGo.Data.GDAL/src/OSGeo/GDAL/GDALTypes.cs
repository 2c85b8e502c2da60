using System;
using System.Drawing;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers.StringEncoding;
using Microsoft.Extensions.Logging;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Typed wrapper over a raw native file pointer, so it cannot be confused with other handle
    /// kinds. A zero pointer means no file.
    /// </summary>
    public readonly struct VSILFILE
    {
        internal readonly IntPtr Pointer;
        public VSILFILE(IntPtr ptr) => Pointer = ptr;
    }

    public readonly struct VSIDIR
    {
        internal readonly IntPtr Pointer;
        public VSIDIR(IntPtr ptr) => Pointer = ptr;
    }

    // handle containers
    internal readonly struct GDALTPSTransformerH
    {
        internal readonly IntPtr Pointer;
        internal GDALTPSTransformerH(IntPtr ptr) => Pointer = ptr;
    }

    /* ==================================================================== */
    /*                     GDALRasterIOExtraArg                             */
    /* ==================================================================== */

    /*! Structure to pass extra arguments to RasterIO method.
    This structure must be initialized with INIT_RASTERIO_EXTRA_ARG macro. */
    public struct GDALRasterIOExtraArg
    {
        /*! Version of the structure. Must be set to INIT_RASTERIO_EXTRA_ARG_CURRENT_VERSION */
        public const int RASTERIO_EXTRA_ARG_CURRENT_VERSION = 1;
        /// <summary>
        /// Must equal RASTERIO_EXTRA_ARG_CURRENT_VERSION; the constructor below sets it.
        /// </summary>
        public int nVersion;

        /*! Resampling algorithm */
        public GDALRIOResampleAlg eResampleAlg;

        /*! Progress callback */
        public IntPtr pfnProgress;

        /*! Opaque pointer to data for progress callback */
        public IntPtr pProgressData;

        /// <summary>
        /// Nonzero makes the subpixel window fields below take effect. Zero means they are ignored.
        /// </summary>
        public int bFloatingPointWindowValidity;

        /*! Subpixel accurate X offset of the window. Only valid if bFloatingPointWindowValidity == TRUE */
        public double dfXOff;

        /*! Subpixel accurate Y offset of the window. Only valid if bFloatingPointWindowValidity == TRUE */
        public double dfYOff;

        /*! Subpixel accurate width of window. Only valid if bFloatingPointWindowValidity == TRUE */
        public double dfXSize;

        /*! Subpixel accurate height of the window. Only valid if bFloatingPointWindowValidity == TRUE */
        public double dfYSize;

        /// <summary>
        /// Fills every field, leaving no progress callback and no subpixel window. For example, new
        /// GDALRasterIOExtraArg(alg) gives version 1 with offsets and sizes of 0.0.
        /// </summary>
        public GDALRasterIOExtraArg(GDALRIOResampleAlg eResampleAlg)
        {
            nVersion = RASTERIO_EXTRA_ARG_CURRENT_VERSION;
            this.eResampleAlg = eResampleAlg;
            pfnProgress = IntPtr.Zero;
            pProgressData = IntPtr.Zero;
            bFloatingPointWindowValidity = 0;
            dfXOff = 0.0;
            dfYOff = 0.0;
            dfXSize = 0.0;
            dfYSize = 0.0;
        }

        public void SetProgressFunc(Gdal.GDALProgressFuncDelegate progressFunc, IntPtr progressData)
        {
            // The function pointer does not keep the delegate alive. The caller must hold a
            // reference to progressFunc for as long as native code may call it, or the garbage
            // collector can reclaim it.
            pfnProgress = Marshal.GetFunctionPointerForDelegate(progressFunc);
            pProgressData = progressData;
        }
    }

    /* -------------------------------------------------------------------- */
    /*                             GDAL_GCP.                                */
    /* -------------------------------------------------------------------- */

    /**
     * Ground Control Point
     *
     * @see GDALDataset::GetGCPs()
     */
    public readonly struct GDAL_GCP
    {
        /// <summary>
        /// <para>
        /// Unique identifier, often numeric.
        /// </para>
        /// </summary>
        public readonly unsafe byte* pszId;

        /// <summary>
        /// <para>
        /// Informational message or "".
        /// </para>
        /// </summary>
        public readonly unsafe byte* pszInfo;

        /// <summary>
        /// <para>
        /// Pixel (0.0 based).
        /// </para>
        /// </summary>
        public readonly double dfGCPPixel;

        /// <summary>
        /// <para>
        /// Line (0.0 based).
        /// </para>
        /// </summary>
        public readonly double dfGCPLine;

        /// <summary>
        /// <para>
        /// X position.
        /// </para>
        /// </summary>
        public readonly double dfGCPX;

        /// <summary>
        /// <para>
        /// Y position.
        /// </para>
        /// </summary>
        public readonly double dfGCPY;

        /// <summary>
        /// <para>
        /// Height.
        /// </para>
        /// </summary>
        public readonly double dfGCPZ;

        /// <summary>
        /// Decoded from native memory on every access, so the pointers must still be valid when
        /// read.
        /// </summary>
        public unsafe string Id => UnsafeUtf8Encoder.Utf8PointerToString(pszId);
        public unsafe string Info => UnsafeUtf8Encoder.Utf8PointerToString(pszInfo);


        // User-created GCP probably have no Id, Info
        public unsafe GDAL_GCP(double x, double y, double z, double pixel, double line)
        {
            dfGCPX = x;
            dfGCPY = y;
            dfGCPZ = z;
            dfGCPPixel = pixel;
            dfGCPLine = line;
            // Left null because a user-built control point has no native Id or Info strings.
            pszInfo = null;
            pszId = null;
        }
    }
}
