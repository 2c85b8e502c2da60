#region Using Directives

using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;

#endregion

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public partial class SelectFromTreeControl
    {
        /// <summary>
        /// required designer variable
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon _nodeStateIcon;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox _nodeCheckBox;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBox;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
            this._nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            this._nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this.AllowDrop = true;
            this.DefaultToolTipProvider = null;
            this.DisplayDraggingNodes = true;
            this.DragDropMarkColor = System.Drawing.Color.Black;
            this.LineColor = System.Drawing.SystemColors.ControlDark;
            this.NodeControls.Add(this._nodeCheckBox);
            this.NodeControls.Add(this._nodeStateIcon);
            this.NodeControls.Add(this._nodeTextBox);
            this.RowHeight = 24;
            this._nodeCheckBox.DataPropertyName = "CheckState";
            this._nodeCheckBox.EditEnabled = true;
            this._nodeCheckBox.LeftMargin = 0;
            this._nodeCheckBox.ParentColumn = null;
            this._nodeCheckBox.ThreeState = true;
            this._nodeStateIcon.DataPropertyName = "NodeIcon";
            this._nodeStateIcon.LeftMargin = 1;
            this._nodeStateIcon.ParentColumn = null;
            this._nodeStateIcon.ScaleMode = ImageScaleMode.Clip;
            this._nodeTextBox.DataPropertyName = "Name";
            this._nodeTextBox.EditEnabled = true;
            this._nodeTextBox.IncrementalSearchEnabled = true;
            this._nodeTextBox.LeftMargin = 3;
            this._nodeTextBox.ParentColumn = null;
            this._nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.Name = "Control_SelectFromTree";
            this.Size = new System.Drawing.Size(309, 258);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
