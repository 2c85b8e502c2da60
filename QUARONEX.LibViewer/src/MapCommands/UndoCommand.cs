/*
 * Undoes the last step through the manager's undo list, with Ctrl+Z as its default key. When the
 * manager marks the step as critical, it first asks the user to confirm.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.MapCommands
{
	public class UndoCommand : BaseUndoRedoCommand
	{
		public UndoCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Undo, ResLibViewerImages.Edit_undo, arrangeable, _button, _menuItem)
		{
			
		}

		public override void OnClick(object sender, EventArgs e)
		{
			// IsUndoCritical fills msg, and msg becomes the text of the confirmation.
			string msg;
			// A critical undo runs only after the user confirms with OK.
			if (main.UndoRedoManager.IsUndoCritical(out msg) && MessageBoxEx.Show(msg, ResLibViewerStrings.Undo, MessageBoxExButtons.OKCancel, MessageBoxExIcon.Information) != MessageBoxExResult.OK)
				return;
			
			main.UndoOperation();
		}

		public override Keys DefaultKey1 { get { return Keys.Control | Keys.Z; } }
	}
}
