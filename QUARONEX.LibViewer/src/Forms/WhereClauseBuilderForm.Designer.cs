namespace QUARONEX.LibViewer.Forms;

partial class WhereClauseBuilderForm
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

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.Windows.Forms.DataGridViewCellStyle alternatingRowsStyle = new System.Windows.Forms.DataGridViewCellStyle();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhereClauseBuilderForm));
		this.dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
		this.col_Attribute = new System.Windows.Forms.DataGridViewComboBoxColumn();
		this.col_Operator = new System.Windows.Forms.DataGridViewComboBoxColumn();
		this.col_Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.button_ok = new System.Windows.Forms.Button();
		this.radioButton_allCriteria = new System.Windows.Forms.RadioButton();
		this.radioButton_oneCriteria = new System.Windows.Forms.RadioButton();
		this.btnShowHelp = new System.Windows.Forms.Button();
		this.button_close = new System.Windows.Forms.Button();
		this.button_remove = new System.Windows.Forms.Button();
		this.button_add = new System.Windows.Forms.Button();
		this.buttonClear = new System.Windows.Forms.Button();
		this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
		((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
		this.SuspendLayout();
		// 
		// dataGridView1
		// 
		this.dataGridView1.AllowUserToResizeRows = false;
		alternatingRowsStyle.BackColor = System.Drawing.Color.WhiteSmoke;
		this.dataGridView1.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
		resources.ApplyResources(this.dataGridView1, "dataGridView1");
		this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLight;
		this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.col_Attribute,
			this.col_Operator,
			this.col_Value});
		this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
		this.dataGridView1.Name = "dataGridView1";
		this.dataGridView1.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDoubleClick);
		this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
		// 
		// col_Attribute
		// 
		this.col_Attribute.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		resources.ApplyResources(this.col_Attribute, "col_Attribute");
		this.col_Attribute.Name = "col_Attribute";
		// 
		// col_Operator
		// 
		this.col_Operator.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		resources.ApplyResources(this.col_Operator, "col_Operator");
		this.col_Operator.Name = "col_Operator";
		// 
		// col_Value
		// 
		this.col_Value.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		resources.ApplyResources(this.col_Value, "col_Value");
		this.col_Value.Name = "col_Value";
		this.col_Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
		// 
		// button_ok
		// 
		resources.ApplyResources(this.button_ok, "button_ok");
		this.button_ok.Name = "button_ok";
		this.button_ok.UseVisualStyleBackColor = true;
		this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
		// 
		// radioButton_allCriteria
		// 
		resources.ApplyResources(this.radioButton_allCriteria, "radioButton_allCriteria");
		this.radioButton_allCriteria.Name = "radioButton_allCriteria";
		this.radioButton_allCriteria.UseVisualStyleBackColor = true;
		// 
		// radioButton_oneCriteria
		// 
		resources.ApplyResources(this.radioButton_oneCriteria, "radioButton_oneCriteria");
		this.radioButton_oneCriteria.Checked = true;
		this.radioButton_oneCriteria.Name = "radioButton_oneCriteria";
		this.radioButton_oneCriteria.TabStop = true;
		this.radioButton_oneCriteria.UseVisualStyleBackColor = true;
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
		// button_close
		// 
		resources.ApplyResources(this.button_close, "button_close");
		this.button_close.Name = "button_close";
		this.button_close.UseVisualStyleBackColor = true;
		this.button_close.Click += new System.EventHandler(this.button_close_Click);
		// 
		// button_remove
		// 
		resources.ApplyResources(this.button_remove, "button_remove");
		this.button_remove.Image = ResLibViewerImages.Minus;
		this.button_remove.Name = "button_remove";
		this.toolTip1.SetToolTip(this.button_remove, resources.GetString("button_remove.ToolTip"));
		this.button_remove.UseVisualStyleBackColor = true;
		this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
		// 
		// button_add
		// 
		resources.ApplyResources(this.button_add, "button_add");
		this.button_add.Image = ResLibViewerImages.add;
		this.button_add.Name = "button_add";
		this.toolTip1.SetToolTip(this.button_add, resources.GetString("button_add.ToolTip"));
		this.button_add.UseVisualStyleBackColor = true;
		this.button_add.Click += new System.EventHandler(this.button_add_Click);
		// 
		// buttonClear
		// 
		resources.ApplyResources(this.buttonClear, "buttonClear");
		this.buttonClear.Image = ResLibViewerImages.ClearAttributes;
		this.buttonClear.Name = "buttonClear";
		this.toolTip1.SetToolTip(this.buttonClear, resources.GetString("buttonClear.ToolTip"));
		this.buttonClear.UseVisualStyleBackColor = true;
		this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
		// 
		// WhereClauseBuilderForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.buttonClear);
		this.Controls.Add(this.button_remove);
		this.Controls.Add(this.button_add);
		this.Controls.Add(this.button_close);
		this.Controls.Add(this.btnShowHelp);
		this.Controls.Add(this.radioButton_oneCriteria);
		this.Controls.Add(this.radioButton_allCriteria);
		this.Controls.Add(this.button_ok);
		this.Controls.Add(this.dataGridView1);
		this.Name = "WhereClauseBuilderForm";
		this.ShowIcon = false;
		((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
		this.ResumeLayout(false);
	}

	private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;
	private System.Windows.Forms.Button button_ok;
	private System.Windows.Forms.RadioButton radioButton_allCriteria;
	private System.Windows.Forms.RadioButton radioButton_oneCriteria;
	private System.Windows.Forms.Button btnShowHelp;
	private System.Windows.Forms.DataGridViewComboBoxColumn col_Attribute;
	private System.Windows.Forms.DataGridViewComboBoxColumn col_Operator;
	private System.Windows.Forms.DataGridViewTextBoxColumn col_Value;
	private System.Windows.Forms.Button button_close;
	private System.Windows.Forms.Button button_remove;
	private System.Windows.Forms.Button button_add;
	private System.Windows.Forms.Button buttonClear;
	private System.Windows.Forms.ToolTip toolTip1;
}
