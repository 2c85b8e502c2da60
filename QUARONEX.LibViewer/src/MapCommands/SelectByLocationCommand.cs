/*
 * Command that opens the select-by-location form on top of the main form on each click, with
 * keyboard shortcuts turned off.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SelectByLocationCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SelectByLocationCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Select_by_Location___, null, true, _button, _menuItem, true, "TopologicalChecks")
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            // An empty FeatureLayer array is passed, so the form receives no layers from this
            // command.
            GuiHelpers.ShowOnTopOf(new SelectByLocationForm(main, new FeatureLayer[0]), main.Form);
        }

        #endregion ICommand
    }
}
