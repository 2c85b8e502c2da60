/*
 * A panel that draws a 3D border around its client area, with the style and sides set through
 * designer-visible properties.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class EdgedPanel : Panel
    {
        /// <summary>
        /// These starting values match the DefaultValue attributes, so the designer treats them as
        /// unchanged and does not serialize them.
        /// </summary>
        public EdgedPanel()
        {
            this.borderSide = System.Windows.Forms.Border3DSide.All;
            this.border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
        }

        [Category("Border Options")]
        [Description("Specifies the sides of the panel to apply a three-dimensional border to.")]
        [Bindable(true)]
        [DefaultValue(Border3DSide.All)]
        public Border3DSide BorderSide
        {
            get
            {
                return borderSide;
            }

            set
            {
                // The panel repaints only when the value actually changes.
                if (borderSide != value)
                {
                    borderSide = value;
                    this.Invalidate();
                }
            }
        }

        [Category("Border Options")]
        [Description("Specifies the style of the three-dimensional border.")]
        [Bindable(true)]
        [DefaultValue(Border3DStyle.Etched)]
        public Border3DStyle Border3DStyle
        {
            get
            {
                return border3DStyle;
            }

            set
            {
                if (border3DStyle != value)
                {
                    border3DStyle = value;
                    this.Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after the base paint so that the border sits on top of the background.
            ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, this.border3DStyle, this.borderSide);
        }

        Border3DSide borderSide;
        Border3DStyle border3DStyle;
    }
}
