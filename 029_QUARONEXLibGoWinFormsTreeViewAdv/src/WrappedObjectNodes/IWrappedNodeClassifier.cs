using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes
{
    public enum UseWrappedNode
    {
        Never,
        OnlyWithSubNodes,
        Always
    }

    /// <summary>
    /// Decides for each node whether it is wrapped, and through the out parameter whether it can be
    /// selected.
    /// </summary>
    public interface IWrappedNodeClassifier
    {
        UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable);
    }
}
