/*
 * Command that opens the raster band splitting form on top of the main form on each click, with
 * keyboard shortcuts turned off.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class RasterBandSplittingCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public RasterBandSplittingCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Raster_Band_Splitting, null, true, _button, _menuItem, true, "RasterBandSplitting")
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            // A new form instance is created on every click, and the command keeps no reference to
            // it.
            GuiHelpers.ShowOnTopOf(new SplitRasterBandsForm(main), main.Form);
        }

        #endregion ICommand
    }
}
