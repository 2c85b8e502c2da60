/*
 * Command that opens the select-by-join form on top of the main form on each click. It is listed
 * under the specific workflows category, with keyboard shortcuts turned off.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SelectByJoinCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SelectByJoinCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.SelectByJoin, null, true, _button, _menuItem, true, "TopologicalChecks")
        {
            Category = ResLibViewerStrings.Specific_Workflows;
        }

        #endregion Public Constructors

        #region ICommand

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            // A new form is created on every click, and both extra constructor arguments are
            // passed as null.
            GuiHelpers.ShowOnTopOf(new SelectByJoinForm(main, null, null), main.Form);
        }

        #endregion ICommand
    }
}
