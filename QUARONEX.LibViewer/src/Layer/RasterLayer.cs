using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Drawing;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

// disable warning CA1416: This call site is reachable on all platforms. 'Image.FromFile(string)' is unsupported on: 'android', 'ios'
#pragma warning disable CA1416

namespace QUARONEX.LibViewer.Layer
{
    public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem, ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo, ILayerWithSubLayers
    {
        public const bool UseRasterAdviseRead = true;
        public const string HelpTopicZoomToSpecificLevel = "ZoomToSpecificLevel";

        private bool isIn3DExtent;
        private CachedRasterBitmaps cachedBitmaps;

        public bool AskSaveTempRaster;
    
        protected readonly KeyObject keyObject = new();
        protected readonly string dataSource; // must not be null in any case
        protected readonly bool isSecretFilePath;
        protected readonly bool editMode;
     
        public readonly QUARONEX.LibGo.Drawing.Vector.Symbology SelectionSymbology;
        public readonly QUARONEX.LibGo.Drawing.Vector.Symbology DiagramSymbology;

        protected SharedUsage<ManagedRasterLevels> _rasterLevelsUsage;
        protected double? suggestedProjectedNoDataValue;

        protected ICoordTransform fwTransform; // transformation from level 0 to projected levels
        protected ICoordTransform bwTransform; // transformation back from projected levels to level 0

        private ShapeElement CenterCross;

        GeoReferencingForm form_GeoReferencing;
        HistogramViewerForm form_HistogramViewer;
        ExportRasterForm form_ExportRaster;

        public readonly string[] OpenOptions; // must not be null in any case

        private ColorValue noDataColorValue;
        private ImageInterpolationMode interpolationMode;
        protected ResamplingTypes projectedResampleType;
        protected ResamplingTypes currentProjectedResampleType;
        private PyramidLevelBias pyramidLevelBias;
        private double pyramidLevelBiasValue = 1.99; // the factor of the default bias, High (the setter sets it on a change only)
        private int minUsedLevel;

        private const string NotUsedChannel = "-";

        protected bool SuspendSubNodesInsertedEvent;
        private WmsBitmapCache wmsBitmapCache;
        private ColorRampNode colorRampNode;
        private readonly AdjustedStatsHelper adjustedStatsHelper = new();

        /// <summary>
        /// This is the maximum number of unique values handled, 65535.
        /// </summary>
        private const int maxUniqueValCount = 65535;

        private bool wasCheckedBeforeTimetime;
        private bool timelineStatusIsSet;

        public bool RasterHasEdits;
        private const string chipUndoExtension = ".undo.rale";
        private const string listUndoExtension = ".undo";
        
        private bool ignoreProjectionChanges = false;
        
        private CustomTransformation customTransformation;
        private ISpatRef spatRefOverride;

        public readonly int[] BandMapping = new int[4];

        private int transparency;
        private RendererType rendererType;
        private StretchType stretchType;
        private double standardDeviationFactor;
        private double gamma = 1; // 1: no gamma correction (the colour ramp raises stretched values to the power 1/gamma)
        private StretchStatsType stretchStatsType;
        private readonly RasterTransferFunctionsAttribute tfAttr = new();
        private RasterTransferFunctions stretchFunctions;
        private string colorRamp;
        private bool uniqueValueColorsFromSource;
        private UniqueValueColors uniqueValueColors;
        private ClassBreakColors classBreakColors;
        private double backGroundValue;
        private double backGroundTolerance;
        private Color noDataColor;

        private bool useDynamicLevelOffset;
        private bool useAsDem;
        private bool useAsSurface;
        private bool useRpc;
        private const string RpcCategoryKey = "RPC";
        private LayerGuid rpcDem; // guid from layer or class:DemList.NoneDem
        private bool rpcDemIsGeoidal;

        protected bool isTopRpc;
        private float rpcTextureBias;
        private bool useTmsCaching;
        private bool useOfflineMode;

        private bool useForTimeLine;
        private RasterTimeStampType timeStampType;
        private DateTime timeStamp;
        private int bandTimesInterval;
        private TimeIntervalUnit bandTimesIntervalUnit;
        private bool useDiagramLine;

        /// <summary>
        /// Keys are whole days, so two band times on the same day would clash.
        /// </summary>
        private Dictionary<DateTime, int> bandTimes = new();//Band times are in one day resolution

        private SurfaceProps usedSurfaceProps;
        private SurfaceProps surfaceProps;
        private SurfaceDrawable cachedSurface;
        private Cached<DBoundingBox> cachedDemWBBox;

        public const string CopyrightPlaceholder = "[Copyright]";
        public const string CaptureDatePlaceholder = "[CaptureDate]";


        public override MapRefresh UsedDrawPhases
        {
            get { return MapRefresh.Selection | MapRefresh.Background; }
        }

        public override MapRefresh UsedDrawPhasesEx
        {
            get
            {
                MapRefresh uStage = UsedDrawPhases;
                // A raster used as a DEM also draws into the height buffer.
                if (useAsDem)
                    uStage |= MapRefresh.HeightBuffer;
                return uStage;
            }
        }

        /// <summary>when using RPC get the elevation of the satellite above the earth horizon/tangential-plane.</summary>
        public double ToSatElevation { get; private set; } = 1;

        /// <summary>when using RPC supporting a true north oriented heading, get the azimuth direction of the satellite.</summary>
        public double ToSatAzimuth { get; private set; }


        /// <summary>when using RPC get the approx direction to the satellite on-the-fly.</summary>
        public System.Numerics.Vector3 GetToSatDirection()
        {
            double azimuth = ToSatAzimuth;
            // An azimuth of 0 is taken as "no true-north heading available", so no meridian
            // convergence is applied.
            if (ToSatAzimuth != 0)
            {
                // remove true north conversion from ToSatAzimuth
                // because we need an azimuth relative to grid north for conversion to grid coordinates
                if (!RpcExtent.isEmpty)
                {
                    try
                    {
                        // Adding the meridian convergence at the footprint center turns the
                        // true-north azimuth into a grid-north azimuth for the map reference
                        // system. If this fails, a warning is logged and the uncorrected azimuth
                        // is used.
                        azimuth += SpatRefHelpers.GetMeridianConvergence(new DPoint(RpcExtent.Center, Main.SpatialReference));
                    }
                    catch (Exception e)
                    {
                        GlobalLog.LogWarning(e);
                    }
                }
            }
            // The result is a unit vector, length 1, built from the elevation and the grid
            // azimuth.
            DVector3 result = GeometryHelpers.AnglesToVector2(1, ToSatElevation, azimuth);
            return result.ToVector();
        }


        public Extent RpcExtent { get; private set; } = Extent.Empty;

        public override bool CanDraw3D
        {
            get { return useAsDem || useAsSurface; }
        }

        public override bool IsIn3DExtent
        {
            get { return isIn3DExtent; }
        }


        public override void View3DStarted(View3DSession session)
        {
            // Resources from an earlier 3D session are released before the extent is worked out
            // again.
            disposeResources();

            Extent projectedExtent = Extent.Empty;

            if (ProjectedLevels != null)
            {
                // For an RPC raster, the projected levels do not describe the real footprint, so
                // the RPC extent is projected into the session globe instead. If that fails, the
                // extent stays empty.
                if (RasterLevels.FullRasterInfo.RpcParameters != null)
                {
                    try
                    {
                        projectedExtent = GeometryHelpers.ProjectExtent(RpcExtent, Main.FromWgs84Transform); // get extent of RPC footprint to SessionGlobe
                    }
                    catch (Exception e)
                    {
                        GlobalLog.LogWarning(e);
                    }
                }
                else
                {
                    projectedExtent = ProjectedLevels.FullRasterInfo.Extent;  // this is in SessionGlobe coordinate system
                }
            }

            // When the session does not clip to the loaded world extent, the layer always counts
            // as in the 3D extent. Otherwise it counts only if its extent overlaps the loaded
            // extent, so an empty extent counts as outside.
            isIn3DExtent = !session.Transform.ClipWithLoadedWorldExtent ||
                !Extent.Intersect(projectedExtent, session.Transform.LoadedWorldExtent).isEmpty;
        }


        /// <summary>
        /// Removes the regions from the layer cahe and sets the CacheRemovedEvent
        /// </summary>
        public void RemoveLayerCache()
        {
            // The old cache is unloaded before a new one replaces it, so its regions are released
            // from the cache manager before the removed event fires.
            cachedBitmaps.UnloadLayerCache();
            cachedBitmaps = new CachedRasterBitmaps(this, Main.LayerCacheManager);
            LayerCacheRemovedEvent?.Invoke(this);
        }

        public override decimal SortIndex { get { return new decimal(100); } }

        public SharedUsageOffer<ManagedRasterLevels> GetRasterLevelsUsageOffer()
        {
            // The levels are loaded lazily on first access. The offer is null when loading leaves
            // no levels.
            if (_rasterLevels == null)// is not projected by default
                LoadRasterLevels();

            return _rasterLevelsUsage?.OfferShare();
        }

        protected ManagedRasterLevels _rasterLevels { get { return _rasterLevelsUsage?.Resource; } }

        public RasterInformation RasterInfo
        {
            get
            {
                if (_rasterLevels == null)// is not projected by default
                    LoadRasterLevels();

                // This stays null if loading produced no levels.
                return _rasterLevelsUsage?.Resource.FullRasterInfo;
            }
        }
        public SharedUsage<ManagedRasterLevels> GetSharedUsage()
        {
            if (_rasterLevels == null) // is not projected by default
                LoadRasterLevels();

            // Each call takes a new share of the levels, and the caller owns that share.
            return _rasterLevelsUsage?.OfferShare()?.Take();
        }

        /// <summary>Gets the shared usage interface for the projected raster (can be the same as the RasterLevelsUsage).</summary>
        protected SharedUsage<ManagedRasterLevels> _projectedLevelsUsage { get; set; }
        protected ManagedRasterLevels _projectedLevels { get { return _projectedLevelsUsage?.Resource; } }
        public SharedUsageOffer<ManagedRasterLevels> GetProjectedLevelsUsageOffer()
        {
            if (_rasterLevels == null) // is not projected by default
                LoadRasterLevels();

            return _projectedLevelsUsage?.OfferShare();
        }

        public override string DataSource
        {
            get { return dataSource; }
        }

        /// <summary>
        /// This is true only when the projected levels are a separate object from the source
        /// levels. When no reprojection is needed, both refer to the same instance.
        /// </summary>
        public bool IsReprojected { get { return ProjectedLevels != null && ProjectedLevels != RasterLevels; } }

        public ICoordTransform BwTransform
        {
            get
            {
                if (_rasterLevels == null) // is not projected by default
                    LoadRasterLevels();
                return bwTransform;
            }
        }
        public ICoordTransform FwTransform
        {
            get
            {
                if (_rasterLevels == null) // is not projected by default
                    LoadRasterLevels();
                return fwTransform;
            }
        }
        public virtual bool AllowCustomTransform { get { return true; } }

        /// <summary>
        /// Temporary rasters and rasters open for editing are never reloaded from their source.
        /// </summary>
        public virtual bool AllowReloadData { get { return !RasterLevels.IsTempRaster && !RasterLevels.RasterReaderWriter.EditMode; } }


        public ManagedRasterLevels RasterLevels
        {
            get
            {
                if (_rasterLevels == null) // is not projected by default
                    LoadRasterLevels();
                return _rasterLevels;
            }
        }

        public ManagedRasterLevels ProjectedLevels
        {
            get
            {
                if (_rasterLevels == null) // is not projected by default
                    LoadRasterLevels();
                return _projectedLevels;
            }
        }

        /// <summary>
        /// The base class loads nothing, so the lazy-loading properties above return null unless a
        /// derived class sets the usages.
        /// </summary>
        protected virtual void LoadRasterLevels()
        {
            // default = "do nothing"
        }

        /// <summary>the extent based on origninal pixel center coordinates; will extend to the outer border for non-point referenced raster</summary>
        public Extent OrigExtent
        {
            get
            {
                return RasterLevels.FullRasterInfo.GetExtentPolygon().Extent; //the pixels in the raster should not be shifted, they are always the same after reading the raster again.             
            }
        }

        public override ISpatRef SpatialReference
        {
            get
            {
                return RasterLevels.FullRasterInfo.SpatRef;
            }
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // The extent is reported only when projected levels exist and the layer is checked.
            // Passing null for the node states skips the check.
            if (ProjectedLevels != null && (nodeStates == null || nodeStates.IsChecked(this)))
                return ProjectedLevels.FullRasterInfo.Extent;
            else
                return Extent.Empty;
        }

        public ColorValue NoDataColorValue
        {
            get { return noDataColorValue; }
        }

        public double PyramidLevelBiasValue
        {
            get { return pyramidLevelBiasValue; }
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            XmlNode node;

            // Only a pack-and-go export whose pack type resolves to RasterLayer writes packed
            // data. Every other export writes the source reference.
            if (exportSettings is PackAndGoSettings packAndGoSettings && GetPackAndGoType(packAndGoSettings) == typeof(RasterLayer))
            {
                node = PackLayerToXml(packAndGoSettings, XmlDoc, ID);
            }
            else
            {
                node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

                if (node != null)
                {
                    // A secret source path is stored only in encrypted form, under a different
                    // attribute name from a plain file path.
                    if (isSecretFilePath)
                    {
                        XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "EncryptedConnection", ConnectionEncryption.EncryptString(exportSettings.GetRelativePath(DataSource, true)));
                    }
                    else
                    {
                        XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "File", exportSettings.GetRelativePath(DataSource, true));
                    }

                    if (editMode)
                        XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "EditMode", true);

                    if (OpenOptions != null)
                    {
                        // Open options are joined with '|' and blank entries are dropped. The
                        // attribute is left out entirely when nothing remains.
                        string oo = string.Join("|", OpenOptions.Where(s => !String.IsNullOrWhiteSpace(s)));
                        if (!String.IsNullOrWhiteSpace(oo))
                            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "OpenOptions", oo);
                    }
                }
            }
            return node;
        }

        public override bool IsInPackExtent(PackAndGoLayerSettings packAndGoLayerSettings)
        {
            // With no pack extent set, every layer counts as inside.
            if (!packAndGoLayerSettings.Extent.HasValue)
                return true;
            Extent extent;
            // A raster with RPC parameters has no usable map extent of its own. Its footprint is
            // projected into the map's reference system, with the RPC DEM, before it is tested
            // against the pack extent.
            if (RasterInfo.RpcParameters != null)
            {
                extent = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(
                    RasterInfo, null, Main.SpatialReference, true, GetRpcDem(), false, RpcDemIsGeoidal, true,
                    out ICoordTransform fwTransform, out ICoordTransform bwTransform, out ProjectionQuality _)
                    .Extent;
            }
            else
            {
                extent = GetMapExtent();
            }
            return packAndGoLayerSettings.Extent.Value.Intersects(extent);
        }


        /// <summary>
        /// The part of the raster to pack: its extent cut to the pack extent (the whole extent
        /// without one); empty when nothing lies inside. A raster with RPC parameters that is not
        /// ortho-rectified for the pack keeps its sensor geometry: its RPC parameters are handed
        /// out and the extent is in the raster's own coordinates (the pack extent taken there
        /// through BwTransform). Otherwise the extent is in map coordinates of the projected
        /// levels and rpcParameters is null. unchanged is true when the stored raster stands for
        /// the result as it is: not reprojected for the pack and wholly inside the pack extent.
        /// </summary>
        private Extent GetPackExtent(Extent? packExtent, bool orthoRectify, out RpcParameters rpcParameters, out bool unchanged)
        {
            bool keepSensorGeometry = RasterInfo.RpcParameters != null && !(UseRpc && orthoRectify);
            rpcParameters = keepSensorGeometry ? RasterInfo.RpcParameters : null;

            Extent fullExtent = keepSensorGeometry ? RasterInfo.Extent : ProjectedLevels.FullRasterInfo.Extent;
            Extent extent = fullExtent;
            if (packExtent.HasValue)
            {
                Extent cut = packExtent.Value;
                if (keepSensorGeometry && BwTransform != null)
                    cut = cut.ProjectExtent(BwTransform);
                extent = Extent.Intersect(fullExtent, cut);
            }

            unchanged = !extent.isEmpty && (!packExtent.HasValue || extent.Contains(fullExtent)) && (keepSensorGeometry || !IsReprojected);
            return extent;
        }

        public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
        {
            // When only the connection settings are packed, no raster data is copied, so the size
            // is zero.
            if (packAndGoLayerSettings.ConnectionInfoOnly)
                return 0;

            Extent extent = GetPackExtent(packAndGoLayerSettings.Extent, packAndGoLayerSettings.OrthoRectify, out RpcParameters rpcParameters, out bool isInExtent);
            // Zero is returned when nothing of the raster falls inside the pack extent.
            if (extent.isEmpty)
                return 0;

            IndexExtent indExt;
            // A sensor-model raster packed without ortho-rectification keeps its original
            // geometry, so the extent is clamped against the unprojected raster and not against a
            // projected level.
            if (rpcParameters != null && !packAndGoLayerSettings.OrthoRectify)
            {
                indExt = RasterInfo.getRelevantPixelRange(extent);
            }
            else
            {
                // Pick the pyramid level nearest the requested maximum resolution, with 1.7 as the
                // tolerance factor, so the estimate follows the pixel count that will actually be
                // written for that level.
                int level = ProjectedLevels.GetSuggestedLevel(packAndGoLayerSettings.MaxResolution, 1.7);
                indExt = ProjectedLevels.GetLevelRaster(level).getRelevantPixelRange(extent);
            }
            int bpp;
            // A rendered output is stored as 4 bytes per pixel whatever the source type. Without
            // the renderer, the source's own bytes per pixel are kept.
            if (packAndGoLayerSettings.ApplyRenderer)
                bpp = 4;
            else
                bpp = RasterInfo.BytesPerPixel;

            // The factor 1.34 makes room for pyramid overviews: each lower level holds a quarter
            // of the pixels above it, so 1 + 1/4 + 1/16 + ... comes to about 1.33. For example,
            // 1,000,000 pixels at 4 bytes gives about 5,360,000 bytes on top of the base size.
            return base.GetPackSize(packAndGoLayerSettings, packedFiles) + (long)(indExt.TotalNumber * 1.34 * bpp);
        }

        public override PackCapabilities PackCapabilities => 
            PackCapabilities.GetDefaultPackCapabilities(this, true);
    }
}

#pragma warning restore CA1416
