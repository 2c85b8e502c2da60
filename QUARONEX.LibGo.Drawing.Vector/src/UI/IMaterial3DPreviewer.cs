#if !Core
#pragma warning disable
#nullable disable
#endif

namespace QUARONEX.LibGo.Drawing.Vector.UI;

/// <summary>
///   Internal interface for a three-dimensional preview of a <see cref="PointSymbol3D" />.
/// </summary>
public interface IMaterial3DPreviewer : IDisposable
{
    /// <summary>
    ///   Sets the <see cref="PointSymbol3D" /> to preview.
    /// </summary>
    /// <param name="multiPointSymbol">The <see cref="PointSymbol3D" /> to preview.</param>
    /// <param name="showSky">Whether to render a sky background in the preview.</param>
    void SetMaterial(Material3D multiPointSymbol, bool showSky);

    /// <summary>
    ///   Presents the rendered image.
    /// </summary>
    /// <param name="width">The width of the PictureBox to render the image to.</param>
    /// <param name="height">The height of the PictureBox to render the image to.</param>
    void Present(int width, int height);
}
