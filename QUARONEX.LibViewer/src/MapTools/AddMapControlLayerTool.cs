/*
 * Sets up an extent tool for adding map frames with the same base arguments as the legend tool
 * except its caption and icon. A click without a drag is ignored, and the Delete key is taken over
 * to remove the selected layers instead of features.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Extent tool for map frames. This class never overrides extentFinished.
    /// </summary>
    public partial class AddMapControlLayerTool : BaseExtentTool
    {
        /// <summary>
        /// Snapping applies always for the first two options and only with Shift held for the
        /// third. The sketch symbology is read from the manager's feature-editing settings when the
        /// tool is constructed.
        /// </summary>
        public AddMapControlLayerTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions) :
            base(_main, ResLibViewerStrings.AddMap, ResLibViewerImages.MapAdd, arrangeable, _button, _menuItem, true, 5,
                 SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology, null, false, requiredExtensions: requiredExtensions)
        {
        }

        /// <summary>
        /// A single click does nothing.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
        }

        /// <summary>
        /// Delete removes the selected layers.
        /// </summary>
        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete is marked handled whether or not any layer is selected, so the base tool
            // never receives it. Every other key falls through to the base handler.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }
    }
}
