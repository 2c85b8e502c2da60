/*
 * Holds a native options object that the three-argument CoordinateTransformation constructor reads
 * when it builds a transformation. The constructor makes an empty options object, and the setters
 * then pass their values straight to the native side. Each native call is bracketed by
 * Cpl.ResetLastError and Cpl.CheckLastError. The handle is released through SafeHandle.
 */
using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace OSGeo.OSR
{
    public sealed class CoordinateTransformationOptions : SafeHandle
    {
        public override bool IsInvalid { get { return handle == System.IntPtr.Zero; } }

        public CoordinateTransformationOptions()
            : base(IntPtr.Zero, true)
        {
            Cpl.ResetLastError();
            try
            {
                OGRCoordinateTransformationOptionsH ptr = OgrSrsApi.OCTNewCoordinateTransformationOptions();
                // If creation fails the handle remains zero, so IsInvalid is true and
                // ReleaseHandle is never called.
                if (ptr.Pointer == IntPtr.Zero)
                    throw new System.Exception("Could not create CoordinateTransformationOptions.");

                this.handle = ptr.Pointer;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        protected override bool ReleaseHandle()
		{
			try
            {
                Cpl.ResetLastError();
                try
                {
                    // The raw pointer is rewrapped in its typed struct for the destroy call.
                    OgrSrsApi.OCTDestroyCoordinateTransformationOptions(new OGRCoordinateTransformationOptionsH(handle));
                    return true;
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings rather than thrown, because release can run on
                // the finalizer thread.
                GlobalLog.LogWarning(ex);
                return false;
            }
        }
        public Int32 SetOperation(string pszCO, Int32 bReverseCO)
        {
            Cpl.ResetLastError();
            try
            {
                // The operation string crosses to the native side as UTF-8 bytes; bReverseCO is
                // passed unchanged as an integer flag.
                byte[] pszCO_bytes = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszCO);
                return OgrSrsApi.OCTCoordinateTransformationOptionsSetOperation(this, pszCO_bytes, bReverseCO);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// The bounds are in degrees and are passed in west, south, east, north order, the same
        /// order the parameters use.
        /// </summary>
        public int SetAreaOfInterest(double dfWestLongitudeDeg, double dfSouthLatitudeDeg, double dfEastLongitudeDeg, double dfNorthLatitudeDeg)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrSrsApi.OCTCoordinateTransformationOptionsSetAreaOfInterest(this, dfWestLongitudeDeg, dfSouthLatitudeDeg, dfEastLongitudeDeg, dfNorthLatitudeDeg);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
    }
}
