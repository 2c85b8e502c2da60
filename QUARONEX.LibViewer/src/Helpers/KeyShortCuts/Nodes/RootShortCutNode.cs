/*
 * Hidden root of the shortcut tree. It owns a single TreeModelEvents instance, created in the
 * constructor and returned by each GetTreeModelEvents call.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;

public class RootShortCutNode : BaseShortCutNode
{
	private readonly TreeModelEvents treeModel;

	public RootShortCutNode() 
		: base("HiddenRoot", true)
	{
		this.treeModel = new TreeModelEvents();
	}

	public override TreeModelEvents GetTreeModelEvents() => this.treeModel;
}
