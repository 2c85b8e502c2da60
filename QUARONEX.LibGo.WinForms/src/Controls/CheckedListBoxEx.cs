/*
 * Checked list box that reports each row as two pixels taller than the base height; setting the
 * height stores the value unchanged.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class CheckedListBoxEx : CheckedListBox
    {
        public override int ItemHeight
        {
            get
            {
                return base.ItemHeight+2;
            }
            set
            {
                base.ItemHeight = value;
            }
        }
    }
}
