/*
 * Shows a dialog that loads the input handler's speeds and the session config's touch and
 * controller flags into controls. Each speed's numeric box and trackbar are kept in step by a pair
 * of event handlers. On Accept, the speeds go into the handler first, then the handler's resulting
 * turn speed and the five flags go into the config. Cancel closes without writing.
 */
using System.ComponentModel;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Helpers;
using UserInput = QUARONEX.LibViewer.View3D.Helpers.UserInput;

namespace QUARONEX.LibViewer.View3D.Forms;

/// <summary>
/// Edits move and turn speed plus touch and controller options; nothing is written back unless
/// Accept is pressed.
/// </summary>
public class InputConfigurationForm : Form {
	/// <summary>
	/// The caller supplies both objects; the form writes to them only in setSettings.
	/// </summary>
	private readonly View3DSessionConfig config;
	private readonly UserInput.UserInputHandler inputHandler;
	private IContainer components = null;
	private Label lblMoveSpeed;
	private NumericUpDown numMoveSpeed;
	private TrackBar trackBar_MoveSpeed;
	private CheckBox checkBox_TwoFingerPanUpisForward;
	private CheckBox checkBox_HorizontalTouchMovement;
	private Button btnShowHelp;
	private Button btnCancel;
	private Button btnAccept;
	private GroupBox groupBoxTouch;
	private TrackBar trackBar_TurnSpeed;
	private Label lblTurnSpeed;
	private NumericUpDown numTurnSpeed;
	private GroupBox groupBoxController;
	private CheckBox checkBox_ControllerInvertVerticalTurn;
	private CheckBox checkBox_ControllerHorizontalMovement;
	private CheckBox checkBox_ControllerSwapForwardUp;

	public InputConfigurationForm(View3DSessionConfig _config, UserInput.UserInputHandler inputHandler) {
		InitializeComponent();
		// Runs after InitializeComponent because it needs the controls to exist.
		this.FixDpiScalingIssues();
		config = _config;
		this.inputHandler = inputHandler;
		// NumericUpDown throws when Value lies outside 1..1000, so the handler's speed is clamped
		// first; e.g. 0.5 shows as 1 and 5000 as 1000.
		if((decimal)this.inputHandler.MoveSpeed < numMoveSpeed.Minimum)
			numMoveSpeed.Value = numMoveSpeed.Minimum;
		else if((decimal)inputHandler.MoveSpeed > numMoveSpeed.Maximum)
			numMoveSpeed.Value = numMoveSpeed.Maximum;
		else
			numMoveSpeed.Value = (decimal)this.inputHandler.MoveSpeed;
		// Setting Value raises numTurnSpeed_ValueChanged, so the trackbar takes the starting speed
		// when that speed lies within 10..200.
		if((decimal)this.inputHandler.TurnSpeed < numTurnSpeed.Minimum)
			numTurnSpeed.Value = numTurnSpeed.Minimum;
		else if((decimal)inputHandler.TurnSpeed > numTurnSpeed.Maximum)
			numTurnSpeed.Value = numTurnSpeed.Maximum;
		else
			numTurnSpeed.Value = (decimal)this.inputHandler.TurnSpeed;
		// The checkboxes have no change handlers, so toggling one stays local until Accept.
		checkBox_HorizontalTouchMovement.Checked = config.HorizontalTouchMovement;
		checkBox_TwoFingerPanUpisForward.Checked = config.TwoFingerPanUpIsForward;
		checkBox_ControllerHorizontalMovement.Checked = config.ControllerHorizontalMovement;
		checkBox_ControllerSwapForwardUp.Checked = config.ControllerSwapForwardUpMovement;
		checkBox_ControllerInvertVerticalTurn.Checked = config.ControllerInvertVerticalTurn;
		HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
	}

	private void numMoveSpeed_ValueChanged(object sender, EventArgs e) {
		// The trackbar spans only 10..200 and throws outside it, so boxed values such as 5 or 500
		// leave it where it is. The cast truncates, e.g. 12.7 moves it to 12.
		if(trackBar_MoveSpeed.Value != (int)numMoveSpeed.Value &&
		   trackBar_MoveSpeed.Minimum <= (int)numMoveSpeed.Value &&
		   trackBar_MoveSpeed.Maximum >= (int)numMoveSpeed.Value)
			trackBar_MoveSpeed.Value = (int)numMoveSpeed.Value;
	}

	private void trackBarMoveSpeed_Scroll(object sender, EventArgs e) {
		// Setting the box raises ValueChanged, whose guard finds the trackbar already equal, which
		// stops the echo.
		if((int)numMoveSpeed.Value != trackBar_MoveSpeed.Value)
			numMoveSpeed.Value = trackBar_MoveSpeed.Value;
	}

	/// <summary>
	/// Mirrors the move handler: the trackbar follows only when the truncated value is within
	/// 10..200.
	/// </summary>
	private void numTurnSpeed_ValueChanged(object sender, EventArgs e) {
		if(trackBar_TurnSpeed.Value != (int)numTurnSpeed.Value &&
		   trackBar_TurnSpeed.Minimum <= (int)numTurnSpeed.Value &&
		   trackBar_TurnSpeed.Maximum >= (int)numTurnSpeed.Value)
			trackBar_TurnSpeed.Value = (int)numTurnSpeed.Value;
	}

	/// <summary>
	/// Scroll fires on user drags only; the ValueChanged this triggers finds the trackbar already
	/// equal and stops.
	/// </summary>
	private void trackBar_TurnSpeed_Scroll(object sender, EventArgs e) {
		if((int)numTurnSpeed.Value != trackBar_TurnSpeed.Value)
			numTurnSpeed.Value = trackBar_TurnSpeed.Value;
	}

	private void btnAccept_Click(object sender, EventArgs e) {
		// The values are written before Close, so the caller sees them when it receives OK.
		setSettings();
		DialogResult = DialogResult.OK;
		Close();
	}

	private void setSettings() {
		// Speeds come from the numeric boxes, which can hold values beyond the trackbar range.
		inputHandler.SetSettings((float)numMoveSpeed.Value, (float)numTurnSpeed.Value);
		// The turn speed is read back from the handler after SetSettings rather than taken from
		// the box; move speed is not passed to the config.
		config.SetInputConfig(inputHandler.TurnSpeed,
			checkBox_HorizontalTouchMovement.Checked,
			checkBox_TwoFingerPanUpisForward.Checked,
			checkBox_ControllerHorizontalMovement.Checked,
			checkBox_ControllerSwapForwardUp.Checked,
			checkBox_ControllerInvertVerticalTurn.Checked);
	}

	private void btnCancel_Click(object sender, EventArgs e) {
		DialogResult = DialogResult.Cancel;
		Close();
	}

	protected override void Dispose(bool disposing) {
		// Only base disposal runs while components is still null.
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// BeginInit and SuspendLayout defer range checks and layout until EndInit and ResumeLayout, so
	/// Minimum, Maximum and Value can be set in any order. Both speed pairs start at 10, which puts
	/// each box and its trackbar in step.
	/// </summary>
	private void InitializeComponent() {
		ComponentResourceManager resources = new(typeof(InputConfigurationForm));
		lblMoveSpeed = new Label();
		numMoveSpeed = new NumericUpDown();
		trackBar_MoveSpeed = new TrackBar();
		checkBox_TwoFingerPanUpisForward = new CheckBox();
		checkBox_HorizontalTouchMovement = new CheckBox();
		btnShowHelp = new Button();
		btnCancel = new Button();
		btnAccept = new Button();
		groupBoxTouch = new GroupBox();
		trackBar_TurnSpeed = new TrackBar();
		lblTurnSpeed = new Label();
		numTurnSpeed = new NumericUpDown();
		groupBoxController = new GroupBox();
		checkBox_ControllerInvertVerticalTurn = new CheckBox();
		checkBox_ControllerHorizontalMovement = new CheckBox();
		checkBox_ControllerSwapForwardUp = new CheckBox();
		((ISupportInitialize)numMoveSpeed).BeginInit();
		((ISupportInitialize)trackBar_MoveSpeed).BeginInit();
		groupBoxTouch.SuspendLayout();
		((ISupportInitialize)trackBar_TurnSpeed).BeginInit();
		((ISupportInitialize)numTurnSpeed).BeginInit();
		groupBoxController.SuspendLayout();
		SuspendLayout();
		//
		// lblMoveSpeed
		//
		resources.ApplyResources(lblMoveSpeed, "lblMoveSpeed");
		lblMoveSpeed.Name = "lblMoveSpeed";
		//
		// numMoveSpeed
		//
		resources.ApplyResources(numMoveSpeed, "numMoveSpeed");
		numMoveSpeed.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
		numMoveSpeed.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
		numMoveSpeed.Name = "numMoveSpeed";
		numMoveSpeed.Value = new decimal(new int[] { 10, 0, 0, 0 });
		numMoveSpeed.ValueChanged += numMoveSpeed_ValueChanged;
		//
		// trackBar_MoveSpeed
		//
		resources.ApplyResources(trackBar_MoveSpeed, "trackBar_MoveSpeed");
		trackBar_MoveSpeed.Maximum = 200;
		trackBar_MoveSpeed.Minimum = 10;
		trackBar_MoveSpeed.Name = "trackBar_MoveSpeed";
		trackBar_MoveSpeed.TickFrequency = 10;
		trackBar_MoveSpeed.Value = 10;
		trackBar_MoveSpeed.Scroll += trackBarMoveSpeed_Scroll;
		//
		// checkBox_TwoFingerPanUpisForward
		//
		resources.ApplyResources(checkBox_TwoFingerPanUpisForward, "checkBox_TwoFingerPanUpisForward");
		checkBox_TwoFingerPanUpisForward.Name = "checkBox_TwoFingerPanUpisForward";
		checkBox_TwoFingerPanUpisForward.UseVisualStyleBackColor = true;
		//
		// checkBox_HorizontalTouchMovement
		//
		resources.ApplyResources(checkBox_HorizontalTouchMovement, "checkBox_HorizontalTouchMovement");
		checkBox_HorizontalTouchMovement.Name = "checkBox_HorizontalTouchMovement";
		checkBox_HorizontalTouchMovement.UseVisualStyleBackColor = true;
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
		// btnCancel
		//
		resources.ApplyResources(btnCancel, "btnCancel");
		btnCancel.Name = "btnCancel";
		btnCancel.UseVisualStyleBackColor = true;
		btnCancel.Click += btnCancel_Click;
		//
		// btnAccept
		//
		resources.ApplyResources(btnAccept, "btnAccept");
		btnAccept.Name = "btnAccept";
		btnAccept.UseVisualStyleBackColor = true;
		btnAccept.Click += btnAccept_Click;
		//
		// groupBoxTouch
		//
		groupBoxTouch.Controls.Add(checkBox_HorizontalTouchMovement);
		groupBoxTouch.Controls.Add(checkBox_TwoFingerPanUpisForward);
		resources.ApplyResources(groupBoxTouch, "groupBoxTouch");
		groupBoxTouch.Name = "groupBoxTouch";
		groupBoxTouch.TabStop = false;
		//
		// trackBar_TurnSpeed
		//
		resources.ApplyResources(trackBar_TurnSpeed, "trackBar_TurnSpeed");
		trackBar_TurnSpeed.Maximum = 200;
		trackBar_TurnSpeed.Minimum = 10;
		trackBar_TurnSpeed.Name = "trackBar_TurnSpeed";
		trackBar_TurnSpeed.TickFrequency = 10;
		trackBar_TurnSpeed.Value = 10;
		trackBar_TurnSpeed.Scroll += trackBar_TurnSpeed_Scroll;
		//
		// lblTurnSpeed
		//
		resources.ApplyResources(lblTurnSpeed, "lblTurnSpeed");
		lblTurnSpeed.Name = "lblTurnSpeed";
		//
		// numTurnSpeed
		//
		resources.ApplyResources(numTurnSpeed, "numTurnSpeed");
		numTurnSpeed.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
		numTurnSpeed.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
		numTurnSpeed.Name = "numTurnSpeed";
		numTurnSpeed.Value = new decimal(new int[] { 10, 0, 0, 0 });
		numTurnSpeed.ValueChanged += numTurnSpeed_ValueChanged;
		//
		// groupBoxController
		//
		groupBoxController.Controls.Add(checkBox_ControllerInvertVerticalTurn);
		groupBoxController.Controls.Add(checkBox_ControllerHorizontalMovement);
		groupBoxController.Controls.Add(checkBox_ControllerSwapForwardUp);
		resources.ApplyResources(groupBoxController, "groupBoxController");
		groupBoxController.Name = "groupBoxController";
		groupBoxController.TabStop = false;
		//
		// checkBox_ControllerInvertVerticalTurn
		//
		resources.ApplyResources(checkBox_ControllerInvertVerticalTurn, "checkBox_ControllerInvertVerticalTurn");
		checkBox_ControllerInvertVerticalTurn.Name = "checkBox_ControllerInvertVerticalTurn";
		checkBox_ControllerInvertVerticalTurn.UseVisualStyleBackColor = true;
		//
		// checkBox_ControllerHorizontalMovement
		//
		resources.ApplyResources(checkBox_ControllerHorizontalMovement, "checkBox_ControllerHorizontalMovement");
		checkBox_ControllerHorizontalMovement.Name = "checkBox_ControllerHorizontalMovement";
		checkBox_ControllerHorizontalMovement.UseVisualStyleBackColor = true;
		//
		// checkBox_ControllerSwapForwardUp
		//
		resources.ApplyResources(checkBox_ControllerSwapForwardUp, "checkBox_ControllerSwapForwardUp");
		checkBox_ControllerSwapForwardUp.Name = "checkBox_ControllerSwapForwardUp";
		checkBox_ControllerSwapForwardUp.UseVisualStyleBackColor = true;
		//
		// InputConfigurationForm
		//
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		Controls.Add(groupBoxController);
		Controls.Add(trackBar_TurnSpeed);
		Controls.Add(lblTurnSpeed);
		Controls.Add(numTurnSpeed);
		Controls.Add(groupBoxTouch);
		Controls.Add(btnShowHelp);
		Controls.Add(btnCancel);
		Controls.Add(btnAccept);
		Controls.Add(trackBar_MoveSpeed);
		Controls.Add(lblMoveSpeed);
		Controls.Add(numMoveSpeed);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "InputConfigurationForm";
		((ISupportInitialize)numMoveSpeed).EndInit();
		((ISupportInitialize)trackBar_MoveSpeed).EndInit();
		groupBoxTouch.ResumeLayout(false);
		((ISupportInitialize)trackBar_TurnSpeed).EndInit();
		((ISupportInitialize)numTurnSpeed).EndInit();
		groupBoxController.ResumeLayout(false);
		ResumeLayout(false);
		PerformLayout();
	}
}
