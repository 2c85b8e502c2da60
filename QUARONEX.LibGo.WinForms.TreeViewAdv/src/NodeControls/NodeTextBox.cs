using System;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Text of a node that the user can edit in place (F2 or a second click on the current node),
    /// when EditEnabled is set and IsEditEnabledValueNeeded allows it.
    /// </summary>
    public class NodeTextBox : BaseTextControl
    {
        /// <summary>
        /// Raised after an edit changed the text; the bound property is written first when it has
        /// a setter.
        /// </summary>
        public event EventHandler<LabelEventArgs> LabelChanged;

        internal bool CanEdit(TreeNodeAdv node)
        {
            return IsEditEnabled(node);
        }

        protected virtual TextBox CreateTextBox()
        {
            return new TextBox();
        }

        internal Control CreateEditor(TreeNodeAdv node)
        {
            var textBox = CreateTextBox();
            textBox.Text = GetLabel(node);
            textBox.TextAlign = TextAlign;
            textBox.Font = Tree.Font;
            return textBox;
        }

        internal void ApplyChanges(TreeNodeAdv node, Control editor)
        {
            DoApplyChanges(node, editor);
        }

        protected virtual void DoApplyChanges(TreeNodeAdv node, Control editor)
        {
            var oldLabel = GetLabel(node);
            var newLabel = ((TextBox)editor).Text;
            if (oldLabel != newLabel)
            {
                SetValue(node, newLabel);
                OnLabelChanged(node.Tag, oldLabel, newLabel);
            }
        }

        protected void OnLabelChanged(object subject, string oldLabel, string newLabel)
        {
            LabelChanged?.Invoke(this, new LabelEventArgs(subject, oldLabel, newLabel));
        }
    }
}
