#if !Core
#pragma warning disable
#nullable disable
#endif

namespace QUARONEX.LibGo.Drawing.Vector.UI;

/// <summary>
///   Internal interface for a three-dimensional preview of a <see cref="PointSymbol3D" />.
/// </summary>
public interface IMultiPointSymbol3DPreviewer : IDisposable
{
    /// <summary>
    ///   Sets the <see cref="PointSymbol3D" /> to preview.
    /// </summary>
    /// <param name="multiPointSymbol">The <see cref="PointSymbol3D" /> to preview.</param>
    /// <param name="selectedSymbol">Which <see cref="PointSymbol3D" /> to show.</param>
    /// <param name="showOrigin">Wheter to show the <see cref="MultiPointSymbol3D" /> origin.</param>
    /// <param name="showSky">Whether to render a sky background in the preview.</param>
    /// <param name="setSymbolSize">Whether to set the symbol size.</param>
    /// <param name="maxOffset">Returns the absolute maxOffset, used for zoom calculations.</param>
    /// <param name="sizeX">Returns the sizeX in meters.</param>
    /// <param name="sizeY">Returns the sizeY in meters.</param>
    /// <param name="sizeZ">Returns the sizeZ in meters.</param>
    void SetSymbol(MultiPointSymbol3D multiPointSymbol, PointSymbol3D selectedSymbol, bool showOrigin, bool showSky, bool setSymbolSize, out float maxOffset, out string sizeX, out string sizeY, out string sizeZ);

    /// <summary>
    ///   Presents the rendered image.
    /// </summary>
    /// <param name="width">The width of the PictureBox to render the image to.</param>
    /// <param name="height">The height of the PictureBox to render the image to.</param>
    void Present(int width, int height);
}

/// <summary>
///   Enumeration containing the different <see cref="SymbologyPart" /> types.
/// </summary>
[Flags]
public enum SymbologyPart
{
    /// <summary>
    ///   Indicates that no <see cref="SymbologyPart" /> is specified.
    /// </summary>
    None = 0,

    /// <summary>
    ///   Indicates that a <see cref="MultiPen" /> is specified.
    /// </summary>
    LinePen = 1 << 0,

    /// <summary>
    ///   Indicates that a <see cref="LineSymbol3D" /> is specified.
    /// </summary>
    LineSymbol3D = 1 << 1,

    /// <summary>
    ///   Indicates that a <see cref="MultiBrush" /> is specified.
    /// </summary>
    FillBrush = 1 << 2,

    /// <summary>
    ///   Indicates that a <see cref="MultiPointSymbol" /> is specified.
    /// </summary>
    PointSymbol = 1 << 3,

    /// <summary>
    ///   Indicates that a <see cref="MultiPointSymbol3D" /> is specified.
    /// </summary>
    PointSymbol3D = 1 << 4,

    /// <summary>
    ///   Indicates that <see cref="Label" /> information is specified.
    /// </summary>
    Labeling = 1 << 5,
    
    /// <summary>
    ///   Indicates that <see cref="LabelPlacement3D" /> information is specified.
    /// </summary>
    LabelPlacement3D = 1 << 6,

    /// <summary>
    ///   Represents a TopMaterial3D.
    /// </summary>
    TopMaterial3D = 1 << 7,
    
    /// <summary>
    ///   Represents a SideMaterial3D.
    /// </summary>
    SideMaterial3D = 1 << 8,

    /// <summary>
    ///   Represents the texture of a 3D symbology.
    /// </summary>
    Texture = 1 << 9,

    /// <summary>
    ///   Represents the second, optional part of a symbology.
    /// </summary>
    Option2 = 1 << 10,

    /// <summary>
    ///   Represents the third, optional part of a symbology.
    /// </summary>
    Option3 = 1 << 11,

    /// <summary>
    ///   The outline of a polygon: its <see cref="LinePen" />.
    /// </summary>
    OutlineLine = LinePen, OutlineColorProperty = LinePen,

    /// <summary>
    ///   The 3D outline of a polygon: its <see cref="LineSymbol3D" />.
    /// </summary>
    _3dOutline = LineSymbol3D,
}

/// <summary>
///   Contains constants used when rendering previews of <see cref="MultiPointSymbol3D" /> instances.
/// </summary>
public static class MultiPointSymbol3DPreview
{
    /// <summary>
    ///   Represents the width of a rendered 3D <see cref="PointSymbol3D" /> preview in PCL DPIs.
    /// </summary>
    public const int PointSymbol3DSmallPreviewWidth = 32;

    /// <summary>
    ///   Represents the height of a rendered 3D <see cref="PointSymbol3D" /> preview in PCL DPIs.
    /// </summary>
    public const int PointSymbol3DSmallPreviewHeight = 32;

    /// <summary>
    ///   Represents the amount of MSAA samples (per pixel) used when rendering 3D <see cref="PointSymbol3D" /> previews.
    /// </summary>
    public const int PointSymbol3DSmallPreviewSampleCount = 4;

    /// <summary>
    ///   Represents the DPI scaling that should be used when rendering 3D <see cref="PointSymbol3D" /> previews.
    /// </summary>
    public const float PointSymbol3DSmallPreviewDpiScaling = 2.0f;
}
