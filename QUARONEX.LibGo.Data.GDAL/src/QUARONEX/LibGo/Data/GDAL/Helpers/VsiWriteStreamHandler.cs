/*
 * Collects written bytes in a MemoryStream; on Dispose it writes them to the open VSI file in one
 * call and closes it. The byte count is checked only after the file is closed, so a short write
 * still releases the handle before the exception is thrown.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Helpers
{
	public class VsiWriteStreamHandler : IStreamHandler, IDisposable
	{
		private VSILFILE file;
		private MemoryStream memStream;

		public VsiWriteStreamHandler(VSILFILE file)
		{
			this.file = file;
			this.memStream = new MemoryStream();
		}

		public Stream Stream => memStream;

		public void Dispose()
		{
			if (memStream != null)
			{
				var seg = memStream.GetBufferForced();

				long ret;
				unsafe
				{
					fixed (byte* p = seg.Array)
					{
						void* buffer = p + seg.Offset;
						ret = CplApi.VSIFWriteL(buffer, 1, seg.Count, file);
					}
				}

				memStream.Dispose();
				// Clearing the stream makes any later Dispose call do nothing.
				memStream = null;

				CplApi.VSIFCloseL(file);
				file = default;

				if (ret != seg.Count)
					throw new Exception("Could not write file.");
			}
		}
	}
}
