using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

/// <summary>
/// A tab of a <see cref="TabStrip"/>: a tool strip button that shows checked while it is the
/// selected tab, drawn in <see cref="SelectedFont"/>.
/// </summary>
public class TabStripButton : ToolStripButton
{
    public TabStripButton(string text) : base(text)
    {
    }

    public Font SelectedFont { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
        var font = Font;
        if (Checked && SelectedFont != null)
            Font = SelectedFont;
        try
        {
            base.OnPaint(e);
        }
        finally
        {
            if (Font != font)
                Font = font;
        }
    }
}
