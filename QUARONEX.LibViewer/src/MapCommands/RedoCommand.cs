/*
 * Redo command, bound to Ctrl+Y by default, whose button and menu setup comes from the shared
 * undo/redo base class. A click asks the map viewer manager to perform its redo operation.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class RedoCommand : BaseUndoRedoCommand
    {
        #region Public Constructors

        public RedoCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Redo, ResLibViewerImages.Edit_redo, arrangeable, _button, _menuItem)
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override Keys DefaultKey1 => Keys.Control | Keys.Y;

        public override void OnClick(object sender, EventArgs e)
        {
            main.RedoOperation();
        }

        #endregion ICommand
    }
}
