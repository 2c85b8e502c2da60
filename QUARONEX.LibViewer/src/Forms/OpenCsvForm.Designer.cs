namespace QUARONEX.LibViewer.Forms
{
    partial class OpenCsvForm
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
            this.label_file = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.label_separator = new System.Windows.Forms.Label();
            this.comboBox_separator = new System.Windows.Forms.ComboBox();
            this.label_decimal = new System.Windows.Forms.Label();
            this.textBox_decimal = new System.Windows.Forms.TextBox();
            this.label_X = new System.Windows.Forms.Label();
            this.comboBox_X = new System.Windows.Forms.ComboBox();
            this.label_Y = new System.Windows.Forms.Label();
            this.comboBox_Y = new System.Windows.Forms.ComboBox();
            this.label_Z = new System.Windows.Forms.Label();
            this.comboBox_Z = new System.Windows.Forms.ComboBox();
            this.button_browse = new System.Windows.Forms.Button();
            this.button_open = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_file
            // 
            this.label_file.AutoSize = true;
            this.label_file.Location = new System.Drawing.Point(12, 15);
            this.label_file.Name = "label_file";
            this.label_file.Text = "File:";
            // 
            // textBox_file
            // 
            this.textBox_file.Location = new System.Drawing.Point(130, 12);
            this.textBox_file.Name = "textBox_file";
            this.textBox_file.Size = new System.Drawing.Size(230, 23);
            this.textBox_file.TabIndex = 0;
            // 
            // label_separator
            // 
            this.label_separator.AutoSize = true;
            this.label_separator.Location = new System.Drawing.Point(12, 44);
            this.label_separator.Name = "label_separator";
            this.label_separator.Text = "Separator:";
            // 
            // comboBox_separator
            // 
            this.comboBox_separator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_separator.Location = new System.Drawing.Point(130, 41);
            this.comboBox_separator.Name = "comboBox_separator";
            this.comboBox_separator.Size = new System.Drawing.Size(150, 23);
            this.comboBox_separator.TabIndex = 1;
            this.comboBox_separator.SelectedIndexChanged += new System.EventHandler(this.comboBox_separator_SelectedIndexChanged);
            // 
            // label_decimal
            // 
            this.label_decimal.AutoSize = true;
            this.label_decimal.Location = new System.Drawing.Point(12, 73);
            this.label_decimal.Name = "label_decimal";
            this.label_decimal.Text = "Decimal separator:";
            // 
            // textBox_decimal
            // 
            this.textBox_decimal.Location = new System.Drawing.Point(130, 70);
            this.textBox_decimal.Name = "textBox_decimal";
            this.textBox_decimal.Size = new System.Drawing.Size(150, 23);
            this.textBox_decimal.TabIndex = 2;
            this.textBox_decimal.Text = ".";
            // 
            // label_X
            // 
            this.label_X.AutoSize = true;
            this.label_X.Location = new System.Drawing.Point(12, 102);
            this.label_X.Name = "label_X";
            this.label_X.Text = "X column:";
            // 
            // comboBox_X
            // 
            this.comboBox_X.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_X.Location = new System.Drawing.Point(130, 99);
            this.comboBox_X.Name = "comboBox_X";
            this.comboBox_X.Size = new System.Drawing.Size(150, 23);
            this.comboBox_X.TabIndex = 3;
            // 
            // label_Y
            // 
            this.label_Y.AutoSize = true;
            this.label_Y.Location = new System.Drawing.Point(12, 131);
            this.label_Y.Name = "label_Y";
            this.label_Y.Text = "Y column:";
            // 
            // comboBox_Y
            // 
            this.comboBox_Y.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Y.Location = new System.Drawing.Point(130, 128);
            this.comboBox_Y.Name = "comboBox_Y";
            this.comboBox_Y.Size = new System.Drawing.Size(150, 23);
            this.comboBox_Y.TabIndex = 4;
            // 
            // label_Z
            // 
            this.label_Z.AutoSize = true;
            this.label_Z.Location = new System.Drawing.Point(12, 160);
            this.label_Z.Name = "label_Z";
            this.label_Z.Text = "Z column:";
            // 
            // comboBox_Z
            // 
            this.comboBox_Z.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Z.Location = new System.Drawing.Point(130, 157);
            this.comboBox_Z.Name = "comboBox_Z";
            this.comboBox_Z.Size = new System.Drawing.Size(150, 23);
            this.comboBox_Z.TabIndex = 5;
            // 
            // button_browse
            // 
            this.button_browse.Location = new System.Drawing.Point(366, 11);
            this.button_browse.Name = "button_browse";
            this.button_browse.Size = new System.Drawing.Size(75, 25);
            this.button_browse.TabIndex = 6;
            this.button_browse.Text = "Browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // button_open
            // 
            this.button_open.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.button_open.Location = new System.Drawing.Point(285, 192);
            this.button_open.Name = "button_open";
            this.button_open.Size = new System.Drawing.Size(75, 25);
            this.button_open.TabIndex = 7;
            this.button_open.Text = "Open";
            this.button_open.UseVisualStyleBackColor = true;
            this.button_open.Click += new System.EventHandler(this.button_open_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(366, 192);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 25);
            this.button_cancel.TabIndex = 8;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // btnShowHelp
            // 
            this.btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Location = new System.Drawing.Point(12, 193);
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Size = new System.Drawing.Size(24, 24);
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // OpenCsvForm
            // 
            this.AcceptButton = this.button_open;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(453, 229);
            this.Controls.Add(this.label_file);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.label_separator);
            this.Controls.Add(this.comboBox_separator);
            this.Controls.Add(this.label_decimal);
            this.Controls.Add(this.textBox_decimal);
            this.Controls.Add(this.label_X);
            this.Controls.Add(this.comboBox_X);
            this.Controls.Add(this.label_Y);
            this.Controls.Add(this.comboBox_Y);
            this.Controls.Add(this.label_Z);
            this.Controls.Add(this.comboBox_Z);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.button_open);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenCsvForm";
            this.ShowIcon = false;
            this.Text = "Open CSV point data";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_file;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Label label_separator;
        private System.Windows.Forms.ComboBox comboBox_separator;
        private System.Windows.Forms.Label label_decimal;
        private System.Windows.Forms.TextBox textBox_decimal;
        private System.Windows.Forms.Label label_X;
        private System.Windows.Forms.ComboBox comboBox_X;
        private System.Windows.Forms.Label label_Y;
        private System.Windows.Forms.ComboBox comboBox_Y;
        private System.Windows.Forms.Label label_Z;
        private System.Windows.Forms.ComboBox comboBox_Z;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Button button_open;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button btnShowHelp;
    }
}
