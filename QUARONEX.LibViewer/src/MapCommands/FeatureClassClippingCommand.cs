/*
 * Shows FeatureClassClippingForm for the viewer above the main window. All clipping choices and
 * work are left to that form.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class FeatureClassClippingCommand : ButtonBaseCommand
	{
		public FeatureClassClippingCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Feature_Class_Clipping, null, true, _button, _menuItem, true, "FeatureClassClipping")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new FeatureClassClippingForm(main), main.Form);
		}

		/// <summary>
		/// Always false, so this command cannot be given a key shortcut.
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
