/*
 * A ListView with double buffering turned on in its constructor.
 */
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView()
        {
            this.DoubleBuffered = true;
        }
    }
}
