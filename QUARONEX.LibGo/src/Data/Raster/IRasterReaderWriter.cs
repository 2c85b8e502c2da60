using System.Numerics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Reads and writes one raster. Dispose flushes the cache, as FlushCache notes.
/// </summary>
public interface IRasterReaderWriter : IDisposable
{
    /// <summary>
    /// Upper bound of threads worth using for AdviseRead on this reader.
    /// </summary>
    int OptimalAdviseReadThreadCount { get; }

    /// <summary>
    /// advise read subset of extent, bands can be empty to use all bands, tries to read at once using DirectRasterIO
    /// </summary>
    void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents);

    /// <summary>
    /// clears all adviseRead settings by reading the not cached data completely from disk
    /// </summary>
    void ClearAdviseRead();

    #region copy raster
    
    /// <summary>
    /// returns true if raster can be saved to the new file path
    /// </summary>
    public bool CanCreateCopy(string newFile);

    /// <summary>
    /// copies the current raster to the new path. new path must support the same file extension
    /// </summary>
    void CreateCopy(ProcessInfo processInfo, string filePath, RasterCreationOptions creationOptions);
    #endregion

    #region Pyramids

    /// <summary>
    /// returns true if the raster can create pyramids, false if a new PAM file would be the only option.
    /// </summary>
    bool CanCreatePyramid { get; }
    
    bool CanSetUniqueValueColors { get; }

    /// <summary>
    /// create pyramids to improve performance when viewing whole raster at once.
    /// three modes: in place information is written directly into the raster file (only possible for edit rasters or if the user agrees). In file (an .ovr is
    /// appended for standard rasters, if the original file path is not protected). Or at 'secret' paths which limits the applications to access this
    /// raster configuration 
    /// </summary>
    void CreatePyramid(ProcessInfo processInfo, PyramidOptions pyramidOptions);

    /// <summary>
    /// Switches the pyramid levels between read-only and writable.
    /// </summary>
    void MakePyramidEditable(bool editable);

    void DeletePyramid();
    
    /// <summary>
    /// May ask the user, through askCreatePyramid, whether pyramids should be built.
    /// </summary>
    void CheckForPyramid(IAskToCreatePyramid askCreatePyramid);

    #endregion

    
    bool EditMode { get; }
    string FilePath { get; }
    string[] OpenOptions { get; }

    bool IsSecretFilePath { get; }

    /// <summary>
    /// return the file path or the connection string
    /// </summary>
    string NameOrPath { get; }

    /// <summary>
    /// do a flush on all cache entries for this reader. Is called automatically at dispose
    /// </summary>
    void FlushCache();

    /// <summary>
    /// Range of the pyramid level indices accepted by GetRasterReaderForLevel.
    /// </summary>
    int GetMaxPyramidLevel();

    int GetMinPyramidLevel();

    string[] GetMetaDataDomainList();

    /// <summary>
    /// returns meta data for a specified domain in the format 'key=value'
    /// </summary>
    string[] GetMetaData(string domain);

    /// <summary>
    /// Returns the value of one key from the given metadata domain.
    /// </summary>
    string GetMetaDataItem(string name, string domain);

    void SetMetaDataItem(string name, string domain, string value);
    
    /// <summary>
    /// use this method to get a new resample target for the given level idx. Requires that this reader is in pyramid mode
    /// </summary>
    IRasterReaderWriter GetRasterReaderForLevel(int newLevelIdx, ResamplingTypes resampleType);

    /// <summary>
    /// bandIdx selects the band. Check HasUniqueValueColors first.
    /// </summary>
    UniqueValueColors GetUniqueValueColors(int bandIdx);

    bool HasPyramids { get; }

    bool HasUniqueValueColors(int bandIdx);
    /// <summary>
    /// returns complete raster information (may exceed proper 32 bit int range!). Can be overriden to simulate different size or resolution
    /// </summary>
    RasterInformation Info { get; }

    /// <summary>
    /// true if this raster is the original raster
    /// </summary>
    bool IsOrigRaster { get; }
    
    /// <summary>
    /// return true if this file really belongs to the same file name, for example the main tif file and not an overview ovr file.
    /// </summary>
    bool IsRealRawFile { get; }

    /// <summary>
    /// true if the given in the reader are not from the original raster (image server received data from another raster for example)
    /// </summary>
    bool OnlyLocalData { get; }
    
    /// <summary>
    /// return true if it is allowed to save meta data in the *.info.xml file.
    /// </summary>
    bool AllowInfoXml { get; }    

    /// <summary>
    /// return true if it is allowed to save meta data in the *.bandstats.bin file.
    /// </summary>
    bool AllowBstatsBin { get; }

    /// <summary>
    /// returns true if the raster has the same resolution and pixel coordinates as the original raster. if true the MapToOrigDPixel method can be assumed to return mapCoord without changes.
    /// </summary>
    bool IsSameExtentAsOrig { get; }

    /// <summary>
    /// return true if the raster was created by a software process and thus deserves to be removed if not needed anymore.
    /// </summary>
    bool IsTempRaster { get; }

    /// <summary>
    /// converter function. input mapCoord is defined given the spatial reference of this raster (see Info.Map.SpatRef). Calculates the pixel 
    /// coordinate given the original raster where IsOrigRaster is true
    /// </summary>
    DVector2 MapToOrigDPixel(DVector2 mapCoord);

    string Name { get; set; }

    /// <summary>
    /// converter function. returns the map coordinate for a non integer pixel coordinate. The returned coordinate is defined by the spatial reference of this raster (see Info.Map.SpatRef).  The pixel coordinate must be given according to the original resolution.
    /// </summary>
    DVector2 OrigDPixelToMap(DVector2 pixelCoord);

    /// <summary>
    /// Information of the original raster, as opposed to Info, which may describe a resampled
    /// level.
    /// </summary>
    RasterInformation OrigInfo { get; }

    RasterReaderType ReaderType { get; }

    string DriverName { get; }

    ResamplingTypes ResampleType { get; }
    bool UseDynamicLevelOffset { get; set; }

    /// <summary>
    /// Passing null removes the no data value. The result reports whether the change was accepted.
    /// </summary>
    bool SetNoDataVal(double? noDataVal);

    /// <summary>
    /// use this method to change the coordinate system. Can be used to change the wrong coordinate system in a raster. Take care that the coordinate system is really equal to the old one in terms of coordinate transformation
    /// </summary>
    void SetSpatRefOverride(Setting<ISpatRef?> newSpatRef);

    /// <summary>
    /// can be called to modify the current resample type. If raster does not have pyramids and only the original raster is present, a GenericRasterReader is created.
    /// </summary>
    bool SetResampleType(ResamplingTypes resampleType);

    void SetUniqueValueColors(int bandIx, UniqueValueColors uniqueValueColors);

    /// <summary>
    /// manually set the stats of a band for this raster, for example after the band data has been loaded.
    /// </summary>
    void SetCachedStats(int band, BandStats stats);

    /// <summary>
    /// clears all cached stats and recalculates the info.xml file.
    /// </summary>
    void ClearCachedStats();
    
    /// <summary>
    /// tries to return the stats for the given band (1 based). Calculates them if they aren't cached yet. The result doesn't need to be disposed.
    /// </summary>
    BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode);

    bool UsesResampleType { get; }

    /// <summary>
    /// True when UseDynamicLevelOffset has any effect on this reader.
    /// </summary>
    bool IsDynamicLevelOffsetRelevant { get; }

    /// <summary>
    /// marks the raster as a temp raster so it can be cleaned up later. should be removed
    /// </summary>
    void setTempRaster(bool isTempRaster);

    /// <summary>
    /// only used in the createcontour program for upper processes. Do not call! Should be removed.
    /// </summary>
    void HandleStatsAndDispose(ReaderStatsAction[] actions, RasterInfoAndStats info);

    /// <summary>
    /// returns the size of the native blocks. 0,0 if not supported
    /// </summary>
    void GetNativeBlockSize(out int w, out int h);

    /// <summary>
    /// Returns null when no data raster can be built for this reader.
    /// </summary>
    DataRaster? GetRaster(bool hasData, ThreadSafeCacheManager? manager = null, BandDataMode? mode = null);
    
    RasterInfoAndStats GetRasterInfoAndStats();
    
    /// <summary>
    /// Block statistics for the given block size in pixels.
    /// </summary>
    RasterBlockStats GetRasterBlockStats(int blockSizeX, int blockSizeY);

    bool SupportsImageInfo { get; }

    bool GetImageInfo(IndexExtent indexExtent, CopyrightsHelper copyrightsHelper, CaptureDateRangeHelper dateRangesHelper);
}

/// <summary>
/// Block-level access in the native pixel type.
/// </summary>
public interface IRasterReaderWriter<TPixelType> : IRasterReaderWriter where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    bool BlocksAreInitialized { get; }

    RasterBlockSetup NativeBlockSetup { get; }

    /// <summary>
    /// initValue fills the pixels the source does not provide.
    /// </summary>
    void ReadBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue);

    /// <summary>
    /// Writes the block back for the given band.
    /// </summary>
    void WriteBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block);

    DataRaster<TPixelType, TBandData> GetRaster<TBandData>(bool hasData, ThreadSafeCacheManager manager) where TBandData : struct, IBandData<TPixelType>;
}
