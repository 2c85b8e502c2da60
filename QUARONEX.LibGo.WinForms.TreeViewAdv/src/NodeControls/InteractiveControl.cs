using System;
using System.ComponentModel;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Bindable control the user can change: only when EditEnabled is set and no handler of
    /// IsEditEnabledValueNeeded refuses the node.
    /// </summary>
    public abstract class InteractiveControl : BindableControl
    {
        public event EventHandler<NodeControlBoolValueEventArgs> IsEditEnabledValueNeeded;

        [DefaultValue(false)]
        public bool EditEnabled { get; set; }

        protected bool IsEditEnabled(TreeNodeAdv node)
        {
            if (!EditEnabled)
                return false;

            var args = new NodeControlBoolValueEventArgs(node) { Value = true };
            IsEditEnabledValueNeeded?.Invoke(this, args);
            return args.Value;
        }
    }
}
