/*
 * Command with no icon that opens a new BufferFeaturesForm for the manager over the main form; it
 * needs the named extension and opts out of key shortcuts.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class BufferFeaturesCommand : ButtonBaseCommand
   {
      public BufferFeaturesCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Buffer_Features, null, true, _button, _menuItem, true, "BufferFeatures") { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.BufferFeaturesForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
