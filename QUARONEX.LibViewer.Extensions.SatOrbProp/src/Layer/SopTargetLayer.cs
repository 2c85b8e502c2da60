/*
 * Keeps one target point on the map and computes, on demand, the satellite passes over it from
 * orbital element data for a chosen set of satellites under many filters. Property setters and DEM
 * or settings events call Invalidate, which records flags on a SopTargetLayerChanges batch handed
 * to the change suspender; ProcessChanges later drops the cached passes and rebuilds the
 * sublayers, sky map, attribute tables and maps. GetPaths rebuilds the cache when it is null, and
 * drawing, hit testing, tables, sky plot, DOP diagram, export and timeline code all read from it.
 * Terrain horizon angles from a parallel viewshed over the DEM mosaic feed both the pass filters
 * and the station visibility polygons, and in 3D the target is drawn as a shared point symbol with
 * an optional label.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using static QUARONEX.LibGo.CoordinateSystems.EcefTransformation;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Forms;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.UITypeEditors;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.View3D.Mathematics;
using Microsoft.Extensions.Logging;
using Silk.NET.Maths;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using TypeConverter = System.ComponentModel.TypeConverter;
using Color = System.Drawing.Color;
using BoundingBox = Vortice.Mathematics.BoundingBox;
using Ray = Vortice.Mathematics.Ray;
using VectorConversion = QUARONEX.LibGo.Helpers.VectorConversion;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Diagnostics;
using Vortice.Mathematics;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Layer
{
  public partial class SopTargetLayer : GraphicsElementLayer, IWaitingForSymbologyChange, ILayerWithSubLayers
  {
    /// <summary>
    /// The batch currently being collected while change events are suspended. StartCollecting of a
    /// batch stores it here and its StopCollecting clears it, so while it is set every flag raised
    /// by a setter lands on the same object.
    /// </summary>
    private SopTargetLayer.SopTargetLayerChanges _currentChanges;

    /// <summary>
    /// Returns the batch under collection so that several changes during one suspension merge their
    /// flags. Otherwise it returns a fresh batch that is not stored here; only StartCollecting
    /// stores a batch, so a fresh one is simply passed to HandleChanges.
    /// </summary>
    private SopTargetLayer.SopTargetLayerChanges getOrCreateChanges()
    {
      SopTargetLayer.SopTargetLayerChanges currentChanges = this._currentChanges;
      return currentChanges != null ? currentChanges : new SopTargetLayer.SopTargetLayerChanges(this);
    }

    /// <summary>
    /// Set whenever the passes are rebuilt. The first draw exception after that is logged and
    /// clears the flag; later exceptions go to OnDrawException instead, so one broken state is
    /// reported once.
    /// </summary>
    private bool showRenderException;
    /// <summary>
    /// Cached passes per satellite, including inactive satellites; null means stale. ProcessChanges
    /// nulls it and GetPaths rebuilds it, filtering inactive satellites only in its return value.
    /// </summary>
    private Dictionary<SopLayerSatelliteInformation, List<SopLayerPath>> paths;
    /// <summary>
    /// Selection shown by the swath table and highlighted by DrawSelections. GetPaths replaces it
    /// with an empty selection on every rebuild, so it never holds points of discarded passes.
    /// </summary>
    private Selection<SopLayerPoint> selectedPaths;
    private Selection<SopLayerPoint> selectedPoints;
    private DockableSopLayerAttributeTableForm pointTableForm;
    private DockableSopLayerAttributeTableForm swathTableForm;
    /// <summary>
    /// Null while no timeline is applied. ApplyTimeLineStatus sets it to a predicate on each
    /// point's rounded time; the lambdas read the two fields below when they run, not when they are
    /// created.
    /// </summary>
    private Func<SopLayerPoint, bool> timelineFilter;
    private DateTime timeLineTimeStamp;
    /// <summary>
    /// True keeps everything up to the timeline stamp, false keeps only points at exactly that
    /// stamp.
    /// </summary>
    private bool incremental;
    /// <summary>
    /// Terrain height under the target, used only when RelativeHeights is on; cleared together with
    /// the horizon angles when the target position changes.
    /// </summary>
    private Cached<double> cachedDemHeight;
    private double height;
    private bool relativeHeights;
    protected SopLayerSatelliteInformation[] satellites;
    // The filters start fully open: the next days ahead, every heading, azimuth, elevation above
    // the horizon, sun position and cloud cover.
    private SopTargetLayer.SopTimeRange timeRange = SopTargetLayer.SopTimeRange.DaysAhead;
    /// <summary>
    /// Satellites hidden by the user without recomputing anything. GetPaths leaves them in its
    /// cache and removes them only from the dictionary it returns, so toggling a satellite back on
    /// costs no propagation.
    /// </summary>
    private readonly UniqueList<SopLayerSatelliteInformation> inactiveSatellites = new UniqueList<SopLayerSatelliteInformation>();
    private double daysAhead = 1.0;
    /// <summary>
    /// Used only when TimeRange is Fixed; the defaults span UTC midnight of the current day to the
    /// next UTC midnight.
    /// </summary>
    private DateTime startDate = DateTime.UtcNow.Date;
    private DateTime endDate = DateTime.UtcNow.Date.AddDays(1.0);
    private double minHeading;
    private double maxHeading = 360.0;
    private double minAzimuth;
    private double maxAzimuth = 360.0;
    private double minElevationTarToSat;
    private double maxElevationTarToSat = 90.0;
    private double minGsd;
    /// <summary>
    /// The same upper bound GetPaths hands to satellites that are neither LEO nor earth resources,
    /// so by default the GSD range is effectively open for every satellite.
    /// </summary>
    private double maxGsd = 99999.0;
    private double minSunAzimuth;
    private double maxSunAzimuth = 360.0;
    private double minSunElevation = -90.0;
    private double maxSunElevation = 90.0;
    /// <summary>
    /// Time-of-day window passed to the filter settings; both setters reject any value of 24 hours
    /// or more, so each stays within one day.
    /// </summary>
    private TimeSpan startTime;
    private TimeSpan endTime;
    private bool maxOffNadir;
    private int maxCloudCover = 100;
    private bool filterObstructed;
    private bool filterInShadow;
    private bool computeViewshedAndShadows;
    /// <summary>
    /// Propagation step in seconds; the setter only accepts values in (0, 100]. Default 10 s gives
    /// 360 samples per hour of simulated time.
    /// </summary>
    private double timeStep = 10.0;
    private double minPathSeconds = 30.0;
    /// <summary>
    /// Zero until set; the setter only stores positive values. It is handed unchanged to
    /// GeneratePaths for every pass.
    /// </summary>
    private double swathLength;
    private bool manualSwathDirection;
    private double swathDirection;
    private bool showPotentialSwathLeftRight;
    private bool showCoverageArea;
    private float labelPriority3D;
    private bool hideLabelWithSymbol;

    // 3D Symbol
    private SingleLabelCache labelCache;
    /// <summary>
    /// Shared 3D resource for the point symbol, created lazily by render or Intersect, replaced by
    /// PropValueEdited and released by disposeResources. The label cache above it follows the same
    /// life cycle and is rebuilt lazily after disposal.
    /// </summary>
    protected SharedUsage<MultiPointSymbol3DResource> pointSymbolResource;

    // Rest
    private double[] minElevationAngles;
    /// <summary>
    /// Viewshed quality the cached horizon angles were computed with. OnSettingsChanged compares it
    /// with the current setting and invalidates only when they differ; it stays null until the
    /// angles are first computed.
    /// </summary>
    private ViewshedQuality? usedViewshedQuality;
    /// <summary>
    /// Satellite group layer of the open sky-plot window, null while that window is closed;
    /// ProcessChanges refills it when passes or the timeline change.
    /// </summary>
    public GraphicsGroupLayer skyMap;
    public PolygonLayer skyMapMinElevsLayer;
    /// <summary>
    /// Cached DOP series built from the current passes; ProcessChanges nulls it and closes the DOP
    /// window whenever passes change.
    /// </summary>
    private List<DopValue> dops;
    private DiagramViewerManager dopDiagramViewerManager;

    /// <summary>
    /// Raises only the table flag, so ProcessChanges reloads the table forms without recomputing
    /// passes or refreshing maps.
    /// </summary>
    public void RequestAttributeTablesReload()
    {
      SopTargetLayer.SopTargetLayerChanges currentChanges = this.getOrCreateChanges();
      currentChanges.UpdateAttributeTables = true;
      Main.ChangeEventSuspender.HandleChanges(currentChanges);
    }

    private void ProcessChanges(SopTargetLayer.SopTargetLayerChanges changes)
    {
      // Each flag marks one piece of work: refresh the maps, reload the attribute tables, rebuild
      // the satellite sublayers, refill the sky map.
      bool refreshMaps = false;
      bool updateTables = false;
      bool recreateSubLayers = false;
      bool refillSkyMap = false;
      // A pass change discards everything derived from the old passes: the cache, both selections
      // and the DOP series. The DOP window is closed because its curves belong to the discarded
      // passes.
      if (changes.PathsChanged)
      {
        this.paths = null;
        this.selectedPaths = null;
        this.selectedPoints = null;
        this.showRenderException = true;
        this.dops = null;
        this.dopDiagramViewerManager?.Form.Close();
        // Invalidate sets this flag only together with PathsChanged, so terrain-derived caches are
        // dropped only on a full recompute after the target moved or the DEM changed.
        if (changes.TargetPositionChanged)
        {
          this.minElevationAngles = null;
          this.cachedDemHeight = null;
        }
        if (changes.SatellitesChanged)
        {
          recreateSubLayers = true;
          // Prunes the inactive list to the current satellites so that a satellite removed and
          // later added again comes back active. ToList materialises the matches first because
          // removing from the list while enumerating it would break the enumeration.
          this.inactiveSatellites.Where<SopLayerSatelliteInformation>(p => !((IEnumerable<SopLayerSatelliteInformation>) this.satellites).Contains<SopLayerSatelliteInformation>(p)).ToList<SopLayerSatelliteInformation>().ForEach(p => this.inactiveSatellites.Remove(p));
        }
        updateTables = true;
        refreshMaps = true;
        refillSkyMap = true;
      }
      if (changes.ActiveSatellitesChanged)
      {
        updateTables = true;
        refreshMaps = true;
      }
      if (changes.TimelineFilterChanged)
      {
        updateTables = true;
        refreshMaps = true;
        refillSkyMap = true;
      }
      if (changes.UpdateAttributeTables)
        updateTables = true;
      // The order matters: sublayers are rebuilt first, then the sky map is refilled and the
      // tables reloaded; the latter two call GetPaths, which recomputes the passes here because
      // the cache was nulled above.
      if (recreateSubLayers)
        this.ReCreateSubLayers();
      if (this.skyMap != null && refillSkyMap)
        this.FillSkyMap(this.skyMap, this.GetTimelineFilteredPoints(), changes.PathsChanged);
      if (updateTables)
        this.UpdateAttributeTableForms();
      // Only the map refresh depends on refreshMaps. The earlier steps have already run by this point.
      if (!refreshMaps)
        return;
      // The refresh asks for this layer's draw phases so both background and selection are
      // redrawn.
      this.Main.RefreshMapsIfNeeded(this, MapRefresh.Nothing | this.UsedDrawPhasesEx);
    }

    /// <summary>
    /// Every call marks the passes stale; the optional flags also drop the horizon angles and DEM
    /// height, or rebuild the satellite sublayers. For example the Satellites setter calls it with
    /// satellitesChanges true and OnGeometryChanged with positionChanged true.
    /// </summary>
    private void Invalidate(bool positionChanged = false, bool satellitesChanges = false)
    {
      SopTargetLayer.SopTargetLayerChanges currentChanges = this.getOrCreateChanges();
      currentChanges.PathsChanged = true;
      if (positionChanged)
        currentChanges.TargetPositionChanged = true;
      if (satellitesChanges)
        currentChanges.SatellitesChanged = true;
      this.Main.ChangeEventSuspender.HandleChanges(currentChanges);
    }

    public SopTargetLayer(
      MapViewerManager main,
      string name,
      DPoint targetPoint,
      SopLayerSatelliteInformation[] satellites = null)
      : base(main, name, targetPoint, true)
    {
      // The same random color is given to the 2D point symbol and the 3D sphere, so the target
      // looks alike in both views.
      Color randomColor = ColorHelpers.getRandomColor();
      this.symbology = Symbology.GetDefaultPointSymbology(null, randomColor, 9f);
      this.symbology.PointSymbol3D = MultiPointSymbol3D.Create(null, null, 30, 30, null, 2f, new SimplePointSymbol3D[1]
      {
        SimplePointSymbol3D.Create(new Vector3(0.0f, 0.0f, -1f), new Vector3(1f, 1f, -1f), Vector3.Zero, SizeUnit.Pixel, 1f, 10f, 20f, 0.0f, 0.0f, true, false, PointType.Sphere, randomColor, 0.35f, 0.0f)
      });
      // The Height setter goes through OnGeometryChanged and the Satellites setter through
      // Invalidate, so the first change batch carries both position and satellite flags. A null
      // satellites argument becomes an empty array, so loops and Length never see null.
      this.Height = targetPoint.Z;
      this.Satellites = satellites ?? Array.Empty<SopLayerSatelliteInformation>();
      this.UpdateLayerIcon();
    }

    public override bool UseSymbology3D => this.Main.Is3dViewerOpen;

    public override bool CanDraw3D => true;

    /// <summary>
    /// While changes are suspended, a pending batch would discard any result, so nothing is
    /// computed here: an existing cache is returned as is and a missing one yields an empty
    /// dictionary.
    /// </summary>
    public Dictionary<SopLayerSatelliteInformation, List<SopLayerPath>> GetPaths()
    {
      if (this._currentChanges != null)
      {
        GlobalLog.LogWarning(LoggingStackTrace.Create(), "GetPaths is accessed while changes are suspended!");
        if (this.paths == null)
          return new Dictionary<SopLayerSatelliteInformation, List<SopLayerPath>>();
      }
      if (this.paths == null)
      {
        // The computation runs under a cancellable progress; a cancellation exception propagates
        // out of GetPaths to the caller.
        using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibViewerExtSatOrbPropStrings.Generating_Orbits, (CancellationValue) true, null, null, LogLevel.Trace, null))
        {
          // The target is converted to WGS84 only when the map has a transform; without one its
          // map coordinates are taken as WGS84 already.
          DVector3 dvector3 = this.Point3D;
          if (this.Main.ToWgs84Transform != null)
            dvector3 = this.Main.ToWgs84Transform.Transform3D(dvector3);
          ObserverPosition observerPosition = new ObserverPosition(dvector3);
          Dictionary<SopLayerSatelliteInformation, List<SopLayerPath>> dictionary = new Dictionary<SopLayerSatelliteInformation, List<SopLayerPath>>();
          // The condition is true when ComputeViewshedAndShadows, FilterObstructed or
          // FilterInShadow is on; only then are the horizon angles computed, otherwise
          // GeneratePaths receives null.
          double[] minElevationAngles = (this.ComputeViewshedAndShadows || this.FilterObstructed ? 1 : (this.FilterInShadow ? 1 : 0)) != 0 ? this.GetMinElevationAngles() : null;
          foreach (SopLayerSatelliteInformation satelliteInformation in this.satellites)
          {
            // A failure for one satellite is logged and shown for ten seconds, and that satellite
            // gets no entry in the dictionary; the other satellites are still computed.
            try
            {
              List<SopLayerPath> sopLayerPathList = new List<SopLayerPath>();
              // One satellite entry can yield several orbital element sets, each with its own
              // satellite name, and each set can yield several passes.
              foreach (TleEntry tleEntry in SatOrbPropExtensionLoader.TleCache.GeTleData(satelliteInformation))
              {
                FilterSettings fs = null;
                // LEO and earth-resources satellites get the GSD range and the off-nadir option;
                // all others get a 0 to 99999 GSD range and off-nadir off. In both branches
                // FilterObstructed raises a negative minimum target elevation to 0 (for example
                // -10 becomes 0), and FilterInShadow does the same for the minimum sun elevation.
                if (satelliteInformation.Type == SatelliteInformation.SatelliteType.LEO || satelliteInformation.Type == SatelliteInformation.SatelliteType.EarthResources)
                    fs = new FilterSettings(this.MinHeading, this.MaxHeading, this.MinAzimuth_TarToSat, this.MaxAzimuth_TarToSat, this.FilterObstructed ? Math.Max(0.0, this.MinElevation_TarToSat) : this.MinElevation_TarToSat, this.MaxElevation_TarToSat, this.FilterObstructed, this.MinGsd, this.MaxGsd, this.MinSunAzimuth, this.MaxSunAzimuth, this.FilterInShadow ? Math.Max(0.0, this.MinSunElevation) : this.MinSunElevation, this.MaxSunElevation, this.FilterInShadow, this.StartTimeUtc, this.EndTimeUtc, this.MaxOffNadir);
                else
                    fs = new FilterSettings(this.MinHeading, this.MaxHeading, this.MinAzimuth_TarToSat, this.MaxAzimuth_TarToSat, this.FilterObstructed ? Math.Max(0.0, this.MinElevation_TarToSat) : this.MinElevation_TarToSat, this.MaxElevation_TarToSat, this.FilterObstructed, 0.0, 99999.0, this.MinSunAzimuth, this.MaxSunAzimuth, this.FilterInShadow ? Math.Max(0.0, this.MinSunElevation) : this.MinSunElevation, this.MaxSunElevation, this.FilterInShadow, this.StartTimeUtc, this.EndTimeUtc, false);

                TimeJulian timeJulian1;
                TimeJulian timeJulian2;
                // DaysAhead starts at midnight of DateTime.Today and ends daysAhead plus one days
                // later, so the default of 1 spans two full days, for example today 00:00 to the
                // day after tomorrow 00:00. Fixed uses the two UTC dates as stored.
                if (this.TimeRange == SopTargetLayer.SopTimeRange.DaysAhead)
                {
                  timeJulian1 = TimeJulian.FromJulianSecond(TimeJulian.FromDateTime(DateTime.Today).GetJulianDateInSecond());
                  timeJulian2 = new TimeJulian(timeJulian1.JulianDays + this.daysAhead + 1.0);
                }
                else
                {
                  timeJulian1 = TimeJulian.FromDateTime(this.StartDateUtc);
                  timeJulian2 = TimeJulian.FromDateTime(this.EndDateUtc);
                }

                var e_ = processInfo;
                var prop = tleEntry.GetPropagator();
                var si = satelliteInformation;
                var sp = new SimulationParameters(timeJulian1, timeJulian2, this.TimeStepSeconds);
                var op = observerPosition;
                var fs_ = fs;
                var sl = this.swathLength;
                // Null while ManualSwathDirection is off; otherwise the chosen direction, which
                // its setter keeps within 0 to 360.
                double? sd = this.ManualSwathDirection ? this.SwathDirection : new double?();
                foreach (SopPath sopPath in SatelliteOrbitPropagation.GeneratePaths(e_, prop, si, sp, op, fs_, sl, sd, this.MinPathSeconds, minElevationAngles))
                {
                    // Cloud cover at the target for the time of the pass's closest point. Without
                    // a weather service, or with a null answer, the value is -9999, which passes
                    // any MaxCloudCover of -9999 or more; the cast truncates, so 42.7 becomes 42.
                    int cloud = (int)(SatOrbPropExtensionLoader.WeatherService?.GetWeather(processInfo, dvector3.getVec2(), sopPath.ClosestPoint.Time) ?? -9999.0);
                    // Passes are kept when the cloud value is at most MaxCloudCover, so the
                    // default 100 keeps every value from 0 to 100.
                    if (cloud <= this.MaxCloudCover)
                        sopLayerPathList.Add(new SopLayerPath(sopPath, satelliteInformation, tleEntry.SatelliteName, this.Main.FromWgs84Transform, cloud));
                }
              }
              dictionary.Add(satelliteInformation, sopLayerPathList);
            }
            catch (Exception ex)
            {
              string message = string.Format(ResLibViewerExtSatOrbPropStrings.SopTargetLayer_GetPaths_Could_not_propagate_orbits_for__0____1_, satelliteInformation.Name, ex.Message);
              GlobalLog.LogWarning(ex, message);
              this.Main.ShowMessage(message, 10000);
            }
          }
          // The new cache replaces the old one only after every satellite was tried, and both
          // selections start empty because old entries referred to discarded points.
          this.paths = dictionary;
          this.selectedPaths = new Selection<SopLayerPoint>();
          this.selectedPoints = new Selection<SopLayerPoint>();
        }
      }
      // With no inactive satellites the cache itself is returned, so callers must not modify it;
      // otherwise a new dictionary without the inactive satellites is built on each call.
      return this.inactiveSatellites.Count == 0 ? this.paths : this.paths.Where<KeyValuePair<SopLayerSatelliteInformation, List<SopLayerPath>>>(p => !this.inactiveSatellites.Contains(p.Key)).ToDictionary<KeyValuePair<SopLayerSatelliteInformation, List<SopLayerPath>>, SopLayerSatelliteInformation, List<SopLayerPath>>(p => p.Key, p => p.Value);
    }

    public void UpdateAttributeTableForms()
    {
      this.UpdatePointsAttributeTableForm();
      this.UpdateSwathsAttributeTableForm();
    }

    /// <summary>
    /// Nothing happens while no point table is open. The point sequence is lazy: GetPaths runs
    /// here, but enumeration happens in LoadItems, which is posted to the control's thread when
    /// called from another thread.
    /// </summary>
    public void UpdatePointsAttributeTableForm()
    {
      SopLayerAttributeTableForm userControl = this.pointTableForm?.UserControl;
      if (userControl == null)
        return;
      IEnumerable<SopLayerPoint> points = this.GetTimelineFilteredPoints();
      if (userControl.InvokeRequired)
        userControl.BeginInvoke(() => userControl.LoadItems(points, this.selectedPoints));
      else
        userControl.LoadItems(points, this.selectedPoints);
    }

    public void UpdateSwathsAttributeTableForm()
    {
      SopLayerAttributeTableForm userControl = this.swathTableForm?.UserControl;
      if (userControl == null)
        return;
      // Unless potential swaths are shown, only passes that have a swath polygon are listed.
      IEnumerable<SopLayerPath> paths = this.GetTimelineFilteredPaths();
      if (!this.showPotentialSwathLeftRight)
          paths = paths.Where(p => p.SwathPolygon != null);
      if (userControl.InvokeRequired)
        userControl.BeginInvoke(() => userControl.LoadItems(paths, this.selectedPaths));
      else
        userControl.LoadItems(paths, this.selectedPaths);
    }

    /// <summary>
    /// Builds the property grid from the symbology plus the layer's PropGrid and FilterPropGrid
    /// properties. The filter properties are shown only when the AddData extension is enabled, and
    /// Satellites gets a selection editor fed with the configured satellite properties.
    /// </summary>
    protected override PropBag createPropBag()
    {
      PropBag propBag = SymbologyPropertyBagHelpers.CreateSymbologyPropertyBag(this, this.symbology, this.SymbPropType, this.Main.SymbolLists);
      propBag.addProperties(this, "Symbology", new PropGridAttribute());
      propBag.addProperties(this, "Symbology", new SopTargetLayer.FilterPropGridAttribute());
      foreach (PropBag.APropSpec filterSpec in propBag.PropSpecs.Values.Where(s => s.ContainsAttribute(typeof(SopTargetLayer.FilterPropGridAttribute))))
        filterSpec.Browsable = this.Main.AppConfig.IsExtensionEnabled("AddData");
      propBag.Localize(BaseLayer.LocalizedLayerProperties);
      SelectSatelliteTypeEditor.setSatelliteSelectEditor(propBag["Satellites"], SatOrbPropExtensionLoader.GetSatelliteProperties(this.Main.AppConfig));
      propBag["Satellites"].SetAttribute(new SymbologyListsAttribute(this.Main.SymbolLists));
      return propBag;
    }

    public override void UpdateLayerIcon()
    {
      // The resource image is cloned so the overlay is added to a copy and the shared resource
      // bitmap stays unchanged.
      Bitmap bm = (Bitmap) ResLibViewerExtSatOrbPropImages.SopTargetLayer.Clone();
      this.AddOverlayIcon(bm);
      this.NodeIcon = new ImageIconDrawer(bm);
    }

    /// <summary>
    /// Matches the two drawing methods of this layer: DrawSelections and DrawBgGraphics.
    /// </summary>
    public override MapRefresh UsedDrawPhases
    {
      get
      {
        return MapRefresh.Selection | MapRefresh.Background;
      }
    }

    protected override void CreateAdditionalContextMenuItems(
      LargeIconContextMenuStrip menu,
      IMapControl mapControl)
    {
      base.CreateAdditionalContextMenuItems(menu, mapControl);
      menu.Items.Add(new ToolStripSeparator());
      menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Show_Point_Table, null, new EventHandler(this.OnShowTable));
      menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Show_Swath_Table, null, new EventHandler(this.OnShowSwathTable));
      menu.Items.Add(new ToolStripSeparator());
      menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Show_Sky_Map, null, new EventHandler(this.OnShowSkyMap));
      // The DOP entry appears only when every satellite is of sensor type; All is true for an
      // empty array, so a layer without satellites shows it as well.
      if (this.Satellites.All<SopLayerSatelliteInformation>(p => p.Type == SatelliteInformation.SatelliteType.Sensor))
      {
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Show_DOP, null, new EventHandler(this.OnShowDop));
      }
      // Cache clearing and GeoPackage export, like the filter properties, depend on the AddData
      // extension.
      if (this.Main.AppConfig.IsExtensionEnabled("AddData"))
      {
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(ResLibViewerStrings.ClearCache, null, new EventHandler(this.OnClearCache));
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Save_to_GPKG, null, new EventHandler(this.OnExport));
      }
      if (this.Main.AppConfig.IsExtensionEnabled("SatOrbPropStationVisibility"))
      {
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Get_Station_Visibility_for_Satellites, null, new EventHandler(this.OnStationVisibilityForSatellites));
        menu.Items.Add(ResLibViewerExtSatOrbPropStrings.Get_Station_Visibility_for_Custom_Orbit, null, new EventHandler(this.OnStationVisibilityForCustomOrbit));
      }
      if (!this.Main.AppConfig.IsExtensionEnabled("SatOrbPropAosLos"))
        return;
      menu.Items.Add(new ToolStripSeparator());
      menu.Items.Add("Set Calender Week", null, new EventHandler(this.OnSetCalenderWeek));
      menu.Items.Add("Create AOS LOS XML", null, new EventHandler(this.OnCreateAOSLOSXml));
      menu.Items.Add("Create AOS LOS XML for Imaging Region", null, new EventHandler(this.OnCreateAOSLOSXmlFromImagingRegion));
    }

    private void OnSetCalenderWeek(object sender, EventArgs e)
    {
      // Opens a dialog prefilled with the current ISO week; cancelling leaves the layer untouched.
      SopTargetLayer.CalenderWeek o = new SopTargetLayer.CalenderWeek()
      {
        Year = DateTime.Now.Year,
        Week = ISOWeek.GetWeekOfYear(DateTime.Now)
      };
      if (GuiHelpers.GetProperties("Calender Week", false, false, o))
      {
        // Drawing is suspended so the four property changes below cause one redraw; a failure is
        // logged and drawing resumes in the finally block.
        this.Main.SuspendDrawing();
        try
        {
          this.TimeRange = SopTargetLayer.SopTimeRange.Fixed;
          TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
          // The week runs from Monday 00:00 to Sunday 23:59:59 in Berlin time and is converted to
          // UTC; for example Monday 00:00 at UTC+1 becomes Sunday 23:00 UTC. TimeRange is set
          // first so the date fields apply.
          DateTime weekStart = ISOWeek.ToDateTime(o.Year, o.Week, DayOfWeek.Monday);
          DateTime weekEnd = weekStart.AddDays(6.0).Date.AddHours(23.0).AddMinutes(59.0).AddSeconds(59.0);
          this.StartDateUtc = TimeZoneInfo.ConvertTimeToUtc(weekStart, timeZoneInfo);
          this.EndDateUtc = TimeZoneInfo.ConvertTimeToUtc(weekEnd, timeZoneInfo);
          this.UpdatePropertyVisibility();
        }
        catch (Exception ex)
        {
          GlobalLog.LogError(ex);
        }
        finally
        {
          this.Main.ResumeDrawing();
        }
      }
    }

    private void OnCreateAOSLOSXml(object sender, EventArgs e)
    {
      GuiHelpers.ShowAtCenterOf(new SelectPathDataGridViewForm(this, null), this.Main.Form);
    }

    private void OnCreateAOSLOSXmlFromImagingRegion(object sender, EventArgs e)
    {
      // Lets the user pick a polygon feature layer from the layer tree; cancelling or picking
      // anything that is not a feature layer ends the command.
      RootWrappedObjectNode rootWrappedObjectNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.Main.LayerGroup, new PolygonFeatureLayerClassifier(), null);
      SelectFromTreeForm selectFromTreeForm = new SelectFromTreeForm("Select Imaging Region", rootWrappedObjectNode, null);
      if (GuiHelpers.ShowDialogEx(selectFromTreeForm) != DialogResult.OK || !(selectFromTreeForm.SelectedObject is FeatureLayer selectedObject))
        return;
      // Only rows whose geometry is a multipolygon contribute, and all their polygons are
      // flattened into one region passed to the pass selection form.
      DMultiPolygon region = new DMultiPolygon(ImmutableArray.ToImmutableArray<DSinglePolygon>(selectedObject.Where<FeatureRow>(p => p.Geometry is DMultiPolygon).SelectMany<FeatureRow, DSinglePolygon>(p => ((DMultiPolygon) p.Geometry).Polygons)));
      GuiHelpers.ShowAtCenterOf(new SelectPathDataGridViewForm(this, region), this.Main.Form);
    }

    private void OnStationVisibilityForCustomOrbit(object sender, EventArgs e)
    {
      try
      {
        // Default orbit height 650000 m. Both radii are set to 6378137 m plus the height, so the
        // orbit is a sphere; for 650 km its radius is 7028137 m.
        double isl = GuiHelpers.GetUserNumberOrException(ResLibViewerExtSatOrbPropStrings.Orbit_Height_above_Equator, 650000.0);
        double minElevation = GuiHelpers.GetUserNumberOrException(ResLibViewerExtSatOrbPropStrings.Min_Elevation_above_Horizon_DEM, 0.0);
        // An empty file name means the save dialog was cancelled, so nothing is computed.
        string file = BrowseHelpers.BrowseSaveVector("GeoPackage|*.gpkg", "gpkg", this.Main, GuiHelpers.VectorOutputRestoreKey, FileHelpers.CleanFileName(this.Name, false) + "_StationVisbility");
        if (string.IsNullOrEmpty(file))
          return;
        double[] minElevations = this.GetMinElevationAngles();
        DVector3 dvector3 = this.Point3D;
        if (this.Main.ToWgs84Transform != null)
          dvector3 = this.Main.ToWgs84Transform.Transform3D(dvector3);
        ObserverPosition observerPosition = new ObserverPosition(dvector3);
        this.CreateStationVisibility(observerPosition, new List<(string, (double, double, double))>()
        {
          ("Custom", (isl, 6378137.0 + isl, 6378137.0 + isl))
        }, minElevation, minElevations, file);
        // The written GeoPackage is loaded back so the visibility polygons appear as layers.
        this.Main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, new string[1]
        {
          file
        });
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }

    private void OnStationVisibilityForSatellites(object sender, EventArgs e)
    {
      try
      {
        double minElevation = GuiHelpers.GetUserNumberOrException(ResLibViewerExtSatOrbPropStrings.Min_Elevation_above_Horizon_DEM, 0.0);
        string file = BrowseHelpers.BrowseSaveVector("GeoPackage|*.gpkg", "gpkg", this.Main, GuiHelpers.VectorOutputRestoreKey, FileHelpers.CleanFileName(this.Name, false) + "_StationVisbility");

        if (string.IsNullOrEmpty(file))
            return;
        double[] minElevationAngles = this.GetMinElevationAngles();
        DVector3 dvector3 = this.Point3D;
        if (this.Main.ToWgs84Transform != null)
            dvector3 = this.Main.ToWgs84Transform.Transform3D(dvector3);
        ObserverPosition op = new ObserverPosition(dvector3);
        // Propagation here runs without filters over the next 3000 minutes at 60 s steps, about
        // 3000 samples per orbital element set, independent of the layer's time range.
        FilterSettings fs = null;
        TimeJulian timeJulian1 = TimeJulian.FromDateTime(DateTime.UtcNow);
        TimeJulian timeJulian2 = TimeJulian.FromDateTime(DateTime.UtcNow.AddMinutes(3000.0));
        List<(string, (double, double, double))> radii = new List<(string, (double, double, double))>();
        foreach (SopLayerSatelliteInformation satellite in this.satellites)
        {
            foreach (TleEntry tleEntry in SatOrbPropExtensionLoader.TleCache.GeTleData(satellite))
            {
                List<SopPoint> list = SatelliteOrbitPropagation.GenerateSopPoints(ProcessInfo.NoDialog, tleEntry.GetPropagator(), satellite, new SimulationParameters(timeJulian1, timeJulian2, 60.0), op, fs, null).ToList();

                // Samples above minElevation are preferred; if none exists all samples are used,
                // so the minimum below always has input when propagation yields samples.
                List<SopPoint> sopPointList = list.Where(p => p.TopoHorizonInfo.TargetElevation > minElevation).ToList();
                if (sopPointList.Count == 0)
                    sopPointList = list;
                // The smallest geocentric distance becomes a spherical orbit radius; its height is
                // that distance minus 6378137 m, for example 6878137 m gives 500000 m.
                double minX = sopPointList.Min(p => p.SatPos.PositionECEF.Length());
                radii.Add((tleEntry.SatelliteName, (minX - 6378137.0, minX, minX)));
            }
        }

        // A fresh ObserverPosition at the same converted target position as op above.
        CreateStationVisibility(new ObserverPosition(dvector3), radii, minElevation, minElevationAngles, file);

        this.Main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, new string[1] { file });
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }

    /// <summary>
    /// Writes one WGS84 polygon per orbit to file: the ground points under the orbit at which a
    /// satellite is seen from the observer above its terrain horizon plus minElevation. Each orbit
    /// is (name, (height above the equator, equatorial radius, polar radius)), its shape an
    /// ellipsoid around the earth's center.
    /// </summary>
    private void CreateStationVisibility(ObserverPosition observerPosition, IEnumerable<(string, (double, double, double))> orbits, double minElevation, double[] minElevationAngles, string file)
    {
      // Geodetic longitude and latitude in radians, as the trigonometry requires. From them the
      // local frame is built: up is the ellipsoid normal, north points along the meridian and the
      // side vector points east.
      double lon = observerPosition.GeodeticPosition.X;
      double lat = observerPosition.GeodeticPosition.Y;
      DVector3 upVector = new DVector3(Math.Cos(lat) * Math.Cos(lon), Math.Cos(lat) * Math.Sin(lon), Math.Sin(lat));
      DVector3 northVector = new DVector3(-Math.Sin(lat) * Math.Cos(lon), -Math.Sin(lat) * Math.Sin(lon), Math.Cos(lat));
      DVector3 sideVector = new DVector3(-Math.Sin(lon), Math.Cos(lon), 0.0);
      // Rays start at the observer's ECEF position, so the polygon depends on the observer's
      // height.
      DVector3 observerEcef = Wgs84EcefTransformation.ToEcef(observerPosition.GeographicPosition);
      List<DataColumn> columns = new List<DataColumn>()
      {
        DataTableHelpers.CreateColumn("Name", typeof (string), null, true),
        DataTableHelpers.CreateColumn("Height", typeof (double), null, true),
        DataTableHelpers.CreateColumn("MinElevation", typeof (double), null, true)
      };
      // One GeoPackage table in WGS84 with one row per orbit; edits happen inside the Edit scope,
      // which ends before the table is disposed.
      using (FeatureTable t = FeatureTableLoader.CreateLoader(file, "StationVisibility").CreateNew(GeometryType.MultiPolygon, false, columns, SpatRefHelpers.GcsWgs84, SpatRefHelpers.GcsWgs84, out Dictionary<string, string> _, new FeatureTableCreationOptions(true, null, null)))
      using (FeatureTableEditHelpers.Edit(t, true))
      {
        foreach ((string name, (double height, double radiusEquator, double radiusPole)) in orbits)
        {
          // The far root of |observer + s * direction| on the orbit ellipsoid; the observer is
          // inside it, so that root is positive.
          DVector3 scale = new DVector3(1.0 / radiusEquator, 1.0 / radiusEquator, 1.0 / radiusPole);
          // Finds where a unit direction from the observer meets the orbit ellipsoid; scaling by
          // the inverse radii turns the ellipsoid into a unit sphere and keeps the root in metres
          // along the original direction.
          Func<DVector3, DVector3> getEcef = direction =>
          {
            DVector3 o = observerEcef * scale;
            DVector3 d = direction * scale;
            double a = d.LengthSq();
            double b = 2.0 * DVector3.Dot(o, d);
            double c = o.LengthSq() - 1.0;
            // For an observer at 6378137 m looking straight up at a 7028137 m sphere, a is 1/R², b
            // is 2·(6378137/R)/R and c is (6378137/R)²−1, giving root 650000, the distance to the
            // orbit.
            double root = (-b + Math.Sqrt(b * b - 4.0 * a * c)) / (2.0 * a);
            // The component-wise product scales the direction by the root, so the result is the
            // ECEF point on the orbit.
            return observerEcef + direction * new DVector3(root, root, root);
          };
          FeatureRow featureRow = t.CreateAndAttachNewFeature();
          featureRow["Name"] = name;
          featureRow["Height"] = height;
          featureRow["MinElevation"] = minElevation;
          // The same horizon angles are used for every orbit, so all polygons share one azimuth
          // sampling.
          featureRow.Geometry = GetPolygon(observerPosition, upVector, sideVector, northVector, minElevation, minElevationAngles, getEcef);
        }
      }
    }

    /// <summary>
    /// For each horizon sample the north vector is tilted up about the east axis by the terrain
    /// angle plus minElevation, then turned about the up axis by minus the azimuth, which turns it
    /// clockwise from north toward east. The ray's hit on the orbit is converted to lon/lat, and
    /// the ring is split where it crosses the antimeridian and reassembled into polygons.
    /// </summary>
    private static DMultiPolygon GetPolygon(
      ObserverPosition observerPosition,
      DVector3 upVector,
      DVector3 sideVectorNormalized,
      DVector3 northVectorNormalized,
      double minElevation,
      double[] minElevs,
      Func<DVector3, DVector3> getEcef)
    {
      DVector2 previous = DVector2.Zero;
      List<DVector2> piece = new List<DVector2>();
      List<List<DVector2>> pieces = new List<List<DVector2>>();
      for (int index = 0; index < minElevs.Length; ++index)
      {
        // The azimuth is in radians. With 720 samples each step is 0.5 degrees.
        double azimuth = index * (Math.PI * 2.0) / minElevs.Length;
        // The horizon angles are in degrees; for example a 2° horizon plus minElevation 5° gives
        // 7°, about 0.1222 rad.
        double elevation = (minElevs[index] + minElevation) * (Math.PI / 180.0);
        Matrix4X4<double> tilt = Matrix4X4.CreateFromAxisAngle<double>(VectorConversion.ToVec3D(sideVectorNormalized), elevation);
        Vector3D<double> tilted = Vector3D.Transform<double>(VectorConversion.ToVec3D(northVectorNormalized), tilt);
        Matrix4X4<double> turn = Matrix4X4.CreateFromAxisAngle<double>(VectorConversion.ToVec3D(upVector), -azimuth);
        Vector3D<double> direction = Vector3D.Transform<double>(tilted, turn);
        DVector3 ecef = getEcef(VectorConversion.ToDVector(direction));
        DVector3 geographic = Wgs84EcefTransformation.FromEcef(ecef);
        // A longitude jump above 180° between neighbouring samples means the ring crossed ±180;
        // for example 179.6 to −179.8 jumps 359.4, so a new piece starts.
        if (index > 0 && Math.Abs(geographic.X - previous.X) > 180.0)
        {
          pieces.Add(piece);
          piece = new List<DVector2>();
        }
        piece.Add(geographic.getVec2());
        previous = geographic.getVec2();
      }
      pieces.Add(piece);
      // A ring around a pole spans every longitude, so one of its pieces contains longitude 0; a
      // small ring crossing the antimeridian stays near ±180 and none of its pieces does. This
      // test decides which reassembly applies.
      if (pieces.Count > 1)
      {
        bool crossesZero = false;
        foreach (List<DVector2> part in pieces)
        {
          double minX = double.MaxValue;
          double maxX = double.MinValue;
          foreach (DVector2 vertex in part)
          {
            if (vertex.X < minX)
              minX = vertex.X;
            if (vertex.X > maxX)
              maxX = vertex.X;
          }
          if (minX <= 0.0 && maxX >= 0.0)
          {
            crossesZero = true;
            break;
          }
        }
        if (crossesZero)
        {
          // The pole-enclosing case closes the first piece over the pole on the observer's
          // hemisphere and appends the second piece, producing one polygon from pieces 0 and 1.
          MiscHelpers.WrapAroundPole(pieces[0], observerPosition.GeographicPosition.Y > 0.0);
          pieces[0].AddRange(pieces[1]);
          pieces = new List<List<DVector2>>(1)
          {
            pieces[0]
          };
        }
        else if (pieces.Count == 3)
        {
          // With three pieces the ring started and ended on the same side of the antimeridian, so
          // the last and first pieces form one side; joining them in that order keeps the vertex
          // order, leaving one polygon per side.
          List<DVector2> joined = new List<DVector2>();
          joined.AddRange(pieces[2]);
          joined.AddRange(pieces[0]);
          pieces[0] = joined;
          pieces.Remove(pieces[2]);
        }
      }
      List<DSinglePolygon> polygons = new List<DSinglePolygon>();
      foreach (List<DVector2> ring in pieces)
      {
        // Each ring is closed by repeating its first vertex.
        ring.Add(ring[0]);
        polygons.Add(new DSinglePolygon(ImmutableArray.ToImmutableArray<DVector2>(ring), SpatRefHelpers.GcsWgs84));
      }
      return new DMultiPolygon(ImmutableArray.ToImmutableArray<DSinglePolygon>(polygons), SpatRefHelpers.GcsWgs84);
    }

    private void OnClearCache(object sender, EventArgs e)
    {
      // Clearing both caches and invalidating makes the next GetPaths fetch fresh orbital elements
      // and weather.
      SatOrbPropExtensionLoader.TleCache.ClearCache();
      SatOrbPropExtensionLoader.WeatherService?.ClearCache();
      this.Invalidate();
    }

    private void OnExport(object sender, EventArgs e)
    {
      // Exports every point of active satellites regardless of the timeline, and only the passes
      // of LEO and earth-resources satellites; swath, coverage and potential swath output follow
      // the current display options.
      this.PromptExport(this.GetPaths().Values.SelectMany<List<SopLayerPath>, SopLayerPoint>(p => p.SelectMany<SopLayerPath, SopLayerPoint>(c => c.Points)), this.GetPaths().Where<KeyValuePair<SopLayerSatelliteInformation, List<SopLayerPath>>>(p =>
      {
        SatelliteInformation.SatelliteType type = p.Key.Type;
        return type == SatelliteInformation.SatelliteType.LEO || type == SatelliteInformation.SatelliteType.EarthResources;
      }).SelectMany<KeyValuePair<SopLayerSatelliteInformation, List<SopLayerPath>>, SopLayerPath>(p => p.Value), this.ShowSwath, this.showCoverageArea, this.showPotentialSwathLeftRight);
    }

    public void PromptExport(
      IEnumerable<SopLayerPoint> points,
      IEnumerable<SopLayerPath> paths,
      bool exportSwath,
      bool exportCoverageArea,
      bool exportPotentialSwathLeftRight)
    {
      // The default file name is the cleaned layer name; an empty result means the dialog was
      // cancelled.
      string file = BrowseHelpers.BrowseSaveVector("GeoPackage|*.gpkg", "gpkg", this.Main, GuiHelpers.VectorOutputRestoreKey, FileHelpers.CleanFileName(this.Name, false));
      if (string.IsNullOrEmpty(file))
        return;
      try
      {
        List<FeatureTable> featureTableList = this.Export(file, points, paths, exportSwath, exportCoverageArea, exportPotentialSwathLeftRight);
        // When the user accepts, each returned table becomes a feature layer in a group named
        // after the file; otherwise the tables are disposed here, since Export hands ownership to
        // the caller.
        if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
        {
          GroupLayer group = new GroupLayer(this.Main, Path.GetFileNameWithoutExtension(file));
          featureTableList.ForEach(p => group.SubNodes.Add(FeatureLayer.CreateFromTable(p, this.Main, p.TableName)));
          this.Main.AddLayers(true, group);
        }
        else
          featureTableList.ForEach(t => t.Dispose());
      }
      catch (OperationCanceledException ex)
      {
        // A cancelled export deletes the partly written file.
        FileHelpers.DeleteFile(file);
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }

    private void OnShowSkyMap(object sender, EventArgs e)
    {
      try
      {
        // Without a timeline filter, more than 100000 points require confirmation; with a filter
        // no prompt appears. The point count is computed twice, once for the test and once for the
        // message.
        if (this.timelineFilter == null && this.GetPaths().Values.Sum<List<SopLayerPath>>(p => p.Sum<SopLayerPath>(c => c.Points.Length)) > 100000 && MessageBoxEx.Show(string.Format(ResLibViewerExtSatOrbPropStrings.ReallyShowShowSkyMapWith_Points_, this.GetPaths().Values.Sum<List<SopLayerPath>>(p => p.Sum<SopLayerPath>(c => c.Points.Length))), this.Name, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No)
          return;
        this.CreateSkyMap(this.GetTimelineFilteredPoints());
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }

    private void OnShowDop(object sender, EventArgs e) => this.ShowDopDiagram();

    /// <summary>
    /// One point table per layer. The persist string lets docking layouts restore the form;
    /// otherwise a new GUID is used. FormClosed clears the field, so the next call creates a new
    /// form and the update methods skip while none is open.
    /// </summary>
    public DockableSopLayerAttributeTableForm GetOrCreatePointAttributeTableForm(
      string persistString = null)
    {
      if (this.pointTableForm == null)
      {
        this.pointTableForm = new DockableSopLayerAttributeTableForm(this, true, persistString ?? Guid.NewGuid().ToString());
        this.pointTableForm.FormClosed += (sender, args) => this.pointTableForm = null;
      }
      return this.pointTableForm;
    }

    public void OnShowTable(object sender, EventArgs e)
    {
      // The update bracket groups showing and docking the form; errors are logged and the bracket
      // is always closed.
      this.Main.BeginUpdate();
      try
      {
        this.GetOrCreatePointAttributeTableForm();
        this.pointTableForm.Show(this.Main.DockPanel, this.Main.Form);
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
      finally
      {
        this.Main.EndUpdate();
      }
    }

    /// <summary>
    /// Same pattern as the point table but with the swath flag false, giving the per-pass table.
    /// </summary>
    public DockableSopLayerAttributeTableForm GetOrCreateSwathAttributeTableForm(
      string persistString = null)
    {
      if (this.swathTableForm == null)
      {
        this.swathTableForm = new DockableSopLayerAttributeTableForm(this, false, persistString ?? Guid.NewGuid().ToString());
        this.swathTableForm.FormClosed += (sender, args) => this.swathTableForm = null;
      }
      return this.swathTableForm;
    }

    public void OnShowSwathTable(object sender, EventArgs e)
    {
      this.Main.BeginUpdate();
      try
      {
        this.GetOrCreateSwathAttributeTableForm();
        this.swathTableForm.Show(this.Main.DockPanel, this.Main.Form);
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
      finally
      {
        this.Main.EndUpdate();
      }
    }

    /// <summary>
    /// Called after symbology edits; the sublayers show per-satellite symbology, so they are
    /// rebuilt before the maps are redrawn.
    /// </summary>
    public void SymbolsChanged(EditSymbologyHelper helper)
    {
      this.ReCreateSubLayers();
      this.Main.RefreshMaps(this.UsedDrawPhases);
    }

    private void ReCreateSubLayers() => this.Main.ReCreateSubLayersFor(this);

    /// <summary>
    /// Rebuilds one SatelliteSymbologyNode per satellite in array order, inside a tree update that
    /// is ended even if adding fails.
    /// </summary>
    void ILayerWithSubLayers.ReCreateSubLayersInternal()
    {
      this.Main.BeginTreeUpdate();
      try
      {
        this.SubNodes.Clear();
        for (int index = 0; index < this.satellites.Length; ++index)
          this.SubNodes.Add(new SatelliteSymbologyNode(this, this.satellites[index].Name, this.satellites[index], true));
      }
      finally
      {
        this.Main.EndTreeUpdate();
      }
    }

    public override bool IsTimeLineParent => true;

    /// <summary>
    /// In incremental mode a stamp of 12:00 keeps points with rounded time up to 12:00; otherwise
    /// only points at exactly 12:00. Exact equality works because CollectTimeLineTimes offers the
    /// points' own rounded times as stamps.
    /// </summary>
    public override void ApplyTimeLineStatus(
      IMapControl mapControl,
      DateTime timeStamp,
      bool incremental)
    {
      this.timeLineTimeStamp = timeStamp;
      this.incremental = incremental;
      if (this.incremental)
        this.timelineFilter = p => p.RoundedTime <= this.timeLineTimeStamp;
      else
        this.timelineFilter = p => p.RoundedTime == this.timeLineTimeStamp;
      this.TimelineFilterChanged();
    }

    /// <summary>
    /// With a filter a pass is kept when its first point is not after the stamp and, outside
    /// incremental mode, its last point is not before it. A pass from 10:00 to 10:05 is kept for a
    /// 10:03 stamp in both modes, and for 10:10 only incrementally. Each pass needs at least one
    /// point.
    /// </summary>
    private IEnumerable<SopLayerPath> GetTimelineFilteredPaths()
    {
      return this.timelineFilter == null ? this.GetPaths().Values.SelectMany<List<SopLayerPath>, SopLayerPath>(p => p) : this.GetPaths().Values.SelectMany<List<SopLayerPath>, SopLayerPath>(p => p).Where<SopLayerPath>(p =>
      {
        if (p.Points[0].RoundedTime > this.timeLineTimeStamp)
          return false;
        if (this.incremental)
          return true;
        SopLayerPoint[] points = p.Points;
        return points[points.Length - 1].RoundedTime >= this.timeLineTimeStamp;
      });
    }

    private IEnumerable<SopLayerPoint> GetTimelineFilteredPoints()
    {
      // With a filter, only points of surviving passes that also pass the point predicate are
      // returned.
      return this.timelineFilter == null ? this.GetPaths().Values.SelectMany<List<SopLayerPath>, SopLayerPoint>(p => p.SelectMany<SopLayerPath, SopLayerPoint>(c => c.Points)) : this.GetTimelineFilteredPaths().SelectMany<SopLayerPath, SopLayerPoint>(p => p.Points.Where<SopLayerPoint>(this.timelineFilter));
    }

    private void TimelineFilterChanged()
    {
      SopTargetLayer.SopTargetLayerChanges currentChanges = this.getOrCreateChanges();
      currentChanges.TimelineFilterChanged = true;
      this.Main.ChangeEventSuspender.HandleChanges(currentChanges);
    }

    public override void ResetTimeLineStatus(IMapControl mapControl)
    {
      this.timelineFilter = null;
      this.TimelineFilterChanged();
    }

    public override void CollectTimeLineTimes(UniqueList<DateTime> timeStamps)
    {
      // Offers every point's rounded time, which computes the passes if the cache is empty.
      this.GetPaths().Values.ForEach<List<SopLayerPath>>(p => p.ForEach(path => timeStamps.AddRange(path.Points.Select<SopLayerPoint, DateTime>(point => point.RoundedTime))));
    }

    /// <summary>
    /// Adds projected pass points to the target's extent only if passes are already cached, so
    /// asking for the extent never starts a propagation; points without a map position are skipped.
    /// </summary>
    public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
    {
      Extent extent = this.Geometry.Extent;
      if (this.paths != null)
      {
        foreach (SopLayerPoint sopLayerPoint in this.paths.Values.SelectMany<List<SopLayerPath>, SopLayerPoint>(s => s.SelectMany<SopLayerPath, SopLayerPoint>(p => p.Points)))
        {
          if (sopLayerPoint.MapPosition != null)
          {
            DVector2 vec2 = sopLayerPoint.MapPosition.Vec2;
            extent.Include(ref vec2);
          }
        }
      }
      return extent;
    }

    public override void GetLayers(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      Extent extent,
      bool includeBgLayers,
      LayerCollection layers)
    {
      this.getLayers(nodeStates, mapInfo, geo => geo != null && geo.HitTest(extent), layers);
    }

    public override void GetLayers(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      DVector2 pos,
      LayerCollection layers)
    {
      // The tolerance converts the snap distance from pixels to map units, for example 5 px at 2 m
      // per cell gives 10 m.
      double tol = this.Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
      this.getLayers(nodeStates, mapInfo, geo => geo != null && geo.HitTest(pos, tol), layers);
    }

    /// <summary>
    /// An unchecked layer contributes nothing. Each pass whose swath geometry is hit, and each hit
    /// point, becomes a property entry titled with satellite name and UTC time; the layer is
    /// reported if its target or anything else was hit. This may start a propagation through
    /// GetPaths.
    /// </summary>
    private void getLayers(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      Predicate<DGeometry> hitTest,
      LayerCollection layers)
    {
      if (nodeStates != null && !nodeStates.IsFullyChecked(this))
        return;
      List<PropBagObject> propBagObjectList = new List<PropBagObject>();
      foreach (KeyValuePair<SopLayerSatelliteInformation, List<SopLayerPath>> keyValuePair in this.GetPaths())
      {
        foreach (SopLayerPath sopLayerPath in keyValuePair.Value)
        {
          DGeometry geometry = sopLayerPath.GetGeometry(this.showPotentialSwathLeftRight);
          if (hitTest(geometry))
          {
            PropBag propBag = new PropBag();
            propBag.MainCat = ResLibViewerStrings.Attribute;
            propBag.addProperties(sopLayerPath, null, null, new Attribute[] { new PropGridAttribute() }, false, false);
            propBagObjectList.Add(new PropBagObject(sopLayerPath.SatelliteName + "  " + sopLayerPath.Time_UTC, propBag, geometry, keyValuePair.Key.PolygonSymbology, SymbologyPropertyType.Polygon));
          }
          foreach (SopLayerPoint sopLayerPoint in sopLayerPath.Points)
          {
            DGeometry hitTestGeometry = sopLayerPoint.GetGeometry(false);
            if (hitTest(hitTestGeometry))
            {
              PropBag propBag = new PropBag();
              propBag.MainCat = ResLibViewerStrings.Attribute;
              propBag.addProperties(sopLayerPoint, null, null, new Attribute[] { new PropGridAttribute() }, false, false);
              propBagObjectList.Add(new PropBagObject(sopLayerPoint.SatelliteName + "  " + sopLayerPoint.Time_UTC, propBag, hitTestGeometry, keyValuePair.Key.PointSymbology, SymbologyPropertyType.Point));
            }
          }
        }
      }
      if (!hitTest(this.GetHitTestGeometry(mapInfo)) && propBagObjectList.Count <= 0)
        return;
      layers.Add(this, propBagObjectList);
    }

    public override void DrawSelections(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      Renderer renderer)
    {
      try
      {
        // Selections are drawn only for a checked layer inside its scale range.
        if (!nodeStates.IsChecked(this) || !this.IsInScaleRange(mapInfo.MapScale))
          return;
        if (this.IsSelected)
          renderer.DrawGeometry(this.Geometry, mapInfo, this.Main.ViewingSettings.SelectedSymbology, 1f);
        // Selected passes and points are highlighted only while their table form is open; the
        // swath highlight follows the potential swath option and the point highlight the coverage
        // option.
        if (this.selectedPaths != null && this.selectedPaths.Count > 0 && this.swathTableForm?.UserControl != null)
        {
          foreach (SopLayerPoint selectedPath in this.selectedPaths)
            renderer.DrawGeometry(selectedPath.GetSelectionGeometry(this.ShowPotentialSwathLeftRight), mapInfo, this.Main.ViewingSettings.SelectedSymbology, 1f);
        }
        if (this.selectedPoints == null || this.selectedPoints.Count <= 0 || this.pointTableForm?.UserControl == null)
          return;
        foreach (SopLayerPoint selectedPath in this.selectedPoints)
          renderer.DrawGeometry(selectedPath.GetSelectionGeometry(this.ShowCoverageArea), mapInfo, this.Main.ViewingSettings.SelectedSymbology, 1f);
      }
      catch (Exception ex)
      {
        this.OnDrawException(ex);
      }
    }

    public override void DrawBgGraphics(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      Renderer renderer)
    {
      try
      {
        if (nodeStates.IsChecked(this) && this.IsInScaleRange(mapInfo.MapScale))
        {
          float scale = 1f;
          // With reference-scale rendering symbols scale by reference over map scale, for example
          // 10000 over 20000 gives 0.5.
          if (this.referenceScaleRendering)
            scale = (float) (this.referenceScale / mapInfo.MapScale);
          List<SopLayerPoint> sopLayerPointList = null;
          foreach (KeyValuePair<SopLayerSatelliteInformation, List<SopLayerPath>> keyValuePair in this.GetPaths())
          {
            foreach (SopLayerPath sopLayerPath in keyValuePair.Value)
            {
              IEnumerable<SopLayerPoint> points = sopLayerPath.Points.Where<SopLayerPoint>(p => p.MapPosition != null);
              // While a timeline filter is active only the filtered points are drawn; swaths and
              // potential swaths are drawn only without a filter.
              if (this.timelineFilter != null)
              {
                points = points.Where<SopLayerPoint>(this.timelineFilter);
              }
              else
              {
                if (this.ShowPotentialSwathLeftRight)
                {
                  DMultiPolygon potentialSwathPolygon = sopLayerPath.GetPotentialSwathPolygon();
                  if (potentialSwathPolygon != null)
                    renderer.DrawGeometry(potentialSwathPolygon, mapInfo, sopLayerPath.SatProps.PolygonSymbology, scale);
                }
                if (this.ShowSwath && sopLayerPath.SwathPolygon != null)
                    renderer.DrawGeometry(sopLayerPath.SwathPolygon, mapInfo, sopLayerPath.SatProps.PolygonSymbology, scale);
              }
              foreach (SopLayerPoint sopLayerPoint in points)
              {
                renderer.DrawGeometry(sopLayerPoint.MapPosition, mapInfo, sopLayerPoint.SatProps.PointSymbology, scale);
                if (sopLayerPointList != null && sopLayerPointList.Count < 1000)
                  sopLayerPointList.Add(sopLayerPoint);
              }
            }
          }
          if (sopLayerPointList != null)
          {
            if (sopLayerPointList.Count < 1000)
            {
              foreach (SopLayerPoint sopLayerPoint in sopLayerPointList)
              {
                DMultiPolygon coverageAreaPolygon = sopLayerPoint.GetCoverageAreaPolygon();
                if (coverageAreaPolygon != null)
                  renderer.DrawGeometry(coverageAreaPolygon, mapInfo, sopLayerPoint.SatProps.PolygonSymbology, scale);
              }
            }
            else
              this.Main.ShowMessage(ResLibViewerExtSatOrbPropStrings.Too_many_coverage_polygons, 2000);
          }
          // The target and its label are drawn after the passes so they stay on top.
          renderer.DrawGeometry(this.Geometry, mapInfo, this.symbology, scale);
          if (this.symbology.ShowLabel)
          {
            int pixelX;
            int pixelY;
            mapInfo.MapToPixel(((DPoint) this.Geometry).X, ((DPoint) this.Geometry).Y, out pixelX, out pixelY);
            renderer.DrawLabel(this.GetReplacedText(), pixelX, pixelY, mapInfo, this.symbology, scale);
          }
        }
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        // The first error after a pass rebuild is logged once; later errors go through the normal
        // draw exception handling.
        if (this.showRenderException)
        {
          this.showRenderException = false;
          GlobalLog.LogError(ex);
        }
        else
          this.OnDrawException(ex);
      }
    }

    public override void OnNodeIconDoubleClick(IMapControl mapControl)
    {
      this.ShowSatelliteInfoForm(null);
    }

    /// <summary>
    /// Requires the AddData extension. The old satellite array is recorded for undo before the new
    /// selection is assigned, and the assignment invalidates the passes.
    /// </summary>
    public void ShowSatelliteInfoForm(SopLayerSatelliteInformation satelliteInformation)
    {
      if (!this.Main.AppConfig.IsExtensionEnabled("AddData"))
        return;
      SelectSatelliteForm selectSatelliteForm = new SelectSatelliteForm(this.Satellites, SatOrbPropExtensionLoader.GetSatelliteProperties(this.Main.AppConfig), this.Main.SymbolLists, satelliteInformation);
      if (GuiHelpers.ShowDialogEx(selectSatelliteForm) != DialogResult.OK)
        return;
      PropBag.APropSpec aprop = this.GetPropBag()["Satellites"];
      this.Main.UndoRedoManager.AddUndo(new PropertyChangeOperation(this, aprop.Name, aprop.DisplayName, this.Satellites, true));
      this.Satellites = selectSatelliteForm.SelectedSatelliteInformations;
      this.Main.RefreshMaps(this.UsedDrawPhases);
    }

    /// <summary>
    /// Any geometry change counts as a target move, dropping the horizon angles and DEM height as
    /// well as the passes.
    /// </summary>
    protected override void OnGeometryChanged(DGeometry oldGeometry)
    {
      base.OnGeometryChanged(oldGeometry);
      this.Invalidate(true);
    }

    public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Point;

    public override DGeometry GetInfoGeometry()
    {
      return new DPoint(this.Point3D, this.Main.SpatialReference, true);
    }

    /// <summary>
    /// The DEM height is looked up once and cached until the target moves. The fallback reads the
    /// cache, which is null inside this branch, so a failed lookup yields 0.
    /// </summary>
    protected double GetDemHeight()
    {
      if (this.cachedDemHeight == null)
      {
        double demHeight;
        if (!this.Main.TryGetPointHeight(((DPoint) this.Geometry).Vec2, out demHeight))
          demHeight = this.cachedDemHeight?.Value ?? 0.0;
        this.cachedDemHeight = (Cached<double>) demHeight;
      }
      return this.cachedDemHeight.Value;
    }

    /// <summary>
    /// Map X and Y of the target with Height as absolute z, or added to the DEM height when
    /// RelativeHeights is on; for example a DEM height of 420 and Height 30 give z 450.
    /// </summary>
    public DVector3 Point3D
    {
      get
      {
        DVector2 vec2 = ((DPoint) this.Geometry).Vec2;
        double z = this.Height;
        if (this.RelativeHeights)
          z = this.GetDemHeight() + this.Height;
        return new DVector3(vec2.X, vec2.Y, z);
      }
    }

    /// <summary>
    /// Event handlers are detached and open windows closed before the base removal, so no later
    /// event or form reaches a removed layer.
    /// </summary>
    public override void RemoveLayerInternal()
    {
      this.Main.DemsChangedEvent -= new DemsChangedEventHandler(this.OnDemsChanged);
      this.Main.SettingsChangedEvent -= new SettingsChangedEventHandler(this.OnSettingsChanged);
      this.Invalidate();
      this.pointTableForm?.Close();
      this.swathTableForm?.Close();
      this.skyMap?.Main.Form.Close();
      base.RemoveLayerInternal();
    }

    protected override void OnAddingToTree()
    {
      // DEM and settings changes can alter horizon angles and target height, so the layer listens
      // to both while in the tree.
      this.Main.DemsChangedEvent += new DemsChangedEventHandler(this.OnDemsChanged);
      this.Main.SettingsChangedEvent += new SettingsChangedEventHandler(this.OnSettingsChanged);
      this.ReCreateSubLayers();
      base.OnAddingToTree();
    }

    /// <summary>
    /// Both branches end in a position invalidation: relative heights through OnGeometryChanged,
    /// absolute ones directly, because the horizon angles depend on the DEM either way.
    /// </summary>
    protected virtual void OnDemsChanged(MapViewerManager manager)
    {
      if (this.RelativeHeights)
        this.OnGeometryChanged(this.Geometry);
      else
        this.Invalidate(true);
    }

    protected virtual void OnSettingsChanged(MapViewerManager manager)
    {
      // Nothing happens until horizon angles exist or while their quality still matches the
      // viewing settings.
      if (!this.usedViewshedQuality.HasValue || this.usedViewshedQuality.Value == this.Main.ViewingSettings.ViewshedQuality)
        return;
      this.Invalidate(true);
    }

    [PropGrid]
    [Category("Geometry")]
    [NotImportable]
    [NotExportable]
    public double XCoordinate
    {
      // For a non-point geometry the getter returns 0 and the setter does nothing; otherwise a
      // copy of the point with the new X replaces the geometry.
      get => this.Geometry is DPoint geometry ? geometry.X : 0.0;
      set
      {
        if (!(this.Geometry is DPoint geometry))
          return;
        DPointBuilder builder = geometry.CreatePointBuilder();
        builder.X = value;
        this.Geometry = builder.BuildPoint();
      }
    }

    [PropGrid]
    [Category("Geometry")]
    [NotImportable]
    [NotExportable]
    public double YCoordinate
    {
      get => this.Geometry is DPoint geometry ? geometry.Y : 0.0;
      set
      {
        if (!(this.Geometry is DPoint geometry))
          return;
        DPointBuilder builder = geometry.CreatePointBuilder();
        builder.Y = value;
        this.Geometry = builder.BuildPoint();
      }
    }

    [PropGrid]
    [Category("Geometry")]
    public double Height
    {
      get => this.height;
      // The setter invalidates on every assignment, even with an unchanged value.
      set
      {
        this.height = value;
        this.OnGeometryChanged(this.Geometry);
      }
    }

    [PropGrid]
    [Category("Geometry")]
    public bool RelativeHeights
    {
      get => this.relativeHeights;
      // Unlike Height, an unchanged value returns early without invalidating.
      set
      {
        if (this.relativeHeights == value)
          return;
        this.relativeHeights = value;
        this.OnGeometryChanged(this.Geometry);
      }
    }

    [PropGrid]
    [TypeConverter(typeof (StringArrayConverter))]
    [Category("General")]
    public SopLayerSatelliteInformation[] Satellites
    {
      get => this.satellites;
      // Assigning a new array invalidates with the satellite flag, which rebuilds the sublayers
      // and prunes the inactive list.
      set
      {
        this.satellites = value;
        this.Invalidate(satellitesChanges: true);
      }
    }

    [PropGrid]
    [Category("Filter")]
    public SopTargetLayer.SopTimeRange TimeRange
    {
      get => this.timeRange;
      set
      {
        this.timeRange = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// A satellite is active unless it is in the inactive list.
    /// </summary>
    public bool GetSatelliteState(SopLayerSatelliteInformation satellite)
    {
      return !this.inactiveSatellites.Contains(satellite);
    }

    public void SetSatelliteState(SopLayerSatelliteInformation satellite, bool active)
    {
      // Toggling only flags ActiveSatellitesChanged, so tables and maps refresh from the cached
      // passes without a new propagation; an unchanged state does nothing.
      if (active == this.GetSatelliteState(satellite))
        return;
      if (active)
        this.inactiveSatellites.Remove(satellite);
      else
        this.inactiveSatellites.Add(satellite);
      SopTargetLayer.SopTargetLayerChanges currentChanges = this.getOrCreateChanges();
      currentChanges.ActiveSatellitesChanged = true;
      this.Main.ChangeEventSuspender.HandleChanges(currentChanges);
    }

    protected override void UpdatePropertyVisibilityInternal()
    {
      base.UpdatePropertyVisibilityInternal();
      this.propBag["SwathDirection"].Browsable = this.ManualSwathDirection;
      this.propBag["NumberOfDaysAhead"].Browsable = this.TimeRange == SopTargetLayer.SopTimeRange.DaysAhead;
      this.propBag["StartDateUtc"].Browsable = this.TimeRange == SopTargetLayer.SopTimeRange.Fixed;
      this.propBag["EndDateUtc"].Browsable = this.TimeRange == SopTargetLayer.SopTimeRange.Fixed;
      // ComputeViewshedAndShadows is hidden while either filter is on, since GetPaths already
      // computes the horizon angles in that case.
      this.propBag["ComputeViewshedAndShadows"].Browsable = !this.FilterObstructed && !this.filterInShadow;
      // The 3D label options are shown only with the 3D viewer open and 3D labels on, overriding
      // their Browsable(false) attribute.
      this.propBag["LabelPriority3D"].Browsable = this.Main.Is3dViewerOpen && this.symbology.ShowLabel3D;
      this.propBag["HideLabelWithSymbol"].Browsable = this.Main.Is3dViewerOpen && this.symbology.ShowLabel3D && this.SymbPropType == SymbologyPropertyType.Point;
    }

    [PropGrid]
    [Category("Filter")]
    public double NumberOfDaysAhead
    {
      get => this.daysAhead;
      set
      {
        // Zero or negative values are ignored without invalidating.
        if (value <= 0.0)
          return;
        this.daysAhead = value;
        this.Invalidate();
      }
    }

    [PropGrid]
    [DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
    [Category("Filter")]
    public DateTime StartDateUtc
    {
      get => this.startDate;
      set
      {
        // The value is converted to UTC kind before storing, matching the UTC date format shown in
        // the grid.
        this.startDate = value.ConvertKind(DateTimeKind.Utc);
        this.Invalidate();
      }
    }

    [PropGrid]
    [DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
    [Category("Filter")]
    public DateTime EndDateUtc
    {
      get => this.endDate;
      set
      {
        this.endDate = value.ConvertKind(DateTimeKind.Utc);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MinHeading
    {
      get => this.minHeading;
      set
      {
        // Headings are clamped to 0 to 360, so 400 becomes 360 and −5 becomes 0; the azimuth, sun
        // azimuth and swath direction setters clamp the same way.
        this.minHeading = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MaxHeading
    {
      get => this.maxHeading;
      set
      {
        this.maxHeading = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MinAzimuth_TarToSat
    {
      get => this.minAzimuth;
      set
      {
        this.minAzimuth = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MaxAzimuth_TarToSat
    {
      get => this.maxAzimuth;
      set
      {
        this.maxAzimuth = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MinElevation_TarToSat
    {
      get => this.minElevationTarToSat;
      set
      {
        // Elevations are clamped to −90 to 90, so 95 becomes 90; the sun elevation setters clamp
        // the same way.
        this.minElevationTarToSat = Math.Max(Math.Min(value, 90.0), -90.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MaxElevation_TarToSat
    {
      get => this.maxElevationTarToSat;
      set
      {
        this.maxElevationTarToSat = Math.Max(Math.Min(value, 90.0), -90.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MinGsd
    {
      get => this.minGsd;
      set
      {
        // No range check; any value is passed to the filter settings.
        this.minGsd = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MaxGsd
    {
      get => this.maxGsd;
      set
      {
        this.maxGsd = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MinSunAzimuth
    {
      get => this.minSunAzimuth;
      set
      {
        this.minSunAzimuth = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MaxSunAzimuth
    {
      get => this.maxSunAzimuth;
      set
      {
        this.maxSunAzimuth = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MinSunElevation
    {
      get => this.minSunElevation;
      set
      {
        this.minSunElevation = Math.Max(Math.Min(value, 90.0), -90.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public double MaxSunElevation
    {
      get => this.maxSunElevation;
      set
      {
        this.maxSunElevation = Math.Max(Math.Min(value, 90.0), -90.0);
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public TimeSpan StartTimeUtc
    {
      get => this.startTime;
      set
      {
        // Values of 24 hours or more are ignored without invalidating, so 25:00 leaves the window
        // unchanged.
        if (!(value.TotalHours < 24.0))
          return;
        this.startTime = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public TimeSpan EndTimeUtc
    {
      get => this.endTime;
      set
      {
        if (!(value.TotalHours < 24.0))
          return;
        this.endTime = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public bool MaxOffNadir
    {
      get => this.maxOffNadir;
      set
      {
        this.maxOffNadir = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public int MaxCloudCover
    {
      get => this.maxCloudCover;
      set
      {
        // No range check; GetPaths compares it with the truncated cloud value.
        this.maxCloudCover = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public bool FilterObstructed
    {
      get => this.filterObstructed;
      set
      {
        this.filterObstructed = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public bool FilterInShadow
    {
      get => this.filterInShadow;
      set
      {
        this.filterInShadow = value;
        this.Invalidate();
      }
    }

    [SopTargetLayer.FilterPropGrid]
    [Category("Filter")]
    public bool ComputeViewshedAndShadows
    {
      get => this.computeViewshedAndShadows;
      set
      {
        this.computeViewshedAndShadows = value;
        this.Invalidate();
      }
    }

    [PropGrid]
    [Category("General")]
    public double TimeStepSeconds
    {
      get => this.timeStep;
      set
      {
        // Out-of-range values keep the old step but still invalidate; setting 0 keeps 10 s and
        // recomputes anyway. MinPathSeconds and SwathLength follow the same pattern.
        if (value > 0.0 && value <= 100.0)
          this.timeStep = value;
        this.Invalidate();
      }
    }

    [PropGrid]
    [Category("General")]
    public double MinPathSeconds
    {
      get => this.minPathSeconds;
      set
      {
        if (value >= 0.0)
          this.minPathSeconds = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// A plain property without invalidation; it takes effect on the next draw, export or hit test.
    /// </summary>
    [PropGrid]
    [Category("General")]
    public bool ShowSwath { get; set; } = true;

    [PropGrid]
    [Category("General")]
    public double SwathLength
    {
      get => this.swathLength;
      set
      {
        if (value > 0.0)
          this.swathLength = value;
        this.Invalidate();
      }
    }

    [PropGrid]
    [Category("General")]
    public bool ManualSwathDirection
    {
      get => this.manualSwathDirection;
      set
      {
        this.manualSwathDirection = value;
        this.Invalidate();
      }
    }

    [PropGrid]
    [Category("General")]
    public double SwathDirection
    {
      get => this.swathDirection;
      set
      {
        this.swathDirection = Math.Max(Math.Min(value, 360.0), 0.0);
        this.Invalidate();
      }
    }

    [PropGrid]
    [Category("General")]
    public bool ShowPotentialSwathLeftRight
    {
      get => this.showPotentialSwathLeftRight;
      set
      {
        // Changing this recomputes all passes, since it is part of the invalidating properties.
        this.showPotentialSwathLeftRight = value;
        this.Invalidate();
      }
    }

    [PropGrid]
    [Category("General")]
    public bool ShowCoverageArea
    {
      get => this.showCoverageArea;
      set
      {
        // Only the point table selection is refreshed, so the highlighted coverage areas follow
        // the new setting without recomputing.
        this.showCoverageArea = value;
        this.pointTableForm?.UserControl?.SelectionChanged(false, false);
      }
    }

    public override PackCapabilities PackCapabilities
    {
      get => PackCapabilities.GetDefaultPackCapabilities(this, true);
    }

    /// <summary>
    /// Temporarily rewrites fields for pack-and-go and restores them in finally. Binary storage
    /// turns DaysAhead into a fixed range from today to daysAhead plus one days later; unless only
    /// connection info is packed, the satellites are copied with their orbital element URL replaced
    /// by a packed file. Fields are written directly so no invalidation fires.
    /// </summary>
    public override XmlNode ExportLayerToXml(
      LayerExportImportSettings exportSettings,
      XmlDocument XmlDoc,
      int ID)
    {
      SopLayerSatelliteInformation[] informationArray = null;
      bool switchedToFixed = false;
      DateTime dateTime1 = this.startDate;
      DateTime dateTime2 = this.endDate;
      try
      {
        PackAndGoSettings settings = exportSettings as PackAndGoSettings;
        if (settings != null)
        {
          if (settings.IsBinaryStorage && this.timeRange == SopTargetLayer.SopTimeRange.DaysAhead)
          {
            switchedToFixed = true;
            this.timeRange = SopTargetLayer.SopTimeRange.Fixed;
            this.startDate = DateTime.Today;
            this.endDate = this.startDate.AddDays(this.daysAhead + 1.0);
          }
          if (!settings.GetPackAndGoLayerSettings(this).ConnectionInfoOnly)
          {
            informationArray = this.Satellites;
            SopLayerSatelliteInformation[] satelliteInformationArray = new SopLayerSatelliteInformation[informationArray.Length];
            for (int index = 0; index < informationArray.Length; ++index)
            {
              satelliteInformationArray[index] = informationArray[index].CreateCopy();
              satelliteInformationArray[index].TleUrl = settings.PackFile(satelliteInformationArray[index].TleUrl, "Resources");
            }
            this.satellites = satelliteInformationArray;
          }
        }
        return base.ExportLayerToXml(exportSettings, XmlDoc, ID);
      }
      finally
      {
        if (informationArray != null)
          this.satellites = informationArray;
        if (switchedToFixed)
        {
          this.timeRange = SopTargetLayer.SopTimeRange.DaysAhead;
          this.startDate = dateTime1;
          this.endDate = dateTime2;
        }
      }
    }

    /// <summary>
    /// The layer is built from its name and point geometry, then the remaining properties are read
    /// from the XML.
    /// </summary>
    public static BaseLayer ImportLayerFromXml(
      LayerExportImportSettings importSettings,
      XmlNode xmlNode,
      ImportErrorLogger errorLogger)
    {
      string name = ResLibGoStrings.unnamed;
      XmlHelper.importAttribute<string>(importSettings, xmlNode, "Name", ref name, errorLogger);
      DGeometry dgeometry = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger);
      DPoint targetPoint = dgeometry is DPoint ? (DPoint) dgeometry : null;
      SopTargetLayer layer = new SopTargetLayer(importSettings.Main, name, targetPoint);
      layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
      return layer;
    }

    /// <summary>
    /// KML and GeoPackage/shape export of the layer itself are disabled; the KML style method
    /// throws accordingly.
    /// </summary>
    public override bool AllowKmlExport => false;

    protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

    public override bool AllowGpkgShapeExport => false;

    [PropGrid]
    [Category("Symbology3D")]
    [Browsable(false)]
    public float LabelPriority3D
    {
      get => this.labelPriority3D;
      set => this.labelPriority3D = value;
    }

    [PropGrid]
    [Category("Symbology3D")]
    [Browsable(false)]
    public bool HideLabelWithSymbol
    {
      get => this.hideLabelWithSymbol;
      set => this.hideLabelWithSymbol = value;
    }

    /// <summary>
    /// A degenerate box at the target's 3D position.
    /// </summary>
    public override QUARONEX.LibGo.Vector.DBoundingBox WorldBBox
    {
      get
      {
        var p = this.Point3D;
        return new QUARONEX.LibGo.Vector.DBoundingBox(in p, in p);
      }
    }

    public override void PropValueEdited(PropBag.APropSpec spec)
    {
      // The label cache is dropped so text and style are rebuilt; an existing symbol resource is
      // replaced to match the edited symbology.
      MiscHelpers.Dispose(ref labelCache);
      base.PropValueEdited(spec);

      if (pointSymbolResource != null)
      {
        SetSymbologyResource(Main.View3dExtension?.Session);
      }
    }

    /// <summary>
    /// The layer holds one usage of the symbol resource at a time; the usage obtained for the
    /// current 3D symbol replaces the old one, and disposeResources releases the last.
    /// </summary>
    protected void SetSymbologyResource(View3DSession session)
    {
      SharedUsage<MultiPointSymbol3DResource> newRes = session.Content.GetSymbolResource(Symbology.PointSymbol3D);
      MiscHelpers.Dispose(ref pointSymbolResource);
      pointSymbolResource = newRes;
    }

    protected override void render(ViewSettings view, ID3D11DeviceContext context)
    {
      // The target does not render into shadow maps.
      if (view.vpType == VPType.vpShadowMap) return;

      GlobalCoordTransform transform = view.Transform;
      ref DVector3 vOrigin = ref view.vOrigin;
      DVector3 position = Point3D;
      // The world position is converted relative to the view origin, as the symbol renderer
      // expects local coordinates.
      Vector3 posLocal = transform.getLocalFromWorld(in vOrigin, in position);

      SymbolRenderOptions pointSymbolRenderOptions = new SymbolRenderOptions
      {
        DistanceCheck = true,
        LoadedLocalExtentMaxLenThousands = view.Transform.LoadedLocalExtentMaxLenThousands
      };

      pointSymbolRenderOptions.SetScale(Vector3.One);
      pointSymbolRenderOptions.SetRotation();

      SymbolRenderData pointSymbolData = new SymbolRenderData();

      BufferedInstanceRenderer selectionBoxInstRend = view.RenderOptions.SelectionBoxInstanceRenderer;

      bool showSelection = false;
      Label3D point3dLabel = null;
      if (view.vpType != VPType.vpShadowMap)
      {
        showSelection = isSelected;
        if (base.Symbology.ShowLabel3D)
        {
            // The cache reads text, priority and symbology through lambdas, so later changes are
            // picked up until the cache is disposed.
            if (labelCache == null)
              labelCache = new SingleLabelCache(view.Content, _ => GetReplacedText(), _ => LabelPriority3D, _ => Symbology);
            point3dLabel = labelCache.GetLabel();
        }
      }

      pointSymbolRenderOptions.DetermineBBox = true;
      pointSymbolRenderOptions.DoNotRenderIfHeadInside = true;

      if (pointSymbolResource == null)
      {
        SetSymbologyResource(Main.View3dExtension.Session);
      }

      var res = pointSymbolResource.Resource;
      pointSymbolRenderOptions.SetPosition(posLocal);
      BoundingBox bbox = default;
      // The point symbol is rendered with shadows and viewshed off and reports whether it was
      // drawn and its bounding box.
      bool renderedPoint = res.Render(view, context, view.EffectMode.WithShadowOrViewshed(false), ref pointSymbolRenderOptions, ref pointSymbolData, out bbox);

      if (point3dLabel != null)
      {
        // The label is added when the symbol is within its distance range, or regardless when
        // hideLabelWithSymbol is off.
        if (pointSymbolData.IsInDistanceRange || !hideLabelWithSymbol)
        {
          if (view.ProcessAllLabels || point3dLabel.GetState(0))
            point3dLabel.Add(SymbolCacheInstance.DefaultSymbolCacheInstance, view, context, ref pointSymbolRenderOptions.Position, ref bbox, 0);
        }
      }

      if (showSelection)
      {
        // When the symbol produced no box, a box of five pixels around the position is used and
        // its visibility decided by a frustum test.
        if (bbox.IsEmpty())
        {
          float size = 5 * view.GetToPixelFactor(pointSymbolRenderOptions.Position);
          bbox = new BoundingBox(pointSymbolRenderOptions.Position.Subtracted(size), pointSymbolRenderOptions.Position.Added(size));
          renderedPoint = Collision.FrustumIntersectsBox(ref view.Frustum, ref bbox);
        }

        if (renderedPoint)
        {
          // The instance matrix scales a unit box to the bounding box size and moves it to its
          // minimum corner; a box from (0,0,0) to (2,2,2) gives scale 2.
          Vector3 scaling = bbox.Max - bbox.Min;
          InstanceMatrix mat = default;
          InstanceMatrix.ScalingTranslation(ref scaling, ref bbox.Min, out mat);
          selectionBoxInstRend.DrawInstanceBuffered(view, context, view.EffectMode.NoShadowOrViewshed(), ref mat);
        }
      }
    }

    protected override void disposeResources()
    {
      MiscHelpers.Dispose(ref labelCache);
      MiscHelpers.Dispose(ref pointSymbolResource);
    }

    /// <summary>
    /// Tests the point symbol first, then the label, then in approximate mode a five-pixel box
    /// around the position. On a hit the layer is returned with the distance along the ray.
    /// </summary>
    public override BaseLayer Intersect(ViewSettings view, in QUARONEX.LibViewer.View3D.Helpers.DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
    {
      DVector3 dvector3 = this.Point3D;
      Vector3 fromWorld = view.Transform.getLocalFromWorld(in view.vOrigin, in dvector3);
      Ray localFromWorld1 = view.Transform.getLocalFromWorld(in view.vOrigin, in ray);
      closestii = IntersectInformation.NoIntersection;
      BaseLayer baseLayer = null;
      float distance = 0.0f;
      Label3D label = null;
      bool includeLabels = (isecMode & IntersectMode.Labels) != 0;
      if (this.Symbology.ShowLabel3D && includeLabels)
      {
        if (this.labelCache == null)
          this.labelCache = new SingleLabelCache(view.Content, _ => this.GetReplacedText(), _ => this.LabelPriority3D, _ => this.Symbology);
        label = this.labelCache.GetLabel();
      }
      bool isSelection = (isecMode & IntersectMode.Approx) != 0;
      SymbolRenderOptions symbolRenderOptions = new SymbolRenderOptions
      {
        DistanceCheck = true,
        LoadedLocalExtentMaxLenThousands = view.Transform.LoadedLocalExtentMaxLenThousands
      };

      symbolRenderOptions.DetermineBBox = true;
      symbolRenderOptions.DoNotRenderIfHeadInside = true;

      symbolRenderOptions.SetScale(Vector3.One);
      symbolRenderOptions.SetRotation();

      SymbolRenderData info = new SymbolRenderData();
      if (pointSymbolResource == null)
        SetSymbologyResource(Main.View3dExtension.Session);
      var res = pointSymbolResource.Resource;
      symbolRenderOptions.SetPosition(fromWorld);
      BoundingBox bbox = default;
      Ray ray1 = localFromWorld1;
      bool hit = res.Intersects(view, ref symbolRenderOptions, ref info, out bbox, ref ray1, out distance) && (double) distance <= closestii.Dist;
      if (!hit && label != null)
        hit = label.Intersects(SymbolCacheInstance.DefaultSymbolCacheInstance, view, ref ray1, ref fromWorld, ref bbox, out distance) && (double) distance <= closestii.Dist;
      if (!hit && isSelection && bbox.IsEmpty())
      {
        float pickRadius = 5f * view.GetToPixelFactor(symbolRenderOptions.Position);
        bbox = new BoundingBox(symbolRenderOptions.Position.Subtracted(pickRadius), symbolRenderOptions.Position.Added(pickRadius));
        hit = Collision.RayIntersectsBox(ref ray1, ref bbox, out distance) && (double) distance <= closestii.Dist;
      }
      if (hit)
      {
        baseLayer = this;
        closestii = new IntersectInformation(in ray, (double)distance, null);
      }
      return baseLayer;
    }

    private double[] GetMinElevationAngles()
    {
      // Computed once and reused until a target move or a viewshed quality change clears it.
      if (this.minElevationAngles == null)
      {
        using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoDataStrings.Computing_minimal_elevation_angles, (CancellationValue) true, null, null, LogLevel.Trace, null))
          this.minElevationAngles = this.CalculateMinElevationAngles(processInfo);
      }
      return this.minElevationAngles;
    }

    /// <summary>
    /// Runs under the manager lock and records the quality used. The result holds 360 ×
    /// oversampling terrain horizon angles in degrees, sample i at azimuth i/length × 360°;
    /// oversampling 4 gives 1440 samples, 0.25° apart. Without a DEM mosaic, or with the target
    /// outside it, all angles stay 0, a flat horizon.
    /// </summary>
    private double[] CalculateMinElevationAngles(ProcessInfo processInfo)
    {
      using (this.Main.CreateLock())
      {
        this.usedViewshedQuality = new ViewshedQuality?(this.Main.ViewingSettings.ViewshedQuality);
        ViewshedQualitySetting viewshedQuality = ViewShed.ViewshedQualities[this.usedViewshedQuality.Value];
        double[] listElevationAngleTarDsm = new double[(int) (360f * viewshedQuality.Oversampling)];
        SharedUsageOffer<ManagedRasterLevels> rasterDsmUsage = this.Main.GetDemMosaic(SpatRefHelpers.GcsWgs84);
        if (rasterDsmUsage != null)
        {
          DVector3 src = this.Point3D;
          if (this.Main.ToWgs84Transform != null)
            src = this.Main.ToWgs84Transform.Transform3D(src);
          ref readonly Extent local = ref rasterDsmUsage.Resource.FullRasterInfo.Extent;
          DVector2 pnt = src.getVec2();
          if (local.isPointInside(ref pnt))
          {
            BandStats stats = rasterDsmUsage.Resource.GetFullRaster()[0].TryGetStats(processInfo, true, false, GetStatsMode.Approx);
            // Approximate statistics are widened by half their range on both sides; min 100 and
            // max 500 become −100 and 700.
            double max = stats.max + (stats.isApprox ? (stats.max - stats.min) * 0.5 : 0.0);
            double min = stats.min - (stats.isApprox ? (stats.max - stats.min) * 0.5 : 0.0);
            // The DEM extent in degrees is converted to metres at its centre latitude to get its
            // diagonal.
            DVector2 meterDegreeScale = SpatRefHelpers.GetMeterDegreeScale(rasterDsmUsage.Resource.FullRasterInfo.Extent.Center.Y);
            double width = rasterDsmUsage.Resource.FullRasterInfo.Extent.Width * meterDegreeScale.X;
            double height = rasterDsmUsage.Resource.FullRasterInfo.Extent.Height * meterDegreeScale.Y;

            // The search distance is the smallest of the DEM diagonal, 200 km and the maximum view
            // distance for the target height and terrain range.
            double maxCalcDistance = Math.Min(Math.Min(Math.Sqrt(width * width + height * height), 200000.0), ViewShed.GetMaxViewDistance(src.Z, min, max));
            ObserverPosition observerPosition = new ObserverPosition(src);
            double progressStep = 1.0 / listElevationAngleTarDsm.Length;
            using (IProgressBar al = processInfo.Pbc?.Create(ResLayerProperties.Viewshed_DisplayName, ProgressStyle.AvailableProgress))
            {
              // Each iteration writes only its own slot, so no locking is needed; the angle is
              // converted from radians to degrees.
              Parallel.For(0, listElevationAngleTarDsm.Length, i =>
              {
                listElevationAngleTarDsm[i] = 57.29577951308232 * ViewShed.CalculateMinElevation(i / (double) listElevationAngleTarDsm.Length * (Math.PI * 2.0), observerPosition.RectangularPosition, observerPosition.GeographicPosition, rasterDsmUsage, maxCalcDistance, viewshedQuality.SegmentPixelCount, viewshedQuality.Oversampling);
                al.IncrementProgress(progressStep);
              });
            }
          }
        }
        return listElevationAngleTarDsm;
      }
    }

    /// <summary>
    /// Reuses the open sky-plot window by refilling it; otherwise builds one with the horizon
    /// polygon, a satellite group and a polar axis.
    /// </summary>
    public void CreateSkyMap(IEnumerable<SopLayerPoint> points)
    {
      try
      {
        if (this.skyMap != null)
        {
          this.FillSkyMap(this.skyMap, points);
        }
        else
        {
          DiagramViewerManager diagramViewerManager = new DiagramViewerManager(ResLibViewerExtSatOrbPropStrings.Sky_Plot + ": " + this.Name, this.Main, false, false, false, "SatOrbProbSkyMapHelp");
          diagramViewerManager.BeginTreeUpdate();
          try
          {
            this.skyMapMinElevsLayer = new PolygonLayer(diagramViewerManager, ResLibViewerExtSatOrbPropStrings.GraphicsGroupLayer_Visibility_withDEM, null, Symbology.GetDefaultPolygonSymbology("Vis", Color.Black, Color.CornflowerBlue, Color.Black));
            // 70 percent transparency keeps points under the horizon polygon visible.
            this.skyMapMinElevsLayer.Symbology.Transparency = 70;
            this.UpdateSkyMapMinElevs();
            diagramViewerManager.AddLayers(false, this.skyMapMinElevsLayer);
            GraphicsGroupLayer graphicsGroupLayer = new GraphicsGroupLayer(diagramViewerManager, ResLibViewerExtSatOrbPropStrings.GraphicsGroupLayer_Satellites);
            this.FillSkyMap(graphicsGroupLayer, points);
            diagramViewerManager.AddLayers(false, graphicsGroupLayer);
            PolarCoordinateAxisLayer coordinateAxisLayer = new PolarCoordinateAxisLayer(diagramViewerManager, null);
            coordinateAxisLayer.Symbology.ShowLabel = true;
            diagramViewerManager.AddLayers(false, coordinateAxisLayer);
            diagramViewerManager.MapControl.CellSizeRatio = 1.0;
            diagramViewerManager.DisableAxisRatioChangeButtons();
            // The plot radius is 90 minus elevation, so the zenith is at the centre and the
            // horizon at radius 90, which the −90 to 90 extent covers.
            Extent skyExtent = new Extent(-90.0, -90.0, 90.0, 90.0);
            diagramViewerManager.ZoomTo(ref skyExtent, null);
            diagramViewerManager.ResetExtentQueue();
            diagramViewerManager.UndoRedoManager.ClearUndoRedos();
            diagramViewerManager.Form.ShowOnTopOf(this.Main.Form);
            // Closing the window clears both fields, so the next request builds a new window.
            diagramViewerManager.Form.FormClosed += (sender, args) =>
            {
              this.skyMap = null;
              this.skyMapMinElevsLayer = null;
            };
            this.skyMap = graphicsGroupLayer;
          }
          finally
          {
            diagramViewerManager.EndTreeUpdate();
          }
        }
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }

    /// <summary>
    /// Draws the terrain horizon as a polar ring: x is (90 − angle)·sin(azimuth) and y is (90 −
    /// angle)·cos(azimuth), north up and east right; a 10° angle at azimuth 90° gives (80, 0). The
    /// extra vertex repeats the first to close the ring.
    /// </summary>
    private void UpdateSkyMapMinElevs()
    {
      DMultiPolygon dmultiPolygon = null;
      double[] minElevationAngles = this.GetMinElevationAngles();
      if (minElevationAngles != null)
      {
        ImmutableArrayFixedSizeBuilder<DVector2> vertices = new ImmutableArrayFixedSizeBuilder<DVector2>(minElevationAngles.Length + 1);
        for (int index = 0; index < minElevationAngles.Length; ++index)
        {
          double azimuth = index * (Math.PI * 2.0) / minElevationAngles.Length;
          double minElevationAngle = minElevationAngles[index];
          double x = (90.0 - minElevationAngle) * Math.Sin(azimuth);
          double y = (90.0 - minElevationAngle) * Math.Cos(azimuth);
          vertices[index] = new DVector2(x, y);
        }
        vertices[vertices.Length - 1] = vertices[0];
        dmultiPolygon = new DMultiPolygon(vertices.MoveToImmutable(), null);
      }
      this.skyMapMinElevsLayer.Geometry = dmultiPolygon;
    }

    /// <summary>
    /// Clears the group, optionally refreshes the horizon polygon and adds one collapsed sub-group
    /// per satellite. Each point becomes a layer named by its UTC time, placed by target elevation
    /// and azimuth in degrees; elevation 45° at azimuth 180° gives (0, −45).
    /// </summary>
    private void FillSkyMap(
      GraphicsGroupLayer graphicsGroup,
      IEnumerable<SopLayerPoint> points,
      bool updateMinElevs = true)
    {
      DiagramViewerManager main = (DiagramViewerManager) graphicsGroup.Main;
      main.BeginTreeUpdate();
      try
      {
        main.RemoveLayers(graphicsGroup.SubNodes.ToArray<BaseLayer>());
        if (updateMinElevs)
          this.UpdateSkyMapMinElevs();
        Dictionary<SopLayerSatelliteInformation, GraphicsGroupLayer> dictionary = new Dictionary<SopLayerSatelliteInformation, GraphicsGroupLayer>();
        foreach (SopLayerPoint point in points)
        {
          GraphicsGroupLayer layer;
          if (!dictionary.TryGetValue(point.SatProps, out layer))
          {
            layer = new GraphicsGroupLayer(main, point.SatProps.SatelliteName);
            dictionary.Add(point.SatProps, layer);
          }
          double targetElevation = point.SopPoint.TargetElevation;
          double toSatAzimuth = point.SopPoint.TargetAzimuth;
          double x = (90.0 - targetElevation) * Math.Sin(toSatAzimuth * Math.PI / 180.0);
          double y = (90.0 - targetElevation) * Math.Cos(toSatAzimuth * Math.PI / 180.0);
          Symbology pointSymbology = point.SatProps.PointSymbology.CreateCopy();
          // The satellite's point symbology is copied before scaling so the map symbols keep their
          // size.
          pointSymbology.SymbolScale = 0.7f;
          PointLayer pointLayer = new PointLayer(main, point.Time_UTC, new DPoint(x, y, null), pointSymbology);
          pointLayer.Description = point.SatProps.SatelliteName;
          layer.SubNodes.Add(pointLayer);
        }
        foreach (GraphicsGroupLayer graphicsGroupLayer in dictionary.Values)
        {
          graphicsGroup.SubNodes.Add(graphicsGroupLayer);
          main.MapControl.SetExpanded(graphicsGroupLayer, false);
        }
      }
      finally
      {
        main.EndTreeUpdate();
      }
    }

    /// <summary>
    /// Cached until the passes change; uses every point of active satellites and the terrain
    /// horizon angles.
    /// </summary>
    public List<DopValue> GetDops()
    {
      if (this.dops == null)
      {
        using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoDataStrings.Computing_DOP_values, (CancellationValue) true, null, null, LogLevel.Trace, null))
          this.dops = DOPHelpers.CalculateDopValuesForVisibleSatellites(processInfo, this.GetPaths().Values.SelectMany<List<SopLayerPath>, SopLayerPoint>(p => p.SelectMany<SopLayerPath, SopLayerPoint>(t => t.Points)).Select<SopLayerPoint, SopPoint>(p => p.SopPoint), this.GetMinElevationAngles());
      }
      return this.dops;
    }

    public void ShowDopDiagram()
    {
      try
      {
        this.dopDiagramViewerManager?.CloseMainForm();
        List<DopValue> dops = this.GetDops();
        // Fewer than two values cannot form a line, so no window is shown; any previous window was
        // already closed.
        if (dops.Count <= 1)
          return;
        this.dopDiagramViewerManager = new DiagramViewerManager(ResLibViewerExtSatOrbPropStrings.DOP_Values, this.Main, false, true, true, "SatOrbProbDopValuesHelp");
        this.dopDiagramViewerManager.BeginTreeUpdate();
        try
        {
          Extent empty = Extent.Empty;
          ImmutableArrayFixedSizeBuilder<DVector2> vertices1 = new ImmutableArrayFixedSizeBuilder<DVector2>(dops.Count);
          ImmutableArrayFixedSizeBuilder<DVector2> vertices2 = new ImmutableArrayFixedSizeBuilder<DVector2>(dops.Count);
          ImmutableArrayFixedSizeBuilder<DVector2> vertices3 = new ImmutableArrayFixedSizeBuilder<DVector2>(dops.Count);
          ImmutableArrayFixedSizeBuilder<DVector2> vertices4 = new ImmutableArrayFixedSizeBuilder<DVector2>(dops.Count);
          ImmutableArrayFixedSizeBuilder<DVector2> vertices5 = new ImmutableArrayFixedSizeBuilder<DVector2>(dops.Count);
          ImmutableArrayFixedSizeBuilder<DVector2> vertices6 = new ImmutableArrayFixedSizeBuilder<DVector2>(dops.Count);
          // Each point uses the time position as x and the value as y, giving six series: five DOP
          // kinds and the visible satellite count.
          for (int index = 0; index < dops.Count; ++index)
          {
            DopValue dopValue = dops[index];
            double position = CoordinateAxisXTimeLayer.GetPosition(dopValue.Time);
            vertices1[index] = new DVector2(position, dopValue.GDOP);
            vertices2[index] = new DVector2(position, dopValue.PDOP);
            vertices3[index] = new DVector2(position, dopValue.HDOP);
            vertices4[index] = new DVector2(position, dopValue.VDOP);
            vertices5[index] = new DVector2(position, dopValue.TDOP);
            vertices6[index] = new DVector2(position, dopValue.VisibleSatellites);
          }
          Symbology lineSymbology1 = Symbology.GetDefaultLineSymbology("GDOP", Color.Red);
          PolylineLayer layer1 = new PolylineLayer(this.dopDiagramViewerManager, "GDOP", new DPolyline(new DLine(vertices1.MoveToImmutable(), null)), lineSymbology1);
          this.dopDiagramViewerManager.AddLayers(layer1);
          Extent extent = layer1.GetMapExtent();
          empty.Union(ref extent);
          Symbology lineSymbology2 = Symbology.GetDefaultLineSymbology("PDOP", Color.Blue);
          PolylineLayer layer2 = new PolylineLayer(this.dopDiagramViewerManager, "PDOP", new DPolyline(new DLine(vertices2.MoveToImmutable(), null)), lineSymbology2);
          this.dopDiagramViewerManager.AddLayers(layer2);
          extent = layer2.GetMapExtent();
          empty.Union(ref extent);
          Symbology lineSymbology3 = Symbology.GetDefaultLineSymbology("HDOP", Color.Green);
          PolylineLayer layer3 = new PolylineLayer(this.dopDiagramViewerManager, "HDOP", new DPolyline(new DLine(vertices3.MoveToImmutable(), null)), lineSymbology3);
          this.dopDiagramViewerManager.AddLayers(layer3);
          extent = layer3.GetMapExtent();
          empty.Union(ref extent);
          Symbology lineSymbology4 = Symbology.GetDefaultLineSymbology("VDOP", Color.DarkOrange);
          PolylineLayer layer4 = new PolylineLayer(this.dopDiagramViewerManager, "VDOP", new DPolyline(new DLine(vertices4.MoveToImmutable(), null)), lineSymbology4);
          this.dopDiagramViewerManager.AddLayers(layer4);
          extent = layer4.GetMapExtent();
          empty.Union(ref extent);
          Symbology lineSymbology5 = Symbology.GetDefaultLineSymbology("TDOP", Color.Gray);
          PolylineLayer layer5 = new PolylineLayer(this.dopDiagramViewerManager, "TDOP", new DPolyline(new DLine(vertices5.MoveToImmutable(), null)), lineSymbology5);
          this.dopDiagramViewerManager.AddLayers(layer5);
          extent = layer5.GetMapExtent();
          empty.Union(ref extent);
          Symbology lineSymbology6 = Symbology.GetDefaultLineSymbology("Visible Satellites", Color.Black);
          PolylineLayer layer6 = new PolylineLayer(this.dopDiagramViewerManager, ResLibViewerExtSatOrbPropStrings.Visible_Satellites, new DPolyline(new DLine(vertices6.MoveToImmutable(), null)), lineSymbology6);
          this.dopDiagramViewerManager.AddLayers(layer6);
          CoordinateAxisXTimeLayer coordinateAxisLayer = new CoordinateAxisXTimeLayer(this.dopDiagramViewerManager.MapControl, null, null);
          coordinateAxisLayer.StartDate = dops.Min<DopValue, DateTime>(p => p.Time);
          this.dopDiagramViewerManager.AddLayers(coordinateAxisLayer);
          extent = layer6.GetMapExtent();
          empty.Union(ref extent);
          this.dopDiagramViewerManager.MapControl.TreeViewAdv.ClearSelection();
          // Without an extent the axis ratio is 1; otherwise it is the nice number of width over
          // height halved, with NaN or values from 0.9 to 1.1 set to 1.
          if (empty.isEmpty)
          {
            this.dopDiagramViewerManager.MapControl.CellSizeRatio = 1.0;
          }
          else
          {
            double ratio = MiscHelpers.GetNiceNumber(empty.Width / empty.Height) / 2.0;
            if (double.IsNaN(ratio) || ratio >= 0.9 && ratio <= 1.1)
              ratio = 1.0;
            this.dopDiagramViewerManager.MapControl.CellSizeRatio = ratio;
          }
          this.dopDiagramViewerManager.ZoomToFullExtent(this.dopDiagramViewerManager.MapControl);
          Extent fullExtent = this.dopDiagramViewerManager.MapControl.MapInfo.Extent;
          fullExtent.Expand(1.0, 1.3, true);
          this.dopDiagramViewerManager.SetMapExtent(ref fullExtent, this.dopDiagramViewerManager.MapControl);
          this.dopDiagramViewerManager.ResetExtentQueue();
          this.dopDiagramViewerManager.UndoRedoManager.ClearUndoRedos();
        }
        finally
        {
          this.dopDiagramViewerManager.EndTreeUpdate();
        }
        // Closing the window clears the field so ProcessChanges and the next call see no open
        // window.
        this.dopDiagramViewerManager.Form.ShowOnTopOf(this.Main.Form);
        this.dopDiagramViewerManager.Form.FormClosed += (sender, args) => this.dopDiagramViewerManager = null;
      }
      catch (OperationCanceledException ex)
      {
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }

    /// <summary>
    /// Writes the target as a WGS84 point table and adds point, swath, coverage and potential swath
    /// tables only when requested and non-empty. The sequences may be enumerated twice, once by Any
    /// and once by the export. The tables are returned open and the caller owns them.
    /// </summary>
    public List<FeatureTable> Export(
      string file,
      IEnumerable<SopLayerPoint> points,
      IEnumerable<SopLayerPath> paths,
      bool exportSwaths,
      bool exportCoverageArea,
      bool exportPotentialSwathLeftRight)
    {
      using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoDataStrings.Computing_DOP_values, (CancellationValue) true, null, null, LogLevel.Trace, null))
      {
        using (processInfo.Pbc?.Create(ResLibViewerStrings.Export, ProgressStyle.GeneralProgress))
        {
          List<FeatureTable> source = new List<FeatureTable>();
          List<DataColumn> columns = new List<DataColumn>()
          {
            DataTableHelpers.CreateColumn("Name", typeof (string), null, true),
            DataTableHelpers.CreateColumn("Lon", typeof (double), null, true),
            DataTableHelpers.CreateColumn("Lat", typeof (double), null, true),
            DataTableHelpers.CreateColumn("Height", typeof (double), null, true)
          };
          Dictionary<string, string> createdOptions;
          FeatureTable t = FeatureTableLoader.CreateLoader(file, "Target").CreateNew(GeometryType.Point, false, columns, SpatRefHelpers.GcsWgs84, SpatRefHelpers.GcsWgs84, out createdOptions, new FeatureTableCreationOptions(true, null, null));
          using (FeatureTableEditHelpers.Edit(t, true))
          {
            DVector2 dvector2 = this.Point3D.getVec2();
            if (this.Main.ToWgs84Transform != null)
              dvector2 = this.Main.ToWgs84Transform.Transform(dvector2);
            FeatureRow featureRow = t.CreateAndAttachNewFeature();
            featureRow["Name"] = this.Name;
            featureRow["Lon"] = dvector2.X;
            featureRow["Lat"] = dvector2.Y;
            // Height is the target's z as computed by Point3D, while lon and lat are the
            // WGS84-converted position.
            featureRow["Height"] = this.Point3D.Z;
            featureRow.Geometry = new DPoint(dvector2, SpatRefHelpers.GcsWgs84);
          }
          source.Add(t);
          if (points != null && points.Any<SopLayerPoint>())
            source.Add(SopLayerPoint.ExportPoints(processInfo, file, points));
          if (exportSwaths && paths != null && paths.Any<SopLayerPath>())
            source.Add(SopLayerPath.ExportPaths(processInfo, file, paths));
          if (exportCoverageArea && points != null && points.Any<SopLayerPoint>())
            source.Add(SopLayerPoint.ExportCoverageAreas(processInfo, file, points));
          if (exportPotentialSwathLeftRight && paths != null && paths.Any<SopLayerPath>())
            source.Add(SopLayerPath.ExportPotentialSwaths(processInfo, file, paths));
          return source;
        }
      }
    }

    /// <summary>
    /// Flags collected during one suspension. StartCollecting registers the batch with the layer so
    /// getOrCreateChanges merges later flags into it; StopCollecting clears that registration only
    /// if this batch is still registered, so a newer batch is not detached by an older one.
    /// </summary>
    public class SopTargetLayerChanges : CollectableChanges
    {
      private readonly SopTargetLayer sopTargetLayer;
      public bool PathsChanged;
      public bool TargetPositionChanged;
      public bool SatellitesChanged;
      public bool ActiveSatellitesChanged;
      public bool TimelineFilterChanged;
      public bool UpdateAttributeTables;

      public SopTargetLayerChanges(SopTargetLayer sopTargetLayer) => this.sopTargetLayer = sopTargetLayer;

      public override void StartCollecting()
      {
        this.sopTargetLayer._currentChanges = this;
        this.Collected = true;
      }

      public override void StopCollecting()
      {
        if (this.sopTargetLayer._currentChanges != this)
          return;
        this.sopTargetLayer._currentChanges = null;
      }

      /// <summary>
      /// Processing is delegated to the layer, which turns the flags into work.
      /// </summary>
      public override void ProcessChanges() => this.sopTargetLayer.ProcessChanges(this);
    }

    /// <summary>
    /// Fixed uses the start and end dates; DaysAhead counts from today.
    /// </summary>
    public enum SopTimeRange
    {
      Fixed,
      DaysAhead,
    }

    /// <summary>
    /// Marker placed on the filter properties; createPropBag hides every property carrying it
    /// unless the AddData extension is enabled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FilterPropGridAttribute : Attribute
    {
    }

    /// <summary>
    /// Edited in a property dialog to choose the ISO week applied by OnSetCalenderWeek.
    /// </summary>
    private class CalenderWeek
    {
      public int Year { get; set; }

      public int Week { get; set; }
    }
  }
}
