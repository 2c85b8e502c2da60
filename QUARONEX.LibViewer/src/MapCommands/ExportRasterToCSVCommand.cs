/*
 * Shows ExportRasterToCsvForm for the viewer on top of the main window. The export itself is done
 * by that form, not by this command.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class ExportRasterToCSVCommand : ButtonBaseCommand
	{
		public ExportRasterToCSVCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Export_Raster_to_CSV, null, true, _button, _menuItem, true, "ExportRasterToCsv")
		{
		   
		}
		
		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new ExportRasterToCsvForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so no key shortcut is allowed here.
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
