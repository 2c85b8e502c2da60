namespace QUARONEX.LibViewer.Forms
{
	partial class SelectSpatialReferenceForm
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSpatialReferenceForm));
			this.label_known = new System.Windows.Forms.Label();
			this.comboBox_known = new System.Windows.Forms.ComboBox();
			this.label_definition = new System.Windows.Forms.Label();
			this.textBox_definition = new System.Windows.Forms.TextBox();
			this.button_browse = new System.Windows.Forms.Button();
			this.button_ok = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_known, "label_known");
			this.label_known.Name = "label_known";
			this.comboBox_known.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_known.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_known, "comboBox_known");
			this.comboBox_known.Name = "comboBox_known";
			this.comboBox_known.SelectedIndexChanged += new System.EventHandler(this.comboBox_known_SelectedIndexChanged);
			resources.ApplyResources(this.label_definition, "label_definition");
			this.label_definition.Name = "label_definition";
			resources.ApplyResources(this.textBox_definition, "textBox_definition");
			this.textBox_definition.Multiline = true;
			this.textBox_definition.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox_definition.Name = "textBox_definition";
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			resources.ApplyResources(this.button_ok, "button_ok");
			this.button_ok.Name = "button_ok";
			this.button_ok.UseVisualStyleBackColor = true;
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			this.CancelButton = this.button_cancel;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBox_definition);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.label_definition);
			this.Controls.Add(this.comboBox_known);
			this.Controls.Add(this.label_known);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_ok);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectSpatialReferenceForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Label label_known;
		private System.Windows.Forms.ComboBox comboBox_known;
		private System.Windows.Forms.Label label_definition;
		private System.Windows.Forms.TextBox textBox_definition;
		private System.Windows.Forms.Button button_browse;
		private System.Windows.Forms.Button button_ok;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button btnShowHelp;
	}
}
