/*
 * Wraps a native thin-plate-spline transformer built from ground control points in a SafeHandle,
 * so the runtime frees it when the handle is released. The constructor clears the last native
 * error, creates the transformer and throws if no pointer comes back. Release destroys it and logs
 * failures instead of throwing. Transform hands this handle and raw point buffers straight to the
 * native call.
 */
using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace OSGeo.GDAL
{
    public sealed class TpsTransformer : SafeHandle
    {
        public override bool IsInvalid => handle == IntPtr.Zero;

        public TpsTransformer(int nGCPCount, GDAL_GCP[] pasGCPList, int bReversed)
            : base(IntPtr.Zero, true)
        {
            // Clearing first means CheckLastError reports only an error raised by the create call.
            Cpl.ResetLastError();
            var tPSTransformerH = GdalAlgApi.GDALCreateTPSTransformer(nGCPCount, pasGCPList, bReversed);
            if (tPSTransformerH.Pointer == IntPtr.Zero)
            {
                Cpl.CheckLastError();
                throw new Exception("Could not create TpsTransformer.");
            }
            handle = tPSTransformerH.Pointer;
        }

        protected override bool ReleaseHandle()
        {
            try
            {
                Cpl.ResetLastError();
                try
                {
                    GdalAlgApi.GDALDestroyTPSTransformer(new GDALTPSTransformerH(handle));
                    return true;
                }
                finally
                {
                    // If this check throws after destruction, the catch logs it and release
                    // reports false despite the earlier return of true.
                    Cpl.CheckLastError();
                }
            }
            catch (Exception err)
            {
                GlobalLog.LogWarning(err);
                return false;
            }
        }

        /// <summary>
        /// The caller must keep every buffer valid for nPointCount entries during the call.
        /// </summary>
        public unsafe int Transform(int bDstToSrc, int nPointCount, double* x, double* y, double* z, int* panSuccess)
        {
            return GdalAlgApi.GDALTPSTransform(this, bDstToSrc, nPointCount, x, y, z, panSuccess);
        }
    }
}
