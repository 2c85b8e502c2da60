/*
 * Holds the settings for a seed-grow operation: cell size, global and local tolerance, and the
 * view-extent and auto-apply flags. Static fields carry these values from one instance to the
 * next; the constructor loads them into the controls, and closing the form saves them back. Every
 * control change goes through ValueChanged, which raises SettingsChanged only while auto-apply is
 * checked. Subscribers then read the current values back through the read-only properties. The
 * keys E/D and R/F step the global and local tolerance, both when this form has focus and when the
 * map viewer manager reports a key press.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms {
	public partial class SimpleSeedGrowSettingsForm : Form {

		/// <summary>
		/// These are static, so values saved on closing are shared by every later instance of this
		/// form in the process.
		/// </summary>
		private static bool growGlobal = true;
		private static bool growLocal = false;
		private static bool viewExtent = true;
		private static bool autoApply = true;
		private static double cellSize = 5;
		private static double globalTolerance = 20;
		private static double localTolerance = 6;

		public delegate void SettingsChangedEventHandler(object sender);
		public event SettingsChangedEventHandler SettingsChanged;


		List<Control> keyHandleControls;

		MapViewerManager main;

		public SimpleSeedGrowSettingsForm(MapViewerManager main)
		{
			InitializeComponent();

			GuiHelpers.FixDpiScalingIssues(this);

			this.main = main;
			// Lets the tolerance keys work while the map has focus; the Disposed handler removes
			// the subscription so the manager stops calling a disposed form.
			this.main.MapKeyDownEvent += main_MapKeyDownEvent;
			this.Disposed += (s, ev) => this.main.MapKeyDownEvent -= main_MapKeyDownEvent;

			// disable moust wheel interaction
			numericUpDown_localGrow.MouseWheel+=numericUpDownSeedOnMouseWheel;
			numericUpDown_globalGrow.MouseWheel+=numericUpDownSeedOnMouseWheel;

		
			// These assignments fire ValueChanged, but no SettingsChanged handler can be attached
			// before the constructor returns, so nothing is raised.
			textBox_cellsize.Text = cellSize.ToString();
			checkBox_GrowGlobal.Checked = growGlobal;
			checkBox_GrowLocal.Checked = growLocal;
			numericUpDown_globalGrow.Value = (decimal)globalTolerance;
			numericUpDown_localGrow.Value = (decimal)localTolerance;
			checkBox_ViewExtent.Checked = viewExtent;
			checkBox_AutoApply.Checked = autoApply;


			// While one of these edit controls has focus, key events stay with the control and are
			// not forwarded to the map.
			keyHandleControls = new List<Control>();
			keyHandleControls.Add(textBox_cellsize);
			keyHandleControls.Add(numericUpDown_globalGrow);
			keyHandleControls.Add(numericUpDown_localGrow);
		}

		private void main_MapKeyDownEvent(MapViewerManager manager, KeyEventArgs e)
		{
			ProcessKeyDown(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			try {
				growGlobal = checkBox_GrowGlobal.Checked;
				growLocal = checkBox_GrowLocal.Checked;
				viewExtent = checkBox_ViewExtent.Checked;
				autoApply = checkBox_AutoApply.Checked;

				// If the text does not parse, the catch leaves cellSize and both tolerances at
				// their old values, while the four flags above are already saved.
				cellSize = Double.Parse(textBox_cellsize.Text);
				globalTolerance = (double)numericUpDown_globalGrow.Value;
				localTolerance = (double)numericUpDown_localGrow.Value;
			} catch { }

			base.OnFormClosing(e);
		}


		/// <summary>
		/// Parses the text on every read, so non-numeric text makes Double.Parse throw a
		/// FormatException.
		/// </summary>
		public double CellSize {
			get {
				return Double.Parse(textBox_cellsize.Text);
			}
		}

		public bool GrowGlobal {
			get {
				return checkBox_GrowGlobal.Checked;
			}
		}

		public bool GrowLocal {
			get {
				return checkBox_GrowLocal.Checked;
			}
		}


		public double GlobalTolerance {
			get {
				return (double)numericUpDown_globalGrow.Value;
			}
		}


		public double LocalTolerance {
			get {
				return (double)numericUpDown_localGrow.Value;
			}
		}

		public bool ViewExtent {
			get {
				return checkBox_ViewExtent.Checked;
			}
		}


		/// <summary>
		/// Shared handler for the checkboxes, both numeric controls, Enter in the cell-size box and
		/// the two cell-size buttons.
		/// </summary>
		private void ValueChanged(object sender, EventArgs e)
		{
			if (checkBox_AutoApply.Checked) {
				SettingsChanged?.Invoke(this);
			}
		}

		private void textBox_cellsize_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only Enter commits a typed cell size; other keystrokes raise nothing.
			if (e.KeyChar == '\r') {
					ValueChanged(sender, e);
			}
		}

		private void button_cellsizeUp_Click(object sender, EventArgs e)
		{
			try {
				double cs = Double.Parse(textBox_cellsize.Text);
				// For example, 5 becomes 10, and the down button turns 5 into 2.5; unparsable text
				// skips both the update and the notification.
				cs *= 2;
				textBox_cellsize.Text = cs.ToString();

				ValueChanged(sender, e);
			} catch { }
		}

		private void button_cellsizeDown_Click(object sender, EventArgs e)
		{
			try {
				double cs = Double.Parse(textBox_cellsize.Text);
				cs /= 2;
				textBox_cellsize.Text = cs.ToString();

				ValueChanged(sender, e);
			} catch { }
		}

		private void SimpleSeedGrowSettingsForm_KeyDown(object sender, KeyEventArgs e)
		{
			ProcessKeyDown(e);

			// ProcessKeyDown runs first, so the tolerance keys are consumed here; other keys go to
			// the active or first map control.
			if (!e.Handled && !keyHandleControls.Contains(this.ActiveControl)) {
				main.OnMapKeyDown(main.GetActiveOrFirstMapControl(), e);
			}
		}

		private void SimpleSeedGrowSettingsForm_KeyUp(object sender, KeyEventArgs e)
		{
			if (!keyHandleControls.Contains(this.ActiveControl)) {
				main.OnMapKeyUp(main.GetActiveOrFirstMapControl(), e);
			}
		}

		void ProcessKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.E) {
				// A step that would pass Maximum or Minimum is skipped rather than clamped, yet
				// the key still counts as handled; a successful change fires ValueChanged.
				if (numericUpDown_globalGrow.Value + numericUpDown_globalGrow.Increment <= numericUpDown_globalGrow.Maximum) {
					numericUpDown_globalGrow.Value += numericUpDown_globalGrow.Increment;
				}
				e.Handled = true;
			}
			if (e.KeyCode == Keys.D) {
				if (numericUpDown_globalGrow.Value - numericUpDown_globalGrow.Increment >= numericUpDown_globalGrow.Minimum) {
					numericUpDown_globalGrow.Value -= numericUpDown_globalGrow.Increment;
				}
				e.Handled = true;
			}
			if (e.KeyCode == Keys.R) {
				if (numericUpDown_localGrow.Value + numericUpDown_localGrow.Increment <= numericUpDown_localGrow.Maximum) {
					numericUpDown_localGrow.Value += numericUpDown_localGrow.Increment;
				}
				e.Handled = true;
			}
			if (e.KeyCode == Keys.F) {
				if (numericUpDown_localGrow.Value - numericUpDown_localGrow.Increment >= numericUpDown_localGrow.Minimum) {
					numericUpDown_localGrow.Value -= numericUpDown_localGrow.Increment;
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Marking the wheel event handled stops the wheel from changing either tolerance.
		/// </summary>
		private void numericUpDownSeedOnMouseWheel(object sender, MouseEventArgs mouseEventArgs) {
			((HandledMouseEventArgs)mouseEventArgs).Handled = true;
		}

	}
}
