/*
 * Node carrying a wrapped object, possibly null, and whether it is selectable.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes
{
    public interface IWrappedObjectNode : INode
    {
        object? WrappedObject { get; }
        bool Selectable { get; }
    }
}
