/*
 * Sets up the merge command in largest-area mode. Passing false makes each selected polygon join
 * the unselected neighbour whose own area is biggest, and the command is filed under feature
 * editing.
 */
#region Using Directives

using System.Windows.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class MergeToNeighborWithBiggestAreaCommand : MergeToBiggestNeighborCommand {
   public MergeToNeighborWithBiggestAreaCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(false, _main,
      ResLibViewerStrings.Add_to_Neighbor_with_Largest_Area, ResLibViewerImages.MergeToBiggerArea, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools") {
      Category = ResLibViewerStrings.Feature_Editing;
   }
}
