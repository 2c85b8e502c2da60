/*
 * Saves the edits of every feature layer in edit mode, except the GPS device's log layer, through
 * one call to SaveFeatureEditingCommand.SaveEditing. The enabled state is worked out over that
 * same set of layers.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SaveAllFeatureEditingCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SaveAllFeatureEditingCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.SaveAllEdits, 
                ResLibViewerImages.SaveAllEditing, arrangeable, _button, _menuItem, true, "BasicFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #endregion Public Constructors

        #region ICommand

        public override void OnClick(object sender, EventArgs e)
        {
            // Only layers with unsaved changes are passed. If none qualify, an empty array goes to
            // SaveEditing, which then returns at once.
            SaveFeatureEditingCommand.SaveEditing(
                main.FeatureLayers.Where(layer => layer.Editing && 
                 (main.GpsDevice == null || main.GpsDevice.GpsLogLayer != layer)
                    && layer.HasUnsavedChanges()).ToArray());
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            bool hasEditingLayers = false;
            // Becomes true as soon as any editing layer has OnlyEditableAfterCreate. With editing
            // layers A (false) and B (true), the flag ends up true and the command is disabled.
            bool allLayersAfterCreate = false;
            foreach (FeatureLayer layer in main.FeatureLayers)
            {
                if (layer.Editing && (main.GpsDevice == null || main.GpsDevice.GpsLogLayer != layer))
                {
                    hasEditingLayers = true;
                    allLayersAfterCreate |= layer.OnlyEditableAfterCreate;
                }
            }

            // With no editing layers the result is false. With one editing layer that lacks
            // OnlyEditableAfterCreate it is true.
            enabled = hasEditingLayers && !allLayersAfterCreate;
        }
        #endregion ICommand
    }
}
