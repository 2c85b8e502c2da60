/*
 * Model node contract giving parent and children for walking the tree, leaf and expand flags, its
 * event source and XML export.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes
{
    public interface INode
    {
        TreeModelEvents GetTreeModelEvents();
        System.Xml.XmlNode ExportToXml(QUARONEX.LibGo.Xml.ExportImportSettings exportSettings, System.Xml.XmlDocument XmlDoc);
        INode ParentNode { get; }
        IEnumerable<INode> Children { get; }
        bool IsLeaf { get; }
        bool CanExpand { get; }
        bool ExpandByDefault { get; }
    }
}
