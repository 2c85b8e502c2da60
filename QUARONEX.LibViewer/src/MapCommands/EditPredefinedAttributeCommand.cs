/*
 * Opens the attribute form for the predefined attribute set currently selected on the edited
 * layer. GetStatus and OnClick both require an edited layer with a non-empty
 * SelectedPredefinedAttributes name. OnClick then looks that name up in the layer's
 * PredefinedAttributes and shows PredefinedAttributesForm only when an entry is found.
 */
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using System;

namespace QUARONEX.LibViewer.MapCommands
{
	public class EditPredefinedAttributeCommand : ButtonBaseCommand
	{
		public EditPredefinedAttributeCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.EditPredefinedAttribute, ResLibViewerImages.EditPredefinedAttributes, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);

			enabled &= (main.EditedFeatureLayer != null && !string.IsNullOrEmpty(main.EditedFeatureLayer.SelectedPredefinedAttributes));
		}

		public override void OnClick(object sender, EventArgs e)
		{
			if (main.EditedFeatureLayer != null && !string.IsNullOrEmpty(main.EditedFeatureLayer.SelectedPredefinedAttributes))
			{
				// A selected name missing from the dictionary makes the click do nothing, without
				// a message.
				if (main.EditedFeatureLayer.PredefinedAttributes.TryGetValue(main.EditedFeatureLayer.SelectedPredefinedAttributes, out var predefinedFeatureAttributes))
					GuiHelpers.ShowOnTopOf(new PredefinedAttributesForm(main.EditedFeatureLayer, predefinedFeatureAttributes, "EditPredefinedAttributes"), main.Form);
			}
		}
	}
}
