namespace QUARONEX.LibViewer.Controls
{
    partial class SelectAndSortLayersUserControl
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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectAndSortLayersUserControl));
            buttonDown = new System.Windows.Forms.Button();
            buttonUp = new System.Windows.Forms.Button();
            listBox1 = new System.Windows.Forms.ListBox();
            buttonRemove = new System.Windows.Forms.Button();
            buttonAdd = new System.Windows.Forms.Button();
            buttonInvert = new System.Windows.Forms.Button();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            SuspendLayout();
            // 
            // buttonDown
            // 
            resources.ApplyResources(buttonDown, "buttonDown");
            buttonDown.Image = ResLibViewerImages.Down;
            buttonDown.Name = "buttonDown";
            toolTip1.SetToolTip(buttonDown, resources.GetString("buttonDown.ToolTip"));
            buttonDown.UseVisualStyleBackColor = true;
            buttonDown.Click += buttonDown_Click;
            // 
            // buttonUp
            // 
            resources.ApplyResources(buttonUp, "buttonUp");
            buttonUp.Image = ResLibViewerImages.Up;
            buttonUp.Name = "buttonUp";
            toolTip1.SetToolTip(buttonUp, resources.GetString("buttonUp.ToolTip"));
            buttonUp.UseVisualStyleBackColor = true;
            buttonUp.Click += buttonUp_Click;
            // 
            // listBox1
            // 
            resources.ApplyResources(listBox1, "listBox1");
            listBox1.FormattingEnabled = true;
            listBox1.Name = "listBox1";
            listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            listBox1.MouseDoubleClick += listBox1_MouseDoubleClick;
            // 
            // buttonRemove
            // 
            resources.ApplyResources(buttonRemove, "buttonRemove");
            buttonRemove.Image = ResLibViewerImages.Minus;
            buttonRemove.Name = "buttonRemove";
            toolTip1.SetToolTip(buttonRemove, resources.GetString("buttonRemove.ToolTip"));
            buttonRemove.UseVisualStyleBackColor = true;
            buttonRemove.Click += buttonRemove_Click;
            // 
            // buttonAdd
            // 
            resources.ApplyResources(buttonAdd, "buttonAdd");
            buttonAdd.Image = ResLibViewerImages.add;
            buttonAdd.Name = "buttonAdd";
            toolTip1.SetToolTip(buttonAdd, resources.GetString("buttonAdd.ToolTip"));
            buttonAdd.UseVisualStyleBackColor = true;
            buttonAdd.Click += buttonAdd_Click;
            // 
            // buttonInvert
            // 
            resources.ApplyResources(buttonInvert, "buttonInvert");
            buttonInvert.Image = ResLibViewerImages.refresh;
            buttonInvert.Name = "buttonInvert";
            toolTip1.SetToolTip(buttonInvert, resources.GetString("buttonInvert.ToolTip"));
            buttonInvert.UseVisualStyleBackColor = true;
            buttonInvert.Click += buttonInvert_Click;
            // 
            // SelectAndSortLayersUserControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(buttonInvert);
            Controls.Add(buttonRemove);
            Controls.Add(buttonAdd);
            Controls.Add(buttonDown);
            Controls.Add(buttonUp);
            Controls.Add(listBox1);
            Name = "SelectAndSortLayersUserControl";
            ResumeLayout(false);
        }

        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonInvert;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
