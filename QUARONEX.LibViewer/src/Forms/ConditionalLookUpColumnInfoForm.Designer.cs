namespace QUARONEX.LibViewer.Forms
{
    partial class ConditionalLookUpColumnInfoForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalLookUpColumnInfoForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBoxUseDisplayNames = new System.Windows.Forms.CheckBox();
            this.buttonSetNotNullCondition = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxNotNullCondition = new System.Windows.Forms.TextBox();
            this.buttonSetReadOnlyCondition = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxReadOnlyCondition = new System.Windows.Forms.TextBox();
            this.buttonSetHiddenCondition = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxHiddenCondition = new System.Windows.Forms.TextBox();
            this.dataGridView_Picklist = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Picklist)).BeginInit();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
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
            // checkBoxUseDisplayNames
            // 
            resources.ApplyResources(this.checkBoxUseDisplayNames, "checkBoxUseDisplayNames");
            this.checkBoxUseDisplayNames.Checked = true;
            this.checkBoxUseDisplayNames.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseDisplayNames.Name = "checkBoxUseDisplayNames";
            this.checkBoxUseDisplayNames.UseVisualStyleBackColor = true;
            // 
            // buttonSetNotNullCondition
            // 
            resources.ApplyResources(this.buttonSetNotNullCondition, "buttonSetNotNullCondition");
            this.buttonSetNotNullCondition.Name = "buttonSetNotNullCondition";
            this.buttonSetNotNullCondition.UseVisualStyleBackColor = true;
            this.buttonSetNotNullCondition.Click += new System.EventHandler(this.buttonSetNotNullCondition_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxNotNullCondition
            // 
            resources.ApplyResources(this.textBoxNotNullCondition, "textBoxNotNullCondition");
            this.textBoxNotNullCondition.Name = "textBoxNotNullCondition";
            // 
            // buttonSetReadOnlyCondition
            // 
            resources.ApplyResources(this.buttonSetReadOnlyCondition, "buttonSetReadOnlyCondition");
            this.buttonSetReadOnlyCondition.Name = "buttonSetReadOnlyCondition";
            this.buttonSetReadOnlyCondition.UseVisualStyleBackColor = true;
            this.buttonSetReadOnlyCondition.Click += new System.EventHandler(this.buttonSetReadOnlyCondition_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxReadOnlyCondition
            // 
            resources.ApplyResources(this.textBoxReadOnlyCondition, "textBoxReadOnlyCondition");
            this.textBoxReadOnlyCondition.Name = "textBoxReadOnlyCondition";
            // 
            // buttonSetHiddenCondition
            // 
            resources.ApplyResources(this.buttonSetHiddenCondition, "buttonSetHiddenCondition");
            this.buttonSetHiddenCondition.Name = "buttonSetHiddenCondition";
            this.buttonSetHiddenCondition.UseVisualStyleBackColor = true;
            this.buttonSetHiddenCondition.Click += new System.EventHandler(this.buttonSetHiddenCondition_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxHiddenCondition
            // 
            resources.ApplyResources(this.textBoxHiddenCondition, "textBoxHiddenCondition");
            this.textBoxHiddenCondition.Name = "textBoxHiddenCondition";
            // 
            // dataGridView_Picklist
            // 
            this.dataGridView_Picklist.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridView_Picklist.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridView_Picklist, "dataGridView_Picklist");
            this.dataGridView_Picklist.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_Picklist.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView_Picklist.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView_Picklist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_Picklist.Name = "dataGridView_Picklist";
            this.dataGridView_Picklist.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_Picklist_CellMouseDoubleClick);
            this.dataGridView_Picklist.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_Picklist_DataError);
            // 
            // ConditionalLookUpColumnInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonSetHiddenCondition);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxHiddenCondition);
            this.Controls.Add(this.buttonSetReadOnlyCondition);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxReadOnlyCondition);
            this.Controls.Add(this.buttonSetNotNullCondition);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxNotNullCondition);
            this.Controls.Add(this.checkBoxUseDisplayNames);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.dataGridView_Picklist);
            this.Name = "ConditionalLookUpColumnInfoForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Picklist)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_Picklist;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBoxUseDisplayNames;
        private System.Windows.Forms.Button buttonSetNotNullCondition;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxNotNullCondition;
        private System.Windows.Forms.Button buttonSetReadOnlyCondition;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxReadOnlyCondition;
        private System.Windows.Forms.Button buttonSetHiddenCondition;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxHiddenCondition;
    }
}
