namespace QUARONEX.LibViewer.Forms
{
	partial class LineToPointForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineToPointForm));
			this.button_start = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.checkBox_selected = new System.Windows.Forms.CheckBox();
			this.button_SelectLayer = new System.Windows.Forms.Button();
			this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
			this.button_cancel = new System.Windows.Forms.Button();
			this.radioButtonAllPoints = new System.Windows.Forms.RadioButton();
			this.radioButtonCentroid = new System.Windows.Forms.RadioButton();
			this.textBox_file = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button_browse = new System.Windows.Forms.Button();
			this.radioButtonStartPoint = new System.Windows.Forms.RadioButton();
			this.radioButtonEndPoint = new System.Windows.Forms.RadioButton();
			this.radioButtonStartAndEndPoint = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// button_start
			// 
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// checkBox_selected
			// 
			resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
			this.checkBox_selected.Name = "checkBox_selected";
			this.checkBox_selected.UseVisualStyleBackColor = true;
			// 
			// button_SelectLayer
			// 
			this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
			resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
			this.button_SelectLayer.Name = "button_SelectLayer";
			this.button_SelectLayer.UseVisualStyleBackColor = true;
			this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
			// 
			// textBox_SelectedLayer
			// 
			this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
			this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
			this.textBox_SelectedLayer.ReadOnly = true;
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// radioButtonAllPoints
			// 
			resources.ApplyResources(this.radioButtonAllPoints, "radioButtonAllPoints");
			this.radioButtonAllPoints.Checked = true;
			this.radioButtonAllPoints.Name = "radioButtonAllPoints";
			this.radioButtonAllPoints.TabStop = true;
			this.radioButtonAllPoints.UseVisualStyleBackColor = true;
			// 
			// radioButtonCentroid
			// 
			resources.ApplyResources(this.radioButtonCentroid, "radioButtonCentroid");
			this.radioButtonCentroid.Name = "radioButtonCentroid";
			this.radioButtonCentroid.UseVisualStyleBackColor = true;
			// 
			// textBox_file
			// 
			resources.ApplyResources(this.textBox_file, "textBox_file");
			this.textBox_file.Name = "textBox_file";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			// 
			// radioButtonStartPoint
			// 
			resources.ApplyResources(this.radioButtonStartPoint, "radioButtonStartPoint");
			this.radioButtonStartPoint.Name = "radioButtonStartPoint";
			this.radioButtonStartPoint.UseVisualStyleBackColor = true;
			// 
			// radioButtonEndPoint
			// 
			resources.ApplyResources(this.radioButtonEndPoint, "radioButtonEndPoint");
			this.radioButtonEndPoint.Name = "radioButtonEndPoint";
			this.radioButtonEndPoint.UseVisualStyleBackColor = true;
			// 
			// radioButtonStartAndEndPoint
			// 
			resources.ApplyResources(this.radioButtonStartAndEndPoint, "radioButtonStartAndEndPoint");
			this.radioButtonStartAndEndPoint.Name = "radioButtonStartAndEndPoint";
			this.radioButtonStartAndEndPoint.UseVisualStyleBackColor = true;
			// 
			// LineToPointForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.button_cancel;
			this.Controls.Add(this.radioButtonStartAndEndPoint);
			this.Controls.Add(this.radioButtonEndPoint);
			this.Controls.Add(this.radioButtonStartPoint);
			this.Controls.Add(this.radioButtonCentroid);
			this.Controls.Add(this.radioButtonAllPoints);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.textBox_SelectedLayer);
			this.Controls.Add(this.button_SelectLayer);
			this.Controls.Add(this.checkBox_selected);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox_file);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LineToPointForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button button_start;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.CheckBox checkBox_selected;
		private System.Windows.Forms.Button button_SelectLayer;
		private System.Windows.Forms.TextBox textBox_SelectedLayer;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.RadioButton radioButtonAllPoints;
		private System.Windows.Forms.RadioButton radioButtonCentroid;
		private System.Windows.Forms.TextBox textBox_file;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button_browse;
		private System.Windows.Forms.RadioButton radioButtonStartPoint;
		private System.Windows.Forms.RadioButton radioButtonEndPoint;
		private System.Windows.Forms.RadioButton radioButtonStartAndEndPoint;
	}
}
