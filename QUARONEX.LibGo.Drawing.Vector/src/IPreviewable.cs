using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
///   Public interface that describes a previewable <see cref="Symbology" /> part.
/// </summary>
public interface IPreviewable
{
    /// <summary>
    ///   Draws this <see cref="Symbology" /> part at the given area into the given graphics object.
    /// </summary>
    /// <param name="cacheInstance">The used cache instance.</param>
    /// <param name="graphics">The graphics context.</param>
    /// <param name="rectangle">The area where to draw to.</param>
    /// <param name="dpi">The current dpi value.</param>
    /// <param name="transparency">
    ///   The preview transparency [0,1].
    ///   Only used by <see cref="Symbology.DrawPreview(SymbolCacheInstance,Graphics,IEnumerable&lt;IPreviewable&gt;,Rectangle,float,float,bool)" />.
    /// </param>
    void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency);
}
