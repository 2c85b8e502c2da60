/*
 * Panel that paints a color swatch and opens a modal color dialog when clicked while enabled.
 * ColorValue is its only state, and each real change raises ColorValueChangeEvent and repaints.
 * While the dialog is open, its color changes update the panel live, so cancelling must put back
 * the color captured before the dialog opened.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms.ColorPicker;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class ColorPickerPanel : Panel
    {
        private Color colorValue = Color.White;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ColorValue
        {
            get
            {
                return colorValue;
            }
            set
            {
                if (colorValue != value)
                {
                    colorValue = value;
                    ColorValueChangeEvent?.Invoke(this, EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        public event EventHandler ColorValueChangeEvent;


        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Enabled)
            {
                var f=new ColorPickerForm(false,true);
                f.Color = ColorValue;
                // Captured before the dialog opens, because live updates from
                // FormOnColorChangedEvent overwrite ColorValue while it is open.
                var originalColor = ColorValue;
                f.ColorChangedEvent += FormOnColorChangedEvent;
                if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
                {
                    ColorValue = f.Color;
                }
                else
                {
                    // Any result other than OK undoes the live preview, and the setter raises the
                    // event again if the color differs.
                    ColorValue = originalColor;
                }
                
            }
        }

        private void FormOnColorChangedEvent(object? sender, ARGB newcolor)
        {
            ColorValue = newcolor.ToNamedColor();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Fills with DrawingHelpers.TranspBrush first, so a color with alpha below 255 is
            // drawn over that fill.
            e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, e.ClipRectangle);
            using (var br=new SolidBrush(colorValue))
            {
                e.Graphics.FillRectangle(br, e.ClipRectangle);
            }

        }
    }
}
