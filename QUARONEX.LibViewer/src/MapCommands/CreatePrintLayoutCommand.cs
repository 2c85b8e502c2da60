using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for creating a new layout in the viewer.
    /// </summary>
    public class CreatePrintLayoutCommand : ButtonBaseCommand
    {
        public CreatePrintLayoutCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Layout, ResLibViewerImages.NewPrintLayout, arrangeable, _button, _menuItem, false, GlobalLicensing.ModuleNameCaseSensitive.Printing)
        {
        }

        /// <summary>
        /// This method is called when the command is executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(object sender, EventArgs e)
        {
            main.SetupLayoutViewer();
        }

        /// <summary>
        /// Left empty so that nothing from the base class runs after the layout viewer opens.
        /// </summary>
        protected override void AfterClicked(object sender, EventArgs e)
        {
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Enabled only when the AddData extension is on and at least one 2D MapControl exists;
            // this replaces the enabled state from the base call.
            enabled = main.AppConfig.IsExtensionEnabled(GlobalLicensing.ModuleNameCaseSensitive.AddData)
                      && main.MapControls.OfType<MapControl>().Any();
        }
    }
}
