/*
 * Zooms the map to the selected features of every feature layer together.
 */
using QUARONEX.LibViewer.Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ZoomToFeatureSelectionCommand : ButtonBaseCommand
    {
        public ZoomToFeatureSelectionCommand(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.zoomtoselection, ResLibViewerImages.zoom_selection,  arrangeable, _button, _menuItem, false)
        {
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // Each selected feature is paired with its own layer, and the selections of all layers
            // are flattened into one sequence passed to ZoomTo.
            main.ZoomTo(main.FeatureLayers.SelectMany(p => p.SelectedFeatures.Select(f => (p, f))), null);
        }
    }
}
