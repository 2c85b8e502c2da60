using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Helpers;

namespace OSGeo.GDAL;

/// <summary>
/// GDAL driver manager. 
///
/// This is a wrapper for GDALDriver.
/// </summary>
public sealed class Driver : MajorObject, IGdalObject
{
    private GDALDriverH pointer;

    internal Driver(GDALDriverH cPtr, bool isOwned)
    {
        IsOwned = isOwned;
        pointer = cPtr;
    }

    //********************************************************************
    // Internal stuff
    //********************************************************************

    internal override GDALMajorObjectH BasePointer => new GDALMajorObjectH(pointer.Pointer);

    internal GDALDriverH Pointer => pointer;

    //********************************************************************
    // IGdalObject implementation
    //********************************************************************

    /// <inheritdoc />
    public bool IsOwned { get; private set; }

    /// <inheritdoc />
    public void Dispose()
    {
        lock (this)
        {
            if (IsOwned)
            {
                IsOwned = false;
                Cpl.ResetLastError();
                try
                {
                    // Only owned drivers are destroyed. Drivers from GetDriver are not owned, so
                    // disposing them leaves the registered driver in place.
                    GdalApi.GDALDestroyDriver(pointer);
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }

            pointer = new GDALDriverH();
        }
    }

    /// <summary>
    /// Create a new dataset with this driver.
    /// </summary>
    /// <param name="utf8_path">the path for the dataset to create. UTF-8 encoded.</param>
    /// <param name="xsize">the width of the dataset in pixels</param>
    /// <param name="ysize">the height of the dataset in pixels</param>
    /// <param name="bands">the number of bands</param>
    /// <param name="eType">the data type for the bands</param>
    /// <param name="options">additional format dependent options to control creation</param>
    public unsafe Dataset Create(string utf8_path, int xsize, int ysize, int bands, GDALDataType eType, string[] options)
    {
        Dataset ds = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var bytes = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(utf8_path);
                var optionsList = new UnmanagedStringList(options);
                var dsHandle = GdalApi.GDALCreate(pointer, bytes, xsize, ysize, bands, (int)eType, optionsList.paList);
                // The new dataset is owned, so disposing it closes the file. It is marked
                // read-only regardless of how it was really opened.
                ds = dsHandle.Pointer == IntPtr.Zero ? null : new Dataset(dsHandle, true, GDALOpenFlags.GDAL_OF_READONLY);
                // Runs only on success; if the call throws before this line, the option memory is
                // not freed here.
                optionsList.FreeMemory();
                return ds;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch
        {
            ds?.Dispose();

            throw;
        }
    }

    /// <summary>
    /// Create a copy of a dataset.
    ///
    /// This method will attempt to create a copy of a raster dataset with the
    /// indicated filename, and in this drivers format.
    /// </summary>
    /// <param name="utf8_path">the path for the destination dataset. UTF-8 encoded.</param>
    /// <param name="src">the source dataset</param>
    /// <param name="strict">TRUE if the copy must be strictly equivalent, or more normally FALSE indicating that the copy may adapt as needed for the output format.</param>
    /// <param name="options">additional format dependent options controling creation of the output file.</param>
    /// <param name="callback">GDALProgressFunction to be used for reporting the progress of the operation.</param>
    /// <param name="callbackData">argument to be passed to the callback method.</param>
    public unsafe Dataset CreateCopy(
      string utf8_path, Dataset src, int strict, string[] options, Gdal.GDALProgressFuncDelegate callback, IntPtr callbackData)
    {
        Dataset ds = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var bytes = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(utf8_path);
                var optionsList = new UnmanagedStringList(options);
                var dsHandle = GdalApi.GDALCreateCopy(pointer, bytes, src.Pointer, strict, optionsList.paList, callback, callbackData);
                ds = dsHandle.Pointer == IntPtr.Zero ? null : new Dataset(dsHandle, true, GDALOpenFlags.GDAL_OF_READONLY);
                optionsList.FreeMemory();
                return ds;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch
        {
            ds?.Dispose();

            throw;
        }
    }

    /// <summary>
    /// Get driver short name.
    ///
    /// Returns the short name of a driver. This is normally the short format name
    /// (the "GetDriverByName" name).
    /// </summary>
    public unsafe string GetShortName()
    {
        Cpl.ResetLastError();
        try
        {
            // The string belongs to the driver and is copied; int.MaxValue means no length limit,
            // so reading stops at the terminator.
            return StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(GdalApi.GDALGetDriverShortName(pointer), int.MaxValue);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Get driver long name.
    ///
    /// Returns the long name of a driver. This is normally a complete name for the file format.
    /// </summary>
    public unsafe string GetLongName()
    {
        Cpl.ResetLastError();
        try
        {
            return StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(GdalApi.GDALGetDriverLongName(pointer), int.MaxValue);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }
}
