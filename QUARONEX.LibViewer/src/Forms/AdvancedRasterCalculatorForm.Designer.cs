namespace QUARONEX.LibViewer.Forms
{
	partial class AdvancedRasterCalculatorForm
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedRasterCalculatorForm));
			this.checkBox_BandSpecific = new System.Windows.Forms.CheckBox();
			this.label_BandCount = new System.Windows.Forms.Label();
			this.textBox_BandCount = new System.Windows.Forms.TextBox();
			this.checkBox_UseNoDataValue = new System.Windows.Forms.CheckBox();
			this.comboBox_PixelType = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox_NoDataValue = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.button_browse = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.txtRasterSize = new System.Windows.Forms.TextBox();
			this.textBox_SpatRef = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.button_selSpatRef = new System.Windows.Forms.Button();
			this.textBox_cellsize = new System.Windows.Forms.TextBox();
			this.lblCellSize = new System.Windows.Forms.Label();
			this.button_Calculate = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.checkBox_SeparateExpr = new System.Windows.Forms.CheckBox();
			this.checkBox_NamedInput = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.panel2 = new System.Windows.Forms.Panel();
			this.button_add = new System.Windows.Forms.Button();
			this.button_remove = new System.Windows.Forms.Button();
			this.dataGridView_variables = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
			this.Column_ParameterName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_Raster = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_Band = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column_Resampling = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.panel3 = new System.Windows.Forms.Panel();
			this.button_Open = new System.Windows.Forms.Button();
			this.button_Save = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.textBox_funct1 = new System.Windows.Forms.TextBox();
			this.button_mapSpatRef = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.listView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedListView();
			this.textBox_file = new QUARONEX.LibGo.WinForms.Controls.PromptedTextBox();
			this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
			this.checkBoxFromFullResolution = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_variables)).BeginInit();
			this.panel3.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBox_BandSpecific
			// 
			resources.ApplyResources(this.checkBox_BandSpecific, "checkBox_BandSpecific");
			this.checkBox_BandSpecific.Name = "checkBox_BandSpecific";
			this.checkBox_BandSpecific.UseVisualStyleBackColor = true;
			this.checkBox_BandSpecific.CheckedChanged += new System.EventHandler(this.checkBox_BandSpecific_CheckedChanged);
			// 
			// label_BandCount
			// 
			resources.ApplyResources(this.label_BandCount, "label_BandCount");
			this.label_BandCount.Name = "label_BandCount";
			// 
			// textBox_BandCount
			// 
			resources.ApplyResources(this.textBox_BandCount, "textBox_BandCount");
			this.textBox_BandCount.Name = "textBox_BandCount";
			this.textBox_BandCount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_BandCount_KeyPress);
			this.textBox_BandCount.Validated += new System.EventHandler(this.textBox_BandCount_Validated);
			// 
			// checkBox_UseNoDataValue
			// 
			resources.ApplyResources(this.checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
			this.checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
			this.checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
			this.checkBox_UseNoDataValue.CheckedChanged += new System.EventHandler(this.checkBox_UseNoDataValue_CheckedChanged);
			// 
			// comboBox_PixelType
			// 
			resources.ApplyResources(this.comboBox_PixelType, "comboBox_PixelType");
			this.comboBox_PixelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_PixelType.FormattingEnabled = true;
			this.comboBox_PixelType.Name = "comboBox_PixelType";
			this.comboBox_PixelType.SelectedIndexChanged += new System.EventHandler(this.comboBox_PixelType_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBox_NoDataValue
			// 
			resources.ApplyResources(this.textBox_NoDataValue, "textBox_NoDataValue");
			this.textBox_NoDataValue.Name = "textBox_NoDataValue";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// txtRasterSize
			// 
			resources.ApplyResources(this.txtRasterSize, "txtRasterSize");
			this.txtRasterSize.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			this.txtRasterSize.Name = "txtRasterSize";
			this.txtRasterSize.ReadOnly = true;
			// 
			// textBox_SpatRef
			// 
			resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
			this.textBox_SpatRef.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			this.textBox_SpatRef.Name = "textBox_SpatRef";
			this.textBox_SpatRef.ReadOnly = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// button_selSpatRef
			// 
			resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
			this.button_selSpatRef.Name = "button_selSpatRef";
			this.button_selSpatRef.UseVisualStyleBackColor = true;
			this.button_selSpatRef.Click += new System.EventHandler(this.button_selSpatRef_Click);
			// 
			// textBox_cellsize
			// 
			resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
			this.textBox_cellsize.Name = "textBox_cellsize";
			this.textBox_cellsize.Leave += new System.EventHandler(this.textBox_extent_Leave);
			// 
			// lblCellSize
			// 
			resources.ApplyResources(this.lblCellSize, "lblCellSize");
			this.lblCellSize.Name = "lblCellSize";
			// 
			// button_Calculate
			// 
			resources.ApplyResources(this.button_Calculate, "button_Calculate");
			this.button_Calculate.Name = "button_Calculate";
			this.button_Calculate.UseVisualStyleBackColor = true;
			this.button_Calculate.Click += new System.EventHandler(this.button_Calculate_Click);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// checkBox_SeparateExpr
			// 
			this.checkBox_SeparateExpr.Checked = true;
			this.checkBox_SeparateExpr.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBox_SeparateExpr, "checkBox_SeparateExpr");
			this.checkBox_SeparateExpr.Name = "checkBox_SeparateExpr";
			this.checkBox_SeparateExpr.UseVisualStyleBackColor = true;
			this.checkBox_SeparateExpr.CheckedChanged += new System.EventHandler(this.checkBox_SingleOut_CheckedChanged);
			// 
			// checkBox_NamedInput
			// 
			resources.ApplyResources(this.checkBox_NamedInput, "checkBox_NamedInput");
			this.checkBox_NamedInput.Name = "checkBox_NamedInput";
			this.checkBox_NamedInput.UseVisualStyleBackColor = true;
			this.checkBox_NamedInput.CheckedChanged += new System.EventHandler(this.checkBox_NamedInput_CheckedChanged);
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 500000000;
			this.toolTip1.InitialDelay = 500;
			this.toolTip1.ReshowDelay = 100;
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.panel2);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.panel3);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.button_add);
			this.panel2.Controls.Add(this.checkBox_NamedInput);
			this.panel2.Controls.Add(this.button_remove);
			this.panel2.Controls.Add(this.checkBox_BandSpecific);
			this.panel2.Controls.Add(this.dataGridView_variables);
			this.panel2.Controls.Add(this.label_BandCount);
			this.panel2.Controls.Add(this.checkBox_SeparateExpr);
			this.panel2.Controls.Add(this.textBox_BandCount);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// button_add
			// 
			this.button_add.Image = ResLibViewerImages.add;
			resources.ApplyResources(this.button_add, "button_add");
			this.button_add.Name = "button_add";
			this.button_add.UseVisualStyleBackColor = true;
			this.button_add.Click += new System.EventHandler(this.button_add_Click);
			// 
			// button_remove
			// 
			this.button_remove.Image = ResLibViewerImages.Minus;
			resources.ApplyResources(this.button_remove, "button_remove");
			this.button_remove.Name = "button_remove";
			this.button_remove.UseVisualStyleBackColor = true;
			this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
			// 
			// dataGridView_variables
			// 
			this.dataGridView_variables.AllowUserToAddRows = false;
			this.dataGridView_variables.AllowUserToDeleteRows = false;
			this.dataGridView_variables.AllowUserToOrderColumns = true;
			this.dataGridView_variables.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView_variables, "dataGridView_variables");
			this.dataGridView_variables.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView_variables.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView_variables.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column_ParameterName,
			this.Column_Raster,
			this.Column_Band,
			this.Column_Resampling});
			this.dataGridView_variables.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dataGridView_variables.Name = "dataGridView_variables";
			this.dataGridView_variables.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView_variables.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_variables_CellMouseDoubleClick);
			this.dataGridView_variables.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_variables_DataError);
			// 
			// Column_ParameterName
			// 
			this.Column_ParameterName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.Column_ParameterName, "Column_ParameterName");
			this.Column_ParameterName.Name = "Column_ParameterName";
			// 
			// Column_Raster
			// 
			this.Column_Raster.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column_Raster, "Column_Raster");
			this.Column_Raster.Name = "Column_Raster";
			this.Column_Raster.ReadOnly = true;
			// 
			// Column_Band
			// 
			this.Column_Band.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.Column_Band, "Column_Band");
			this.Column_Band.Name = "Column_Band";
			this.Column_Band.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column_Band.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// Column_Resampling
			// 
			this.Column_Resampling.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.Column_Resampling, "Column_Resampling");
			this.Column_Resampling.Name = "Column_Resampling";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.button_Open);
			this.panel3.Controls.Add(this.button_Save);
			this.panel3.Controls.Add(this.tabControl1);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// button_Open
			// 
			this.button_Open.Image = ResLibViewerImages.Folder;
			resources.ApplyResources(this.button_Open, "button_Open");
			this.button_Open.Name = "button_Open";
			this.button_Open.UseVisualStyleBackColor = true;
			this.button_Open.Click += new System.EventHandler(this.button_Open_Click);
			// 
			// button_Save
			// 
			this.button_Save.Image = ResLibViewerImages.Save;
			resources.ApplyResources(this.button_Save, "button_Save");
			this.button_Save.Name = "button_Save";
			this.button_Save.UseVisualStyleBackColor = true;
			this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.textBox_funct1);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// textBox_funct1
			// 
			this.textBox_funct1.AcceptsTab = true;
			resources.ApplyResources(this.textBox_funct1, "textBox_funct1");
			this.textBox_funct1.HideSelection = false;
			this.textBox_funct1.Name = "textBox_funct1";
			// 
			// button_mapSpatRef
			// 
			resources.ApplyResources(this.button_mapSpatRef, "button_mapSpatRef");
			this.button_mapSpatRef.Name = "button_mapSpatRef";
			this.button_mapSpatRef.UseVisualStyleBackColor = true;
			this.button_mapSpatRef.Click += new System.EventHandler(this.button_mapSpatRef_Click);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.listView1);
			// 
			// listView1
			// 
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.ShowItemToolTips = true;
			this.listView1.TileSize = new System.Drawing.Size(300, 16);
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Tile;
			this.listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDoubleClick);
			this.listView1.Resize += new System.EventHandler(this.listView1_Resize);
			// 
			// textBox_file
			// 
			resources.ApplyResources(this.textBox_file, "textBox_file");
			this.textBox_file.HidePromptTextWhenReadonly = false;
			this.textBox_file.Name = "textBox_file";
			this.textBox_file.PromptForeColor = System.Drawing.SystemColors.GrayText;
			this.textBox_file.TextChanged += new System.EventHandler(this.textBox_file_TextChanged);
			// 
			// extentControl1
			// 
			resources.ApplyResources(this.extentControl1, "extentControl1");
			this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.extentControl1.Name = "extentControl1";
			// 
			// checkBoxFromFullResolution
			// 
			resources.ApplyResources(this.checkBoxFromFullResolution, "checkBoxFromFullResolution");
			this.checkBoxFromFullResolution.Name = "checkBoxFromFullResolution";
			this.checkBoxFromFullResolution.UseVisualStyleBackColor = true;
			// 
			// AdvancedRasterCalculatorForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxFromFullResolution);
			this.Controls.Add(this.extentControl1);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.button_mapSpatRef);
			this.Controls.Add(this.textBox_file);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_Calculate);
			this.Controls.Add(this.textBox_cellsize);
			this.Controls.Add(this.lblCellSize);
			this.Controls.Add(this.button_selSpatRef);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.txtRasterSize);
			this.Controls.Add(this.textBox_SpatRef);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.checkBox_UseNoDataValue);
			this.Controls.Add(this.comboBox_PixelType);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox_NoDataValue);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.label2);
			this.Name = "AdvancedRasterCalculatorForm";
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_variables)).EndInit();
			this.panel3.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.CheckBox checkBox_BandSpecific;
		private System.Windows.Forms.Label label_BandCount;
		private System.Windows.Forms.TextBox textBox_BandCount;
		private System.Windows.Forms.CheckBox checkBox_UseNoDataValue;
		private System.Windows.Forms.ComboBox comboBox_PixelType;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox_NoDataValue;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button button_browse;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtRasterSize;
		private System.Windows.Forms.TextBox textBox_SpatRef;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button button_selSpatRef;
		private System.Windows.Forms.TextBox textBox_cellsize;
		private System.Windows.Forms.Label lblCellSize;
		private System.Windows.Forms.Button button_Calculate;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.CheckBox checkBox_SeparateExpr;
		private System.Windows.Forms.CheckBox checkBox_NamedInput;
		private QUARONEX.LibGo.WinForms.Controls.PromptedTextBox textBox_file;
		private System.Windows.Forms.ToolTip toolTip1;
		private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedListView listView1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button button_add;
		private System.Windows.Forms.Button button_remove;
		private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_variables;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_ParameterName;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Raster;
		private System.Windows.Forms.DataGridViewComboBoxColumn Column_Band;
		private System.Windows.Forms.DataGridViewComboBoxColumn Column_Resampling;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button button_Open;
		private System.Windows.Forms.Button button_Save;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TextBox textBox_funct1;
		private System.Windows.Forms.Button button_mapSpatRef;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
		private System.Windows.Forms.CheckBox checkBoxFromFullResolution;
	}
}
