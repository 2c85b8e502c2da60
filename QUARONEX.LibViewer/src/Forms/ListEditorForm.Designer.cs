namespace QUARONEX.LibViewer.Forms
{
    partial class ListEditorForm
    {
        private System.ComponentModel.IContainer? components = null;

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
            this.button_add = new System.Windows.Forms.Button();
            this.button_remove = new System.Windows.Forms.Button();
            this.button_up = new System.Windows.Forms.Button();
            this.button_down = new System.Windows.Forms.Button();
            this.button_edit = new System.Windows.Forms.Button();
            this.listBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // button_add
            // 
            this.button_add.Image = ResLibViewerImages.add;
            this.button_add.Location = new System.Drawing.Point(12, 12);
            this.button_add.Name = "button_add";
            this.button_add.Size = new System.Drawing.Size(26, 26);
            this.button_add.TabIndex = 2;
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new System.EventHandler(this.button_add_Click);
            // 
            // button_remove
            // 
            this.button_remove.Image = ResLibViewerImages.Minus;
            this.button_remove.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_remove.Location = new System.Drawing.Point(12, 76);
            this.button_remove.Name = "button_remove";
            this.button_remove.Size = new System.Drawing.Size(26, 26);
            this.button_remove.TabIndex = 16;
            this.button_remove.UseVisualStyleBackColor = true;
            this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
            // 
            // button_up
            // 
            this.button_up.Image = ResLibViewerImages.Up;
            this.button_up.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_up.Location = new System.Drawing.Point(346, 12);
            this.button_up.Name = "button_up";
            this.button_up.Size = new System.Drawing.Size(26, 26);
            this.button_up.TabIndex = 17;
            this.button_up.UseVisualStyleBackColor = true;
            this.button_up.Click += new System.EventHandler(this.button_up_Click);
            // 
            // button_down
            // 
            this.button_down.Image = ResLibViewerImages.Down;
            this.button_down.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_down.Location = new System.Drawing.Point(346, 44);
            this.button_down.Name = "button_down";
            this.button_down.Size = new System.Drawing.Size(26, 26);
            this.button_down.TabIndex = 18;
            this.button_down.UseVisualStyleBackColor = true;
            this.button_down.Click += new System.EventHandler(this.button_down_Click);
            // 
            // button_edit
            // 
            this.button_edit.Image = ResLibViewerImages.settings;
            this.button_edit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_edit.Location = new System.Drawing.Point(12, 44);
            this.button_edit.Name = "button_edit";
            this.button_edit.Size = new System.Drawing.Size(26, 26);
            this.button_edit.TabIndex = 17;
            this.button_edit.UseVisualStyleBackColor = true;
            this.button_edit.Click += new System.EventHandler(this.button_edit_Click);
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.Location = new System.Drawing.Point(44, 12);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(296, 238);
            this.listBox.TabIndex = 19;
            this.listBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox_MouseDoubleClick);
            // 
            // ListEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(384, 262);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.button_edit);
            this.Controls.Add(this.button_down);
            this.Controls.Add(this.button_add);
            this.Controls.Add(this.button_up);
            this.Controls.Add(this.button_remove);
            this.MinimumSize = new System.Drawing.Size(240, 200);
            this.Name = "ListEditorForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "<Title>";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button button_add = null!;
        private System.Windows.Forms.Button button_remove = null!;
        private System.Windows.Forms.Button button_up = null!;
        private System.Windows.Forms.Button button_down = null!;
        private System.Windows.Forms.Button button_edit = null!;
        private System.Windows.Forms.ListBox listBox = null!;
    }
}
