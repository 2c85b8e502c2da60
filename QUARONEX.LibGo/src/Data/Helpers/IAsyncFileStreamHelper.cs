/*
 * Reads into and writes from a span at an absolute file offset.
 */
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {

	public interface IAsyncFileStreamHelper {
		void Read(Span<byte> buffer, long fileOffset);
		void Write(ReadOnlySpan<byte> buffer, long fileOffset);
	}

}
