/*
 * Opens CombineVectorLayersForm for the viewer above the main window. Combining the layers is done
 * by that form.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class IdentityVectorLayerCommand : ButtonBaseCommand
	{
		public IdentityVectorLayerCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Combine_Vector_Layers, null, true, _button, _menuItem, true, "FeatureLayerIntersectionDifference")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new CombineVectorLayersForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so this command accepts no key shortcut.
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
