/*
 * Declares allocating a memory owner of at least minimumLength elements of T.
 */
using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

public interface IBufferAllocator<T>
{
    IMemoryOwner<T> Allocate(int minimumLength);
}
