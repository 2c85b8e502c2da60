/*
 * Lets a colour wheel on a VR page edit a ColorPickerPanel live. The wheel starts at the panel's
 * colour, and each wheel change is written straight back to the panel. On closing, OK commits the
 * wheel's colour and Cancel restores the colour saved at construction.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;

namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    public sealed class VRColorWheelPage : VRPage<VRColorWheelUserControl>
    {
        private readonly ColorPickerPanel panelColor;
        /// <summary>
        /// Panel colour at construction, restored on Cancel after any live changes.
        /// </summary>
        private readonly Color origColor;

        public VRColorWheelPage(ColorPickerPanel panelColor)
        {
            this.panelColor = panelColor;
            this.origColor = this.panelColor.ColorValue;
            this.userControl.ColorWheel.Color = new ARGB(this.origColor);
            this.userControl.ColorWheel.ColorWasChanged += ColorWheelOnColorWasChanged;
        }

        private void ColorWheelOnColorWasChanged(object? sender, ARGB newcolor)
        {
            panelColor.ColorValue = newcolor.ToNamedColor();
        }
        
        /// <summary>
        /// Only OK and Cancel close the dialog. Any other button returns false and leaves the panel
        /// at the last live-previewed colour.
        /// </summary>
        public override bool ClosesDialog(Button button)
        {
            if (button.DialogResult == DialogResult.OK)
            {
                this.panelColor.ColorValue = this.userControl.ColorWheel.Color.ToNamedColor();
                return true;
            }
            else if (button.DialogResult == DialogResult.Cancel)
            {
                this.panelColor.ColorValue = this.origColor;
                return true;
            }
            return false;
        }

    }
}
