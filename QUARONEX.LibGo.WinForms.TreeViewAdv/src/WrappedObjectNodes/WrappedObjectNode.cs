/*
 * Tree node that pairs an arbitrary object with a display name, a selectable flag and an expanded
 * flag of its own. When a name function is supplied, Name calls it on every read instead of using
 * the stored name. GetFirstSelectable searches the subtree in pre-order and returns the first
 * selectable node, or null if there is none.
 */
using System.Xml;

using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

public class WrappedObjectNode : BaseNode<WrappedObjectNode>, IWrappedObjectNode
{
	protected readonly bool selectable;
	protected readonly object wrappedObject;
	protected readonly Func<string>? getNameFunc;
	public bool IsExpanded { get; set; } = true;


	public WrappedObjectNode(object wrappedObject, string name, bool isGroup, bool selectable, Func<string>? getNameFunc = null)
		: base(name, isGroup)
	{
		this.selectable			= selectable;
		this.wrappedObject		= wrappedObject;
		this.getNameFunc		= getNameFunc;
	}

	public override string Name
	{
		get
		{	
			if (getNameFunc == null)
				return base.Name;

			return getNameFunc();
		}
	}


	public override XmlNode? ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
	{
		return null;
	}

	public object WrappedObject
		=> wrappedObject;

	public bool Selectable
		=> selectable;

	public WrappedObjectNode? GetFirstSelectable()
	{
		if (Selectable)
			return this;

		foreach (var child in SubNodes)
		{
			var sn = child.GetFirstSelectable();
			if (sn != null)
				return sn;
		}
		return null;
	}
}
