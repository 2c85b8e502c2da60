/*
 * Shows a 3D material preview by leaving all painting to the assigned previewer, which is asked to
 * present at the control's size. The control draws no background of its own and repaints whenever
 * it is resized.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Numerics;


using D2 = System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    public class MaterialPreviewViewerControl : Control
    {
        public MaterialPreviewViewerControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
            UpdateStyles();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMaterial3DPreviewer Previewer { get; set; }

        /// <summary>
        /// This is left empty because, with the Opaque style set, the previewer's output is the
        /// only drawing.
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
            Invalidate();
        }



    }
}
