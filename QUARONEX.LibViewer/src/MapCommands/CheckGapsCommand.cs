/*
 * Opens a new FindGapsForm over the main form on each click; the command requires the topological
 * checks extension and cannot be triggered by a key shortcut.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CheckGapsCommand : ButtonBaseCommand
   {
      public CheckGapsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Check_for_Gaps, null, true, _button, _menuItem, true, "TopologicalChecks") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.FindGapsForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
