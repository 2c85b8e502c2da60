/*
 * A dialog that collects optional changes to height, the above-ground flag, yaw, pitch and field
 * of view. Each value has an adjust check box that enables its input control. GetValues returns
 * null for every value whose box is unchecked, so a caller can tell "leave unchanged" apart from a
 * new value.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
	public class FlightPointForm : Form
	{
		#region Private Fields

		private IContainer components = null;
		private CheckBox checkBox_adjustHeight;
		private CheckBox checkBox_adjustAboveGround;
		private CheckBox checkBox_adjustYaw;
		private CheckBox checkBox_adjustPitch;
		private TextBox textBox_height;
		private TextBox textBox_Yaw;
		private TextBox textBox_Pitch;
		private CheckBox checkBox_AboveGround;
		private Button button_Apply;
		private Button button_cancel;
		private Button btnShowHelp;
		private CheckBox checkBoxUsePixelFoV;
		private CheckBox checkBox_AdjustFoV;
		private TextBox textBox_FoV;

		#endregion

		#region Public Constructors

		public FlightPointForm()
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		#endregion

		#region Handling of GUI interaction

		/// <summary>
		/// Each CheckedChanged handler only enables or disables the matching input; unchecking
		/// never clears what was typed.
		/// </summary>
		private void checkBox_adjustHeight_CheckedChanged(object sender, EventArgs e)
		{
			textBox_height.Enabled = checkBox_adjustHeight.Checked;
		}

		private void checkBox_adjustAboveGround_CheckedChanged(object sender, EventArgs e)
		{
			checkBox_AboveGround.Enabled = checkBox_adjustAboveGround.Checked;
		}

		private void checkBox_adjustYaw_CheckedChanged(object sender, EventArgs e)
		{
			textBox_Yaw.Enabled = checkBox_adjustYaw.Checked;
		}

		private void checkBox_adjustPitch_CheckedChanged(object sender, EventArgs e)
		{
			textBox_Pitch.Enabled = checkBox_adjustPitch.Checked;
		}

		private void checkBox_AdjustFoV_CheckedChanged(object sender, EventArgs e)
		{
			checkBoxUsePixelFoV.Enabled = checkBox_AdjustFoV.Checked;
			textBox_FoV.Enabled = checkBox_AdjustFoV.Checked;
		}

		/// <summary>
		/// Nothing is validated before Apply, so double.Parse throws a FormatException here if a
		/// checked value's text is not a number in the current culture.
		/// </summary>
		public void GetValues(
			out double? height,
			out bool? aboveGround,
			out double? yaw,
			out double? pitch,
			out bool? usePixelFieldOfView,
			out double? fieldOfView,
			out double? pixelFieldOfView
			)
			{
			height = null;
			if (checkBox_adjustHeight.Checked)
			{
				height = double.Parse(textBox_height.Text);
			}

			aboveGround = null;
			if (checkBox_adjustAboveGround.Checked)
			{
				aboveGround = checkBox_AboveGround.Checked;
			}

			yaw = null;
			if (checkBox_adjustYaw.Checked)
			{
				yaw = double.Parse(textBox_Yaw.Text);
			}

			pitch = null;
			if (checkBox_adjustPitch.Checked)
			{
				pitch = double.Parse(textBox_Pitch.Text);
			}

			usePixelFieldOfView = null;
			fieldOfView = null;
			pixelFieldOfView = null;
			// One text box serves both kinds of field of view. With the pixel box checked, "2.5"
			// becomes pixelFieldOfView = 2.5 and fieldOfView stays null; with it unchecked, the
			// value goes to fieldOfView instead.
			if (checkBox_AdjustFoV.Checked)
			{
				if (checkBoxUsePixelFoV.Checked)
				{
					usePixelFieldOfView = true;
					// Empty text leaves both values null, while usePixelFieldOfView is still set,
					// so only the mode is reported.
					if (textBox_FoV.TextLength > 0)
					{
						pixelFieldOfView = double.Parse(textBox_FoV.Text);
					}
				}
				else
				{
					usePixelFieldOfView = false;
					if (textBox_FoV.TextLength > 0)
					{
						fieldOfView = double.Parse(textBox_FoV.Text);
					}
				}
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Apply only sets DialogResult; the caller reads the values afterwards through GetValues.
		/// </summary>
		private void button_Apply_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region Windows Form Designer generated code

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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FlightPointForm));
			checkBox_adjustHeight = new CheckBox();
			checkBox_adjustAboveGround = new CheckBox();
			checkBox_adjustYaw = new CheckBox();
			checkBox_adjustPitch = new CheckBox();
			textBox_height = new TextBox();
			textBox_Yaw = new TextBox();
			textBox_Pitch = new TextBox();
			checkBox_AboveGround = new CheckBox();
			button_Apply = new Button();
			button_cancel = new Button();
			btnShowHelp = new Button();
			checkBoxUsePixelFoV = new CheckBox();
			checkBox_AdjustFoV = new CheckBox();
			textBox_FoV = new TextBox();
			SuspendLayout();
			// 
			// checkBox_adjustHeight
			// 
			resources.ApplyResources(checkBox_adjustHeight, "checkBox_adjustHeight");
			checkBox_adjustHeight.Name = "checkBox_adjustHeight";
			checkBox_adjustHeight.UseVisualStyleBackColor = true;
			checkBox_adjustHeight.CheckedChanged += checkBox_adjustHeight_CheckedChanged;
			// 
			// checkBox_adjustAboveGround
			// 
			resources.ApplyResources(checkBox_adjustAboveGround, "checkBox_adjustAboveGround");
			checkBox_adjustAboveGround.Name = "checkBox_adjustAboveGround";
			checkBox_adjustAboveGround.UseVisualStyleBackColor = true;
			checkBox_adjustAboveGround.CheckedChanged += checkBox_adjustAboveGround_CheckedChanged;
			// 
			// checkBox_adjustYaw
			// 
			resources.ApplyResources(checkBox_adjustYaw, "checkBox_adjustYaw");
			checkBox_adjustYaw.Name = "checkBox_adjustYaw";
			checkBox_adjustYaw.UseVisualStyleBackColor = true;
			checkBox_adjustYaw.CheckedChanged += checkBox_adjustYaw_CheckedChanged;
			// 
			// checkBox_adjustPitch
			// 
			resources.ApplyResources(checkBox_adjustPitch, "checkBox_adjustPitch");
			checkBox_adjustPitch.Name = "checkBox_adjustPitch";
			checkBox_adjustPitch.UseVisualStyleBackColor = true;
			checkBox_adjustPitch.CheckedChanged += checkBox_adjustPitch_CheckedChanged;
			// 
			// textBox_height
			// 
			resources.ApplyResources(textBox_height, "textBox_height");
			textBox_height.Name = "textBox_height";
			// 
			// textBox_Yaw
			// 
			resources.ApplyResources(textBox_Yaw, "textBox_Yaw");
			textBox_Yaw.Name = "textBox_Yaw";
			// 
			// textBox_Pitch
			// 
			resources.ApplyResources(textBox_Pitch, "textBox_Pitch");
			textBox_Pitch.Name = "textBox_Pitch";
			// 
			// checkBox_AboveGround
			// 
			resources.ApplyResources(checkBox_AboveGround, "checkBox_AboveGround");
			checkBox_AboveGround.Name = "checkBox_AboveGround";
			checkBox_AboveGround.UseVisualStyleBackColor = true;
			// 
			// button_Apply
			// 
			resources.ApplyResources(button_Apply, "button_Apply");
			button_Apply.Name = "button_Apply";
			button_Apply.UseVisualStyleBackColor = true;
			button_Apply.Click += button_Apply_Click;
			// 
			// button_cancel
			// 
			resources.ApplyResources(button_cancel, "button_cancel");
			button_cancel.Name = "button_cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(btnShowHelp, "btnShowHelp");
			btnShowHelp.Cursor = Cursors.Hand;
			btnShowHelp.FlatAppearance.BorderSize = 0;
			btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			btnShowHelp.Image = ResLibViewerImages.help_unselected;
			btnShowHelp.Name = "btnShowHelp";
			btnShowHelp.TabStop = false;
			btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// checkBoxUsePixelFoV
			// 
			resources.ApplyResources(checkBoxUsePixelFoV, "checkBoxUsePixelFoV");
			checkBoxUsePixelFoV.Name = "checkBoxUsePixelFoV";
			checkBoxUsePixelFoV.UseVisualStyleBackColor = true;
			// 
			// checkBox_AdjustFoV
			// 
			resources.ApplyResources(checkBox_AdjustFoV, "checkBox_AdjustFoV");
			checkBox_AdjustFoV.Name = "checkBox_AdjustFoV";
			checkBox_AdjustFoV.UseVisualStyleBackColor = true;
			checkBox_AdjustFoV.CheckedChanged += checkBox_AdjustFoV_CheckedChanged;
			// 
			// textBox_FoV
			// 
			resources.ApplyResources(textBox_FoV, "textBox_FoV");
			textBox_FoV.Name = "textBox_FoV";
			// 
			// FlightPointForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(textBox_FoV);
			Controls.Add(checkBoxUsePixelFoV);
			Controls.Add(checkBox_AdjustFoV);
			Controls.Add(btnShowHelp);
			Controls.Add(button_cancel);
			Controls.Add(button_Apply);
			Controls.Add(checkBox_AboveGround);
			Controls.Add(textBox_Pitch);
			Controls.Add(textBox_Yaw);
			Controls.Add(textBox_height);
			Controls.Add(checkBox_adjustPitch);
			Controls.Add(checkBox_adjustYaw);
			Controls.Add(checkBox_adjustAboveGround);
			Controls.Add(checkBox_adjustHeight);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FlightPointForm";
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
