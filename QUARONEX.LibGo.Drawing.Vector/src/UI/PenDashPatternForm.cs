using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Edits a pen's dash pattern (dash and gap lengths in multiples of the pen width).
    /// </summary>
    public class PenDashPatternForm : Form
    {
        private readonly PenDashPatternControl control = new();

        public PenDashPatternForm(float[] dashPattern)
        {
            if (dashPattern != null && dashPattern.Length > 0)
                control.DashPattern = dashPattern;
            DialogLayout.Init(this, "Dash Pattern", control, new Size(420, 120));
        }

        public float[] GetDashPattern() => control.DashPattern;
    }
}
