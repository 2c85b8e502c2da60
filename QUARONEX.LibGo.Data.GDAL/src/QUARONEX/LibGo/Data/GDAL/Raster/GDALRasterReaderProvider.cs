/*
 * A GDAL-backed raster provider that lists the file extensions GDAL handles and opens, creates and
 * lists raster datasets. Each open path follows the same order. It opens a Dataset, reads its
 * RasterInformation through GDALRasterReaderHelpers.getRasterInfo, and wraps it in a SharedUsage.
 * It then builds a GDALRawPixelsReaderWriter through Generics.Call, which is handed the element
 * type from RasterInformation.GetPixelType alongside the DummyNumber-typed method. The local
 * shared handle is disposed after the reader has been given its offered share. Creation goes
 * through createDataset and then the same reader type in edit mode.
 */
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using OSGeo.GDAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.Data.GDAL.Feature;

namespace QUARONEX.LibGo.Data.GDAL.Raster
{

    public class GDALRasterReaderProvider : BaseRasterReaderProvider
    {
        public GDALRasterReaderProvider(int priority = 1000) : base(priority)
        {
        }

        #region Overrides of BaseRasterReaderProvider

        public override RasterReaderType ReaderType
        {
            get { return RasterReaderType.GDAL; }
        }

        /// <summary>
        /// Only .tif and .img pass true as the third argument. The PDF entry is added only in a
        /// 64-bit process.
        /// </summary>
        public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
        {
            // NOTE: To understand on Vector GDALDrivers use this command: ogrinfo --formats | grep (vector|raster)
            extensions.Add(new KnownFileExtension(".tif", "GeoTIFF", true));
            extensions.Add(new KnownFileExtension(".tiff", "GeoTIFF", false));
            extensions.Add(new KnownFileExtension(".img", "ERDAS Image", true));
            extensions.Add(new KnownFileExtension(".ecw", "ERDAS Compressed Wavelets", false));
            extensions.Add(new KnownFileExtension(".gxf", "Grid eXchange File", false));
            extensions.Add(new KnownFileExtension(".gtx", "GTX File", false));
            extensions.Add(new KnownFileExtension(".adf", "ArcInfo Binary Grid", false));
            extensions.Add(new KnownFileExtension(".dt0", "Military Elevation Data Level 0", false));
            extensions.Add(new KnownFileExtension(".dt1", "Military Elevation Data Level 1", false));
            extensions.Add(new KnownFileExtension(".dt2", "Military Elevation Data Level 2", false));
            extensions.Add(new KnownFileExtension(".sid", "Multi-resolution Seamless Image Database", false));
            extensions.Add(new KnownFileExtension(".jp2", "JPEG 2000", false));
            extensions.Add(new KnownFileExtension(".ntf", "NITF Raster", false));
            extensions.Add(new KnownFileExtension(".pix", "PCI Raster", false));
            extensions.Add(new KnownFileExtension(".jpg", "JPEG File", false));
            extensions.Add(new KnownFileExtension(".png", "Portable Network Graphics", false));
            extensions.Add(new KnownFileExtension(".bmp", "Bitmap File", false));
            extensions.Add(new KnownFileExtension(".vrt", "Virtual Raster", false));
            extensions.Add(new KnownFileExtension(".hgt", "SRTM HGT", false));
            extensions.Add(new KnownFileExtension(".dem", "USGSDEM", false));
            extensions.Add(new KnownFileExtension(".til", "EarthWatch/DigitalGlobe TIL", false));
            extensions.Add(new KnownFileExtension(".grib2", "WMO General Regularly-distributed Information in Binary form", false));
            extensions.Add(new KnownFileExtension(".mbtiles", "MBTiles", false));
            extensions.Add(new KnownFileExtension(".nc", "netCDF", false));

            if (Environment.Is64BitProcess)
                extensions.Add(new KnownFileExtension(".pdf", "PDF", false));
        }

        public override IRasterReaderWriter OpenRasterReader(string fileName,
            bool edit,
            string[] openOptions,
            IAskToCreatePyramid askToCreatePyramid)
        {
            // Error messages use a generic label in place of the path when IsSecretFilePath
            // returns true.
            string name = RasterHelpers.IsSecretFilePath(fileName) ? "Raster Connection" : fileName;

            try
            {
                bool sidecarHack = false;

                // When internal pyramids are preferred for a read-only open, the dataset is first
                // opened for update so CheckForPyramid can write inside the file. It is then
                // reopened read-only further down.
                if (!edit && askToCreatePyramid != null)
                {
                    if (askToCreatePyramid.PreferInternalPyramids)
                    {
                        // internal pyramids need the dataset in edit mode; the reader is recreated read-only afterwards (see further down)
                        sidecarHack = true;
                        edit = true;
                    }
                }

                GDALAccess access =
                    edit ? GDALAccess.GA_Update : GDALAccess.GA_ReadOnly;

                // Both the path and the open options are passed by ref and may be rewritten before
                // GDAL sees them.
                VsiFileSystemHandler.ProcessOpenOptions(ref fileName, ref openOptions);
                Dataset ds = Gdal.GdalOpenRaster(fileName, access, openOptions, false);

                if (ds == null)
                {
                    throw new Exception("GDAL did not recognize raster: " + name);
                }

                // One lock object is shared by the first reader and by the reader recreated after
                // pyramid building.
                object lockObject = new object();

                RasterInformation rasterInformation =
                    GDALRasterReaderHelpers.getRasterInfo(ds, fileName);

                // The local handle is released in the finally block in every path, and the reader
                // keeps working through the share it was offered.
                SharedUsage<Dataset> dsUsage = new SharedResourcePool<Dataset>().MakeShared(ds);
                try
                {
                    IRasterReaderWriter rasterReaderWriter =
                        (IRasterReaderWriter)Generics.Call<bool, SharedUsageOffer<Dataset>, object, string, string[], RasterInformation, GDALRawPixelsReaderWriter<DummyNumber>>(
                            this.OpenRasterReader<DummyNumber>, edit,
                            dsUsage.OfferShare(),
                            lockObject,
                            fileName,
                            openOptions, rasterInformation,
                            new[] { RasterInformation.GetPixelType(rasterInformation.PixelType) });

                    // Building pyramids is left to the reader and to askToCreatePyramid, which may
                    // be null.
                    rasterReaderWriter?.CheckForPyramid(askToCreatePyramid);
                    if (sidecarHack && rasterReaderWriter != null)
                    {
                        // The update-mode reader and its dataset handle are released before the
                        // same file is opened again. The RasterInformation read from the first
                        // open is reused.
                        rasterReaderWriter.Dispose();

                        dsUsage.Dispose();

                        // open the file again read-only
                        ds = Gdal.GdalOpenRaster(fileName, GDALAccess.GA_ReadOnly, openOptions, false);
                        dsUsage = new SharedResourcePool<Dataset>().MakeShared(ds);

                        rasterReaderWriter =
                           (IRasterReaderWriter)Generics.Call<bool, SharedUsageOffer<Dataset>, object, string, string[], RasterInformation, GDALRawPixelsReaderWriter<DummyNumber>>(
                           this.OpenRasterReader<DummyNumber>, false,
                           dsUsage.OfferShare(),
                           lockObject,
                           fileName,
                           openOptions, rasterInformation,
                           new[] { RasterInformation.GetPixelType(rasterInformation.PixelType) });
                    }

                    return rasterReaderWriter;
                }
                finally
                {
                    dsUsage.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a dataset GDAL does not recognize, is rethrown with the
                // inner message and the display name, and the original exception is kept as the
                // inner exception.
                throw new Exception("Could not read Dataset (" + ex.Message + "): " + name, ex);
            }
        }

        public override IRasterReaderWriter OpenRasterReaderFromMemory(Memory<Byte> data, string[] openOptions)
        {

            // The bytes are exposed to GDAL as a virtual in-memory file, and VsiFilePath names it.
            VsiMemFileHelper memFile = new VsiMemFileHelper(data, null);

            try

            {

                GDALAccess access = GDALAccess.GA_ReadOnly;

                Dataset ds = Gdal.GdalOpenRaster(memFile.VsiFilePath, access, openOptions, false);

                if (ds == null)
                {
                    throw new Exception("GDAL did not recognize memory raster");
                }

                // Once open, the memory file is attached to the dataset. It is disposed here only
                // when a step throws before the reader is returned.
                ds.MemoryFile = memFile;

                RasterInformation rasterInformation =
                    GDALRasterReaderHelpers.getRasterInfo(ds, memFile.VsiFilePath);
                using (SharedUsage<Dataset> dsUsage = new SharedResourcePool<Dataset>().MakeShared(ds))
                {
                    IRasterReaderWriter rasterReaderWriter =
                       (IRasterReaderWriter)Generics.Call<bool, SharedUsageOffer<Dataset>, object, string, string[], RasterInformation, GDALRawPixelsReaderWriter<DummyNumber>>(
                        this.OpenRasterReader<DummyNumber>, false,
                        dsUsage.OfferShare(),
                            new object(),
                            memFile.VsiFilePath,
                            openOptions, rasterInformation,
                            new[] { RasterInformation.GetPixelType(rasterInformation.PixelType) });

                    return rasterReaderWriter;
                }
            }
            catch
            {
                memFile.Dispose();
                throw;
            }
        }

        /// <summary>
        /// GDAL reports subdatasets as SUBDATASET_n_NAME / SUBDATASET_n_DESC metadata pairs. When
        /// there are none, the connection itself is returned as a single entry, provided its raster
        /// information could be read.
        /// </summary>
        public override RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions)
        {
            try
            {
                GDALAccess access =
                    GDALAccess.GA_ReadOnly;

                VsiFileSystemHandler.ProcessOpenOptions(ref connection, ref openOptions);
                Dataset ds = Gdal.GdalOpenRaster(connection, access, openOptions, false);
                if (ds == null)
                {
                    throw new Exception("Could not read Dataset: " + connection);
                }

                object lockObject = new object();

                string[] metaDataItems = ds.GetMetadata("SUBDATASETS");

                RasterInformation rasterInfo = null;

                Exception lastError = null;
                // Errors reading raster information are held back. They are thrown only if no
                // subdataset entries are found either.
                try
                {
                    rasterInfo =
                        GDALRasterReaderHelpers.getRasterInfo(ds, connection);

                    // for an unknown pixel type, the derived subdatasets are offered as well
                    if (rasterInfo.PixelType == (RasterPixelType)(-1))
                    {
                        metaDataItems = (metaDataItems ?? Enumerable.Empty<string>())
                            .Concat(ds.GetMetadata("DERIVED_SUBDATASETS") ?? Enumerable.Empty<string>()).ToArray();
                    }
                }
                catch (Exception ex)
                {
                    lastError = ex;
                }

                if (metaDataItems == null || metaDataItems.Length == 0)
                {
                    // throw exception, because we could not read raster information which we needed to be successful
                    if (rasterInfo == null)
                        throw lastError;

                    using SharedUsage<Dataset> dsUsage = new SharedResourcePool<Dataset>().MakeShared(ds);

                    using IRasterReaderWriter rasterReaderWriter =
                       (IRasterReaderWriter)Generics.Call<bool, SharedUsageOffer<Dataset>, object, string, string[], RasterInformation, GDALRawPixelsReaderWriter<DummyNumber>>(
                                                         this.OpenRasterReader<DummyNumber>, false,
                                                         dsUsage.OfferShare(),
                                                         lockObject,
                                                        connection,
                                                        openOptions, rasterInfo,
                                                        new[] { RasterInformation.GetPixelType(rasterInfo.PixelType) });

                    // The one entry uses the reader's Name as its description. Both the reader and
                    // the shared handle are disposed when the method returns.
                    if (rasterReaderWriter != null)
                    {
                        return new[] { new RasterSubDataset(connection, rasterReaderWriter.Name, openOptions) };
                    }

                    return null;
                }

                // The capacity is half the item count because names and descriptions come in
                // pairs.
                List<RasterSubDataset> subDatasetsList =
                    new List<RasterSubDataset>(metaDataItems.Length / 2);

                // A file whose name contains AST_L1T_ and ends in .hdf gets an extra "ALL" entry
                // first, addressed as the connection with ";ALL" appended.
                if (!string.IsNullOrEmpty(connection) &&
                    connection.ContainsNoCase("AST_L1T_") &&
                    connection.EndsWith(".hdf", StringComparison.InvariantCultureIgnoreCase))
                {
                    subDatasetsList.Add(new RasterSubDataset(connection + ";ALL", "ALL", openOptions)); // read all raster data sets
                }
                for (int i = 0; i < metaDataItems.Length; i++)
                {
                    string metaDataItem = metaDataItems[i];
                    // Only NAME items start an entry. The text after "_NAME=" (6 characters) is
                    // the subdataset path.
                    int nameIndex = metaDataItem.IndexOf("_NAME=");
                    if (nameIndex < 0) continue;

                    string subDatasetName = metaDataItem.Substring(nameIndex + 6);
                    string subDatasetDescriptionMetaData = null;

                    // The description is taken from the next item only when that item holds
                    // "_DESC=". Otherwise it stays null.
                    if (i + 1 < metaDataItems.Length)
                    {
                        string nextMetaDataItem = metaDataItems[i + 1];
                        int descIndex = nextMetaDataItem.IndexOf("_DESC=");
                        if (descIndex >= 0)
                        {
                            subDatasetDescriptionMetaData = nextMetaDataItem.Substring(descIndex + 6);
                        }
                    }

                    subDatasetsList.Add(new RasterSubDataset(subDatasetName, subDatasetDescriptionMetaData, openOptions));
                }

                ds.Dispose();
                return subDatasetsList.ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not read Dataset (" + ex.Message + ")  " + connection, ex);
            }
        }

        /// <summary>
        /// The generic target used through Generics.Call. TPixelType is the element type for the
        /// dataset's pixel type.
        /// </summary>
        public GDALRawPixelsReaderWriter<TPixelType> OpenRasterReader<TPixelType>(bool edit,
            SharedUsageOffer<Dataset> dsOffer, object lockObject,
            string filePath,
            string[] openOptions,
            RasterInformation fullRasterInfo)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        {
            return new GDALRawPixelsReaderWriter<TPixelType>(
                edit,
                dsOffer,
                lockObject,
                filePath,
                openOptions,
                0,
                fullRasterInfo,
                true);
        }

        public override IRasterReaderWriter CreateRasterReader(string fileName,
            RasterInformation rasterInfo,
            RasterCreationOptions creationOptions)
        {
            // The requested pixel type is turned into a CLR type here, so that the generic
            // overload below runs with that element type.
            return (IRasterReaderWriter)Generics.Call<string, RasterInformation, RasterCreationOptions, GDALRawPixelsReaderWriter<DummyNumber>>(
                CreateRasterReader<DummyNumber>, fileName, rasterInfo, creationOptions,
                new[] { RasterInformation.GetPixelType(rasterInfo.PixelType) });
        }

        public GDALRawPixelsReaderWriter<TPixelType> CreateRasterReader<TPixelType>(string fileName,
            RasterInformation rasterInfo,
            RasterCreationOptions creationOptions)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        {
            // Without a file name, the reader is built from the raster information alone, through
            // the constructor that takes only that argument.
            if (fileName == null)
            {
                return new GDALRawPixelsReaderWriter<TPixelType>(rasterInfo);
            }

            using SharedUsage<Dataset> dsUsage = new SharedResourcePool<Dataset>().MakeShared(
                GDALRasterReaderHelpers.createDataset(fileName, rasterInfo, creationOptions));
            // The new dataset is opened for editing with a fresh lock object and no open options.
            return new GDALRawPixelsReaderWriter<TPixelType>(true,
                dsUsage.OfferShare(),
                new object(),
                fileName, null, 0, rasterInfo, false);
        }

        /// <summary>
        /// Any name that is not null, empty or whitespace is accepted, and the format is not
        /// checked here.
        /// </summary>
        public override bool IsValidFileFormat(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName);
        }

        #endregion
    }
}
