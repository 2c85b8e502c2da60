/*
 * Opens a new band stack creation window on top of the main map form on each click, under the
 * Band_Stacking name with no icon. It opts out of keyboard shortcuts.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class BandStackingCommand : ButtonBaseCommand
    {
        public BandStackingCommand(MapViewerManager _main,
             ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Band_Stacking, null, true, _button, _menuItem, true, "BandStacking") { }

        public override void OnClick(object sender, EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateBandStackForm(main), main.Form);
        }

        public override bool AllowKeyShortCut => false;
    }
}
