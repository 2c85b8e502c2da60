/*
 * Abstract base for typed raster readers and writers. Subclasses supply block input and output,
 * stats and block layout. This class routes block reads, block writes and read-ahead through a
 * shared error policy that may let failures pass. It keeps the raster information and its no-data
 * descriptor in step and handles spatial reference overrides, optional pyramid creation and
 * sidecar ".info.xml" and ".bstats.bin" files, which are used only when their write time is not
 * earlier than the raster file's. GetRaster builds a DataRaster over this reader, with the band
 * data type chosen at runtime.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.IO;

namespace QUARONEX.LibGo.Data.Raster {


    /// <summary>
    /// TPixelType must be unmanaged so InitBlock can take sizeof(TPixelType) and allocate pinned
    /// memory for it, and a binary number so pixel values can be compared and set generically.
    /// </summary>
    public abstract class RasterReaderWriter<TPixelType> : IRasterReaderWriter<TPixelType>
            where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
    {

        public abstract RasterReaderType ReaderType { get; }

        public abstract void FlushCache();
        protected abstract void Dispose(bool disposing);
        public abstract void ClearCachedStats();
        public abstract BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode);
        public abstract void GetNativeBlockSize(out int w, out int h);
        public abstract RasterBlockSetup NativeBlockSetup { get; }
        /// <summary>
        /// Called by ReadBlock and WriteBlock below, which add the error policy; callers outside a
        /// subclass should use those wrappers.
        /// </summary>
        public abstract void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue);
        public abstract void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block);

        /// <summary>
        /// Reads through ReadBlockInternal; an error the shared policy lets pass leaves the block
        /// filled with initValue.
        /// </summary>
        public void ReadBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
        {
            try
            {
                // Cancellation is rethrown first so the error policy never swallows a user abort.
                ReadBlockInternal(blockSetup, bandIndex, block, initValue);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                // The false flag marks this as a read failure for the policy; if the policy
                // refuses, the original exception is rethrown unchanged.
                if (!RasterReadingWriting.ContinueOnReadWriteError(this, block.BlockIndex.X, block.BlockIndex.Y, false, ex))
                    throw;
                // A block that already has memory keeps whatever the failed read left in it; only
                // a block whose allocation never happened gets a fresh buffer, so callers always
                // receive allocated data.
                if (block.pinnedData.Pointer == IntPtr.Zero)
                    InitBlock(blockSetup, block, false, initValue, PinnedAllocatorMode.Default);
            }
        }

        public void WriteBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
        {
            try
            {
                WriteBlockInternal(blockSetup, bandIndex, block);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                // The true flag marks a write failure; nothing is allocated or restored here, so a
                // tolerated write error simply leaves that block unwritten.
                if (!RasterReadingWriting.ContinueOnReadWriteError(this, block.BlockIndex.X, block.BlockIndex.Y, true, ex))
                    throw;
            }
        }

        /// <summary>
        /// ReadBlockInternal of the readers that fill blocks from another raster
        /// (IOtherRasterReaderWriter): the block is allocated with initValue and each of its data
        /// channels filled by FillBlock.
        /// </summary>
        protected void FillBlockFromOther(IOtherRasterReaderWriter<TPixelType> other, RasterBlockSetup blockSetup, int bandIndex,
            RasterBlock<TPixelType> block, TPixelType initValue, PinnedAllocatorMode allocatorMode)
        {
            InitBlock(blockSetup, block, false, initValue, allocatorMode);
            // The block's first pixel is its index times the block size, e.g. block (2,3) with
            // 256x256 blocks starts at pixel (512,768).
            var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
            // The no-data descriptor is built from the current Info here instead of reusing the
            // cached noDataInfo field.
            var noDataInfo = new NoDataInfo<TPixelType>(Info.NullableNoDataValue);
            // the pixels are not disposed: the block is still being loaded and is not yet handed out
            if (blockSetup.CombinedChannelIndices.IsNotDefault())
            {
                // Formats with separately stored channels fill each data index from its own source
                // band; otherwise the requested band goes into data index 0.
                foreach (var chancom in blockSetup.CombinedChannelIndices)
                    other.FillBlock(chancom.BandIndex, true, new BlockPixels<TPixelType>(block, chancom.DataIndex, start, Info, noDataInfo));
            }
            else
                other.FillBlock(bandIndex, true, new BlockPixels<TPixelType>(block, 0, start, Info, noDataInfo));
        }



        private RasterInformation _info;
        /// <summary>
        /// Every assignment rebuilds noDataInfo so it follows the new information; assigning null
        /// yields a descriptor with no no-data value.
        /// </summary>
        protected RasterInformation info
        {
            get { return _info; }
            set
            {
                _info = value; 
                noDataInfo = new(value?.NullableNoDataValue);
            }

        }

        /// <summary>
        /// Only the info setter replaces this; SetNoDataVal updates it in place.
        /// </summary>
        protected NoDataInfo<TPixelType> noDataInfo { get; private set; }



        /// <summary>
        /// Null means this reader is the original raster; OrigInfo then falls back to info.
        /// </summary>
        protected RasterInformation? origInfo;


        protected string? name { get; set; }
        public bool IsTempRaster { get { return isTempRaster; } }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        protected bool editMode;
        protected bool isTempRaster;
        protected bool isRealRawFile;
        protected string filePath;
        protected string[]? openOptions;
        protected bool isSecretFilePath;

        public bool IsRealRawFile => isRealRawFile;
        public virtual bool OnlyLocalData => isRealRawFile;
        public RasterInformation Info => info;
        public RasterInformation OrigInfo => origInfo ?? info;
        public bool IsOrigRaster => origInfo == null;
        public bool IsSameExtentAsOrig
        {
            get
            {
                if (origInfo == null)
                    return true;
                // The tolerance per axis is the larger of the two cell sizes, e.g. cell widths 10
                // and 30 allow each X edge to differ by under 30; all four edges must be strictly
                // within tolerance.
                var cornerPixeldifferenceAccept = DVector2.Max(in info.CellSize, in origInfo.CellSize);
                var e1 = origInfo.Extent;
                var e2 = info.Extent;
                return
                    Math.Abs(e1.Max.X - e2.Max.X) < cornerPixeldifferenceAccept.X &&
                    Math.Abs(e1.Min.X - e2.Min.X) < cornerPixeldifferenceAccept.X &&
                    Math.Abs(e1.Max.Y - e2.Max.Y) < cornerPixeldifferenceAccept.Y &&
                    Math.Abs(e1.Min.Y - e2.Min.Y) < cornerPixeldifferenceAccept.Y;
            }
        }
        public bool EditMode => editMode;
        public string FilePath => filePath;
        public string[]? OpenOptions => openOptions;
        public bool IsSecretFilePath => isSecretFilePath;
        /// <summary>
        /// A secret path is never exposed here; the name is returned instead.
        /// </summary>
        public string NameOrPath => isSecretFilePath ? Name : FilePath;

        public virtual bool AllowInfoXml => true;
        public virtual bool AllowBstatsBin => true;

        public virtual string DriverName => ReaderType.ToString();

        public bool DoNotSetSourceNoDataVal { get; set; }

        public virtual bool SetNoDataVal(double? noDataVal)
        {
            // info.SetNoDataVal reports whether it accepted the change, and the cached descriptor
            // is updated only in that case.
            var res = info.SetNoDataVal(noDataVal);
            if (res)
            {
                noDataInfo.SetNullableNoDataValue(info.NullableNoDataValue);
            }
            return res;
        }

        protected RasterInformation? beforeSpatRefOverride;
        public virtual void SetSpatRefOverride(Setting<ISpatRef> newSpatRef)
        {
            if (newSpatRef.IsSet)
            {
                // Only the first override saves the prior information, so after several overrides,
                // clearing restores the state from before any of them, not an intermediate one.
                if (beforeSpatRefOverride == null)
                    beforeSpatRefOverride = info;
                // Going through the info setter also rebuilds noDataInfo for the new information.
                info = new RasterInformation(info, newSpatRef.Value);
            }
            else
            {
                if (beforeSpatRefOverride != null)
                {
                    info = beforeSpatRefOverride;
                    beforeSpatRefOverride = null;
                }
            }
        }

        public virtual int GetMaxPyramidLevel()
        {
            // Uses the default block size for the pixel type from Blocks, not the native block
            // size of the format.
            var blockSetup = Blocks.GetSize(info.PixelType);
            return RasterInformation.GetMaxPyramidLevel(info.Width, info.Height, blockSetup.X, blockSetup.Y);
        }
        public virtual int GetMinPyramidLevel() => 0;

        public virtual bool HasUniqueValueColors(int bandIdx) => false;
        public virtual UniqueValueColors? GetUniqueValueColors(int bandIdx) => null;
        public virtual bool CanSetUniqueValueColors => false;
        public virtual void SetUniqueValueColors(int bandIx, UniqueValueColors uniqueValueColors)
        {
        }






        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual bool HasPyramids => false;
        public virtual bool CanCreatePyramid => false;
        public virtual void CreatePyramid(ProcessInfo processInfo, PyramidOptions pyramidOptions)
        {

        }
        public virtual void DeletePyramid()
        {

        }
        public virtual void MakePyramidEditable(bool editable)
        {
            // By default pyramids can only be made non-editable; asking for editable pyramids is
            // rejected.
            if (editable)
                throw new NotSupportedException();
        }
        public virtual void CheckForPyramid(IAskToCreatePyramid askCreatePyramid)
        {
            // Pyramid creation is offered only for real raw files and only when an asker is
            // supplied.
            if (this.IsRealRawFile == false)
                return;
            if (askCreatePyramid == null)
                return;
            // In edit mode the offer is skipped unless the asker prefers internal pyramids.
            if (this.EditMode && askCreatePyramid.PreferInternalPyramids == false)
                return;
            // The asker is consulted last, after the cheaper checks, and supplies the pyramid
            // options when it agrees.
            if (!this.HasPyramids
                    && this.CanCreatePyramid
                    && this.GetMaxPyramidLevel() > 0
                    && askCreatePyramid.AskToCreatePyramid(this.Name, this.Info, this.HasUniqueValueColors(0), out var pyramidOptions))
            {
                try
                {
                    // The process-info holder is disposed when the try block ends, whether
                    // creation succeeds or fails.
                    using var procInfo = askCreatePyramid.CreateProcessInfo(out var processInfo);

                    this.CreatePyramid(processInfo, pyramidOptions);
                }
                catch (OperationCanceledException) { }
                catch (Exception ex) { GlobalLog.LogError(ex, "Could not create Pyramid."); }
            }
        }

        /// <summary>
        /// The base ignores the actions and stats and only disposes; subclasses that persist stats
        /// override this.
        /// </summary>
        public virtual void HandleStatsAndDispose(ReaderStatsAction[] actions, RasterInfoAndStats info)
        {
            this.Dispose();
        }

        public virtual void SetCachedStats(int band, BandStats stats)
        {

        }

        public void setTempRaster(bool _isTempRaster)
        {
            isTempRaster = _isTempRaster;
        }


        public virtual string[] GetMetaDataDomainList() => null;
        public virtual string[] GetMetaData(string domain) => null;
        public virtual string GetMetaDataItem(string name, string domain) => null;
        public virtual void SetMetaDataItem(string name, string domain, string value)
            => throw new NotSupportedException("SetMetaDataItem not supported by this RasterReaderWriter.");


        public virtual DVector2 MapToOrigDPixel(DVector2 mapCoord) => OrigInfo.MapToDPixel(mapCoord);
        public virtual DVector2 OrigDPixelToMap(DVector2 pixelCoord) => OrigInfo.DPixelToMap(pixelCoord);

        public virtual int OptimalAdviseReadThreadCount => 0;
        /// <summary>
        /// Wraps AdviseReadInternal in the same error policy as block reads, reporting block (0,0)
        /// because no single block is involved.
        /// </summary>
        public void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents)
        {
            try
            {
                AdviseReadInternal(processInfo, bands, missingExtents);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                if (!RasterReadingWriting.ContinueOnReadWriteError(this, 0, 0, false, ex))
                    throw;
            }
        }

        public virtual void ClearAdviseRead() { }

        public virtual void AdviseReadInternal(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents) { }


        public virtual bool CanCreateCopy(string newFile) => false;
        public virtual void CreateCopy(ProcessInfo processInfo, string filePath, RasterCreationOptions creationOptions) { }


        // resampling
        public virtual bool UsesResampleType => false;
        public virtual ResamplingTypes ResampleType => ResamplingTypes.NearestNeighbor;
        public virtual bool SetResampleType(ResamplingTypes resampleType) => false;
        public virtual bool IsDynamicLevelOffsetRelevant => false;
        public virtual bool UseDynamicLevelOffset { get => false; set { } }


        public virtual bool SupportsImageInfo => false;
        public virtual bool GetImageInfo(IndexExtent indexExtent, CopyrightsHelper copyrightsHelper,
                        CaptureDateRangeHelper dateRangesHelper) => false;



        /// <summary>
        /// Reads cached information and stats from the ".info.xml" sidecar next to the raster file;
        /// a sidecar older than the raster is deleted, and any error yields null.
        /// </summary>
        public virtual RasterInfoAndStats? GetRasterInfoAndStats()
        {
            RasterInfoAndStats res = null;
            if (this.IsRealRawFile)
            {
                try
                {
                    var filepath = this.FilePath + ".info.xml";
                    if (File.Exists(this.FilePath) && File.Exists(filepath))
                    {
                        var tInfo = File.GetLastWriteTimeUtc(filepath);
                        var tRaw = File.GetLastWriteTimeUtc(this.FilePath);
                        if (tInfo >= tRaw)
                        {
                            res = RasterInfoAndStats.Open(filepath);
                            // A sidecar whose width, height or no-data value no longer matches the
                            // current information is rejected rather than trusted.
                            if (res == null || res.Width != this.info.Width || res.Height != this.info.Height ||
                                    res.NullableNoDataValue != this.info.NullableNoDataValue)
                                res = null;
                        }
                        else
                        {
                            File.Delete(filepath);
                        }
                    }
                }
                catch
                {
                    res = null;
                }
            }
            return res;
        }

        /// <summary>
        /// Loads per-block stats from the ".bstats.bin" sidecar for the given block size, with the
        /// same staleness rule and deletion as GetRasterInfoAndStats.
        /// </summary>
        public virtual RasterBlockStats? GetRasterBlockStats(int blockSizeX, int blockSizeY)
        {
            RasterBlockStats res = null;
            if (this.IsRealRawFile)
            {
                FileStream fileStream = null;
                try
                {
                    var filepath = this.FilePath + ".bstats.bin";
                    if (File.Exists(this.FilePath) && File.Exists(filepath))
                    {
                        var tInfo = File.GetLastWriteTimeUtc(filepath);
                        var tRaw = File.GetLastWriteTimeUtc(this.FilePath);
                        if (tInfo >= tRaw)
                        {
                            fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
                            var reader = new BinaryReader(fileStream);
                            try
                            {
                                // Parse errors are swallowed here so the reader and stream are
                                // still closed and res stays null.
                                res = new(reader, this.info, blockSizeX, blockSizeY);
                            }
                            catch
                            {
                            }
                            reader.Close();
                            fileStream.Close();
                        }
                        else
                        {
                            File.Delete(filepath);
                        }
                    }
                }
                catch
                {
                    res = null;
                }
                finally
                {
                    // Disposing after Close is harmless and covers the paths where an exception
                    // skipped the closes above.
                    fileStream?.Dispose();
                }
            }
            return res;
        }


        /// <summary>
        /// Non-generic interface entry point forwarding to the typed GetRasterReaderForLvl.
        /// </summary>
        public IRasterReaderWriter? GetRasterReaderForLevel(int newLevelIdx, ResamplingTypes resampleType)
            => GetRasterReaderForLvl(newLevelIdx, resampleType);
        public virtual IRasterReaderWriter<TPixelType>? GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType) => null;


        public DataRaster GetRaster(bool hasData, ThreadSafeCacheManager? manager = null, BandDataMode? mode = null)
        {
            // An explicit mode wins; otherwise the mode is derived from the information and edit
            // mode.
            var mmode = mode ?? BandDataHelper.DetermineMode(this.Info, this.EditMode);
            Type bandDataType = BandDataHelper.GetBandDataType<TPixelType>(mmode);
            // Generics.Call invokes the generic GetRaster with DummyBandData swapped for the
            // runtime band data type, so the caller gets the concrete DataRaster without knowing
            // that type at compile time.
            return (DataRaster)Generics.Call<bool, ThreadSafeCacheManager, DataRaster<TPixelType, DummyBandData<TPixelType>>>
                    (this.GetRaster<DummyBandData<TPixelType>>, hasData, manager, new Type[] { bandDataType });
        }

        public DataRaster<TPixelType, TBandData> GetRaster<TBandData>(bool hasData, ThreadSafeCacheManager? cacheManager = null) where TBandData : struct, IBandData<TPixelType>
            => new(this, cacheManager ?? ThreadSafeCacheManager.Global, new Band<TPixelType, TBandData>[info.BandCount], hasData);

        public virtual bool BlocksAreInitialized => true;

        protected bool[] bandIsLoading;

        protected static unsafe void InitBlock(RasterBlockSetup blockSetup, RasterBlock<TPixelType> block,
                bool forceZero, TPixelType initValue, PinnedAllocatorMode allocatorMode)
        {
            bool initValueIsZero = Generic.IsEqual(initValue, default);
            // The element count is the byte size divided by the pixel size, e.g. 262144 bytes of
            // 4-byte pixels gives 65536 elements; zeroed memory is requested when forced or when
            // the fill value is zero.
            block.pinnedData = PinnedAllocator.Allocate<TPixelType>(block.SizeInBytes / sizeof(TPixelType), forceZero || initValueIsZero, allocatorMode);
            if (!initValueIsZero)   // if we can init with zeros we can use zero init memory otherwise we have to set it explicitly
            {
                // Channels stored independently are each filled over their full extent; otherwise
                // the single span at data index 0 is filled.
                if (blockSetup.CombinedChannelIndices.IsNotDefault())   // some formats store channels independently
                {
                    foreach (var chancom in blockSetup.CombinedChannelIndices)
                    {
                        var bs = block.GetBlockSpan(chancom.DataIndex);
                        var ie = bs.GetFullIndexExtent();
                        bs.SetRangeUnsafe(in ie, initValue);
                    }
                }
                else
                {
                    var blockSpan = block.GetBlockSpan(0);
                    var ie = blockSpan.GetFullIndexExtent();
                    blockSpan.SetRangeUnsafe(in ie, initValue);
                }
            }
        }
    }



}
