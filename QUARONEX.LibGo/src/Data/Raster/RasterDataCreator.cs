/*
 * Static entry points that get an IRasterReaderWriter from RasterCreator, by opening an existing
 * file, creating a temporary raster or creating a new file, and turn it into an IRasterData, a
 * typed RasterData or a ManagedRasterDataLevels. GetRasterData is given true for opened files and
 * false for newly created rasters. The shorter overloads fill in defaults and delegate to the
 * longer ones. The shared-levels path first asks a SharedRasterDataLevelsPool for an already
 * opened instance and opens the file only when none is found.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
    public static class RasterDataCreator
    {
        public static IRasterData OpenRasterFromFile(string fileName, bool edit)
        {
            // Defaults the pyramid policy to NeverCreatePyramid.Instance, and the cache manager
            // and band-data mode to null.
            return OpenRasterFromFile(fileName, edit, NeverCreatePyramid.Instance);
        }

        public static IRasterData OpenRasterFromFile(string fileName, bool edit, IAskToCreatePyramid askToCreatePyramid, ThreadSafeCacheManager? manager = null, BandDataMode? mode = null)
        {
            // Opens without any open options.
            return OpenRasterFromFile(fileName, edit, null, askToCreatePyramid, manager, mode);
        }

        public static IRasterData OpenRasterFromFile(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, ThreadSafeCacheManager? manager = null, BandDataMode? mode = null)
        {
            var rasterReaderWriter = RasterCreator.OpenRasterReader(fileName, edit, openOptions, askToCreatePyramid);

            // A null manager or mode is passed through to GetRasterData unchanged.
            var rasterData = rasterReaderWriter.GetRasterData(true, manager, mode);
            return rasterData;
        }

        public static IRasterData CreateTmpRaster(RasterInformation info, ThreadSafeCacheManager? manager = null, BandDataMode? mode = null)
        {
            var rasterReaderWriter = RasterCreator.CreateTempRasterReader(info);
            var rasterData = rasterReaderWriter.GetRasterData(false, manager, mode);
            return rasterData;
        }

        public static RasterData<TPixelType, TBandData> CreateTmpRaster<TPixelType, TBandData>(RasterInformation info, ThreadSafeCacheManager? manager = null)
            where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
            where TBandData : struct, IRasterBandData<TPixelType>
        {
            var rasterReaderWriter = RasterCreator.CreateTempRasterReader(info);
            // The cast throws InvalidCastException unless the reader-writer created from info
            // implements the typed interface for TPixelType.
            var rasterData = ((IRasterReaderWriter<TPixelType>)rasterReaderWriter).GetRasterData<TBandData>(false, manager);
            return rasterData;
        }

        public static IRasterData CreateRaster(string fileName, RasterInformation info, RasterCreationOptions creationOptions, ThreadSafeCacheManager? manager = null, BandDataMode? mode = null)
        {
            // An existing normal file at the target path is deleted along with its associated
            // raster files before the writer is created.
            if (FS.IsExistingNormalFile(fileName))
                FileHelpers.DeleteRasterFiles(fileName);
            var rasterReaderWriter = RasterCreator.CreateRasterWriter(fileName, info, creationOptions);
            var rasterData = rasterReaderWriter.GetRasterData(false, manager, mode);
            return rasterData;
        }

        public static RasterData<TPixelType, TBandData> CreateRaster<TPixelType, TBandData>(string fileName, RasterInformation info, RasterCreationOptions creationOptions, ThreadSafeCacheManager? manager = null)
            where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
            where TBandData : struct, IRasterBandData<TPixelType>
        {
            // Same deletion step as the untyped CreateRaster.
            if (FS.IsExistingNormalFile(fileName))
                FileHelpers.DeleteRasterFiles(fileName);
            var rasterReaderWriter = RasterCreator.CreateRasterWriter(fileName, info, creationOptions);
            var rasterData = ((IRasterReaderWriter<TPixelType>)rasterReaderWriter).GetRasterData<TBandData>(false, manager);
            return rasterData;
        }


        /// <summary>
        /// Unlike the shared variant, this honours editMode and the given cache manager and returns
        /// an unpooled instance.
        /// </summary>
        public static ManagedRasterDataLevels OpenRasterLevels(string fileName, ResamplingTypes resampleType, ThreadSafeCacheManager manager, IAskToCreatePyramid askToCreatePyramid, bool editMode, string[] openOptions = null)
        {
            var rasterReaderWriter = RasterCreator.OpenRasterReader(fileName, editMode, openOptions, askToCreatePyramid);
            var rasterData = ManagedRasterDataLevels.Create(rasterReaderWriter, true, resampleType, manager);
            return rasterData;
        }

        public static SharedUsage<ManagedRasterDataLevels> OpenRasterLevelsShared(SharedRasterDataLevelsPool cache, string fileName, ResamplingTypes levelResampleType, IAskToCreatePyramid askToCreatePyramid)
        {
            return OpenRasterLevelsShared(cache, fileName, null, levelResampleType, askToCreatePyramid);
        }

        public static SharedUsage<ManagedRasterDataLevels> OpenRasterLevelsShared(SharedRasterDataLevelsPool cache, string fileName, string[] openOptions, ResamplingTypes levelResampleType, IAskToCreatePyramid askToCreatePyramid)
        {
            // The lookup covers file name, open options and level resample type; on a hit, no file
            // is opened.
            if (cache.TryGetOpenedRasterDataLevels(fileName, openOptions, levelResampleType, out var shared))
                return shared;
            // A pooled raster is always opened with edit set to false.
            var readerWriter = RasterCreator.OpenRasterReader(fileName, false, openOptions, askToCreatePyramid);
            var rasterData = ManagedRasterDataLevels.Create(readerWriter, levelResampleType);
            // The new instance is registered with the pool, which returns the caller's usage of
            // it.
            return cache.MakeShared(rasterData);
        }
    }
}
