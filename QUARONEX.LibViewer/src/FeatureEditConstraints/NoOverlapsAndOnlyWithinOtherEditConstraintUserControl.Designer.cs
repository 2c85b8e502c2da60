using QUARONEX.LibViewer.Helpers;
namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    partial class NoOverlapsAndOnlyWithinOtherEditConstraintUserControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoOverlapsAndOnlyWithinOtherEditConstraintUserControl));
            this.checkBoxOnlyActivateGapsInTopoCheck = new System.Windows.Forms.CheckBox();
            this.textBoxOtherLayer = new System.Windows.Forms.TextBox();
            this.buttonSelectOtherLayer = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxPreventMultiparts = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxOnlyActivateGapsInTopoCheck
            // 
            resources.ApplyResources(this.checkBoxOnlyActivateGapsInTopoCheck, "checkBoxOnlyActivateGapsInTopoCheck");
            this.checkBoxOnlyActivateGapsInTopoCheck.Name = "checkBoxOnlyActivateGapsInTopoCheck";
            this.checkBoxOnlyActivateGapsInTopoCheck.UseVisualStyleBackColor = true;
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
            this.buttonSelectOtherLayer.Image = ResLibViewerImages.select_layer_small;
            this.buttonSelectOtherLayer.Name = "buttonSelectOtherLayer";
            this.buttonSelectOtherLayer.UseVisualStyleBackColor = true;
            this.buttonSelectOtherLayer.Click += new System.EventHandler(this.buttonSelectOtherLayer_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxPreventMultiparts
            // 
            resources.ApplyResources(this.checkBoxPreventMultiparts, "checkBoxPreventMultiparts");
            this.checkBoxPreventMultiparts.Name = "checkBoxPreventMultiparts";
            this.checkBoxPreventMultiparts.UseVisualStyleBackColor = true;
            // 
            // NoOverlapsAndOnlyWithinOtherEditConstraintUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxPreventMultiparts);
            this.Controls.Add(this.textBoxOtherLayer);
            this.Controls.Add(this.buttonSelectOtherLayer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxOnlyActivateGapsInTopoCheck);
            this.Name = "NoOverlapsAndOnlyWithinOtherEditConstraintUserControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxOnlyActivateGapsInTopoCheck;
        private System.Windows.Forms.TextBox textBoxOtherLayer;
        private System.Windows.Forms.Button buttonSelectOtherLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxPreventMultiparts;
    }
}
