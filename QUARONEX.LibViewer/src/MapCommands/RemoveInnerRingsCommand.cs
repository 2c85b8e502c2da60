/*
 * Feature editing command whose availability follows the edited layer. It keeps the base class
 * status but turns itself off unless a polygon layer is currently in edit mode.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class RemoveInnerRingsCommand : ButtonBaseCommand
    {
        #region Public Constructors
        public RemoveInnerRingsCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Remove_Inner_Rings, 
                ResLibViewerImages.island_delete, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }
        #endregion Public Constructors

        #region ICommand
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // All three conditions must hold. The null check comes first, so Editing and ShapeType
            // are never read when no layer is being edited. A line layer in edit mode, for
            // example, leaves the command disabled.
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && 
                       main.EditedFeatureLayer.ShapeType == GeometryType.Polygon;
        }
        #endregion
    }
}
