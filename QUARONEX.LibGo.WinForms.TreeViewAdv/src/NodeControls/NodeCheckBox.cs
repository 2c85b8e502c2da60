using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Check box of a node. The state comes from CheckStates when set, else from the bound bool or
    /// CheckState property; a click steps it on when the box is editable.
    /// </summary>
    public class NodeCheckBox : InteractiveControl
    {
        /// <summary>
        /// Raised after a click changed a node's state; the args carry the model node.
        /// </summary>
        public event EventHandler<TreeNodeEventArgs> CheckStateChanged;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public INodeCheckStateProvider CheckStates { get; set; }

        /// <summary>
        /// With ThreeState a click steps Unchecked, Checked, Indeterminate; otherwise it toggles.
        /// </summary>
        [DefaultValue(false)]
        public bool ThreeState { get; set; }

        /// <summary>
        /// Draws the box greyed when a parent's box is not checked, as the parent then hides the
        /// node's content.
        /// </summary>
        [DefaultValue(true)]
        public bool VisualizeParent { get; set; } = true;

        public CheckState GetCheckState(TreeNodeAdv node)
        {
            if (CheckStates != null)
                return CheckStates.GetCheckState(node.Tag);

            return GetValue(node) switch
            {
                CheckState state => state,
                bool value => value ? CheckState.Checked : CheckState.Unchecked,
                _ => CheckState.Unchecked
            };
        }

        /// <summary>
        /// Returns true when the state changed.
        /// </summary>
        public bool SetCheckState(TreeNodeAdv node, CheckState state)
        {
            if (CheckStates != null)
                return CheckStates.SetCheckState(node.Tag, state);

            if (GetCheckState(node) == state)
                return false;

            var property = GetProperty(node);
            var type = property == null ? null : Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(bool))
                return SetValue(node, state == CheckState.Indeterminate && property.PropertyType != type ? null : state == CheckState.Checked);
            return SetValue(node, state);
        }

        public override bool IsVisible(TreeNodeAdv node)
        {
            if (CheckStates != null ? !CheckStates.IsCheckStateVisible(node.Tag) : GetProperty(node) == null)
                return false;
            return base.IsVisible(node);
        }

        private bool IsEditable(TreeNodeAdv node)
        {
            var editable = CheckStates != null ? CheckStates.IsCheckStateEditable(node.Tag) : IsPropertyWritable(node);
            return editable && IsEditEnabled(node);
        }

        private static CheckBoxState GetBoxState(CheckState state, bool enabled)
        {
            return state switch
            {
                CheckState.Checked => enabled ? CheckBoxState.CheckedNormal : CheckBoxState.CheckedDisabled,
                CheckState.Indeterminate => enabled ? CheckBoxState.MixedNormal : CheckBoxState.MixedDisabled,
                _ => enabled ? CheckBoxState.UncheckedNormal : CheckBoxState.UncheckedDisabled
            };
        }

        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            return CheckBoxRenderer.GetGlyphSize(context.Graphics, CheckBoxState.UncheckedNormal);
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            var enabled = context.Enabled && IsEditable(node) && !IsHiddenByParent(node);
            var size = CheckBoxRenderer.GetGlyphSize(context.Graphics, CheckBoxState.UncheckedNormal);
            var location = new Point(context.Bounds.X, context.Bounds.Y + (context.Bounds.Height - size.Height) / 2);
            CheckBoxRenderer.DrawCheckBox(context.Graphics, location, GetBoxState(GetCheckState(node), enabled));
        }

        private bool IsHiddenByParent(TreeNodeAdv node)
        {
            if (!VisualizeParent)
                return false;

            for (var parent = node.Parent; parent?.Parent != null; parent = parent.Parent)
            {
                if (IsVisible(parent) && GetCheckState(parent) != CheckState.Checked)
                    return true;
            }
            return false;
        }

        internal override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left || !IsEditable(args.Node))
                return;

            args.Handled = true;
            var state = GetCheckState(args.Node);
            var newState = !ThreeState
                ? (state == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked)
                : state switch
                {
                    CheckState.Unchecked => CheckState.Checked,
                    CheckState.Checked => CheckState.Indeterminate,
                    _ => CheckState.Unchecked
                };

            Tree.OnTreeViewChanging();
            try
            {
                if (SetCheckState(args.Node, newState))
                    CheckStateChanged?.Invoke(this, new TreeNodeEventArgs(args.Node.Tag));
            }
            finally
            {
                Tree.OnTreeViewChanged();
                Tree.UpdateView();
            }
        }

        internal override void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
        {
            // A double click on the box is two clicks on the box, not a double click on the node.
            if (IsEditable(args.Node))
                args.Handled = true;
        }
    }
}
