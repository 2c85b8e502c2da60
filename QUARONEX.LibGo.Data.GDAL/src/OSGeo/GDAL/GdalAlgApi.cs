/*
 * Binds a few gdal_alg.h functions of the native gdal library for internal callers: contour
 * generation into an OGR layer, and creating, applying and destroying a TPS transformer. A handle
 * from GDALCreateTPSTransformer is released with GDALDestroyTPSTransformer. Parameters prefixed
 * with b are C ints used as flags (0 or 1), and GDALTPSTransform takes pointers to nPointCount x,
 * y and z values with one success flag per point.
 */
using System;
using System.Runtime.InteropServices;
using OSGeo.OGR;

namespace OSGeo.GDAL
{
#pragma warning disable IDE0079, CA1401, CA1806

	/// <summary>
	/// P/Invoke declarations of gdal_alg.h.
	/// </summary>
	internal static class GdalAlgApi
	{
		/// <summary>
		/// The runtime resolves this name through its native library lookup, so a library named
		/// gdal must be findable on each platform the code runs on.
		/// </summary>
		private const string LibraryName = "gdal";

		#region dll function imports

		/* dll function: GDALContourGenerate */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static CPLErr GDALContourGenerate(
			GDALRasterBandH hBand,
			double dfContourInterval,
			double dfContourBase,
			int nFixedLevelCount,
			double[] padfFixedLevels,
			int bUseNoData,
			double dfNoDataValue,
			OGRLayerH hLayer,
			int iIDField,
			int iElevField,
			Gdal.GDALProgressFuncDelegate pfnProgress,
			IntPtr pProgressArg);

		/* dll function: GDALCreateTPSTransformer */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static GDALTPSTransformerH GDALCreateTPSTransformer(int nGCPCount, GDAL_GCP[] pasGCPList, int bReversed);

		/* dll function: GDALDestroyTPSTransformer */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void GDALDestroyTPSTransformer(GDALTPSTransformerH pTransformArg);

		/* dll function: GDALTPSTransform */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe int GDALTPSTransform(
			TpsTransformer pTransformArg,
			int bDstToSrc,
			int nPointCount,
			double* x,
			double* y,
			double* z,
			int* panSuccess);

		#endregion
	}

#pragma warning restore IDE0079, CA1401, CA1806
}
