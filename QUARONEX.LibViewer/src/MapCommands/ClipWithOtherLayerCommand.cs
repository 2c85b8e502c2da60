/*
 * Feature-editing command that plugs a difference operation into ComputeWithOtherLayerCommand,
 * with its own text and icon.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ClipWithOtherLayerCommand : ComputeWithOtherLayerCommand
   {
      public ClipWithOtherLayerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.ClipWithOtherLayer, ResLibViewerImages.cut_with_other, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
      {
         Category = ResLibViewerStrings.Feature_Editing;
      }

      /// <summary>
      /// Returns GeometryOperator.ComputeDifference of geometry and otherPolygon, passed in that
      /// order.
      /// </summary>
      protected override DGeometry Compute(DGeometry geometry, DMultiPolygon otherPolygon)
      {
         return GeometryOperator.ComputeDifference(geometry, otherPolygon);
      }
   }
}
