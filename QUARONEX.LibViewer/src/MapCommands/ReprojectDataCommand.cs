/*
 * Opens the data reprojection form on top of the main form, with shortcut keys turned off. Any
 * exception raised while creating or showing the form is logged instead of being passed to the
 * caller.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class ReprojectDataCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public ReprojectDataCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Reproject_Data, null, true, _button, _menuItem, true, "DataReprojection")
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            // Only failures inside the form's constructor or the ShowOnTopOf call are caught here.
            // Anything that happens after ShowOnTopOf returns is outside this block.
            try
            {
                GuiHelpers.ShowOnTopOf(new ReprojectDataForm(main), main.Form);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        #endregion ICommand
    }
}
