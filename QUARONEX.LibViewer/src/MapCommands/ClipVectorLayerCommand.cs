/*
 * Opens a new ClipVectorLayerForm over the main form; the command requires the
 * "FeatureLayerIntersectionDifference" extension, has no icon and takes no key shortcut.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ClipVectorLayerCommand : ButtonBaseCommand
   {
      public ClipVectorLayerCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Clip_Vector_Layer, null, true, _button, _menuItem, true, "FeatureLayerIntersectionDifference") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.ClipVectorLayerForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
