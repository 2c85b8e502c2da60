using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for creating a density raster.
    /// </summary>
    public class CreateDensityRasterCommand : ButtonBaseCommand
    {
        public CreateDensityRasterCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Density_Raster, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.ZonalStatistics)
        {
        }

        /// <summary>
        /// This method is called when the command is executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(object sender, EventArgs e)
        {
            // Opens the density raster dialog in front of the main viewer form; the dialog does
            // the work, so this command only needs the licensed ZonalStatistics module.
            GuiHelpers.ShowOnTopOf(new CreateDensityRasterForm(main), main.Form);
        }

        /// <summary>
        /// Opening a dialog is not offered as a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
