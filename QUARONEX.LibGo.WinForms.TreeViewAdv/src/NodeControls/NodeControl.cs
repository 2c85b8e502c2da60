using System;
using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Draws one part of a node row (check box, icon, text ...) and takes the mouse input on it.
    /// The tree lays the controls of its NodeControls out from left to right within their
    /// ParentColumn.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public abstract class NodeControl : Component
    {
        private TreeColumn parentColumn;
        private int leftMargin;

        /// <summary>
        /// Asked for each node before it is drawn; setting Value to false hides the control on that
        /// node.
        /// </summary>
        public event EventHandler<NodeControlBoolValueEventArgs> IsVisibleValueNeeded;

        [Browsable(false)]
        public TreeViewAdv Tree { get; internal set; }

        /// <summary>
        /// Column the control is drawn in when the tree uses columns; null means the first column.
        /// </summary>
        [DefaultValue(null)]
        public TreeColumn ParentColumn
        {
            get => parentColumn;
            set
            {
                parentColumn = value;
                Tree?.UpdateView();
            }
        }

        /// <summary>
        /// Gap in pixels before the control.
        /// </summary>
        [DefaultValue(0)]
        public int LeftMargin
        {
            get => leftMargin;
            set
            {
                leftMargin = Math.Max(0, value);
                Tree?.UpdateView();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IToolTipProvider ToolTipProvider { get; set; }

        public virtual bool IsVisible(TreeNodeAdv node)
        {
            var args = new NodeControlBoolValueEventArgs(node) { Value = true };
            IsVisibleValueNeeded?.Invoke(this, args);
            return args.Value;
        }

        public abstract Size MeasureSize(TreeNodeAdv node, DrawContext context);

        public abstract void Draw(TreeNodeAdv node, DrawContext context);

        /// <summary>
        /// The control's own provider is asked first, then the tree's default one.
        /// </summary>
        public virtual string GetToolTip(TreeNodeAdv node)
        {
            var provider = ToolTipProvider ?? Tree?.DefaultToolTipProvider;
            return provider?.GetToolTip(node, this);
        }

        /// <summary>
        /// Called before the tree's own handling of a press on this control; setting Handled keeps
        /// the tree from changing the selection.
        /// </summary>
        internal virtual void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
        }

        internal virtual void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
        {
        }

        protected int Scale(int pixels)
        {
            return Tree == null ? pixels : Tree.ScaleByDpi(pixels);
        }
    }
}
