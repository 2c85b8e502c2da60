/*
 * Tree-node text editor that edits through the key-capturing text box and writes the box's text
 * back to the node when changes are applied.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

public class NodeKeyShortCutTextBox : NodeTextBox
{
	protected override TextBox CreateTextBox() => new KeyShortCutTextBox();

	protected override void DoApplyChanges(TreeNodeAdv node, Control editor) => SetValue(node, ((TextBox)editor).Text);
}
