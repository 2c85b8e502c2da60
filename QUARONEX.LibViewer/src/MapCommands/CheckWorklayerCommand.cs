/*
 * Opens a new CheckWorkayerForm for the manager over the main form on each click; the command
 * needs the worklayer editing extension, has no icon and takes no key shortcut.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CheckWorklayerCommand : ButtonBaseCommand
   {
      public CheckWorklayerCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Check_worklayer_consistency, null, true, _button, _menuItem, true, "WorklayerEditing")
      { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.CheckWorkayerForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
