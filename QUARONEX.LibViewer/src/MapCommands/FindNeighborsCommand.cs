/*
 * Shows FindNeighborsForm for the viewer on top of the main window. The search for neighbors is
 * done by that form.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class FindNeighborsCommand : ButtonBaseCommand
	{
		public FindNeighborsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Find_Neighbors, null, true, _button, _menuItem, true, "TopologicalChecks")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new FindNeighborsForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so no key shortcut can trigger this command.
		/// </summary>
		public override bool AllowKeyShortCut
		{
			get
			{
				return false;
			}
		}
	}
}
