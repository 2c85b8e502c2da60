using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command that opens the dialog for building a Z-aware vector layer whose heights come from a
    /// DEM.
    /// </summary>
    public class CreateZAwareVectorLayerWithDemHeightCommand : ButtonBaseCommand
    {
        public CreateZAwareVectorLayerWithDemHeightCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Z_Aware_Vector_Layer_with_DEM_Height, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.CreateZAwareVectorLayerWithDemHeight)
        {
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateZAwareVectorLayerWithDemHeightForm(main), main.Form);
        }

        /// <summary>
        /// Opening a dialog is not offered as a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
