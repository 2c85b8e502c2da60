/*
 * Defines map overlay elements that draw themselves through the 2D Renderer and, where they
 * override DrawGraphics3D, through a Direct3D 11 device context, plus a cache that holds a
 * symbology's 3D point-symbol resource for one DXContent. Every element gets DrawGraphics for 2D,
 * a 3D hook that does nothing by default, and OnSpatRefChanged, which rebuilds its stored
 * coordinates in the new spatial reference. When a reprojection throws, the coordinates are set to
 * null, and each element checks them for null before drawing, so a failed element is skipped.
 * GroupElement forwards all three calls to its children in list order.
 */
using System;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.GraphicElements;

/// <summary>
/// Symbology that also lazily builds and owns a shared 3D resource for its PointSymbol3D,
/// registering itself with the DXContent it was built for so the content can release it.
/// </summary>
public class SymbologyResourceCache : Symbology, IResourceCache
{
    /// <summary>
    /// The content the cached resource belongs to; it is set only after registering with that
    /// content and cleared only after unregistering, so the two stay in step.
    /// </summary>
    private DXContent content;
    /// <summary>
    /// Symbol the resource was built from, compared by reference with PointSymbol3D to notice a
    /// replaced symbol.
    /// </summary>
    private MultiPointSymbol3D cachedPointSymbol;
    private Cached<SharedUsage<MultiPointSymbol3DResource>> cachedPointSymbolResource;

    /// <summary>
    /// On a content change the old resource is released and unregistered first, then the cache
    /// joins the new content; passing null leaves it detached with nothing cached.
    /// </summary>
    protected void checkContent(DXContent content)
    {
        if (this.content != content)
        {
            DisposeResources();
            if (content != null)
            {
                content.AddCachedResource(this);
                this.content = content;
            }
        }
    }

    public MultiPointSymbol3DResource GetPointSymbol3DResource(DXContent content)
    {
        // A different PointSymbol3D instance invalidates the resource even when the content is
        // unchanged.
        if (cachedPointSymbol != PointSymbol3D)
        {
            DisposeResources();
        }

        checkContent(content);
        // Both invalidations above set this field to null, so the resource is rebuilt only after a
        // symbol or content change, or after DisposeResources.
        if (cachedPointSymbolResource == null)
        {
            cachedPointSymbol = PointSymbol3D;
            cachedPointSymbolResource = this.content.GetSymbolResource(cachedPointSymbol);
        }

        // May return null when the shared usage or its resource is absent.
        return cachedPointSymbolResource?.Value?.Resource;
    }

    /// <summary>
    /// Releases the shared usage, then unregisters from the content; because both fields are
    /// nulled, a second call does nothing.
    /// </summary>
    public void DisposeResources()
    {
        if (cachedPointSymbolResource != null)
        {
            cachedPointSymbolResource.Value?.Dispose();
            cachedPointSymbolResource = null;
        }

        if (content != null)
        {
            content.RemoveCachedResource(this);
            content = null;
        }
    }
}

public abstract class BaseElement
{
    protected BaseElement(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public abstract void DrawGraphics(
        ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer);

    /// <summary>
    /// Elements without a 3D form keep this empty override.
    /// </summary>
    public virtual void DrawGraphics3D(ViewSettings view, ID3D11DeviceContext context)
    {
    }

    public abstract void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef);
}

/// <summary>
/// Circular editing-brush cursor: the circle shows the brush reach, the X in its middle shows the
/// mode by color, and an optional label shows the diameter.
/// </summary>
public class BrushElement : BaseElement
{
    /// <summary>
    /// Converts between meters and degrees when the map uses a geographic spatial reference.
    /// </summary>
    private const double MetersPerDegree = 111319.49079327358;

    private MapViewerManager main;
    public DPoint Center;

    public Symbology Symbology;
    public MapControl ActiveMapControl;
    /// <summary>
    /// Units depend on FeatureEditingSettings.AbsoluteBrushSize: cells when it is off, meters when
    /// it is on.
    /// </summary>
    public double BrushSize { get; set; } = 10;
    public BrushMode BrushMode;
    public Symbology AddToSymbology;
    public Symbology CutFromSymbology;
    public Symbology DisabledSymbology;

    public BrushElement(
        string name, MapViewerManager main, DPoint center, Symbology symbology) : base(
        name)
    {
        this.main = main;
        Center = center;
        Symbology = symbology;
        AddToSymbology = new Symbology
        {
            LinePen = MultiPen.CreateSimplePen("Brush Element Add To", null, System.Drawing.Color.Green, 1)
        };
        CutFromSymbology = new Symbology
        {
            LinePen = MultiPen.CreateSimplePen("Brush Element Cut From", null, System.Drawing.Color.Red, 1)
        };
        DisabledSymbology = new Symbology
        {
            LinePen = MultiPen.CreateSimplePen("Brush Element Disabled", null, System.Drawing.Color.Blue, 1)
        };
    }

    /// <summary>
    /// Returns the brush radius in map units. Relative mode multiplies by the smallest cell size,
    /// e.g. 10 × 0.5 = 5 map units; absolute mode on a geographic map turns meters into degrees,
    /// e.g. 10 / 111319.49 ≈ 0.0000898°; otherwise meters are used as map units unchanged.
    /// </summary>
    public double GetBrushSizeInMap(DrawMapInfo mapInfo)
    {
        if (!main.FeatureEditingSettings.AbsoluteBrushSize)
        {
            return BrushSize * mapInfo.MinCellSize;
        }
        if (mapInfo.SpatRef != null && mapInfo.SpatRef.IsGeographic())
        {
            return BrushSize / MetersPerDegree;
        }
        return BrushSize;
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        if (Center != null)
        {
            var sizeInMap = GetBrushSizeInMap(mapInfo);
            renderer.DrawEllipse(Center, sizeInMap, sizeInMap, mapInfo, Symbology);
            // Radius in screen pixels, never below 6: 20 map units at a cell size of 2 gives 10,
            // while 4 map units gives 2, which is raised to 6.
            float xOffset = Math.Max(6, (float)(sizeInMap / mapInfo.CellSize.X));
            // A mode that matches none of the three branches draws the circle without an X.
            if (BrushMode == BrushMode.AddTo)
            {
                renderer.DrawX(Center, mapInfo, AddToSymbology, xOffset);
            }
            else if (BrushMode == BrushMode.CutFrom)
            {
                renderer.DrawX(Center, mapInfo, CutFromSymbology, xOffset);
            }
            else if (BrushMode == BrushMode.Disabled)
            {
                renderer.DrawX(Center, mapInfo, DisabledSymbology, xOffset);
            }

            if (main.FeatureEditingSettings.ShowMeasurement)
            {
                // Converts the radius back to meters when the viewer's spatial reference is
                // geographic; this checks main.SpatialReference, not mapInfo.SpatRef.
                double metricLength = sizeInMap;
                if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
                {
                    metricLength *= MetersPerDegree;
                }

                mapInfo.MapToDPixel(Center.X, Center.Y, out double x, out double y);

                // The label shows the diameter, which is twice the radius, placed at the brush
                // center's pixel position.
                renderer.DrawLabel("d=" + SpatRefHelpers.GetMetricLengthString(metricLength * 2,
                    main.FeatureEditingSettings.LengthUnit), (float)x, (float)y, mapInfo, main.FeatureEditingSettings.CombinedSketchSymbology);
            }
        }
    }

    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        if (Center != null && !SpatRefHelpers.IsEqualOrCannotTransform(oldSpatRef, newSpatRef))
        {
            // The transform is disposed when the method returns, including the path through the
            // catch.
            using var t = SpatRefHelpers.GetReprojectionTransform(oldSpatRef, newSpatRef);
            try
            {
                Center = Center.CreateTransformedPoint(t);
            }
            catch
            {
                // Clearing Center hides the brush until a new center is assigned.
                Center = null;
            }
        }
    }
}

/// <summary>
/// One-ellipse view of MultiEllipseElement, with both radii kept in slot 0 of the radius arrays.
/// </summary>
public class EllipseElement : MultiEllipseElement
{
    public double RadiusX
    {
        get => RadiX[0];
        set => RadiX[0] = value;
    }

    public double RadiusY
    {
        get => RadiY[0];
        set => RadiY[0] = value;
    }

    public EllipseElement(
        string name, DPoint center, double radiusX, double radiusY,
        Symbology symbology) : base(name, center, new[] { radiusX },
        new[] { radiusY }, symbology)
    {
    }
}

public partial class MultiEllipseElement : BaseElement
{
    public DPoint Center;
    public double[] RadiX;
    public double[] RadiY;
    public Symbology Symbology;

    public MultiEllipseElement(
        string name, DPoint center, double[] radiX, double[] radiY,
        Symbology symbology) : base(name)
    {
        Center = center;
        RadiX = radiX;
        RadiY = radiY;
        Symbology = symbology;

        // The check runs after the fields are assigned, but a throw means the object is never
        // handed out; empty arrays pass and draw nothing.
        if (radiX.Length != radiY.Length)
        {
            throw new ArgumentException("different radiX and radiY count");
        }
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        if (Center != null)
        {
            // Every ellipse shares Center, so this draws concentric ellipses, each with its own
            // pair of radii.
            for (int i = 0; i < RadiX.Length; i++)
            {
                renderer.DrawEllipse(Center, RadiX[i], RadiY[i], mapInfo,
                    Symbology);
            }
        }
    }
}

public class GroupElement : BaseElement
{
    /// <summary>
    /// The reference is fixed but the list is mutable; callers add and remove children directly.
    /// </summary>
    public readonly System.Collections.Generic.List<BaseElement> Elements;

    public GroupElement(string name) : base(name)
    {
        Elements = new System.Collections.Generic.List<BaseElement>();
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        // Children draw in list order, so a child later in the list is drawn after the ones before
        // it.
        foreach (BaseElement element in Elements)
        {
            element.DrawGraphics(layerNodeStates, mapInfo, renderer);
        }
    }

    public override void DrawGraphics3D(ViewSettings view, ID3D11DeviceContext context)
    {
        foreach (BaseElement element in Elements)
        {
            element.DrawGraphics3D(view, context);
        }
    }

    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        foreach (BaseElement element in Elements)
        {
            element.OnSpatRefChanged(oldSpatRef, newSpatRef);
        }
    }
}

public class LabelElement : BaseElement
{
    public DPoint point;
    public Symbology Symbology;
    public string Text;

    public LabelElement(
        string name, string text, DPoint point, Symbology symbology) : base(
        name)
    {
        this.point = point;
        Symbology = symbology;
        Text = text;
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        if (point != null)
        {
            // Map coordinates are converted to screen pixels because DrawLabel takes pixel
            // positions.
            renderer.DrawLabel(Text,
                (float)mapInfo.MapToDPixelX(point.X),
                (float)mapInfo.MapToDPixelY(point.Y),
                mapInfo, Symbology);
        }
    }

    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        if (point != null && !SpatRefHelpers.IsEqualOrCannotTransform(oldSpatRef, newSpatRef))
        {

            using var t = SpatRefHelpers.GetReprojectionTransform(oldSpatRef, newSpatRef);
            try
            {
                point = point.CreateTransformedPoint(t);
            }
            catch
            {
                point = null;
            }
        }
    }
}

public class MouseCursorElement : ShapeElement
{
    public object RelatedControl;

    /// <summary>
    /// One material per element, reused across frames; only its albedo is rewritten before each
    /// draw.
    /// </summary>
    private MaterialShaderData multiCursorLineMaterial = new MaterialShaderData(Color3Ex.Red3);

    public MouseCursorElement(string name, DPoint point, Symbology symbology) : base(name, point, symbology)
    {
    }

    public override void DrawGraphics3D(ViewSettings view, ID3D11DeviceContext context)
    {
        if (geometry != null)
        {
            // Takes the line color from the 2D point symbol each frame, so symbology changes show
            // up at once.
            multiCursorLineMaterial.AlbedoFactor = Symbology.PointSymbol.GetMainColor().ToColor3();
            // Only the first point of the geometry gets the vertical line, and the shape itself is
            // not rendered in 3D.
            view.Content.DrawVerticalLine(view, context, geometry.AllPoints.First(), multiCursorLineMaterial);
        }
    }
}

public class MultiLabelElement : BaseElement
{
    public DMultiPoint points;
    public Symbology Symbology;
    public string Text;

    public MultiLabelElement(
        string name, string text, DMultiPoint points, Symbology symbology) :
        base(name)
    {
        this.points = points;
        Symbology = symbology;
        Text = text;
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        if (points != null)
        {
            // The same Text is drawn once at every point of the multipoint.
            foreach (DVector2 point in points.AllPoints)
            {
                renderer.DrawLabel(Text, 
                    (float)mapInfo.MapToDPixelX(point.X),
                    (float)mapInfo.MapToDPixelY(point.Y), 
                    mapInfo, Symbology);
            }
        }
    }

    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        if (points != null && !SpatRefHelpers.IsEqualOrCannotTransform(oldSpatRef, newSpatRef))
        {
            using var t = SpatRefHelpers.GetReprojectionTransform(oldSpatRef, newSpatRef);
            try
            {
                points = points.CreateTransformedMultiPoint(t);
            }
            catch
            {
                points = null;
            }
        }
    }
}

public class RotatedPointSymbol : BaseElement
{
    public DPoint Point;
    public Symbology Symbology;
    public float Rotation;

    public RotatedPointSymbol(string name, DPoint point, Symbology symbology, float rotation) : base(name)
    {
        Point = point;
        Symbology = symbology;
        Rotation = rotation;
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        if (Point != null)
        {
            // 2D drawing uses only X and Y, so a point without Z still appears here.
            renderer.DrawPointSymbol(Point.Vec2, mapInfo, Symbology, 1f, Rotation);
        }
    }

    public override void DrawGraphics3D(ViewSettings view, ID3D11DeviceContext context)
    {
        // 3D rendering needs a height, so a point that is not Z-aware is skipped in the 3D view.
        if (Point != null && Point.IsZAware)
        {
            ShapeElementRenderer.renderShapePoint(view, context, Point, Symbology, Rotation);
        }
    }

    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        if (Point != null && !SpatRefHelpers.IsEqualOrCannotTransform(oldSpatRef, newSpatRef))
        {
            using var t = SpatRefHelpers.GetReprojectionTransform(oldSpatRef, newSpatRef);
            try
            {
                Point = Point.CreateTransformedPoint(t);
            }
            catch
            {
                Point = null;
            }
        }
    }
}

public class RotatedPointSymbolWithHeightLabel : RotatedPointSymbol
{
    public RotatedPointSymbolWithHeightLabel(string name, DPoint point, Symbology symbology, float rotation) : base(name,
        point, symbology, rotation)
    {
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer)
    {
        base.DrawGraphics(layerNodeStates, mapInfo, renderer);

        // The height label is optional per symbology and is drawn after the symbol.
        if (Point != null && Symbology.ShowLabel)
        {
            mapInfo.MapToPixel(Point.X, Point.Y, out int x, out int y);
            // Z is rounded and given an "m" suffix, e.g. 12.6 is shown as "13m" if MathEx.Round
            // rounds to the nearest integer; the position here is in whole pixels.
            renderer.DrawLabel(MathEx.Round(Point.Z) + "m", x, y, mapInfo, Symbology);
        }
    }

    public override void DrawGraphics3D(ViewSettings view, ID3D11DeviceContext context)
    {
        base.DrawGraphics3D(view, context);
    }
}

public class ShapeElement : BaseElement
{
    public DGeometry geometry;
    public Symbology Symbology;

    public bool UseSeparateGeometry3D { get; set; }
    public DGeometry SeparateGeometry3D { get; set; }
    /// <summary>
    /// The separate 3D geometry is used only while the flag is set; otherwise 2D and 3D share one
    /// geometry.
    /// </summary>
    public virtual DGeometry geometry3D => UseSeparateGeometry3D ? SeparateGeometry3D : geometry;

    /// <summary>
    /// Clears the geometries. However, as the element is still there, you are supposed to move on and use this element for drawing.
    /// </summary>
    public void ClearGeometry()
    {
        // UseSeparateGeometry3D keeps its value, so an element built with a separate 3D geometry
        // still has geometry3D return the now-null SeparateGeometry3D.
        geometry = null;
        SeparateGeometry3D = null;
    }

    public ShapeElement(string name, DGeometry geometry, Symbology symbology) : base(name)
    {
        this.geometry = geometry;
        Symbology = symbology;
    }

    public ShapeElement(string name, DGeometry geometry, DGeometry geometry3D, Symbology symbology) : base(name)
    {
        this.geometry = geometry;
        // Setting the flag means a null geometry3D argument yields nothing in 3D instead of
        // falling back to geometry.
        UseSeparateGeometry3D = true;
        SeparateGeometry3D = geometry3D;
        Symbology = symbology;
    }

    public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates,
        DrawMapInfo mapInfo, Renderer renderer)
    {
        if (geometry != null)
        {
            renderer.DrawGeometry(geometry, mapInfo, Symbology);
        }
    }

    public override void DrawGraphics3D(ViewSettings view, ID3D11DeviceContext context)
    {
        var geometry = geometry3D;

        // Geometry without Z values is left out of the 3D view.
        if (geometry != null && geometry.IsZAware)
        {
            ShapeElementRenderer.renderShapeGeometry(view, context, geometry, Symbology);
        }
    }

    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        // Both geometry and SeparateGeometry3D are reprojected.
        if ((geometry != null || SeparateGeometry3D != null) && !SpatRefHelpers.IsEqualOrCannotTransform(oldSpatRef, newSpatRef))
        {
            using var t = SpatRefHelpers.GetReprojectionTransform(oldSpatRef, newSpatRef);
            if (geometry != null)
            {
                try
                {
                    // Each geometry is transformed on its own, so if one fails only that one
                    // becomes null and the other is kept.
                    geometry = geometry.CreateTransformed(t);
                }
                catch
                {
                    geometry = null;
                }
            }

            if (SeparateGeometry3D != null)
            {
                try
                {
                    SeparateGeometry3D = SeparateGeometry3D.CreateTransformed(t);
                }
                catch
                {
                    SeparateGeometry3D = null;
                }
            }
        }
    }
}
