using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static class PinnedAllocatorModeExtensions
{
    /// <summary>
    /// The alignment bits of the mode are used as the byte alignment; a mode without them yields
    /// defaultAlignment.
    /// </summary>
    public static int GetAlignment(this PinnedAllocatorMode mode, int defaultAlignment = 1)
    {
        // A nonzero result is read as the byte alignment, e.g. Align32 gives 32.
        var align = ((int) mode) & ((int) PinnedAllocatorMode.ExtraModeMask);
        if (align == 0)
            return defaultAlignment;
        return align;
    }
}
/// <summary>
/// Helper class to pin-ned data, either .NET Managed Memory or Unmanaged (Native).
/// 
/// .NET Managed memory are 
/// <list type="bullet">
///     <item>arrays created via <see cref="GC.AllocateUninitializedArray{T}(int,bool)"/> using
///     <see cref="PinnedAllocatorMode.Managed"/>, </item>
///     <item>pooled arrays via <see cref="ArrayPool{T}"/> using <see cref="PinnedAllocatorMode.ManagedPooled"/>,</item>
///     <item>or any normal .NET array for that matter but then the array has to be passed in.</item>
/// </list>
/// The latter method is not supported for large arrays which use align 8.
/// 
/// Unmanaged memory is use <see cref="NativeMemory"/>.
///
/// Managed arrays have the advantage that the object which can be enumerated normally, while native memory
/// cannot be enumerated normally.
/// Managed arrays are limited to 2GB in object size. Native memory is limited by the amount of available RAM.
/// </summary>
public static class PinnedAllocator
{
    /// <summary>
    /// Maximum length for pooled memory.
    /// </summary>
    public const long MaxPooledLength = 1048576L; /* 2^20 */
    /// <summary>
    /// The maximum length for managed memory data (due to the maximum .NET array length).
    /// </summary>
    public const long MaxManagedLength = 2146435072L;

    /// <summary>
    /// The default memory mode for allocations.
    /// </summary>
    public static PinnedAllocatorMode DefaultMode = PinnedAllocatorMode.Managed;
    /// <summary>
    /// Mode for short-lived buffers; pooled by default because such buffers are often reused.
    /// </summary>
    public static PinnedAllocatorMode TempMemMode = PinnedAllocatorMode.ManagedPooled;

    /// <summary>
    /// Length counts elements of T, not bytes. With an alignment flag, storage is made of AlignN
    /// blocks rounded up to whole blocks, so the byte size can exceed length times sizeof(T).
    /// </summary>
    public static unsafe PinnedData Allocate<T>(long length, bool zero, PinnedAllocatorMode mode) where T : unmanaged
    {
        PinnedAllocatorMode mm = mode & PinnedAllocatorMode.BaseModeMask;
        var align = ((int) mode) & ((int) PinnedAllocatorMode.ExtraModeMask);

        // Default picks the backing by size: pooled up to 2^20 elements, managed up to the array
        // limit, and native above that.
        if (mm==PinnedAllocatorMode.Default) {
            if (DefaultMode==PinnedAllocatorMode.Managed || DefaultMode==PinnedAllocatorMode.ManagedPooled) {
                //applies method depending on size
                if (DefaultMode==PinnedAllocatorMode.ManagedPooled && length<=PinnedAllocator.MaxPooledLength)
                    mm = PinnedAllocatorMode.ManagedPooled;
                else if (length<=PinnedAllocator.MaxManagedLength)
                    mm = PinnedAllocatorMode.Managed;
                else {
                    // Large native buffers get memory pressure so the GC knows about the unmanaged
                    // memory.
                    mm = PinnedAllocatorMode.Native;
                    mode |= PinnedAllocatorMode.NativeWithMemoryPressure;
                }
            } else
                mm = DefaultMode;
        }

        // Requests too large for the pool fall through to plain managed arrays.
        if (mm==PinnedAllocatorMode.ManagedPooled) {
            if (length>MaxPooledLength)
                mm = PinnedAllocatorMode.Managed;
            else {
                if (align==0)
                    return new PooledPinnedArray<T>((int) length, zero);
                // e.g. 10 Int32 values are 40 bytes, which rounds up to 3 Align16 blocks (48
                // bytes).
                if (align==(int) PinnedAllocatorMode.Align16)
                    return new PooledPinnedArray<Align16>(
                        (int) MiscHelpers.DivRoundUp(length *sizeof(T), sizeof(Align16)), zero);
                if (align==(int) PinnedAllocatorMode.Align32)
                    return new PooledPinnedArray<Align32>(
                        (int) MiscHelpers.DivRoundUp(length *sizeof(T), sizeof(Align32)), zero);
                if (align==(int) PinnedAllocatorMode.Align64)
                    return new PooledPinnedArray<Align64>(
                        (int) MiscHelpers.DivRoundUp(length *sizeof(T), sizeof(Align64)), zero);
            }
        }

        if (mm==PinnedAllocatorMode.Managed) {
            // The check is on the element count; with alignment, the AlignN block count is always
            // smaller.
            if (length>MaxManagedLength)
                ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));
            if (align==0)
                return new PinnedArray<T>((int) length, zero);
            if (align==(int) PinnedAllocatorMode.Align16)
                return new PinnedArray<Align16>(
                    (int) MiscHelpers.DivRoundUp(length *sizeof(T), sizeof(Align16)), zero);
            if (align==(int) PinnedAllocatorMode.Align32)
                return new PinnedArray<Align32>(
                    (int) MiscHelpers.DivRoundUp(length *sizeof(T), sizeof(Align32)), zero);
            if (align==(int) PinnedAllocatorMode.Align64)
                return new PinnedArray<Align64>(
                    (int) MiscHelpers.DivRoundUp(length *sizeof(T), sizeof(Align64)), zero);
        }

        // Pressure is on when the mode asks for it or when Default sent a large buffer here.
        if (mm==PinnedAllocatorMode.Native) {
            var memoryPressure = (mode & PinnedAllocatorMode.NativeWithMemoryPressure) ==
                                 PinnedAllocatorMode.NativeWithMemoryPressure;
            if (align==0)
                return new NativeData(length *sizeof(T), zero, memoryPressure);
            else
                return new AlignedNativeData(length *sizeof(T), align, zero, memoryPressure);
        }

        // Reached for a base mode not handled above, or for an unmatched alignment value on a
        // managed mode.
        ThrowHelper.ThrowNotSupportedException($"PinnedAllocatorMode {mode} is not valid.");
        return null;
    }
}
