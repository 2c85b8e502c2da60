using System;
using System.Linq;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using Utf8Encoder = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder;


namespace OSGeo.GDAL
{
    /// <summary>
    /// Wrapper for functions in gdal.h.
    /// </summary>
    public static class Gdal
    {
        #region GDAL API

        /// <summary>
        /// Register all known configured GDAL drivers.
        /// </summary>
        public static void AllRegister()
        {
            Cpl.ResetLastError();

            try
            {
                // The check runs in finally, so errors recorded during registration get logged
                // even if registration itself throws.
                GdalApi.GDALAllRegister();
            }
            finally
            {
                // Sometimes we cannot initialize all drivers (ocioci or others), but this does not mean GDAL is unusuable.
                try
                {
                    // Driver load errors are only logged, never rethrown. A failing OCI driver
                    // (ogr_OCI.dll) is not even logged.
                    Cpl.CheckLastError();
                }
                catch (Exception ex)
                {
                    if (ex.Message == null || !ex.Message.Contains("ogr_OCI.dll"))
                        QUARONEX.LibGo.Helpers.GlobalLog.LogWarning("Could not initialize all GDAL Drivers " + ex.Message);
                }
                
            }
        }

        #region GCPs To GeoTransform

        public static unsafe int GCPsToGeoTransform(int nGCPCount, GDAL_GCP* pasGCPs, double[] padfGeoTransform, int bApproxOK)
        {
            Cpl.ResetLastError();

            try
            {
                // CheckLastError in finally runs after the return value has been computed. A
                // recorded error still replaces the result with an exception.
                return GdalApi.GDALGCPsToGeoTransform(nGCPCount, pasGCPs, padfGeoTransform, bApproxOK);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        #endregion

        #region Drivers

        /// <summary>
        /// Fetch the number of registered drivers.
        /// </summary>
        /// <returns></returns>
        public static int GetDriverCount()
        {
            Cpl.ResetLastError();

            try
            {
                return GdalApi.GDALGetDriverCount();
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch the indicated driver.
        /// </summary>
        /// <param name="iDriver"></param>
        /// <returns></returns>
        public static Driver GetDriver(int iDriver)
        {
            // Declared outside the try blocks so the outer catch can dispose it if CheckLastError
            // throws after it was built.
            Driver driver = null;

            try
            {
                Cpl.ResetLastError();

                try
                {
                    var handle = GdalApi.GDALGetDriver(iDriver);

                    // A null handle means no driver at that index, which is returned as null
                    // without throwing. The false flag is passed because the driver handle is
                    // shared.
                    driver = handle.Pointer == IntPtr.Zero ? null : new Driver(handle, false);

                    return driver;
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }
            catch
            {
                driver?.Dispose();

                throw;
            }
        }

        /// <summary>
        /// Fetch a driver based on the short name (such as GTiff).
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Driver GdalGetDriverByName(string name)
        {
            Driver driver = null;
            try
            {
                Cpl.ResetLastError();
                try
                {
                    var handle = GdalApi.GDALGetDriverByName(Utf8Encoder.StringToUtf8Bytes(name));

                    // An unknown name gives null, not an exception, unless the native side also
                    // recorded an error.
                    driver = handle.Pointer == IntPtr.Zero ? null : new Driver(handle, false);

                    return driver;
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }
            catch
            {
                driver?.Dispose();

                throw;
            }
        }

        #endregion

        /// <summary>
        /// Read a World file.
        /// </summary>
        /// <param name="utf8_path">the name of the hypothetically raster file. The world file name will be derived from it. UTF-8 encoded.</param>
        /// <param name="padfGeoTransform">the six double array into which the GeoTransform should be read.</param>
        public static bool GdalLoadWorldFile(string utf8_path, double[] padfGeoTransform)
        {
            Cpl.ResetLastError();

            try
            {
                // Only a native result of exactly 1 counts as success.
                return GdalApi.GDALLoadWorldFile(Utf8Encoder.StringToUtf8Bytes(utf8_path), padfGeoTransform) == 1;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Translate a GDALColorInterp into a string.
        /// </summary>
        /// <param name="colorInterp"></param>
        /// <returns></returns>
        public static unsafe string GetColorInterpretationName(GDALColorInterp colorInterp)
        {
            Cpl.ResetLastError();

            try
            {
                return Utf8Encoder.Utf8PointerToString(GdalApi.GDALGetColorInterpretationName(colorInterp), int.MaxValue);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Translate a string into a GDALColorInterp.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static GDALColorInterp GetColorInterpretationByName(string str)
        {
            Cpl.ResetLastError();

            try
            {
                return GdalApi.GDALGetColorInterpretationByName(Utf8Encoder.StringToUtf8Bytes(str));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Open a raster or vector file.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <param name="openFlags"></param>
        /// <param name="allowed_drivers"></param>
        /// <param name="open_options"></param>
        /// <param name="sibling_files"></param>
        /// <returns></returns>
        public static unsafe Dataset GdalOpenEx(string utf8_path, GDALOpenFlags openFlags, string[] allowed_drivers, string[] open_options, string[] sibling_files)
        {
            Dataset dataset = null;
            try
            {
                Cpl.ResetLastError();

                try
                {
                    var pointerPath = Utf8Encoder.StringToUtf8Bytes(utf8_path);
                    var unmanagedDrivers = new UnmanagedStringList(allowed_drivers);
                    var unmanagedOptions = new UnmanagedStringList(open_options);
                    var unmanagedSiblings = new UnmanagedStringList(sibling_files);

                    // The three lists are freed only after the open call has returned. Null arrays
                    // are turned into null lists by UnmanagedStringList.
                    var handle = GdalApi.GDALOpenEx(pointerPath,
                        (uint)openFlags,
                        unmanagedDrivers.paList,
                        unmanagedOptions.paList,
                        unmanagedSiblings.paList);

                    // The true flag is passed for a dataset handle, unlike the false used for
                    // drivers, and openFlags is kept for later use.
                    dataset = handle.Pointer == IntPtr.Zero ? null : new Dataset(handle, true, openFlags);

                    // These frees are skipped if GDALOpenEx throws.
                    unmanagedDrivers.FreeMemory();
                    unmanagedOptions.FreeMemory();
                    unmanagedSiblings.FreeMemory();

                    return dataset;
                }
                finally
                {
                    // A dataset can be opened and still fail this check. The outer catch then
                    // disposes it so the handle is not leaked.
                    Cpl.CheckLastError();
                }
            }
            catch
            {
                dataset?.Dispose();

                throw;
            }
        }

        /// <summary>
        /// Open a file as a rasterfile.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <param name="eAccess"></param>
        /// <param name="openOptions"></param>
        /// <param name="tryOpenThreadSafe"></param>
        /// <returns></returns>
        public static Dataset GdalOpenRaster(string utf8_path, GDALAccess eAccess, string[] openOptions = null, bool tryOpenThreadSafe = false)
        {
            var openFlags = (eAccess == GDALAccess.GA_Update ? GDALOpenFlags.GDAL_OF_UPDATE : GDALOpenFlags.GDAL_OF_READONLY)
                | GDALOpenFlags.GDAL_OF_RASTER | GDALOpenFlags.GDAL_OF_VERBOSE_ERROR | GDALOpenFlags.GDAL_OF_INTERNAL;

            // Thread-safe opening is tried only for read-only access. Any failure, or a null
            // result, falls back to a plain open with the same flags.
            if (tryOpenThreadSafe && eAccess == GDALAccess.GA_ReadOnly)
            {
                try
                {
                    var output = GdalOpenEx(utf8_path, openFlags | GDALOpenFlags.GDAL_OF_THREAD_SAFE, null, openOptions, null);

                    if (output != null)
                        return output;
                }
                catch
                {
                    // ignore
                }
            }

            return GdalOpenEx(utf8_path, openFlags, null, openOptions, null);
        }

        /// <summary>
        /// Open a file as a vectorfile.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <param name="eAccess"></param>
        /// <param name="openOptions"></param>
        /// <param name="allowedDrivers"></param>
        /// <returns></returns>
        public static Dataset GdalOpenVector(string utf8_path, GDALAccess eAccess, string[] openOptions, string[] allowedDrivers = null)
        {
            var openFlags = (eAccess == GDALAccess.GA_Update ? GDALOpenFlags.GDAL_OF_UPDATE : GDALOpenFlags.GDAL_OF_READONLY)
                | GDALOpenFlags.GDAL_OF_VECTOR | GDALOpenFlags.GDAL_OF_VERBOSE_ERROR | GDALOpenFlags.GDAL_OF_INTERNAL;

            return GdalOpenEx(utf8_path, openFlags, allowedDrivers, openOptions, null);
        }

        /// <summary>
        /// Get cache max GDAL size.
        /// </summary>
        /// <returns></returns>
        public static long GetCacheMax64()
        {
            Cpl.ResetLastError();

            try
            {
                return GdalApi.GDALGetCacheMax64();
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Get number of cache bytes allocated.
        /// </summary>
        /// <returns></returns>
        public static long GetCacheUsed64()
        {
            Cpl.ResetLastError();

            try
            {
                return GdalApi.GDALGetCacheUsed64();
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set maximum cache memory.
        /// </summary>
        /// <param name="nBytes"></param>
        public static void SetCacheMax64(long nBytes)
        {
            Cpl.ResetLastError();

            try
            {
                GdalApi.GDALSetCacheMax64(nBytes);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        #endregion

        #region GDAL Specific API

        /// <summary>
        /// Progress callback function used by GDAL to indicate progress.
        /// </summary>
        /// <param name="Complete"></param>
        /// <param name="Message"></param>
        /// <param name="Data"></param>
        /// <returns>1 to continue, 0 to stop.</returns>
        public delegate int GDALProgressFuncDelegate(double Complete, IntPtr Message, IntPtr Data);

        #endregion
    }
}
