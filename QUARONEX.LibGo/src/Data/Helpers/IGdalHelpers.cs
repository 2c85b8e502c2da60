/*
 * Wraps GDAL operations: in-memory virtual files made from a byte range, raw buffer access by
 * path, unlinking, a direct raster copy through a named driver, and a GDALInfo text report.
 */
using QUARONEX.LibGo.Helpers;
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {

	public interface IGdalHelpers {
		IGdalMemFile CreateGdalMemFile(byte[] data, int offset, int length, string? vsiFilePath = null);

		/// <summary>
		/// Returns an unmanaged pointer and its length through pnDataLength, and callers need an
		/// unsafe context to use it.
		/// </summary>
		unsafe byte* GetMemFileBuffer(string utf8_path, out long pnDataLength, bool bUnlinkAndSeize);

		int VSIUnlink(string utf8_path);

		void CreateRasterDirectCopy(ProcessInfo processInfo, string inputPath, string outputPath, string driverName, string[] creationsOptions);

		string GDALInfo(string path, string[]? openOptions, string[]? infoOptions);
	}

	public interface IGdalMemFile : IDisposable {
		string VsiFilePath {
			get;
		}
	}

}
