/*
 * Save-as command. A click calls the manager's SaveProject with true for both arguments, while
 * SaveProjectCommand passes false as the first argument.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SaveProjectAsCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SaveProjectAsCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Save_as, 
                ResLibViewerImages.save_as, arrangeable, _button, _menuItem, true)
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override void OnClick(object sender, EventArgs e)
        {
            main.SaveProject(true, true);
        }

        #endregion ICommand
    }
}
