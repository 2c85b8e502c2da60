/*
 * Reuses FeatureSketchTool's sketching and editing, but snaps only against the topmost active work
 * layer and requires the "WorklayerEditing" extension. The tool stays enabled only while such a
 * work layer exists.
 */
namespace QUARONEX.LibViewer.MapTools;

using System.Windows.Forms;

using Helpers;

using LibGo.Vector;


public class WorkLayerSnapFeatureSketchTool : FeatureSketchTool
{
    public WorkLayerSnapFeatureSketchTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.SketchOnWorklayerTool, ResLibViewerImages.SketchOnWorklayer, arrangeable, _button, _menuItem, true, GeometryType.Unknown, false, true, true,
               SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, null, "WorklayerEditing")
    {
        Category = ResLibViewerStrings.Feature_Editing;
    }

    public override SnappingHelper GetSnappingHelper()
    {
        // The work layer is looked up on every call, so snapping follows whichever work layer is
        // currently on top.
        return new WorkLayerSnappingHelper(main.GetTopActiveWorkLayer());
    }

    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);
        // This adds to the base checks, which need an editable layer that allows creating features
        // of a supported shape type.
        enabled = enabled && main.GetTopActiveWorkLayer() is not null;
        if (!enabled)
        {
            Deactivate();
        }
    }
}
