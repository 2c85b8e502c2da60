/*
 * Shows a transparency form for the selected layers; the same button opens and closes it, and its
 * checked state mirrors whether the form exists. GetStatus watches the selection: when the array
 * reference changes, any open form is disposed and the new array is remembered, and OnClick hands
 * that remembered array to a new form. Closing the form by button, by selection change or by the
 * user always clears the field, so the next click builds a fresh form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class LayerTransparencyCommand : ButtonBaseCommand
    {
        private readonly BaseSelectLayerCommand selectLayerCommand;
        /// <summary>
        /// The selection the form is built for; it is reset to null while the command is disabled,
        /// so any later selection counts as a change.
        /// </summary>
        private BaseLayer[] selectedLayers;
        private LayerTransparencyForm form;

        public LayerTransparencyCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, BaseSelectLayerCommand _selectLayerCommand)
            : base(_main, ResLibViewerStrings.Transparency, ResLibViewerImages.layer_opacity, arrangeable, _button, _menuItem, false, "LayerEffects")
        {
            this.selectLayerCommand = _selectLayerCommand;
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // An empty selection disables the command just like a null one.
            enabled = enabled && this.selectLayerCommand?.SelectedLayers != null && this.selectLayerCommand.SelectedLayers.Length != 0;

            if (enabled)
            {
                if (this.selectedLayers != this.selectLayerCommand.SelectedLayers)
                {
                    if (this.form != null && !this.form.IsDisposed)
                        this.form.Dispose();
                    this.form = null;
                    setButtonChecked(false);
                    this.selectedLayers = this.selectLayerCommand.SelectedLayers;
                }
            }
            else
            {
                this.selectedLayers = null;
            }
        }

        public override void OnClick(object sender, EventArgs e)
        {
            if (this.form == null)
            {
                this.form = new LayerTransparencyForm(main, this.selectedLayers);

                // Make sure the window shows up at the button position and in view
                var currentParent = Button.GetCurrentParent();
                // Bottom-right corner of the button, converted from the tool strip's client
                // coordinates to screen coordinates.
                Point point = currentParent.PointToScreen(new Point(Button.Bounds.Location.X + Button.Bounds.Width,Button.Bounds.Location.Y + Button.Bounds.Height));
                GuiHelpers.ShowAt(this.form, this.main.Form, point);

                setButtonChecked(true);
                this.form.FormClosed += this.form_Closed;
            }
            else
            {
                // A second click while the form exists closes it, making the button a toggle.
                if (!this.form.IsDisposed)
                    this.form.Dispose();
                this.form = null;
                setButtonChecked(false);
            }
        }

        /// <summary>
        /// Handles the user closing the form directly, keeping the field and the button state in
        /// step.
        /// </summary>
        private void form_Closed(object sender, FormClosedEventArgs e)
        {
            if (this.form != null && !this.form.IsDisposed)
                this.form.Dispose();
            this.form = null;
            setButtonChecked(false);
        }
    }
}
