/*
 * Builds read-only rasters whose pixels are computed on demand by a raster calculator, which is
 * either loaded from a file or offered as a shared resource. The static class loads the
 * calculator, derives flags from its function inputs and picks the pixel type, then constructs the
 * generic reader. That reader holds one share of the calculator. Each block read evaluates every
 * calculator function per pixel and spreads their outputs across bands. Other levels are new
 * readers on further shares of the same calculator, and exact stats for large rasters are
 * approximated from a coarser level.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster
{
    public static class CalculatorRasterReader
    {
        public static IRasterReaderWriter OpenFromFilePath(string filePath, IAskToCreatePyramid? askToCreatePyramid)
        {
            var calculatorCreator = RasterCalculatorCreator.LoadFromFilePath(filePath, out var name);
            var pool = new SharedResourcePool<RasterCalculator>();
            // The local usage is disposed when the method returns, after the reader has taken its
            // own share from the offer.
            using var calculatorUsage = pool.MakeShared(calculatorCreator.CreateRasterCalculator(askToCreatePyramid));
            return CreateCalculatedReader(calculatorUsage.OfferShare(), filePath, name);
        }

        public static IRasterReaderWriter CreateCalculatedReader(SharedUsageOffer<RasterCalculator> calculatorOffer, string filePath, string name)
        {
            // Generics.Call receives the byte instance of the helper together with the pixel type
            // named in the calculator's raster info, and the result is cast back to
            // IRasterReaderWriter.
            return (IRasterReaderWriter)Generics.Call<SharedUsageOffer<RasterCalculator>, string, string, IRasterReaderWriter>(createCalculatedReaderGenHelper<byte>, calculatorOffer, filePath, name, RasterInformation.GetPixelType(calculatorOffer.Resource.RasterInfo.PixelType));
        }

        private static IRasterReaderWriter createCalculatedReaderGenHelper<TPixelType>(SharedUsageOffer<RasterCalculator> calculatorOffer, string filePath, string name) where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        {
            bool onlyLocalData = true;
            bool hasPyramids = true;
            bool isSecretFilePath = false;
            // The local-only and pyramid flags hold only if every input of every function has
            // them, while one secret path among the inputs marks the whole reader; with no inputs
            // the defaults true, true and false stand.
            foreach (RasterCalculatorFunctionCreator rcf in calculatorOffer.Resource.FunctionCreators)
            {
                foreach (var inp in rcf.Inputs)
                {
                    onlyLocalData &= inp.OnlyLocalData;
                    hasPyramids &= inp.HasPyramids;
                    isSecretFilePath |= inp.IsSecretFilePath;
                }
            }
            // Readers built here always start at level 0.
            return new CalculatorRasterReader<TPixelType>(calculatorOffer, 0, filePath, name, onlyLocalData, hasPyramids, isSecretFilePath);
        }
    }

    public sealed class CalculatorRasterReader<TPixelType> : RasterReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        private readonly PinnedAllocatorMode allocatorMode;

        private readonly SharedUsage<RasterCalculator> calculatorUsage;
        private readonly int level;

        private readonly bool onlyLocalData;
        private readonly bool hasPyramids;

        /// <summary>
        /// Per-band statistics from a coarser level, built once for all bands under statsLockObject
        /// and reused by later calls.
        /// </summary>
        private BandStats[]? approxStats;

        public override RasterReaderType ReaderType
        {
            get
            {
                return RasterReaderType.DataRasterReader;
            }
        }

        public override bool OnlyLocalData
        {
            get
            {
                return onlyLocalData;
            }
        }

        public override RasterBlockSetup NativeBlockSetup { get; }

        public override bool HasPyramids 
        {
            get
            {
                return hasPyramids;
            }
        }

        private readonly object statsLockObject = new object();
        public CalculatorRasterReader(SharedUsageOffer<RasterCalculator> calculatorOffer, int level, string filePath, string name, bool onlyLocalData, bool hasPyramids, bool isSecretFilePath)
        {
            calculatorUsage = calculatorOffer.Take();
            this.level = level;
            // Level 0 uses the calculator's info as it is; other levels derive their info from it.
            if(this.level == 0)
                info = calculatorUsage.Resource.RasterInfo;
            else
                info = RasterInformation.GetLevelRasterInfo(calculatorUsage.Resource.RasterInfo, this.level);
            origInfo = info;
            editMode = false;
            isTempRaster = false;
            this.onlyLocalData = onlyLocalData;
            this.hasPyramids = hasPyramids;
            this.filePath = filePath;
            this.isSecretFilePath = isSecretFilePath;
            isRealRawFile = false;
            this.name = name;
            // Identity band map, so all bands are read together into one combined block whose size
            // depends only on the pixel type.
            var bandMap = new BandIndexPair[info.BandCount];
            for (int i = 0; i < bandMap.Length; i++)
                bandMap[i] = new BandIndexPair(i, i);
            NativeBlockSetup = new RasterBlockSetup(Blocks.GetSize(info.PixelType), false, true, bandMap.Length, ImmutableArray.Create(bandMap));
        }

        public override void GetNativeBlockSize(out int w, out int h)
        {
            // Reports -1 for width and height; the block size used for reads comes from
            // NativeBlockSetup.
            w = -1;
            h = -1;
        }

        public override void FlushCache()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                calculatorUsage.Dispose();
            }
        }

        public override void ClearCachedStats()
        {
        }

        public override BandStats? TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            // Only exact stats on level 0 without a forced histogram are served; every other
            // request returns null.
            if (level != 0 || statsMode != GetStatsMode.Exact || forceHistComputation)
                return null;
            var size = info.Size;
            int levelOffset = 0;
            // Halves the size, rounding up, until it has at most 4000×4000 pixels; e.g.
            // 10000×10000 goes to 5000×5000 and then 2500×2500, giving levelOffset 2.
            while ((long)size.X * size.Y > 4000L * 4000L)
            {
                levelOffset++;
                size = MiscHelpers.DivRoundUp(size, new Index2(2, 2));
            }
            // A raster already within the limit gets null here.
            if (levelOffset > 0)
            {
                lock (statsLockObject)
                {
                    if (approxStats == null)
                    {
                        // A temporary reader on a further share of the calculator, at the coarser
                        // level, supplies the pixels for all bands at once.
                        var rw = new CalculatorRasterReader<TPixelType>(calculatorUsage.OfferShare(), levelOffset, filePath, name + "_lvl" + levelOffset.ToString(), onlyLocalData, hasPyramids, isSecretFilePath);
                        using var raster = rw.GetRaster<SimpleBandData<TPixelType>>(true);
                        approxStats = new BandStats[info.BandCount];
                        for (int i = 0; i < approxStats.Length; i++)
                        {
                            var stats = raster[i].ComputeStats(processInfo, statsMode)!;
                            approxStats[i] = stats;
                        }
                    }
                    // The requested band is taken from the cache under the same lock.
                    var res = approxStats[band];
                    return res;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Runs the calculator's functions for each pixel of the block on this reader's level; the
        /// outputs of the functions, in order, are the bands, and a NaN output leaves initValue.
        /// </summary>
        public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
        {
            InitBlock(blockSetup, block, false, initValue, allocatorMode);
            // Pixel start of the block, e.g. block (2, 1) with 256×256 blocks starts at (512,
            // 256).
            var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
            var bandPixels = new BlockPixels<TPixelType>[info.BandCount];
            // With combined channels each listed band writes into its own data index of the block;
            // otherwise only the requested band gets a writer, at index 0, and bands without a
            // writer stay null.
            if (blockSetup.CombinedChannelIndices.IsNotDefault())
            {
                foreach (var chancom in blockSetup.CombinedChannelIndices)
                    bandPixels[chancom.BandIndex] = new BlockPixels<TPixelType>(block, chancom.DataIndex, start, info, noDataInfo);
            }
            else
                bandPixels[bandIndex] = new BlockPixels<TPixelType>(block, 0, start, info, noDataInfo);
            // The first non-null writer gives the pixel extent, whose End is inclusive, as the
            // loops show.
            var extent = bandPixels.First(p => p != null).GetIndexExtent();

            // Functions are created per block on a PixelIndex for this level; the loops move that
            // shared index to each pixel before the functions compute.
            using var functions = new RasterCalculatorFunctions(new PixelIndex(info, ProcessInfo.NoDialog, level), calculatorUsage.Resource.FunctionCreators);
            PixelIndex pixelIndex = functions.PixelIndex;
            for (int y = extent.Start.Y; y <= extent.End.Y; y++)
            {
                pixelIndex.Y = y;
                for (int x = extent.Start.X; x <= extent.End.X; x++)
                {
                    pixelIndex.X = x;
                    // b runs over all outputs of all functions in order, so functions with 2 and 1
                    // outputs fill bands 0–1 and 2; outputs for bands with no writer are skipped.
                    int b = 0;
                    foreach (RasterCalculatorFunction function in functions.Functions)
                    {
                        function.Compute();
                        double[] output = function._output;
                        for (int i = 0; i < output.Length; i++, b++)
                        {
                            if (bandPixels[b] != null && !double.IsNaN(output[i]))
                                bandPixels[b].SetValueUnsafe(x, y, Generic.FromDouble<TPixelType>(output[i]));
                        }
                    }
                }
            }
        }

        public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
        {
            // Calculated rasters are read-only; any write throws.
            throw new NotSupportedException();
        }

        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
        {
            // Always builds a new calculator reader for the level, named with a suffix, e.g. level
            // 2 of "calc" becomes "calc_lvl2"; the resampling type is not used.
            return new CalculatorRasterReader<TPixelType>(calculatorUsage.OfferShare(),  newLevelIdx, filePath, name + "_lvl" + newLevelIdx.ToString(), onlyLocalData, hasPyramids, isSecretFilePath);
        }

        public override string[]? GetMetaDataDomainList()
        {
            // EXPRESSIONS always comes first, followed by any domains from the base class.
            string[] expDomains = new string[] { "EXPRESSIONS" };
            var omd = base.GetMetaDataDomainList();
            if (omd != null && omd.Length > 0)
            {
                expDomains = expDomains.Concat(omd).ToArray();
            }
            return expDomains;
        }

        public override string[]? GetMetaData(string domain)
        {
            // Matched case-insensitively; expressions are reloaded from filePath rather than taken
            // from the held calculator, and are numbered from 1, as in EXPRESSION1=...
            if ("EXPRESSIONS".Equals(domain, StringComparison.InvariantCultureIgnoreCase))
            {
                var rc = RasterCalculatorCreator.LoadFromFilePath(filePath, out _);
                return Enumerable.Range(0, rc.Expressions.Count).Select(p => "EXPRESSION" + (p+1).ToString() + "=" + rc.Expressions[p].Expression).ToArray();
            }
            return base.GetMetaData(domain);
        }
    }
}
