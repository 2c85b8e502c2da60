using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command that opens the slope raster dialog; it needs the SlopeRasterCreation module.
    /// </summary>
    public class CreateSlopeRasterCommand : ButtonBaseCommand
    {
        public CreateSlopeRasterCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Slope_Raster, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.SlopeRasterCreation)
        {
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateSlopeForm(main), main.Form);
        }

        /// <summary>
        /// Opening a dialog is not offered as a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
