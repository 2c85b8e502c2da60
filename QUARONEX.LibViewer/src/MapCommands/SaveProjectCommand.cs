/*
 * Save command bound to Ctrl+S by default. A click calls the manager's SaveProject with false and
 * true, the same call SaveProjectAsCommand makes except that its first argument is true.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SaveProjectCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SaveProjectCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.SaveProject, 
                ResLibViewerImages.Save, arrangeable, _button, _menuItem, true)
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override Keys DefaultKey1 => Keys.Control | Keys.S;

        public override void OnClick(object sender, EventArgs e)
        {
            main.SaveProject(false, true);
        }

        #endregion ICommand
    }
}
