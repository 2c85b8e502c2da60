/*
 * Opens the predefined attributes form for the feature layer being edited. The command requires
 * the PredefinedAttributes extension and is enabled only while an edited feature layer exists.
 * OnClick rechecks that before creating the form, since the layer can change after the status was
 * computed.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class AddPredefinedAttributeCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Passed to the form as its dialog name each time it is opened.
        /// </summary>
        const string DialogName = "AddPredefinedAttributes";

        public AddPredefinedAttributeCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
          : base(_main, ResLibViewerStrings.NewPredefinedAttribute, ResLibViewerImages.NewPredefinedAttributes, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled = enabled && main.EditedFeatureLayer != null;
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            if (main.EditedFeatureLayer == null)
            {
                return;
            }

            var form = new PredefinedAttributesForm(main.EditedFeatureLayer, null, DialogName);
            form.ShowOnTopOf(main.Form);
        }
    }
}
