namespace QUARONEX.LibViewer.Forms
{
	partial class FeatureSelectionForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureSelectionForm));
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.button_Fill = new System.Windows.Forms.Button();
			this.checkBox_GetSelection = new System.Windows.Forms.CheckBox();
			this.checkBox_SetSelection = new System.Windows.Forms.CheckBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.button_Fill);
			this.flowLayoutPanel1.Controls.Add(this.checkBox_GetSelection);
			this.flowLayoutPanel1.Controls.Add(this.checkBox_SetSelection);
			this.flowLayoutPanel1.Controls.Add(this.btnShowHelp);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			resources.ApplyResources(this.button_Fill, "button_Fill");
			this.button_Fill.Image = ResLibViewerImages.refresh;
			this.button_Fill.Name = "button_Fill";
			this.toolTip1.SetToolTip(this.button_Fill, resources.GetString("button_Fill.ToolTip"));
			this.button_Fill.UseVisualStyleBackColor = true;
			this.button_Fill.Click += new System.EventHandler(this.button_Fill_Click);
			resources.ApplyResources(this.checkBox_GetSelection, "checkBox_GetSelection");
			this.checkBox_GetSelection.Name = "checkBox_GetSelection";
			this.checkBox_GetSelection.UseVisualStyleBackColor = true;
			this.checkBox_GetSelection.CheckedChanged += new System.EventHandler(this.checkBox_GetSelection_CheckedChanged);
			resources.ApplyResources(this.checkBox_SetSelection, "checkBox_SetSelection");
			this.checkBox_SetSelection.Name = "checkBox_SetSelection";
			this.checkBox_SetSelection.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.treeView1);
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.HideSelection = false;
			this.treeView1.Name = "treeView1";
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "FeatureSelectionForm";
			this.splitContainer1.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Button button_Fill;
		private System.Windows.Forms.CheckBox checkBox_GetSelection;
		private System.Windows.Forms.CheckBox checkBox_SetSelection;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TreeView treeView1;
		public System.Windows.Forms.ToolTip toolTip1;
	}
}
