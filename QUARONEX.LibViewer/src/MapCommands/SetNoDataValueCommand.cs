/*
 * Command that opens the set NoData value form on top of the main form on each click, with
 * keyboard shortcuts turned off.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SetNoDataValueCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SetNoDataValueCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Set_NoData_Value, null, true, _button, _menuItem, true, "NoDataSetting")
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            // A new form instance is created on every click, and the command keeps no reference to
            // it.
            GuiHelpers.ShowOnTopOf(new SetNoDataValueForm(main), main.Form);
        }

        #endregion ICommand
    }
}
