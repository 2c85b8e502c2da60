namespace QUARONEX.LibViewer.Forms
{
    partial class ConditionalHiddenReadonlyNotNullColumnInfoForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalHiddenReadonlyNotNullColumnInfoForm));
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.buttonSetNotNullCondition = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxNoNullCondition = new System.Windows.Forms.TextBox();
            this.buttonSetReadOnlyCondition = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxReadOnlyCondition = new System.Windows.Forms.TextBox();
            this.buttonSetHiddenCondition = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxHiddenCondition = new System.Windows.Forms.TextBox();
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
            // textBoxNoNullCondition
            // 
            resources.ApplyResources(this.textBoxNoNullCondition, "textBoxNoNullCondition");
            this.textBoxNoNullCondition.Name = "textBoxNoNullCondition";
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
            // ConditionalHiddenReadonlyNotNullColumnInfoForm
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
            this.Controls.Add(this.textBoxNoNullCondition);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Name = "ConditionalHiddenReadonlyNotNullColumnInfoForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button buttonSetNotNullCondition;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxNoNullCondition;
        private System.Windows.Forms.Button buttonSetReadOnlyCondition;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxReadOnlyCondition;
        private System.Windows.Forms.Button buttonSetHiddenCondition;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxHiddenCondition;
    }
}
