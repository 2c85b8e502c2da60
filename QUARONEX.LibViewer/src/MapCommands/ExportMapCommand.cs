/*
 * Opens ExportMapForm for the active map control, or else the first one, using this command's text
 * as the title. With no map control the click does nothing.
 */
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;


namespace QUARONEX.LibViewer.MapCommands
{
	public class ExportMapCommand : ButtonBaseCommand
	{
		public ExportMapCommand(MapViewerManager _main, string name, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, name, ResLibViewerImages.snapshot, arrangeable, _button, _menuItem, true)
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			// GetActiveOrFirstMapControl is called twice: once for the null test and once to build
			// the form.
			if (main.GetActiveOrFirstMapControl() != null)
				GuiHelpers.ShowOnTopOf(new ExportMapForm(main.GetActiveOrFirstMapControl(), Text, "Export"), main.Form);
		}
	}
}
