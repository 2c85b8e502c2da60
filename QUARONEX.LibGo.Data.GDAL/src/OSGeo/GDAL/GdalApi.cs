/*
 * Declares the native entry points of the GDAL C library so managed code can reach its features:
 * opening and creating datasets, moving raster pixels, and reading statistics, histograms, colour
 * tables, metadata and geotransforms. It also reaches vector layers through a dataset.
 * GDALAllRegister must run before GDALOpenEx or GDALGetDriverByName can find any driver. Text goes
 * in as byte arrays that must end with a zero byte, since the native side reads C strings. Text
 * and string lists come back as raw byte pointers that the caller must convert. Handles returned
 * by one import, such as a dataset from GDALOpenEx, feed the others, and a dataset ends with
 * GDALClose.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using OSGeo.OSR;
using OSGeo.OGR;

namespace OSGeo.GDAL
{
#pragma warning disable IDE0079, CA1401, CA1806

	/// <summary>
	/// Holds only extern declarations, so nothing here checks arguments or translates errors, and
	/// callers pass handles straight through. Failures show up as CPLErr results or null handles.
	/// None of the imports sets SetLastError, so Marshal.GetLastWin32Error says nothing about them.
	/// For the RasterIO calls, the IntPtr buffer must stay pinned and be large enough for the
	/// buffer size and type. For example, a 256 by 256 Float32 read with pixel and line spacing 0
	/// lets GDAL default to 4 and 1024 bytes, which needs 262144 bytes. StdCall and Cdecl only
	/// differ on 32-bit Windows, where a mismatch corrupts the stack.
	/// </summary>
	internal static class GdalApi
	{
		/// <summary>
		/// Every import resolves against this one name, and .NET probes platform forms of it such
		/// as gdal.dll, libgdal.so or libgdal.dylib. Changing it redirects all the declarations at
		/// once. A load failure surfaces as DllNotFoundException on the first call to any of them.
		/// </summary>
		private const string LibraryName = "gdal";

		#region dll function imports

		/* dll function: GDALAllRegister */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void GDALAllRegister();

		/* dll function: GDALBuildOverviews */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALBuildOverviews(
		GDALDatasetH hDataset,
		byte[] pszResampling,
		int nOverviews,
		int[] panOverviewList,
		int nListBands,
		int[] panBandList,
		Gdal.GDALProgressFuncDelegate pfnProgress,
		IntPtr pProgressData);

		/* dll function: GDALClose */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALClose(GDALDatasetH hDS);

		/* dll function: GDALDatasetGetFieldDomain */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static OGRFieldDomainH GDALDatasetGetFieldDomain(GDALDatasetH hDS, byte[] pszName);

		/* dll function: GDALComputeRasterStatistics */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALComputeRasterStatistics(GDALRasterBandH hBand, int bApproxOK, out double pdfMin, out double pdfMax, out double pdfMean, out double pdfStdDev, Gdal.GDALProgressFuncDelegate pfnProgress, IntPtr pProgressData);

		/* dll function: GDALCreate */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe GDALDatasetH GDALCreate(
			GDALDriverH hDriver,
			byte[] pszFilename,
			int nXSize,
			int nYSize, int
			nBands,
			int eBandType,
			byte** papszOptions);

		/* dll function: GDALCreateColorTable */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALColorTableH GDALCreateColorTable(GDALPaletteInterp eInterp);

		/* dll function: GDALCreateCopy */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe GDALDatasetH GDALCreateCopy(
			GDALDriverH hDriver,
			byte[] pszFilename,
			GDALDatasetH hSrcDS,
			int bStrict,
			byte** papszOptions,
			Gdal.GDALProgressFuncDelegate pfnProgress,
			IntPtr pProgressData);

		/* dll function: GDALDatasetCreateLayer */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe OGRLayerH GDALDatasetCreateLayer(
			GDALDatasetH hDS,
			byte[] pszName,
			SpatialReference hSpatialRef,
			int eType,
			byte** papszOptions);

		/* dll function: GDALDatasetExecuteSQL */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static OGRLayerH GDALDatasetExecuteSQL(
			GDALDatasetH hDS,
			byte[] pszSQLCommand,
			OGRGeometryH hSpatialFilter,
			byte[] pszDialect);

		/* dll function: GDALDatasetGetLayer */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static OGRLayerH GDALDatasetGetLayer(GDALDatasetH hDS, int iLayer);

		/* dll function: GDALDatasetGetLayerByName */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static OGRLayerH GDALDatasetGetLayerByName(GDALDatasetH hDS, byte[] layer_name);

		/* dll function: GDALDatasetGetLayerCount */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int GDALDatasetGetLayerCount(GDALDatasetH hDS);

		/* dll function: GDALDatasetRasterIO */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALDatasetRasterIO(
			GDALDatasetH hDS,
			GDALRWFlag eRWFlag,
			int nXOff,
			int nYOff,
			int nXSize,
			int nYSize,
			IntPtr pData,
			int nBufXSize,
			int nBufYSize,
			GDALDataType eBufType,
			int nBandCount,
			int* panBandMap,
			int nPixelSpace,
			int nLineSpace,
			int nBandSpace);

		/* dll function: GDALDatasetRasterIOEx */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALDatasetRasterIOEx(
			GDALDatasetH hDS,
			GDALRWFlag eRWFlag,
			int nDSXOff,
			int nDSYOff,
			int nDSXSize,
			int nDSYSize,
			IntPtr pBuffer,
			int nBXSize,
			int nBYSize,
			GDALDataType eBDataType,
		    int nBandCount,
			int* panBandCount,
			long nPixelSpace,
			long nLineSpace,
			long nBandSpace,
		    GDALRasterIOExtraArg* psExtraArg);

		/* dll function: GDALDatasetAdviseRead */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALDatasetAdviseRead(
			GDALDatasetH hDS,
		    int nXOff,
			int nYOff,
			int nXSize,
			int nYSize,
			int nBufXSize,
			int nBufYSize,
			GDALDataType eBufType,
			int nBandCount,
			int* panBandMap,
		    byte** papszOptions);

		/* dll function: GDALRasterAdviseRead */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALRasterAdviseRead(
			GDALRasterBandH hBand,
		    int nXOff,
			int nYOff,
			int nXSize,
			int nYSize,
			int nBufXSize,
			int nBufYSize,
			GDALDataType eBufType,
		    byte** papszOptions);

		/* dll function: GDALDatasetReleaseResultSet */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void GDALDatasetReleaseResultSet(GDALDatasetH hDS, OGRLayerH hLayer);

		/* dll function: GDALDeleteRasterNoDataValue */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALDeleteRasterNoDataValue(GDALRasterBandH hBand);

		/* dll function: GDALDestroyColorTable */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void GDALDestroyColorTable(GDALColorTableH hTable);

		/* dll function: GDALDestroyDriver */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void GDALDestroyDriver(GDALDriverH hDriver);

		/* dll function: GDALFlushCache */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALFlushCache(GDALDatasetH hDS);

		/* dll function: GDALFlushRasterCache */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALFlushRasterCache(GDALRasterBandH hBand);

		/* dll function: GDALGCPsToGeoTransform */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe Int32 GDALGCPsToGeoTransform(
		Int32 nGCPCount,
		GDAL_GCP* pasGCPs,
		double[] padfGeoTransform,
		Int32 bApproxOK);

		/* dll function: GDALGetBlockSize */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void GDALGetBlockSize(GDALRasterBandH hBand, out int pnXSize, out int pnYSize);

		/* dll function: GDALGetDataCoverageStatus */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALDataCoverageStatus GDALGetDataCoverageStatus(
			GDALRasterBandH hBand,
			int nXOff,
			int nYOff,
			int nXSize,
			int nYSize,
			GDALDataCoverageStatus nMaskFlagStop,
			out double pdfDataPct);

		/* dll function: GDALGetCacheMax64 */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static Int64 GDALGetCacheMax64();

		/* dll function: GDALGetCacheUsed64 */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static Int64 GDALGetCacheUsed64();

		/* dll function: GDALGetColorEntryAsRGB */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetColorEntryAsRGB(GDALColorTableH hTable, int i, out GDALColorEntry poEntry);

		/* dll function: GDALGetColorEntryCount */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetColorEntryCount(GDALColorTableH hTable);

		/* dll function: GDALGetDatasetDriver */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALDriverH GDALGetDatasetDriver(GDALDatasetH hDataset);

		/* dll function: GDALGetDefaultHistogramEx */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALGetDefaultHistogramEx(
			GDALRasterBandH hBand,
		    out double pdfMin,
			out double pdfMax,
			out int    pnBuckets,
		    out ulong* ppanHistogram,
			int    bForce,
			Gdal.GDALProgressFuncDelegate pfnProgress,
			IntPtr pProgressData);

		/* dll function: GDALGetRasterHistogramEx */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALGetRasterHistogramEx(
		    GDALRasterBandH hBand,
			double dfMin,
			double dfMax,
			int    nBuckets,
		    ulong* panHistogram,
			int    bIncludeOutOfRange,
			int    bApproxOK,
			Gdal.GDALProgressFuncDelegate pfnProgress,
			IntPtr pProgressData);

		/* dll function: GDALSetDefaultHistogramEx */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALSetDefaultHistogramEx(
			GDALRasterBandH hBand,
			double dfMin,
			double dfMax,
			int nBuckets,
			ulong* panHistogram);

		/* dll function: GDALGetDriverCount */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetDriverCount();

		/* dll function: GDALGetDriver */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALDriverH GDALGetDriver(int iDriver);

		/* dll function: GDALGetDriverByName */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALDriverH GDALGetDriverByName(byte[] pszName);

		/* dll function: GDALGetDriverShortName */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte* GDALGetDriverShortName(GDALDriverH hDriver);

		/* dll function: GDALGetDriverLongName */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte* GDALGetDriverLongName(GDALDriverH hDriver);

		/* dll function: GDALGetGCPCount */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetGCPCount(GDALDatasetH hDS);

		/* dll function: GDALGetGCPSpatialRef */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static OGRSpatialReferenceH GDALGetGCPSpatialRef(GDALDatasetH hDS);

		/* dll function: GDALGetGCPs */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe GDAL_GCP* GDALGetGCPs(GDALDatasetH hDS);

		/* dll function: GDALGetGeoTransform */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALGetGeoTransform(
			GDALDatasetH hDS,
			double[] padfTransform);

		/* dll function: GDALGetMetadata */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte** GDALGetMetadata(
			GDALMajorObjectH hObject,
			byte[] pszDomain);

		/* dll function: GDALGetMetadataDomainList */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte** GDALGetMetadataDomainList(GDALMajorObjectH hObject);

		/* dll function: GDALGetMetadataItem */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte* GDALGetMetadataItem(
			GDALMajorObjectH hObject,
			byte[] name,
			byte[] pszDomain);

		/* dll function: GDALGetOverview */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALRasterBandH GDALGetOverview(GDALRasterBandH hBand, int i);

		/* dll function: GDALGetOverviewCount */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetOverviewCount(GDALRasterBandH hBand);

		/* dll function: GDALGetRasterColorInterpretation */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALColorInterp GDALGetRasterColorInterpretation(GDALRasterBandH hBand);

		/* dll function: GDALSetRasterColorInterpretation */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALSetRasterColorInterpretation(GDALRasterBandH hBand, GDALColorInterp colorInterp);

		/* dll function: GDALGetSpatialRef */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static OGRSpatialReferenceH GDALGetSpatialRef(GDALDatasetH hDS);

		/* dll function: GDALGetRasterBand */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALRasterBandH GDALGetRasterBand(GDALDatasetH hDS, int nBandId);

		/* dll function: GDALDatasetIsThreadSafe */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe int GDALDatasetIsThreadSafe(GDALDatasetH hDS, int nScopeFlags, byte** papszOptions);

		/* dll function: GDALGetRasterBandXSize */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetRasterBandXSize(GDALRasterBandH hBand);

		/* dll function: GDALGetRasterBandYSize */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetRasterBandYSize(GDALRasterBandH hBand);

		/* dll function: GDALGetRasterColorTable */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALColorTableH GDALGetRasterColorTable(GDALRasterBandH hBand);

		/* dll function: GDALGetRasterCount */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetRasterCount(GDALDatasetH hDataset);

		/* dll function: GDALGetRasterDataType */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static GDALDataType GDALGetRasterDataType(GDALRasterBandH hBand);

		/* dll function: GDALGetRasterNoDataValue */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static double GDALGetRasterNoDataValue(GDALRasterBandH hBand, out int pbSuccess);

		/* dll function: GDALGetRasterStatistics */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALGetRasterStatistics(
			GDALRasterBandH hBand,
			Int32 bApproxOK,
			Int32 bForce,
			out double pdfMin,
			out double pdfMax,
			out double pdfMean,
			out double pdfStdDev);

		/// <summary>
		/// Set statistics on band.
		/// </summary>
		/// <param name="hBand">Band handle to set the statistics on.</param>
		/// <param name="dfMin">The minimum pixel value.</param>
		/// <param name="dfMax">The maximum pixel value.</param>
		/// <param name="dfMean">The pixel value mean.</param>
		/// <param name="dfStdDev">The pixel value standard deviation.</param>
		/// <returns>CE_None on success, or an error code.</returns>
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALSetRasterStatistics(GDALRasterBandH hBand, double dfMin, double dfMax, double dfMean, double dfStdDev);

		/* dll function: GDALGetRasterXSize */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetRasterXSize(GDALDatasetH hDataset);

		/* dll function: GDALGetRasterYSize */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALGetRasterYSize(GDALDatasetH hDataset);

		/* dll function: GDALLoadWorldFile */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static int GDALLoadWorldFile(
			byte[] pszFilename,
			double[] padfGeoTransform);

		/* dll function: GDALGetColorInterpretationName */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe byte* GDALGetColorInterpretationName(GDALColorInterp colorInterp);

		/* dll function: GDALGetColorInterpretationByName */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static GDALColorInterp GDALGetColorInterpretationByName(byte[] pszName);

		/* dll function: GDALOpenEx */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe GDALDatasetH GDALOpenEx(
			byte[] pszFilename,
			uint nOpenFlags,
			byte** papszAllowedDrivers,
			byte** papszOpenOptions, byte** papszSiblingFiles);

		/* dll function: GDALRasterIO */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALRasterIO(
			GDALRasterBandH hBand,
			GDALRWFlag eRWFlag,
			int nXOff,
			int nYOff,
			int nXSize,
			int nYSize,
			IntPtr pData,
			int nBufXSize,
			int nBufYSize,
			GDALDataType eBufType,
			int nPixelSpace,
			int nLineSpace);

		/* dll function: GDALRasterIOEx */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe CPLErr GDALRasterIOEx(
			GDALRasterBandH hRBand,
			GDALRWFlag eRWFlag,
			int nDSXOff,
			int nDSYOff,
			int nDSXSize,
			int nDSYSize,
			IntPtr pBuffer,
			int nBXSize,
			int nBYSize,
			GDALDataType eBDataType,
			long nPixelSpace,
			long nLineSpace,
			GDALRasterIOExtraArg* psExtraArg);

		/* dll function: GDALReadBlock */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALReadBlock(GDALRasterBandH hBand, int bx, int by, IntPtr ptr);

		/* dll function: GDALWriteBlock */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALWriteBlock(
			GDALRasterBandH hBand,
			int bx,
			int by,
			IntPtr ptr);

		/* dll function: GDALSetCacheMax64 */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void GDALSetCacheMax64(Int64 nBytes);

		/* dll function: GDALSetColorEntry */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void GDALSetColorEntry(GDALColorTableH hTable, Int32 i, ref GDALColorEntry poEntry);

		/* dll function: GDALSetGeoTransform */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALSetGeoTransform(GDALDatasetH hDS, double[] padfTransform);

		/* dll function: GDALSetMetadataItem */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALSetMetadataItem(
		GDALMajorObjectH hObject,
		byte[] pszName,
		byte[] pszValue,
		byte[] pszDomain);

		/* dll function: GDALSetSpatialRef */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static CPLErr GDALSetSpatialRef(GDALDatasetH hDS, SpatialReference hSRS);

		/* dll function: GDALSetRasterColorTable */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALSetRasterColorTable(GDALRasterBandH hBand, GDALColorTableH hCT);

		/* dll function: GDALSetRasterNoDataValue */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr GDALSetRasterNoDataValue(GDALRasterBandH hBand, double dfValue);

		/// <summary>
		/// Allocates a GDALInfoOptions struct.
		/// </summary>
		/// <param name="papszArgv">Option list, or NULL.</param>
		/// <param name="psOptionsForBinary">Structure receiving the options for the binary.</param>
		/// <returns>pointer to the allocated GDALInfoOptions struct. Must be freed with GDALInfoOptionsFree().</returns>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe GDALInfoOptions GDALInfoOptionsNew(
			byte** papszArgv,
		    ref GDALInfoOptionsForBinary psOptionsForBinary);

		/// <summary>
		/// Frees a GDALInfoOptions struct.
		/// </summary>
		/// <param name="psOptions">The options struct returned by GDALInfoOptionsNew().</param>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void GDALInfoOptionsFree(GDALInfoOptions psOptions);

		/// <summary>
		/// Call GDALInfo on a ranger.
		/// </summary>
		/// <param name="hDataset">The dataset returned by GDALOpen().</param>
		/// <param name="psOptions">The options struct returned by GDALInfoOptionsNew().</param>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe byte* GDALInfo(GDALDatasetH hDataset, GDALInfoOptions psOptions);

		#endregion
	}
}
