/*
 * Opens, creates and derives rasters by handing each request to a priority-ordered array of reader
 * providers. Every open, create and sub-dataset call walks that array and takes the first non-null
 * result. It collects the exceptions so that the first becomes the inner exception of the final
 * failure and the rest are logged as warnings. The preferred-type overloads try matching providers
 * first and then fall back to the full walk. The remaining helpers build a RasterInformation for
 * the output, create the raster through the same path and fill it from a source raster or DEM;
 * where a try block is present, a throw discards the partial output.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster;

public static partial class RasterCreator
{
    /// <summary>
    /// The default and the temporary extension hold the same value.
    /// </summary>
    public const string DEFAULT_FILE_EXTENSION = ".img";
    public const string TEMP_FILE_EXTENSION    = ".img";

    /// <summary>
    /// Semicolon-separated wildcard patterns. This fixed string does not depend on the providers,
    /// while GetSupportedFileExtensions builds its list from them.
    /// </summary>
    public const string DEFAULT_SEARCH_EXTENSIONS = "*.img;*.tif;*.tiff;*.dt2;*.dt1;*.dt0;*.ecw;*.sid;*.jp2";

    #region Providers

    /// <summary>
    /// Provider registry shared by every static method here. AddProvider keeps it sorted by
    /// ascending Priority, and each lookup walks it in that order and stops at the first provider
    /// that returns a non-null result. So when two providers can both handle a connection, the one
    /// with the lower value is used. The array reference is replaced rather than mutated, so a
    /// foreach already running over the old array finishes on the old contents.
    /// </summary>
    static IRasterReaderProvider[] providers = new IRasterReaderProvider[] {
        new RaLeRasterReaderProvider(10),
        // the other built-in providers are added in RasterCreator.Providers.cs
    }; //lower priority values are called first
    /// <summary>
    /// Ascending comparison on Priority used for sorting; for example, providers with priorities
    /// 30, 10 and 20 end up ordered 10, 20, 30.
    /// </summary>
    static int CompareProviderPriority(IRasterReaderProvider a, IRasterReaderProvider b) => a.Priority.CompareTo(b.Priority);
    /// <summary>
    /// Registers a provider, re-sorts the registry and publishes a new array. An existing provider
    /// is replaced only if its runtime type is exactly the same; a subclass counts as a different
    /// type. A null provider is ignored. List.Sort is not stable, so providers with equal Priority
    /// have no guaranteed relative order after any call.
    /// </summary>
    public static void AddProvider(IRasterReaderProvider provider)
    {
        if (provider != null)
        {
            Type type = provider.GetType();
            // Works on a copy, so the static array is swapped only once the new order is complete.
            List<IRasterReaderProvider> list = new List<IRasterReaderProvider>(providers);
            bool found = false;
            for (int i = 0; i < list.Count; i++)
            {
                // Exact type comparison keeps at most one provider per concrete type. The
                // replacement takes the old one's slot before sorting places it by its own
                // Priority.
                if (list[i].GetType() == type)
                {
                    list[i] = provider;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                list.Add(provider);
            }
            // Sorting after a replace or an append is needed because every lookup assumes
            // ascending Priority; a replacement with a different Priority moves to its new
            // position here.
            list.Sort(static (a, b) => CompareProviderPriority(a, b));
            providers = list.ToArray();
        }
    }

    /// <summary>
    /// Returns known file extensions including extensions from loaded libraries
    /// </summary>
    /// <returns></returns>
    public static KnownFileExtensions GetSupportedFileExtensions(params KnownFileExtension[] additionalExtensions)
    {
        // Each provider adds its extensions into the shared collection in priority order, and the
        // caller's extensions are added last; null or empty additionalExtensions adds nothing.
        KnownFileExtensions extensions = new KnownFileExtensions();
        foreach (IRasterReaderProvider provider in providers)
        {
            provider.AddSupportedFileExtensions(extensions);
        }

        // Add additional extensions
        if (additionalExtensions != null && additionalExtensions.Length > 0)
        {
            foreach(KnownFileExtension ext in additionalExtensions)
                extensions.Add(ext);
        }

        return extensions;
    }

    /// <summary>
    /// Creates a raster through the normal provider walk with a null connection and the optimal
    /// creation options; the first provider that returns a reader for a null connection supplies
    /// it.
    /// </summary>
    public static IRasterReaderWriter CreateTempRasterReader(RasterInformation rasterInfo) => CreateRasterWriter(null, rasterInfo, RasterCreationOptions.Optimal);
    /// <summary>
    /// Opens the connection read-only with NeverCreatePyramid, reads Info and disposes the reader
    /// before returning. Only the information object is handed back, and open failures propagate as
    /// from OpenRasterReader.
    /// </summary>
    public static RasterInformation OpenRasterInfo(string connection, string[] openOptions = null)
    {
        using(IRasterReaderWriter tempReader = OpenRasterReader(connection, false, openOptions, NeverCreatePyramid.Instance))
        {
            return tempReader.Info;
        }
    }
    /// <summary>
    /// Convenience overload without open options.
    /// </summary>
    public static IRasterReaderWriter OpenRasterReader(string connection, bool edit, IAskToCreatePyramid askToCreatePyramid) => OpenRasterReader(connection, edit, null, askToCreatePyramid);
    /// <summary>
    /// Tries each provider in priority order and returns the first non-null reader; providers after
    /// it are never called. A provider that returns null is skipped silently, and one that throws
    /// is recorded. Example: the first provider throws, the second returns null and the third
    /// returns a reader, so the reader is returned and the first exception is logged as a warning.
    /// If the third also throws, the first exception becomes the inner exception of the thrown one
    /// and only the third is logged.
    /// </summary>
    public static IRasterReaderWriter OpenRasterReader(string connection, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        List<Exception> exceptions = null;
        IRasterReaderWriter reader = null;
        //find first working provider
        foreach (IRasterReaderProvider provider in providers)
        {
            try
            {
                reader = provider.OpenRasterReader(connection, edit, openOptions, askToCreatePyramid);
                if (reader != null)
                {
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not treated as a provider failure. It stops the search at once
                // and reaches the caller unchanged, without trying later providers.
                throw;
            }
            catch (Exception ex)
            {
                (exceptions ??= new(1)).Add(ex);
            }
        }
        if (exceptions != null)
        {
            // Starts at 1 when nothing opened, because exceptions[0] is wrapped in the exception
            // thrown below. When a reader was found, every recorded failure is only logged.
            for (int i = reader == null ? 1 : 0; i < exceptions.Count; i++)
            {
                GlobalLog.LogWarning(exceptions[i]);
            }
        }
        if (reader != null)
        {
            return reader;
        }
        else if (exceptions != null)
        {
            throw new Exception("Could not open Raster.", exceptions[0]);
        }
        // Reached only when every provider returned null without throwing, which includes an empty
        // provider array.
        throw new Exception("No provider was able to open the specified connection.");
    }
    /// <summary>
    /// Same first-non-null walk and error reporting as OpenRasterReader, over an in-memory buffer.
    /// Here an OperationCanceledException from a provider is recorded like any other exception, and
    /// the walk continues.
    /// </summary>
    public static IRasterReaderWriter OpenRasterReaderFromMemory(Memory<byte> data, string[] openOptions)
    {
        List<Exception> exceptions = null;
        IRasterReaderWriter reader = null;
        //find first working provider
        foreach (IRasterReaderProvider provider in providers)
        {
            try
            {
                reader = provider.OpenRasterReaderFromMemory(data, openOptions);
                if (reader != null)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                (exceptions ??= new(1)).Add(ex);
            }
        }
        if (exceptions != null)
        {
            for (int i = reader == null ? 1 : 0; i < exceptions.Count; i++)
            {
                GlobalLog.LogWarning(exceptions[i]);
            }
        }
        if (reader != null)
        {
            return reader;
        }
        else if (exceptions != null)
        {
            throw new Exception("Could not open Raster.", exceptions[0]);
        }
        throw new Exception("No provider was able to open the specified memory.");
    }
    /// <summary>
    /// Tries only providers whose ReaderType equals preferredType, in priority order, logging each
    /// failure. If none yields a reader, it falls back to the unrestricted walk, which calls the
    /// matching providers again along with all others.
    /// </summary>
    public static IRasterReaderWriter OpenRasterReaderFromMemory(RasterReaderType preferredType, Memory<byte> data, string[] openOptions)
    {
        foreach (IRasterReaderProvider provider in providers)
        {
            if (provider.ReaderType == preferredType)
            {
                try
                {
                    IRasterReaderWriter reader = provider.OpenRasterReaderFromMemory(data, openOptions);
                    if (reader != null)
                    {
                        return reader;
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not open with preferred reader type.");
                }
            }
        }
        // The fallback runs over all providers, so a preferred-type provider that already failed
        // above is called once more.
        return OpenRasterReaderFromMemory(data, openOptions);
    }

    /// <summary>
    /// Asks providers in priority order for the sub-datasets of a connection and returns the first
    /// non-null array. An empty array is non-null and so ends the search. Failure reporting mirrors
    /// OpenRasterReader, with cancellation recorded like any other exception.
    /// </summary>
    public static RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions = null)
    {
        List<Exception> exceptions = null;
        RasterSubDataset[] subDatasets = null;
        //find first working provider
        foreach (IRasterReaderProvider provider in providers)
        {
            try
            {
                subDatasets = provider.GetSubDatasets(connection, openOptions);
                if (subDatasets != null)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                (exceptions ??= new(1)).Add(ex);
            }
        }
        if (exceptions != null)
        {
            for (int i = subDatasets == null ? 1 : 0; i < exceptions.Count; i++)
            {
                GlobalLog.LogWarning(exceptions[i]);
            }
        }
        if (subDatasets != null)
        {
            return subDatasets;
        }
        else if (exceptions != null)
        {
            throw new Exception("Could not open Raster.", exceptions[0]);
        }
        throw new Exception("No provider was able to open the specified connection.");
    }
    /// <summary>
    /// Preferred-type overload without open options.
    /// </summary>
    public static IRasterReaderWriter OpenRasterReader(RasterReaderType preferredType, string connection, bool edit, IAskToCreatePyramid askToCreatePyramid) => OpenRasterReader(preferredType, connection, edit, null, askToCreatePyramid);
    /// <summary>
    /// Cancellation from a preferred provider is rethrown at once. Other failures are logged with a
    /// message and the search moves on. When no matching provider yields a reader, OpenRasterReader
    /// runs over all providers, including the matching ones again.
    /// </summary>
    public static IRasterReaderWriter OpenRasterReader(RasterReaderType preferredType, string connection, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        foreach (IRasterReaderProvider provider in providers)
        {
            if (provider.ReaderType == preferredType)
            {
                try
                {
                    IRasterReaderWriter reader = provider.OpenRasterReader(connection, edit, openOptions, askToCreatePyramid);
                    if (reader != null)
                    {
                        return reader;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not open with preferred reader type.");
                }
            }
        }
        return OpenRasterReader(connection, edit, openOptions, askToCreatePyramid);
    }

    /// <summary>
    /// Asks each provider, in priority order, for a reader opened against rasterInfo with
    /// resampleType, passing false as the provider's last argument, and returns the first non-null
    /// result. Error handling follows OpenRasterReader, except that cancellation is recorded like
    /// any other failure.
    /// </summary>
    public static IRasterReaderWriter OpenMatchingRasterReader(string connection, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, RasterInformation rasterInfo, ResamplingTypes resampleType)
    {
        List<Exception> exceptions = null;
        IRasterReaderWriter reader = null;
        //find first working provider
        foreach (IRasterReaderProvider provider in providers)
        {
            try
            {
                reader = provider.OpenMatchingRasterReader(connection, openOptions, askToCreatePyramid, rasterInfo, resampleType, false);
                if (reader != null)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                (exceptions ??= new(1)).Add(ex);
            }
        }
        if (exceptions != null)
        {
            for (int i = reader == null ? 1 : 0; i < exceptions.Count; i++)
            {
                GlobalLog.LogWarning(exceptions[i]);
            }
        }
        if (reader != null)
        {
            return reader;
        }
        else if (exceptions != null)
        {
            throw new Exception("Could not open matching RasterReader.", exceptions[0]);
        }
        throw new Exception("No provider was able to open the specified connection.");
    }
    /// <summary>
    /// Preferred-type variant: matching providers first, then the full walk of the overload above.
    /// </summary>
    public static IRasterReaderWriter OpenMatchingRasterReader(RasterReaderType preferredType, string connection, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, RasterInformation rasterInfo, ResamplingTypes resampleType)
    {
        foreach (IRasterReaderProvider provider in providers)
        {
            if (provider.ReaderType == preferredType)
            {
                try
                {
                    IRasterReaderWriter reader = provider.OpenMatchingRasterReader(connection, openOptions, askToCreatePyramid, rasterInfo, resampleType, false);
                    if (reader != null)
                    {
                        return reader;
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not open with preferred reader type.");
                }
            }
        }
        return OpenMatchingRasterReader(connection, openOptions, askToCreatePyramid, rasterInfo, resampleType);
    }

    /// <summary>
    /// Extent-driven variant that forwards extent and useDynamicLevelOffset to each provider and
    /// lets each provider set indexExtent. indexExtent is reset to null first, so it stays null
    /// when no provider is called; otherwise it holds whatever the last provider call assigned.
    /// </summary>
    public static IRasterReaderWriter OpenMatchingRasterReader(string connection, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, DEnvelope extent, ResamplingTypes resampleType, bool useDynamicLevelOffset, out IndexExtent? indexExtent)
    {
        List<Exception> exceptions = null;
        IRasterReaderWriter reader = null;
        indexExtent = null;
        //find first working provider
        foreach (IRasterReaderProvider provider in providers)
        {
            try
            {
                reader = provider.OpenMatchingRasterReader(connection, openOptions, askToCreatePyramid, extent, resampleType, useDynamicLevelOffset, out indexExtent);
                if (reader != null)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                (exceptions ??= new(1)).Add(ex);
            }
        }
        if (exceptions != null)
        {
            for (int i = reader == null ? 1 : 0; i < exceptions.Count; i++)
            {
                GlobalLog.LogWarning(exceptions[i]);
            }
        }
        if (reader != null)
        {
            return reader;
        }
        else if (exceptions != null)
        {
            throw new Exception("Could not open matching RasterReader.", exceptions[0]);
        }
        throw new Exception("No provider was able to open the specified connection.");
    }
    /// <summary>
    /// Preferred-type variant of the extent-driven search; indexExtent comes from the call that
    /// produced the returned reader or, on fallback, from the full walk.
    /// </summary>
    public static IRasterReaderWriter OpenMatchingRasterReader(RasterReaderType preferredType, string connection, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, DEnvelope extent, ResamplingTypes resampleType, bool useDynamicLevelOffset, out IndexExtent? indexExtent)
    {
        foreach (IRasterReaderProvider provider in providers)
        {
            if (provider.ReaderType == preferredType)
            {
                try
                {
                    IRasterReaderWriter reader = provider.OpenMatchingRasterReader(connection, openOptions, askToCreatePyramid, extent, resampleType, useDynamicLevelOffset, out indexExtent);
                    if (reader != null)
                    {
                        return reader;
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not open with preferred reader type.");
                }
            }
        }
        return OpenMatchingRasterReader(connection, openOptions, askToCreatePyramid, extent, resampleType, useDynamicLevelOffset, out indexExtent);
    }

    /// <summary>
    /// Creates a new raster through the first provider whose CreateRasterReader returns non-null;
    /// connection may be null, as CreateTempRasterReader passes. Failures are collected and
    /// reported as in OpenRasterReader, with "Could not create Raster." wrapping the first one.
    /// </summary>
    public static IRasterReaderWriter CreateRasterWriter(string connection, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        List<Exception> exceptions = null;
        IRasterReaderWriter reader = null;
        //find first working provider
        foreach (IRasterReaderProvider provider in providers)
        {
            try
            {
                reader = provider.CreateRasterReader(connection, rasterInfo, creationOptions);
                if (reader != null)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                (exceptions ??= new(1)).Add(ex);
            }
        }
        if (exceptions != null)
        {
            for (int i = reader == null ? 1 : 0; i < exceptions.Count; i++)
            {
                GlobalLog.LogWarning(exceptions[i]);
            }
        }
        if (reader != null)
        {
            return reader;
        }
        else if (exceptions != null)
        {
            throw new Exception("Could not create Raster.", exceptions[0]);
        }
        throw new Exception("No provider was able to open the specified connection.");
    }
    /// <summary>
    /// Preferred-type variant: matching providers first, logging their failures, then
    /// CreateRasterWriter over all providers.
    /// </summary>
    public static IRasterReaderWriter CreateRasterWriter(RasterReaderType preferredType, string connection, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        foreach (IRasterReaderProvider provider in providers)
        {
            if (provider.ReaderType == preferredType)
            {
                try
                {
                    IRasterReaderWriter reader = provider.CreateRasterReader(connection, rasterInfo, creationOptions);
                    if (reader != null)
                    {
                        return reader;
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not open with preferred reader type.");
                }
            }
        }
        return CreateRasterWriter(connection, rasterInfo, creationOptions);
    }
    /// <summary>
    /// Returns either the raw reader or a projected reader in extent's spatial reference, together
    /// with extent's pixel range in the returned reader. A null extent gives the raw reader and a
    /// null range. Equal or non-transformable references give the raw reader with the range
    /// computed on its own grid. Otherwise the raw reader is wrapped in shared raster levels and a
    /// projected reader is built on them. An empty extent leaves indexExtent null in the last two
    /// cases.
    /// </summary>
    public static IRasterReaderWriter WrapWithMatchingReader(IRasterReaderWriter rawReader, DEnvelope extent, ResamplingTypes resampleType, bool useDynamicLevelOffset, out IndexExtent? indexExtent)
    {
        indexExtent = null;
        if (extent == null)
        {
            return rawReader;
        }
        else if (SpatRefHelpers.IsEqualOrCannotTransform(rawReader.Info.SpatRef, extent.SpatRef))
        {
            if (!extent.Extent.isEmpty)
            {
                indexExtent = rawReader.Info.getRelevantPixelRange(extent.Extent);
            }
            return rawReader;
        }
        // OfferShare is called inside the using block, so the projected reader takes its share of
        // the pooled levels before this share is disposed.
        using (SharedUsage<ManagedRasterLevels> sharedLevels = SharedRasterLevelsPool.Default.MakeShared(ManagedRasterLevels.Create(rawReader, true, resampleType, null)))
        {
            // The projected grid is derived from the full-resolution level's information and its
            // transformed no-data value, reprojected into extent.SpatRef. The out transforms and
            // quality feed the reader created next.
            RasterInformation projectedInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(sharedLevels.Resource.FullRasterInfo, DataRaster.GetTransformedNoDataValue(sharedLevels.Resource.GetFullRaster()), extent.SpatRef, out ICoordTransform toOrig, out ICoordTransform toNew, out ProjectionQuality projQuality);
            IRasterReaderWriter reader = ProjectedRasterReader.CreateProjectedReader(projectedInfo, toOrig, toNew, projQuality, resampleType, sharedLevels.Resource.GetFullRasterOffer(), sharedLevels.OfferShare(), 0, null, useDynamicLevelOffset);
            if (!extent.Extent.isEmpty)
            {
                // The range is computed on the projected reader's grid, because extent is
                // expressed in the target reference system.
                indexExtent = reader.Info.getRelevantPixelRange(extent.Extent);
            }
            return reader;
        }
    }
    /// <summary>
    /// Adapts a reader to the grid in info. Equal information returns the raw reader untouched. The
    /// same or a non-transformable reference yields a resampling reader, and a different
    /// transformable reference yields a projected reader at medium projection quality. In the last
    /// two cases the raw reader's raster is opened with cacheManager and mode and shared through
    /// SharedRastersPool.Default.
    /// </summary>
    public static IRasterReaderWriter WrapWithMatchingReader(IRasterReaderWriter rawReader, RasterInformation info, ResamplingTypes resampleType, ThreadSafeCacheManager cacheManager = null, BandDataMode? mode = null, bool useDynamicLevelOffset = false)
    {
        if (RasterInformation.IsEqual(info, rawReader.Info))
        {
            return rawReader;
        }
        IRasterReaderWriter reader;
        if (SpatRefHelpers.IsEqualOrCannotTransform(info.SpatRef, rawReader.Info.SpatRef))
        {
            // OfferShare hands the new reader its own share before the using block disposes this
            // one.
            using (SharedUsage<DataRaster> sharedRaster = SharedRastersPool.Default.MakeShared(rawReader.GetRaster(true, cacheManager, mode)))
            {
                reader = ResampledRasterReader.CreateResampledReader(info, sharedRaster.OfferShare(), resampleType);
            }
        }
        else
        {
            using (SharedUsage<DataRaster> sharedRaster = SharedRastersPool.Default.MakeShared(rawReader.GetRaster(true, cacheManager, mode)))
            {
                // The two transforms are built from the same pair of references in opposite orders
                // and passed as toOrig and toNew.
                ICoordTransform toOrig = SpatRefHelpers.GetReprojectionTransform(sharedRaster.Resource.SpatRef, info.SpatRef);
                ICoordTransform toNew = SpatRefHelpers.GetReprojectionTransform(info.SpatRef, sharedRaster.Resource.SpatRef);
                reader = ProjectedRasterReader.CreateProjectedReader(info, toOrig, toNew, ProjectionQuality.Medium, resampleType, sharedRaster.OfferShare(), null, useDynamicLevelOffset: useDynamicLevelOffset);
            }
        }
        return reader;
    }
    #endregion
    /// <summary>
    /// Opens the file through the provider walk and wraps the reader in ManagedRasterLevels with
    /// resampleType and the given cache manager; open exceptions propagate unchanged.
    /// </summary>
    public static ManagedRasterLevels OpenRasterLevels(string fileName, ResamplingTypes resampleType, ThreadSafeCacheManager manager, IAskToCreatePyramid askToCreatePyramid, bool editMode, string[] openOptions = null)
    {
        return ManagedRasterLevels.Create(OpenRasterReader(fileName, editMode, openOptions, askToCreatePyramid), true, resampleType, manager);
    }
    /// <summary>
    /// Convenience overload without open options.
    /// </summary>
    public static SharedUsage<ManagedRasterLevels> OpenRasterLevelsShared(SharedRasterLevelsPool cache, string fileName, ResamplingTypes levelResampleType, IAskToCreatePyramid askToCreatePyramid) => OpenRasterLevelsShared(cache, fileName, openOptions: null, levelResampleType, askToCreatePyramid);
    /// <summary>
    /// Returns a pooled share when the cache already holds levels for the same file, open options
    /// and resampling type. Otherwise it opens the file read-only, builds the levels and registers
    /// them in the cache before returning the new share.
    /// </summary>
    public static SharedUsage<ManagedRasterLevels> OpenRasterLevelsShared(SharedRasterLevelsPool cache, string fileName, string[] openOptions, ResamplingTypes levelResampleType, IAskToCreatePyramid askToCreatePyramid)
    {
        if (cache.TryGetOpenedRasterLevels(fileName, openOptions, levelResampleType, out SharedUsage<ManagedRasterLevels> cached))
        {
            return cached;
        }
        ManagedRasterLevels loaded = ManagedRasterLevels.Create(OpenRasterReader(fileName, false, openOptions, askToCreatePyramid), levelResampleType);
        return cache.MakeShared(loaded);
    }
    /// <summary>
    /// Uses nearest-neighbour resampling for both the matching reader and the levels.
    /// </summary>
    public static ManagedRasterLevels OpenMatchingRasterLevels(string fileName, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, DEnvelope extent, ThreadSafeCacheManager manager, bool useDynamicLevelOffset, out IndexExtent? indexExtent) => OpenMatchingRasterLevels(fileName, openOptions, askToCreatePyramid, extent, ResamplingTypes.NearestNeighbor,  useDynamicLevelOffset, manager, out indexExtent);
    /// <summary>
    /// Opens a reader matched to extent, as in OpenMatchingRasterReader, and wraps it in levels
    /// with the same resampleType; indexExtent comes from that open.
    /// </summary>
    public static ManagedRasterLevels OpenMatchingRasterLevels(string fileName, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, DEnvelope extent, ResamplingTypes resampleType, bool useDynamicLevelOffset, ThreadSafeCacheManager manager, out IndexExtent? indexExtent)
    {
        return ManagedRasterLevels.Create(OpenMatchingRasterReader(fileName, openOptions, askToCreatePyramid, extent, resampleType, useDynamicLevelOffset, out indexExtent), true, resampleType, manager);
    }
    /// <summary>
    /// Creates a raster with a null connection and optimal options and returns its DataRaster view,
    /// passing false as the first GetRaster argument like the other create paths here.
    /// </summary>
    public static DataRaster CreateTmpRaster(RasterInformation info, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return CreateTempRasterReader(info).GetRaster(false, manager, mode);
    }
    /// <summary>
    /// The cast to IRasterReaderWriter&lt;TPixelType&gt; throws InvalidCastException when the
    /// writer returned by the provider does not implement that interface for TPixelType.
    /// </summary>
    public static DataRaster<TPixelType, TBandData> CreateTmpRaster<TPixelType, TBandData>(RasterInformation info, ThreadSafeCacheManager manager = null) where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
    {
        IRasterReaderWriter<TPixelType> reader = (IRasterReaderWriter<TPixelType>)CreateRasterWriter(null, info, RasterCreationOptions.Optimal);
        return reader.GetRaster<TBandData>(false, manager);
    }
    /// <summary>
    /// With the optimal creation options.
    /// </summary>
    public static DataRaster<TPixelType, TBandData> CreateRaster<TPixelType, TBandData>(string fileName, RasterInformation info)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
        => CreateRaster<TPixelType, TBandData>(fileName, info, RasterCreationOptions.Optimal);
    /// <summary>
    /// Same cast rule as the generic CreateTmpRaster, with a caller-chosen file name and creation
    /// options.
    /// </summary>
    public static DataRaster<TPixelType, TBandData> CreateRaster<TPixelType, TBandData>(string fileName, RasterInformation info, RasterCreationOptions creationOptions, ThreadSafeCacheManager manager = null)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        IRasterReaderWriter<TPixelType> reader = (IRasterReaderWriter<TPixelType>)CreateRasterWriter(fileName, info, creationOptions);
        return reader.GetRaster<TBandData>(false, manager);
    }
    /// <summary>
    /// With the optimal creation options.
    /// </summary>
    public static DataRaster CreateRaster(string fileName, RasterInformation info) => CreateRaster(fileName, info, RasterCreationOptions.Optimal);
    /// <summary>
    /// Non-generic creation path used by every derived-raster helper below: the provider walk, then
    /// the DataRaster view with the given cache manager and band data mode.
    /// </summary>
    public static DataRaster CreateRaster(string fileName, RasterInformation info, RasterCreationOptions creationOptions, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return CreateRasterWriter(fileName, info, creationOptions).GetRaster(false, manager, mode);
    }
    /// <summary>
    /// Computes a common grid for the rasters and writes it, with the rasters, as VRT XML at
    /// vrtFilePath. The grid uses the smallest cell size per axis, the union of extents, the
    /// largest pixel type by enum order, the first non-null no-data value and the shared band
    /// count. A reference or band-count mismatch throws before anything is written.
    /// </summary>
    public static void CreateMosaicVrt(string vrtFilePath, List<DataRaster> rasters)
    {
        DVector2 minCellSize = new DVector2(double.MaxValue, double.MaxValue);
        ISpatRef spatRef = null;
        Extent extent = Extent.Empty;
        RasterPixelType pixelType = RasterPixelType.PT_UNKNOWN;
        double? noDataValue = null;
        int bandCount = -1;

        foreach (DataRaster raster in rasters)
        {
            if (minCellSize.X > raster.CellSize.X)
            {
                minCellSize.X = raster.CellSize.X;
            }

            if (minCellSize.Y > raster.CellSize.Y)
            {
                minCellSize.Y = raster.CellSize.Y;
            }

            // Each raster is checked against the reference accepted from the previous one and then
            // becomes the reference for the next.
            if (SpatRefHelpers.IsEqualOrCannotTransform(spatRef, raster.SpatRef))
            {
                spatRef = raster.SpatRef;
            }
            else
            {
                throw new Exception("All rasters must have the same spatial reference.");
            }

            extent.Union(raster.Extent);
            // Pixel types are compared by enum value, starting from PT_UNKNOWN, so the result is
            // the type with the highest value.
            if (raster.PixelType > pixelType)
            {
                pixelType = raster.PixelType;
            }

            // Only the first raster that has a no-data value sets it; later values are ignored
            // even if they differ.
            if (noDataValue == null)
            {
                noDataValue = raster.NullableNoDataValue;
            }

            if (bandCount == -1)
            {
                bandCount = raster.BandCount;
            }
            else if (bandCount != raster.BandCount)
            {
                throw new Exception("All rasters must have the same band count.");
            }
        }

        // Size in cells is the union extent divided by the smallest cell size on each axis.
        // Example: a union 1000 units wide with cell widths 2 and 5 gives minCellSize.X = 2 and a
        // width of 500 cells.
        RasterInformation info = new RasterInformation(Round.Int(extent.Width / minCellSize.X), Round.Int(extent.Height / minCellSize.Y), pixelType, noDataValue, bandCount, extent.Min, minCellSize, spatRef);
        VRTDataset vRTDataset = new VRTDataset(vrtFilePath, info, rasters.ToArray());
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(VRTDataset));
        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
        // Mapping the empty prefix to the empty namespace makes XmlSerializer leave out its
        // default xsi and xsd namespace declarations.
        ns.Add("", "");
        using StreamWriter streamWriter = new StreamWriter(vrtFilePath);
        xmlSerializer.Serialize(streamWriter, vRTDataset, ns);
    }

    /// <summary>
    /// Opens without open options and never asks to create pyramids.
    /// </summary>
    public static DataRaster OpenRasterFromFile(string fileName, bool edit)
    {
        return OpenRasterFromFile(fileName, edit, NeverCreatePyramid.Instance, null, null);
    }
    public static DataRaster OpenRasterFromFile(string fileName, bool edit, IAskToCreatePyramid askToCreatePyramid, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return OpenRasterFromFile(fileName, edit, null, askToCreatePyramid, manager, mode);
    }
    /// <summary>
    /// Opens through the provider walk and returns the reader's DataRaster view, passing true as
    /// the first GetRaster argument like the other open paths.
    /// </summary>
    public static DataRaster OpenRasterFromFile(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return OpenRasterReader(fileName, edit, openOptions, askToCreatePyramid).GetRaster(true, manager, mode);
    }
    /// <summary>
    /// Returns a pooled share for the same file and open options when one exists. Otherwise it
    /// opens read-only without pyramid creation and registers the result.
    /// </summary>
    public static SharedUsage<DataRaster> OpenRasterFromFileShared(SharedRastersPool cache, string fileName, string[] openOptions = null)
    {
        if (cache.TryGetOpenedRaster(fileName, openOptions, out SharedUsage<DataRaster> cached))
        {
            return cached;
        }
        DataRaster loaded = OpenRasterFromFile(fileName, false, openOptions, NeverCreatePyramid.Instance);
        return cache.MakeShared(loaded);
    }
    /// <summary>
    /// Opens a reader matched to info with resampleType and returns its DataRaster view.
    /// </summary>
    public static DataRaster OpenMatchingRasterFromFile(RasterInformation info, ResamplingTypes resampleType, string fileName, string[] openOptions, IAskToCreatePyramid askToCreatePyramid, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return OpenMatchingRasterReader(fileName, openOptions, askToCreatePyramid, info, resampleType).GetRaster(true, manager, mode);
    }
    /// <summary>
    /// Keeps the source pixel type.
    /// </summary>
    public static DataRaster CreateCopy(ProcessInfo processInfo, DataRaster orig, string fileName, RasterCreationOptions creationOptions, bool computeStatsAndHist = false, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return CreateCopy(processInfo, orig, orig.PixelType, fileName, creationOptions, computeStatsAndHist, requestImmediateWrite, manager, mode);
    }
    /// <summary>
    /// A null mapping copies all source bands.
    /// </summary>
    public static DataRaster CreateCopy(ProcessInfo processInfo, DataRaster orig, RasterPixelType newPixelType, string fileName, RasterCreationOptions creationOptions, bool computeStatsAndHist = false, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return CreateCopy(processInfo, orig, null, newPixelType, fileName, creationOptions, computeStatsAndHist, requestImmediateWrite, manager, mode);
    }
    /// <summary>
    /// Keeps the source no-data value.
    /// </summary>
    public static DataRaster CreateCopy(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, RasterPixelType newPixelType, string fileName, RasterCreationOptions creationOptions, bool computeStatsAndHist = false, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        return CreateCopy(processInfo, orig, bandMapping, newPixelType, orig.NullableNoDataValue, fileName, creationOptions, computeStatsAndHist, requestImmediateWrite, manager, mode);
    }
    /// <summary>
    /// Creates a raster with orig's geometry and reference, newPixelType, newNoDataValue and one
    /// band per mapping entry, then copies the mapped bands into it from cell (0, 0). A mapping
    /// with two entries gives a two-band copy. With computeStatsAndHist, statistics, block
    /// statistics and the histogram are saved when the raster is disposed. If creation or copying
    /// throws, the partial raster is discarded and the exception rethrown.
    /// </summary>
    public static DataRaster CreateCopy(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, RasterPixelType newPixelType, double? newNoDataValue, string fileName, RasterCreationOptions creationOptions, bool computeStatsAndHist = false, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
    {
        DataRaster raster = null;
        try
        {
            // A null mapping becomes the default mapping for every source band, so the copy has
            // orig.BandCount bands.
            bandMapping ??= RasterHelpers.GetDefaultMapping(orig.BandCount);
            RasterInformation info = new RasterInformation(orig, newPixelType, newNoDataValue, bandMapping.Length);

            //create and write
            raster = CreateRaster(fileName, info, creationOptions, manager, mode);
            if (computeStatsAndHist)
            {
                raster.SaveSeparateStatsWhenDisposing = true;
                raster.SaveBlockStatsWhenDisposing = true;
                raster.SaveHistogramWhenDisposing = true;
            }
            //Force fully including cols and rows
            raster.InsertData(processInfo, orig, bandMapping, true, new Index2(0, 0), requestImmediateWrite);
            return raster;
        }
        catch
        {
            // raster is still null when CreateRaster itself threw, so nothing is discarded then.
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Chip of all source bands; keepSkewGcpRpcIfFullExtent is passed on as keepSkewGcpRpc.
    /// </summary>
    public static DataRaster CreateChip(ProcessInfo processInfo, DataRaster orig, string fileName, IndexExtent indexExtent, RasterCreationOptions creationOptions, ThreadSafeCacheManager manager = null, BandDataMode? bandDataMode = null, RasterPixelType? pixelType = null, double? noDataValue = null, bool clampIndexExtent = true, bool keepBlockStats = false, bool requestImmediateWrite = false, bool keepSkewGcpRpcIfFullExtent = false)
    {
        return CreateChip(processInfo, orig, null, fileName, indexExtent, creationOptions, manager, bandDataMode, pixelType, noDataValue, clampIndexExtent, keepBlockStats, requestImmediateWrite, keepSkewGcpRpcIfFullExtent);
    }

    /// <summary>
    /// Creates a raster covering indexExtent of orig and copies the mapped bands into it. With
    /// clampIndexExtent the chip shrinks to the part inside the source. Without it, the chip keeps
    /// the requested size and the source data is written at an offset. Pixel type and no-data
    /// default to the source's when not given.
    /// </summary>
    public static DataRaster CreateChip(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, string fileName, IndexExtent indexExtent, RasterCreationOptions creationOptions, ThreadSafeCacheManager manager = null, BandDataMode? bandDataMode = null, RasterPixelType? pixelType = null, double? noDataValue = null, bool clampIndexExtent = true, bool keepBlockStats = false, bool requestImmediateWrite = false, bool keepSkewGcpRpc = false)
    {
        bandMapping ??= RasterHelpers.GetDefaultMapping(orig.BandCount);

        IndexExtent clampedIndexExtent = indexExtent;
        // The clamped range is always computed because it is the source range handed to
        // InsertData, even when the chip itself is not clamped.
        orig.ClampIndexExtent(ref clampedIndexExtent);

        // Calculate offset for chipExtent - if not clamping (i.e. chipExtent is larger on one or both sides),
        // parts will be outside of existing image
        int x0 = 0;
        int y0 = 0;
        // Only negative starts produce an offset; a range that overhangs the far edge keeps offset
        // 0. Example: start (-5, 3) gives x0 = 5 and y0 = 0, so source column 0 lands in chip
        // column 5.
        if (clampIndexExtent)
        {
            indexExtent = clampedIndexExtent;
        }
        else
        {
            if (indexExtent.Start.X < 0)
            {
                x0 = -indexExtent.Start.X;
            }

            if (indexExtent.Start.Y < 0)
            {
                y0 = -indexExtent.Start.Y;
            }
        }

        // The origin comes from the possibly unclamped range, so it can lie outside the source
        // extent.
        DVector2 min = orig.getExtent(indexExtent).Min;
        RasterPixelType px = orig.PixelType;
        if (pixelType != null)
        {
            px = pixelType.GetValueOrDefault();
        }

        double? noData = orig.NullableNoDataValue;
        if (noDataValue != null)
        {
            noData = noDataValue;
        }

        // Skew, GCPs and RPC parameters are adjusted to the chip range only when keepSkewGcpRpc is
        // set; otherwise null is passed for them. Cell size and reference are the source's.
        RasterInformation info = new RasterInformation(indexExtent.Width, indexExtent.Height, px, noData, bandMapping.Length, min, orig.CellSize, keepSkewGcpRpc ? orig.Skew?.GetAdjustedSkew(indexExtent) : null, keepSkewGcpRpc ? orig.Gcps?.GetAdjustedGcps(indexExtent) : null, keepSkewGcpRpc ? orig.RpcParameters?.GetAdjustedRpcParameters(indexExtent) : null, orig.SpatRef);

        //create and write
        DataRaster raster = CreateRaster(fileName, info, creationOptions, manager, bandDataMode);
        // Turns on computing block statistics whenever a block of the new raster is unloaded.
        if (keepBlockStats)
        {
            raster.EnableComputeBlockStatsWhenUnloadingBlock();
        }
        raster.InsertData(processInfo, orig, bandMapping, true, new Index2(x0, y0), clampedIndexExtent, requestImmediateWrite);
        return raster;
    }
    /// <summary>
    /// Creates the output grid for filtering orig with filterKernel and lets the source write the
    /// filtered mapped bands into it; a failure discards the partial output.
    /// </summary>
    public static DataRaster CreateFilteredVersion(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, FilterKernel filterKernel, RasterPixelType pixelType, double? noDataValue, string fileName, RasterCreationOptions creationOptions, ThreadSafeCacheManager manager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            bandMapping ??= RasterHelpers.GetDefaultMapping(orig.BandCount);
            RasterInformation info;
            // A kernel with an even size has no centre cell, so on that axis the output has one
            // cell fewer and its origin moves by half a cell. Example: a 4 x 3 kernel on a 1000 x
            // 800 raster with 2-unit cells gives a 999 x 800 output whose origin X is 1 unit
            // greater.
            bool evenWidth = ((filterKernel.FilterSize.X % 2) == 0);
            bool evenHeight = ((filterKernel.FilterSize.Y % 2) == 0);
            if (evenWidth || evenHeight)
            {
                int filterWidth = orig.Width;
                int filterHeight = orig.Height;
                DVector2 min = orig.Origin;
                if (evenWidth)
                {
                    filterWidth -= 1;
                    min.X += 0.5 * orig.CellSize.X;
                }

                if (evenHeight)
                {
                    filterHeight -= 1;
                    min.Y += 0.5 * orig.CellSize.Y;
                }

                info = new RasterInformation(filterWidth, filterHeight, pixelType, noDataValue, bandMapping.Length, min, orig.CellSize, orig.SpatRef);
            }
            else
            {
                info = new RasterInformation(orig, pixelType, noDataValue, bandMapping.Length);
            }

            raster = CreateRaster(fileName, info, creationOptions, manager, bandDataMode);
            orig.CreateFilteredVersion(processInfo, bandMapping, raster, filterKernel);
            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Converts an extent and cell counts into an origin and a cell size; an empty extent means the
    /// whole source. Example: an extent of 1000 by 500 units with width 200 and height 100 gives 5
    /// by 5 unit cells at the extent's minimum corner.
    /// </summary>
    public static DataRaster CreateResampledVersion(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, Extent extent, int width, int height, ResamplingTypes type, double noDataThresh, RasterPixelType pixelType, string fileName, RasterCreationOptions creationOptions, bool computeStatsAndHist = false, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? bandDataMode = null)
    {
        if (extent.isEmpty)
        {
            extent = orig.Extent;
        }

        DVector2 min = new DVector2(extent.Min.X, extent.Min.Y);
        DVector2 cellSize = new DVector2(extent.Diag.X / width, extent.Diag.Y / height);
        return CreateResampledVersion(processInfo, orig, bandMapping, min, cellSize, width, height, type, noDataThresh, pixelType, fileName, creationOptions, computeStatsAndHist, requestImmediateWrite, manager, bandDataMode);
    }
    /// <summary>
    /// New raster of width x height cells of cellSize from origin (lower-left corner), in the
    /// source's reference system and no-data value, filled by resampling the mapped source bands.
    /// </summary>
    public static DataRaster CreateResampledVersion(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, DVector2 origin, DVector2 cellSize, int width, int height, ResamplingTypes type, double noDataThresh, RasterPixelType pixelType, string fileName, RasterCreationOptions creationOptions, bool computeStatsAndHist = false, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            bandMapping ??= RasterHelpers.GetDefaultMapping(orig.BandCount);
            // No-data is the source's in every call; this overload has no parameter to change it.
            RasterInformation info = new RasterInformation(width, height, pixelType, orig.NullableNoDataValue, bandMapping.Length, origin, cellSize, orig.SpatRef);
            raster = CreateRaster(fileName, info, creationOptions, manager, bandDataMode);
            if (computeStatsAndHist)
            {
                raster.SaveSeparateStatsWhenDisposing = true;
                raster.SaveBlockStatsWhenDisposing = true;
                raster.SaveHistogramWhenDisposing = true;
            }
            // Resamples into the whole new raster and forwards noDataThresh to the insert.
            raster.InsertResampled(processInfo, orig, bandMapping, type, noDataThresh, true, raster.getFullIndexExtent(), requestImmediateWrite);
            return raster;
        }
        catch
        {
            raster?.Discard();
            throw;
        }
    }
    /// <summary>
    /// Creates a raster from transformedInfo with its band count replaced by the mapping length,
    /// then fills it by transforming orig with transf. A failure discards the partial output.
    /// </summary>
    public static DataRaster CreateTransformedVersion(ProcessInfo processInfo, DataRaster orig, int[] bandMapping, ICoordTransform transf, RasterInformation transformedInfo, ProjectionQuality projectionQuality, ResamplingTypes type, double noDataThresh, string fileName, RasterCreationOptions creationOptions, bool requestImmediateWrite = false, ThreadSafeCacheManager manager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            bandMapping ??= RasterHelpers.GetDefaultMapping(orig.BandCount);
            raster = CreateRaster(fileName, new RasterInformation(transformedInfo, bandMapping.Length), creationOptions, manager, bandDataMode);
            //force adding boarder
            raster.InsertTransformed(processInfo, transf, orig, bandMapping, projectionQuality, type, noDataThresh, false, raster.getFullIndexExtent(), requestImmediateWrite);
            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Creates an 8-bit raster over indexExtent of the DEM and shades it from the DEM's first band
    /// only. Lighting parameters, the optional ramp and zMin/zMax go straight to that band's
    /// CreateHillShade. The output has no no-data value, and a failure discards it.
    /// </summary>
    public static DataRaster CreateHillShade(ProcessInfo processInfo, DataRaster dem, string filepath, ColorRamp ramp, int channelCnt, double exaggeration, double azimuth, double altitude, DVector3 V, double ambient, double specular, double shininess, double stdDevFac, RasterCreationOptions creationOptions, IndexExtent? indexExtent = null, double? zMin = null, double? zMax = null, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            // A non-positive channel count is chosen from the ramp: 1 band without a ramp, 3 with
            // one.
            if (channelCnt <= 0)
            {
                channelCnt = ramp == null ? 1 : 3;
            }

            // Index extents use inclusive end indices, so (0, 0, Width - 1, Height - 1) is the
            // full DEM.
            indexExtent ??= new IndexExtent(0, 0, dem.Width - 1, dem.Height - 1);
            raster = CreateRaster(filepath, new RasterInformation(indexExtent.Value.Width, indexExtent.Value.Height, RasterPixelType.PT_UCHAR, null, channelCnt, dem.getExtent(indexExtent).Min, dem.CellSize, dem.SpatRef), creationOptions, cacheManager, bandDataMode);
            dem[0].CreateHillShade(processInfo, raster, ramp, exaggeration, azimuth, altitude, V, ambient, specular, shininess, stdDevFac, zMin, zMax);
            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Writes a three-band 8-bit stereo image on the ortho's grid. For each pixel it samples the
    /// DEM height at the same map position and shifts the ortho's first band horizontally in
    /// proportion to the height above focus. Band 0 takes the sample shifted one way, and bands 1
    /// and 2 take the sample shifted the other way. Cells with no DEM height are 0 in all bands.
    /// The created raster is disposed before returning, whether or not the loop completes.
    /// </summary>
    public static void CreateAnaglyph(ProcessInfo processInfo, string file, DataRaster dem, DataRaster ortho, double focus, double min, double max, double baseLength, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Anaglyph_Raster, ProgressStyle.Continuous))
        {
            using (IBandPixels demData = dem[0].GetPixels())
            {
                using (IBandPixels orthoData = ortho[0].GetPixels())
                {
                    double noDataValue = demData.Info.DoubleNoDataValue;
                    // Pixels of shift per height unit, scaled so the larger height range around
                    // focus maps to baseLength in map units. Example: focus 500, min 300, max 900,
                    // baseLength 20 and cell width 0.5 give 20 / 400 / 0.5 = 0.1, so a height of
                    // 700 shifts by 20 pixels each way.
                    double disparityFac = baseLength / Math.Max(focus - min, max - focus) / ortho.CellSize.X;
                    // The anaglyph copies the ortho's geometry, so anaglyph pixel (x, y) is also
                    // ortho pixel (x, y) and the ortho is sampled without a map conversion.
                    DataRaster anaglyph = CreateRaster(file, new RasterInformation(ortho, RasterPixelType.PT_UCHAR, null, 3), creationOptions, cacheManager, bandDataMode);
                    try
                    {
                        using (RasterPixels anaglyphData = anaglyph.GetPixels())
                        {
                            double progress = 0.0;
                            // Progress advances by 1/Height per row and reaches 1.0 after the last
                            // row.
                            double progressInc = 1.0 / anaglyph.Height;
                            for (int y = 0; y < anaglyph.Height; y++)
                            {
                                for (int x = 0; x < anaglyph.Width; x++)
                                {
                                    DVector2 pos1 = anaglyph.PixelToMap(x, y);
                                    DVector2 pos2 = dem.MapToDPixel(pos1);
                                    // The DEM can have a different grid, so it is reached through
                                    // map coordinates and sampled bilinearly at a fractional pixel
                                    // position.
                                    double height = demData.GetBilinear(pos2.X, pos2.Y);
                                    // Exact comparison: only a bilinear result equal to the
                                    // no-data value counts as missing.
                                    if (height != noDataValue)
                                    {
                                        double disparity = (height - focus) * disparityFac;
                                        // Values are capped at 255 for the 8-bit output; no lower
                                        // bound is applied.
                                        double valLeft = Math.Min(255.0, orthoData.GetBilinear(x + disparity, y));
                                        double valRight = Math.Min(255.0, orthoData.GetBilinear(x - disparity, y));
                                        anaglyphData[0].SetDouble(x, y, valRight);
                                        anaglyphData[1].SetDouble(x, y, valLeft);
                                        anaglyphData[2].SetDouble(x, y, valLeft);
                                    }
                                    else
                                    {
                                        anaglyphData[0].SetDouble(x, y, 0);
                                        anaglyphData[1].SetDouble(x, y, 0);
                                        anaglyphData[2].SetDouble(x, y, 0);
                                    }
                                }

                                progress += progressInc;
                                pb?.SetProgress(progress);
                            }
                        }
                    }
                    finally
                    {
                        if (anaglyph != null)
                        {
                            anaglyph.Dispose();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Colour variant of CreateAnaglyph that reads the first three ortho bands. For each cell with
    /// a DEM height, band 0 is a weighted grey (0.3, 0.4, 0.3) of the colour sampled at x -
    /// disparity. Bands 1 and 2 mix red with green or blue (0.25 / 0.75) from the colour sampled at
    /// x + disparity. The shift signs are the reverse of CreateAnaglyph's. Cells without a DEM
    /// height are not written, and results are not capped at 255.
    /// </summary>
    public static void CreateAnaglyphFromRgb(ProcessInfo processInfo, string file, DataRaster demRaster, DataRaster orthoRaster, double focusHeight, double minHeight, double maxHeight, double baseLength, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Anaglyph_Raster, ProgressStyle.Continuous))
        {
            IBand demBand = demRaster[0];
            double noDataValue = demBand.Info.DoubleNoDataValue;
            // Same pixels-per-height-unit factor as in CreateAnaglyph.
            double disparityFactor = baseLength / Math.Max(focusHeight - minHeight, maxHeight - focusHeight) / orthoRaster.CellSize.X;
            DataRaster anaglyph = CreateRaster(file, new RasterInformation(orthoRaster, RasterPixelType.PT_UCHAR, null, 3), creationOptions, cacheManager, bandDataMode);
            try
            {
                using (IBandPixels demData = demBand.GetPixels())
                {
                    using (RasterPixels orthoData = orthoRaster.GetPixels())
                    {
                        using (RasterPixels anaglyphData = anaglyph.GetPixels())
                        {
                            DVector2 positionInAnaglyph;
                            DVector2 positionInDem;
                            double heightFromDem;
                            double disparity;
                            // Reused for every cell; all three channels are overwritten on each
                            // write, so no value carries over between cells.
                            ColorValue colorRight = new ColorValue();
                            ColorValue colorLeft = new ColorValue();
                            ColorValue colorLeftGray = new ColorValue();
                            double progress = 0.0;
                            double progressInc = 1.0 / anaglyph.Height;
                            for (int y = 0; y < anaglyph.Height; y++)
                            {
                                for (int x = 0; x < anaglyph.Width; x++)
                                {
                                    positionInAnaglyph = anaglyph.PixelToMap(x, y);
                                    positionInDem = demRaster.MapToDPixel(positionInAnaglyph);
                                    heightFromDem = demData.GetBilinear(positionInDem.X, positionInDem.Y);
                                    if (heightFromDem != noDataValue)
                                    {
                                        disparity = (heightFromDem - focusHeight) * disparityFactor;

                                        colorLeft.Red = orthoData[0].GetBilinear(x - disparity, y);
                                        colorLeft.Green = orthoData[1].GetBilinear(x - disparity, y);
                                        colorLeft.Blue = orthoData[2].GetBilinear(x - disparity, y);

                                        colorRight.Red = orthoData[0].GetBilinear(x + disparity, y);
                                        colorRight.Green = orthoData[1].GetBilinear(x + disparity, y);
                                        colorRight.Blue = orthoData[2].GetBilinear(x + disparity, y);

                                        colorLeftGray.Red = 0.3 * colorLeft.Red + 0.4 * colorLeft.Green + 0.3 * colorLeft.Blue;
                                        colorLeftGray.Green = 0.25 * colorRight.Red + 0.75 * colorRight.Green;
                                        colorLeftGray.Blue = 0.25 * colorRight.Red + 0.75 * colorRight.Blue;

                                        anaglyphData[0].SetDouble(x, y, colorLeftGray.Red);
                                        anaglyphData[1].SetDouble(x, y, colorLeftGray.Green);
                                        anaglyphData[2].SetDouble(x, y, colorLeftGray.Blue);

                                    }
                                }

                                progress += progressInc;
                                pb?.SetProgress(progress);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (anaglyph != null)
                {
                    anaglyph.Dispose();
                }
            }
        }
    }
    /// <summary>
    /// Uses Color.Empty as the fallback, so any value missing from colors throws and the output is
    /// discarded; no alpha band is written.
    /// </summary>
    public static DataRaster CreateWithColorMap(IBand band, string fileName, Dictionary<int, Color> colors, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        return CreateWithColorMap(band, fileName, false, colors, Color.Empty, creationOptions, cacheManager, bandDataMode);
    }
    /// <summary>
    /// Creates an 8-bit raster with the band's geometry and 3 bands, or 4 with useAlpha, and writes
    /// each cell's colour looked up by its integer value. The loop runs column by column.
    /// </summary>
    public static DataRaster CreateWithColorMap(IBand band, string fileName, bool useAlpha, Dictionary<int, Color> colors, Color undefinedColor, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        RasterInformation info = band.Info;
        // The colour output gets no no-data value.
        DataRaster raster = CreateRaster(fileName, new RasterInformation(info, RasterPixelType.PT_UCHAR, null, useAlpha ? 4 : 3), creationOptions, cacheManager, bandDataMode);
        try
        {
        using (IBandPixels classData = band.GetPixels())
        {
            using (RasterPixels colorData = raster.GetPixels())
            {
                for (int x = 0; x < info.Width; x++)
                {
                    for (int y = 0; y < info.Height; y++)
                    {
                        int value = classData.GetInt(x, y);
                        // A value missing from the map uses undefinedColor; if that is Color.Empty
                        // the method throws and the created raster is discarded.
                        if (!colors.TryGetValue(value, out Color col))
                        {
                            if (!undefinedColor.IsEmpty)
                            {
                                col = undefinedColor;
                            }
                            else
                            {
                                throw new Exception($"No color defined for value {value}");
                            }
                        }

                        colorData[0].SetByte(x, y, col.R);
                        colorData[1].SetByte(x, y, col.G);
                        colorData[2].SetByte(x, y, col.B);

                        if (useAlpha)
                        {
                            colorData[3].SetByte(x, y, col.A);
                        }
                    }
                }

                // Returning inside the using blocks disposes both pixel accessors before the
                // raster reaches the caller.
                return raster;
            }
        }
        }
        catch
        {
            // Any failure, including an undefined colour, discards the partially written raster
            // before rethrowing.
            raster.Discard();
            throw;
        }
    }
    /// <summary>
    /// Creates slope percentage map from input DEM
    /// </summary>
    /// <returns>New DataRaster with created slope percentage map. Must be disposed after use</returns>
    public static DataRaster CreateSlopePerc(ProcessInfo processInfo, DataRaster dem, string filepath, Extent extent, RasterPixelType newPixelType, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            // The requested extent is turned into a DEM pixel range and back, so the output aligns
            // with DEM cells and its origin is that range's minimum corner.
            IndexExtent newRange = dem.getRelevantPixelRange(extent);
            extent = dem.getExtent(newRange);
            // Single band with 255 as no-data; the DEM's first band computes the slope over the
            // same range.
            raster = CreateRaster(filepath, new RasterInformation(newRange.Width, newRange.Height, newPixelType, 255.0, 1, extent.Min, dem.CellSize, dem.SpatRef), creationOptions, cacheManager, bandDataMode);
            dem[0].CreateSlopePerc(processInfo, raster[0], newRange);
            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Creates slope degree map from input DEM
    /// </summary>
    /// <returns>New DataRaster with created slope degree map. Must be disposed after use</returns>
    public static DataRaster CreateSlopeDegree(ProcessInfo processInfo, DataRaster dem, string filepath, Extent extent, RasterPixelType newPixelType, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            IndexExtent newRange = dem.getRelevantPixelRange(extent);
            extent = dem.getExtent(newRange);
            // Same grid and 255 no-data as CreateSlopePerc; only the band computation differs.
            raster = CreateRaster(filepath, new RasterInformation(newRange.Width, newRange.Height, newPixelType, 255.0, 1, extent.Min, dem.CellSize, dem.SpatRef), creationOptions, cacheManager, bandDataMode);
            dem[0].CreateSlopeDegree(processInfo, raster[0], newRange);
            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Creates a raster with values from 0 to 360 containing the aspect in azimuth values.
    /// 0 = north, 90 = east, 180 = south, 270 = west
    /// </summary>
    /// <returns>New DataRaster with created aspect map. Must be disposed after use</returns>
    public static DataRaster CreateAspect(ProcessInfo processInfo, DataRaster dem, string filepath, Extent extent, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            IndexExtent newRange = dem.getRelevantPixelRange(extent);
            extent = dem.getExtent(newRange);
            // Float output with -1 as no-data, which lies outside the 0 to 360 aspect range, so it
            // cannot be mistaken for a real result.
            raster = CreateRaster(filepath, new RasterInformation(newRange.Width, newRange.Height, RasterPixelType.PT_FLOAT, -1.0, 1, extent.Min, dem.CellSize, dem.SpatRef), creationOptions, cacheManager, bandDataMode);
            dem[0].CreateAspect(processInfo, raster[0], newRange);
            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }
    /// <summary>
    /// Creates a raster shaped like the source and lets each source band write its buffered version
    /// into the matching output band over the chosen range. valToBuffer and buffer are passed on
    /// unchanged, and a failure discards the partial output.
    /// </summary>
    public static DataRaster CreateBufferedVersion(ProcessInfo processInfo, DataRaster source, string filePath, IndexExtent? sourceIndexExtent, double valToBuffer, int buffer, RasterCreationOptions creationOptions, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster raster = null;
        try
        {
            IndexExtent indexExtentToUse;
            RasterInformation info;
            // With a range, the output keeps the source's full width, height, pixel type, no-data,
            // band count, skew and reference, but takes its origin from the range's minimum
            // corner. Without one, the whole source range is used and the information is copied
            // from the source.
            if (sourceIndexExtent != null)
            {
                indexExtentToUse = sourceIndexExtent.GetValueOrDefault();
                Extent extentToUse = source.getExtent(indexExtentToUse);
                info = new RasterInformation(source.Width, source.Height, source.PixelType, source.NullableNoDataValue, source.BandCount, extentToUse.Min, source.CellSize, source.Skew, source.SpatRef);
            }
            else
            {
                indexExtentToUse = new IndexExtent(0, 0, source.Width - 1, source.Height - 1);
                info = new RasterInformation(source);
            }
            raster = CreateRaster(filePath, info, creationOptions, cacheManager, bandDataMode);
            for (int band = 0; band < source.BandCount; band++)
            {
                source[band].CreateBufferedVersion(processInfo, raster[band], indexExtentToUse, valToBuffer, buffer);
            }

            return raster;
        }
        catch
        {
            if (raster != null)
            {
                raster.Discard();
            }
            throw;
        }
    }

    /// <summary>
    /// Computes the grid for a mosaic of the items in spatRef and returns, through workingRasters,
    /// the items that fit on it. Items whose information cannot be projected are skipped and, with
    /// unloadNotWorkingItems, unloaded. The grid uses the smallest cell size per axis over the
    /// working items and covers their cell centres plus half a cell. It is snapped to the origin of
    /// a non-reprojected item that set the smallest Y cell size.
    /// </summary>
    public static RasterInformation GetMosaicInformation(List<VirtualRasterItem> rasters, int bandCount, RasterPixelType pixelType, double? noDataValue, ISpatRef spatRef, out List<VirtualRasterItem> workingRasters, bool unloadNotWorkingItems)
    {
        workingRasters = new(rasters.Count);
        DVector2 cellSize = new DVector2(double.MaxValue, double.MaxValue);
        Extent ext = Extent.Empty;
        DVector2 snapping = new DVector2(double.MaxValue, double.MaxValue);
        foreach (VirtualRasterItem item in rasters)
        {
            RasterInformation rasterInfo = item.RasterInfo;
            // An item whose reference equals spatRef or cannot be transformed is used as it is.
            bool needsReproject = !SpatRefHelpers.IsEqualOrCannotTransform(rasterInfo.SpatRef, spatRef);
            if (needsReproject)
            {
                try
                {
                    // A throw and a null result are treated alike: both skip the item.
                    rasterInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(rasterInfo, rasterInfo.NullableNoDataValue, spatRef, out _, out _, out _);
                }
                catch
                {
                    rasterInfo = null;
                }

                if (rasterInfo == null)
                {
                    if (unloadNotWorkingItems)
                    {
                        item.Unload();
                    }

                    continue;
                }
            }

            workingRasters.Add(item);
            if (cellSize.X > rasterInfo.CellSize.X)
            {
                cellSize.X = rasterInfo.CellSize.X;
            }

            // The snapping origin is taken only when an item sets a new smallest Y cell size and
            // needed no reprojection; a reprojected grid's origin is never used for alignment.
            if (cellSize.Y > rasterInfo.CellSize.Y)
            {
                cellSize.Y = rasterInfo.CellSize.Y;
                if (!needsReproject)
                {
                    snapping = rasterInfo.Origin;
                }
            }

            Extent rasterExt = rasterInfo.Extent;
            // Each extent is shrunk by half of its own cell, so the union is taken over cell
            // centres. Example: X from 0 to 100 with 10-unit cells contributes 5 to 95.
            rasterExt.Expand(-rasterInfo.CellSize.X / 2.0, -rasterInfo.CellSize.Y / 2.0, false);
            ext.Union(rasterExt);
        }

        // No working item, or only empty extents, gives a 1 x 1 grid with unit cells at a fixed
        // origin in spatRef.
        if (ext.isEmpty)
        {
            return new RasterInformation(1, 1, pixelType, noDataValue, bandCount, new DVector2(-9.9999999999999e+13, -9.9999999999999e+13), new DVector2(1.0, 1.0), spatRef);
        }

        // Growing by half of the smallest cell turns the centre union back into cell edges at the
        // mosaic's resolution. Example: a centre span of 5 to 95 with a smallest cell of 5 becomes
        // 2.5 to 97.5.
        ext.Expand(cellSize.X / 2.0, cellSize.Y / 2.0, false);
        if (snapping.X != double.MaxValue)
        {
            // Moves the minimum corner onto the grid defined by the snapping origin and cellSize,
            // so the mosaic lines up with that item's cells.
            ext.Min = RasterHelpers.GetSnappedOrigin(ext.Min, cellSize, snapping);
        }

        // Cell counts are the rounded extent size divided by the cell size on each axis.
        int width = Round.Int(ext.Width / cellSize.X);
        int height = Round.Int(ext.Height / cellSize.Y);
        return new RasterInformation(width, height, pixelType, noDataValue, bandCount, ext.Min, cellSize, spatRef);
    }
}
