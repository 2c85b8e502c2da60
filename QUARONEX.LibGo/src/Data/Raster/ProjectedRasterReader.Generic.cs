/*
 * Provides three pieces of raster plumbing: a small pool of reusable disposable objects, a
 * read-only raster reader that shows a source data raster in another coordinate system, and static
 * helpers for the RaLe raw raster file format. The projected reader converts each target extent or
 * pixel into source coordinates through a backward transform, and uses the forward transform for
 * the opposite direction. It draws per-call copies of the backward transform from the pool and
 * gives them back afterwards. The RaLe helpers write and read a fixed-offset header, size the file
 * for its blocks, and build pyramid level files whose names come from a "<LVL>" placeholder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using ICSharpCode.SharpZipLib.Tar;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Pool of reusable IDisposable instances: Get hands out a pooled instance or a newly created
    /// one, and Return puts it back for later callers. Dispose disposes only the instances that are
    /// in the pool at that moment; an instance that was taken and not returned stays with its
    /// caller.
    /// </summary>
    public class DisposableCache<T> : IDisposable where T : IDisposable
    {
        private readonly Func<T> createFunc;
        private readonly Stack<T> stack = new Stack<T>();

        public DisposableCache(Func<T> createFunc)
        {
            this.createFunc = createFunc;
        }

        public T Get()
        {
            lock (stack)
            {
                // Only the pop is locked. createFunc runs outside the lock, so other threads can
                // get or return instances while a new one is built.
                if (stack.TryPop(out var value))
                    return value;
            }
            return createFunc();
        }

        public void Return(T resource)
        {
            lock (stack)
            {
                // There is no check here, so each instance must be returned once, and only by the
                // caller that got it; an instance returned twice would later be handed to two
                // callers.
                stack.Push(resource);
            }
        }

        public void Dispose()
        {
            lock(stack)
            {
                while (stack.TryPop(out var value))
                    value.Dispose();
            }
        }
    }

    /// <summary>
    /// Read-only reader whose pixels are source raster pixels of TSourcePixelType, resampled into
    /// this raster's grid and turned into TPixelType by a per-band converter. Optional per-band
    /// value adjustments also apply to band statistics.
    /// </summary>
    public sealed class ProjectedRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
        : RasterReaderWriter<TPixelType>, IOtherRasterReaderWriter<TPixelType>
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        /// <summary>
        /// Owning usage of the source raster, released in Dispose; origRaster is the same resource
        /// cast to its generic type.
        /// </summary>
        readonly Usage<DataRaster> origRasterUsage;
        readonly DataRaster<TSourcePixelType, TSourceBandData> origRaster;
        /// <summary>
        /// Pyramid levels of the source, if any; when present they drive HasPyramids, level readers
        /// and dynamic level offsets.
        /// </summary>
        readonly SharedUsage<ManagedRasterLevels>? origLevels;
        /// <summary>
        /// Added to a requested level index in GetRasterReaderForLvl, with the result clamped to
        /// the source's level range.
        /// </summary>
        readonly int levelOffset;
        readonly SharedUsage<ICoordTransform> fwTransformUsage;
        readonly SharedUsage<ICoordTransform> bwTransformUsage;
        /// <summary>
        /// Supplies a separate backward transform instance for each AdviseReadInternal or FillBlock
        /// call, so the shared BwTransform is not used directly while blocks are filled.
        /// </summary>
        readonly DisposableCache<ICoordTransform> bwTransformCache;

        public ICoordTransform FwTransform { 
            get { return fwTransformUsage.Resource; } }
        public ICoordTransform BwTransform { 
            get { return bwTransformUsage.Resource; } }
        public ProjectionQuality TransformQuality { get; }

        ResamplingTypes resampleType;

        public override bool UsesResampleType => true;

        public override ResamplingTypes ResampleType => resampleType;

        /// <summary>
        /// Returns true only when the value actually changes, so callers can tell whether data
        /// already read is out of date.
        /// </summary>
        public override bool SetResampleType(ResamplingTypes resampleType)
        {
            if(this.resampleType != resampleType)
            {
                this.resampleType = resampleType;
                return true;
            }
            return false;
        }

        /// <summary>
        /// There is no native block layout, which matches GetNativeBlockSize reporting -1 for both
        /// sizes.
        /// </summary>
        public override RasterBlockSetup NativeBlockSetup => null;

        public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

        public OtherRasterReaderType OtherRasterReaderType => OtherRasterReaderType.Projected;

        public override bool HasPyramids
        {
            get
            {
                if (origLevels != null)
                    return origLevels.Resource.HasPyramids;
                return base.HasPyramids;
            }
        }

        public override bool OnlyLocalData => origRaster.OnlyLocalData;

        /// <summary>
        /// Indexed by band in FillBlock, so it needs one entry per band.
        /// </summary>
        readonly TConverter[] converter;
        /// <summary>
        /// May be null. When it is set, TryGetBandStats indexes it by band.
        /// </summary>
        readonly IValueAdjustment[] valueAdjustment;
        /// <summary>
        /// Allows InsertTransformed to copy values directly; this is true only when there are no
        /// value adjustments and both pixel types are the same.
        /// </summary>
        readonly bool canCopyValuesSamePixelType;
        readonly PinnedAllocatorMode allocatorMode;

        /// <summary>
        /// Converts each missing target extent to a map extent, projects it back into source
        /// coordinates and advises the source about the matching pixel range. Extents that fail to
        /// project, or that give an empty range, are skipped. With a dynamic level offset nothing
        /// is advised at all.
        /// </summary>
        public override void AdviseReadInternal(
            ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents)
        {
            if (UseDynamicLevelOffset) return;

            var missing = new List<IndexExtent>();
            var bwTransform = bwTransformCache.Get();
            try {
                foreach (var me in missingExtents) { 
                    var extent = info.getExtent(me);
                    if (extent.TryProjectExtent(out extent, bwTransform)) {
                        /// Added the check for reasonable size here, as satellite images projected to the overall mapcanvas would load the nopst detailed level
                        /// only... 
                        var orgPixelRange = origRaster.getRelevantPixelRange(extent);
                        // The cap is 1,048,576 pixels, for example 1024 × 1024. A 1025 × 1024
                        // range exceeds it and is not advised, which keeps a target extent that
                        // covers a large source area from pulling in its full-resolution data.
                        if(!orgPixelRange.isEmpty && orgPixelRange.TotalNumber <= 1_048_576) //2^^20
                            missing.Add(orgPixelRange);
                    }
                    processInfo.ThrowIfCancellationRequested();
                }
            }
            finally
            {
                // Returned in finally, so the transform copy goes back to the pool even when the
                // cancellation check throws.
                bwTransformCache.Return(bwTransform);
            }
            // Called even when every extent was skipped; the source then receives an empty list.
            origRaster.AdviseRead(processInfo, bands, missing);
        }

        public override bool SupportsImageInfo => origRaster.RasterReaderWriter.SupportsImageInfo;
        

        public override void GetNativeBlockSize(out int w, out int h)
        {
            w = -1;
            h = -1;
        }

        /// <summary>
        /// Takes ownership of all offers through Take. The cast of the source raster requires it to
        /// be a DataRaster of exactly TSourcePixelType and TSourceBandData, or an
        /// InvalidCastException is thrown.
        /// </summary>
        internal ProjectedRasterReader(
            RasterInformation info,
            SharedUsageOffer<ICoordTransform> fwTransformOffer, SharedUsageOffer<ICoordTransform> bwTransformOffer,
            ProjectionQuality transformQuality, ResamplingTypes resampleType,
            UsageOffer<DataRaster> origRasterOffer, SharedUsageOffer<ManagedRasterLevels>? origLevels, int levelOffset, bool useDynamicLevelOffset,
            TConverter[] converter, IValueAdjustment[] valueAdjustment)
        {
            this.info = info;

            this.origRasterUsage = origRasterOffer.Take();
            this.origRaster = (DataRaster<TSourcePixelType, TSourceBandData>)origRasterUsage.Resource;
            this.levelOffset = levelOffset;

            this.fwTransformUsage = fwTransformOffer.Take();
            this.bwTransformUsage = bwTransformOffer.Take();

            // The factory reads BwTransform only when the pool is empty, so copies are created on
            // demand, the first time they are needed.
            this.bwTransformCache = new DisposableCache<ICoordTransform>(()=> BwTransform.CreateVersionForOtherThread());

            this.TransformQuality = transformQuality;
            this.resampleType = resampleType;

            this.origInfo = new RasterInformation(origRaster);

            this.editMode = false;
            this.isTempRaster = false;
            this.filePath = origRaster.FilePath;
            this.isSecretFilePath = origRaster.IsSecretFilePath;
            this.isRealRawFile = false;
            this.name = origRaster.Name + "_Projected";

            this.converter = converter;
            this.valueAdjustment = valueAdjustment;

            this.origLevels = origLevels?.Take();
            // A dynamic level offset is only possible with source levels; without them the flag
            // stays false, whatever was requested.
            UseDynamicLevelOffset = useDynamicLevelOffset && this.origLevels != null;

            this.canCopyValuesSamePixelType =
                this.valueAdjustment == null && typeof(TPixelType) == typeof(TSourcePixelType);
        }

        public override int GetMinPyramidLevel()
        {
            return RasterInformation.GetMinPyramidLevel(info.Width, info.Height);
        }

        /// <summary>
        /// With source levels, builds a reader for a pyramid level by pairing that level's grid
        /// with the source level chosen by the offset. Without them the base class handles the
        /// request.
        /// </summary>
        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(
            int newLevelIdx, ResamplingTypes resampleType)
        {
            if (origLevels != null)
            {
                var lvlInfo = RasterInformation.GetLevelRasterInfo(info, newLevelIdx);
                // Clamped to the range 0 to MaxLevel. For example, level 3 with offset 2 and
                // MaxLevel 4 gives 4, and level 1 with offset -3 gives 0.
                var offsetLevelIdx = Math.Max(0, Math.Min(newLevelIdx+levelOffset, origLevels.Resource.MaxLevel));

                var levelRasterOffer = origLevels.Resource.GetLevelRasterOffer(offsetLevelIdx);

                var pool = new SharedResourcePool<ICoordTransform>();
                // The transforms are rebuilt to match the level's extent, size and spatial
                // reference. The local usages are disposed at scope end, after the new reader has
                // taken its own shares.
                using var fwTransformUsage = pool.MakeShared(FwTransform.CreateMatching(lvlInfo.Extent, lvlInfo.Size, lvlInfo.SpatRef));
                using var bwTransformUsage = pool.MakeShared(BwTransform.CreateMatching(lvlInfo.Extent, lvlInfo.Size, lvlInfo.SpatRef));

                // The 0 in the level-offset position is used because the offset was already
                // applied when offsetLevelIdx was chosen.
                var projReader = ProjectedRasterReader.CreateProjectedReader(
                    lvlInfo,
                    fwTransformUsage.OfferShare(), bwTransformUsage.OfferShare(), TransformQuality, resampleType,
                    levelRasterOffer, origLevels.OfferShare(), 0, ValueAdjustments.Create(valueAdjustment), UseDynamicLevelOffset);

                return (IRasterReaderWriter<TPixelType>)projReader;
            }
            else
                return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
        }

        public override void FlushCache()
        {
            //No caches in here
        }

        /// <summary>
        /// Releases the source raster, the pooled backward transform copies, both transforms and
        /// the source levels. Copies still held by a running call are not in the pool, so the
        /// pool's Dispose does not dispose them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                origRasterUsage.Dispose();
                this.bwTransformCache.Dispose();
                fwTransformUsage.Dispose();
                bwTransformUsage.Dispose();
                origLevels?.Dispose();
            }
        }

        /// <summary>
        /// Metadata comes straight from the source raster; projection does not change it.
        /// </summary>
        public override string[] GetMetaDataDomainList()
        {
            return origRaster?.GetMetaDataDomainList();
        }

        public override string[] GetMetaData(string domain)
        {
            return origRaster?.GetMetaData(domain);
        }

        public override string GetMetaDataItem(string name, string domain)
        {
            return origRaster?.GetMetaDataItem(name, domain);
        }

        public override void ClearCachedStats()
        {
            //No caches in here
        }

        /// <summary>
        /// Stats come from the source band and are not passed through the converter. Only a value
        /// adjustment, when present, modifies them.
        /// </summary>
        public override BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            var orgBand = origRaster[band];
            var stats = orgBand.TryGetStats(processInfo, forceStatsComputation, forceHistComputation, statsMode);

            if (valueAdjustment != null)
                stats = valueAdjustment[band].AdjustStats(stats);

            return stats;
        }

        /// <summary>
        /// Map coordinate → source map coordinate through the backward transform → source pixel.
        /// OrigDPixelToMap runs the same path in reverse with the forward transform.
        /// </summary>
        public override DVector2 MapToOrigDPixel(DVector2 mapCoord)
        {
            return origRaster.MapToOrigDPixel(BwTransform.Transform(mapCoord));
        }

        public override DVector2 OrigDPixelToMap(DVector2 pixelCoord)
        {
            return FwTransform.Transform(origRaster.OrigDPixelToMap(pixelCoord));
        }

        public override bool IsDynamicLevelOffsetRelevant => true;
        public override bool UseDynamicLevelOffset { get; set; }

        /// <summary>
        /// Fills the block by projecting it into the source through the backward transform; the
        /// default resampling is bilinear there, as in Band.InsertTransformed.
        /// </summary>
        public void FillBlock(int bandIndex, bool insertNoData, BlockPixels<TPixelType> targetBlock)
        {
            // A pooled copy is used, and given back in finally, so concurrent fills each have
            // their own backward transform.
            var bwTransform = bwTransformCache.Get();
            try
            {
                // The same bandIndex selects both the converter and the source band.
                RasterBlockHelpers.InsertTransformed(info, converter[bandIndex], targetBlock, TransformQuality, bwTransform,
                    resampleType == ResamplingTypes.Default ? ResamplingTypes.Bilinear : resampleType, 0, insertNoData, canCopyValuesSamePixelType, origRaster[bandIndex]);
            }
            finally
            {
                bwTransformCache.Return(bwTransform);
            }
        }

        /// <summary>
        /// Passes this reader as the block source, together with the block setup and initial value.
        /// </summary>
        public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
            => FillBlockFromOther(this, blockSetup, bandIndex, block, initValue, allocatorMode);

        public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
        {
            // The reader is read-only; every write throws.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reads and writes the RaLe layout. The header starts at HEADER_START, the block size is
    /// stored at BLOCKSIZE_START and the pixel data area begins at DATA_START.
    /// </summary>
    public static class RaLeRasterReaderHelpers
    {
        public const long HEADER_START = 0;
        public const long BLOCKSIZE_START = 4352;
        public const long DATA_START = 8192;

        /// <summary>
        /// Field order must match saveRasterInfo. The fixed part is 58 bytes (3 ints, 4 doubles, an
        /// int, a bool, a double and a bool), and with a 4096-byte WKT it ends at 4154, before
        /// BLOCKSIZE_START at 4352.
        /// </summary>
        public static RasterInformation readRasterInfo(
            System.IO.FileStream ds, out int bSizeX, out int bSizeY)
        {
            ds.Seek(HEADER_START, System.IO.SeekOrigin.Begin);
            var reader = new System.IO.BinaryReader(ds);
            var nbands = reader.ReadInt32();
            var xsize = reader.ReadInt32();
            var ysize = reader.ReadInt32();
            var ox = reader.ReadDouble();
            var oy = reader.ReadDouble();
            Vector.DVector2 origin = new Vector.DVector2(ox, oy);
            var cx = reader.ReadDouble();
            var cy = reader.ReadDouble();
            Vector.DVector2 cellsize = new Vector.DVector2(cx, cy);

            var ptype = (RasterPixelType)reader.ReadInt32();
            double? noData;

            var hasNoDat = reader.ReadBoolean();
            // The no-data double is always stored. It is read even when the flag is false, so the
            // stream stays aligned, and is then discarded.
            noData = reader.ReadDouble();
            if(!hasNoDat) noData = null;

            bool hasSpatRef = reader.ReadBoolean();
            QUARONEX.LibGo.CoordinateSystems.ISpatRef? retSpatRef = null;
            if (hasSpatRef)
            {
                const int wktLength = 4096;
                using var wktBuf = BufferHandler.CreateTemp<byte>(wktLength);
                var wktSpan = wktBuf.GetSpan();
                var readOut = reader.ForceRead(wktSpan);
                // The WKT area is a fixed 4096 bytes; a short read throws instead of parsing
                // partial text.
                if (readOut != wktLength) throw new Exception("Could not read SpatRef from RaLe");

                System.Text.ASCIIEncoding asci = new System.Text.ASCIIEncoding();
                string wkt = asci.GetString(wktSpan);
                // The WKT ends at the first zero byte. If none of the 4096 bytes is zero, no
                // spatial reference is created.
                int firstZero = wkt.IndexOf('\0');
                if(firstZero >= 0)
                {
                    wkt = wkt.Substring(0, firstZero);
                    retSpatRef = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromWkt(wkt, true);
                }
            }

            // The block size is found by seeking to its fixed offset, not by continuing from the
            // end of the WKT.
            ds.Seek(BLOCKSIZE_START, System.IO.SeekOrigin.Begin);
            bSizeX = reader.ReadInt32();
            bSizeY = reader.ReadInt32();
            // Zero or negative stored block sizes fall back to 256.
            if (bSizeX <= 0) bSizeX = 256;
            if (bSizeY <= 0) bSizeY = 256;

            return new RasterInformation(
                xsize, ysize, ptype, noData,
                nbands, origin, cellsize, retSpatRef);
        }

        /// <summary>
        /// Writes the header in the order readRasterInfo expects. The WKT is written as raw ASCII
        /// without padding; in files from createDataset, SetLength runs first, so the bytes after
        /// the WKT are zero and the reader's cut at the first zero finds its end.
        /// </summary>
        public static void saveRasterInfo(
            RasterInformation info, System.IO.FileStream ds, int blockSizeX, int blockSizeY)
        {
            ds.Seek(HEADER_START, System.IO.SeekOrigin.Begin);
            var writer = new System.IO.BinaryWriter(ds);
            writer.Write(info.BandCount);
            writer.Write(info.Width);
            writer.Write(info.Height);

            writer.Write(info.Origin.X);
            writer.Write(info.Origin.Y);
            writer.Write(info.CellSize.X);
            writer.Write(info.CellSize.Y);
            writer.Write((int)info.PixelType);

            writer.Write(info.HasNoDataVal);
            var noDat = info.DoubleNoDataValue;
            writer.Write(noDat);

            var hasSpatRef = info.SpatRef != null;
            writer.Write(hasSpatRef);
            if (hasSpatRef)
            {
                System.Text.ASCIIEncoding asci = new System.Text.ASCIIEncoding();
                var wkt = info.SpatRef!.GetSpatRefWkt();
                if (wkt == null) wkt = string.Empty;
                writer.Write(asci.GetBytes(wkt));
            }

            ds.Seek(BLOCKSIZE_START, System.IO.SeekOrigin.Begin);
            writer.Write(blockSizeX);
            writer.Write(blockSizeY);
        }

        internal static System.IO.FileStream createDataset(string tmpFile, RasterInformation info, int blockSizeX, int blockSizeY)
        {
            //Ensure folder exists
            var folder = System.IO.Path.GetDirectoryName(tmpFile);
            if (!System.IO.Directory.Exists(folder))
                System.IO.Directory.CreateDirectory(folder);

            // The buffer size is one block of a single band. For example, 256 × 256 blocks with 12
            // bytes per pixel across 3 bands give 256 × 256 × 4 = 262,144 bytes.
            var ds = new System.IO.FileStream(tmpFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None,
                blockSizeX * blockSizeY * info.BytesPerPixel / info.BandCount,
                System.IO.FileOptions.RandomAccess | System.IO.FileOptions.Asynchronous);

            // Partial blocks are counted as whole blocks. A 1000 × 600 raster with 256 × 256
            // blocks needs 4 × 3 = 12 blocks.
            var nBlocksX = MiscHelpers.DivRoundUp(info.Width, blockSizeX);
            var nBlocksY = MiscHelpers.DivRoundUp(info.Height, blockSizeY);
            long totalBlocks = nBlocksX * nBlocksY;
            // With 4 bytes per pixel, that example gives 8192 + 12 × 4 × 65,536 = 3,153,920 bytes.
            // Every block slot is reserved up front.
            ds.SetLength(DATA_START + totalBlocks * info.BytesPerPixel * blockSizeX * blockSizeY);

            saveRasterInfo(info, ds, blockSizeX, blockSizeY);

            // The caller owns the returned stream and must dispose it.
            return ds; //No Dispose
        }

        public static string getPyramidFilePath(string fullFile, int lvl)
        {
            return getPyramidFilePath(fullFile, lvl.ToString());
        }

        public static string getPyramidFileScheme(string fullFile)
        {
            return getPyramidFilePath(fullFile, "<LVL>");
        }

        /// <summary>
        /// The level folder sits beside the raster and is named after the file without its
        /// extension plus "_Levels".
        /// </summary>
        public static string getPyramidFolderPath(string fullFile)
        {
            var folder = QUARONEX.LibGo.Helpers.FileHelpers.FolderNameWithFinalBSlash(System.IO.Path.GetDirectoryName(fullFile));
            return folder + System.IO.Path.GetFileNameWithoutExtension(fullFile) + "_Levels";
        }

        /// <summary>
        /// A level file is named after the raster without its extension, followed by ".LVL", the
        /// level text and ".RaLe", inside the level folder. getPyramidFileScheme passes
        /// "&lt;LVL&gt;" as the level text, which is the placeholder CreatePyramidLevels requires.
        /// </summary>
        static string getPyramidFilePath(string fullFile, string lvl)
        {
            var folder = QUARONEX.LibGo.Helpers.FileHelpers.FolderNameWithFinalBSlash(getPyramidFolderPath(fullFile));
            return folder + System.IO.Path.GetFileNameWithoutExtension(fullFile) + ".LVL" + lvl + ".RaLe";
        }

        public static IRasterReaderWriter CreateReader(
            string fileName, RasterInformation info)
        {
            // Generics.Call invokes the generic overload with the CLR type that
            // RasterInformation.GetPixelType returns for the raster's pixel type.
            return (IRasterReaderWriter)QUARONEX.LibGo.Helpers.Generics.Call(CreateReader<QUARONEX.LibGo.Helpers.NumericConverters.DummyNumber>, fileName, info, RasterInformation.GetPixelType(info.PixelType));
        }

        public static RaLeRasterReaderWriter<TPixelType> CreateReader<TPixelType>(
            string fileName, RasterInformation info)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        {
            var blockSize = Blocks.GetSize(info.PixelType);
            // With no file name, the reader is built from info and the block size alone, without a
            // file stream.
            if(fileName == null)
            {
                var ret = new RaLeRasterReaderWriter<TPixelType>(info, blockSize.X, blockSize.Y);
                return ret;
            }

            var ds = createDataset(fileName, info, blockSize.X, blockSize.Y);
            // Otherwise a newly sized file with a written header backs the reader, which is opened
            // for editing.
            var ret_ = new RaLeRasterReaderWriter<TPixelType>(true, ds, false);
            return ret_;
        }

        public static RaLeRasterReaderWriter<TPixelType> CreateReaderFromStream<TPixelType>(
            bool edit, System.IO.FileStream ds)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        {
            var ret_ = new RaLeRasterReaderWriter<TPixelType>(edit, ds, true);
            return ret_;
        }

        /// <summary>
        /// Editing opens the file for read/write with no sharing; reading allows other readers.
        /// </summary>
        public static IRasterReaderWriter openReaderFromFile(
            string fileName, bool edit)
        {
            System.IO.FileAccess access;
            System.IO.FileShare share;
            if (edit)
            {
                access = System.IO.FileAccess.ReadWrite;
                share = System.IO.FileShare.None;
            }
            else
            {
                access = System.IO.FileAccess.Read;
                share = System.IO.FileShare.Read;
            }

            var ds = new System.IO.FileStream(fileName, System.IO.FileMode.Open, access, share);

            int blockSizeX, blockSizeY;
            // The file is first opened only to read the header and block size, which are needed to
            // choose the buffer size for the second open.
            var info = readRasterInfo(ds, out blockSizeX, out blockSizeY);
            ds.Close();
            ds.Dispose();

            ds = new System.IO.FileStream(fileName, System.IO.FileMode.Open, access, share, 
                blockSizeX * blockSizeY * info.BytesPerPixel / info.BandCount,
                System.IO.FileOptions.RandomAccess | System.IO.FileOptions.Asynchronous);


            return (IRasterReaderWriter)QUARONEX.LibGo.Helpers.Generics.Call(
                CreateReaderFromStream<QUARONEX.LibGo.Helpers.NumericConverters.DummyNumber>,
                edit, ds, RasterInformation.GetPixelType(info.PixelType));
        }

        /// <summary>
        /// Copies a raster into a new RaLe file under a free name in the folder and returns that
        /// path. Average pyramid levels are added if requested; the progress bar is shown only in
        /// that case.
        /// </summary>
        public static string convertToRaLe(
            ProcessInfo processInfo,
            DataRaster full, string folder, bool createPLevels, 
            ThreadSafeCacheManager? manager = null, BandDataMode? bandDataMode = default)
        {
            QUARONEX.LibGo.Helpers.IProgressBar? inPbc = null;
            if (createPLevels)
                inPbc = processInfo.Pbc?.Create("Converting Raster to RaLe", QUARONEX.LibGo.Helpers.ProgressStyle.Marquee);

            try
            {
                var newName = FileHelpers.getFreeFilePath(folder, System.IO.Path.GetFileNameWithoutExtension(full.Name), ".RaLe", false);
                var copiedData = RasterCreator.CreateCopy(processInfo, full, full.PixelType, newName, RasterCreationOptions.Optimal, true, true, manager, bandDataMode);
                if (createPLevels)
                {
                    createPyramidLevels(processInfo, copiedData, PyramidResampleType.AVERAGE, manager, bandDataMode);
                }

                // The copy is disposed before returning, so the caller gets only the path and
                // reopens the file as needed.
                copiedData.Dispose();
                return newName;
            }
            finally
            {
                if (inPbc != null)
                    inPbc.Dispose();
            }
        }

        /// <summary>
        /// The raster must be a real raw file, because the level file names come from its path. The
        /// created levels are disposed at once, leaving only the files.
        /// </summary>
        public static void createPyramidLevels(
            ProcessInfo processInfo,
            DataRaster full, PyramidResampleType type, 
            ThreadSafeCacheManager? manager = null, BandDataMode? bandDataMode = default)
        {
            var fullFile = full.FilePath;
            if (!full.IsRealRawFile) throw new Exception("Can only create pyramid levels for a real raw file dataraster");
            var fileName = getPyramidFileScheme(fullFile);
            var newRasters = CreatePyramidLevels(processInfo, full, type, fileName, manager, bandDataMode);
            foreach (var raster in newRasters) raster.Dispose();
        }

        public static List<DataRaster> CreatePyramidLevels(
            ProcessInfo processInfo,
            DataRaster full, PyramidResampleType type, string fileName, 
            ThreadSafeCacheManager? manager = null, BandDataMode? bandDataMode = default)
        {
            // Every level name is made by replacing the placeholder with the level number, so it
            // must be present.
            if (!fileName.Contains("<LVL>")) throw new Exception("Target fileName does not contain placeholder <LVL>");


            using IProgressBar? pbc = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Pyramid, QUARONEX.LibGo.Helpers.ProgressStyle.Continuous);

            // For AVERAGE, each level is created through CreateRaster and resType is not used.
            // Otherwise band 0 having unique value colors forces nearest neighbor, NEAREST also
            // gives nearest neighbor, and any other type gives bilinear.
            var resType = ResamplingTypes.Automatic;
            if (type != PyramidResampleType.AVERAGE)
            {
                if (full.HasUniqueValueColors(0)) resType = ResamplingTypes.NearestNeighbor;
                else if (type == PyramidResampleType.NEAREST) resType = ResamplingTypes.NearestNeighbor;
                else resType = ResamplingTypes.Bilinear;
            }

            string newName;

            var newRasters = new List<DataRaster>();

            var maxBlock = Blocks.GetSize(full.PixelType);
            // The level count depends on the raster size and the block size for its pixel type.
            int max = RasterInformation.GetMaxPyramidLevel(full.Width, full.Height, maxBlock.X, maxBlock.Y);
            DataRaster neu = full;
            for (int lvl = 1; lvl <= max; lvl++)
            {
                var lvlInfo = RasterInformation.GetLevelRasterInfo(full, lvl);
                newName = fileName.Replace("<LVL>", lvl.ToString());
                if (type == PyramidResampleType.AVERAGE)
                    neu = RasterCreator.CreateRaster(newName, lvlInfo, RasterCreationOptions.Optimal, manager, bandDataMode);
                else
                    neu = RasterCreator.CreateResampledVersion(
                        processInfo,
                        neu, null, lvlInfo.Origin, lvlInfo.CellSize, lvlInfo.Width, lvlInfo.Height, resType, 0, lvlInfo.PixelType,
                        newName, RasterCreationOptions.Optimal, true, true, manager, bandDataMode);

                // On cancellation, the current level is discarded and its files are deleted, and
                // the loop stops. Levels finished earlier are kept and returned.
                if (processInfo.Canceled)
                {
                    neu.Discard();
                    FileHelpers.DeleteRasterFiles(newName);
                    break;
                }

                newRasters.Add(neu);
                // Progress is the share of levels done; for example, level 2 of 5 reports 0.4.
                pbc?.SetProgress((double)lvl / max);
            }

            return newRasters;
        }
    }
}
