namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    partial class MultiSelectFromTreeForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiSelectFromTreeForm));
            this.button_OK = new System.Windows.Forms.Button();
            this._controlSelectFromTree = new SelectFromTreeControl();
            this.button_cancel = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_inv = new System.Windows.Forms.Button();
            this.button_none = new System.Windows.Forms.Button();
            this.button_all = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // _controlSelectFromTree
            // 
            this._controlSelectFromTree.AllowDrop = true;
            resources.ApplyResources(this._controlSelectFromTree, "_controlSelectFromTree");
            this._controlSelectFromTree.BackColor = System.Drawing.SystemColors.Window;
            this._controlSelectFromTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._controlSelectFromTree.CurrentNode = null;
            this._controlSelectFromTree.DefaultToolTipProvider = null;
            this._controlSelectFromTree.DisplayDraggingNodes = true;
            this._controlSelectFromTree.DragDropMarkColor = System.Drawing.Color.Black;
            this._controlSelectFromTree.HorizontalScrollPosition = 0;
            this._controlSelectFromTree.IconsVisible = false;
            this._controlSelectFromTree.LineColor = System.Drawing.SystemColors.ControlDark;
            this._controlSelectFromTree.Name = "_controlSelectFromTree";
            this._controlSelectFromTree.RowHeight = 24;
            this._controlSelectFromTree.SelectedNode = null;
            this._controlSelectFromTree.ShiftSelectSameParentOnly = false;
            this._controlSelectFromTree.ShowLines = false;
            this._controlSelectFromTree.ShowPlusMinus = false;
            this._controlSelectFromTree.VerticalScrollPosition = 0;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResTreeViewAdv.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_inv
            // 
            resources.ApplyResources(this.button_inv, "button_inv");
            this.button_inv.Image = ResTreeViewAdv.Toggle_Checked;
            this.button_inv.Name = "button_inv";
            this.toolTip1.SetToolTip(this.button_inv, resources.GetString("button_inv.ToolTip"));
            this.button_inv.UseVisualStyleBackColor = true;
            this.button_inv.Click += new System.EventHandler(this.button_inv_Click);
            // 
            // button_none
            // 
            resources.ApplyResources(this.button_none, "button_none");
            this.button_none.Image = ResTreeViewAdv.Uncheck_Selected;
            this.button_none.Name = "button_none";
            this.toolTip1.SetToolTip(this.button_none, resources.GetString("button_none.ToolTip"));
            this.button_none.UseVisualStyleBackColor = true;
            this.button_none.Click += new System.EventHandler(this.button_none_Click);
            // 
            // button_all
            // 
            resources.ApplyResources(this.button_all, "button_all");
            this.button_all.Image = ResTreeViewAdv.Check_Selected;
            this.button_all.Name = "button_all";
            this.toolTip1.SetToolTip(this.button_all, resources.GetString("button_all.ToolTip"));
            this.button_all.UseVisualStyleBackColor = true;
            this.button_all.Click += new System.EventHandler(this.button_all_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // MultiSelectFromTreeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.button_cancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_inv);
            this.Controls.Add(this.button_none);
            this.Controls.Add(this.button_all);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this._controlSelectFromTree);
            this.Controls.Add(this.button_OK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiSelectFromTreeForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button_OK;
        private SelectFromTreeControl _controlSelectFromTree;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_inv;
        private System.Windows.Forms.Button button_none;
        private System.Windows.Forms.Button button_all;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
