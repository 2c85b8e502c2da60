/*
 * Builds raster layers and carries their construction-time logic. The static CreateRasterLayer
 * overloads open a file, wrap a reader or wrap a raster, all under the viewer's lock, and turn the
 * result into a shared usage offer. The protected constructor takes its own usage from that offer.
 * Still under the lock, it derives band mapping, stretch functions, property-bag editors, the
 * initial renderer and any RPC viewing geometry. After the lock it sets up the time line, property
 * visibility, icon, sub-layers and checked states. Also here: the cached 3D DEM bounding box, an
 * XML export that filters some properties, reordering of unique values when sub-nodes move,
 * time-stamp detection from side files, metadata and file names, and the view-shed centre cross.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// raster datasource base class, holds one or more raster (DataRaster) in a ManagedRasterLevels
    /// </summary>
    public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem, ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo, ILayerWithSubLayers
    {
        /// <summary>
        /// The result is computed once and cached in cachedDemWBBox; the empty box is cached as
        /// well. A real box is built only for a layer used as a DEM inside the 3D extent while a 3D
        /// session exists. It is computed again only after cachedDemWBBox has been cleared.
        /// </summary>
        DBoundingBox getDemBBox()
        {
            if (cachedDemWBBox == null)
            {
                if (isIn3DExtent && useAsDem)
                {
                    var v3dSession = Main.View3dExtension?.Session;
                    if (v3dSession != null)
                    {
                        using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoStrings.Computing_Band_Statistics))
                        {
                            // Statistics of the first band of the full projected raster can take
                            // long, so they run under a progress ProcessInfo. Their min and max
                            // become the box's vertical range.
                            var stats = ProjectedLevels.GetFullRaster()[0].ComputeStats(processInfo);
                            Extent extent;
                            if (v3dSession.Transform.ClipWithLoadedWorldExtent)
                            {
                                var loadedWorldExtent = v3dSession.Transform.LoadedWorldExtent;
                                // When the 3D view clips to its loaded world extent, only the
                                // overlap of the raster extent and that extent is used.
                                extent = Extent.Intersect(in ProjectedLevels.FullRasterInfo.Extent, in loadedWorldExtent);
                            }
                            else
                            {
                                extent = ProjectedLevels.FullRasterInfo.Extent;
                            }
                            cachedDemWBBox = new DBoundingBox(ref extent, stats.min, stats.max);
                        }
                    }
                    else
                    {
                        cachedDemWBBox = DBoundingBox.Empty;
                    }
                }
                else
                {
                    cachedDemWBBox = DBoundingBox.Empty;
                }
            }
            return cachedDemWBBox.Value;
        }



        protected override void ExportLayerPropertiesToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode xmlNode, Predicate<PropBag.APropSpec> filter = null)
        {
            // The current value is restored in the finally block, so the layer keeps its colours
            // even if the base export throws.
            var oldUvc = uniqueValueColors;
            try
            {
                //set uniqueValueColors to null, to prevent recursing with ExportedLayerCollectionRefs.AddLayer, since UniqueValueColors is part of PropBag as well
                if (rendererType != RendererType.UniqueValue) uniqueValueColors = null;

                // When the export targets this same layer and the colours came from the source
                // raster, UniqueValueColors is not written. The constructor reads them from the
                // raster again.
                if (!exportSettings.MightBeDifferentLayer && uniqueValueColorsFromSource)
                {
                    // Filters are chained, so a filter passed in by the caller still applies in
                    // addition to the new exclusion.
                    if (filter == null) filter = spec => spec.Name != "UniqueValueColors";
                    else
                    {
                        var oldFilter = filter;
                        filter = spec => oldFilter(spec) && (spec.Name != "UniqueValueColors");
                    }
                }

                // leave out the shift properties if the target might be a different layer.
                if (exportSettings.MightBeDifferentLayer)
                {
                    // Same chaining as above, here leaving out LineShift and SampleShift.
                    if (filter == null) filter = spec => ((spec.Name != "LineShift") && (spec.Name != "SampleShift"));
                    else
                    {
                        var oldFilter = filter;
                        filter = spec => oldFilter(spec) && (spec.Name != "LineShift") && (spec.Name != "SampleShift");
                    }
                }

                base.ExportLayerPropertiesToXml(exportSettings, XmlDoc, xmlNode, filter);

            }
            finally
            {
                uniqueValueColors = oldUvc;
            }

            // Runs after the finally block, so uniqueValueColors is restored by then. The surface
            // settings go into a child "SurfaceProperties" node using the same combined filter.
            if (surfaceProps != null)
            {
                var c = new PropBag();
                c.addProperties(surfaceProps, null, CategoryKeySurfaceSettings, new PropGridAttribute());
                var surfaceNode = XmlHelper.createNode(XmlDoc, xmlNode, "SurfaceProperties");
                c.ExportPropertiesToXml(exportSettings, XmlDoc, surfaceNode, true, filter);
            }
        }

        public static RasterLayer CreateRasterLayer(string filepath, MapViewerManager main)
      {
         return CreateRasterLayer(filepath, main, null);
      }

      public static RasterLayer CreateRasterLayer(string filepath, MapViewerManager main, string name)
      {
         // Uses the viewer's pyramid-creation prompt and opens the raster for viewing, not
         // editing.
         return CreateRasterLayer(filepath, main, name, main.GetAskToCreatePyramid(), false);
      }

      public static RasterLayer CreateRasterLayer(string filepath, MapViewerManager main, string name, IAskToCreatePyramid askToCreatePyramid, bool editMode, string[] openOptions = null)
      {
          // The lock is released in finally on every path, including when opening the raster
          // fails.
          main.EnterLock();
         try
         {
            var baseInterpolation = ResamplingTypes.Cubic;
            // default for opening a raster layer: always use shared version!
            // should only be changed if this is an editing layer!
            using (var rlUsage = editMode
               ? SharedRasterLevelsPool.Default.MakeShared(RasterCreator.OpenRasterLevels(filepath, baseInterpolation, null, askToCreatePyramid, editMode, openOptions))
               : RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Shared, filepath, openOptions, baseInterpolation, askToCreatePyramid))
            {
               // With no name given, the opened resource's own name is used.
               if (name == null) name = rlUsage.Resource.Name;
               // The offer must be taken inside the using block. The layer takes its own usage in
               // the constructor before this local usage is disposed at the end of the block.
               return CreateRasterLayer(rlUsage.OfferShare(), main, name);
            }
         }
         finally
         {
            main.ExitLock();
         }
      }

      public static RasterLayer CreateRasterLayer(IRasterReaderWriter readerWriter, MapViewerManager main, string name)
      {
         main.EnterLock();
         try
         {
            var baseInterpolation = ResamplingTypes.Cubic;
            // Wraps a reader/writer in new raster levels, shares them in the default pool and
            // offers them to the new layer just as the file overload does.
            using (var rlUsage = SharedRasterLevelsPool.Default.MakeShared(ManagedRasterLevels.Create(readerWriter, true, baseInterpolation, null)))
            {
               if (name == null) name = rlUsage.Resource.Name;
               return CreateRasterLayer(rlUsage.OfferShare(), main, name);
            }
         }
         finally
         {
            main.ExitLock();
         }
      }

      public static RasterLayer CreateRasterLayer(DataRaster fullRaster, MapViewerManager main, string name)
      {
         main.EnterLock();
         try
         {
            var baseInterpolation = ResamplingTypes.Cubic;
            // Same as above, but built around an existing full raster. A null name is replaced in
            // the overload that creates the layer.
            using (var rlUsage = SharedRasterLevelsPool.Default.MakeShared(ManagedRasterLevels.Create(fullRaster, true, baseInterpolation, null)))
            {
               return CreateRasterLayer(rlUsage.OfferShare(), main, name);
            }
         }
         finally
         {
            main.ExitLock();
         }
      }

      /// <summary>
      /// create a raster layer
      /// </summary>
      /// <param name="rasterLevelsUsageOffer">the raster, offered and taken within this layer. Please release it afterwards!</param>
      /// <param name="main">the mapviewermanger to use</param>
      /// <param name="name">name of the new layer</param>
      /// <returns>a new raster layer</returns>
      public static RasterLayer CreateRasterLayer(SharedUsageOffer<ManagedRasterLevels> rasterLevelsUsageOffer, MapViewerManager main, string name)
      {
         if (name == null) name = rasterLevelsUsageOffer.Resource.Name;
         return new RasterLayer(rasterLevelsUsageOffer, main, name);
      }

      protected RasterLayer(SharedUsageOffer<ManagedRasterLevels> rasterLevelsUsageOffer, MapViewerManager main, string name)
         : base(main, name, true)
      {
        Main.EnterLock();
        try
        {
            var rasterLevels = rasterLevelsUsageOffer.Resource;
            // This is the layer's own usage, independent of the caller's, which the caller still
            // has to release.
            _rasterLevelsUsage = rasterLevelsUsageOffer.Take(); // create my own usage
            dataSource = RasterLevels.FilePath;
            OpenOptions = RasterLevels.OpenOptions;
            isSecretFilePath = RasterLevels.RasterReaderWriter.IsSecretFilePath;
            editMode = RasterLevels.EditMode;

            // Until another usage is assigned, the projected levels are the very same usage as the
            // raster levels.
            _projectedLevelsUsage = _rasterLevelsUsage;

            cachedBitmaps = new CachedRasterBitmaps(this, main.LayerCacheManager);

            var wmsReader = RasterLevels.RasterReaderWriter as IWmsRasterReader;
            // Tile caching is used only when the WMS reader has tile cache storage. Offline mode
            // is taken from the reader.
            useTmsCaching = wmsReader?.TileCacheStorage != null;
            useOfflineMode = wmsReader != null && wmsReader.OfflineMode;
            if (wmsReader != null)
            {
               if (!string.IsNullOrEmpty(wmsReader.WmsConfig.CopyrightHeader) || !string.IsNullOrEmpty(wmsReader.WmsConfig.DateRangeHeader))
               {
                  const string placeHolderSeparator = " ";
                  var placeHolders = new[]
                  {
                     string.IsNullOrEmpty(wmsReader.WmsConfig.CopyrightHeader) ? "" : CopyrightPlaceholder,
                     string.IsNullOrEmpty(wmsReader.WmsConfig.DateRangeHeader) ? "" : CaptureDatePlaceholder
                  };
                  OnScreenInfo = string.Join(placeHolderSeparator, placeHolders);
               }
            }

            colorRamp = ColorRampManager.Default.CheckColorRampName("gray");

            // The RGB slots fall back to the last band. One band gives 0,0,0; two bands give
            // 0,1,1; three or more give 0,1,2. The fourth slot starts at -1, meaning no alpha
            // band.
            BandMapping[0] = 0;
            BandMapping[1] = Math.Min(1, rasterLevels.FullRasterInfo.BandCount - 1);
            BandMapping[2] = Math.Min(2, rasterLevels.FullRasterInfo.BandCount - 1);
            BandMapping[3] = -1;
            // A fourth byte band is used as alpha only for the WIC reader, for the listed
            // extensions and prefixes, and for .xml paths that neither contain DIM_ nor end in
            // _metadata.xml. Any other four-band byte raster keeps -1 in the alpha slot.
            if (rasterLevels.FullRasterInfo.PixelType == RasterPixelType.PT_UCHAR && rasterLevels.FullRasterInfo.BandCount == 4)
            {
               if (rasterLevels.RasterReaderWriter.ReaderType == RasterReaderType.BitmapSourceWic || (rasterLevels.FilePath != null &&
                  (rasterLevels.FilePath.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase) || rasterLevels.FilePath.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase)
                  || rasterLevels.FilePath.EndsWith(".mbtiles", StringComparison.InvariantCultureIgnoreCase)
                  || (rasterLevels.FilePath.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) && (!rasterLevels.FilePath.Contains("DIM_", StringComparison.InvariantCultureIgnoreCase) && !rasterLevels.FilePath.EndsWith("_metadata.xml", StringComparison.InvariantCultureIgnoreCase)))
                  || rasterLevels.FilePath.StartsWith("WMS:", StringComparison.InvariantCultureIgnoreCase) || rasterLevels.FilePath.StartsWith("<GDAL_WMS", StringComparison.InvariantCultureIgnoreCase))))
               {
                  BandMapping[3] = 3; // map alpha if an rgba raster
               }
            }
              //Handling png-files with gray and alpha channel
              if (rasterLevels.FullRasterInfo.PixelType == RasterPixelType.PT_UCHAR && rasterLevels.FullRasterInfo.BandCount == 2)
              {
                  if (rasterLevels.RasterReaderWriter.ReaderType == RasterReaderType.BitmapSourceWic ||
                      (rasterLevels.FilePath != null && rasterLevels.FilePath.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase)))
                  {
                      BandMapping[0] = 0;
                      BandMapping[1] = 0;
                      BandMapping[2] = 0;
                      BandMapping[3] = 1;
                  }
              }

            // A copy, so changes made on this layer don't alter the shared viewing settings.
            SelectionSymbology = Main.ViewingSettings.SelectedSymbology.CreateCopy(); // create own copy
            DiagramSymbology = Symbology.GetRandomSymbology(SymbologyPart.FillBrush);

            // The second argument is false only for raster catalog layers.
            metaDataProvider = new RasterLayerMetaDataProvider(this, !(this is BaseRasterCatalogLayer));

            // One transfer function per band, each seeded with whatever statistics that band of
            // the full raster already has; TryGetStats may have none. Despite its name, stats
            // holds the full raster.
            var bandTransferFunctions = new BandTransferFunction[rasterLevels.FullRasterInfo.BandCount];
            var stats = rasterLevels.GetFullRaster();
            for (var i = 0; i < bandTransferFunctions.Length; i++)
            {
               bandTransferFunctions[i] = new BandTransferFunction(stats[i].TryGetStats());
            }
            stretchFunctions = new RasterTransferFunctions(bandTransferFunctions);
            tfAttr.BandMapping = BandMapping;
            tfAttr.Stats = new RasterLayerStatsProvider(this);

            NoDataColor = Color.Transparent;

            // The properties must be added and localized before any entry is looked up by name
            // below.
            propbag.addProperties(this, "General", new PropGridAttribute());
            propbag.Localize(LocalizedLayerProperties);
            
            // Band choices are 1-based strings. With three bands Band1 to Band3 offer "1","2","3",
            // and Band4 also offers "-" at the front.
            var availableBands = new List<string>();
            for (int i = 0; i < BandCount; i++)
               availableBands.Add((i + 1).ToString());
            var availableBandsN = new List<string>();
            availableBandsN.Add("-");
            for (int i = 0; i < BandCount; i++)
                availableBandsN.Add((i + 1).ToString());
            propbag["UseAsDem"].Browsable = false;
            propbag["Band1"].setListConverter(availableBands);
            propbag["Band2"].setListConverter(availableBands);
            propbag["Band3"].setListConverter(availableBands);
            propbag["Band4"].setListConverter(availableBandsN);
            propbag["StretchFunctions"].SetAttribute(tfAttr);
            propbag["SelectionLine"].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));
            propbag["DiagramLine"].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));
            // The layer passes itself as the computer for the unique-value and class-break colour
            // editors.
            propbag["UniqueValueColors"].SetAttribute(new UniqueValueColorsComputerAttribute(this));
            propbag["ClassBreakColors"].SetAttribute(new UniqueValueColorsComputerAttribute(this));
            propbag["RpcDem"].setAttribute(new LayerSelectAttribute(Main, new SingleBandRasterClassifier()));
            // Only single-band rasters get a renderer chosen here. Colours supplied by the raster
            // select the unique-value renderer and set the from-source flag that export checks;
            // without them a colour ramp is used.
            if (rasterLevels.FullRasterInfo.BandCount == 1) { 
               var uvColors = rasterLevels.GetUniqueValueColors(0);
               if (uvColors != null)
               {
                  rendererType = RendererType.UniqueValue;
                  uniqueValueColors = uvColors;
                  uniqueValueColorsFromSource = true;
               }
               else 
               {
                  rendererType = RendererType.ColorRamp;
                  refreshColorRamp();
               }
            }
            // Byte rasters are shown without stretching by default.
            if (rasterLevels.FullRasterInfo.PixelType == RasterPixelType.PT_UCHAR)
            { 
               stretchType = StretchType.None; 
            }

            // Only names that start with "ViewShed_" get a centre cross.
            if (Name.StartsWith("ViewShed_")) readCenterCross();

            if (rasterLevels.FullRasterInfo.RpcParameters != null)
            {
                double az, el;
                DVector2[] extent;
                using (var rpcTransform = new RpcTransform(rasterLevels.FullRasterInfo, rasterLevels.FullRasterInfo.RpcParameters))
                { 
                    // The RPC model yields azimuth, elevation and a footprint. An elevation above
                    // 80 marks the image as a top RPC.
                    rpcTransform.GetAzimuthElevation(out az, out  el, out  extent);
                    
                }
                ToSatElevation = el;
                ToSatAzimuth = az;
                isTopRpc = el > 80;
                RpcExtent = new Extent(extent);
            }

            // Registers the layer with the cache manager under keyObject.
            main.LayerCacheManager.AddUser(keyObject, this);
           

            }
            finally
            {
               Main.ExitLock();
            }

         // These calls run after the lock is released. They depend on the fields set above, such
         // as rendererType, which setDefaultTimeLineStatus may change.
         setDefaultTimeLineStatus();
         CheckIfDirectWmsIsPossible();
         UpdatePropertyVisibility();
         setLayerIcon();
         ReCreateSubLayers();

          // Worked example: 12000×10000 local pixels without pyramids is 120,000,000, above the
          // limit, so the layer starts unchecked in every 2D map. The cast to long keeps the
          // product from overflowing int, as 50000×50000 would.
          if (Main.OtherSettings.LoadDeactivated || (RasterLevels.OnlyLocalData && RasterWidth*(long)RasterHeight>100000000 && !RasterLevels.HasPyramids))
          {
              foreach (var mapControl in Main.MapControls)
              {
                  mapControl.LayerNodeStates.SetChecked(this, false);
              }
          }

          if (Main.View3dExtension != null)
          {
              // In the 3D layer tree the new layer always starts checked.
              Main.View3dExtension.Layer3DNodeStates.SetChecked(this, true);
          }

         
      }


        protected void SubNodesInserted(object sender, TreeChildrenEventArgs e)
        {
            // The event is ignored while suppressed, and also when the node was inserted under
            // another parent.
            if (SuspendSubNodesInsertedEvent) return;

            if (e.Node == this)
            {
                OnSubNodeMoved((BaseLayer)e.Child);
            } 
        }

        protected virtual void OnSubNodeMoved(BaseLayer movedNode)
        {
            // Moving a dummy node under the unique-value renderer reorders the colours to match
            // the sub-node order. It also clears the from-source flag, so the reordered colours
            // are written on export.
            if (rendererType == RendererType.UniqueValue && uniqueValueColors!=null && movedNode is DummyLayerNode)
            {
                uniqueValueColorsFromSource = false;
                uniqueValueColors = uniqueValueColors.CreateSorted(SubNodes.OfType<RasterUniqueValueNode>().Select(n => n.UniqueValue));
            }
        }

        /// <summary>
        /// Returns the first RpcTransform among the single transforms of BwTransform, or null when
        /// there is none or no BwTransform exists.
        /// </summary>
        public RpcTransform GetUsedRpcTransform()
        {
            RpcTransform rpcTransform = null;
            if (BwTransform != null)
            {
                foreach (var transform in BwTransform.GetSingleTransforms())
                {
                    if (transform is RpcTransform transform1)
                    {
                        rpcTransform = transform1;
                        break;
                    }
                }
            }

            return rpcTransform;
        }


      #region TimeLine
      /// <summary>
      /// read "timesSource"  if existing, then read time stamps if existing, but overwrite using possible band dimensions from netcdf-file
      /// </summary>
      void setDefaultTimeLineStatus()
      {
         // Everything is reset first, so a reload finds no times left over from an earlier file.
         UseForTimeLine = false;
         TimeStampType = RasterTimeStampType.Layer;
         bandTimes.Clear();
         if (readTimeStamps())
         {
            UseForTimeLine = true;
            propbag["TimeStampType"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<RasterTimeStampType>().GetRestrictedList(RasterTimeStampType.Layer, RasterTimeStampType.Band, RasterTimeStampType.Source));
            // Per-band time stamps don't work with the unique-value renderer, so the renderer
            // falls back to a colour ramp.
            if (timeStampType == RasterTimeStampType.Band && rendererType == RendererType.UniqueValue)
            {
               rendererType = RendererType.ColorRamp;
            }
         }
         else
         {
            propbag["TimeStampType"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<RasterTimeStampType>().GetRestrictedList(RasterTimeStampType.Layer, RasterTimeStampType.Band));
         }
      }

      /// <summary>
      /// read possible time stamps from timesSource-file or from band-dimensions
      /// </summary>
      bool readTimeStamps()
      {
         // The sources are tried in a fixed order: .times file, NetCDF time dimension, file-name
         // patterns and the imagery acquisition metadata. The first match sets the time fields and
         // returns true. Any exception outside the .times handling ends the search with false.
         try
         {
            // first read from ".times"-file:
            try
            {
                if (FilePath != null)
                {
                    var timesSource = PathEx.ChangeExtension(FilePath, ".times");
                    if (FS.FileExists(timesSource))
                    {
                        try
                        {
                            var times = new List<DateTime>();
                            using (var imageReaderFile = FS.OpenFile(timesSource))
                            {
                                using (var textReader = new StreamReader(imageReaderFile.Stream, null, true, -1, true))
                                {
                                    string dateString = textReader.ReadLine();
                                    while (dateString != null)
                                    {
                                        // Each line is parsed with invariant culture, read as UTC
                                        // unless it carries its own offset, and stored as UTC.
                                        times.Add(DateTime.Parse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUniversalTime());
                                        dateString = textReader.ReadLine();
                                    }

                                }
                            }

                            // Worked example: three lines for a three-band raster give one time
                            // per band. A single line stamps the whole layer. Any other count
                            // falls through to the next sources.
                            if (times.Count == BandCount)
                            {
                                timeStampType = RasterTimeStampType.Source;
                                for (int i = 0; i < BandCount; i++)
                                {
                                    bandTimes.Add(times[i], i);
                                }

                                return true;
                            }

                            if (times.Count == 1)
                            {
                                timeStampType = RasterTimeStampType.Source;
                                timeStamp = times[0];
                                return true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A bad times file is only logged as a warning; detection then goes on
                            // with the other sources.
                            GlobalLog.LogWarning(ex, "Problem reading times file for " + FilePath);
                        }
                    }
                }
            }
            catch
            {
            }

            // second try reading a netcdf file with band dimension = time:
            if (FilePath != null && FilePath.StartsWith("NETCDF:", StringComparison.InvariantCultureIgnoreCase))
            {
               var times = new List<DateTime>();

               string[] metaDataEntries = RasterLevels.GetFullRaster().GetMetaData(null);
               var isInHoursSinceOption = false;
               var origin = new DateTime(1900, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
               foreach (string metaDataEntry in metaDataEntries)
               {
                  if (metaDataEntry.Contains("units=hours since 1900-01-01 00:00:0.0")) isInHoursSinceOption = true;
                  int start = metaDataEntry.IndexOf("NETCDF_DIM_time_VALUES={");
                  if (start > -1)
                  {
                     // 24 is the length of the "NETCDF_DIM_time_VALUES={" prefix. The last
                     // character, the closing brace, is dropped next.
                     string timeValues = metaDataEntry.Substring(start + 24).Trim();
                     timeValues = timeValues.Substring(0, timeValues.Length-1);
                     var timeString = timeValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                     for (int i = 0; i < timeString.Length; i++)
                     {
                        // Values count hours from the UTC origin above. Worked example: "0,24,48"
                        // gives the origin plus 0, 24 and 48 hours.
                        var t2 = origin.AddHours(int.Parse(timeString[i]));
                        times.Add(t2);
                     }
                  }

                  // Checked after every metadata entry. The times are accepted once the
                  // hours-since unit has been seen and the collected count equals the band count.
                  if (isInHoursSinceOption && times.Count == BandCount)
                  {
                     timeStampType = RasterTimeStampType.Source;
                     for (int i = 0; i < BandCount; i++)
                     {
                        bandTimes.Add(times[i], i);
                     }

                     return true; 
                  }
               }
            }

                // Ten digits plus ".png" makes the 14-character file name checked here. The digits
                // are read as yyyyMMddHH, UTC.
                if (FilePath != null && FilePath.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase) && PathEx.GetFileName(FilePath).Length == 14 &&
                    PathEx.GetFileName(FilePath).StartsWith("20") && DateTime.TryParseExact(Path.GetFileNameWithoutExtension(FilePath), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dt))
                {
                    timeStamp = dt.ToUniversalTime();
                    timeStampType = RasterTimeStampType.Layer;
                    return true;
                }


                // The acquisition time is read from the IMAGERY metadata domain.
                string acqDateString = RasterLevels.GetMetaDataItem("ACQUISITIONDATETIME", "IMAGERY");
                if (!string.IsNullOrWhiteSpace(acqDateString) && DateTime.TryParse(acqDateString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime dt1))
                {
                    timeStamp = dt1.ToUniversalTime();
                    timeStampType = RasterTimeStampType.Layer;
                    return true;
                }


                // The first 15 characters of the name are read as yyyyMMdd_HHmmss.
                if (FilePath != null && FilePath.EndsWith("_visual.tif", StringComparison.InvariantCultureIgnoreCase) && PathEx.GetFileNameWithoutExtension(FilePath).Length > 15 &&
                    PathEx.GetFileName(FilePath).StartsWith("20") && DateTime.TryParseExact(Path.GetFileNameWithoutExtension(FilePath).Substring(0, 15), "yyyyMMdd_HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dt2))
                {
                    timeStamp = dt2.ToUniversalTime();
                    timeStampType = RasterTimeStampType.Layer;
                    return true;
                }

                if (FilePath != null && FilePath.EndsWith(".grib2", StringComparison.InvariantCultureIgnoreCase) &&
                    PathEx.GetFileName(FilePath).StartsWith("ICON_GDS_world_", StringComparison.InvariantCultureIgnoreCase))
                {
                    int idx = FilePath.LastIndexOf('_');
                    // After the last underscore there must be exactly 16 characters, ten digits
                    // followed by ".grib2". Those digits are the start time, and each band is one
                    // hour further on.
                    if (FilePath.Length - idx == 17 && DateTime.TryParseExact(FilePath.Substring(idx + 1, 10),
                        "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dt3))
                    {
                        timeStamp = dt3.ToUniversalTime();
                        timeStampType = RasterTimeStampType.Band;
                        BandTimesInterval = 1;
                        bandTimesIntervalUnit = QUARONEX.LibGo.Helpers.TimeIntervalUnit.Hour;
                        return true;
                    }
                }

                if (FilePath != null && FilePath.EndsWith("_N0Ronly.gif", StringComparison.InvariantCultureIgnoreCase) &&
                    PathEx.GetFileName(FilePath).StartsWith("Conus_", StringComparison.InvariantCultureIgnoreCase)
                    && DateTime.TryParseExact(Path.GetFileName(FilePath).Substring(6,13), "yyyyMMdd_HHmm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dt4))
                {
                    timeStamp = dt4.ToUniversalTime();
                    timeStampType = RasterTimeStampType.Layer;
                    return true;
                }
            }
         catch
         {
            // ignored
         }

         return false;
      }
      #endregion

      void readCenterCross()
        {
            try
            {
                if (Name.Contains("ViewShed_"))
                {
                    var name = Name;
                    // Names of non-temporary rasters carry a file extension, which is stripped
                    // before splitting.
                    if (!RasterLevels.IsTempRaster) name = Path.GetFileNameWithoutExtension(name);
                    var span = name.Split('_');
                    // Expects names like ViewShed_x_y. The second and third parts are parsed with
                    // invariant culture as the station's coordinates in the viewer's spatial
                    // reference. Any parse failure leaves CenterCross null.
                    var radioStation = new DVector2(double.Parse(span[1], CultureInfo.InvariantCulture), double.Parse(span[2], CultureInfo.InvariantCulture));
                    CenterCross = new ShapeElement(Name, new DPoint(radioStation, Main.SpatialReference), Main.ViewingSettings.SmallCrossSymbology);
                }
            }
            catch
            {
                CenterCross = null;
            }
        }
    }
}
