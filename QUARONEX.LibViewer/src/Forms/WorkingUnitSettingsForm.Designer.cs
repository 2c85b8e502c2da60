namespace QUARONEX.LibViewer.Forms {
	partial class WorkingUnitSettingsForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkingUnitSettingsForm));
			System.Windows.Forms.DataGridViewCellStyle alternatingRowsDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.label1 = new System.Windows.Forms.Label();
			this.button_SelectLayer = new System.Windows.Forms.Button();
			this.textBox_WorkingUnitTableLoader = new System.Windows.Forms.TextBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.labelWuLayer = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox_Buffer = new System.Windows.Forms.TextBox();
			this.textBox_LockingTable = new System.Windows.Forms.TextBox();
			this.button_SelectLocking = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.dataGridView_Layers = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewCheckBoxColumn2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.SnapLines = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colFilterExtent = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colAllowEditing = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.comboBoxWuField = new System.Windows.Forms.ComboBox();
			this.radioButtonUseTableConnection = new System.Windows.Forms.RadioButton();
			this.radioButtonUseCurrentWorkingUnits = new System.Windows.Forms.RadioButton();
			this.checkBoxLockPerTable = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_Layers)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button_SelectLayer
			// 
			resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
			this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
			this.button_SelectLayer.Name = "button_SelectLayer";
			this.button_SelectLayer.UseVisualStyleBackColor = true;
			this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
			// 
			// textBox_WorkingUnitTableLoader
			// 
			resources.ApplyResources(this.textBox_WorkingUnitTableLoader, "textBox_WorkingUnitTableLoader");
			this.textBox_WorkingUnitTableLoader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			this.textBox_WorkingUnitTableLoader.Name = "textBox_WorkingUnitTableLoader";
			this.textBox_WorkingUnitTableLoader.ReadOnly = true;
			// 
			// button_OK
			// 
			resources.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// labelWuLayer
			// 
			resources.ApplyResources(this.labelWuLayer, "labelWuLayer");
			this.labelWuLayer.Name = "labelWuLayer";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBox_Buffer
			// 
			resources.ApplyResources(this.textBox_Buffer, "textBox_Buffer");
			this.textBox_Buffer.Name = "textBox_Buffer";
			// 
			// textBox_LockingTable
			// 
			resources.ApplyResources(this.textBox_LockingTable, "textBox_LockingTable");
			this.textBox_LockingTable.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			this.textBox_LockingTable.Name = "textBox_LockingTable";
			this.textBox_LockingTable.ReadOnly = true;
			// 
			// button_SelectLocking
			// 
			resources.ApplyResources(this.button_SelectLocking, "button_SelectLocking");
			this.button_SelectLocking.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
			this.button_SelectLocking.Name = "button_SelectLocking";
			this.button_SelectLocking.UseVisualStyleBackColor = true;
			this.button_SelectLocking.Click += new System.EventHandler(this.button_SelectLocking_Click);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// dataGridView_Layers
			// 
			this.dataGridView_Layers.AllowUserToAddRows = false;
			this.dataGridView_Layers.AllowUserToDeleteRows = false;
			this.dataGridView_Layers.AllowUserToResizeColumns = false;
			this.dataGridView_Layers.AllowUserToResizeRows = false;
			alternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGridView_Layers.AlternatingRowsDefaultCellStyle = alternatingRowsDefaultCellStyle;
			resources.ApplyResources(this.dataGridView_Layers, "dataGridView_Layers");
			this.dataGridView_Layers.BackgroundColor = System.Drawing.Color.White;
			this.dataGridView_Layers.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView_Layers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView_Layers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewCheckBoxColumn2,
            this.SnapLines,
            this.colFilterExtent,
            this.colAllowEditing});
			this.dataGridView_Layers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridView_Layers.Name = "dataGridView_Layers";
			this.dataGridView_Layers.RowHeadersVisible = false;
			this.dataGridView_Layers.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_Layers_CellContentClick);
			this.dataGridView_Layers.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_Layers_CellPainting);
			this.dataGridView_Layers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_Layers_KeyDown);
			this.dataGridView_Layers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridView_Layers_KeyUp);
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn2.DataPropertyName = "Name";
			resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// 
			// dataGridViewCheckBoxColumn2
			// 
			this.dataGridViewCheckBoxColumn2.DataPropertyName = "AttributeFilterInclude";
			resources.ApplyResources(this.dataGridViewCheckBoxColumn2, "dataGridViewCheckBoxColumn2");
			this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
			// 
			// SnapLines
			// 
			this.SnapLines.DataPropertyName = "AttributeFilterExclude";
			resources.ApplyResources(this.SnapLines, "SnapLines");
			this.SnapLines.Name = "SnapLines";
			// 
			// colFilterExtent
			// 
			this.colFilterExtent.DataPropertyName = "ExtentFilter";
			resources.ApplyResources(this.colFilterExtent, "colFilterExtent");
			this.colFilterExtent.Name = "colFilterExtent";
			// 
			// colAllowEditing
			// 
			this.colAllowEditing.DataPropertyName = "AllowEditing";
			resources.ApplyResources(this.colAllowEditing, "colAllowEditing");
			this.colAllowEditing.Name = "colAllowEditing";
			this.colAllowEditing.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// comboBoxWuField
			// 
			resources.ApplyResources(this.comboBoxWuField, "comboBoxWuField");
			this.comboBoxWuField.FormattingEnabled = true;
			this.comboBoxWuField.Name = "comboBoxWuField";
			this.comboBoxWuField.SelectedIndexChanged += new System.EventHandler(this.comboBoxWuField_SelectedIndexChanged);
			// 
			// radioButtonUseTableConnection
			// 
			resources.ApplyResources(this.radioButtonUseTableConnection, "radioButtonUseTableConnection");
			this.radioButtonUseTableConnection.Checked = true;
			this.radioButtonUseTableConnection.Name = "radioButtonUseTableConnection";
			this.radioButtonUseTableConnection.TabStop = true;
			this.radioButtonUseTableConnection.UseVisualStyleBackColor = true;
			this.radioButtonUseTableConnection.CheckedChanged += new System.EventHandler(this.radioButtonUseTableConnection_CheckedChanged);
			// 
			// radioButtonUseCurrentWorkingUnits
			// 
			resources.ApplyResources(this.radioButtonUseCurrentWorkingUnits, "radioButtonUseCurrentWorkingUnits");
			this.radioButtonUseCurrentWorkingUnits.Name = "radioButtonUseCurrentWorkingUnits";
			this.radioButtonUseCurrentWorkingUnits.UseVisualStyleBackColor = true;
			// 
			// checkBoxLockPerTable
			// 
			resources.ApplyResources(this.checkBoxLockPerTable, "checkBoxLockPerTable");
			this.checkBoxLockPerTable.Name = "checkBoxLockPerTable";
			this.checkBoxLockPerTable.UseVisualStyleBackColor = true;
			// 
			// WorkingUnitSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxLockPerTable);
			this.Controls.Add(this.radioButtonUseCurrentWorkingUnits);
			this.Controls.Add(this.radioButtonUseTableConnection);
			this.Controls.Add(this.comboBoxWuField);
			this.Controls.Add(this.dataGridView_Layers);
			this.Controls.Add(this.textBox_LockingTable);
			this.Controls.Add(this.button_SelectLocking);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox_Buffer);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labelWuLayer);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.textBox_WorkingUnitTableLoader);
			this.Controls.Add(this.button_SelectLayer);
			this.Controls.Add(this.label1);
			this.Name = "WorkingUnitSettingsForm";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_Layers)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button_SelectLayer;
		private System.Windows.Forms.TextBox textBox_WorkingUnitTableLoader;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Label labelWuLayer;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox_Buffer;
		private System.Windows.Forms.TextBox textBox_LockingTable;
		private System.Windows.Forms.Button button_SelectLocking;
		private System.Windows.Forms.Label label4;
		private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_Layers;
		private System.Windows.Forms.ComboBox comboBoxWuField;
		private System.Windows.Forms.RadioButton radioButtonUseTableConnection;
		private System.Windows.Forms.RadioButton radioButtonUseCurrentWorkingUnits;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
		private System.Windows.Forms.DataGridViewCheckBoxColumn SnapLines;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colFilterExtent;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colAllowEditing;
		private System.Windows.Forms.CheckBox checkBoxLockPerTable;
	}
}
