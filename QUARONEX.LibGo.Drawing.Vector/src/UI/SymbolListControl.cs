using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Controls;

namespace QUARONEX.LibGo.Drawing.Vector.UI;

/// <summary>
/// The symbol list of the symbol dialogs: one tab per category on the left, the previews of the
/// symbols of the selected category, and a button that deletes the selected symbols.
/// <see cref="SymbolListHelper{T}"/> fills and drives it.
/// </summary>
public class SymbolListControl : UserControl
{
    public readonly TabStrip tabStrip1;
    public readonly ImagedListBox listBox_defaultSymbols;
    public readonly Button button_delete;

    public SymbolListControl()
    {
        tabStrip1 = new TabStrip
        {
            Dock = DockStyle.Left,
            GripStyle = ToolStripGripStyle.Hidden,
            LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow,
        };
        listBox_defaultSymbols = new ImagedListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        button_delete = new Button
        {
            Dock = DockStyle.Bottom,
            Text = ResLibGoStrings.Delete,
            Enabled = false,
        };
        SuspendLayout();
        Controls.Add(listBox_defaultSymbols);
        Controls.Add(button_delete);
        Controls.Add(tabStrip1);
        Size = new Size(240, 200);
        ResumeLayout(false);
    }
}
