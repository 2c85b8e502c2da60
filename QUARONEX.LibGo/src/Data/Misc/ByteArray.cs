/*
 * Wraps an owned pooled byte buffer and hands it out raw, copied, or widened into ushort or float
 * arrays with one element per byte.
 */
using System;
using System.Buffers;
using System.Threading;

namespace QUARONEX.LibGo.Data.Misc;

public class ByteArray : IGenericArray, IDisposable
{
  private IMemoryOwner<byte> rawData;

  public ByteArray(IMemoryOwner<byte> rawData) => this.rawData = rawData;

  public Memory<byte> GetRawBytes() => this.rawData.Memory;

  public byte[] GetAsBytes() => this.rawData.Memory.ToArray();

  public ushort[] GetAsUShorts()
  {
    Span<byte> span = this.rawData.Memory.Span;
    ushort[] asUShorts = new ushort[span.Length];
    for (int index = 0; index < span.Length; ++index)
      asUShorts[index] = (ushort) ((uint) span[index] << 8);
    return asUShorts;
  }

  public float[] GetAsFloats()
  {
    Span<byte> span = this.rawData.Memory.Span;
    float[] asFloats = new float[span.Length];
    for (int index = 0; index < span.Length; ++index)
      asFloats[index] = span[index];
    return asFloats;
  }

  public void Dispose()
  {
    // Exchange clears the field before disposing, so a second Dispose call finds null and does
    // nothing.
    Interlocked.Exchange<IMemoryOwner<byte>>(ref this.rawData, null)?.Dispose();
  }
}
