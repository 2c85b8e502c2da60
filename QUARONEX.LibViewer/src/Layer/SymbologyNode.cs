/*
 * Base for legend nodes that preview a symbology as their icon, either by drawing it directly each
 * time or by drawing a preview image cached on first use.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Layer;

public abstract class SymbologyNode : DummyLayerNode, IconDrawing.IIconDrawer {
    /// <summary>
    /// Global switches shared by all nodes. AutoCache builds the cache in the constructor instead
    /// of on first draw, and only takes effect when UseIconCaching is on.
    /// </summary>
    public static bool UseIconCaching = true;
    public static bool AutoCache = false;

    private IconDrawing.IIconDrawer? cachedIconDrawer;
    protected readonly Symbology Symbology;
    protected readonly SymbologyPropertyType SymbologyType;

    protected SymbologyNode(MapViewerManager main, string name, Symbology symbology, SymbologyPropertyType symbologyType) :
            base(main, name) {
        Symbology = symbology;
        SymbologyType = symbologyType;
        NodeIcon = this;
        if (UseIconCaching && AutoCache) CacheIcon();
    }

    private void CacheIcon() {
        cachedIconDrawer = new IconDrawing.ImageIconDrawer(Symbology.GetPreviewIcon(
                SymbolCacheInstance.DefaultSymbolCacheInstance,
                SymbologyType, false, true));
    }

    public Size IconSize {
        get { return new Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize); }
    }

    public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode) {
        // Once built, the cached image is reused even if Symbology changes later.
        if (UseIconCaching) {
            if (cachedIconDrawer == null)
                CacheIcon();

            cachedIconDrawer!.DrawIcon(treeNode, graphics, bounds, scaleMode);
            return;
        }

        // Uncached path renders the preview straight into the bounds on every draw.
        Symbology.DrawPreview(
                SymbolCacheInstance.DefaultSymbolCacheInstance,
                SymbologyType, graphics, bounds,
                Symbology.DisplayDpi, Symbology.Transparency, false, true);
    }
}
