/*
 * Opens the polygon-union form over the main window and returns at once; the form does the union.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class UnionPolygonsCommand : ButtonBaseCommand
	{
		public UnionPolygonsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Union_Polygons, null, true, _button, _menuItem, true, "UnionPolygons")
		{
			
		}

		public override void OnClick(object sender, EventArgs e)
		{
			// The form is not modal; this command only opens it.
			new UnionPolygonsForm (main).ShowOnTopOf(main.Form);
		}

		/// <summary>
		/// Returning false keeps this command out of keyboard shortcuts.
		/// </summary>
		public override bool AllowKeyShortCut { get { return false; } }
	}
}
