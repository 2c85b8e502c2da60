using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// A control that leaves all painting to an external 3D point symbol previewer and draws
    /// nothing of its own.
    /// </summary>
    public class PreviewViewerControl : Control
    {
        public PreviewViewerControl()
        {
            // Opaque with all painting in WM_PAINT keeps Windows Forms from erasing the previewer's frame.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
            UpdateStyles();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMultiPointSymbol3DPreviewer Previewer { get; set; }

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
