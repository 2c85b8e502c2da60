/*
 * Command listed under raster processing that opens a new BufferClassRasterForm over the main
 * form; it needs the named extension and has no icon.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class BufferClassRasterCommand : ButtonBaseCommand
   {
      public BufferClassRasterCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Buffer_Classification_Raster, null, true, _button, _menuItem, true, "BufferClassificationRaster")
      {
         Category = ResLibViewerStrings.Raster_Processing;
      }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.BufferClassRasterForm(main).ShowOnTopOf(main.Form);
      }

      /// <summary>
      /// Makes OnGlobalKeyDown skip this command, so no key press runs it.
      /// </summary>
      public override bool AllowKeyShortCut => false;
   }
}
