using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Edits a pen's compound array (start and end of each parallel stroke as fractions of the width).
    /// </summary>
    public class PenCompoundArrayForm : Form
    {
        private readonly PenCompoundArrayControl control = new();

        public PenCompoundArrayForm(float[] compoundArray)
        {
            if (compoundArray != null && compoundArray.Length > 0)
                control.CompoundArray = compoundArray;
            DialogLayout.Init(this, "Compound Array", control, new Size(160, 240));
        }

        public float[] GetCompoundArray() => control.CompoundArray;
    }
}
