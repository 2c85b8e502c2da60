using System;
using System.Buffers;
using System.Threading;

namespace QUARONEX.LibGo.Data.Misc;

public class UShortArray : IGenericArray, IDisposable
{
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

  public void Dispose()
  {
    // The swap to null makes repeat Dispose calls harmless.
    Interlocked.Exchange<IMemoryOwner<byte>>(ref this.rawData, (IMemoryOwner<byte>) null)?.Dispose();
  }
}
