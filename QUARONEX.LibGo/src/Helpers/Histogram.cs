/*
 * Counts values into bins, maps values to bin indices, and maps bin indices back to value ranges.
 * Histogram holds a BinArray of counts and leaves the value-to-bin mapping to subclasses: a
 * fixed-width grid, explicit bounds, or a grid whose width is a power of two and whose first bin
 * starts a whole number of bins from zero. CombinableHistogramSetup picks that power-of-two width
 * and the index offset from a min/max range and allocates the bins. The typed CombinableHistogram
 * subclasses precompute their first and last bin starts from the setup and add pixel values either
 * with or without clamping. CreateHistogram chooses the subclass from a raster pixel type, and
 * AddHistogram folds one such histogram into another of equal or coarser width.
 */
using System.Numerics;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers;

public abstract class Histogram
{
    /// <summary>
    /// Cached copy of bins.BinCount, read by every clamp in the subclasses.
    /// </summary>
    protected readonly int binCount;
    protected readonly BinArray bins;

    protected Histogram(BinArray bins)
    {
        this.bins = bins;
        this.binCount = bins.BinCount;
    }

    public int BinCount => binCount;

    public ulong GetCount(int binIdx) => bins[binIdx];

    /// <summary>
    /// Sums every bin; with no bins the result is 0.
    /// </summary>
    public ulong GetTotalCount()
    {
        ulong ret = 0;
        for (int i = 0; i < binCount; i++)
        {
            ret += bins[i];
        }

        return ret;
    }

    public ushort GetCountUShort(int binIdx) => bins.GetCountUShort(binIdx);

    public int FullBinIdx => bins.FullBinIdx;

    public void AddToIdx(int binIdx, ulong cnt) => bins.AddToIdx(binIdx, cnt);

    /// <summary>
    /// Exact midpoint of the bin's borders, e.g. borders 10 and 20 give 15.
    /// </summary>
    public double GetBinMiddle(int binIdx)
    {
        GetBinBorder(binIdx, out var start, out var end);
        return (start + end) / 2;
    }

    public abstract int GetBinIdx(double val);
    public abstract void GetBinBorder(int binIdx, out double start, out double end);
    public abstract int GetBinIntegerMiddle(int binIdx);
    /// <summary>
    /// Fraction of the bin width added to a bin's start before rounding in GetBinIntegerMiddle, so
    /// the point sits just below the exact middle; e.g. start 4 and width 2 give Round.Int(4.96).
    /// </summary>
    protected const double DetermineBinIntegerMidFactor = .48;
}

public class FixedBinWidthHistogram : Histogram
{
    protected readonly double binWidth;
    protected readonly double histStart;


    public double BinWidth => binWidth;
    public double HistStart => histStart;

    /// <summary>
    /// Truncates (val - histStart) / binWidth and clamps the result to the valid bins; NaN goes to
    /// bin 0. E.g. histStart 0, width 10, 5 bins: 25 gives 2, -5 gives (int)-0.5 = 0, and 70 gives
    /// 7, clamped to 4.
    /// </summary>
    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        // The int cast truncates toward zero, so values up to one width below histStart also land
        // on 0 before the clamp.
        var ret = (int)((val - histStart) / binWidth);
        if (ret < 0)
        {
            return 0;
        }   
        if (ret >= binCount)
        {
            return binCount - 1;
        }

        return ret;
    }

    public FixedBinWidthHistogram(double histStart, double binWidth, BinArray bins) : base(bins)
    {
        this.histStart = histStart;
        this.binWidth = binWidth;
    }

    /// <summary>
    /// Bin i spans histStart + i * binWidth up to one width more.
    /// </summary>
    public override void GetBinBorder(int binIdx, out double start, out double end)
    {
        start = binIdx * binWidth + histStart;
        end = start + binWidth;
    }

    public override int GetBinIntegerMiddle(int binIdx)
    {
        return Round.Int(binIdx * binWidth + histStart + DetermineBinIntegerMidFactor * binWidth);
    }
}

public class CustomHistogram : Histogram
{
    /// <summary>
    /// Borders of all bins, one more than the bin count; they must be ascending for
    /// Array.BinarySearch, and bin i spans binBounds[i] to binBounds[i+1].
    /// </summary>
    protected readonly double[] binBounds;

    public override void GetBinBorder(int binIdx, out double start, out double end)
    {
        start = binBounds[binIdx];
        end = binBounds[binIdx + 1];
    }

    public override int GetBinIntegerMiddle(int binIdx)
    {
        double start = binBounds[binIdx];
        double diff = binBounds[binIdx + 1] - start;
        return Round.Int(start + DetermineBinIntegerMidFactor * diff);
    }

    /// <summary>
    /// An exact hit on a bound returns that bound's index, clamped so the final bound belongs to
    /// the last bin. A miss returns the complement of the next larger bound's index; subtracting
    /// one gives the bin whose start lies below val. E.g. bounds {0,10,20,30}: 15 gives ~2, so bin
    /// 1; 30 hits index 3, clamped to 2; -5 gives -1, clamped to 0; 35 gives 3, clamped to 2.
    /// </summary>
    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        int ret = Array.BinarySearch(binBounds, val);
        if (ret >= 0)
        {
            if (ret < BinCount)
            {
                return ret;
            }

            return BinCount - 1;
        }

        ret = ~ret - 1;
        if (ret <= 0)
        {
            return 0;
        }
        
        if (ret >= BinCount)
        {
            return BinCount - 1;
        }
        
        return ret;
    }

    public CustomHistogram(double[] binBounds, BinArray bins) : base(bins)
    {
        this.binBounds = binBounds;
        // Each of the BinCount bins needs a start bound and an end bound.
        if (binBounds.Length != bins.BinCount + 1)
        {
            throw new Exception("binBounds length has to be 1 longer than bins length");
        }
    }
}

public class CombinableHistogramSetup
{
    /// <summary>
    /// The bin width is 2^bitShift; negative shifts give fractional widths.
    /// </summary>
    public int bitShift;
    /// <summary>
    /// Grid index of the first bin counted from zero, so the first bin starts at idxOffset *
    /// binWidth.
    /// </summary>
    public int idxOffset;
    public double binWidth;
    public BinArray bins;

    /// <summary>
    /// Upper target for the number of bins; the floating setup also narrows the bins of small
    /// ranges until the span covers at least a third of this count.
    /// </summary>
    public const double MAX_BIN_COUNT = 300;

    public CombinableHistogramSetup(int bitShift, int idxOffset, BinArray bins)
    {
        this.bitShift = bitShift;
        this.idxOffset = idxOffset;
        // Width from the shift, e.g. bitShift 3 gives 8 and bitShift -2 gives 1/4.
        if (bitShift < 0)
        {
            binWidth = 1.0 / (1 << -bitShift);
        }
        else
        {
            binWidth = 1 << bitShift;
        }

        this.bins = bins;
    }

    /// <summary>
    /// Derives width and offset from the clamped min/max so the bin count stays near or below
    /// MAX_BIN_COUNT, then allocates bins covering the index of min through the index of max
    /// inclusive.
    /// </summary>
    public CombinableHistogramSetup(in MinMax minMax, bool floating, BinArrayType type, 
        double clampMin = int.MinValue, double clampMax = uint.MaxValue)
    {
        // range holds the minimum after clamping to clampMin; max is clamped to clampMax.
        double range = Math.Max(clampMin, minMax.Min);
        double max = Math.Min(clampMax, minMax.Max);
        binWidth = 1.0;
        bitShift = 0;
            
        int minIdx;
        int maxIdx;
        // For floating data, the span is halved until it is at most MAX_BIN_COUNT, then doubled
        // until it reaches at least a third of that, with bitShift and binWidth adjusted at each
        // step. E.g. 0 to 1000: 1000 to 500 to 250, giving bitShift 2, width 4, indices 0 to 250
        // and 251 bins. 0 to 1: 1 is doubled seven times to 128, giving bitShift -7, width 1/128
        // and indices 0 to 128.
        if (floating)
        {
            double minMaxDiff = max - range;
            while (minMaxDiff > MAX_BIN_COUNT)
            {
                minMaxDiff /= 2;
                bitShift++;
                binWidth *= 2;
            }

            // The floor lets a zero span (min equal to max) still leave the doubling loop; .01
            // needs 14 doublings to pass 100.
            minMaxDiff = Math.Max(minMaxDiff, .01);
            while (minMaxDiff < MAX_BIN_COUNT / 3)
            {
                minMaxDiff *= 2;
                bitShift--;
                binWidth /= 2;
            }
                
            // Floor rather than truncation puts negative values in the bin below zero, e.g. -0.3
            // with width 1 gives -1.
            minIdx = (int)Math.Floor(range / binWidth);
            maxIdx = (int)Math.Floor(max / binWidth);
        }
        else
        {
            // Integer data only widens bins, so widths stay at least 1; the arithmetic right shift
            // floors the bounds. E.g. -1000 to 1000: the span 2000 halves three times to 250,
            // giving bitShift 3, indices -125 to 125 and 251 bins.
            long i_min = (long)range;
            long i_max = (long)max;
            double minMaxDiff = max - range;
            while (minMaxDiff > MAX_BIN_COUNT)
            {
                minMaxDiff /= 2;
                bitShift++;
                binWidth *= 2;
            }

            minIdx = (int)(i_min >> bitShift);
            maxIdx = (int)(i_max >> bitShift);
        }

            
        // The first bin holds the minimum, so its grid index becomes the offset.
        idxOffset = minIdx;
        bins = BinArray.Create(maxIdx - minIdx + 1, type);
    }
}

public abstract class CombinableHistogram : Histogram
{
    /// <summary>
    /// bitShift and binWidth describe the same power-of-two width; idxOffset is the grid index of
    /// bin 0.
    /// </summary>
    protected readonly int bitShift;
    protected readonly int idxOffset;
    protected readonly double binWidth;

    /// <summary>
    /// Chooses the subclass from the raster pixel type. The byte-sized types get a fixed 256-bin
    /// layout and ignore minMax, and any type not listed falls back to DoubleHistogram.
    /// </summary>
    public static CombinableHistogram CreateHistogram(RasterPixelType pixelType, in MinMax minMax,
        BinArrayType type)
    {
        switch (pixelType)
        {
            case RasterPixelType.PT_CHAR:
                return new SByteHistogram(type);
            
            case RasterPixelType.PT_U1:
            case RasterPixelType.PT_U2:
            case RasterPixelType.PT_U4:
            case RasterPixelType.PT_UCHAR:
                return new ByteHistogram(type);

            case RasterPixelType.PT_SHORT:
                return new ShortHistogram(minMax, type);
            
            case RasterPixelType.PT_USHORT:
                return new UShortHistogram(minMax, type);
            
            case RasterPixelType.PT_ULONG:
                return new UIntHistogram(minMax, type);

            case RasterPixelType.PT_LONG:
                return new IntHistogram(minMax, type);

            case RasterPixelType.PT_UInt64:
                return new ULongHistogram(minMax, type);

            case RasterPixelType.PT_Int64:
                return new LongHistogram(minMax, type);

            case RasterPixelType.PT_HALF:
                return new HalfHistogram(minMax, type);

            case RasterPixelType.PT_FLOAT:
                return new FloatHistogram(minMax, type);

            default:
                return new DoubleHistogram(minMax, type);
        }
    }

    /// <summary>
    /// The base returns itself; ByteHistogram and SByteHistogram return a fixed-width view over the
    /// same bins.
    /// </summary>
    public virtual Histogram GetStandardHistogram()
    {
        return this;
    }

    public int IdxOffset => idxOffset;
    public int HistLevel => bitShift;
    

    protected CombinableHistogram(CombinableHistogramSetup setup) : base(setup.bins)
    {
        this.bitShift = setup.bitShift;
        this.idxOffset = setup.idxOffset;
        this.binWidth = setup.binWidth;
    }
    

    /// <summary>
    /// Borders on the global grid, e.g. offset -125 and width 8: bin 0 spans -1000 to -992.
    /// </summary>
    public override void GetBinBorder(int binIdx, out double start, out double end)
    {
        start = (binIdx + idxOffset) * binWidth;
        end = start + binWidth;
    }

    public override int GetBinIntegerMiddle(int binIdx)
    {
        return Round.Int((binIdx + idxOffset) * binWidth + 
                         DetermineBinIntegerMidFactor * binWidth);

    }
    
    /// <summary>
    /// Adds the counts of hist into this histogram. Both grids start at zero, so bins line up once
    /// offsets are compared at hist's resolution. hist bins below this range go to bin 0, those
    /// above go to the last bin, and hist is only read. This histogram must be at least as coarse
    /// as hist; otherwise it throws.
    /// </summary>
    public void AddHistogram(CombinableHistogram hist)
    {
        int idxMax = BinCount - 1;
        int histIdxMax = hist.BinCount - 1;
        int tmpMaxIdx;
        if (bitShift == hist.bitShift)
        {
            int histIdx = 0;
            int idx = 0;
            // diff is the number of hist bins lying before this histogram's first bin; e.g.
            // offsets 10 and 8 give 2, so hist bins 0 and 1 go to bin 0.
            long diff = idxOffset - hist.IdxOffset;
            if (diff > 0)
            {
                tmpMaxIdx = (int)Math.Min(diff - 1, histIdxMax);
                while (histIdx <= tmpMaxIdx)
                {
                    bins.AddToIdx(0, hist.GetCount(histIdx++));
                }
            }
            else
            {
                // When hist starts later, its first bin maps -diff bins into this histogram.
                idx = (int)-diff;
            }


            // Last hist index that still maps inside this range. E.g. this with 5 bins at offset
            // 10 and hist with 10 bins at offset 8: min(4 + 2, 9) = 6, so hist bins 2..6 fill bins
            // 0..4 and hist bins 7..9 go to bin 4 in the tail loop.
            tmpMaxIdx = (int)Math.Min(idxMax + diff, histIdxMax);
            while (histIdx <= tmpMaxIdx)
            {
                bins.AddToIdx(idx++, hist.GetCount(histIdx++));
            }

            while (histIdx <= histIdxMax)
            {
                bins.AddToIdx(idxMax,  hist.GetCount(histIdx++));
            }

            return;
        }

        // For a coarser target, each bin here covers 2^shift hist bins, so diff and idx count
        // positions at hist resolution and idx >> shift picks the target bin.
        if (bitShift > hist.bitShift)
        {
            int shift = bitShift - hist.bitShift;
            
            int histIdx = 0;
            long idx = 0;
            // The offset is shifted in long so the product cannot overflow int.
            long diff = (((long)idxOffset) << shift) - hist.IdxOffset;
            if (diff > 0)
            {
                tmpMaxIdx = (int)Math.Min(diff - 1, histIdxMax);
                while (histIdx <= tmpMaxIdx)
                {
                    bins.AddToIdx(0, hist.GetCount(histIdx++));
                }
            }
            else
            {
                idx = -diff;
            }

            // The bound stops at the first position of the last target bin, and the tail loop adds
            // later hist bins to that same bin. E.g. this at offset 5, shift 1, 3 bins and hist at
            // offset 9, shift 0, 8 bins: diff is 1, hist bin 0 goes to bin 0, hist bins 1..5 go to
            // bins 0,0,1,1,2, and bins 6 and 7 go to bin 2.
            tmpMaxIdx = (int)Math.Min((((long)idxMax) << shift) + diff, histIdxMax);
            while (histIdx <= tmpMaxIdx)
            {
                bins.AddToIdx((int)(idx++ >> shift), hist.GetCount(histIdx++));
            }

            while (histIdx <= histIdxMax)
            {
                bins.AddToIdx(idxMax, hist.GetCount(histIdx++));
            }

            return;
        }
        
        // A finer target would need hist bins split across several bins, which is not supported.
        throw new Exception("Cannot insert histogram into histogram with higher resolution");
    }
}

public abstract class CombinableHistogram<TPixelType> : CombinableHistogram where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// AddValue computes the index without clamping, so the value must lie in the covered span;
    /// AddValueSafe clamps out-of-range values into the first or last bin.
    /// </summary>
    public abstract void AddValue(TPixelType val);
    public abstract void AddValueSafe(TPixelType val);

    protected CombinableHistogram(CombinableHistogramSetup setup) : base(setup)
    {
    }
}

public class ByteHistogram : CombinableHistogram<byte>
{
    /// <summary>
    /// 256 unit-width bins starting at 0, so each byte value is its own bin index.
    /// </summary>
    public ByteHistogram(BinArrayType type) : this(new CombinableHistogramSetup(0, 0, BinArray.Create(256, type)))
    {
    }

    public ByteHistogram(CombinableHistogramSetup setup) : base(setup)
    {
    }

    public override int GetBinIntegerMiddle(int binIdx)
    {
        return binIdx;
    }

    public override Histogram GetStandardHistogram()
    {
        // Starts at -0.5 with width 1, so bin i spans i - 0.5 to i + 0.5 with middle i; it shares
        // this histogram's bins.
        return new FixedBinWidthHistogram(-.5, 1, bins);
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < 0)
        {
            return 0;
        }

        if (val > 255)
        {
            return 255;
        }

        return (int)val;
    }

    /// <summary>
    /// Every byte is a valid index, so no clamp is needed, and AddValueSafe does the same.
    /// </summary>
    public override void AddValue(byte val)
    {
        bins.AddToIdx(val);
    }

    public override void AddValueSafe(byte val)
    {
        bins.AddToIdx(val);
    }
}

public class SByteHistogram : CombinableHistogram<sbyte>
{
    /// <summary>
    /// Offset -128: bin 0 holds -128 and bin 255 holds 127.
    /// </summary>
    public SByteHistogram(BinArrayType type) : this(new CombinableHistogramSetup(0, sbyte.MinValue, BinArray.Create(256, type)))
    {
    }
    public SByteHistogram(CombinableHistogramSetup setup) : base(setup)
    {
    }
    
    public override int GetBinIntegerMiddle(int binIdx)
    {
        return sbyte.MinValue + binIdx;
    }

    public override Histogram GetStandardHistogram()
    {
        return new FixedBinWidthHistogram(-128.5, 1, bins);
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < sbyte.MinValue)
        {
            return 0;
        }

        if (val > sbyte.MaxValue)
        {
            return 255;
        }

        // Shifts by 128, e.g. -1 gives bin 127.
        return (int)(val - sbyte.MinValue);
    }

    public override void AddValue(sbyte val)
    {
        bins.AddToIdx(val - sbyte.MinValue);
    }

    public override void AddValueSafe(sbyte val)
    {
        bins.AddToIdx(val - sbyte.MinValue);
    }
}

public class ShortHistogram : CombinableHistogram<short>
{
    /// <summary>
    /// Values at which the first and last bins start, from the grid index shifted by bitShift.
    /// </summary>
    private readonly short firstBinStart;
    private readonly short lastBinStart;

    public ShortHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, false, type))
    {
    }

    public ShortHistogram(CombinableHistogramSetup setup): base(setup)
    {
        // E.g. offset -125, bitShift 3 and 251 bins give firstBinStart -1000 and lastBinStart
        // 1000.
        firstBinStart = (short)(setup.idxOffset << setup.bitShift);
        lastBinStart = (short)((setup.idxOffset + binCount - 1) << setup.bitShift);
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        // Anything above the last bin's start clamps to the last bin, which also covers values
        // inside that bin.
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        // The cast binds before the shift, so the difference is truncated to int and then divided
        // by 2^bitShift; e.g. 13 with start -1000 and shift 3 gives 1013 >> 3 = 126.
        return (int)(val - firstBinStart) >> bitShift;
    }

    /// <summary>
    /// The shift binds weaker than the subtraction, so this is (val - firstBinStart) &gt;&gt;
    /// bitShift, with no range check.
    /// </summary>
    public override void AddValue(short val)
    {
        bins.AddToIdx(val - firstBinStart >> bitShift);
    }

    protected int getBinIdx(short val)
    {
        if (val < firstBinStart)
        {
            return 0;
        }

        if (val > lastBinStart)
        {
            return binCount - 1;
        }

        return val - firstBinStart >> bitShift;
    }

    /// <summary>
    /// Clamps through getBinIdx before counting.
    /// </summary>
    public override void AddValueSafe(short val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}

public class UShortHistogram : CombinableHistogram<ushort>
{
    private readonly ushort firstBinStart;
    private readonly ushort lastBinStart;


    public UShortHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, false, type))
    {
    }

    public UShortHistogram(CombinableHistogramSetup setup): base(setup)
    {
        firstBinStart = (ushort)(setup.idxOffset << setup.bitShift);
        lastBinStart = (ushort)((setup.idxOffset + binCount - 1) << setup.bitShift);
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        return (int)(val - firstBinStart) >> bitShift;
    }

    public override void AddValue(ushort val)
    {
        bins.AddToIdx(val - firstBinStart >> bitShift);
    }

    protected int getBinIdx(ushort val)
    {
        if (val < firstBinStart)
        {
            return 0;
        }

        if (val > lastBinStart)
        {
            return binCount - 1;
        }

        // Same clamped mapping as ShortHistogram, on unsigned values.
        return val - firstBinStart >> bitShift;
    }

    public override void AddValueSafe(ushort val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}

public class UIntHistogram : CombinableHistogram<uint>
{
    private readonly uint firstBinStart;
    private readonly uint lastBinStart;


    public UIntHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, false, type))
    {
    }

    public UIntHistogram(CombinableHistogramSetup setup): base(setup)
    {
        // Bin starts as unsigned values on the grid, e.g. offset 0 and bitShift 2 give
        // firstBinStart 0.
        firstBinStart = (uint)(setup.idxOffset << setup.bitShift);
        lastBinStart = (uint)((setup.idxOffset + binCount - 1) << setup.bitShift);
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        return (int)(((long)(val - firstBinStart)) >> bitShift);
    }

    public override void AddValue(uint val)
    {
        // The subtraction and shift run in 64-bit arithmetic, and the result is narrowed to int.
        bins.AddToIdx((int)((long)((ulong)val - firstBinStart) >> bitShift));
    }

    protected int getBinIdx(uint val)
    {
        if (val < firstBinStart)
        {
            return 0;
        }

        if (val > lastBinStart)
        {
            return binCount - 1;
        }

        // Reached only when val is at least firstBinStart, so the unsigned difference is exact.
        return (int)((val - firstBinStart) >> bitShift);
    }

    public override void AddValueSafe(uint val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}


public class IntHistogram : CombinableHistogram<int>
{
    private readonly int firstBinStart;
    private readonly int lastBinStart;


    public IntHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, false, type))
    {
    }

    public IntHistogram(CombinableHistogramSetup setup): base(setup)
    {
        firstBinStart = setup.idxOffset << setup.bitShift;
        lastBinStart = (setup.idxOffset + binCount - 1) << setup.bitShift;
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        return (int)(((long)(val - firstBinStart)) >> bitShift);
    }

    public override void AddValue(int val)
    {
        // The subtraction is done in long, so a val far from firstBinStart does not overflow int
        // before the shift.
        bins.AddToIdx((int)(((long)val - firstBinStart) >> bitShift));
    }

    protected int getBinIdx(int val)
    {
        if (val < firstBinStart)
        {
            return 0;
        }

        if (val > lastBinStart)
        {
            return binCount - 1;
        }

        return (int)(((long)val - firstBinStart) >> bitShift);
    }

    public override void AddValueSafe(int val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}


public class ULongHistogram : CombinableHistogram<ulong>
{
    private readonly ulong firstBinStart;
    private readonly ulong lastBinStart;


    /// <summary>
    /// Clamps the range to 0..ulong.MaxValue instead of the setup's default
    /// int.MinValue..uint.MaxValue.
    /// </summary>
    public ULongHistogram(in MinMax minMax, BinArrayType type) : 
        this(new CombinableHistogramSetup(minMax, false, type, 0, ulong.MaxValue))
    {
    }

    public ULongHistogram(CombinableHistogramSetup setup): base(setup)
    {
        // The offset is widened to long before shifting, so large bin starts fit in 64 bits.
        firstBinStart = (ulong)((long)setup.idxOffset << setup.bitShift);
        lastBinStart = (ulong)(((long)setup.idxOffset + binCount - 1) << setup.bitShift);
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        return (int)(((long)(val - firstBinStart)) >> bitShift);
    }

    public override void AddValue(ulong val)
    {
        bins.AddToIdx((int)((long)(val - firstBinStart) >> bitShift));
    }

    protected int getBinIdx(ulong val)
    {
        if (val < firstBinStart)
        {
            return 0;
        }

        if (val > lastBinStart)
        {
            return binCount - 1;
        }

        // Reached only when val is at least firstBinStart, so the unsigned difference does not
        // wrap.
        return (int)((long)(val - firstBinStart) >> bitShift);
    }

    public override void AddValueSafe(ulong val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}

public class LongHistogram : CombinableHistogram<long>
{
    private readonly long firstBinStart;
    private readonly long lastBinStart;


    /// <summary>
    /// Clamps the range to the long limits instead of the setup's defaults.
    /// </summary>
    public LongHistogram(in MinMax minMax, BinArrayType type) : 
        this(new CombinableHistogramSetup(minMax, false, type, long.MinValue, long.MaxValue))
    {
    }

    public LongHistogram(CombinableHistogramSetup setup): base(setup)
    {
        firstBinStart = (long)setup.idxOffset << setup.bitShift;
        lastBinStart = ((long)setup.idxOffset + binCount - 1) << setup.bitShift;
    }

    public override int GetBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        return (int)(((long)(val - firstBinStart)) >> bitShift);
    }

    public override void AddValue(long val)
    {
        // The 64-bit difference is shifted first and then narrowed to the bin index, with no range
        // check.
        bins.AddToIdx((int)((val - firstBinStart) >> bitShift));
    }

    protected int getBinIdx(long val)
    {
        if (val < firstBinStart)
        {
            return 0;
        }

        if (val > lastBinStart)
        {
            return binCount - 1;
        }

        return (int)((val - firstBinStart) >> bitShift);
    }

    public override void AddValueSafe(long val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}

public class HalfHistogram : CombinableHistogram<Half>
{
    /// <summary>
    /// Float copies of the grid start, the last bin start and 1/binWidth, so binning multiplies
    /// instead of divides; e.g. binWidth 1/128 gives binStepScale 128.
    /// </summary>
    private readonly float firstBinStart;
    private readonly float lastBinStart;
    private readonly float binStepScale;

    public HalfHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, true, type))
    {
    }

    public HalfHistogram(CombinableHistogramSetup setup): base(setup)
    {
        firstBinStart = (float)(setup.idxOffset * setup.binWidth);
        lastBinStart = (float)((setup.idxOffset + binCount - 1) * setup.binWidth);
        binStepScale = (float)(1.0 / setup.binWidth);
    }

    public override int GetBinIdx(double val)
    {
        // Converts to float and uses the same clamped path as AddValueSafe.
        return getBinIdx((float)val);
    }

    public override void AddValue(Half val)
    {
        // No NaN or range check, so val must lie within the span; there the product is
        // non-negative and the int cast acts as floor.
        bins.AddToIdx((int)(((float)val - firstBinStart) * binStepScale));
    }

    protected int getBinIdx(float val)
    {
        // NaN compares false with both bounds, so it is handled first and counted in bin 0.
        if (float.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        // E.g. firstBinStart 0 and binStepScale 4 (width 1/4): 2.3 gives (int)9.2 = 9.
        return (int)((val - firstBinStart) * binStepScale);
    }

    public override void AddValueSafe(Half val)
    {
        bins.AddToIdx(getBinIdx((float)val));
    }
}

public class FloatHistogram : CombinableHistogram<float>
{
    private readonly float firstBinStart;
    private readonly float lastBinStart;
    private readonly float binStepScale;

    public FloatHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, true, type))
    {
    }

    public FloatHistogram(CombinableHistogramSetup setup): base(setup)
    {
        // The double products are computed first and then narrowed to float.
        firstBinStart = (float)(setup.idxOffset * setup.binWidth);
        lastBinStart = (float)((setup.idxOffset + binCount - 1) * setup.binWidth);
        binStepScale = (float)(1.0 / setup.binWidth);
    }

    public override int GetBinIdx(double val)
    {
        return getBinIdx((float)val);
    }

    public override void AddValue(float val)
    {
        // Unclamped like HalfHistogram.AddValue; val must lie within the span.
        bins.AddToIdx((int)((val - firstBinStart) * binStepScale));
    }

    protected int getBinIdx(float val)
    {
        if (float.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        return (int)((val - firstBinStart) * binStepScale);
    }

    public override void AddValueSafe(float val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}

public class DoubleHistogram : CombinableHistogram<double>
{
    private readonly double firstBinStart;
    private readonly double lastBinStart;
    private readonly double binStepScale;

    public DoubleHistogram(in MinMax minMax, BinArrayType type) : this(new CombinableHistogramSetup(minMax, true, type))
    {
    }

    public DoubleHistogram(CombinableHistogramSetup setup): base(setup)
    {
        // Kept in double, so no precision is lost against double input.
        firstBinStart = setup.idxOffset * setup.binWidth;
        lastBinStart = (setup.idxOffset + binCount - 1) * setup.binWidth;
        binStepScale = 1.0 / setup.binWidth;
    }

    public override int GetBinIdx(double val)
    {
        return getBinIdx((double)val);
    }

    public override void AddValue(double val)
    {
        // Unclamped; NaN or out-of-span values produce an index outside the bins.
        bins.AddToIdx((int)((val - firstBinStart) * binStepScale));
    }

    protected int getBinIdx(double val)
    {
        if (double.IsNaN(val))
        {
            return 0;
        }

        if (val < firstBinStart)
        {
            return 0;
        }
        
        if (val > lastBinStart)
        {
            return binCount - 1;
        }
        
        // E.g. firstBinStart -1000, binStepScale 1/8: 13 gives (int)126.625 = 126.
        return (int)((val - firstBinStart) * binStepScale);
    }

    public override void AddValueSafe(double val)
    {
        bins.AddToIdx(getBinIdx(val));
    }
}
