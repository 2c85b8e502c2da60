/*
 * Shows FindUnderOverShootsForm for the viewer on top of the main window. The command only opens
 * the form.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class FindUnderOverShootsCommand : ButtonBaseCommand
	{
		public FindUnderOverShootsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Find_Under__Over_Shoots, null, true, _button, _menuItem, true, "TopologicalChecks")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new FindUnderOverShootsForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so this command cannot have a key shortcut.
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
