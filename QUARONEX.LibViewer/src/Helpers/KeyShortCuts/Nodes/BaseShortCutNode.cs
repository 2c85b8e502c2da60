/*
 * Abstract base for the nodes of the shortcut settings tree. Its XML export returns null, so these
 * nodes write nothing when exported.
 */
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;

public abstract class BaseShortCutNode : BaseNode<BaseShortCutNode>
{
	protected BaseShortCutNode(string name, bool isGroup) : base(name, isGroup)
	{
	}

	public override XmlNode? ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc) => null;
}
