/*
 * Reads a whole VSI file into a buffer allocated by GDAL and exposes it as a read-only unmanaged
 * memory stream. Dispose closes the stream and frees the buffer, and later calls do nothing.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Helpers
{
	public class VsiReadStreamHandler : IStreamHandler, IDisposable
	{
		private unsafe void* ptr;
		private UnmanagedMemoryStream stream;

		internal unsafe VsiReadStreamHandler(string filePath)
		{
			// A size limit of -1 ingests the whole file with no cap.
			if (Cpl.VSIIngestFile(filePath, out ptr, out long fileLength, -1) != 1)
				throw new Exception("Could not open VSI Stream: " + filePath);

			this.stream = new UnmanagedMemoryStream((byte*)ptr, fileLength);
		}

		public unsafe void Dispose()
		{
			if (ptr != null)
			{
				MiscHelpers.Dispose(ref stream);
				Cpl.VSIFree(ptr);
				ptr = null;
			}
		}

		public Stream Stream => stream;
	}
}
