using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes
{
    /// <summary>
    /// Whether a node is wrapped: never, only while it keeps wrapped sub nodes (a folder), or always.
    /// The other names are the ones the classifiers and wrappers use for the same three.
    /// </summary>
    public enum UseWrappedNode
    {
        Never,
        OnlyWithSubNodes,
        Always,

        No = Never,
        NoUse = Never,
        NEVER = Never,
        Yes = OnlyWithSubNodes,
        ONLY_IF_REQUIRED = OnlyWithSubNodes,
        Force = Always,
        YesAndSelectable = Always,
        UseWrappedOwner = Always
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
