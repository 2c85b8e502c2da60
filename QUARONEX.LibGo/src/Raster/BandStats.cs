/*
 * Reads and writes a band's summary statistics and optional histogram in a binary layout, so
 * ExportTo and ImportFrom must mirror each other field for field. A leading type byte says whether
 * anything follows and whether a histogram is appended. The block flag, given to both sides, picks
 * narrower encodings (a 4-byte no-data count, a full-bin index and 16-bit bin counts) over the
 * 8-byte ones. ImportFrom builds the stats first and attaches any histogram afterwards through the
 * writable hist field.
 */
using System;
using System.IO;

using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Raster
{
    public class BandStats
    {
        /// <summary>
        /// Whether computing the statistics of a big raster shows a progress dialog; a program
        /// with a user interface turns it on.
        /// </summary>
        public static bool ShowProgress;

        public readonly double min;
        public readonly double max;
        public readonly double mean;
        /// <summary>
        /// ImportFrom always sets this true and isApprox false, since the stream carries neither
        /// flag.
        /// </summary>
        public readonly bool noDataValCntIsAccurate;
        public readonly long noDataValCnt;
        public readonly double stdDev;
        /// <summary>
        /// Unlike the other fields this is writable, because ImportFrom attaches the histogram
        /// after construction; null means no histogram.
        /// </summary>
        public Histogram? hist;
        public readonly bool isApprox;

        public static void ExportTo(BinaryWriter bw, BandStats? stats, bool isBlockStats)
        {
            // Type byte: 0 means null stats and nothing else is written, 1 means stats only, 3
            // means stats followed by a combinable histogram.
            byte statsType = 0;
            CombinableHistogram? combinableHist = null;

            if (stats != null)
            {
                combinableHist = stats.hist as CombinableHistogram;
                if (combinableHist != null)
                {
                    statsType = 3;
                }
                else
                {
                    statsType = 1;
                }
            }

            bw.Write(statsType);

            if (statsType > 0)
            {
                if (isBlockStats)
                {
                    // The block layout stores the count in 4 bytes, and ImportFrom reads it back
                    // with ReadInt32.
                    bw.Write((Int32)stats!.noDataValCnt);
                }
                else
                {
                    bw.Write(stats!.noDataValCnt);
                }

                bw.Write(stats.min);
                bw.Write(stats.max);
                bw.Write(stats.mean);
                bw.Write(stats.stdDev);

                // The three header values must stay in this order, because ImportFrom reads them
                // back as three Int32 values.
                if (statsType > 1)
                {
                    bw.Write(combinableHist!.BinCount);
                    bw.Write(combinableHist.HistLevel);
                    bw.Write(combinableHist.IdxOffset);

                    if (isBlockStats)
                    {
                        // The block layout adds the full-bin index before the bins and writes each
                        // count as a UInt16, two bytes per bin.
                        bw.Write(combinableHist.FullBinIdx);

                        int binCount = combinableHist.BinCount;
                        for (int i = 0; i < binCount; i++)
                        {
                            bw.Write(combinableHist.GetCountUShort(i));
                        }
                    }
                    else
                    {
                        int binCount = combinableHist.BinCount;
                        for (int i = 0; i < binCount; i++)
                        {
                            // ImportFrom reads these counts back as UInt64, eight bytes per bin.
                            bw.Write(combinableHist.GetCount(i));
                        }
                    }
                }
            }
        }

        public static BandStats? ImportFrom(BinaryReader br, bool isBlockStats, bool isFloatBlockStats)
        {
            BandStats? stats = null;
            byte statsType = br.ReadByte();
            if (statsType > 0)
            {
                // Must use the same width ExportTo chose for this isBlockStats value, or every
                // later field is read out of place.
                long noDataValCnt = isBlockStats ? br.ReadInt32() : br.ReadInt64();
                double min = br.ReadDouble();
                double max = br.ReadDouble();
                double mean = br.ReadDouble();
                double stdDev = br.ReadDouble();

                stats = new BandStats(true, noDataValCnt, min, max, mean, stdDev, false);

                // Any type above 1 is taken to carry a histogram.
                if (statsType > 1)  // statsType == 3
                {
                    int binCount = br.ReadInt32();
                    int histLevel = br.ReadInt32();
                    int idxOffset = br.ReadInt32();

                    if (isBlockStats)
                    {
                        int fullBinIdx = br.ReadInt32();

                        // Checked before the array is allocated, so a bad count raises an
                        // exception instead of a huge allocation.
                        CheckBinCount(br, binCount, sizeof(UInt16));
                        UInt16[] binArr = new UInt16[binCount];
                        for (int i = 0; i < binCount; i++)
                        {
                            binArr[i] = br.ReadUInt16();
                        }

                        // The histogram is skipped, leaving hist null, in two cases: the array has
                        // one bin and the offset is exactly -65536 or 65536, or float block stats
                        // have min >= max at level 0.
                        var arr = new UShortBinArray(binArr, fullBinIdx);

                        // Don't create a Histogram for single value rasters
                        if (!(arr.BinCount == 1 && (idxOffset == -65536 || idxOffset == 65536)) && !(isFloatBlockStats && min >= max && histLevel == 0))
                        {
                            stats.hist = new DoubleHistogram(new CombinableHistogramSetup(histLevel, idxOffset, arr));
                        }
                    }
                    else
                    {
                        CheckBinCount(br, binCount, sizeof(UInt64));
                        UInt64[] binArr = new UInt64[binCount];
                        for (int i = 0; i < binCount; i++)
                        {
                            binArr[i] = br.ReadUInt64();
                        }

                        var arr = new ULongBinArray(binArr);

                        stats.hist = new DoubleHistogram(new CombinableHistogramSetup(histLevel, idxOffset, arr));
                    }
                }
            }

            return stats;
        }

        /// <summary>
        /// Throws on a negative count. On a seekable stream it also throws when count times bytes
        /// per bin exceeds the bytes left, and the long cast keeps that product from overflowing
        /// int. For example, 40,000 bins of 8 bytes need 320,000 remaining bytes. Non-seekable
        /// streams get only the sign check.
        /// </summary>
        private static void CheckBinCount(BinaryReader br, int binCount, int bytesPerBin)
        {
            if (binCount < 0)
            {
                throw new InvalidDataException("Invalid histogram bin count: " + binCount);
            }

            Stream s = br.BaseStream;
            if (s.CanSeek && (long)binCount * bytesPerBin > s.Length - s.Position)
            {
                throw new EndOfStreamException("Histogram bin count exceeds the remaining data: " + binCount);
            }
        }

        public BandStats(bool noDataValCntIsAccurate, long noDataValCnt, double min, double max, double mean, double stdDev, bool isApprox)
        {
            this.noDataValCntIsAccurate = noDataValCntIsAccurate;
            this.noDataValCnt = noDataValCnt;
            this.min = min;
            this.max = max;
            this.mean = mean;
            this.stdDev = stdDev;
            this.isApprox = isApprox;
        }
    }
}
