using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Helpers;
using OSGeo.OGR;
using OSGeo.OSR;

namespace OSGeo.GDAL;

/// <summary>
/// Wraps a native dataset handle. Layers and bands handed out by this class point into it, so they
/// must not be used after this object is disposed.
/// </summary>
public sealed class Dataset : MajorObject, IGdalObject
{
    private GDALDatasetH pointer;

    /// <summary>
    /// If the dataset was created from a byte array, this will contain the memory file helper. Will be null otherwise.
    /// </summary>
    public VsiMemFileHelper MemoryFile;

    /// <summary>
    /// The flags the dataset was opened with.
    /// </summary>
    public readonly GDALOpenFlags OpenFlags;

    /// <summary>
    /// isOwned decides whether Dispose closes the native dataset; handles borrowed from elsewhere
    /// are only forgotten, never closed.
    /// </summary>
    internal Dataset(GDALDatasetH cPtr, bool isOwned, GDALOpenFlags openFlags)
    {
        IsOwned = isOwned;
        pointer = cPtr;
        OpenFlags = openFlags;
    }

    //********************************************************************
    // public properties
    //********************************************************************

    public int RasterXSize => GdalApi.GDALGetRasterXSize(pointer);

    public int RasterYSize => GdalApi.GDALGetRasterYSize(pointer);

    public int RasterCount => GdalApi.GDALGetRasterCount(pointer);

    //********************************************************************
    // Internal stuff
    //********************************************************************

    internal GDALDatasetH Pointer => pointer;

    internal override GDALMajorObjectH BasePointer => new(pointer.Pointer);

    //********************************************************************
    // IGdalObject implementation
    //********************************************************************

    /// <inheritdoc />
    public bool IsOwned { get; private set; }

    /// <inheritdoc />
    public bool IsDisposed => pointer.Pointer == IntPtr.Zero;

    /// <inheritdoc />
    public void Dispose()
    {
        // The lock keeps two concurrent Dispose calls from both seeing IsOwned as true and closing
        // the handle twice.
        lock (this)
        {
            if (IsOwned)
            {
                // Cleared before closing so that a second Dispose does nothing, even when the
                // close throws.
                IsOwned = false;
                Cpl.ResetLastError();
                // Any error reported by the close is thrown only after IsOwned has been cleared,
                // so the handle is not closed again.
                Cpl.CheckErrorCode(GdalApi.GDALClose(pointer));
            }

            // Reset whether or not the handle was owned, so IsDisposed reports true from here on.
            pointer = new GDALDatasetH();

            // The memory file is released only after the dataset is closed, because the dataset
            // may still read from it while closing.
            if (MemoryFile != null)
            {
                MemoryFile.Dispose();
                MemoryFile = null;
            }
        }
    }

    /// <summary>
    /// Builds or rebuilds overview images.
    /// </summary>
    /// <param name="strResampleType">
    /// One of "AVERAGE", "AVERAGE_MAGPHASE", "RMS", "BILINEAR", "CUBIC", "CUBICSPLINE", "GAUSS",
    /// "LANCZOS", "MODE", "NEAREST", or "NONE" controlling the downsampling method applied.
    /// </param>
    /// <param name="factors">
    /// An array of integer overview factors such as [2,4,8,16].
    /// </param>
    /// <param name="progressFuncDelegate">Delegate for progress (optional).</param>
    /// <param name="progressArg">Progress argument data (optional).</param>
    public void BuildOverviews(string strResampleType, int[] factors, Gdal.GDALProgressFuncDelegate progressFuncDelegate, IntPtr progressArg)
    {
        // Each wrapper clears the last native error first, so the check that follows only reports
        // errors raised by this call.
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALBuildOverviews(pointer, StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(strResampleType), factors.Length, factors, 0, null, progressFuncDelegate, progressArg));
    }

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
    public unsafe Layer CreateLayer(string name, SpatialReference? srs, OGRwkbGeometryType geom_type, string[] options)
    {
        // Declared outside the try so the catch can dispose a layer created before the error check
        // threw.
        Layer layer = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var optionsList = new UnmanagedStringList(options);
                var cutName = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(name);
                // A null srs is passed as SpatialReference.Null so the native call always receives
                // a handle value.
                var layerHandle = GdalApi.GDALDatasetCreateLayer(pointer, cutName, srs ?? SpatialReference.Null, (int)geom_type, optionsList.paList);
                // The layer is not owned, because the dataset keeps control of layers it creates;
                // a zero handle gives null rather than an exception.
                layer = layerHandle.Pointer == IntPtr.Zero ? null : new Layer(layerHandle, false, this, false);
                optionsList.FreeMemory();
                return layer;
            }
            finally
            {
                // Runs even after a successful return, so a native error raised during creation
                // still turns into an exception and the catch disposes the layer.
                Cpl.CheckLastError();
            }
        }
        catch
        {
            layer?.Dispose();

            throw;
        }
    }

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
    public Layer ExecuteSQL(string statement, Geometry spatialFilter, string dialect)
    {
        Layer layer = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var utf8Statement = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(statement);
                var utf8Dialect = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(dialect);
                // A null spatial filter becomes an empty geometry handle, meaning no filter.
                var layerHandle = GdalApi.GDALDatasetExecuteSQL(pointer, utf8Statement, spatialFilter?.Pointer ?? new OGRGeometryH(), utf8Dialect);
                // Unlike the other layers here, a result-set layer is created as owned, because it
                // has to be released separately (see ReleaseResultSet).
                layer = layerHandle.Pointer == IntPtr.Zero ? null : new Layer(layerHandle, true, this, false);
                return layer;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch
        {
            layer?.Dispose();

            throw;
        }
    }

    /// <summary>
    /// Flushes all write cached data to disk.
    /// </summary>
    public void FlushCache()
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALFlushCache(pointer));
    }

    /// <summary>
    /// Get the driver to which the object relates.
    /// </summary>
    public Driver GetDriver()
    {
        Cpl.ResetLastError();
        try
        {
            // The driver belongs to the library, not to the dataset, so it is wrapped as not owned
            // and disposing it never destroys it.
            return new Driver(GdalApi.GDALGetDatasetDriver(pointer), false);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch number of GCPs available for this raster.
    /// </summary>
    public int GetGCPCount()
    {
        Cpl.ResetLastError();
        try
        {
            return GdalApi.GDALGetGCPCount(pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch the spatial reference for GCPs, if available.
    /// </summary>
    public SpatialReference GetGCPSpatialRef()
    {
        Cpl.ResetLastError();
        try
        {
            // The library keeps ownership of this handle. A borrowed wrapper is made, cloned into
            // an independent copy, and then let go, so the caller receives a reference that lives
            // beyond the dataset.
            var handle = GdalApi.GDALGetGCPSpatialRef(Pointer);
            if (handle.Pointer != IntPtr.Zero)
            {
                using SpatialReference spatialRef = new(handle, false);
                return spatialRef.Clone();
            }

            return null;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Returns a pointer into memory owned by the dataset; it stays valid only while the dataset is
    /// open and its GCPs are unchanged.
    /// </summary>
    public unsafe GDAL_GCP* GetGCPs()
    {
        Cpl.ResetLastError();
        try
        {
            return GdalApi.GDALGetGCPs(pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch the affine transformation coefficients.
    ///
    /// Fetches the coefficients for transforming between pixel/line (P,L) raster space,
    /// and projection coordinates (Xp,Yp) space.
    ///
    /// Xp = adfGeoTransform[0] + P*adfGeoTransform[1] + L*adfGeoTransform[2];
    /// Yp = adfGeoTransform[3] + P*adfGeoTransform[4] + L*adfGeoTransform[5];
    ///
    /// In a north up image, adfGeoTransform[1] is the pixel width, and
    /// adfGeoTransform[5] is the pixel height. The upper left corner of the
    /// upper left pixel is at position (adfGeoTransform[0],adfGeoTransform[3]).
    /// </summary>
    public void GetGeoTransform(double[] adfGeoTransform)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALGetGeoTransform(pointer, adfGeoTransform));
    }

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
    public FieldDomain GetFieldDomain(string domainName)
    {
        Cpl.ResetLastError();
        try
        {
            var utfDomain = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(domainName);
            var domain = GdalApi.GDALDatasetGetFieldDomain(pointer, utfDomain);
            return domain.Pointer == IntPtr.Zero ? null : new FieldDomain(domain, false);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
    public Layer GetLayerByIndex(int layerIndex)
    {
        Layer layer = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var layerHandle = GdalApi.GDALDatasetGetLayer(pointer, layerIndex);
                layer = layerHandle.Pointer == IntPtr.Zero ? null : new Layer(layerHandle, false, this, false);
                return layer;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch
        {
            layer?.Dispose();

            throw;
        }
    }

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
    public Layer GetLayerByName(string layer_name)
    {
        Layer layer = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var utfName = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(layer_name);
                var layerHandle = GdalApi.GDALDatasetGetLayerByName(pointer, utfName);
                layer = layerHandle.Pointer == IntPtr.Zero ? null : new Layer(layerHandle, false, this, false);
                return layer;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch
        {
            layer?.Dispose();

            throw;
        }
    }

    public int GetLayerCount()
    {
        Cpl.ResetLastError();
        try
        {
            return GdalApi.GDALDatasetGetLayerCount(pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch the spatial reference for this raster.
    /// </summary>
    public SpatialReference GetSpatialRef()
    {
        Cpl.ResetLastError();
        try
        {
            var handle = GdalApi.GDALGetSpatialRef(Pointer);
            if (handle.Pointer != IntPtr.Zero)
            {
                using SpatialReference spatialRef = new(handle, false);
                return spatialRef.Clone();
            }

            return null;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// No check for a zero handle is made here; a band index outside 1..RasterCount is reported
    /// only through the native last-error check.
    /// </summary>
    public Band GetRasterBand(int bandId)
    {
        Cpl.ResetLastError();
        try
        {
            var band = GdalApi.GDALGetRasterBand(pointer, bandId);
            return new Band(band, this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Returns whether this dataset and its raster bands can be used safely from several threads.
    /// </summary>
    public unsafe bool IsThreadSafe()
    {
        Cpl.ResetLastError();
        try
        {
            // The flag 2 is passed straight through to the native call without further meaning in
            // this file. The native int result is turned into a bool by testing for non-zero.
            return GdalApi.GDALDatasetIsThreadSafe(pointer, 2, null) != 0;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Read/write a region of image data.
    /// </summary>
    /// <param name="xOff">
    /// The pixel offset to the top left corner of the region of the band to be accessed.
    /// </param>
    /// <param name="yOff">
    /// The line offset to the top left corner of the region of the band to be accessed.
    /// </param>
    /// <param name="xSize">
    /// The width of the region of the band to be accessed in pixels.
    /// </param>
    /// <param name="ySize">
    /// The height of the region of the band to be accessed in lines.
    /// </param>
    /// <param name="buffer">The buffer into which the data should be read</param>
    /// <param name="buf_xSize">
    /// The width of the buffer image into which the desired region is to be read, or from which it
    /// is to be written.
    /// </param>
    /// <param name="buf_ySize">
    /// The height of the buffer image into which the desired region is to be read, or from which it
    /// is to be written.
    /// </param>
    /// <param name="buf_type">
    /// The type of the pixel values in the pData data buffer. The pixel values will automatically
    /// be translated to/from the GDALRasterBand data type as needed.
    /// </param>
    /// <param name="bandMap">The list of band numbers to be read.</param>
    /// <param name="pixelSpace">
    /// The byte offset from the start of one pixel value in pData to the start of the next pixel value
    /// within a scanline. If 0 the default is to use the datatype size.
    /// </param>
    /// <param name="lineSpace">
    /// The byte offset from the start of one scanline in pData to the start of the next. If defaulted
    /// (0) the size of the datatype (psize) * buf xSize is used.
    /// </param>
    /// <param name="bandSpace">
    /// The byte offset from the start of one bands data to the start of the next. If defaulted (0) the
    /// value will be lineSpace * buffer_ysize.
    /// </param>
    public unsafe void ReadRaster(int xOff, int yOff, int xSize, int ySize, IntPtr buffer, int buf_xSize, int buf_ySize, GDALDataType buf_type, Span<int> bandMap, long pixelSpace, long lineSpace, long bandSpace)
    {
        // The band map is pinned so the native call can read it as a raw int pointer. An empty
        // span gives bandMap.Length 0.
        fixed (int* bandMapHandle = &bandMap.GetPinnableReference())
        {
            Cpl.ResetLastError();
            Cpl.CheckErrorCode(GdalApi.GDALDatasetRasterIOEx(
              pointer, GDALRWFlag.GF_Read, xOff, yOff, xSize, ySize,
              buffer, buf_xSize, buf_ySize, buf_type, bandMap.Length,
              bandMapHandle, pixelSpace, lineSpace, bandSpace, null));
        }
    }

    /// <summary>
    /// Read/write a region of image data.
    /// </summary>
    /// <param name="xOff">
    /// The pixel offset to the top left corner of the region of the band to be accessed.
    /// </param>
    /// <param name="yOff">
    /// The line offset to the top left corner of the region of the band to be accessed.
    /// </param>
    /// <param name="xSize">
    /// The width of the region of the band to be accessed in pixels.
    /// </param>
    /// <param name="ySize">
    /// The height of the region of the band to be accessed in lines.
    /// </param>
    /// <param name="buffer">The buffer containing the data to be written</param>
    /// <param name="buf_xSize">
    /// The width of the buffer image into which the desired region is to be read, or from which it
    /// is to be written.
    /// </param>
    /// <param name="buf_ySize">
    /// The height of the buffer image into which the desired region is to be read, or from which it
    /// is to be written.
    /// </param>
    /// <param name="buf_type">
    /// The type of the pixel values in the pData data buffer. The pixel values will automatically
    /// be translated to/from the GDALRasterBand data type as needed.
    /// </param>
    /// <param name="bandMap">The list of band numbers to be written.</param>
    /// <param name="pixelSpace">
    /// The byte offset from the start of one pixel value in pData to the start of the next pixel value
    /// within a scanline. If 0 the default is to use the datatype size.
    /// </param>
    /// <param name="lineSpace">
    /// The byte offset from the start of one scanline in pData to the start of the next. If defaulted
    /// (0) the size of the datatype (psize) * buf xSize is used.
    /// </param>
    /// <param name="bandSpace">
    /// The byte offset from the start of one bands data to the start of the next. If defaulted (0) the
    /// value will be lineSpace * buffer_ysize.
    /// </param>
    public unsafe void WriteRaster(int xOff, int yOff, int xSize, int ySize, IntPtr buffer, int buf_xSize, int buf_ySize, GDALDataType buf_type, Span<int> bandMap, long pixelSpace, long lineSpace, long bandSpace)
    {
        fixed (int* bandMapHandle = &bandMap.GetPinnableReference())
        {
            Cpl.ResetLastError();
            Cpl.CheckErrorCode(GdalApi.GDALDatasetRasterIOEx(
              pointer, GDALRWFlag.GF_Write, xOff, yOff, xSize, ySize,
              buffer, buf_xSize, buf_ySize, buf_type, bandMap.Length,
              bandMapHandle, pixelSpace, lineSpace, bandSpace, null));
        }
    }

    /// <summary>
    /// Only a hint to the driver that this window will be read soon; it returns no data.
    /// </summary>
    public unsafe void AdviseRead(int xOff, int yOff, int xSize, int ySize, int buf_xSize, int buf_ySize, GDALDataType buf_type, Span<int> bandMap)
    {
        fixed (int* bandMapHandle = &bandMap.GetPinnableReference())
        {
            Cpl.ResetLastError();
            Cpl.CheckErrorCode(GdalApi.GDALDatasetAdviseRead(
              pointer, xOff, yOff, xSize, ySize, buf_xSize, buf_ySize, buf_type, bandMap.Length, bandMapHandle, null));
        }
    }

    /// <summary>
    /// Hands a layer from ExecuteSQL back to the dataset to be freed; the Layer wrapper should not
    /// be used afterwards.
    /// </summary>
    public void ReleaseResultSet(Layer layer)
    {
        Cpl.ResetLastError();
        try
        {
            GdalApi.GDALDatasetReleaseResultSet(pointer, layer.Pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    public void SetGeoTransform(double[] adfGeoTransform)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALSetGeoTransform(pointer, adfGeoTransform));
    }

    /// <summary>
    /// A null reference is sent as SpatialReference.Null, which clears the dataset's spatial
    /// reference.
    /// </summary>
    public void SetSpatialRef(SpatialReference spatialReference)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALSetSpatialRef(pointer, spatialReference ?? SpatialReference.Null));
    }
}
