/*
 * Base for legend nodes showing one solid color: each registers itself as its own icon drawer and
 * keeps the color it was given.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Layer;

public abstract partial class PixelColorNode : DummyLayerNode, IconDrawing.IIconDrawer {
    protected readonly ARGB Color;

    protected PixelColorNode(MapViewerManager main, string name, ARGB color) : base(main, name, false) {
        Color = color;
        NodeIcon = this;
    }

    /// <summary>
    /// Square icon of 12 scaled by DPI, e.g. 18 by 18 at 1.5.
    /// </summary>
    public Size IconSize {
        get { return new Size((int)(Symbology.DpiScaling * 12f), (int)(Symbology.DpiScaling * 12f)); }
    }
}

public class SimplePixelColorNode : PixelColorNode {
    public SimplePixelColorNode(MapViewerManager main, string name, ARGB color) : base(main, name, color) {
    }
}
