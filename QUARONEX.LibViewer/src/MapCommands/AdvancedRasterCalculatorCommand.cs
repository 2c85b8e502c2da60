/*
 * Opens a new advanced raster calculator window on top of the main map form on each click. It
 * passes no name or icon to the base command and opts out of keyboard shortcuts.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class AdvancedRasterCalculatorCommand : ButtonBaseCommand
    {
        public AdvancedRasterCalculatorCommand(MapViewerManager _main,
             ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, null, null, true, _button, _menuItem, true, "AdvancedRasterCalculator") { }

        public override void OnClick(object sender, EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new AdvancedRasterCalculatorForm(main), main.Form);
        }
        public override bool AllowKeyShortCut => false;
    }
}
