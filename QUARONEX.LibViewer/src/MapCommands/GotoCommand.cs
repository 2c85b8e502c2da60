/*
 * Shows GoToForm for the viewer above the main window so the user can go to a coordinate.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class GotoCommand : ButtonBaseCommand
	{
		public GotoCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.gotoCoordinate, ResLibViewerImages.GoToXY, arrangeable, _button, _menuItem, false)
		{
			Category = ResLibViewerStrings.Map_Viewing_Controls;
		}

		public override void OnClick(object sender, EventArgs e)
		{
			try
			{
				// Exceptions from building or showing the form are logged rather than passed to
				// the caller.
				GuiHelpers.ShowOnTopOf(new GoToForm(main), main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}
	}
}
