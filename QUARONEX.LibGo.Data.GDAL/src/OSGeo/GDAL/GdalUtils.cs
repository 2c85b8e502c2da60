/*
 * Builds GDAL's text information report for a dataset path. It opens the dataset, creates native
 * info options from the given strings, asks GDAL for the report and converts it from UTF-8, then
 * releases the native lists and checks GDAL's error state.
 */
using Utf8Encoder = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Wrapper for functions in gdal_utils.h.
    /// </summary>
    public static class GdalUtils
    {
        public static unsafe string GDALInfo(string path, string[] openOptions, string[] infoOptions)
        {
            var unmanagedOpenOptions = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(openOptions);
            var unmanagedInfoOptions = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(infoOptions);
            GDALInfoOptionsForBinary psOptionsForBinary = new GDALInfoOptionsForBinary();
            // Starts as a default handle so the finally block has a value to free even if opening
            // fails before any options are created.
            GDALInfoOptions ptr = new GDALInfoOptions();

            Cpl.ResetLastError();

            try
            {
                using (var ds = Gdal.GdalOpenEx(path,
                    GDALOpenFlags.GDAL_OF_VERBOSE_ERROR | GDALOpenFlags.GDAL_OF_INTERNAL, null, openOptions, null))
                {
                    ptr = GdalApi.GDALInfoOptionsNew(unmanagedInfoOptions.paList, ref psOptionsForBinary);

                    var gdalString = GdalApi.GDALInfo(ds.Pointer, ptr);
                    var gdalInfo = Utf8Encoder.Utf8PointerToString(gdalString, int.MaxValue);

                    return gdalInfo;
                }
            }
            finally
            {
                GdalApi.GDALInfoOptionsFree(ptr);
                unmanagedOpenOptions.FreeMemory();
                unmanagedInfoOptions.FreeMemory();

                // Runs after the frees, so any exception it raises leaves no native option lists
                // behind.
                Cpl.CheckLastError();
            }
        }
    }
}
