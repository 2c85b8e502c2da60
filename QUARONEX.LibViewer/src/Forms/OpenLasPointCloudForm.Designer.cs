namespace QUARONEX.LibViewer.Forms
{
	partial class OpenLasPointCloudForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenLasPointCloudForm));
			this.button_cancel = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_browse = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxFile = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxColorMax = new System.Windows.Forms.TextBox();
			this.button_mapSpatRef = new System.Windows.Forms.Button();
			this.button_selSpatRef = new System.Windows.Forms.Button();
			this.textBox_SpatRef = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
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
			// button_OK
			// 
			resources.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// textBoxFile
			// 
			resources.ApplyResources(this.textBoxFile, "textBoxFile");
			this.textBoxFile.Name = "textBoxFile";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// textBoxColorMax
			// 
			resources.ApplyResources(this.textBoxColorMax, "textBoxColorMax");
			this.textBoxColorMax.Name = "textBoxColorMax";
			// 
			// button_mapSpatRef
			// 
			resources.ApplyResources(this.button_mapSpatRef, "button_mapSpatRef");
			this.button_mapSpatRef.Name = "button_mapSpatRef";
			this.button_mapSpatRef.UseVisualStyleBackColor = true;
			this.button_mapSpatRef.Click += new System.EventHandler(this.button_mapSpatRef_Click);
			// 
			// button_selSpatRef
			// 
			resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
			this.button_selSpatRef.Name = "button_selSpatRef";
			this.button_selSpatRef.UseVisualStyleBackColor = true;
			this.button_selSpatRef.Click += new System.EventHandler(this.button_selSpatRef_Click);
			// 
			// textBox_SpatRef
			// 
			resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
			this.textBox_SpatRef.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			this.textBox_SpatRef.Name = "textBox_SpatRef";
			this.textBox_SpatRef.ReadOnly = true;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// OpenLasPointCloudForm
			// 
			this.AcceptButton = this.button_OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.button_cancel;
			this.Controls.Add(this.button_mapSpatRef);
			this.Controls.Add(this.button_selSpatRef);
			this.Controls.Add(this.textBox_SpatRef);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.textBoxColorMax);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.textBoxFile);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpenLasPointCloudForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_browse;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxFile;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBoxColorMax;
		private System.Windows.Forms.Button button_mapSpatRef;
		private System.Windows.Forms.Button button_selSpatRef;
		private System.Windows.Forms.TextBox textBox_SpatRef;
		private System.Windows.Forms.Label label6;
	}
}
