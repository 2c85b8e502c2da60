/*
 * Disposable array whose raw bytes can be read as bytes, ushorts or floats.
 */
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Misc {

	public interface IGenericArray : IDisposable {
		Memory<byte> GetRawBytes();

		byte[] GetAsBytes();
		ushort[] GetAsUShorts();
		float[] GetAsFloats();
	}
}
