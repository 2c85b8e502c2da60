/*
 * Lets the user reorder the edited layer's predefined attribute sets in a sorting dialog, then
 * rebuilds the layer's collection in the chosen order. The current selection is cleared before the
 * rebuild and restored by name afterwards, and the edited layer is then set again on the manager.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SortPredefinedAttributesCommand : ButtonBaseCommand
    {
        public SortPredefinedAttributesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Sort_Predefined_Attributes, ResLibViewerImages.SortPredefinedAttributes, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Enabled only while there is an edited layer.
            enabled = enabled && main.EditedFeatureLayer != null;
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            if (main.EditedFeatureLayer == null)
                return;

            var predefinedAttributes = main.EditedFeatureLayer.PredefinedAttributes.Values.ToList();
            // Entries are listed by their Name property.
            var sortForm = new SortObjectsInListForm(ResLibViewerStrings.Sort_Predefined_Attributes, ResLibViewerStrings.Predefined_Attributes, predefinedAttributes, "Name", "SortPredefinedAttributesCommand");

            if (GuiHelpers.ShowDialogEx(sortForm) == DialogResult.OK)
            {
                // The selection is saved by name, cleared while the collection is emptied and
                // refilled, then set back.
                string oldSelected = main.EditedFeatureLayer.SelectedPredefinedAttributes;
                main.EditedFeatureLayer.SetSelectedPredefinedAttributes(null);
                main.EditedFeatureLayer.PredefinedAttributes.Clear();
                foreach (PredefinedFeatureAttributes pAttributes in sortForm.SortedObjects)
                    main.EditedFeatureLayer.PredefinedAttributes.Add(pAttributes.Name, pAttributes);
                main.EditedFeatureLayer.SetSelectedPredefinedAttributes(oldSelected);
                // Setting the same layer again re-applies it on the manager after the change.
                main.SetEditedFeatureLayer(main.EditedFeatureLayer);
            }
        }
    }
}
