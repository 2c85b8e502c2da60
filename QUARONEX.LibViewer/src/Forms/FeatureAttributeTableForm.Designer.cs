namespace QUARONEX.LibViewer.Forms
{
	partial class FeatureAttributeTableForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureAttributeTableForm));
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.checkBox_selectedOnly = new System.Windows.Forms.CheckBox();
			this.label_count = new System.Windows.Forms.Label();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip();
			this.toolStripMenuItem_selectByAttribute = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_addField = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_fieldCalculator = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.checkBox_selectedOnly);
			this.flowLayoutPanel1.Controls.Add(this.label_count);
			this.flowLayoutPanel1.Controls.Add(this.btnShowHelp);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			resources.ApplyResources(this.checkBox_selectedOnly, "checkBox_selectedOnly");
			this.checkBox_selectedOnly.Name = "checkBox_selectedOnly";
			this.checkBox_selectedOnly.UseVisualStyleBackColor = true;
			this.checkBox_selectedOnly.CheckedChanged += new System.EventHandler(this.checkBox_selectedOnly_CheckedChanged);
			resources.ApplyResources(this.label_count, "label_count");
			this.label_count.Name = "label_count";
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripMenuItem_selectByAttribute, this.toolStripMenuItem_addField, this.toolStripMenuItem_fieldCalculator });
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.toolStripMenuItem_selectByAttribute.Name = "toolStripMenuItem_selectByAttribute";
			this.toolStripMenuItem_selectByAttribute.Text = ResLibViewerStrings.Select_by_Attribute___;
			this.toolStripMenuItem_selectByAttribute.Click += new System.EventHandler(this.toolStripMenuItem_selectByAttribute_Click);
			resources.ApplyResources(this.toolStripMenuItem_addField, "toolStripMenuItem_addField");
			this.toolStripMenuItem_addField.Name = "toolStripMenuItem_addField";
			this.toolStripMenuItem_addField.Click += new System.EventHandler(this.toolStripMenuItem_addField_Click);
			resources.ApplyResources(this.toolStripMenuItem_fieldCalculator, "toolStripMenuItem_fieldCalculator");
			this.toolStripMenuItem_fieldCalculator.Name = "toolStripMenuItem_fieldCalculator";
			this.toolStripMenuItem_fieldCalculator.Click += new System.EventHandler(this.toolStripMenuItem_fieldCalculator_Click);
			this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
			this.dataGridView1.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView1_ColumnWidthChanged);
			this.dataGridView1.CurrentCellChanged += new System.EventHandler(this.dataGridView1_CurrentCellChanged);
			this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
			this.dataGridView1.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_RowHeaderMouseClick);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "FeatureAttributeTableForm";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.CheckBox checkBox_selectedOnly;
		private System.Windows.Forms.Label label_count;
		private System.Windows.Forms.Button btnShowHelp;
		private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_selectByAttribute;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_addField;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_fieldCalculator;
	}
}
