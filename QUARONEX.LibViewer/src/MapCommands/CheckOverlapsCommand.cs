/*
 * Shows a new FindOverlapsForm for the manager over the main form; it carries no icon, is gated by
 * the topological checks extension and overrides AllowKeyShortCut to false.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CheckOverlapsCommand : ButtonBaseCommand
   {
      public CheckOverlapsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Check_for_Overlaps, null, true, _button, _menuItem, true, "TopologicalChecks") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.FindOverlapsForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
