/*
 * Hidden, non-selectable group root for wrapped-object trees. It owns a TreeModelEvents instance,
 * so every node attached beneath it finds that event source through its parents.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

public class RootWrappedObjectNode : WrappedObjectNode
{
	private readonly TreeModelEvents treeModel;

	public RootWrappedObjectNode(object wrappedObject)
		: base(wrappedObject, "HiddenRoot", true, false)
	{
		treeModel	= new();
	}

	public override TreeModelEvents GetTreeModelEvents()
		=> treeModel;
}
