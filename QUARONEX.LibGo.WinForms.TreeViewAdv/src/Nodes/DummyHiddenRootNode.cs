/*
 * Childless placeholder root that still reports itself as an expandable group that starts
 * expanded. It owns the TreeModelEvents instance returned to every caller, so it can serve as a
 * tree's event source. It has no parent and exports nothing to XML.
 */
using System.Xml;

using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

public class DummyHiddenRootNode : INode
{
	public IEnumerable<INode> Children
	{
		get
		{
			return Array.Empty<INode>();
		}
	}

	public bool IsLeaf
	{
		get { return false; }
	}

	public bool CanExpand
	{
		get { return true; }
	}

	public bool ExpandByDefault
	{
		get { return true; }
	}

	public TreeModelEvents GetTreeModelEvents()
	{
		return treeModel;
	}

	readonly TreeModelEvents treeModel	= new();

	public XmlNode? ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
	{
		return null;
	}

	public INode? ParentNode
	{
		get { return null; }
	}
}
