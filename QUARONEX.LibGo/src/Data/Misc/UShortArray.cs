/*
 * Holds an owned byte buffer of 16-bit samples plus a given min and max, and returns it as
 * ushorts, floats, or bytes stretched from min..max; Dispose releases the buffer once.
 */
using System;
using System.Buffers;
using System.Threading;

namespace QUARONEX.LibGo.Data.Misc;

public class UShortArray : IGenericArray, IDisposable
{
  /// <summary>
  /// Read as native-endian ushorts; an odd trailing byte is dropped by the cast.
  /// </summary>
  private IMemoryOwner<byte> rawData;
  private readonly ushort min;
  private readonly ushort max;

  public UShortArray(IMemoryOwner<byte> rawData, ushort min, ushort max)
  {
    this.rawData = rawData;
    this.min = min;
    this.max = max;
  }

  public Memory<byte> GetRawBytes() => this.rawData.Memory;

  /// <summary>
  /// min..max stretched to 0..255.
  /// </summary>
  public byte[] GetAsBytes()
  {
    ReadOnlySpan<ushort> values = GetAsUShorts();
    byte[] asBytes = new byte[values.Length];
    // If max <= min the scale is 0, so every byte is 0. Example: min 1000, max 2000 maps 1500 to
    // 500 × 0.255 = 127.5, stored as 127. Values outside the range clamp to 0 or 255.
    double scale = max > min ? 255.0 / (max - min) : 0;
    for (int index = 0; index < values.Length; ++index)
      asBytes[index] = (byte) Math.Clamp((values[index] - min) * scale, 0, 255);
    return asBytes;
  }

  public ushort[] GetAsUShorts() => System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ushort>(this.rawData.Memory.Span).ToArray();

  public float[] GetAsFloats()
  {
    ReadOnlySpan<ushort> values = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ushort>(this.rawData.Memory.Span);
    float[] asFloats = new float[values.Length];
    for (int index = 0; index < values.Length; ++index)
      asFloats[index] = values[index];
    return asFloats;
  }

  public void Dispose()
  {
    // The swap to null makes repeat Dispose calls harmless.
    Interlocked.Exchange<IMemoryOwner<byte>>(ref this.rawData, null)?.Dispose();
  }
}
