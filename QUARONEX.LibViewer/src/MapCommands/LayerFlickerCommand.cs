/*
 * Makes the selected layers blink on the active map by inverting their checked state on every
 * timer tick, with the interval in milliseconds read from a toolbar text box. A click starts
 * flickering when none is running and stops it otherwise; whether flickerLayers is set is the only
 * running flag. StartTimer captures the selection array and the active map control, and each tick
 * flips those layers on that control. GetStatus stops the flicker as soon as the selection array
 * changes or the captured map control is disposed, so ticks never act on an outdated selection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class LayerFlickerCommand : ButtonBaseCommand
    {
        private const int DefaultFlickerTime = 500;

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so timer_Tick can change map state
        /// directly.
        /// </summary>
        private readonly Timer timer;
        private readonly BaseSelectLayerCommand selectLayerCommand;
        private ToolStripTextBox textBox;

        private int flickerTime = DefaultFlickerTime;
        /// <summary>
        /// Non-null exactly while flickering; it holds the array captured at start, which GetStatus
        /// compares by reference.
        /// </summary>
        private BaseLayer[] flickerLayers;
        /// <summary>
        /// The map control captured at start; ticks keep acting on it even if another map becomes
        /// active.
        /// </summary>
        private IMapControl activeMapControl;

        public LayerFlickerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, BaseSelectLayerCommand _selectLayerCommand, ToolStripTextBox textBox)
            : base(_main, ResLibViewerStrings.LayerFlicker, ResLibViewerImages.timer, arrangeable, _button, _menuItem, true, "LayerEffects")
        {
            this.selectLayerCommand = _selectLayerCommand;
            this.textBox = textBox;

            this.timer = new Timer();
            this.timer.Tick += this.timer_Tick;

            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        public override bool AllowInSplitButton { get { return false; } }

        public override void AddGuiElements(object parent)
        {
            base.AddGuiElements(parent);

            // Replaces any text box passed to the constructor; seeding Text from flickerTime lets
            // a value typed before RemoveGuiElements survive re-adding.
            this.textBox = new ToolStripTextBox("FlickerTime")
            {
                AutoSize = false,
                BorderStyle = BorderStyle.Fixed3D,
                Text = this.flickerTime.ToString(),
                Size = new Size((int)Math.Ceiling(40f * Symbology.DpiScaling), (int)Math.Ceiling(31f * Symbology.DpiScaling)),
                TextBoxTextAlign = HorizontalAlignment.Center
            };

            ((ToolStrip)parent).Items.Add(this.textBox);
        }

        public override void RemoveGuiElements()
        {
            // Stopping first also re-enables the text box before it is dropped.
            StopTimer();
            base.RemoveGuiElements();
            if (this.textBox != null)
            {
                // Reads the box one last time so its value stays in flickerTime.
                getFlickerTime();
                this.textBox = null;
            }
        }

        protected int getFlickerTime()
        {
            // A failed parse makes TryParse write 0 to flickerTime, so the default is restored and
            // shown again; "abc" becomes 500 in both field and box. With no text box the last
            // value is returned.
            if (this.textBox != null && !Int32.TryParse(this.textBox.Text, out this.flickerTime))
            {
                this.flickerTime = DefaultFlickerTime;
                this.textBox.Text = this.flickerTime.ToString();
            }

            return this.flickerTime;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            enabled = enabled && this.selectLayerCommand?.SelectedLayers != null;

            if (this.flickerLayers != null && this.selectLayerCommand != null)
            {
                // This is a reference comparison, so a new array from the selection command stops
                // the flicker even if it lists the same layers.
                if (this.flickerLayers != this.selectLayerCommand.SelectedLayers || (this.activeMapControl != null && this.activeMapControl.IsDisposed))
                    StopTimer();
            }
        }

        public override void UpdateStatus()
        {
            base.UpdateStatus();
            if (this.textBox != null)
            {
                this.textBox.Available = this.IsVisible;
            }
        }

        public override void OnClick(object sender, EventArgs e)
        {
            if (this.selectLayerCommand.SelectedLayers != null)
            {
                bool start = this.flickerLayers == null;

                setButtonChecked(start);

                if (start)
                    StartTimer();
                else
                    StopTimer();
            }
        }

        private void StartTimer()
        {
            this.flickerLayers = this.selectLayerCommand.SelectedLayers;
            this.activeMapControl = this.main.GetActiveMapControl();

            if (this.flickerLayers != null)
            {
                // Timer.Interval must be positive, so entries of 0 or less, such as -20, run at 1
                // ms.
                this.timer.Interval = Math.Max(1, getFlickerTime());
                this.timer.Start();
            }

            // With a null selection the button is unchecked again and the box stays enabled.
            bool start = this.flickerLayers != null;
            setButtonChecked(start);
            // The box is locked while flickering, so the interval cannot change mid-run.
            this.textBox.Enabled = !start;
        }

        private void StopTimer()
        {
            if (this.flickerLayers != null)
            {
                this.timer.Stop();
            }

            this.flickerLayers = null;
            setButtonChecked(false);
            if (this.textBox != null)
            {
                this.textBox.Enabled = true;
            }
       }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.flickerLayers != null && this.activeMapControl != null && !this.activeMapControl.IsDisposed)
            {
                // The finally block makes sure drawing resumes even if a SetChecked call throws.
                this.main.SuspendDrawing();
                try
                {
                    foreach (BaseLayer l in this.flickerLayers)
                    {
                        // Each layer is inverted on its own, so mixed states swap rather than
                        // align: A on and B off become A off and B on.
                        this.activeMapControl.SetChecked(l, !this.activeMapControl.IsChecked(l));
                    }
                }
                finally
                {
                    this.main.ResumeDrawing();
                }
            }
        }
    }
}
