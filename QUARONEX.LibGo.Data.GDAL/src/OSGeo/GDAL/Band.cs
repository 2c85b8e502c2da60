using QUARONEX.LibGo.Data.GDAL;

namespace OSGeo.GDAL;

/// <summary>
/// Represents a band of a raster.
///
/// This class represents a single raster band (one channel). Note that
/// the GDALRasterBand is also used to represent overviews, and other derived objects.  There are
/// a few particular things to keep in mind when dealing with overviews.
///
/// * Some information will not be available, including GetFileList(), GetRasterBand(), RasterIO(),
///   HasArbitraryOverviews(), GetOverviewCount(), GetOverview(), and CreateMaskBand().  The
///   GDALOverviewDataset class contains code to help work around the first three
///   restrictions.
///
/// * Read/Write calls may have bad interactions with respect to cached blocks and the
///   overview data and the main raster data. A decision was made early on not
///   to invalidate cached image blocks after writing new overview data. Instead, it is
///   recommended you call FlushCache() after updating overview data when it is important
///   to see changes, such as in certain read-only applications (like PCIDSK).  Note that
///   this strategy developed long ago and might be subject to review.
/// </summary>
public sealed class Band : MajorObject, IGdalObject
{
    /// <summary>
    /// The parent is kept so the dataset or band this band came from is not collected while the
    /// band is still reachable.
    /// </summary>
    private IGdalObject parent;
    private GDALRasterBandH pointer;

    internal Band(GDALRasterBandH cPtr, IGdalObject parent)
    {
        pointer = cPtr;
        this.parent = parent;
    }

    //********************************************************************
    // public properties
    //********************************************************************

    public int XSize => GdalApi.GDALGetRasterBandXSize(pointer);

    public int YSize => GdalApi.GDALGetRasterBandYSize(pointer);

    public GDALDataType DataType => GdalApi.GDALGetRasterDataType(pointer);

    //********************************************************************
    // Internal stuff
    //********************************************************************

    internal GDALRasterBandH Pointer => pointer;

    internal override GDALMajorObjectH BasePointer => new GDALMajorObjectH(pointer.Pointer);

    //********************************************************************
    // IGdalObject implementation
    //********************************************************************

    /// <inheritdoc />
    public bool IsOwned => false;

    /// <inheritdoc />
    public void Dispose()
    {
        lock (this)
        {
            pointer = new GDALRasterBandH();
            parent = null;
        }
    }

    public unsafe void AdviseRead(int xOff, int yOff, int xSize, int ySize, int buf_xSize, int buf_ySize, GDALDataType buf_type)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALRasterAdviseRead(
          pointer, xOff, yOff, xSize, ySize, buf_xSize, buf_ySize, buf_type, null));
    }

    /// <summary>
    /// Compute image statistics.
    ///
    /// Returns the minimum, maximum, mean and standard deviation of all pixel values in this band.
    /// If approximate statistics are sufficient, the bApproxOK flag can be set to TRUE in which
    /// case overviews, or a subset of image tiles may be used in computing the statistics.
    ///
    /// NOTE: Note that file formats using the GDALPamDataset (such as PNG, JPEG, GIF, etc. - see
    /// GDALPamDataset::GetPamFlags() documentation for more details) will cache results in the
    /// .pam sidecar file, so that they are available in later runs without the need to recompute
    /// them, and bApproxOK will be ignored on subsequent runs.
    ///
    /// Cached statistics can be cleared with GDALDataset::ClearStatistics.
    /// </summary>
    /// <param name="bApproxOK">If TRUE statistics may be computed based on overviews or a subset of all tiles.</param>
    /// <param name="pdfMin">Minimum pixel value for the band.</param>
    /// <param name="pdfMax">Maximum pixel value for the band.</param>
    /// <param name="pdfMean">Average pixel value for the band.</param>
    /// <param name="pdfStdDev">Standard deviation of pixel values for the band.</param>
    /// <param name="progressFuncDelegate">Delegate to the progress function.</param>
    /// <param name="pProgressData">Progress function data.</param>
    public void ComputeStatistics(int bApproxOK, out double pdfMin, out double pdfMax, out double pdfMean, out double pdfStdDev, Gdal.GDALProgressFuncDelegate progressFuncDelegate, IntPtr pProgressData)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALComputeRasterStatistics(pointer, bApproxOK, out pdfMin, out pdfMax, out pdfMean, out pdfStdDev, progressFuncDelegate, pProgressData));
    }

    /// <summary>
    /// Removes the NODATA value.
    ///
    /// Removes the NODATA value associated with the raster band.
    /// </summary>
    public void DeleteNoDataValue()
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALDeleteRasterNoDataValue(pointer));
    }

    /// <summary>
    /// Flush raster data cache.
    ///
    /// This call will recover memory used to cache data blocks for this raster band, and
    /// ensure that new requests are referred to the underlying driver.
    /// </summary>
    public void FlushCache()
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALFlushRasterCache(pointer));
    }

    /// <summary>
    /// Fetch the preferred raster block size.
    ///
    /// Variable w and h will be set to the preferred block size.  While XSize will return the width
    /// of the raster, and YSize will return the height of the raster, it is quite common that
    /// file formats will not organize the whole image as one raster block.  For example, TIFF
    /// files are normally organized into blocks that are xBlockSize pixels in width, and yBlockSize
    /// pixels in height - often each row (called a stripe) in a TIFF file is a single block, and in
    /// this case xBlockSize will equal XSize, while yBlockSize will usually be set to
    /// something like 1, 8, 64 or another power of two.
    ///
    /// Knowing the block size is useful when reading or writing the image, as it is generally
    /// preferable to access the imagery in at least block size chunks.  GDAL also provides
    /// ReadBlock()/WriteBlock() methods to support direct reading or writing of blocks.
    /// </summary>
    /// <param name="w">Width of the raster block in pixels.</param>
    /// <param name="h">Height of the raster block in pixels.</param>
    public void GetBlockSize(out int w, out int h)
    {
        Cpl.ResetLastError();
        try
        {
            GdalApi.GDALGetBlockSize(pointer, out w, out h);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch the color table associated with band.
    ///
    /// If there is no associated color table the return value is NULL, otherwise a
    /// reference to an internal color table is returned.
    /// </summary>
    public ColorTable GetColorTable()
    {
        // The returned table is borrowed from the band and becomes invalid when the band changes
        // its table or the dataset is closed.
        ColorTable colorTable = null;
        try
        {
            Cpl.ResetLastError();
            try
            {
                var colorTableHandle = GdalApi.GDALGetRasterColorTable(pointer);
                colorTable = colorTableHandle.Pointer != IntPtr.Zero ? new ColorTable(colorTableHandle, false) : null;
                return colorTable;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch
        {
            colorTable?.Dispose();

            throw;
        }
    }

    /// <summary>
    /// Fetch the default raster histogram.
    /// </summary>
    /// <param name="pdfMin">
    /// Lower bound of histogram.
    /// </param>
    /// <param name="pdfMax">
    /// Upper bound of histogram.
    /// </param>
    /// <param name="pnBuckets">
    /// Number of buckets in the histogram.
    /// </param>
    /// <param name="histogram">
    /// Receives the array of bucket counts, or null if none is available.
    /// </param>
    /// <param name="bForce">
    /// TRUE to force the computation. If FALSE and no default histogram exists, the
    /// method returns false.
    /// </param>
    /// <param name="pfnProgress">Delegate to the progress function.</param>
    /// <param name="callBackData">Progress function data.</param>
    public unsafe bool TryGetDefaultHistogramEx(out double pdfMin, out double pdfMax, out int pnBuckets, out ulong[] histogram, int bForce = 0, Gdal.GDALProgressFuncDelegate pfnProgress = null, IntPtr callBackData = default)
    {
        Cpl.ResetLastError();
        // The native call allocates this buffer, so it is copied into a managed array and then
        // freed with VSIFree, even when the bucket count is zero.
        ulong* histData;
        var result = GdalApi.GDALGetDefaultHistogramEx(pointer, out pdfMin, out pdfMax, out pnBuckets, out histData,
          bForce, pfnProgress, callBackData);
        // Set before the checks so the out parameter is always assigned, even when no data comes
        // back.
        histogram = null;
        if (histData != null)
        {
            if (pnBuckets > 0)
            {
                histogram = new ulong[pnBuckets];
                for (var i = 0; i < histogram.Length; i++)
                    histogram[i] = histData[i];
            }
            CplApi.VSIFree(histData);
        }

        // A warning means no default histogram is available (for example when bForce is false), so
        // it gives a false result instead of throwing. Any other error still throws.
        if (result != CPLErr.CE_Warning) Cpl.CheckErrorCode(result);

        return result == CPLErr.CE_None;
    }

    /// <summary>
    /// Compute raster histogram with a given number of buckets and histogram bounds.
    ///
    /// The number of buckets is given by the length of bins.
    /// </summary>
    /// <param name="dfMin">
    /// The lower bound of the histogram.
    /// </param>
    /// <param name="dfMax">
    /// The upper bound of the histogram.
    /// </param>
    /// <param name="bins">
    /// The array into which the histogram results are placed.
    /// </param>
    /// <param name="bIncludeOutOfRange">
    /// if TRUE values below the histogram range will be mapped into panHistogram[0],
    /// and values above will be mapped into panHistogram[nBuckets-1]
    /// </param>
    /// <param name="bApproxOK">
    /// TRUE to compute an approximate histogram by not reading all of the raster data.
    /// </param>
    /// <param name="pfnProgress">
    /// Function to report progress on the computation.
    /// </param>
    /// <param name="pProgressData">
    /// Callback data for pfnProgress.
    /// </param>
    public unsafe void GetRasterHistogramEx(double dfMin, double dfMax, ulong[] bins, int bIncludeOutOfRange, int bApproxOK, Gdal.GDALProgressFuncDelegate pfnProgress, IntPtr pProgressData)
    {
        Cpl.ResetLastError();
        // The bucket count passed to the native call is bins.Length. For example, a 256-element
        // array over 0..255 gives buckets one unit wide.
        fixed (ulong* handle = bins)
        {
            Cpl.CheckErrorCode(GdalApi.GDALGetRasterHistogramEx(pointer, dfMin, dfMax, bins.Length, handle,
              bIncludeOutOfRange, bApproxOK, pfnProgress, pProgressData));
        }
    }

    /// <summary>
    /// Adds or updates the default histogram for that band.
    /// </summary>
    public unsafe void SetDefaultHistogramEx(double dfMin, double dfMax, ulong[] bins)
    {
        Cpl.ResetLastError();
        fixed (ulong* handle = bins)
        {
            Cpl.CheckErrorCode(GdalApi.GDALSetDefaultHistogramEx(pointer, dfMin, dfMax, bins.Length, handle));
        }
    }

    /// <summary>
    /// Get the no data value for this band.
    /// </summary>
    /// <param name="nodatval">
    /// Receives the no data value.
    /// </param>
    /// <param name="hasval">
    /// Receives a non-zero value if a no data value is set for the band.
    /// </param>
    public void GetNoDataValue(out double nodatval, out int hasval)
    {
        Cpl.ResetLastError();
        try
        {
            nodatval = GdalApi.GDALGetRasterNoDataValue(pointer, out hasval);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch overview raster band object.
    /// </summary>
    /// <param name="overViewIdx">
    /// Overview index between 0 and GetOverviewCount() -1
    /// </param>
    public Band GetOverview(int overViewIdx)
    {
        Cpl.ResetLastError();
        try
        {
            // The overview is tied to this band as its parent; its native handle stays owned by
            // the dataset.
            return new Band(GdalApi.GDALGetOverview(pointer, overViewIdx), this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Return the number of overview layers available.
    /// </summary>
    /// <returns>The number of overview layers available.</returns>
    public int GetOverviewCount()
    {
        Cpl.ResetLastError();
        try
        {
            return GdalApi.GDALGetOverviewCount(pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Return the raster color interpretation.
    /// </summary>
    public GDALColorInterp GetRasterColorInterpretation()
    {
        Cpl.ResetLastError();
        try
        {
            return GdalApi.GDALGetRasterColorInterpretation(pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Set color interpretation of a band.
    /// </summary>
    public void SetRasterColorInterpretation(GDALColorInterp colorInterp)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALSetRasterColorInterpretation(pointer, colorInterp));
    }

    /// <summary>
    /// Fetch image statistics.
    ///
    /// Returns the minimum, maximum, mean and standard deviation of all pixel values in this band.
    /// If approximate statistics are sufficient, the bApproxOK flag can be set to TRUE in which
    /// case overviews, or a subset of image tiles may be used in computing the statistics.
    ///
    /// NOTE: Note that file formats using the GDALPamDataset (such as PNG, JPEG, GIF, etc. - see
    /// GDALPamDataset::GetPamFlags() documentation for more details) will cache results in the
    /// .pam sidecar file, so that they are available in later runs without the need to recompute
    /// them, and bApproxOK will be ignored on subsequent runs.
    ///
    /// Cached statistics can be cleared with GDALDataset::ClearStatistics.
    /// </summary>
    /// <param name="bApproxOK">If TRUE statistics may be computed based on overviews or a subset of all tiles.</param>
    /// <param name="bForce">If FALSE statistics will only be returned if it can be done without rescanning the image.</param>
    /// <param name="pdfMin">Minimum pixel value for the band.</param>
    /// <param name="pdfMax">Maximum pixel value for the band.</param>
    /// <param name="pdfMean">Average pixel value for the band.</param>
    /// <param name="pdfStdDev">Standard deviation of pixel values for the band.</param>
    public bool TryGetStatistics(int bApproxOK, int bForce, out double pdfMin, out double pdfMax, out double pdfMean, out double pdfStdDev)
    {
        Cpl.ResetLastError();
        var result = GdalApi.GDALGetRasterStatistics(pointer, bApproxOK, bForce, out pdfMin, out pdfMax, out pdfMean, out pdfStdDev);
        // As with the histogram, a warning means statistics are not available without a rescan and
        // gives false; other errors throw.
        if (result != CPLErr.CE_Warning) Cpl.CheckErrorCode(result);

        return result == CPLErr.CE_None;
    }

    /// <summary>
    /// Set statistics on the band.
    ///
    /// Stores the minimum, maximum, mean and standard deviation of the pixel values of this band.
    /// </summary>
    /// <param name="dfMin">Minimum pixel value for the band.</param>
    /// <param name="dfMax">Maximum pixel value for the band.</param>
    /// <param name="dfMean">Average pixel value for the band.</param>
    /// <param name="dfStdDev">Standard deviation of pixel values for the band.</param>
    public void SetStatistics(double dfMin, double dfMax, double dfMean, double dfStdDev)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALSetRasterStatistics(pointer, dfMin, dfMax, dfMean, dfStdDev));
    }

    public GDALDataCoverageStatus GetDataCoverageStatus(int nXOff, int nYOff, int nXSize, int nYSize, GDALDataCoverageStatus nMaskFlagStop, out double pdfDataPct)
    {
        // No last-error reset or check here, so failures show up only through the returned status
        // value.
        return GdalApi.GDALGetDataCoverageStatus(pointer, nXOff, nYOff, nXSize, nYSize, nMaskFlagStop, out pdfDataPct);
    }

    public unsafe void ReadRaster(int nXOff, int nYOff, int nXSize, int nYSize, IntPtr intPtr, int nBufXSize,
      int nBufYSize, GDALDataType eBufType, long nPixelSpace, long nLineSpace)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALRasterIOEx(pointer, GDALRWFlag.GF_Read, nXOff, nYOff,
          nXSize, nYSize, intPtr, nBufXSize, nBufYSize, eBufType, nPixelSpace, nLineSpace, null));
    }

    /// <summary>
    /// Read a block of image data efficiently.
    ///
    /// This method accesses a "natural" block from the raster band without resampling,
    /// or data type conversion.
    ///
    /// Note this method only works on "natural" blocks of the raster band, as reported
    /// by GetBlockSize().
    /// </summary>
    /// <param name="bx">
    /// The horizontal block offset, with zero indicating the left most block,
    /// 1 the next block and so forth.
    /// </param>
    /// <param name="by">
    /// The vertical block offset, with zero indicating the top most block, 1 the next block and
    /// so forth.
    /// </param>
    /// <param name="ptr">
    /// The destination buffer. The buffer should be able to hold one full block of the appropriate type.
    /// </param>
    public void ReadBlock(int bx, int by, IntPtr ptr)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALReadBlock(pointer, bx, by, ptr));
    }

    /// <summary>
    /// Write a block of image data efficiently.
    ///
    /// This method accesses a "natural" block from the raster band without resampling,
    /// or data type conversion.
    /// Otherwise, it has the same constraints as the ReadBlock() method.
    /// </summary>
    /// <param name="bx">
    /// The horizontal block offset with zero indicating the left most block,
    /// 1 the next block and so forth.
    /// </param>
    /// <param name="by">
    /// The vertical block offset, with zero indicating the top most block, 1 the next block and
    /// so forth.
    /// </param>
    /// <param name="ptr">
    /// The source buffer. The buffer should hold one full block of the appropriate type.
    /// </param>
    public void WriteBlock(int bx, int by, IntPtr ptr)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALWriteBlock(pointer, bx, by, ptr));
    }

    /// <summary>
    /// Set the raster color table.
    ///
    /// The driver will make a copy of all desired data in the colortable. The
    /// caller retains ownership of the colorTable. This method is the same as the C function GDALSetRasterColorTable().
    /// </summary>
    /// <param name="colorTable">A color table corresponding to this raster band.
    /// This should have a color interpretation matching the band's, or NULL to indicate there is no color table.</param>
    public void SetColorTable(ColorTable colorTable)
    {
        Cpl.ResetLastError();
        // A null table is passed as an empty handle, which removes the band's color table. The
        // native side copies the entries, so the caller still owns colorTable.
        Cpl.CheckErrorCode(GdalApi.GDALSetRasterColorTable(pointer, colorTable?.Pointer ?? new GDALColorTableH()));
    }

    /// <summary>
    /// Set the no data value for this band. This method is the same as the C function GDALSetRasterNoDataValue().
    /// </summary>
    /// <param name="value">
    /// No data value.
    /// </param>
    public void SetNoDataValue(double value)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALSetRasterNoDataValue(pointer, value));
    }

    public unsafe void WriteRaster(int nXOff, int nYOff, int nXSize, int nYSize, IntPtr intPtr, int nBufXSize,
      int nBufYSize, GDALDataType eBufType, long nPixelSpace, long nLineSpace)
    {
        Cpl.ResetLastError();
        Cpl.CheckErrorCode(GdalApi.GDALRasterIOEx(pointer, GDALRWFlag.GF_Write, nXOff, nYOff,
          nXSize, nYSize, intPtr, nBufXSize, nBufYSize, eBufType, nPixelSpace, nLineSpace, null));
    }
}
