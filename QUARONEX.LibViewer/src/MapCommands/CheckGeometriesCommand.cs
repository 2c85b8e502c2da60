/*
 * Each click shows a new CheckGeometriesForm over the main form; it needs the same extension name
 * as the gap and overlap checks, and OnGlobalKeyDown never runs it.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CheckGeometriesCommand : ButtonBaseCommand
   {
      public CheckGeometriesCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Check_Geometries, null, true, _button, _menuItem, true, "TopologicalChecks") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.CheckGeometriesForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
