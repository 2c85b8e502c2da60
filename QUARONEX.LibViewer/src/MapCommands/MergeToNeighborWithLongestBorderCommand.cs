/*
 * Sets up the merge command in longest-border mode. Passing true scores each neighbour by shared
 * line length plus half the perimeter of any overlap, and the command is filed under feature
 * editing.
 */
#region Using Directives

using System.Windows.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class MergeToNeighborWithLongestBorderCommand : MergeToBiggestNeighborCommand {
   public MergeToNeighborWithLongestBorderCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(true, _main,
      ResLibViewerStrings.Add_to_Neighbor_with_Largest_Border, ResLibViewerImages.MergeToLongestBorder, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools") {
      Category = ResLibViewerStrings.Feature_Editing;
   }
}
