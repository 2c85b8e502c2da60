using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

/// <summary>
/// A tool strip whose items react to the first click even when its window is not active (a plain
/// ToolStrip only activates the window on that click).
/// </summary>
public class ToolStripEx : ToolStrip
{
    private const int WM_MOUSEACTIVATE = 0x0021;
    private const int MA_ACTIVATEANDEAT = 2;
    private const int MA_ACTIVATE = 1;

    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        if (m.Msg == WM_MOUSEACTIVATE && m.Result == MA_ACTIVATEANDEAT)
            m.Result = MA_ACTIVATE;
    }
}
