/*
 * Opens the form for the symmetric difference of vector layers over the main window and returns at
 * once; the form itself does the work.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class SymmetricDifferenceVectorLayerCommand : ButtonBaseCommand
	{
		public SymmetricDifferenceVectorLayerCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Symmetrical_Difference_of_Vector_Layers, null, true, _button, _menuItem, true, "FeatureLayerIntersectionDifference")
		{
			
		}

		public override void OnClick(object sender, EventArgs e)
		{
			// The form is not modal; this command only opens it.
			new SymmetricDifferenceVectorLayerForm (main).ShowOnTopOf(main.Form);
		}

		/// <summary>
		/// Returning false keeps this command out of keyboard shortcuts.
		/// </summary>
		public override bool AllowKeyShortCut { get { return false; } }
	}
}
