/*
 * Disposable holder of encoded image bytes, exposed as a read-only span.
 */
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {

	public interface IEncodedImageData : IDisposable {
		ReadOnlySpan<byte> Span {
			get;
		}
	}

}
