/*
 * Feature-editing command with no icon that opens a new CalculateVolumeForm over the main form; it
 * needs the named extension, is marked as working in 3D and has no key shortcut.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CalculateVolumeCommand : ButtonBaseCommand
   {
      public CalculateVolumeCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Calculate_Volume, null, true, _button, _menuItem, true, "CalculateVolume")
      {
         Category = ResLibViewerStrings.Feature_Editing;
      }

      public override bool AllowKeyShortCut => false;

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.CalculateVolumeForm(main).ShowOnTopOf(main.Form);
      }
   }
}
