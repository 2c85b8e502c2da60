/*
 * Opens a new CalculateZonalStatisticsForm for the manager over the main form; the command needs
 * the named extension, may be arranged into the interface when no button is given and ignores
 * shortcuts.
 */
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class CalculateZonalStatisticsCommand : ButtonBaseCommand
   {
      public CalculateZonalStatisticsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.Calculate_Zonal_Statistics, null, true, _button, _menuItem, true, "ZonalStatistics")
      { }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.CalculateZonalStatisticsForm(main).ShowOnTopOf(main.Form);
      }

      public override bool AllowKeyShortCut => false;
   }
}
