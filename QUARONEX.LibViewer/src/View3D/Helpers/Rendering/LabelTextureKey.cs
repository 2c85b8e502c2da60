using System.Drawing;
using System.Numerics;
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// What a label texture shows; equal keys share one texture in SharedLabelTexturesPool.
/// </summary>
public abstract class LabelTextureKey : IEquatable<LabelTextureKey>
{
    /// <summary>The texture has transparent pixels (drawn with premultiplied alpha).</summary>
    public abstract bool HasTransparencies { get; }

    /// <summary>The texture has partly transparent pixels, so it is drawn blended.</summary>
    public abstract bool HasHalfTransparencies { get; }

    public abstract Bitmap CreateLabelBitmap(SymbolCacheInstance cacheInstance);

    /// <summary>Width and height of the texture in pixels.</summary>
    public abstract Vector2 GetTextureSize(SymbolCacheInstance cacheInstance);

    public abstract bool Equals(LabelTextureKey? other);

    public override bool Equals(object? obj) => obj is LabelTextureKey other && Equals(other);

    public abstract override int GetHashCode();
}
