namespace QUARONEX.LibViewer.Forms
{
    partial class CreateProfileDifferenceForm
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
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

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateProfileDifferenceForm));
            this.textBox_Profile1 = new System.Windows.Forms.TextBox();
            this.button_SelectProfile1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_Profile2 = new System.Windows.Forms.TextBox();
            this.button_SelectProfile2 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.button_create = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox_Profile1
            // 
            this.textBox_Profile1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_Profile1, "textBox_Profile1");
            this.textBox_Profile1.Name = "textBox_Profile1";
            this.textBox_Profile1.ReadOnly = true;
            // 
            // button_SelectProfile1
            // 
            this.button_SelectProfile1.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectProfile1, "button_SelectProfile1");
            this.button_SelectProfile1.Name = "button_SelectProfile1";
            this.button_SelectProfile1.UseVisualStyleBackColor = true;
            this.button_SelectProfile1.Click += new System.EventHandler(this.button_SelectProfile1_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_Profile2
            // 
            this.textBox_Profile2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_Profile2, "textBox_Profile2");
            this.textBox_Profile2.Name = "textBox_Profile2";
            this.textBox_Profile2.ReadOnly = true;
            // 
            // button_SelectProfile2
            // 
            this.button_SelectProfile2.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectProfile2, "button_SelectProfile2");
            this.button_SelectProfile2.Name = "button_SelectProfile2";
            this.button_SelectProfile2.UseVisualStyleBackColor = true;
            this.button_SelectProfile2.Click += new System.EventHandler(this.button_SelectProfile2_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // button_create
            // 
            resources.ApplyResources(this.button_create, "button_create");
            this.button_create.Name = "button_create";
            this.button_create.UseVisualStyleBackColor = true;
            this.button_create.Click += new System.EventHandler(this.button_create_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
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
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // CreateProfileDifferenceForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button_create);
            this.Controls.Add(this.textBox_Profile2);
            this.Controls.Add(this.button_SelectProfile2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_Profile1);
            this.Controls.Add(this.button_SelectProfile1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateProfileDifferenceForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox textBox_Profile1;
        private System.Windows.Forms.Button button_SelectProfile1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_Profile2;
        private System.Windows.Forms.Button button_SelectProfile2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_create;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button btnShowHelp;

    }
}
