/*
 * Contract the tree asks, per node, whether a check box is shown, present and editable, and reads
 * or sets its CheckState; SetCheckState returns whether the value was set.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider
{
    public interface INodeCheckStateProvider
    {
        bool IsCheckStateVisible(INode node);
        bool HasCheckState(INode node);
        bool IsCheckStateEditable(INode node);
        CheckState GetCheckState(INode node);
        bool IsChecked(INode node);
        /// <summary>
        /// return true if newValue setted
        /// </summary>
        /// <param name="node"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        bool SetCheckState(INode node, CheckState state);
    }
}
