namespace QUARONEX.LibViewer.Forms
{
    partial class JoinFeatureLayersForm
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JoinFeatureLayersForm));
			this.button_start = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_SelectMainLayer = new System.Windows.Forms.Button();
			this.textBox_MainLayer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBox_MainJoinField = new System.Windows.Forms.ComboBox();
			this.comboBox_OtherJoinField = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.button_cancel = new System.Windows.Forms.Button();
			this.textBox_JoinedLayer = new System.Windows.Forms.TextBox();
			this.button_SelectedJoinedLayer = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.chkIncludeUnjoinedLeft = new System.Windows.Forms.CheckBox();
			this.chkIncludeUnjoinedRight = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// button_start
			// 
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_SelectMainLayer
			// 
			this.button_SelectMainLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
			resources.ApplyResources(this.button_SelectMainLayer, "button_SelectMainLayer");
			this.button_SelectMainLayer.Name = "button_SelectMainLayer";
			this.button_SelectMainLayer.UseVisualStyleBackColor = true;
			this.button_SelectMainLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
			// 
			// textBox_MainLayer
			// 
			this.textBox_MainLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			resources.ApplyResources(this.textBox_MainLayer, "textBox_MainLayer");
			this.textBox_MainLayer.Name = "textBox_MainLayer";
			this.textBox_MainLayer.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBox_MainJoinField
			// 
			this.comboBox_MainJoinField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_MainJoinField.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_MainJoinField, "comboBox_MainJoinField");
			this.comboBox_MainJoinField.Name = "comboBox_MainJoinField";
			// 
			// comboBox_OtherJoinField
			// 
			this.comboBox_OtherJoinField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_OtherJoinField.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_OtherJoinField, "comboBox_OtherJoinField");
			this.comboBox_OtherJoinField.Name = "comboBox_OtherJoinField";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// textBox_JoinedLayer
			// 
			this.textBox_JoinedLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			resources.ApplyResources(this.textBox_JoinedLayer, "textBox_JoinedLayer");
			this.textBox_JoinedLayer.Name = "textBox_JoinedLayer";
			this.textBox_JoinedLayer.ReadOnly = true;
			// 
			// button_SelectedJoinedLayer
			// 
			this.button_SelectedJoinedLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
			resources.ApplyResources(this.button_SelectedJoinedLayer, "button_SelectedJoinedLayer");
			this.button_SelectedJoinedLayer.Name = "button_SelectedJoinedLayer";
			this.button_SelectedJoinedLayer.UseVisualStyleBackColor = true;
			this.button_SelectedJoinedLayer.Click += new System.EventHandler(this.button_SelectedJoinedLayer_Click);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// chkIncludeUnjoinedLeft
			// 
			resources.ApplyResources(this.chkIncludeUnjoinedLeft, "chkIncludeUnjoinedLeft");
			this.chkIncludeUnjoinedLeft.Name = "chkIncludeUnjoinedLeft";
			this.chkIncludeUnjoinedLeft.UseVisualStyleBackColor = true;
			// 
			// chkIncludeUnjoinedRight
			// 
			resources.ApplyResources(this.chkIncludeUnjoinedRight, "chkIncludeUnjoinedRight");
			this.chkIncludeUnjoinedRight.Name = "chkIncludeUnjoinedRight";
			this.chkIncludeUnjoinedRight.UseVisualStyleBackColor = true;
			// 
			// JoinFeatureLayersForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.chkIncludeUnjoinedRight);
			this.Controls.Add(this.chkIncludeUnjoinedLeft);
			this.Controls.Add(this.textBox_JoinedLayer);
			this.Controls.Add(this.button_SelectedJoinedLayer);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.comboBox_OtherJoinField);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBox_MainJoinField);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox_MainLayer);
			this.Controls.Add(this.button_SelectMainLayer);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "JoinFeatureLayersForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectMainLayer;
        private System.Windows.Forms.TextBox textBox_MainLayer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_MainJoinField;
        private System.Windows.Forms.ComboBox comboBox_OtherJoinField;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.TextBox textBox_JoinedLayer;
        private System.Windows.Forms.Button button_SelectedJoinedLayer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkIncludeUnjoinedLeft;
        private System.Windows.Forms.CheckBox chkIncludeUnjoinedRight;
    }
}
