/*
 * Lays out in code a symbol list filling the page above a 30-pixel strip with OK and Cancel, whose
 * DialogResult values tell a hosting form how the choice ended; callers reach the list through its
 * public field.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Drawing.Vector.UI;

namespace QUARONEX.LibViewer.View3D.Helpers.VRUserControls
{
    /// <summary>VR panel page content for choosing a symbol: the symbol list with OK and Cancel.</summary>
    public class VRSelectSymbolUserControl : UserControl
    {
        public readonly SymbolListControl symbolListControl1;
        public readonly Button btnOk;
        public readonly Button btnCancel;

        public VRSelectSymbolUserControl()
        {
            symbolListControl1 = new SymbolListControl { Dock = DockStyle.Fill };
            btnOk = new Button { Text = ResMessageBoxEx.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            btnCancel = new Button { Text = ResMessageBoxEx.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(btnOk);
            buttons.Controls.Add(btnCancel);
            SuspendLayout();
            Controls.Add(symbolListControl1);
            // Added after the list because docking starts with the last-added control: the strip
            // takes the bottom first, then the list fills the rest.
            Controls.Add(buttons);
            Size = new Size(320, 300);
            ResumeLayout(false);
        }
    }
}
