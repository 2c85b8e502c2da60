/*
 * Opens ConvertInnerRingsToPolygonsForm for the viewer on top of the main window. The conversion
 * is performed by that form.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.MapCommands
{
	public class InnerRingsToPolygonsCommand : ButtonBaseCommand
	{
		public InnerRingsToPolygonsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.ModuleGeometryConversion_Initialize_Convert_Inner_Rings_to_Polygons, null, true, _button, _menuItem, true, "GeometryConversion")
		{

		}


		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new ConvertInnerRingsToPolygonsForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so this command cannot be bound to a key shortcut.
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
