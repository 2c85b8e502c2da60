/*
 * Applies the edited layer's currently selected predefined attribute set to all of its selected
 * features. The command is enabled only while the edited layer is in edit mode and a set name is
 * selected. The static helper does the work and then reports it twice, in a suppressible message
 * box and through the manager's message display.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class ApplyPredefinedAttributesCommand : ButtonBaseCommand
    {
        public ApplyPredefinedAttributesCommand(MapViewerManager _main,
             bool arrangeable,
             ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.ApplyPredefinedAttributes, ResLibViewerImages.ApplyPredefinedAttributesToSelection, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // All three conditions must hold: an edited layer exists, editing is on and a set name
            // is selected.
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && !string.IsNullOrEmpty(main.EditedFeatureLayer.SelectedPredefinedAttributes);
        }

        public override void OnClick(object sender, EventArgs e)
        {
            ApplyPredefinedAttributesToSelectedFeatures(main.EditedFeatureLayer);
        }

        public static void ApplyPredefinedAttributesToSelectedFeatures(FeatureLayer layer)
        {
            // Returns silently with no layer, an empty selection or no selected set, so no message
            // is shown either.
            if (layer == null || layer.SelectedFeatures.Count == 0 || string.IsNullOrEmpty(layer.SelectedPredefinedAttributes)) return;
            layer.ApplyPredefinedAttributes(layer.SelectedFeatures.ToArray());
            string message = string.Format(ResLibViewerStrings.Applied__0__to__1__features, layer.SelectedPredefinedAttributes, layer.SelectedFeatures.Count);
            // The box is keyed by this command's type name, so a "do not show again" choice is
            // stored under that key and reused on later calls.
            var messageBox = WinFormsMessageBoxManager.CreateMessageBox(typeof(ApplyPredefinedAttributesCommand).ToString());
            messageBox.AllowSaveResponse = true;
            messageBox.UseSavedResponse = true;
            messageBox.Text = message;
            messageBox.Icon = MessageBoxExIcon.Information;
            messageBox.Caption = ResLibViewerStrings.ApplyPredefinedAttributes;
            messageBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
            messageBox.ShowDialog();
            // Also shows the text through the manager, whether or not the dialog above was
            // suppressed.
            layer.Main.ShowMessage(message, 3000);
        }
    }
}
