/*
 * Each click opens a new CleanGeometriesForm over the main form; the command has no icon of its
 * own, needs the topological checks extension and ignores key shortcuts.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CleanGeometriesCommand : ButtonBaseCommand
   {
      public CleanGeometriesCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Clean_Geometries, null, true, _button, _menuItem, true, "TopologicalChecks") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.CleanGeometriesForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
