/*
 * Opens FeatureClassSplitByAttributeForm for the viewer on top of the main window. The command
 * keeps no state and performs no splitting itself.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class FeatureClassSplitByAttributeCommand : ButtonBaseCommand
	{
		public FeatureClassSplitByAttributeCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Split_FeatureClass_by_Attribute, null, true, _button, _menuItem, true, "FeatureClassSplitByAttribute")
		{

		}

		public override void OnClick(object sender, EventArgs e)
		{
			GuiHelpers.ShowOnTopOf(new FeatureClassSplitByAttributeForm(main), main.Form);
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
