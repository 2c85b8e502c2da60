namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    partial class SplitAndOnlyWithinOtherEditConstraintUserControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplitAndOnlyWithinOtherEditConstraintUserControl));
            this.textBoxOtherLayer = new System.Windows.Forms.TextBox();
            this.buttonSelectOtherLayer = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxCondition = new System.Windows.Forms.TextBox();
            this.dataGridViewSplitExceptions = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCondition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSplitAtStartEnd = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.button_add = new System.Windows.Forms.Button();
            this.button_remove = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSplitExceptions)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxOtherLayer
            // 
            resources.ApplyResources(this.textBoxOtherLayer, "textBoxOtherLayer");
            this.textBoxOtherLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            this.textBoxOtherLayer.Name = "textBoxOtherLayer";
            this.textBoxOtherLayer.ReadOnly = true;
            // 
            // buttonSelectOtherLayer
            // 
            resources.ApplyResources(this.buttonSelectOtherLayer, "buttonSelectOtherLayer");
            this.buttonSelectOtherLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.buttonSelectOtherLayer.Name = "buttonSelectOtherLayer";
            this.buttonSelectOtherLayer.UseVisualStyleBackColor = true;
            this.buttonSelectOtherLayer.Click += new System.EventHandler(this.buttonSelectOtherLayer_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxCondition
            // 
            resources.ApplyResources(this.textBoxCondition, "textBoxCondition");
            this.textBoxCondition.Name = "textBoxCondition";
            this.textBoxCondition.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.textBoxCondition_MouseDoubleClick);
            // 
            // dataGridViewSplitExceptions
            // 
            this.dataGridViewSplitExceptions.AllowUserToAddRows = false;
            this.dataGridViewSplitExceptions.AllowUserToDeleteRows = false;
            this.dataGridViewSplitExceptions.AllowUserToResizeColumns = false;
            this.dataGridViewSplitExceptions.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewSplitExceptions, "dataGridViewSplitExceptions");
            this.dataGridViewSplitExceptions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSplitExceptions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnCondition,
            this.ColumnSplitAtStartEnd});
            this.dataGridViewSplitExceptions.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridViewSplitExceptions.Name = "dataGridViewSplitExceptions";
            this.dataGridViewSplitExceptions.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewSplitExceptions_CellMouseDoubleClick);
            // 
            // ColumnName
            // 
            this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnName.DataPropertyName = "Layer";
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            // 
            // ColumnCondition
            // 
            this.ColumnCondition.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnCondition.DataPropertyName = "Condition";
            this.ColumnCondition.FillWeight = 200F;
            resources.ApplyResources(this.ColumnCondition, "ColumnCondition");
            this.ColumnCondition.Name = "ColumnCondition";
            // 
            // ColumnSplitAtStartEnd
            // 
            this.ColumnSplitAtStartEnd.DataPropertyName = "SplitAtStartEnd";
            resources.ApplyResources(this.ColumnSplitAtStartEnd, "ColumnSplitAtStartEnd");
            this.ColumnSplitAtStartEnd.Name = "ColumnSplitAtStartEnd";
            // 
            // button_add
            // 
            resources.ApplyResources(this.button_add, "button_add");
            this.button_add.Image = global::QUARONEX.LibViewer.ResLibViewerImages.plus;
            this.button_add.Name = "button_add";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new System.EventHandler(this.button_add_Click);
            // 
            // button_remove
            // 
            resources.ApplyResources(this.button_remove, "button_remove");
            this.button_remove.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Minus;
            this.button_remove.Name = "button_remove";
            this.button_remove.UseVisualStyleBackColor = true;
            this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // SplitAndOnlyWithinOtherEditConstraintUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button_add);
            this.Controls.Add(this.button_remove);
            this.Controls.Add(this.dataGridViewSplitExceptions);
            this.Controls.Add(this.textBoxCondition);
            this.Controls.Add(this.textBoxOtherLayer);
            this.Controls.Add(this.buttonSelectOtherLayer);
            this.Controls.Add(this.label1);
            this.Name = "SplitAndOnlyWithinOtherEditConstraintUserControl";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSplitExceptions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxOtherLayer;
        private System.Windows.Forms.Button buttonSelectOtherLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxCondition;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridViewSplitExceptions;
        private System.Windows.Forms.Button button_add;
        private System.Windows.Forms.Button button_remove;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCondition;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnSplitAtStartEnd;
    }
}
