/*
 * Opens FilterRasterForm for the viewer above the main window. Raster filtering is carried out by
 * that form.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class FilterRasterCommand : ButtonBaseCommand
	{
		public FilterRasterCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Filter_Raster, null, true, _button, _menuItem, true, "RasterFiltering")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new FilterRasterForm(main), main.Form);
		}

		/// <summary>
		/// Always false; no key shortcut is allowed.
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
