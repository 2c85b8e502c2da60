/*
 * Legend node that has no icon: it acts as its own icon drawer but reports a zero size and draws
 * nothing.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Layer;

public class SimpleLabelNode : DummyLayerNode, IconDrawing.IIconDrawer {
    public SimpleLabelNode(MapViewerManager main, string name) : base(main, name, false) {
        NodeIcon = this;
    }

    public Size IconSize {
        get { return new Size(0, 0); }
    }

    public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode) {
    }
}
