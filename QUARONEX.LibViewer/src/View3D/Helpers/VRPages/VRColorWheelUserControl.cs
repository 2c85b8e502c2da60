/*
 * Lays out a colour wheel filling the control above a 30-pixel button strip. OK and Cancel carry
 * DialogResult values, so clicking one sets that result on a hosting form.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.ColorPicker;

namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    /// <summary>VR panel page content for picking a colour: a colour wheel with OK and Cancel.</summary>
    public class VRColorWheelUserControl : UserControl
    {
        public readonly ColorWheelControl ColorWheel;
        public readonly Button btnOk;
        public readonly Button btnCancel;

        public VRColorWheelUserControl()
        {
            ColorWheel = new ColorWheelControl(false) { Dock = DockStyle.Fill };
            btnOk = new Button { Text = ResMessageBoxEx.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            btnCancel = new Button { Text = ResMessageBoxEx.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(btnOk);
            // Both buttons dock right, and later-added controls dock first, so Cancel sits at the
            // right edge with OK to its left.
            buttons.Controls.Add(btnCancel);
            SuspendLayout();
            Controls.Add(ColorWheel);
            // The bottom strip is added after the fill control, so it docks first and the wheel
            // takes the remaining space.
            Controls.Add(buttons);
            Size = new Size(260, 300);
            ResumeLayout(false);
        }
    }
}
