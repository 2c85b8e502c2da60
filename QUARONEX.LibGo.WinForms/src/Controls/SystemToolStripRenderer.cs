using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace QUARONEX.LibGo.WinForms.Controls;

/// <summary>
/// Public class SystemToolStripRenderer.
/// </summary>
public class SystemToolStripRenderer : ToolStripSystemRenderer
{
    /// <summary>
    /// Renders the tool strip border.
    /// </summary>
    /// <param name="e">A <see cref="T:System.Windows.Forms.ToolStripRenderEventArgs" /> that contains the event data.</param>
    protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) { }
}
