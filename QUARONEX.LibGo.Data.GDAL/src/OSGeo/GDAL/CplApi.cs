using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
#pragma warning disable IDE0079, CA1401, CA1806

	/// <summary>
	/// P/Invoke declarations of cpl_error.h, cpl_conv.h and cpl_vsi.h. Strings go in as
	/// null-terminated UTF-8 byte arrays; size_t is passed as nint.
	/// </summary>
	internal static class CplApi
	{
		private const string LibraryName = "gdal";

		#region dll function imports

		/* dll function: CPLErrorReset */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void CPLErrorReset();

		/* dll function: CPLGetLastErrorType */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static CPLErr CPLGetLastErrorType();

		/* dll function: CPLGetLastErrorMsg */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte* CPLGetLastErrorMsg();

		/* dll function: CPLGetConfigOption */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static unsafe byte* CPLGetConfigOption(byte[] pszKey, byte[] pszDefault);

		/* dll function: CPLSetConfigOption */
		[DllImport(LibraryName, CallingConvention = CallingConvention.StdCall)]
		internal extern static void CPLSetConfigOption(byte[] pszKey, byte[] pszValue);

		/* dll function: CPLLoadConfigOptionsFromFile */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void CPLLoadConfigOptionsFromFile(byte[] pszFilename, int bOverrideEnvVars);

		/* dll function: CPLCheckForFile */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe int CPLCheckForFile(byte[] pszFilename, byte** papszSiblingList);

		/* dll function: VSIFree */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe void VSIFree(void* pData);

		/* dll function: VSIFOpenL */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static VSILFILE VSIFOpenL(byte[] pszFilename, byte[] pszAccess);

		/* dll function: VSIFCloseL */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIFCloseL(VSILFILE fp);

		/* dll function: VSIFWriteL */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe nint VSIFWriteL(void* pBuffer, nint nSize, nint nCount, VSILFILE fp);

		/* dll function: VSIFileFromMemBuffer */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe VSILFILE VSIFileFromMemBuffer(byte[] pszFilename, byte* pabyData, long nDataLength, int bTakeOwnership);

		/* dll function: VSIGetMemFileBuffer */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe byte* VSIGetMemFileBuffer(byte[] pszFilename, out long pnDataLength, int bUnlinkAndSeize);

		/* dll function: VSIIngestFile */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe int VSIIngestFile(VSILFILE fp, byte[] pszFilename, out void* ppabyRet, out long pnSize, long nMaxSize);

		/* dll function: VSIStatExL */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIStatExL(byte[] pszFilename, out LinuxVSIStatBufL psStatBuf, VsiStatFlag nFlags);

		/* dll function: VSIStatExL */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIStatExL(byte[] pszFilename, out WindowsVSIStatBufL psStatBuf, VsiStatFlag nFlags);

		/* dll function: VSIUnlink */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIUnlink(byte[] pszFilename);

		/* dll function: VSIMkdir (mode is a C long) */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIMkdir(byte[] pszPathname, nint mode);

		/* dll function: VSIMkdirRecursive (mode is a C long) */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIMkdirRecursive(byte[] pszPathname, nint mode);

		/* dll function: VSIRmdir */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIRmdir(byte[] pszDirname);

		/* dll function: VSIRmdirRecursive */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int VSIRmdirRecursive(byte[] pszDirname);

		/* dll function: VSISync */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe int VSISync(
			byte[] pszSource,
			byte[] pszTarget,
			byte** papszOptions,
			Gdal.GDALProgressFuncDelegate pProgressFunc,
			IntPtr pProgressData,
			byte*** ppapszOutputs);

		/* dll function: VSIOpenDir */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe VSIDIR VSIOpenDir(byte[] pszPath, int nRecurseDepth, byte** papszOptions);

		/* dll function: VSIGetNextDirEntry */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static unsafe VSIDIREntry* VSIGetNextDirEntry(VSIDIR dir);

		/* dll function: VSICloseDir */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void VSICloseDir(VSIDIR dir);

		/* dll function: VSICurlClearCache */
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void VSICurlClearCache();

		#endregion
	}

#pragma warning restore IDE0079, CA1401, CA1806
}
