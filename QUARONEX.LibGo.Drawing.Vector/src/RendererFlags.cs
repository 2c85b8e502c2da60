/*
 * Wraps a RendererFlag value in a read-only struct. Each boolean property tests its own flag
 * through IsFlagSet.
 */
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector;

// read only structures to speed up execution
public readonly struct RendererFlags
{
    /// <summary>
    /// A default-constructed instance holds the enum's zero value, which is what the two-argument
    /// SymbolSettings constructor stores.
    /// </summary>
    public readonly RendererFlag Value;

    public RendererFlags(RendererFlag flags)
    {
        Value = flags;
    }

    /// <summary>
    /// The test passes only if every bit of flag is present. For a flag made of two bits, a Value
    /// with just one of them gives false. A flag with no bits set always gives true.
    /// </summary>
    public bool IsFlagSet(RendererFlag flag) => (Value & flag) == flag;

    public bool DoNotCache => IsFlagSet(RendererFlag.DoNotCache);

    public bool PreferVectorGraphics => IsFlagSet(RendererFlag.PreferVectorGraphics);

    public bool DoNotResampleSymbolImages => IsFlagSet(RendererFlag.DoNotResampleSymbolImages);

    public bool RasterizeAll => IsFlagSet(RendererFlag.RasterizeAll);

    public bool RasterizeMapControlLayer => IsFlagSet(RendererFlag.RasterizeMapControlLayer);

    public bool RasterizeShadedMap => IsFlagSet(RendererFlag.RasterizeShadedMap);

    public bool DoNotUseNearestNeighborWorkAround => IsFlagSet(RendererFlag.DoNotUseNearestNeighborWorkAround);

    public bool UseBitmapStreamWorkAround => IsFlagSet(RendererFlag.UseBitmapStreamWorkAround);

    public bool DoNotAntiAlias => IsFlagSet(RendererFlag.DoNotAntiAlias);

    public bool ConvertTextToGraphics => IsFlagSet(RendererFlag.ConvertTextToGraphics);

    public bool RenderHybrid => IsFlagSet(RendererFlag.RenderHybrid);
}
