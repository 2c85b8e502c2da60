/*
 * Lets the user delete predefined attribute sets from the layer being edited, and is enabled only
 * while such a layer exists. Writable sets are offered in a multi-select tree dialog, and the
 * chosen names are removed from the layer's predefined attributes. The previously selected set
 * name is then reapplied, and the layer is assigned again as the edited layer.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class RemovePredefinedAttributesCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public RemovePredefinedAttributesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.RemovePredefinedAttributes, 
                ResLibViewerImages.RemovePredefinedAttributes, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }
        #endregion Public Constructors

        #region ICommand

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled &= (main.EditedFeatureLayer != null);
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // Checked again here because the click may arrive while the enabled state from
            // GetStatus is out of date.
            if (main.EditedFeatureLayer == null)
                return;
            List<string> preDefAttr = new List<string>();
            foreach (KeyValuePair<string, QUARONEX.LibGo.Data.Feature.PredefinedFeatureAttributes> predefinedAttribute
                     in main.EditedFeatureLayer.PredefinedAttributes.EnumeratePairs())
            {
                // Read-only sets are left out, so they can never be picked for removal. If every
                // set is read-only, the dialog opens with an empty list.
                if (!predefinedAttribute.Value.IsReadonly)
                    preDefAttr.Add(predefinedAttribute.Key);
            }
            MultiSelectFromTreeForm form = new MultiSelectFromTreeForm(ResLibViewerStrings.RemovePredefinedAttributes,
                ResLibViewerStrings.Predefined_Feature_Attributes + ":", preDefAttr, null, null, 
                null,"RemovePredefinedAttributesCommand");
            // Nothing changes when the dialog is cancelled or confirmed with no selection.
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK && form.SelectedObjects.Count > 0)
            {
                // The current selection is saved before anything is removed.
                string previousAttributeSet = main.EditedFeatureLayer.SelectedPredefinedAttributes;
                // The selection is cleared while entries are removed, and the saved name is set
                // again afterwards.
                main.EditedFeatureLayer.SetSelectedPredefinedAttributes(null);
                foreach (string conflictName in form.SelectedObjects.Cast<string>())
                    main.EditedFeatureLayer.PredefinedAttributes.Remove(conflictName);
                main.EditedFeatureLayer.SetSelectedPredefinedAttributes(previousAttributeSet);
                // Assigns the same layer to the manager as the edited layer again, now that its
                // predefined attributes have changed.
                main.SetEditedFeatureLayer(main.EditedFeatureLayer);
            }
        }
        #endregion ICommand
    }
}
