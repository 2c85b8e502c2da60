using System.Collections;
using System.Collections.Generic;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider
{
    /// <summary>
    /// Holds the selected nodes; enumerating it yields them, and Count gives how many are selected.
    /// </summary>
    public interface ISelectionManager : IEnumerable<INode>
    {
        int Count { get; }
        bool IsSelected(INode node);
        /// <summary>
        /// return true if newValue setted
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        bool Select(INode node, object sender);
        /// <summary>
        /// return true if newValue setted
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        bool Unselect(INode node, object sender);
        /// <summary>
        /// Removes every node from the selection; the sender identifies the source of the change.
        /// </summary>
        void ClearSelection(object sender);
        /// <summary>
        /// Returns the selection as an array, so the caller can change the selection while walking
        /// the result.
        /// </summary>
        INode[] ToArray();
    }
}
