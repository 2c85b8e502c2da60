/*
 * Collects every option one map draw needs into a single object: the layer tree and its check
 * states, label placement, viewshed, shading and light, anaglyph, grid, scalebar, on-screen info,
 * background colour, clip shape and worker thread count. CreateDefault reads these from a
 * MapControl, its MapViewerManager and that manager's ViewingSettings, and passes them through the
 * constructor into fields of the same names. Only Main, RenderingCore and CacheInstance are
 * readonly, so callers can still change every other field after creation. HasDemLayers is worked
 * out again from MapLayer on each read.
 */
using System.Drawing;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms;

namespace QUARONEX.LibViewer.Rendering;

public sealed class DrawMapSettings
{
    public readonly MapViewerManager Main;
    public readonly RenderingCore RenderingCore;
    public readonly SymbolCacheInstance CacheInstance;
    public BaseLayer MapLayer;
    public ILayerCheckStateProvider NodeStates;

    public LabelManagerMode LabelManagerMode;
    public int LabelShiftStepSize;
    public Index3[] PossibleLabelShifts;

    public bool DrawSelections;
    public bool ViewShed;
    public float ViewShedTargetHeight;
    public ViewshedQualitySetting ViewshedQuality;
    /// <summary>
    /// Kept as a factory rather than a raster, so the DEM mosaic is fetched only when the delegate
    /// is invoked, not when the settings are built. The result is nullable, so a caller must cope
    /// with no DEM being offered.
    /// </summary>
    public Func<SharedUsageOffer<ManagedRasterLevels>?> ViewShedDemFactory;

    public bool Shading;
    public LightSettings LightSettings;
    public bool Shadows;
    public bool Anaglyph;
    public double AnaglyphShift;
    public bool AnaglyphAreaOfView;
    public bool ShowGrid;
    public CoordinateGridSettings GridSettings;
    public bool DrawScalebar;
    public Symbology ScalebarSymbology;
    public bool ScalebarLineStyle;
    public Color ScalebarBackGroundColor;
    public bool DrawOnScreenInfo;
    public Color BackGroundColor;
    public DMultiPolygon ClipShape;
    public int WorkerThreadCount;

    /// <summary>
    /// Per-control toggles such as viewshed, shading, shadows, anaglyph, grid and scalebar come
    /// from the MapControl, while shared values come from its Main. drawSelections is passed
    /// straight through, and clipShape defaults to null.
    /// </summary>
    public static DrawMapSettings CreateDefault(MapControl mapControl, bool drawSelections,
        DMultiPolygon clipShape = null)
    {
        var main = mapControl.Main;
        // The stored ViewshedQuality setting is used as an index into ViewShed.ViewshedQualities
        // to pick the quality object. The DEM closure captures main and asks for the mosaic in the
        // WGS84 geographic system on every call. DrawOnScreenInfo is true only when the root layer
        // is a MapLayer with ShowOnScreenInfo set. The scalebar background colour comes before the
        // line-style flag to match the constructor's parameter order.
        return new DrawMapSettings(
            main,
            main.RenderingCore,
            SymbolCacheInstance.DefaultSymbolCacheInstance,
            main.RootLayer,
            mapControl.LayerNodeStates,
            main.ViewingSettings.GetLabelManagerMode(),
            main.ViewingSettings.LabelShiftStepSize,
            main.ViewingSettings.GetPossibleLabelShifts(),
            drawSelections,
            mapControl.ViewShed,
            main.ViewingSettings.TargetHeight,
            QUARONEX.LibGo.Data.Raster.Algorithms.ViewShed.ViewshedQualities[main.ViewingSettings.ViewshedQuality],
            () => main.GetDemMosaic(SpatRefHelpers.GcsWgs84),
            mapControl.Shading,
            main.RootLayer.GetLightSettings(),
            mapControl.Shadows,
            mapControl.Anaglyph,
            main.ViewingSettings.AnaglyphShift,
            main.ViewingSettings.AnaglyphAreaOfView,
            mapControl.ShowGrid,
            mapControl.CoordinateGridSettings,
            mapControl.ShowScaleBar,
            main.ViewingSettings.ScalebarSymbology,
            main.ViewingSettings.ScalebarBackgroundColor,
            main.ViewingSettings.ScalebarLineStyle,
            main.RootLayer is MapLayer mapLayer2 && mapLayer2.ShowOnScreenInfo,
            main.GetRenderingBackGroundColor(),
            clipShape,
            ApplicationInfo.WorkerThreadCount
            );
    }

    public DrawMapSettings(MapViewerManager main, RenderingCore renderingCore,
        SymbolCacheInstance cacheInstance, BaseLayer mapLayer,
        ILayerCheckStateProvider nodeStates, LabelManagerMode labelManagerMode, int labelShiftStepSize,
        Index3[] possibleLabelShifts, bool drawSelections, bool viewShed,
        float viewShedTargetHeight, ViewshedQualitySetting viewshedQuality,
        Func<SharedUsageOffer<ManagedRasterLevels>?> viewShedDemFactory,
        bool shading, LightSettings lightSettings, bool shadows, bool anaglyph,
        double anaglyphShift, bool anaglyphAreaOfView,
        bool showGrid, CoordinateGridSettings gridSettings,
        bool drawScalebar, Symbology scalebarSymbology,
        Color scalebarBackGroundColor, bool scalebarLineStyle,
        bool drawOnScreenInfo, Color backGroundColor,
        DMultiPolygon clipShape, int workerThreadCount)
    {
        Main = main;
        RenderingCore = renderingCore;
        CacheInstance = cacheInstance;
        MapLayer = mapLayer;
        NodeStates = nodeStates;
        LabelManagerMode = labelManagerMode;
        LabelShiftStepSize = labelShiftStepSize;
        PossibleLabelShifts = possibleLabelShifts;
        DrawSelections = drawSelections;
        ViewShed = viewShed;
        ViewShedTargetHeight = viewShedTargetHeight;
        ViewshedQuality = viewshedQuality;
        ViewShedDemFactory = viewShedDemFactory;
        Shading = shading;
        LightSettings = lightSettings;
        Shadows = shadows;
        Anaglyph = anaglyph;
        AnaglyphShift = anaglyphShift;
        AnaglyphAreaOfView = anaglyphAreaOfView;
        ShowGrid = showGrid;
        GridSettings = gridSettings;
        DrawScalebar = drawScalebar;
        ScalebarSymbology = scalebarSymbology;
        ScalebarBackGroundColor = scalebarBackGroundColor;
        ScalebarLineStyle = scalebarLineStyle;
        DrawOnScreenInfo = drawOnScreenInfo;
        BackGroundColor = backGroundColor;
        ClipShape = clipShape;
        WorkerThreadCount = workerThreadCount;
    }

    /// <summary>
    /// Walks the nodes that MapLayer.NodeAndRealSubNodes yields and returns true at the first
    /// RasterLayer with UseAsDem set. Other layer types and rasters not used as DEM are skipped,
    /// and an empty walk gives false. The walk repeats on every read, so keep the result if it is
    /// needed many times.
    /// </summary>
    public bool HasDemLayers
    {
        get
        {
            foreach (var node in MapLayer.NodeAndRealSubNodes)
            {
                if (node is not RasterLayer rasterLayer || !rasterLayer.UseAsDem)
                    continue;

                return true;
            }

            return false;
        }
    }
}
