using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class DataRowPropertyGridForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_cancel;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataRowPropertyGridForm));
            propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            button_OK = new System.Windows.Forms.Button();
            button_cancel = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // propertyGrid1
            //
            resources.ApplyResources(propertyGrid1, "propertyGrid1");
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.PropertySort = PropertySort.NoSort;
            propertyGrid1.ToolbarVisible = false;
            //
            // button_OK
            //
            resources.ApplyResources(button_OK, "button_OK");
            button_OK.Name = "button_OK";
            button_OK.UseVisualStyleBackColor = true;
            button_OK.Click += button_OK_Click;
            //
            // button_cancel
            //
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            //
            // DataRowPropertyGridForm
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(button_cancel);
            Controls.Add(button_OK);
            Controls.Add(propertyGrid1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DataRowPropertyGridForm";
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Hide;
            ResumeLayout(false);
        }

        #endregion
    }
}
