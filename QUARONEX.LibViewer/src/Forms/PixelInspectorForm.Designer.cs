namespace QUARONEX.LibViewer.Forms
{
    public partial class PixelInspectorForm
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Vom Windows Form-Designer generierter Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PixelInspectorForm));
            this.textBox_width = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_refresh = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_height = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_cell_width = new System.Windows.Forms.TextBox();
            this.button_default = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_cell_height = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1_close = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_CopyToClipboard = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_down = new System.Windows.Forms.Button();
            this.button_up = new System.Windows.Forms.Button();
            this.button_right = new System.Windows.Forms.Button();
            this.button_left = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox_width
            // 
            resources.ApplyResources(this.textBox_width, "textBox_width");
            this.textBox_width.Name = "textBox_width";
            this.textBox_width.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_width_KeyPress);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button_refresh
            // 
            resources.ApplyResources(this.button_refresh, "button_refresh");
            this.button_refresh.Name = "button_refresh";
            this.button_refresh.UseVisualStyleBackColor = true;
            this.button_refresh.Click += new System.EventHandler(this.button_refresh_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_height
            // 
            resources.ApplyResources(this.textBox_height, "textBox_height");
            this.textBox_height.Name = "textBox_height";
            this.textBox_height.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_height_KeyPress);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_cell_width
            // 
            resources.ApplyResources(this.textBox_cell_width, "textBox_cell_width");
            this.textBox_cell_width.Name = "textBox_cell_width";
            this.textBox_cell_width.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_cell_width_KeyPress);
            // 
            // button_default
            // 
            resources.ApplyResources(this.button_default, "button_default");
            this.button_default.Name = "button_default";
            this.button_default.UseVisualStyleBackColor = true;
            this.button_default.Click += new System.EventHandler(this.button_default_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_cell_height
            // 
            resources.ApplyResources(this.textBox_cell_height, "textBox_cell_height");
            this.textBox_cell_height.Name = "textBox_cell_height";
            this.textBox_cell_height.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_cell_height_KeyPress);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.button_default);
            this.panel1.Controls.Add(this.textBox_cell_height);
            this.panel1.Controls.Add(this.button_refresh);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.textBox_width);
            this.panel1.Controls.Add(this.textBox_height);
            this.panel1.Controls.Add(this.textBox_cell_width);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Name = "panel1";
            // 
            // button1_close
            // 
            resources.ApplyResources(this.button1_close, "button1_close");
            this.button1_close.Name = "button1_close";
            this.button1_close.UseVisualStyleBackColor = true;
            this.button1_close.Click += new System.EventHandler(this.button1_close_Click);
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
            // button_CopyToClipboard
            // 
            resources.ApplyResources(this.button_CopyToClipboard, "button_CopyToClipboard");
            this.button_CopyToClipboard.Image = ResLibViewerImages.clipboard;
            this.button_CopyToClipboard.Name = "button_CopyToClipboard";
            this.toolTip1.SetToolTip(this.button_CopyToClipboard, resources.GetString("button_CopyToClipboard.ToolTip"));
            this.button_CopyToClipboard.UseVisualStyleBackColor = true;
            this.button_CopyToClipboard.Click += new System.EventHandler(this.button_CopyToClipboard_Click);
            // 
            // button_down
            // 
            resources.ApplyResources(this.button_down, "button_down");
            this.button_down.BackgroundImage = ResLibViewerImages.Down;
            this.button_down.Name = "button_down";
            this.button_down.UseVisualStyleBackColor = true;
            this.button_down.Click += new System.EventHandler(this.button_down_Click);
            // 
            // button_up
            // 
            resources.ApplyResources(this.button_up, "button_up");
            this.button_up.BackgroundImage = ResLibViewerImages.Up;
            this.button_up.Name = "button_up";
            this.button_up.UseVisualStyleBackColor = true;
            this.button_up.Click += new System.EventHandler(this.button_up_Click);
            // 
            // button_right
            // 
            resources.ApplyResources(this.button_right, "button_right");
            this.button_right.BackgroundImage = ResLibViewerImages.Forward;
            this.button_right.Name = "button_right";
            this.button_right.UseVisualStyleBackColor = true;
            this.button_right.Click += new System.EventHandler(this.button_right_Click);
            // 
            // button_left
            // 
            resources.ApplyResources(this.button_left, "button_left");
            this.button_left.BackgroundImage = ResLibViewerImages.Back;
            this.button_left.Name = "button_left";
            this.button_left.UseVisualStyleBackColor = true;
            this.button_left.Click += new System.EventHandler(this.button_left_Click);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            // 
            // PixelInspectorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.button_up);
            this.Controls.Add(this.button_down);
            this.Controls.Add(this.button_right);
            this.Controls.Add(this.button_left);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button_CopyToClipboard);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button1_close);
            this.Controls.Add(this.panel1);
            this.Name = "PixelInspectorForm";
            this.ShowIcon = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.TextBox textBox_width;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_refresh;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_height;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_cell_width;
        private System.Windows.Forms.Button button_default;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_cell_height;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1_close;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_CopyToClipboard;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button button_down;
        private System.Windows.Forms.Button button_up;
        private System.Windows.Forms.Button button_right;
        private System.Windows.Forms.Button button_left;
        private System.Windows.Forms.TabControl tabControl1;
    }
}
