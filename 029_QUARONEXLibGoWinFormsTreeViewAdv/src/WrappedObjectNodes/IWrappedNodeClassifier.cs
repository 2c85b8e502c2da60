using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes
{
    public enum UseWrappedNode
    {
        Never,
        OnlyWithSubNodes,
        Always,
        // names classifiers use: not shown / shown when a child is kept / always shown
        No = Never,
        NoUse = Never,
        NEVER = Never,
        Yes = OnlyWithSubNodes,
        ONLY_IF_REQUIRED = OnlyWithSubNodes,
        YesAndSelectable = Always,
        UseWrappedOwner = Always,
        Force = Always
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
