/*
 * A FlowLayoutPanel that ignores the mouse wheel.
 */
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class FlowLayoutPanelEx : FlowLayoutPanel
    {
        /// <summary>
        /// Base is not called, so the panel does not scroll and MouseWheel handlers are not raised.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // disable mouse wheel scrolling
        }
    }
}
