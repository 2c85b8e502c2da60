/*
 * Command that opens a new ChangeVerticalCoordinateSystemForm over the main form on each click; it
 * requires the "DataReprojection" extension, has no icon and turns off key shortcuts.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ChangeVerticalCoordinateSystemCommand : ButtonBaseCommand
   {
      public ChangeVerticalCoordinateSystemCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Change_Vertical_Coordinate_System, null, true, _button, _menuItem, true, "DataReprojection") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.ChangeVerticalCoordinateSystemForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
