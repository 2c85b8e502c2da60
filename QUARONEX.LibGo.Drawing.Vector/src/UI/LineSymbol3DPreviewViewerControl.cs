/*
 * Leaves all drawing to an ILineSymbol3DPreviewer. Background erasing is suppressed, and each
 * paint asks the previewer to present at the control's current size. A resize invalidates the
 * control so the next paint uses the new dimensions. With no previewer assigned, nothing is drawn.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using PaintEventArgs = System.Windows.Forms.PaintEventArgs;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    public class LineSymbol3DPreviewViewerControl : Control
    {
        /// <summary>
        /// The previewer that renders into this control; nothing is drawn when it is null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ILineSymbol3DPreviewer Previewer { get; set; }

        public LineSymbol3DPreviewViewerControl()
            : base()
        {
            // Opaque and user painting with everything done in WM_PAINT means Windows never clears
            // the area, so the previewer's frame is not overdrawn.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
            UpdateStyles();
        }

        /// <summary>
        /// Left empty so that no background fill flickers under the rendered frame.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Previewer?.Present(Width, Height);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Forces a repaint so that Present receives the new width and height.
            Invalidate();
        }
    }
}
