/*
 * Keeps histogram bin counts in a plain uint or ulong array, one element per bin, with no
 * designated full bin (FullBinIdx is -1). Reads widen to ulong, and GetCountUShort saturates.
 */
namespace QUARONEX.LibGo.Helpers;

public class UIntBinArray : BinArray
{
    private readonly uint[] arr;

    public UIntBinArray(int binCount)
    {
        arr = new uint[binCount];
    }

    /// <summary>
    /// Wraps the caller's array without copying, so counts written here show up in that array.
    /// </summary>
    public UIntBinArray(uint[] bins)
    {
        arr = bins;
    }

    public override int BinCount => arr.Length;
    public override int FullBinIdx => -1;

    public override ulong this[int idx] => arr[idx];

    /// <summary>
    /// Counts above ushort.MaxValue read as 65535, e.g. 70000 gives 65535.
    /// </summary>
    public override ushort GetCountUShort(int binIdx)
    {
        return arr[binIdx] > ushort.MaxValue ? ushort.MaxValue : (ushort)arr[binIdx];
    }

    public override void AddToIdx(int idx)
    {
        arr[idx]++;
    }

    public override void AddToIdx(int idx, ulong cnt)
    {
        arr[idx] += (uint)cnt;
    }

    /// <summary>
    /// Zeroes the counts in place; the bin count stays the same.
    /// </summary>
    public override void Reset()
    {
        for (int i = 0; i < BinCount; i++)
        {
            arr[i] = 0;
        }
    }
}

public class ULongBinArray : BinArray
{
    private readonly ulong[] arr;

    public ULongBinArray(int binCount)
    {
        arr = new ulong[binCount];
    }

    /// <summary>
    /// Same behaviour as UIntBinArray, but with 64-bit counts.
    /// </summary>
    public ULongBinArray(ulong[] bins)
    {
        arr = bins;
    }

    public override int BinCount => arr.Length;
    public override int FullBinIdx => -1;

    public override ulong this[int idx] => arr[idx];

    public override ushort GetCountUShort(int binIdx)
    {
        return arr[binIdx] > ushort.MaxValue ? ushort.MaxValue : (ushort)arr[binIdx];
    }

    public override void AddToIdx(int idx)
    {
        arr[idx]++;
    }

    public override void AddToIdx(int idx, ulong cnt)
    {
        arr[idx] += cnt;
    }

    public override void Reset()
    {
        for (int i = 0; i < BinCount; i++)
        {
            arr[i] = 0;
        }
    }
}
