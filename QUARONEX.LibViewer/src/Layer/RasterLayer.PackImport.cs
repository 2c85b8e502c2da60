/*
 * Packs a raster layer into a pack-and-go target and writes its XML node, and rebuilds a layer
 * from such a node. PackLayerToXml either exports connection info only, or produces new raster
 * data in one of three ways: copying an existing binary-storage object, tiling rendered output, or
 * writing level rasters with optional pyramids. It then temporarily rewrites the renderer fields
 * so the exported XML matches the packed data, and restores them in a finally block.
 * ImportLayerFromXml resolves the path, opens the layer with a confirmation retry and applies
 * stored properties with projection-change handling suspended. PrepareRender lazily builds the 3D
 * surface while streaming is paused.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.Helpers;
using IOPath = System.IO.Path;
using Data = QUARONEX.LibGo.Data;
using Drawing = QUARONEX.LibGo.Drawing;
using Raster = QUARONEX.LibGo.Raster;

namespace QUARONEX.LibViewer.Layer
{
    public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, Data.Raster.IManagedRasterLevelsItem, HistogramViewer.ICustomStretchableItem, IReloadData, IDXResourceContainer, QUARONEX.LibGo.Vector.Helpers.ISnapInfo, ILayerWithSubLayers
    {
        /// <summary>
        /// Returns null when the layer has no pack settings or the pack extent is empty. Otherwise
        /// it returns the base layer node, whose File attribute is set to a path relative to the
        /// pack target.
        /// </summary>
        private System.Xml.XmlNode PackLayerToXml(Helpers.PackAndGoSettings packAndGoSettings, System.Xml.XmlDocument XmlDoc, int ID)
        {
            // A null per-layer settings object means this layer is not packed, so no node is
            // produced.
            PackAndGoLayerSettings packAndGoLayerSettings = packAndGoSettings.GetPackAndGoLayerSettings(this);
            if (packAndGoLayerSettings == null) return null;
            // In connection-only mode no raster data is written. The File attribute carries either
            // the source path or, for WMS XML descriptions, the XML content itself.
            if (packAndGoLayerSettings.ConnectionInfoOnly)
            {
                XmlNode node = base.ExportLayerToXml(packAndGoSettings, XmlDoc, ID);
                if (node != null)
                {
                    // s starts as the data source path and may be replaced by XML text. Either
                    // form is then passed through GetRelativePath.
                    var s = dataSource;
                    if (RasterLevels.RasterReaderWriter is Data.Raster.IWmsRasterReader
                        && s.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase)
                        && File.Exists(s))
                    {
                        // For WMS readers backed by an existing .xml file, the config is reloaded,
                        // an unnamed cache is given the reader's name, and the config is
                        // serialized back so the node holds it inline.
                        var wmsConfig = QUARONEX.LibGo.Data.Raster.WmsConfig.LoadFromFile(s);
                        if (wmsConfig.Cache != null && string.IsNullOrWhiteSpace(wmsConfig.Cache.Name))
                            wmsConfig.Cache.Name = RasterLevels.RasterReaderWriter.Name;
                        s = wmsConfig.ToXml();
                    }
                    else if (RasterLevels.RasterReaderWriter.DriverName == "GDAL(WMS)"
                        && s.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase)
                        && File.Exists(s))
                    {
                        // For the GDAL WMS driver the description file's raw text is embedded as
                        // is.
                        s = File.ReadAllText(dataSource);
                    }

                    XmlHelper.exportAttribute(packAndGoSettings, XmlDoc, node, "File", packAndGoSettings.GetRelativePath(s, true));
                    if (OpenOptions != null)
                    {
                        // Blank options are dropped and the rest joined with '|'.
                        // ImportLayerFromXml splits on the same separator with RemoveEmptyEntries,
                        // e.g. {"A=1", "", "B=2"} becomes "A=1|B=2" and reads back as two options.
                        var openOptions = string.Join("|", OpenOptions.Where(s => !string.IsNullOrWhiteSpace(s)));
                        if (!string.IsNullOrWhiteSpace(openOptions))
                            XmlHelper.exportAttribute(packAndGoSettings, XmlDoc, node, "OpenOptions", openOptions);
                    }
                }
                return node;
            }

            // Creating file name
            string extension = packAndGoSettings.IsBinaryStorage ? ".rstr" : ".tif";
            // The layer name is cleaned and its extension replaced by .rstr or .tif under a
            // Rasters folder, then passed through GetFreeFileName. For binary storage this
            // relative name is used as the object name inside the storage.
            var newName = packAndGoSettings.GetFreeFileName(IOPath.Combine("Rasters", IOPath.GetFileNameWithoutExtension(FileHelpers.CleanFileName(Name, false)) + extension));
            // newFileName is the absolute path given to RasterCreator and to the .rpc.xml and File
            // attribute written later.
            var newFileName = IOPath.Combine(packAndGoSettings.Folder, newName);
            // A folder is needed only when writing a separate file; binary storage keeps the data
            // inside its own storage.
            if (!packAndGoSettings.IsBinaryStorage)
            { FileHelpers.CreateDirectory(IOPath.GetDirectoryName(newFileName)); }

            // Saving Parameters
            var applyRenderer = packAndGoLayerSettings.ApplyRenderer;
            // From here on orthoRectifyModified doubles as the "existing object can be copied"
            // flag. Each incompatible condition below clears it, and copyFile is set only if it
            // survives.
            var extent = GetPackExtent(packAndGoLayerSettings.Extent, packAndGoLayerSettings.OrthoRectify, out RpcParameters exportRpcParameters, out var orthoRectifyModified);

            // An empty pack extent means nothing overlaps the requested area, so the layer is
            // skipped.
            if (extent.isEmpty) return null;

            // All packing and the temporary field changes below happen under Main's lock, held
            // until the XML is written and the fields are restored.
            using (Main.CreateLock())
            {
                // Copying is only considered when orthoRectifyModified is set, the target is
                // binary storage and the source is itself a binary-storage image, GPU or plain.
                var copyFile = false;
                // Checking if we can copy file
                if (orthoRectifyModified // not able to apply projection-change to existing file
                    && packAndGoSettings.IsBinaryStorage
                    && (RasterLevels.RasterReaderWriter.ReaderType == Data.Raster.RasterReaderType.GPUBinaryStorageImage
                        || RasterLevels.RasterReaderWriter.ReaderType == Data.Raster.RasterReaderType.BinaryStorageImage
                        )
                    )
                {
                    // Without RPC parameters, a requested max resolution other than the full
                    // raster's minimum cell size disables copying, because the stored object keeps
                    // its own cell size.
                    if (exportRpcParameters == null && packAndGoLayerSettings.MaxResolution != ProjectedLevels.FullRasterInfo.MinCellSize) orthoRectifyModified = false; // we cannot change size to correct resolution in existing file

                    // reder can still be applied when imported into Viewer
                    if (applyRenderer)
                    {
                        // With applyRenderer, copying requires that the layer renders 1:1: 8-bit
                        // pixels, direct renderer, no stretch, no background tolerance, no
                        // background value in 0..255, default 4-band mapping and a GPU rather than
                        // plain binary-storage source; any other setting clears the flag. Without
                        // applyRenderer, a GPU binary-storage source clears it.
                        if (RasterInfo.PixelType != Raster.RasterPixelType.PT_UCHAR
                            || rendererType != RendererType.Direct
                            || stretchType != Data.Raster.Algorithms.StretchType.None
                            || backGroundTolerance > 0
                            || (((backGroundValue >= 0 && backGroundValue <= 255)) || !QUARONEX.LibGo.Raster.RasterHelpers.IsDefaultMapping(BandMapping, 4))
                            || RasterLevels.RasterReaderWriter.ReaderType == Data.Raster.RasterReaderType.BinaryStorageImage
                            )
                        { orthoRectifyModified = false; }
                    }
                    else
                    {
                        // renderer cannot be removed from existing file
                        if (RasterLevels.RasterReaderWriter.ReaderType == Data.Raster.RasterReaderType.GPUBinaryStorageImage)
                        { orthoRectifyModified = false; }
                    }

                    // check for existing object with wanted options
                    if (orthoRectifyModified
                        && QUARONEX.LibGo.Helpers.FS.TryDetermineExistingArchivePath(RasterLevels.RasterReaderWriter.FilePath, out var archiveFileName, out var objId)
                        && !(objId is null))
                    {
                        // The archive is opened from the shared pool only when the source path
                        // resolves to an archive with a non-null object id. The usage is disposed
                        // after the copy.
                        using (var storageUsage = Data.Helpers.BinStoragePool.Default.OpenStorage(archiveFileName, false))
                        {
                            RasterStoredObject bi;
                            // An empty object id selects the first RasterStoredObject in the
                            // archive; otherwise the object with that id is cast to one.
                            if (string.IsNullOrEmpty(objId))
                            { bi = storageUsage.Resource.GetObjects<RasterStoredObject>().FirstOrDefault(); }
                            else
                            { bi = (RasterStoredObject)storageUsage.Resource.Get(objId); }

                            if (bi != null)
                            {
                                // A stored quality below zero counts as 100. Copying is refused
                                // when the requested quality is below the stored one: stored 80
                                // with request 90 copies, request 70 does not, and a stored -1
                                // refuses any request below 100.
                                if (applyRenderer)
                                {
                                    // renderer can be removed when imported into Viewer
                                    float quality = applyRenderer ? packAndGoLayerSettings.CompressionQuality : 100;
                                    float oldQuaity = bi.Levels[0].Quality;
                                    if (oldQuaity < 0) oldQuaity = 100;
                                    if (quality < oldQuaity) orthoRectifyModified = false; // lossy compression is not allowed
                                }
                                else
                                {
                                    // Only float and double rasters check ZFP settings. If
                                    // compression with a positive tolerance is requested, every
                                    // stored band's parameters must be the same or better, and
                                    // missing parameters refuse the copy. If ZFP is not requested,
                                    // stored ZFP parameters refuse it.
                                    switch (RasterInfo.PixelType)
                                    {
                                        case RasterPixelType.PT_FLOAT:
                                        case RasterPixelType.PT_DOUBLE:
                                            {
                                                var zfpParameters = bi.Levels[0].ZfpParameters;
                                                if (packAndGoLayerSettings.Compress && packAndGoLayerSettings.ZfpTolerance > 0)
                                                {
                                                    var requested = new Data.Helpers.Zfp.Parameters(packAndGoLayerSettings.ZfpTolerance);
                                                    if (zfpParameters == null) orthoRectifyModified = false;
                                                    else
                                                    {
                                                        foreach (var p in zfpParameters)
                                                        {
                                                            if (!p.IsSameOrBetter(ref requested))
                                                            {
                                                                orthoRectifyModified = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (zfpParameters != null) orthoRectifyModified = false;
                                            }
                                            break;
                                    }
                                }

                                // The new stored object is built from bi under newName in the
                                // target storage. Only RawSeparateBands data is recompressed, with
                                // DeflateOptimal when Compress is set; other formats use None.
                                if (orthoRectifyModified)
                                {
                                    using (var storageUsage2 = packAndGoSettings.GetBinaryStorageUsageOffer().Take())
                                    {
                                        var sf = bi.DataFormat == RasterStoredObjectDataFormat.RawSeparateBands as RasterStoredObjectDataFormat?
                                                                ? (packAndGoLayerSettings.Compress ? CompressionType.DeflateOptimal : CompressionType.None) as CompressionType?
                                                                : CompressionType.None
                                                                ;
                                        new QUARONEX.LibGo.Data.Helpers.RasterStoredObject(storageUsage2.Resource, newName, bi, compression: sf);
                                        copyFile = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // save exportRpcParameters
                if (exportRpcParameters != null && !packAndGoSettings.IsBinaryStorage)
                { exportRpcParameters.SaveToXmlFile(newFileName + ".rpc.xml"); }
                // bandCountForPacking is later used to build one transfer function per packed band
                // for the exported renderer settings.
                int bandCountForPacking;
                if (copyFile) bandCountForPacking = RasterInfo.BandCount;
                else if (packAndGoSettings.IsBinaryStorage && applyRenderer)
                {
                    // Without RPC, the start level is suggested from the max resolution of the
                    // projected levels; with RPC, level 0 of the unprojected levels is used.
                    // bsRasterMaxLevel counts levels above it: MaxLevel 8 and usedLevel 2 give 6,
                    // and the renderer receives lvl + 2.
                    int usedLevel = exportRpcParameters == null ? ProjectedLevels.GetSuggestedLevel(packAndGoLayerSettings.MaxResolution, 1.7) : 0;
                    int bsRasterMaxLevel = (exportRpcParameters == null ? ProjectedLevels.MaxLevel : RasterLevels.MaxLevel) - usedLevel;
                    Data.Helpers.ImageTileEncoder imageTileEncoder;
                    // Quality 100 selects the WebP encoder; any other quality selects the JPEG
                    // encoder with that quality. The packed band count is whatever the chosen
                    // encoder produces.
                    if (packAndGoLayerSettings.CompressionQuality == 100)
                    {
                        imageTileEncoder = new Data.Skia.SkiaSharpWebPImageTileEncoder(true, 100, true);
                    }
                    else
                    {
                        imageTileEncoder = new Data.Skia.SkiaSharpJpegExImageTileEncoder(packAndGoLayerSettings.CompressionQuality);
                    }
                    bandCountForPacking = imageTileEncoder.ResultingBandCount;

                    // Tiles are created level by level from a renderer built for each level, so
                    // the stored data is the rendered image rather than the source values.
                    Drawing.Raster.BinStorageTileImageRasterCreator.Create
                                (packAndGoSettings.ProcessInfo
                                , (lvl) => CreateRasterRenderer(lvl + usedLevel, exportRpcParameters == null, NoDataColorValue, false)
                                , bsRasterMaxLevel
                                , extent
                                , exportRpcParameters
                                , packAndGoSettings.GetBinaryStorageUsageOffer()
                                , newName
                                , CompressionType.DeflateOptimal
                                , imageTileEncoder
                                );
                }
                else
                {
                    // make image
                    bool isDem = currentProjectedResampleType != ResamplingTypes.Bilinear || useAsDem;
                    {
                        // isDem is true when the projected resample type is not bilinear or the
                        // layer is used as DEM. It selects nearest-neighbour handling for pyramids
                        // and resampled inserts below.
                        Data.Raster.DataRaster inRaster = null;
                        // The finally block disposes inRaster only when it was produced by
                        // rendering; level rasters taken from RasterLevels or ProjectedLevels are
                        // left alone.
                        try
                        {
                            int usedLevel = exportRpcParameters == null ? ProjectedLevels.GetSuggestedLevel(packAndGoLayerSettings.MaxResolution, 1.7) : 0;
                            double? noDataValue;
                            if (applyRenderer)
                            {
                                // Rendered output carries no nodata value, so none is written to
                                // the new raster.
                                inRaster = new Drawing.Raster.RenderedRasterReader(CreateRasterRenderer(usedLevel, exportRpcParameters == null, NoDataColorValue, false), true, null, true).GetRaster(true);
                                noDataValue = null;
                            }
                            else
                            {
                                // With RPC parameters the unprojected level is copied, matching
                                // the RPC saved beside the file; otherwise the projected level is
                                // used, keeping its nodata value.
                                inRaster = exportRpcParameters != null ? RasterLevels.GetLevelRaster(usedLevel) : ProjectedLevels.GetLevelRaster(usedLevel);
                                noDataValue = inRaster.NullableNoDataValue;
                            }

                            bandCountForPacking = inRaster.BandCount;

                            // The pixel range covering the pack extent sets both the output size
                            // and, through getExtent, its origin.
                            IndexExtent indexExtent = inRaster.getRelevantPixelRange(extent);

                            Data.Raster.RasterCreationOptions options;
                            // For binary storage, Compress selects DeflateOptimal, and float or
                            // double data with a positive tolerance adds one ZFP parameter set per
                            // band. File output uses empty options.
                            if (packAndGoSettings.IsBinaryStorage)
                            {
                                object[] creationOptions = null;
                                if (packAndGoLayerSettings.Compress)
                                {
                                    if (inRaster.PixelType == RasterPixelType.PT_FLOAT || inRaster.PixelType == RasterPixelType.PT_DOUBLE)
                                    {
                                        if (packAndGoLayerSettings.ZfpTolerance > 0)
                                        {
                                            var zfpParameters = new Data.Helpers.Zfp.Parameters[bandCountForPacking];
                                            for (int i = 0; i < zfpParameters.Length; i++)
                                                zfpParameters[i] = new Data.Helpers.Zfp.Parameters(packAndGoLayerSettings.ZfpTolerance);
                                            creationOptions = new object[] { zfpParameters };
                                        }
                                    }
                                }

                                options = new Data.Raster.RasterCreationOptions(packAndGoLayerSettings.Compress ? CompressionType.DeflateOptimal.ToString() : "", true, creationOptions);
                            }
                            else
                                options = new Data.Raster.RasterCreationOptions("", true, new object[] { });
                            // Creating empty raster
                            using (var outRaster = Data.Raster.RasterCreator.CreateRaster(newFileName
                                , new QUARONEX.LibGo.Raster.RasterInformation(indexExtent.Width, indexExtent.Height, inRaster.PixelType, noDataValue, inRaster.BandCount
                                    , inRaster.getExtent(indexExtent).Min, inRaster.CellSize, null, exportRpcParameters, inRaster.SpatRef)
                                , options
                                ))
                            {
                                // Binary storage computes block statistics and histograms as
                                // blocks are unloaded, so they exist without an extra pass over
                                // the data.
                                if (packAndGoSettings.IsBinaryStorage)
                                {
                                    outRaster.EnableComputeBlockStatsWhenUnloadingBlock();
                                    outRaster.EnableComputeBlockHistWhenUnloadingBlock();
                                }

                                // The selected input pixel range is copied into the new raster
                                // starting at its top-left pixel.
                                outRaster.InsertData(packAndGoSettings.ProcessInfo, inRaster, null, true, new QUARONEX.LibGo.Indices.Index2(0, 0), indexExtent, false);
                                if (packAndGoSettings.IsBinaryStorage) outRaster.GetBandArray().ForEach(p => p.ComputeStats(packAndGoSettings.ProcessInfo, true, Data.Raster.GetStatsMode.BlockStats));

                                // Exported pyramids are made editable and filled from the layer's
                                // own level rasters, not downsampled from the written data. Output
                                // level n takes source level usedLevel + n clamped to
                                // ProjectedLevels.MaxLevel: usedLevel 2, n 3 and MaxLevel 4 give
                                // source level 4.
                                if (packAndGoLayerSettings.ExportPyramids)
                                {
                                    int maxLevel = outRaster.RasterReaderWriter.GetMaxPyramidLevel();
                                    if (maxLevel > 0)
                                    {
                                        outRaster.RasterReaderWriter.CreatePyramid(QUARONEX.LibGo.Helpers.ProcessInfo.NoDialog, new QUARONEX.LibGo.Data.Raster.PyramidOptions(default(Data.Raster.PyramidResampleType), ""));
                                        outRaster.RasterReaderWriter.MakePyramidEditable(true);

                                        for (int level = 1; level <= maxLevel; level++)
                                        {
                                            // Cancellation is checked once per pyramid level.
                                            packAndGoSettings.ProcessInfo.ThrowIfCancellationRequested();
                                            var pyramidLevel = Math.Min(ProjectedLevels.MaxLevel, usedLevel + level);

                                            Data.Raster.DataRaster inPyramidRaster;
                                            if (applyRenderer)
                                            {
                                                inPyramidRaster = new Drawing.Raster.RenderedRasterReader(CreateRasterRenderer(pyramidLevel, exportRpcParameters == null, NoDataColorValue, false), true, null, true).GetRaster(true);
                                            }
                                            else
                                            { inPyramidRaster = (exportRpcParameters != null ? RasterLevels.GetLevelRaster(pyramidLevel) : ProjectedLevels.GetLevelRaster(pyramidLevel)); }
                                            try
                                            {
                                                using (var outPyramidRaster = outRaster.RasterReaderWriter.GetRasterReaderForLevel(level, ResamplingTypes.Bilinear).GetRaster(true))
                                                {
                                                    // DEM-like data on a grid that differs from the
                                                    // output level is resampled nearest-neighbour over
                                                    // the whole output level. Otherwise pixels are
                                                    // copied over the overlap shrunk by half a cell on
                                                    // each side, e.g. cell size 2 shrinks it by 1 unit,
                                                    // so both pixel ranges select the same cells.
                                                    if (isDem && !QUARONEX.LibGo.Raster.RasterHelpers.HasIdenticalCellSizeAndCellBorders(inPyramidRaster, outPyramidRaster))
                                                    {
                                                        outPyramidRaster.InsertResampled(packAndGoSettings.ProcessInfo
                                                                         , inPyramidRaster, null, ResamplingTypes.NearestNeighbor, 0, false, outPyramidRaster.getFullIndexExtent(), false);
                                                    }
                                                    else
                                                    {
                                                        var expectedExtent = Extent.Intersect(outPyramidRaster.Extent, inPyramidRaster.Extent);
                                                        expectedExtent.Expand(-outPyramidRaster.CellSize.X / 2, -outPyramidRaster.CellSize.Y / 2);
                                                        var inRasterIndexExt = inPyramidRaster.getRelevantPixelRange(expectedExtent);
                                                        var outRasterIndexExt = outPyramidRaster.getRelevantPixelRange(expectedExtent);
                                                        outPyramidRaster.InsertData(packAndGoSettings.ProcessInfo, inPyramidRaster, null, true, outRasterIndexExt.Start, inRasterIndexExt, true);
                                                    }
                                                }
                                            }
                                            finally
                                            {
                                                // As with inRaster, only rasters produced by
                                                // rendering are disposed here.
                                                if (applyRenderer)
                                                { inPyramidRaster.Dispose(); }
                                            }
                                        }
                                    }
                                }
                                else if (packAndGoSettings.IsBinaryStorage)
                                {
                                    // Without exported pyramids, binary storage still gets
                                    // pyramids built from the written data: NEAREST for DEM-like
                                    // data, AVERAGE otherwise.
                                    outRaster.RasterReaderWriter.CreatePyramid(packAndGoSettings.ProcessInfo, new Data.Raster.PyramidOptions(isDem ? Data.Raster.PyramidResampleType.NEAREST : Data.Raster.PyramidResampleType.AVERAGE, ""));
                                }
                            }
                        }
                        finally
                        {
                            if (applyRenderer) { inRaster.Dispose(); }
                        }
                    }
                    // Cancellation is checked before the statistics pass.
                    packAndGoSettings.ProcessInfo.ThrowIfCancellationRequested();

                    // A packed file is reopened with pyramid creation forced, and block statistics
                    // are computed for each band so they are available when the packed layer is
                    // loaded.
                    if (!packAndGoSettings.IsBinaryStorage)
                    {
                        // make self computed stats of all bands
                        using (var newReader = Data.Raster.RasterCreator.OpenRasterReader(newFileName, false, new Data.Raster.AlwaysCreatePyramid(new Data.Raster.PyramidOptions(isDem ? Data.Raster.PyramidResampleType.NEAREST : Data.Raster.PyramidResampleType.AVERAGE, ""))))
                        {
                            for (int i = 0; i < newReader.Info.BandCount; i++)
                                newReader.TryGetBandStats(packAndGoSettings.ProcessInfo, i, true, true, Data.Raster.GetStatsMode.BlockStats);
                        }
                    }
                }

                // Temporaryly replacing all parameters with a version that will copie the image 1:1
                var SavedRendererType = this.rendererType;
                // These fields are restored in the finally block after the XML export. BandMapping
                // is copied to an array because its entries are overwritten in place.
                var savedStretchType = this.stretchType;
                var savedBandMapping = this.BandMapping.ToArray();
                var savedStretchFunctions = this.stretchFunctions;
                var savedBackGroundValue = this.backGroundValue;
                var savedBackGroundTolerance = this.backGroundTolerance;

                // With applyRenderer the packed data is already rendered, so the exported settings
                // describe a pass-through: direct renderer, no stretch, a linear function from
                // (0,0) to (255,1) for each packed band, mapping 0..3, background value -99999 and
                // zero tolerance.
                if (applyRenderer)
                {
                    backGroundValue = -99999;
                    backGroundTolerance = 0;
                    rendererType = RendererType.Direct;
                    stretchType = Data.Raster.Algorithms.StretchType.None;
                    stretchFunctions = new Data.Raster.Algorithms.Helpers.RasterTransferFunctions(Enumerable.Range(0, bandCountForPacking)
                            .Select(p => new Data.Raster.Algorithms.Helpers.BandTransferFunction(new QUARONEX.LibGo.Vector.DVector2(0, 0), new QUARONEX.LibGo.Vector.DVector2(255, 1))).ToArray()
                            );
                    BandMapping[0] = 0;
                    BandMapping[1] = 1;
                    BandMapping[2] = 2;
                    BandMapping[3] = 3;
                }
                else if (!orthoRectifyModified && stretchStatsType == StretchStatsType.Dataset)
                {
                    if (stretchType == Data.Raster.Algorithms.StretchType.StandardDeviation
                            || stretchType == Data.Raster.Algorithms.StretchType.MinMax)
                    {
                        // starch fuctions have to be saved explizitly
                        var bandFunctionSettings = new BandTransferFunction[BandCount];
                        for (int i = 0; i < BandCount; i++)
                        {
                            double min, max;
                            if (stretchType == Data.Raster.Algorithms.StretchType.StandardDeviation)
                            {
                                var stats = adjustedStatsHelper.GetAdjustedStats(packAndGoSettings.ProcessInfo, backGroundValue, backGroundTolerance,
                                    ProjectedLevels, i);
                                // The range is the mean plus or minus the factor times the
                                // deviation, clipped to the band range. Mean 100, deviation 20 and
                                // factor 2 give 60..140; a band minimum of 70 raises the lower
                                // bound to 70.
                                min = Math.Max(stats.mean - standardDeviationFactor * stats.stdDev, stats.min);
                                max = Math.Min(stats.mean + standardDeviationFactor * stats.stdDev, stats.max);
                            }
                            else
                            {
                                // Min/max uses exact statistics over the full projected raster of
                                // band i.
                                var ban = ProjectedLevels.GetFullRaster()[i];
                                var stats = ban.ComputeStats(packAndGoSettings.ProcessInfo, false, Data.Raster.GetStatsMode.Exact);
                                min = stats.min;
                                max = stats.max;
                            }
                            // Min, max and Gamma are turned into transfer-function points, wrapped
                            // in settings and materialized with Create.
                            bandFunctionSettings[i] = new BandTransferFunctionSettings(null, new BandTransferFunction
                                (StretchHelpers.GetTransferFunction(min, max, Gamma).ToArray())).Create();
                        }
                        stretchFunctions = new Data.Raster.Algorithms.Helpers.RasterTransferFunctions(bandFunctionSettings);
                        stretchType = Data.Raster.Algorithms.StretchType.FixedUserFunction;
                    }
                }

                // A name ending with the source file's extension is stripped for export, e.g.
                // "scene.tif" becomes "scene". Any failure keeps the current name, and the finally
                // block restores the old name.
                var prevName = Name;
                try
                {
                    if (FilePath != null && Name.EndsWith(IOPath.GetExtension(FilePath), StringComparison.InvariantCultureIgnoreCase)) SetName(MiscHelpers.ReplaceString(Name, IOPath.GetExtension(FilePath), "", StringComparison.InvariantCultureIgnoreCase));
                }
                catch { }

                // Creating XML, including renderer parameters in order to make 1:1 copy
                try
                {
                    // The base export serializes the temporarily altered renderer fields. A
                    // non-null node then gets File set to the new raster's relative path.
                    var result = base.ExportLayerToXml(packAndGoSettings, XmlDoc, ID);
                    if (result != null) XmlHelper.exportAttribute(packAndGoSettings, XmlDoc, result, "File", packAndGoSettings.GetRelativePath(newFileName, true));
                    return result;
                }
                finally
                {
                    // Restoring parameters
                    this.rendererType = SavedRendererType;
                    // Restoration runs even when the export throws, so the live layer keeps its
                    // original renderer, mapping and background settings.
                    this.stretchType = savedStretchType;
                    this.stretchFunctions = savedStretchFunctions;
                    this.BandMapping[0] = savedBandMapping[0];
                    this.BandMapping[1] = savedBandMapping[1];
                    this.BandMapping[2] = savedBandMapping[2];
                    this.BandMapping[3] = savedBandMapping[3];
                    this.backGroundValue = savedBackGroundValue;
                    this.backGroundTolerance = savedBackGroundTolerance;
                    // Restoring the name
                    if (Name != prevName) SetName(prevName);
                }
            }
        }
        // loading functionalies
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // An EncryptedConnection attribute takes precedence over File. If decryption fails,
            // the exception is logged and a placeholder name is used, which makes the later open
            // fail into the confirmation path. The path is then made absolute.
            string fileName = null;
            {
                string encryptedconnection = null;
                if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "EncryptedConnection", ref encryptedconnection, errorLogger))
                {
                    try { fileName = ConnectionEncryption.DecryptString(encryptedconnection); }
                    catch (Exception e) { fileName = "Encrypted Connection"; errorLogger.LogException(e); }
                }
                else
                {
                    XmlHelper.importAttribute(importSettings, xmlNode, "File", ref fileName, errorLogger);
                }
            }
            fileName = importSettings.GetAbsolutePath(fileName, true);

            bool editMode = false;
            // EditMode is optional and stays false when absent.
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "EditMode", ref editMode, errorLogger);

            string[] openOptions = null;
            {
                string input = null;
                // The '|' separator matches the one used when packing, and empty entries are
                // dropped.
                if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "OpenOptions", ref input, errorLogger) && !string.IsNullOrWhiteSpace(input))
                    openOptions = input.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }
            string name = QUARONEX.LibGo.ResLibGoStrings.unnamed;
            try
            {
                // Subpropertybag not needed
                XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
                RasterLayer result = null;
                try
                {
                    // The first open runs the connection confirmation without forcing it. A null
                    // layer is turned into an exception so both failure kinds reach the retry
                    // below.
                    importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref fileName, false);

                    result = CreateRasterLayer(fileName, importSettings.Main, name, Data.Raster.NeverCreatePyramid.Instance
                                               , editMode, openOptions
                                               );
                    if (result == null) throw new Exception();
                }
                catch
                {
                    var prevFileName = fileName;
                    importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref fileName, true);
                    if (string.IsNullOrEmpty(fileName)) return null;
                    // The retry forces confirmation, which may change fileName. An empty result
                    // gives up with null, an unchanged path rethrows the original error, and
                    // otherwise the layer is opened again without a catch.
                    if (fileName == prevFileName) throw;
                    result = CreateRasterLayer(fileName, importSettings.Main, name, Data.Raster.NeverCreatePyramid.Instance
                                               , editMode, openOptions
                                               );
                }
                // For speed reasons ignore changes
                result.ignoreProjectionChanges = true;
                // Projection changes are ignored while properties load, then setProjectedLevels
                // runs once. Any failure in this block is rethrown wrapped in a message with the
                // layer name.
                result.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
                result.ignoreProjectionChanges = false;
                result.setProjectedLevels(); // set extent to projected extent
                return result;
            }
            catch (Exception ex) { throw new Exception(string.Format(ResLibViewerStrings.Error_at_loading, name), ex); }
        }
        /// <summary>
        /// Base properties load first. Surface properties are only read when a SurfaceProperties
        /// child node exists.
        /// </summary>
        public override void ImportLayerPropertiesFromXml(Helpers.LayerExportImportSettings importSettings, XmlNode xmlNode, QUARONEX.LibGo.Xml.ImportErrorLogger errorLogger)
        {
            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            var SurfaceProperties = xmlNode.SelectSingleNode("SurfaceProperties");
            if (SurfaceProperties != null)
            {
                // Surface properties are created on first need and hooked to the mesh-settings
                // handler.
                if (surfaceProps == null)
                {
                    surfaceProps = new View3D.Helpers.SurfaceProps(Main.View3dExtension?.Config, true);
                    surfaceProps.MeshSettingsChanged += SurfaceProps_OnMeshSettingsChanged;
                }
                PropBag surfacePropBag = new PropBag();
                // Only properties marked with PropGridAttribute are added to the bag, so only
                // those are read from the XML node.
                surfacePropBag.addProperties(surfaceProps, null, null, new Attribute[] { new QUARONEX.LibGo.PropertyBag.Helpers.PropGridAttribute() });
                surfacePropBag.ImportPropertiesFromXml(importSettings, SurfaceProperties, errorLogger);
            }
        }
        private void SurfaceProps_OnMeshSettingsChanged()
        {
            // A mesh-settings change discards the layer's resources through disposeResources.
            disposeResources();
        }

        public override void PrepareRender(View3D.View3DSession session)
        {
            // The surface is built once, only while cachedSurface is null and the layer is in the
            // 3D extent, not used as DEM and used as surface. Streaming is stopped during
            // construction and resumed in the finally block, even on failure.
            if (cachedSurface == null && isIn3DExtent && !useAsDem && useAsSurface)
            {
                session.Streaming.TerminateLoading();
                try
                {
                    IndexExtent? indexExtentOfLoadedWorldExtentForThisRasterLayer = null;
                    // When clipping is on, only the pixel range covering the loaded world extent
                    // is passed; otherwise null is passed.
                    if (session.Transform.ClipWithLoadedWorldExtent) indexExtentOfLoadedWorldExtentForThisRasterLayer = ProjectedLevels.FullRasterInfo.getRelevantPixelRange(session.Transform.LoadedWorldExtent);
                    cachedSurface = new SurfaceDrawable(session, GetProjectedLevelsUsageOffer(), indexExtentOfLoadedWorldExtentForThisRasterLayer, surfaceProps, Name);

                    // The level of detail is set right after the surface is created.
                    UpdateSurfaceLevelOfDetails(true);
                }
                finally
                {
                    session.Streaming.ResumeLoading();
                }
            }
        }
    }
}
