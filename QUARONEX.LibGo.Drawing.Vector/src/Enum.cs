namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
///   Enumeration that is used to specify the type of the text-symbol for the attributes of the <see cref="TextSymbol" />.
/// </summary>
public enum LabelType
{
    /// <summary>
    ///   Do not display text.
    /// </summary>
    None,

    /// <summary>
    ///   Display icons as labels.
    /// </summary>
    Icon,

    /// <summary>
    ///   Display text.
    /// </summary>
    Text,

    /// <summary>
    ///   Display icons and text.
    /// </summary>
    IconAndText,

    /// <summary>
    ///   Display a text that changes from object to object (e.g. a link).
    /// </summary>
    VariableText,

    /// <summary>
    ///   Display shaded text.
    /// </summary>
    Shaded,

    /// <summary>
    ///   Display text placed along lines.
    /// </summary>
    AtLine,

    /// <summary>
    ///   Display text placed in polygons.
    /// </summary>
    AtPolygon,

    /// <summary>
    ///   Display text above the point (older saved 3D settings).
    /// </summary>
    Above,

    /// <summary>
    ///   Display text centred on the point (older saved 3D settings).
    /// </summary>
    Center
}
/// <summary>
///   Enumerations used for different display types of the labelMonitor.
/// </summary>
public enum LabelMonitorAlignment
{
    /// <summary>
    ///   Decide automatically how to specify the alignment of the labelMonitors.
    /// </summary>
    Automatic,

    /// <summary>
    ///   Horizontal alignment.
    /// </summary>
    True,

    /// <summary>
    ///   Vertical alignment.
    /// </summary>
    False
}
/// <summary>
///   Enumeration that defines point types used for visualisation.
/// </summary>
public enum PointType
{
    /// <summary>
    ///   Do not display the point.
    /// </summary>
    None,

    /// <summary>
    ///   Display the point as 3D box.
    /// </summary>
    Box,

    /// <summary>
    ///   Display the point as 3D sphere.
    /// </summary>
    Sphere,

    /// <summary>
    ///   Display the point as 2D cross.
    /// </summary>
    Cross,

    /// <summary>
    ///   Display the point as 2D quad.
    /// </summary>
    Quad,

    /// <summary>
    ///   Display the point as default point.
    /// </summary>
    /// <remarks>
    ///   The exact type may be defined externally.
    /// </remarks>
    Point,

    /// <summary>
    ///   Display the point as 3D cylinder..
    /// </summary>
    Cylinder,

    /// <summary>
    ///   Display the point as 3D pyramid.
    /// </summary>
    Pyramid,

    /// <summary>
    ///   Display the point as 3D cone.
    /// </summary>
    Cone,

    /// <summary>
    ///   Point clouds: each point a size in pixels, whatever its distance.
    /// </summary>
    IFace,

    /// <summary>
    ///   Point cloud display type (drawn by the 3D viewer's point renderer).
    /// </summary>
    SphereInstances,

    /// <summary>
    ///   Point cloud display type; the only one eye-dome lighting applies to.
    /// </summary>
    DX,

    /// <summary>
    ///   Point cloud display type (drawn by the 3D viewer's point renderer).
    /// </summary>
    BasicPoints,

    /// <summary>
    ///   Point cloud display type (drawn by the 3D viewer's point renderer).
    /// </summary>
    DX_Points,

    /// <summary>
    ///   Display the point as a single pixel dot.
    /// </summary>
    Dot,

    /// <summary>
    ///   Display the point as a filled circle facing the viewer.
    /// </summary>
    FilledCircle,

    /// <summary>
    ///   Display the point as a rectangle of constant screen size facing the viewer.
    /// </summary>
    ConstantRectangle,

    /// <summary>
    ///   Display the point with the full layer symbol.
    /// </summary>
    FullLayers,

    /// <summary>
    ///   Display the point as a multipatch.
    /// </summary>
    Multipatch
}

/// <summary>
///   Enumeration that specifies the type of the <see cref="SimplePointSymbol" />.
/// </summary>
public enum SimplePointSymbolType
{
    /// <summary>
    ///   Point is represented as circle.
    /// </summary>
    Circle,

    /// <summary>
    ///   Point is represented as rectangle.
    /// </summary>
    Rectangle,

    /// <summary>
    ///   Point is represented as regular polygon.
    /// </summary>
    RegularPolygon,

    /// <summary>
    ///   Point is represented as cross.
    /// </summary>
    Cross
}

/// <summary>
///   Enumeration that specifies the type of the <see cref="SinglePen" />.
/// </summary>
public enum SinglePenType
{
    /// <summary>
    ///   The <see cref="SinglePen" /> is simple colored.
    /// </summary>
    Simple,

    /// <summary>
    ///   The <see cref="SinglePen" /> uses a pattern of two colors.
    /// </summary>
    Pattern,

    /// <summary>
    ///   The <see cref="SinglePen" /> makes use of a <see cref="PointSymbol" />.
    /// </summary>
    PointSymbol
}
/// <summary>
///   Enumeration that specifies the unit of a size property.
/// </summary>
public enum SizeUnit
{
    /// <summary>
    ///   The <i>size</i> is specified in meters.
    /// </summary>
    Meter,

    /// <summary>
    ///   The <i>size</i> is specified in scene-coordinates (in map units).
    /// </summary>
    Scene,

    /// <summary>
    ///   The <i>size</i> is specified in pixels (points).
    /// </summary>
    Pixel
}
/// <summary>
///   Enumeration for the svyTextAlignment of a label.
/// </summary>
public enum TextAlignment
{
    /// <summary>
    ///   Alignment by <see cref="Symbology" />.
    /// </summary>
    Auto,

    /// <summary>
    ///   Align left.
    /// </summary>
    Left,

    /// <summary>
    ///   Align center.
    /// </summary>
    Center,

    /// <summary>
    ///   Align right.
    /// </summary>
    Right
}

/// <summary>
///   Enumeration for the <see cref="LineSymbol3D" />.
/// </summary>
public enum LineSymbol3DStyle
{
    /// <summary>
    ///   The <see cref="LineSymbol3D" /> appears as line.
    /// </summary>
    Simple,
    
    /// <summary>
    ///   The <see cref="LineSymbol3D" /> appears as tube.
    /// </summary>
    Tube,

    /// <summary>
    ///   The <see cref="LineSymbol3D" /> appears as flat strip facing the viewer.
    /// </summary>
    Strip,

    /// <summary>
    ///   The <see cref="LineSymbol3D" /> appears as line one pixel wide.
    /// </summary>
    PixelLine
}

/// <summary>
///   Enumeration for the <see cref="LineSymbol3D" />.
/// </summary>
public enum Material3DStyle
{
    /// <summary>
    ///   The <see cref="Material3D" /> is defined by a color.
    /// </summary>
    Color,
    
    /// <summary>
    ///   The <see cref="Material3D" /> reads just one texture from file.
    /// </summary>
    BaseTexture,
    
    /// <summary>
    ///   The <see cref="Material3D" /> reads multiple textures from files and allows to specify many properties.
    /// </summary>
    ComplexMaterial
}

/// <summary>
///   Enumeration for the <see cref="Material3D" />.
/// </summary>
public enum NormalMapConvention
{
    /// <summary>
    /// Normal map convention for the OpenGL style of encoding the green channel.
    /// </summary>
    OpenGL,
    
    /// <summary>
    /// Normal map convention for the DirectX style, whose green channel is inverted relative to
    /// OpenGL.
    /// </summary>
    DirectX
}

/// <summary>
///   Enumeration <see cref="SymbologyPropertyType" />.
/// </summary>
public enum SymbologyPropertyType
{
    /// <summary>
    ///   not specified.
    /// </summary>
    Unused,

    /// <summary>
    ///   Generic symbol property.
    /// </summary>
    Generic,

    /// <summary>
    ///   Symbol property for points.
    /// </summary>
    Point,

    /// <summary>
    ///   Symbol property for polygons.
    /// </summary>
    Polygon,

    /// <summary>
    ///   Symbol property for polylines.
    /// </summary>
    Polyline,

    /// <summary>
    ///   Symbol property for texts.
    /// </summary>
    Text,

    /// <summary>
    ///   Symbol property for images.
    /// </summary>
    Image,

    // Other names the callers use for the same kinds (the enum is not shown localized).
    /// <summary>No symbology properties.</summary>
    None = Unused, NoUI = Unused, NoSymbologyProperty = Unused, Null = Unused,
    /// <summary>Mixed or unknown geometries; a feature's own geometry picks its kind.</summary>
    FromGeometry = Generic, Unknown = Generic,
    /// <summary>Point symbols.</summary>
    Symbol = Point, PointMapSymbol = Point, DynamicPoint = Point,
    /// <summary>Fill and outline.</summary>
    PolygonSymbol = Polygon, FillAndLine = Polygon, RectangleSymbology = Polygon, FillTransparencyOutlineOutlineWidth = Polygon, ClassBreak = Polygon,
    /// <summary>Lines.</summary>
    Line = Polyline, LineString = Polyline, PolylineSymbol = Polyline, ALine = Polyline, LineSymbology = Polyline, LineColor = Polyline, LinePointLabel = Polyline, FirstPoint = Polyline,
    /// <summary>Labels.</summary>
    Label = Text,
    /// <summary>Images.</summary>
    FillColor = Image
}

/// <summary>
///   Enumeration for the <see cref="FillBrushType" />.
/// </summary>
public enum FillBrushType
{
    /// <summary>
    ///   A <see cref="FillBrushType" /> which is only filled with a single color.
    /// </summary>
    SolidFillBrush,

    /// <summary>
    ///   A <see cref="FillBrushType" /> which is only filled with a hatched color combination.
    /// </summary>
    HatchFillBrush,

    /// <summary>
    ///   A <see cref="FillBrushType" /> which is only filled with a texture.
    /// </summary>
    TextureFillBrush,

    /// <summary>
    ///   A <see cref="FillBrushType" /> that is only filled with <see cref="PointSymbol" /> instances.
    /// </summary>
    PointSymbolFillBrush
}
/// <summary>
///   Enumeration for the <see cref="TextureChannel" />.
/// </summary>
public enum TextureChannel
{
    /// <summary>
    ///   The red <see cref="TextureChannel" />.
    /// </summary>
    Red,

    /// <summary>
    ///   The green <see cref="TextureChannel" />.
    /// </summary>
    Green,

    /// <summary>
    ///   The blue <see cref="TextureChannel" />.
    /// </summary>
    Blue,

    /// <summary>
    ///   The alpha <see cref="TextureChannel" />.
    /// </summary>
    Alpha
}

/// <summary>
///   Enumeration for the <see cref="TextureAlphaMode" />.
/// </summary>
[Flags]
public enum TextureAlphaMode
{
    /// <summary>
    ///   The <see cref="TextureAlphaMode" /> ignores your alpha-value.
    /// </summary>
    Off = 0,

    /// <summary>
    ///   The <see cref="TextureAlphaMode" /> will clip off your alpha-value.
    /// </summary>
    ClipOff = 1,

    /// <summary>
    ///   The <see cref="TextureAlphaMode" /> will blend your alpha-value.
    /// </summary>
    Blend = 2,

    /// <summary>
    ///   The <see cref="TextureAlphaMode" /> will clip off and blend your alpha-value.
    /// </summary>
    BlendAndClipOff = ClipOff | Blend
}

/// <summary>
///   Enumeration for the <see cref="TextureScaleUnit" />.
/// </summary>
public enum TextureScaleUnit
{
    /// <summary>
    ///   The <see cref="TextureScaleUnit" /> corresponds to the size of the <see cref="MultiPoint" /> in meter.
    /// </summary>
    Meter,

    /// <summary>
    ///   The <see cref="TextureScaleUnit" /> corresponds to the size of the <see cref="MultiPoint" /> in object units defined by the
    ///   scale.
    /// </summary>
    Object,

    /// <summary>
    ///   The <see cref="TextureScaleUnit" /> will keep the aspect ratio of the <see cref="MultiPoint" />.
    /// </summary>
    KeepAspectRatio
}

/// <summary>
///   Enumeration for the <see cref="RestrictLabelSizeMode" />.
/// </summary>
[Serializable]
public enum RestrictLabelSizeMode : byte
{
    /// <summary>
    ///   Render label in original size.
    /// </summary>
    Off = 0,

    /// <summary>
    ///   Restrict the label size.
    /// </summary>
    Restrict = 1,

    /// <summary>
    ///   Hide labels whose size is restricted.
    /// </summary>
    Hide = 2
}

/// <summary>
///   Enumeration for the <see cref="RestrictLabelSizeFlags" />.
/// </summary>
[Flags]
[Serializable]
public enum RestrictLabelSizeFlags : byte
{
    /// <summary>
    ///   No restrictions.
    /// </summary>
    None = 0,

    /// <summary>
    ///   <see cref="RestrictLabelSizeMode.Restrict" /> - MinSize
    /// </summary>
    RestrictMin = 1,

    /// <summary>
    ///   <see cref="RestrictLabelSizeMode.Hide" /> - MinSize
    /// </summary>
    HideWhenSmaller = 2,

    /// <summary>
    ///   <see cref="RestrictLabelSizeMode.Restrict" /> or <see cref="RestrictLabelSizeMode.Hide" /> - MinSize
    /// </summary>
    MinFlags = RestrictMin | HideWhenSmaller,

    /// <summary>
    ///   <see cref="RestrictLabelSizeMode.Restrict" /> - MaxSize
    /// </summary>
    RestrictMax = 4,

    /// <summary>
    ///   <see cref="RestrictLabelSizeMode.Hide" /> - MaxSize
    /// </summary>
    HideWhenLarger = 8,

    /// <summary>
    ///   <see cref="RestrictLabelSizeMode.Restrict" /> or <see cref="RestrictLabelSizeMode.Hide" /> - MaxSize
    /// </summary>
    MaxFlags = RestrictMax | HideWhenLarger
}

/// <summary>
///   Flags to render special elements.
/// </summary>
[Flags]
public enum RendererFlag
{
    /// <summary>
    ///   Default value. The renderer renders vector symbols and the data into the script in vector format.
    ///   Images are resampled to the target scale and embedded.
    /// </summary>
    Default = 0,

    /// <summary>
    ///   With this flag the renderer doesn't cache any symbols. This means pies,
    ///   cylinders, texts, pie and area symbols and everything else which is expensive
    ///   to compute and uses the symbol cache is computed for every object instance.
    /// </summary>
    DoNotCache = 1,

    /// <summary>
    ///   With this flag the renderer uses vector graphics wherever possible.
    ///   However, some objects, e.g. vector text created from true type fonts (ttf)
    ///   are not rendered on vector surfaces by libgo. For this reason these
    ///   flags exist in case that you have a maximum-level license but do not
    ///   want to use the raster surface anyway.
    /// </summary>
    PreferVectorGraphics = 2,

    /// <summary>
    ///   By default, the renderer renders symbol images from file in the
    ///   resolution defined by the map scale, e.g. for scale 1:1000 a 300px^2 image
    ///   will be resized into 600px^2 DPI image (if dpi is equal to 300). If this flag
    ///   is set, this will not happen and the image will remain in the default
    ///   resolution (600x600). This is faster, but will look worse in general. use
    ///   it only for albums, etc.
    /// </summary>
    DoNotResampleSymbolImages = 4,

    /// <summary>
    ///   Even if you don't have a maximum-level license, you can
    ///   render all vector surfaces into raster bitmaps using this flag.
    /// </summary>
    RasterizeAll = 8,

    /// <summary>
    ///   The MapControl layer is rasterized even when rendered in any
    ///   format that is not raster (e.g. vector graphics or PCL5).This layer always
    ///   consists of raster graphics like icons above overlays. rasterizing it
    ///   at this point has some advantages e.g. the renderer
    ///   doesn't freeze until the overlays themselves are added as
    ///   raster- or gray-tone bitmaps.
    ///   In certain
    ///   cases, especially for PostScript 3, using vector graphics also results in
    ///   bigger files while being harder to edit.
    /// </summary>
    RasterizeMapControlLayer = 16,

    /// <summary>
    ///   <see cref="MapImage.DARIModeValues" />
    /// </summary>
    RasterizeShadedMap = 32,

    /// <summary>
    ///   If this flag is set, you will set the interpolation mode to NearestNeighbor while
    ///   drawing any image.
    ///   Normally the renderer uses
    ///   interpolation mode NearestNeighbor to
    ///   rotate and resize application image but
    ///   the quality isn't good because
    ///   some problems of rendering graphics in
    ///   Win Forms: In .NET, the
    ///   NearestNeighbor
    ///   mode is used through a work around
    ///   which will cause old border-pixels
    ///   to stay untouched.
    /// </summary>
    DoNotUseNearestNeighborWorkAround = 64,

    /// <summary>
    ///   Use bitmap stream instead of files for resampling of symbolimage on
    ///   server side (=performance, save disk space, clean up)
    ///   on server side
    ///   for the rendering of symbolimages
    /// </summary>
    UseBitmapStreamWorkAround = 128,

    /// <summary>
    ///   Anti-aliasing is done for every object, called update tree etc.
    ///   in graphics and bitmap object by default. This results in a
    ///   user-friendly graphics nicely rendered on screen and print-media
    ///   using the custom print-algorithms.
    ///   If want to skip
    ///   this see flag description
    /// </summary>
    DoNotAntiAlias = 256,
    
    /// <summary>
    ///  <see cref="MapImage.ConvertTextToGraphicsEnabled" />.
    /// </summary>
    ConvertTextToGraphics = 512,

    /// <summary>
    ///  Renders onto a raster target (e.g. the map texture of the 3D view), vector drawing mixed with rasterized images.
    /// </summary>
    RenderHybrid = 1024,

    /// <summary>
    ///   The target keeps a transparent background, so what is drawn can be laid over other images.
    /// </summary>
    BackgroundTransparent = 2048,

    /// <summary>
    ///   Stops drawing a layer when its data is not in the cache yet (printing waits for no tiles).
    /// </summary>
    StopWhenCacheMissing = 4096,

    /// <summary>
    ///   Prepares the shapes (geometry and symbols) before they are drawn.
    /// </summary>
    PrepareShapeDrawing = 8192,

    /// <summary>
    ///   Draws the prepared shapes.
    /// </summary>
    PrepareAndDrawShapes = 16384,

    /// <summary>
    ///   The normal rendering pass (everything that is not a shape or text pass).
    /// </summary>
    NormalRendering = 32768,

    /// <summary>
    ///   Prepares the texts (labels) before they are drawn.
    /// </summary>
    PrepareTextDrawing = 65536,

    /// <summary>
    ///   Draws the prepared texts.
    /// </summary>
    PrepareAndDrawText = 131072,

    // names callers use
    None = Default,
    DisableSymbolCaching = DoNotCache,
    DoNotAntialias = DoNotAntiAlias,
    DontSmooth = DoNotAntiAlias
}
