/*
 * Inverts the checked state of every selected layer on the active map control once per click, a
 * single-step version of the flicker command. The button is enabled only while the selection
 * command reports a non-null selection.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class LayerToggleCommand : ButtonBaseCommand
    {
        private readonly BaseSelectLayerCommand selectLayerCommand;

        public LayerToggleCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, BaseSelectLayerCommand _selectLayerCommand)
            : base(_main, ResLibViewerStrings.Toggle, ResLibViewerImages.Toggle_Checked, arrangeable, _button, _menuItem, true, "LayerEffects")
        {
            this.selectLayerCommand = _selectLayerCommand;
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            enabled = enabled && this.selectLayerCommand?.SelectedLayers != null;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            var mapControl = main.GetActiveMapControl();

            if (this.selectLayerCommand?.SelectedLayers != null && mapControl != null)
            {
                // All toggles run between one suspend and resume pair, and the finally block
                // resumes drawing even if a toggle throws.
                main.SuspendDrawing();

                try
                {
                    foreach (BaseLayer l in this.selectLayerCommand.SelectedLayers)
                    {
                        // Each layer flips on its own, so a selection with layers both on and off
                        // keeps its mix, just swapped.
                        mapControl.SetChecked(l, !mapControl.IsChecked(l));
                    }
                }
                finally
                {
                    main.ResumeDrawing();
                }
            }
        }
    }
}
