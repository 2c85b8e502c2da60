using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Base (non-generic) raster data class
    /// Not Exactly just an interface but allows fast access to band arrays (of arbitrary data types) per index operation
    /// Researched a lot of variations to get the access speed that we have now, so don't just change or simplify it
    /// Not named [I]DataRaster because the DataRaster class implements multiple interfaces
    /// such as IDisposable (implemented by DataRaster)
    /// </summary>
    public interface IRasterData : IDisposableEx
    {
        RasterInformation Info { get; }

        IRasterBand this[int b] { get; }

        string Name { get; set; }

        string FilePath { get; }

        IRasterReaderWriter RasterReaderWriter { get; }

        Type GetPixelType();

        Type GetBandDataType();

        /// <summary>
        /// used to identify the file in "kind of" a unique way, e.g. when reading from a database that has vector data as well as raster data and multiple rasters are stored in the database..
        /// (Parameter Name="OpenOptions"), http://www.gdal.org/gdal_tutorial.html
        /// E.g. when reading from a PostgreSQL GDAL raster, it needs the DB a schemaname and a table name (and optionally some where part to specify the table => stored in OpenOptions)
        /// This way different external rasterData can be read from a database concurrently
        /// </summary>
        string[] OpenOptions { get; }

        bool IsSecretFilePath { get; }

        /// <summary>
        /// gets the (original) file name when not a secret file path otherwise returns file path
        /// e.g. used for filter error logs that are saved next to the original image file
        /// SECRET file path used when "string.empty" is passed as filePath parameter or DataRaster(RasterInformation info, BandStorageCorrespondency bandStorageCorrespondency) constructor is used
        /// (for get pixel-value functions without actually saving any image file, by these invisible in the UI, just exists while the application runs and cannot be saved as file
        /// </summary>
        string NameOrPath { get; }

        /// <summary>
        /// when true, means that for processing the data, we do not need any other readwriters that are not part of the set created by this raster isntance
        /// so we can have a naive multithreaded implementation for this raster, without concurrency collisions
        /// e.g. in gdal this would be differen raster file handle copies of the same file used on multiple threads
        /// in postgis, this could be completely different postgres SQL clients on the same database, each one with a bit of concurency, but still dataset level.
        /// terms "naive" or "dataset level" thus, because without memory concurrency restictions, the actual processing will be dataset level
        /// </summary>
        bool IsRealRawFile { get; }

        /// <summary>
        /// different to "IsRealRawFile", because this is more the memory definition, not the evtl. dataset/filesystem definition
        /// if true, the whole file data is stored in local memory -> no locking needed, as long as no thread priority changes or task/file handles are explicilty created/accessed..
        /// (seperate file handles are actually applicable (additional used memory only allocated once), but again not the common case)
        /// Only when in local memory, we can safely use ParallelRunItems in heavyweight operations without having finegrained locking routines.
        /// E.g. OnlyLocalData is false on a Raster created by a PostGIS database, but true e.g. when the file is a simple (in-memory GeoTIFF)
        /// </summary>
        bool OnlyLocalData { get; }

        bool SetNoDataVal(double? newNoDataVal);

        bool UsesResampleType { get; }
        ResamplingTypes ResampleType { get; }
        bool SetResampleType(ResamplingTypes resampleType);


        void ClearCache(bool saveChanges);

        string GetCacheKey();
        void ClearCachedStats();

        /// <summary>
        /// Returns the metadata values for the specified metadata domain 
        /// </summary>
        string[] GetMetaData(string domain);
        /// <summary>
        /// Returns an item of meta data
        /// </summary>
        string GetMetaDataItem(string name, string domain);
        /// <summary>
        /// Sets an item of metadata. Returns true on success or false on failure or if not implemented.
        /// </summary>
        void SetMetaDataItem(string name, string domain, string val);

        /// <summary>
        /// A way for optionally giving a hint to an implementation which pixels/blocks will be used in the nearest future
        /// </summary>
        void AdviseRead(IndexExtent indexExtent);
        /// <summary>
        /// A way for optionally giving a hint to an implementation which pixels/blocks will be used in the nearest future
        /// </summary>
        void AdviseRead(ICollection<IndexExtent> indexExtents);

        void Discard();

        /// <summary>
        /// An explicit no-data value always wins; otherwise the combined min and max of all bands
        /// is used, but only if every band already has exact stats.
        /// </summary>
        static double? GetTransformedNoDataValue(IRasterData raster)
        {
            var rasterInfo = raster.Info;
            if (rasterInfo.HasNoDataVal)
            {
                return rasterInfo.NullableNoDataValue;
            }
            // try getting stats minMax
            bool haveMinMax = true;
            double specialMin = double.MaxValue, specialMax = double.MinValue;
            for (int b = 0; b < rasterInfo.BandCount; b++)
            {
                // This only reads stats that already exist and does not compute new ones, so a
                // band without stats leaves the range unknown.
                var bandStats = raster[b].TryGetStats(GetStatsMode.GetFromNewOrExistingStatsOnly);
                if (bandStats != null && !bandStats.isApprox)
                {
                    specialMin = Math.Min(specialMin, bandStats.min);
                    specialMax = Math.Max(specialMax, bandStats.max);
                }
                else
                {
                    // One missing or approximate band discards the whole range, and the no-data
                    // value is then chosen from the pixel type alone.
                    haveMinMax = false;
                    break;
                }
            }

            MinMax? specialMinMax = null;
            if (haveMinMax)
            {
                specialMinMax = new MinMax(specialMin, specialMax);
            }
            return DataRaster.DetermineNoDataValue(rasterInfo.PixelType, specialMinMax);
        }

        /// <summary>
        /// Used to make openOptions comparable (e.g. when evaluating if a file is othrwise identifyable):
        /// if openOptions are null or none of the are not defined ( e.g. PostgreSQL database name ), it will be interpreted as null, which is an equivalent value
        /// </summary>
        /// <returns></returns>
        public static string GetCacheKey(string filePath, string[] openOptions)
        {
            // Blank options are dropped before joining, so null, empty, or all-blank options all
            // give the bare file path as the key.
            string openOptionsKey = openOptions != null ? string.Join("|", openOptions.Where(s => !string.IsNullOrWhiteSpace(s))) : null;
            if (string.IsNullOrWhiteSpace(openOptionsKey)) return filePath;
            // For example, path "a.tif" with options { "x", "" } gives "a.tif|x".
            return filePath + "|" + openOptionsKey;
        }
    }
}
