/*
 * Builds a tiled, pyramided raster in binary storage. For each level from 0 to maxLevel it creates
 * a render, cuts that level's output into tiles, renders each tile into a pinned ARGB buffer,
 * encodes it and writes it as one block. Level 0 creates the stored raster object, and each later
 * level is added to it as a pyramid level, so the levels must run in order. Byte statistics are
 * gathered per band only while level 0 renders, and are then stored on every level.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Raster;

public static class BinStorageTileImageRasterCreator
{
    public static void Create(ProcessInfo processInfo, Func<int, BaseRasterRender> createRasterRenderFunc, int maxLevel,
        Extent? fileExtent, RpcParameters? rpcParameters, SharedUsageOffer<BinaryStorage> storageOffer, string name,
        CompressionType headerCompression, ImageTileEncoder encoder, int tileSizeX = 256, int tileSizeY = 256)
    {
        using var pb = processInfo.Pbc?.Create(string.Format(ResLibGoDataStrings.Writing__0_, name),
            ProgressStyle.ProgressBar);
        // The storage is taken from the offer for the whole run and released when Create returns,
        // including on cancellation.
        using var binStorage = storageOffer.Take();

        RasterStoredObject? so = null;
        int bandCount = encoder.ResultingBandCount;
        // Byte offsets inside one pixel laid out B, G, R, A: band 0 reads offset 2 (red), band 1
        // offset 1 (green), band 2 offset 0 (blue) and band 3 offset 3 (alpha).
        int[] indices = [2, 1, 0, 3];
        StatsComputer[]? stats = null;
        double increment = 0;
        for (int level = 0; level <= maxLevel; ++level)
        {
            using var render = createRasterRenderFunc(level);
            // Without a file extent the whole rendered raster is tiled; otherwise only the index
            // window covering fileExtent is tiled, and its Start later shifts every tile.
            var indexExtent = render.GetRenderedRasterInfo().getFullIndexExtent();
            if (fileExtent is not null)
                indexExtent = render.GetRenderedRasterInfo().getIndexExtent(fileExtent.Value);
            var tempInfo = render.GetRenderedRasterInfo();
            // Each level gets its own size, its origin (the minimum of the window's extent) and
            // its cell size, with the encoder's band count; RPC parameters go only on level 0.
            var rasterInfoLevel = new RasterInformation(indexExtent.Width, indexExtent.Height, tempInfo.PixelType,
                tempInfo.NullableNoDataValue, encoder.ResultingBandCount,
                tempInfo.getExtent(indexExtent).Min, tempInfo.CellSize, null, level == 0 ? rpcParameters : null,
                tempInfo.SpatRef);


            RasterLevelStoredObject rasterLevelStoredObject;
            if (level == 0)
            {
                // Level 0 has to run first because it creates so, which every later level extends
                // through AddPyramidLevel.
                so = new RasterStoredObject(binStorage.Resource, name, rasterInfoLevel, headerCompression,
                    encoder.DataCompression, encoder.Format, null,
                    encoder.Quality, tileSizeX, tileSizeY);
                rasterLevelStoredObject = so.Levels[0];
                // The 1.33 factor spreads progress over the extra levels: 100 base blocks give
                // about 0.0075 per tile, so roughly 133 tiles in all reach 1.
                increment = 1.0 / (rasterLevelStoredObject.BlockCountX * rasterLevelStoredObject.BlockCountY * 1.33); // isn't exact, because blocks on the side are smaller
            }
            else
            {
                rasterLevelStoredObject = so.AddPyramidLevel(rasterInfoLevel);
            }

            int maxThreads = ApplicationInfo.WorkerThreadCount;
            bool createBandStats = level == 0;
            if (createBandStats)
            {
                stats = new StatsComputer[bandCount];
                for (int i = 0; i < stats.Length; i++) stats[i] = new StatsComputer();
            }

            var lastWidth = rasterLevelStoredObject.BlockSizeX;
            var lastHeight = rasterLevelStoredObject.BlockSizeY;
            var tempBitmap = new ARGB[lastWidth * lastHeight];

            var blockStorageSizeInBytes = rasterLevelStoredObject.BlockSizeX *
                                          rasterLevelStoredObject.BlockSizeY *
                                          rasterLevelStoredObject.Info.BandCount;
            var writer = rasterLevelStoredObject.Bands[0]; // only RGBA to be written
            for (int by = 0; by < rasterLevelStoredObject.BlockCountY; ++by)
            {
                for (int bx = 0; bx < rasterLevelStoredObject.BlockCountX; ++bx)
                {
                    // Tile bounds in level-local indices: with width 600 and block size 256, bx 2
                    // spans 512 to 767 and is clamped to 512 to 599, a width of 88.
                    var tilePartExtent = new IndexExtent(
                        bx * rasterLevelStoredObject.BlockSizeX,
                        by * rasterLevelStoredObject.BlockSizeY,
                        (bx + 1) * rasterLevelStoredObject.BlockSizeX - 1,
                        (by + 1) * rasterLevelStoredObject.BlockSizeY - 1);
                    rasterInfoLevel.ClampIndexExtent(ref tilePartExtent);

                    // Shifts the tile into the render's index space, which starts at the file
                    // extent window.
                    tilePartExtent.Offset(indexExtent.Start.X, indexExtent.Start.Y);

                    // because of possible partly filled blocks at the edges, better refill block storage with each full block
                    if (lastWidth != tilePartExtent.Width || lastHeight != tilePartExtent.Height)
                    {
                        lastWidth = tilePartExtent.Width;
                        lastHeight = tilePartExtent.Height;
                        var newsize = lastWidth * lastHeight;
                        // The buffer only grows; smaller edge tiles use its first lastWidth *
                        // lastHeight elements, because the span uses lastWidth as its row stride.
                        if (newsize > tempBitmap.Length)
                            tempBitmap = new ARGB[newsize];
                    }

                    unsafe
                    {
                        fixed (ARGB* ptrToBuffer = tempBitmap)
                        {
                            var span = new PinnedSpan.PinnedSpan2D<ARGB>(ptrToBuffer, new(lastWidth, lastHeight),
                                new(1, lastWidth));

                            render.Render(span, tilePartExtent, maxThreads, out var hasTransparentPixels);
                            if (createBandStats)
                            {
                                byte* ptrB = (byte*)ptrToBuffer;
                                int widthBytes = lastWidth * sizeof(ARGB); // ARGB = 4 bytes
                                int byteColumns = lastWidth * 4; // B + G + R + A per pixel
                                // Each row starts widthBytes into the buffer, and each band walks
                                // that row in steps of 4 from its offset in indices, so every
                                // pixel adds one byte to each band.
                                for (int row = lastHeight, count0 = 0; count0 < row; ++count0)
                                {
                                    for (int i = 0; i < bandCount; ++i)
                                    {
                                        var statsComputer = stats[i];
                                        byte* ptr = ptrB + count0 * widthBytes + indices[i];
                                        for (int bc = 0; bc < byteColumns; bc += 4)
                                        {
                                            statsComputer.Add(ptr[bc]);
                                        }
                                    }
                                }
                            }

                            using var imgData = encoder.Encode(ptrToBuffer, lastWidth, lastHeight, hasTransparentPixels);

                            // Blocks are numbered row by row: with BlockCountX 4, bx 1 and by 2
                            // give block 9.
                            var blockId = bx + by * rasterLevelStoredObject.BlockCountX;
                            writer.Write(blockId, imgData.Span, blockStorageSizeInBytes, so.DataCompression);

                            pb?.IncrementProgress(increment);
                            processInfo.ThrowIfCancellationRequested();
                        }
                    }
                }
            }

            var rasterLevelStoredObj = rasterLevelStoredObject;

            // The stats from level 0 are stored again for every later level.
            for (int i = 0; i < bandCount; ++i)
            {
                var statsComputer = stats![i];
                ulong nodataCount = 0;
                // The no-data value's bin is moved into nodataCount: with no-data 0 and 500 zero
                // bytes, nodataCount becomes 500 and hist[0] becomes 0.
                if (rasterInfoLevel.HasNoDataVal)
                {
                    var dNoDataVal = rasterInfoLevel.DoubleNoDataValue;
                    var noDataVal = (byte)dNoDataVal;
                    nodataCount = statsComputer.hist[noDataVal];
                    statsComputer.hist[noDataVal] = 0;
                }

                // pixelCount counts only the values left in the histogram, so the divisor leaves
                // out the no-data bytes.
                ulong pixelCount = 0;
                foreach (var v in statsComputer.hist)
                    pixelCount += v;

                // With pixelCount being zero, for example when every pixel is no-data, the result is NaN
                // or infinity.
                var dAvg = statsComputer.sum / pixelCount;
                // Standard deviation comes from the sums as sqrt(E[x²] - mean²): the values 2 and
                // 4 give mean 3, E[x²] 10 and a deviation of 1.
                var dStdDev =
                    MiscHelpers.SqrtSafe(statsComputer.sumSquared / pixelCount - dAvg * dAvg);
                var gdalBandStats = new BandStats(true, (long)nodataCount, statsComputer.min,
                    statsComputer.max,
                    dAvg, dStdDev, false);
                gdalBandStats.hist = new ByteHistogram(new CombinableHistogramSetup(0, 0, new ULongBinArray(statsComputer.hist)));
                rasterLevelStoredObj.BandStats[i] = gdalBandStats;
            }
        }
    }

    /// <summary>
    /// Running byte statistics for one band. min starts at 255 and max at 0, so the first value
    /// sets both; hist has one bin for each byte value, so Add needs no range check.
    /// </summary>
    internal class StatsComputer
    {
        internal byte min = 255;
        internal byte max;
        internal readonly ulong[] hist = new ulong[256];
        internal double sum;
        internal double sumSquared;

        public void Add(byte val)
        {
            if (val < min)
                min = val;
            if (val > max)
                max = val;
            double dval = val;
            sum += dval;
            sumSquared += dval * dval;
            ++hist[val];
        }
    }
}
