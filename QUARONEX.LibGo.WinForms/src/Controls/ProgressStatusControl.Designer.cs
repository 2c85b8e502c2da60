namespace QUARONEX.LibGo.WinForms.Controls
{
	internal class ProgressStatusControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer? components = null;
		private System.Windows.Forms.Label labelStatus = null!;
		private System.Windows.Forms.ProgressBar progressBar = null!;

		internal ProgressStatusControl()
		{
			InitializeComponent();

			if (GuiHelpers.DpiScaling != 1.0f)
			{
				Scale(new System.Drawing.SizeF(GuiHelpers.DpiScaling, GuiHelpers.DpiScaling));
			}

			progressBar.Maximum = progressBar.Width;
		}

		internal void SetStatus(string status)
		{
			labelStatus.Text = status;
		}

		internal void SetProgress(int progress)
		{
			progressBar.Value = progress;
		}

		internal void SetProgressStyle(System.Windows.Forms.ProgressBarStyle style)
		{
			progressBar.Style = style;

			if (style == System.Windows.Forms.ProgressBarStyle.Marquee)
			{
				progressBar.MarqueeAnimationSpeed = 30;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			labelStatus = new System.Windows.Forms.Label();
			progressBar = new System.Windows.Forms.ProgressBar();
			SuspendLayout();

			// labelStatus
			labelStatus.AutoSize = true;
			labelStatus.Location = new System.Drawing.Point(3, 7);
			labelStatus.Name = "labelStatus";
			labelStatus.Size = new System.Drawing.Size(16, 13);
			labelStatus.TabIndex = 3;
			labelStatus.Text = "...";

			// progressBar
			progressBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			progressBar.Location = new System.Drawing.Point(0, 22);
			progressBar.Name = "progressBar";
			progressBar.Size = new System.Drawing.Size(300, 22);
			progressBar.TabIndex = 2;

			// ProgressStatusControl
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			Controls.Add(labelStatus);
			Controls.Add(progressBar);
			Margin = new System.Windows.Forms.Padding(0);
			Name = "ProgressStatusControl";
			Size = new System.Drawing.Size(300, 45);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
