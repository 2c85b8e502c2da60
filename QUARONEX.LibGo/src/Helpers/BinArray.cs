namespace QUARONEX.LibGo.Helpers
{
  /// <summary>
  /// Generic class to hold a bin array
  /// </summary>
  public abstract class BinArray
  {
    /// <summary>
    /// returns the number of bins this array holds
    /// </summary>
    public abstract int BinCount { get; }
    /// <summary>
    /// returns the last bin that was hit with maximum worth, or -1 if there is none
    /// </summary>
    public abstract int FullBinIdx { get; }
    /// <summary>
    /// returns the count of the bin at the given index
    /// </summary>
    public abstract ulong this[int idx] { get; }
    /// <summary>
    /// Adds one to a bin
    /// </summary>
    /// <param name="idx">Bin that should be incremented</param>
    public abstract void AddToIdx(int idx);
    /// <summary>
    /// Adds cnt to a bin
    /// </summary>
    /// <param name="idx">Bin that should be incremented</param>
    /// <param name="cnt">Count that should be added</param>
    public abstract void AddToIdx(int idx, ulong cnt);
    /// <summary>
    /// Sets all bins to 0
    /// </summary>
    public abstract void Reset();
    /// <summary>
    /// Returns the count of the bin as a ushort with 65535 beeing the max
    /// </summary>
    public abstract ushort GetCountUShort(int binIdx);

    /// <summary>
    /// Gets a fitting BinArray type for the given space
    /// </summary>
    /// <param name="binCount">number of needed bins</param>
    /// <param name="type">type of the bin array to create</param>
    public static BinArray Create(int binCount, BinArrayType type)
    {
      switch (type)
      {
        case BinArrayType.UShort:
          return new UShortBinArray(binCount);
        case BinArrayType.UInt:
          return new UIntBinArray(binCount);
        case BinArrayType.ULong:
          return new ULongBinArray(binCount);
        default:
          // Unknown types yield null rather than an exception.
          return null;
      }
    }

    /// <summary>
    /// Provides an indication which array type would fit for the given count
    /// </summary>
    /// <param name="maxNumber">maximum one of the values can have (maximum of MaxCount)</param>
    public static BinArrayType GetFittingBinArrayType(ulong maxNumber)
    {
      // The UShort limit is 65536 rather than 65535 because the last-hit bin can represent 65536
      // through the wrap-to-zero rule in UShortBinArray.
      if (maxNumber <= ushort.MaxValue+1)
        return BinArrayType.UShort;
      if (maxNumber <= uint.MaxValue)
        return BinArrayType.UInt;
      return BinArrayType.ULong;
    }
  }

  /// <summary>
  /// Optimized for space using ushort
  /// </summary>
  public class UShortBinArray : BinArray
  {
    private readonly ushort[] arr;
    private int lastIdx = -1;

    /// <summary>
    /// Creates a new UShortBinArray with the given number of bins
    /// </summary>
    /// <param name="binCount">Number of bins</param>
    public UShortBinArray(int binCount)
    {
      arr = new ushort[binCount];
    }

    /// <summary>
    /// Creates a UShortBinArray from an existing ushort[] and the index of its full bin
    /// </summary>
    public UShortBinArray(ushort[] bins, int fullIdx)
    {
      // The given array is used directly, not copied, so later writes through either reference are
      // shared.
      arr = bins;
      lastIdx = fullIdx;
      checkFullIdx();
    }

    /// <summary>
    /// Clears the marker once the last-hit bin is nonzero, so a bin that wrapped to 0 and was then
    /// incremented again stops reporting as full.
    /// </summary>
    private void checkFullIdx()
    {
      // if fixed once, it will be set to -1
      if (lastIdx >= 0 && arr[lastIdx] != 0)
        lastIdx = -1;
    }

    public override int BinCount => arr.Length;

    public override int FullBinIdx
    {
      get
      {
        checkFullIdx();
        return lastIdx;
      }
    }

    public override ulong this[int idx]
    {
      get
      {
        var val = arr[idx];
        // A stored 0 in the last-hit bin is read as 65536: one increment from 65535 wraps the
        // ushort to 0, and this recovers exactly that one step. Any further wrap, or a bin wrapped
        // before another bin was hit, reads back as its truncated value.
        if (lastIdx == idx && val == 0) // 0 can only happen when adding 1 to last used full bin
          return ushort.MaxValue + 1UL;

        return val;
      }
    }

    public override ushort GetCountUShort(int binIdx)
    {
      // Returns the raw stored value, so a bin that just reached 65536 gives 0 here rather than
      // 65535.
      return arr[binIdx];
    }

    public override void AddToIdx(int idx)
    {
      arr[idx]++;
      lastIdx = idx;
    }

    public override void AddToIdx(int idx, ulong cnt)
    {
      // The cast keeps only the low 16 bits of cnt, so e.g. adding 70000 adds 4464, and sums wrap
      // modulo 65536.
      arr[idx] += (ushort)cnt;
      lastIdx = idx;
    }

    public override void Reset()
    {
      lastIdx = -1;
      for (int i = 0; i < BinCount; i++)
        arr[i] = 0;
    }
  }
}
