/*
 * Edits a grid of on/off cells for a pattern pen, leaving the caller's array unchanged; the edited
 * grid is read through GetPattern.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Edits the cell pattern of a pattern pen.
    /// </summary>
    public class PenPatternForm : Form
    {
        private readonly PenPatternControl control = new();

        public PenPatternForm(bool[,] pattern)
        {
            // Null or empty input keeps the control's own starting pattern.
            if (pattern != null && pattern.Length > 0)
                control.Pattern = (bool[,])pattern.Clone();
            DialogLayout.Init(this, "Pattern", control, new Size(320, 200));
        }

        public bool[,] GetPattern() => control.Pattern;
    }
}
