/*
 * Helpers that connect the library's raster model to GDAL in both directions: choosing a driver
 * and creation options, creating an output dataset, mapping pixel types both ways, and reading a
 * dataset's size, georeferencing, GCPs and RPC metadata. createDataset calls getDriver to get a
 * driver name and option list, creates the file through that driver, and then writes the
 * geotransform, spatial reference and no-data value. getRasterInfo does the reverse when a dataset
 * is opened. Its north-up origin is the lower-left corner, while createDataset writes the top edge
 * from Extent.Max.Y, so each is the inverse of the other.
 */
using OSGeo.GDAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Raster
{
    public static class GDALRasterReaderHelpers
    {
        /// <summary>
        /// Identity geotransform in pixel units (x = column, y = row, top-left at 0,0).
        /// getRasterInfo clones it, so the shared array is never changed.
        /// </summary>
        public static readonly double[] EMPTYGEOTRANSFORM = new[] { (double)0, 1, 0, 0, 0, 1 };

        /// <summary>
        /// Gets the driver.
        /// </summary>
        /// <param name="ext">The ext.</param>
        /// <param name="rasterInformation">The raster information.</param>
        /// <param name="creationOptions">The creation options.</param>
        /// <returns></returns>
        public static string getDriver(string ext, RasterInformation rasterInformation, RasterCreationOptions creationOptions,
            out List<string> defaultOptions)
        {
            // A null argument falls back to RasterCreationOptions.Optimal, so later reads of Tiled
            // and Compression need no null checks.
            creationOptions = creationOptions ?? RasterCreationOptions.Optimal;

            // Block size for this pixel type. It is used for GeoTIFF tiling, and the smaller of
            // its two sides is the start value for the HFA block-size search.
            Index2 tileSize =
                Blocks.GetSize(rasterInformation.PixelType);

            int maxTileSize =
                Math.Min(tileSize.X, tileSize.Y);

            defaultOptions = new List<string>();

            string driver = null;

            // Extras may hold non-string items, which OfType skips. A "DRIVER=" entry picks the
            // driver by name, and when there are several, the last one wins. Every other string is
            // passed to GDAL as a creation option.
            if (creationOptions?.Extras != null)
            {
                foreach (string option in creationOptions.Extras.OfType<string>())
                {
                    if (option.StartsWith("DRIVER=", StringComparison.OrdinalIgnoreCase))
                    {
                        driver = option.Substring("DRIVER=".Length);
                    }
                    else
                    {
                        defaultOptions.Add(option);
                    }
                }
            }

            // Sub-byte pixel types are stored as GDT_Byte (see getDataType), so NBITS tells the
            // driver how many bits each pixel really uses. This runs before the explicit-driver
            // return, so a chosen driver gets NBITS too.
            switch (rasterInformation.PixelType)
            {
                case RasterPixelType.PT_U1:
                    defaultOptions.Add("NBITS=1");
                    break;

                case RasterPixelType.PT_U2:
                    defaultOptions.Add("NBITS=2");
                    break;

                case RasterPixelType.PT_U4:
                    defaultOptions.Add("NBITS=4");
                    break;
            }

            // With an explicit driver, the extension-based options and the GDALInitializer
            // per-driver options below are not added.
            if (!string.IsNullOrEmpty(driver))
                return driver;

            if (!string.IsNullOrEmpty(ext))
            {
                string id = null;
                // Lowercasing makes the match case-insensitive: ".TIF" and ".tif" pick the same
                // driver.
                ext = ext.ToLower();

                switch (ext)
                {
                    case ".bmp":
                        defaultOptions.Add("WORLDFILE=YES");
                        id = "BMP";
                        break;

                    case ".png":
                        defaultOptions.Add("WORLDFILE=YES");
                        id = "PNG";
                        break;

                    case ".jpg":
                    case ".jpeg":
                        defaultOptions.Add("WORLDFILE=YES");
                        defaultOptions.Add("QUALITY=95");
                        id = "JPEG";
                        break;

                    case ".tif":
                        // url: https://gdal.org/drivers/raster/gtiff.html
                       if (creationOptions.Tiled && (rasterInformation.Width > 2 * tileSize.X ||
                           rasterInformation.Height > 2 * tileSize.Y))
                        {
                            // TIFF tiling hurts performance on small images
                            defaultOptions.Add("TILED=YES");
                            defaultOptions.Add("BLOCKXSIZE=" + tileSize.X);
                            defaultOptions.Add("BLOCKYSIZE=" + tileSize.Y);
                            defaultOptions.Add("INTERLEAVE=BAND");
                        }
                        else
                        {
                            defaultOptions.Add("TILED=NO");
                        }

                        if (!string.IsNullOrEmpty(creationOptions.Compression))
                        {
                            // https://libtiff.gitlab.io/libtiff/specification/ [page 87]
                            defaultOptions.Add("COMPRESS=" + creationOptions.Compression);

                            if (creationOptions.Compression.Equals("LZW", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // This relies on enum order: every pixel type declared after PT_U4
                                // gets horizontal differencing (PREDICTOR=2), and the 1-, 2- and
                                // 4-bit types keep the default.
                                if (rasterInformation.PixelType > RasterPixelType.PT_U4) //Predictor=1 default and will only produce bigger compressed file sizes
                                {
                                    defaultOptions.Add("PREDICTOR=2");
                                }
                            }
                            else if (creationOptions.Compression.Equals("DEFLATE", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (rasterInformation.PixelType > RasterPixelType.PT_U4)	 //Predictor=1 default and will only produce bigger compressed file sizes
                                {
                                    defaultOptions.Add("PREDICTOR=2");
                                }
                            }
                            else if (creationOptions.Compression.Equals("JPEG", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // no need to set anything special
                            }

                            // Compressed output always requests BigTIFF. Uncompressed output lets
                            // GDAL decide with IF_SAFER.
                            defaultOptions.Add("BIGTIFF=YES");
                        }
                        else
                        {
                            defaultOptions.Add("BIGTIFF=IF_SAFER");
                        }


                        id = "GTiff";
                        break;

                    case ".img":

                        //lookup a good block size
                        int blockSize;
                        // The loop halves the block while it is at least 64 and larger than the
                        // image's longer side. Starting at 512 for a 100x80 image: 512, 256, 128,
                        // 64, and it stops at 64 because 64 is not larger than 100. For a 50x50
                        // image it goes one step further, to 32, because 64 > 50.
                        for (blockSize = maxTileSize;
                            blockSize >= 64 && blockSize > Math.Max(rasterInformation.Width,
                                rasterInformation.Height);
                            blockSize /= 2)
                        {
                        }

                        defaultOptions.Add("BLOCKSIZE=" + blockSize);
                        id = "HFA";

                        break;

                    case ".bt":
                        id = "BT";
                        break;

                    case ".ecw":
                        id = "ECW";
                        break;

                    case ".fits":
                        id = "FITS";
                        break;

                    case ".gif":
                        defaultOptions.Add("WORLDFILE=ON");
                        id = "GIF";
                        break;

                    case ".hdf":
                        id = "HDF4";
                        break;

                    case ".hdr":
                        id = "EHdr";
                        break;

                    case ".mem":
                        id = "MEM";
                        break;

                    case ".nc":
                        id = "netCDF";
                        break;

                    case ".ntf":
                        id = "NITF";
                        break;

                    case ".jp2":
                        id = "JP2OpenJPEG";
                        break;

                    case ".mbtiles":
                        id = "MBTiles";
                        // One band gets paletted PNG8 tiles, three or four bands get PNG tiles,
                        // and other band counts leave the tile format to the driver.
                        if (rasterInformation.BandCount == 1)
                        {
                            defaultOptions.Add("TILE_FORMAT=PNG8");
                        }
                        else if (rasterInformation.BandCount == 3)
                        {
                            defaultOptions.Add("TILE_FORMAT=PNG");
                        }
                        else if (rasterInformation.BandCount == 4)
                        {
                            defaultOptions.Add("TILE_FORMAT=PNG");
                        }


                        break;
                }

                if (!string.IsNullOrWhiteSpace(id))
                {
                    // Options set up globally for this driver id are appended after the extension
                    // defaults, and each is written as "KEY=VALUE".
                    if (GDALInitializer.CreationOptions.TryGetValue(id, out Dictionary<string, string> driverSpecificOptions))
                    {
                        //create options given in string format, like 'TILED=YES' are supported only
                        foreach (var option in driverSpecificOptions)
                        {
                            defaultOptions.Add(option.Key + "=" + option.Value.ToString());
                        }
                    }

                    return id;
                }
            }

            // An unknown extension, or a null or empty one with no DRIVER= extra, ends here.
            throw new Exception("Could not determine GDAL Raster Driver for extension '" + ext + "'");
        }

        public static Dataset createDataset(string fileName,
            RasterInformation info,
            RasterCreationOptions creationOptions)
        {
            // The extension picks the driver, with options built by getDriver. An unknown
            // extension throws before any file work is done.
            string driverName = getDriver(Path.GetExtension(fileName), info, creationOptions, out List<string> options);

            Driver driver =
                Gdal.GdalGetDriverByName(driverName);

            // For file-based drivers the parent folder is created if it is missing. Otherwise,
            // raster files left at the target path are deleted first, and a failure to delete is
            // only logged. The MEM driver skips this because it has no file.
            if (driverName != "MEM")
            {
                // clean up before
                string folder = PathEx.GetParentPath(fileName);
                if (!FS.DirectoryExists(folder))
                {
                    FS.CreateDirectory(folder);
                }
                else
                {
                    try
                    {
                        FS.DeleteRasterFiles(fileName);
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex);
                    }
                }
            }
            string[] driverOptions = null;

            // An empty option list is passed to Create as null.
            if (options?.Count > 0)
            {
                driverOptions = options.ToArray();
            }

            Dataset dataset = driver.Create(fileName,
                info.Width,
                info.Height,
                info.BandCount,
                getDataType(info.PixelType),
                driverOptions);

            double[] geoTransform = new double[6];
            // A skew supplies all six terms as given. Otherwise a north-up transform is built: the
            // left edge from Origin.X, the top edge from Extent.Max.Y, and a negative row step so
            // that rows run downward. For example, CellSize (30,30) with top 5000 gives gt[3]=5000
            // and gt[5]=-30.
            if (info.Skew != null)
            {
                geoTransform[0] = info.Skew.Corner.X;
                geoTransform[1] = info.Skew.ColumnStep.X;
                geoTransform[2] = info.Skew.RowStep.X;
                geoTransform[3] = info.Skew.Corner.Y;
                geoTransform[4] = info.Skew.ColumnStep.Y;
                geoTransform[5] = info.Skew.RowStep.Y;
            }
            else
            {
                geoTransform[0] = info.Origin.X;
                geoTransform[1] = info.CellSize.X;
                geoTransform[2] = 0;
                geoTransform[3] = info.Extent.Max.Y;
                geoTransform[4] = 0;
                geoTransform[5] = -info.CellSize.Y;
            }

            // Failures in the geotransform, spatial reference and no-data steps are logged but not
            // thrown, so the caller always gets the created dataset back.
            try
            {
                dataset.SetGeoTransform(geoTransform);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }

            if (info.SpatRef != null)
            {
                try
                {
                    dataset.SetSpatialRef(info.SpatRef.GetOsrSpatialReference());
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }

            if (info.NullableNoDataValue.HasValue)
            {
                // GDAL band indices start at 1. The same no-data value is set on each band.
                for (int band = 0; band < info.BandCount; band++)
                {
                    try
                    {
                        dataset.GetRasterBand(1 + band).SetNoDataValue(info.NullableNoDataValue.Value);
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                    }
                }

            }

            return dataset;
        }

        /// <summary>
        /// Library pixel type to GDAL type. The 1-, 2- and 4-bit types share GDT_Byte, and any
        /// other type gives GDT_Unknown.
        /// </summary>
        public static GDALDataType getDataType(RasterPixelType type)
        {
            switch (type)
            {
                case RasterPixelType.PT_CHAR:
                    return GDALDataType.GDT_Int8;

                case RasterPixelType.PT_U1:
                case RasterPixelType.PT_U2:
                case RasterPixelType.PT_U4:
                case RasterPixelType.PT_UCHAR:
                    return GDALDataType.GDT_Byte;

                case RasterPixelType.PT_SHORT:
                    return GDALDataType.GDT_Int16;

                case RasterPixelType.PT_USHORT:
                    return GDALDataType.GDT_UInt16;

                case RasterPixelType.PT_LONG:
                    return GDALDataType.GDT_Int32;

                case RasterPixelType.PT_ULONG:
                    return GDALDataType.GDT_UInt32;

                case RasterPixelType.PT_FLOAT:
                    return GDALDataType.GDT_Float32;

                case RasterPixelType.PT_DOUBLE:
                    return GDALDataType.GDT_Float64;

                case RasterPixelType.PT_Int64:
                    return GDALDataType.GDT_Int64;

                case RasterPixelType.PT_UInt64:
                    return GDALDataType.GDT_UInt64;

                case RasterPixelType.PT_HALF:
                    return GDALDataType.GDT_Float16;

                default:
                    return GDALDataType.GDT_Unknown;
            }
        }

        /// <summary>
        /// GDAL type to library pixel type. GDT_Byte always maps to PT_UCHAR, so sub-byte types do
        /// not survive the round trip. Any other type gives the sentinel (RasterPixelType)(-1),
        /// which GetSubDatasets checks.
        /// </summary>
        public static RasterPixelType getDataType(GDALDataType type)
        {
            switch (type)
            {
                case GDALDataType.GDT_Byte:
                    return RasterPixelType.PT_UCHAR;

                case GDALDataType.GDT_Int8:
                    return RasterPixelType.PT_CHAR;

                case GDALDataType.GDT_Int16:
                    return RasterPixelType.PT_SHORT;

                case GDALDataType.GDT_UInt16:
                    return RasterPixelType.PT_USHORT;

                case GDALDataType.GDT_Int32:
                    return RasterPixelType.PT_LONG;

                case GDALDataType.GDT_UInt32:
                    return RasterPixelType.PT_ULONG;

                case GDALDataType.GDT_Float32:
                    return RasterPixelType.PT_FLOAT;

                case GDALDataType.GDT_Float64:
                    return RasterPixelType.PT_DOUBLE;

                case GDALDataType.GDT_Int64:
                    return RasterPixelType.PT_Int64;

                case GDALDataType.GDT_UInt64:
                    return RasterPixelType.PT_UInt64;

                case GDALDataType.GDT_Float16:
                    return RasterPixelType.PT_HALF;

                default:
                    return (RasterPixelType)(-1);
            }
        }

        /// <summary>
        /// The raster information of a dataset: size, band count, pixel type and no-data value of
        /// its first band, the geotransform (none gives EMPTYGEOTRANSFORM, i.e. pixel units with
        /// the top-left corner at 0,0) and the spatial reference. A north-up geotransform gives
        /// the lower-left origin and cell size; a rotated one is kept as Skew. GCPs and the "RPC"
        /// metadata domain are read when the dataset holds them.
        /// </summary>
        public static RasterInformation getRasterInfo(Dataset ds, string fileName)
        {
            int bandCount = ds.RasterCount;
            // A dataset with no bands, such as a container that only lists subdatasets, throws
            // here.
            if (bandCount < 1)
                throw new Exception("The dataset holds no raster bands: " + fileName);

            Band firstBand = ds.GetRasterBand(1);
            RasterPixelType pixelType = getDataType(firstBand.DataType);
            // Only the first band's pixel type and no-data value are read, and they are used for
            // the whole raster.
            firstBand.GetNoDataValue(out double noDataValue, out int hasNoDataValue);

            double[] gt = new double[6];
            try
            {
                ds.GetGeoTransform(gt);
            }
            catch
            {
                // When reading the geotransform throws, the identity transform is used, so the
                // result is in pixel units.
                gt = (double[])EMPTYGEOTRANSFORM.Clone();
            }

            var spatRef = GDALSpatRef.CreateFromOsr(ds.GetSpatialRef());

            // GCPs as GDALSpatRefFactory.GetApproxGeoTransform writes them: pixel/line the file
            // coordinate, X/Y/Z the map coordinate. Their reference system is the raster's when
            // the dataset has none of its own.
            RasterGCPs gcps = null;
            int gcpCount = ds.GetGCPCount();
            if (gcpCount > 0)
            {
                var gcpArray = new RasterGCP[gcpCount];
                unsafe
                {
                    GDAL_GCP* g = ds.GetGCPs();
                    for (int i = 0; i < gcpCount; i++)
                        gcpArray[i] = new RasterGCP(g[i].Id, new DVector2(g[i].dfGCPPixel, g[i].dfGCPLine),
                            new DVector3(g[i].dfGCPX, g[i].dfGCPY, g[i].dfGCPZ), g[i].Info);
                }
                var gcpSpatRef = GDALSpatRef.CreateFromOsr(ds.GetGCPSpatialRef());
                gcps = new RasterGCPs(gcpArray, gcpSpatRef);
                // The GCPs' reference system is used only when the dataset has none of its own.
                spatRef ??= gcpSpatRef;
            }

            string[] rpcMetadata = ds.GetMetadata("RPC");
            // RPC parameters are built only when the "RPC" domain has at least one item. A null or
            // empty domain leaves rpc null.
            RpcParameters rpc = rpcMetadata?.Length > 0 ? new RpcParameters(rpcMetadata) : null;

            int width = ds.RasterXSize;
            int height = ds.RasterYSize;
            var columnStep = new DVector2(gt[1], gt[4]);
            var rowStep = new DVector2(gt[2], gt[5]);
            // Cell sizes are the lengths of the column and row step vectors, so they are positive
            // even for north-up data. With gt = {1000, 30, 0, 5000, 0, -30} and 100 rows, cellSize
            // is (30,30) and the origin is (1000, 5000 - 100*30 = 2000), the lower-left corner.
            var cellSize = new DVector2(columnStep.Length(), rowStep.Length());
            var origin = new DVector2(gt[0], gt[3] - height * cellSize.Y);
            // A nonzero rotation term marks the raster as skewed. The origin and cell size above
            // are still computed, and the exact transform is kept in Skew with the top-left
            // corner.
            RasterSkew skew = gt[2] != 0 || gt[4] != 0
                ? new RasterSkew(new DVector2(gt[0], gt[3]), columnStep, rowStep)
                : null;

            // GDAL reports the no-data flag as an int, and any nonzero value means the value is
            // set.
            return new RasterInformation(width, height, pixelType, hasNoDataValue != 0 ? noDataValue : null, bandCount,
                origin, cellSize, skew, gcps, rpc, spatRef);
        }
    }
}
