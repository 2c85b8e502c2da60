/*
 * Wraps a native coordinate transformation in a SafeHandle, so the runtime destroys it through
 * ReleaseHandle when the object is disposed or finalized. Instances come from the two public
 * constructors, from Clone, or internally from an existing native pointer with caller-chosen
 * ownership. Each native call sits between Cpl.ResetLastError and Cpl.CheckLastError, so an error
 * recorded during that call is reported once the call returns. Transform and TransformEx hand the
 * caller's raw coordinate buffers straight to the native functions.
 */
using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace OSGeo.OSR
{
    public sealed class CoordinateTransformation : SafeHandle
    {
        private static readonly object lockObject = new object();

        /// <summary>
        /// A zero pointer means no native object exists, and SafeHandle skips ReleaseHandle while
        /// the handle is invalid.
        /// </summary>
        public override bool IsInvalid { get { return handle == System.IntPtr.Zero; } }

        internal CoordinateTransformation(OGRCoordinateTransformationH cPtr, bool ownsHandle)
            : base(System.IntPtr.Zero, ownsHandle)
        {
            this.SetHandle(cPtr.Pointer);
        }

        public CoordinateTransformation(SpatialReference osra, SpatialReference osrb)
            : base(IntPtr.Zero, true)
        {
            // The static lock makes construction one at a time across all instances;
            // CheckLastError in the finally block still runs if the zero-pointer exception is
            // thrown.
            lock (lockObject)
            {
                Cpl.ResetLastError();
                try
                {
                    OGRCoordinateTransformationH ptr = OgrSrsApi.OCTNewCoordinateTransformation(osra, osrb);
                    // On failure the handle stays IntPtr.Zero, so the half-built object is invalid
                    // and nothing is destroyed later.
                    if (ptr.Pointer == IntPtr.Zero)
                        throw new System.Exception("Could not create CoordinateTransformation.");

                    this.handle = ptr.Pointer;
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }
        }

        public CoordinateTransformation(SpatialReference osra, SpatialReference osrb, CoordinateTransformationOptions options)
            : base(IntPtr.Zero, true)
        {
            lock (lockObject)
            {
                Cpl.ResetLastError();
                try
                {
                    OGRCoordinateTransformationH ptr = OgrSrsApi.OCTNewCoordinateTransformationEx(osra, osrb, options);
                    if (ptr.Pointer == IntPtr.Zero)
                        throw new System.Exception("Could not create CoordinateTransformation.");
                    this.handle = ptr.Pointer;
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }
        }

        protected override bool ReleaseHandle()
		{
			try
            {
                Cpl.ResetLastError();
                try
                {
                    // The raw handle is wrapped back into the typed struct that the destroy
                    // function takes.
                    OgrSrsApi.OCTDestroyCoordinateTransformation(new OGRCoordinateTransformationH(handle));
                    return true;
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }
            catch (Exception ex)
            {
                // Release errors are logged and reported as false rather than thrown, because this
                // runs during disposal or finalization.
                GlobalLog.LogWarning(ex);
                return false;
            }
        }

        /// <summary>
        /// nCount is the point count; x, y and z must each address at least nCount doubles, which
        /// the native call overwrites with the transformed values.
        /// </summary>
        public unsafe int Transform(int nCount, double *x, double *y, double *z)
        {
            return OgrSrsApi.OCTTransform(this, nCount, x, y, z);
        }

        /// <summary>
        /// pabSuccess receives one flag per point, so a caller can tell which of the nCount points
        /// failed.
        /// </summary>
        public unsafe int TransformEx(int nCount, double *x, double *y, double *z, int *pabSuccess)
        {
            return OgrSrsApi.OCTTransformEx(this, nCount, x, y, z, pabSuccess);
        }

        public CoordinateTransformation Clone()
        {
            Cpl.ResetLastError();
            try
            {
                // The new instance owns the cloned pointer, so it is destroyed apart from the
                // source object.
                return new CoordinateTransformation(OgrSrsApi.OCTClone(this), true);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

    }
}
