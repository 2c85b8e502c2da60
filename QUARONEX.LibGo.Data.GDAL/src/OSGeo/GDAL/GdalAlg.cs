/*
 * Wraps GDAL contour generation, which traces lines from a raster band into a vector layer. The
 * returned error code becomes a log entry or an exception.
 */
using System;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Wrapper for functions in gdal_alg.h.
    /// </summary>
    public static class GdalAlg
    {
        public static void ContourGenerate(Band band, double dfContourInterval, double dfContourBase,
            int nFixedLevelCount, double[] padfFixedLevels, int bUseNoData, double dfNoDataValue,
            OSGeo.OGR.Layer layer, int iIDField, int iElevField, Gdal.GDALProgressFuncDelegate pfnProgress, IntPtr pProgressArg)
        {
            // Clearing first lets CheckErrorCode tell whether the last recorded error belongs to
            // this call.
            Cpl.ResetLastError();

            Cpl.CheckErrorCode(GdalAlgApi.GDALContourGenerate(band.Pointer,
                dfContourInterval, dfContourBase, nFixedLevelCount, padfFixedLevels,
                bUseNoData, dfNoDataValue, layer.Pointer, iIDField, iElevField, pfnProgress, pProgressArg));
        }

    }
}
