/*
 * Lays out in code a settings control filling the page over a 30-pixel bottom strip with Accept
 * and Cancel; Accept calls Apply on the settings control, and both buttons carry a DialogResult
 * for a hosting form.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.View3D.Helpers.VRUserControls
{
    /// <summary>VR panel page content for the multi-user settings: the settings control, Accept (applies them) and Cancel.</summary>
    public class VRMultiUserSettingsUserControl : UserControl
    {
        public readonly MultiUserSettingsUserControl MultiUserSettingsUserControl;
        public readonly Button btnAccept;
        public readonly Button btnCancel;

        public VRMultiUserSettingsUserControl()
        {
            MultiUserSettingsUserControl = new MultiUserSettingsUserControl { Dock = DockStyle.Fill };
            btnAccept = new Button { Text = ResMessageBoxEx.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            btnCancel = new Button { Text = ResMessageBoxEx.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            btnAccept.Click += (_, _) => MultiUserSettingsUserControl.Apply();
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(btnAccept);
            buttons.Controls.Add(btnCancel);
            SuspendLayout();
            Controls.Add(MultiUserSettingsUserControl);
            // Docking takes the last-added control first, so the strip claims the bottom and the
            // settings control fills the rest; likewise Cancel sits rightmost, with Accept to its
            // left.
            Controls.Add(buttons);
            Size = new Size(360, 320);
            ResumeLayout(false);
        }
    }
}
