#nullable disable
namespace QUARONEX.LibViewer.Forms
{
    partial class SortLayersForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.CheckBox checkBox_Alphabetical;
        private System.Windows.Forms.CheckBox checkBox_ByType;
        private System.Windows.Forms.CheckBox checkBox_Recursive;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.CheckBox checkBox_Descending;
        private System.Windows.Forms.Button btnShowHelp;




        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortLayersForm));
            checkBox_Alphabetical = new System.Windows.Forms.CheckBox();
            checkBox_ByType = new System.Windows.Forms.CheckBox();
            checkBox_Recursive = new System.Windows.Forms.CheckBox();
            button_cancel = new System.Windows.Forms.Button();
            button_start = new System.Windows.Forms.Button();
            checkBox_Descending = new System.Windows.Forms.CheckBox();
            btnShowHelp = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // checkBox_Alphabetical
            // 
            resources.ApplyResources(checkBox_Alphabetical, "checkBox_Alphabetical");
            checkBox_Alphabetical.Checked = true;
            checkBox_Alphabetical.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox_Alphabetical.Name = "checkBox_Alphabetical";
            checkBox_Alphabetical.UseVisualStyleBackColor = true;
            checkBox_Alphabetical.CheckedChanged += checkBox_CheckedChanged;
            // 
            // checkBox_ByType
            // 
            resources.ApplyResources(checkBox_ByType, "checkBox_ByType");
            checkBox_ByType.Checked = true;
            checkBox_ByType.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox_ByType.Name = "checkBox_ByType";
            checkBox_ByType.UseVisualStyleBackColor = true;
            checkBox_ByType.CheckedChanged += checkBox_CheckedChanged;
            // 
            // checkBox_Recursive
            // 
            resources.ApplyResources(checkBox_Recursive, "checkBox_Recursive");
            checkBox_Recursive.Checked = true;
            checkBox_Recursive.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox_Recursive.Name = "checkBox_Recursive";
            checkBox_Recursive.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.DialogResult = System.Windows.Forms.DialogResult.OK;
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            // 
            // checkBox_Descending
            // 
            resources.ApplyResources(checkBox_Descending, "checkBox_Descending");
            checkBox_Descending.Name = "checkBox_Descending";
            checkBox_Descending.UseVisualStyleBackColor = true;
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
            // SortLayersForm
            // 
            AcceptButton = button_start;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = button_cancel;
            Controls.Add(btnShowHelp);
            Controls.Add(checkBox_Descending);
            Controls.Add(button_cancel);
            Controls.Add(button_start);
            Controls.Add(checkBox_Recursive);
            Controls.Add(checkBox_ByType);
            Controls.Add(checkBox_Alphabetical);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SortLayersForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
