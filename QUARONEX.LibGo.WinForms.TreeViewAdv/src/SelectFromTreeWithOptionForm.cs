using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// The select-from-tree dialog with one check box below the tree for an option of the pick
    /// (e.g. "selected features only").
    /// </summary>
    public class SelectFromTreeWithOptionForm : SelectFromTreeForm
    {
        private readonly CheckBox checkBoxOption;

        /// <param name="optionText">the check box's text</param>
        /// <param name="optionChecked">whether the check box starts checked</param>
        public SelectFromTreeWithOptionForm(string title, IWrappedObjectNode hiddenRootNode, SelectFromTreeMode selectionMode,
                                            int minSelCount, int maxSelCount, string optionText, bool optionChecked)
            : base(title, hiddenRootNode, selectionMode, minSelCount, maxSelCount)
        {
            checkBoxOption = new CheckBox
            {
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                AutoSize = true,
                Location = new System.Drawing.Point(12, ClientSize.Height - 33),
                Text = optionText,
                Checked = optionChecked,
                TabIndex = 3,
            };
            Controls.Add(checkBoxOption);
        }

        /// <summary>
        /// Whether the option's check box is checked.
        /// </summary>
        public bool OptionChecked => checkBoxOption.Checked;
    }
}
