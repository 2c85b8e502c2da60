/*
 * Opens GetLayerExtentsForm for the viewer on top of the main window. Computing the extents is
 * left to that form.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class GetLayerExtentsCommand : ButtonBaseCommand
	{
		public GetLayerExtentsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Get_Layer_Extents, null, true, _button, _menuItem, true, "GetLayerExtents")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new GetLayerExtentsForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so this command has no key shortcut.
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
