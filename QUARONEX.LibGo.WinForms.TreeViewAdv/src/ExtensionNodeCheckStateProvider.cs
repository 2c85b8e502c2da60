/*
 * Derives tree check boxes from a shared ExtensionStates object. Extension leaves report whether
 * their extension is enabled, and other nodes combine their children's states recursively. Setting
 * a state writes through to ExtensionStates for a leaf, or recurses into every child of a folder.
 * Reads therefore reflect ExtensionStates and not any state stored on the nodes.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public class ExtensionNodeCheckStateProvider : INodeCheckStateProvider
    {
        public ExtensionNodeCheckStateProvider(ExtensionStates newStates)
        {
            this.newStates = newStates;
        }

        public virtual bool IsCheckStateVisible(INode node)
        {
            return HasCheckState(node);
        }

        public virtual bool HasCheckState(INode node)
        {
            return true;
        }

        public virtual bool IsCheckStateEditable(INode node)
        {
            return true;
        }

        public virtual CheckState GetCheckState(INode node)
        {
            if (node is ExtensionNode)
            {
                return (this.newStates.IsExtensionEnabled(((ExtensionNode)node).ExtensionConfig.ExtensionName)) ? CheckState.Checked : CheckState.Unchecked;
            }

            // A node with no children stays Indeterminate. Otherwise the first child sets the
            // state, and any later disagreement or any Indeterminate child makes the result
            // Indeterminate.
            CheckState checkState = CheckState.Indeterminate;

            foreach (INode child in node.Children)
            {
                switch (GetCheckState(child))
                {
                    case CheckState.Indeterminate:
                        return CheckState.Indeterminate;
                    case CheckState.Unchecked:
                        // For example, children Checked then Unchecked give Checked after the
                        // first child and Indeterminate at the second.
                        if (checkState == CheckState.Checked)
                            return CheckState.Indeterminate;
                        checkState = CheckState.Unchecked;
                        break;
                    case CheckState.Checked:
                        if (checkState == CheckState.Unchecked)
                            return CheckState.Indeterminate;
                        checkState = CheckState.Checked;
                        break;
                }
            }
            return checkState;
        }

        public bool IsChecked(INode node)
        {
            return GetCheckState(node) == CheckState.Checked;
        }

        public bool SetCheckState(INode node, CheckState state)
        {
            var changed = false;
            if (HasCheckState(node))
            {
                if (node is ExtensionNode extensionNode)
                {
                    // Only Checked enables the extension, so both Unchecked and Indeterminate
                    // disable it.
                    newStates.SetExtensionEnabledIntelligent(extensionNode.ExtensionConfig.ExtensionName,
                        (state == CheckState.Checked));
                }
                else
                {
                    // A folder pushes the same state down to every descendant leaf.
                    foreach (INode child in node.Children)
                        changed |= SetCheckState(child, state);
                }
            }
            return changed;
        }

        /// <summary>
        /// The enable state that this provider reads and edits, supplied by the caller.
        /// </summary>
        protected readonly ExtensionStates newStates;
    }
}
