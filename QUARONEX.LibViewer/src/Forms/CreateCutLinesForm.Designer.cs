namespace QUARONEX.LibViewer.Forms {
    partial class CreateCutLinesForm {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QUARONEX.LibViewer.Forms.CreateCutLinesForm));
            button_start = new System.Windows.Forms.Button();
            btnShowHelp = new System.Windows.Forms.Button();
            button_cancel = new System.Windows.Forms.Button();
            textBoxMaximumVertexCount = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            radioButtonRasterExtent = new System.Windows.Forms.RadioButton();
            radioButtonApproxDataExtent = new System.Windows.Forms.RadioButton();
            textBoxPyramidSize = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            textBoxBuffer = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += button_start_Click;
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            // 
            // textBoxMaximumVertexCount
            // 
            resources.ApplyResources(textBoxMaximumVertexCount, "textBoxMaximumVertexCount");
            textBoxMaximumVertexCount.Name = "textBoxMaximumVertexCount";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // radioButtonRasterExtent
            // 
            resources.ApplyResources(radioButtonRasterExtent, "radioButtonRasterExtent");
            radioButtonRasterExtent.Checked = true;
            radioButtonRasterExtent.Name = "radioButtonRasterExtent";
            radioButtonRasterExtent.TabStop = true;
            radioButtonRasterExtent.UseVisualStyleBackColor = true;
            // 
            // radioButtonApproxDataExtent
            // 
            resources.ApplyResources(radioButtonApproxDataExtent, "radioButtonApproxDataExtent");
            radioButtonApproxDataExtent.Name = "radioButtonApproxDataExtent";
            radioButtonApproxDataExtent.UseVisualStyleBackColor = true;
            radioButtonApproxDataExtent.CheckedChanged += radioButtonApproxDataExtent_CheckedChanged;
            // 
            // textBoxPyramidSize
            // 
            resources.ApplyResources(textBoxPyramidSize, "textBoxPyramidSize");
            textBoxPyramidSize.Name = "textBoxPyramidSize";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // textBoxBuffer
            // 
            resources.ApplyResources(textBoxBuffer, "textBoxBuffer");
            textBoxBuffer.Name = "textBoxBuffer";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // CreateCutLinesForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(textBoxBuffer);
            Controls.Add(label2);
            Controls.Add(textBoxPyramidSize);
            Controls.Add(label1);
            Controls.Add(radioButtonApproxDataExtent);
            Controls.Add(radioButtonRasterExtent);
            Controls.Add(textBoxMaximumVertexCount);
            Controls.Add(label4);
            Controls.Add(button_cancel);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CreateCutLinesForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
