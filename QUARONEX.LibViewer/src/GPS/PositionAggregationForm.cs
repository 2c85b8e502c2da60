/*
 * Averages GPS fixes collected over a configured time into one position and returns it as a dialog
 * result. Showing the form resets the collected state, subscribes to the device's signal and
 * status events, raises its update rate and seeds the list with the device's last signal. A timer
 * advances the progress bar over 20 ticks; on the last tick the mean becomes Position and the form
 * closes with OK. Cancel, or the device reporting itself disabled, closes with Cancel instead, and
 * each of these three exits first calls stopAggregation to unsubscribe and restore the configured
 * update frequency.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.GPS
{
    public partial class PositionAggregationForm : Form
    {
        private readonly MapViewerManager main;
        public DVector3? Position { get; private set; }
        public GpsSignal LastSignal { get; private set; }
        public double MaxPdop { get; private set; }
        public double MaxHdop { get; private set; }
        private const int timerSteps = 20;
        private int timerStep;
        private readonly List<DVector3> positions = new List<DVector3>();
        private readonly Timer timer = new Timer();

        private IContainer components;
        private Button button_cancel;
        private TextBox textBox_info;
        private ProgressBar progressBar1;

        public PositionAggregationForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            progressBar1.Maximum = timerSteps;
            this.main = main;
            // The 20 ticks together span about the aggregation time, e.g. 10 gives 1 + 10 * 1000 /
            // 20 = 501 ms per tick. The added 1 keeps the interval positive when the time is 0,
            // which Timer.Interval requires.
            timer.Interval = 1 + this.main.GpsSettings.PositionAggregationTime * 1000 / timerSteps;
            timer.Tick += timer_Tick;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            timerStep = 0;
            positions.Clear();
            // Starting at MinValue lets the first accepted signal set both maxima; if nothing is
            // accepted they stay at MinValue.
            MaxPdop = MaxHdop = double.MinValue;
            main.GpsDevice.SetUpdateFrequency(500);
            main.GpsDevice.GpsSignalUpdatedEvent += GpsDevice_GpsSignalUpdatedEvent;
            main.GpsDevice.GpsStatusUpdatedEvent += GpsDevice_GpsStatusUpdatedEvent;
            // Seeds the average with the last known fix so the text can show a value before the
            // next event; AddPoint tolerates a null signal.
            AddPoint(main.GpsDevice.LastSignal);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            timerStep++;
            progressBar1.Value = timerStep;
            // The progress bar maximum equals timerSteps, so the value set above never exceeds its
            // range.
            if (timerStep == timerSteps)
            {
                stopAggregation();
                // Taken after unsubscribing so no further point can arrive; it is null if no
                // signal passed the filter, even though the result is OK.
                Position = Aggregate();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        void GpsDevice_GpsStatusUpdatedEvent(bool enabled)
        {
            if (!enabled)
            {
                stopAggregation();
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void stopAggregation()
        {
            timer.Stop();
            main.GpsDevice.GpsSignalUpdatedEvent -= GpsDevice_GpsSignalUpdatedEvent;
            main.GpsDevice.GpsStatusUpdatedEvent -= GpsDevice_GpsStatusUpdatedEvent;
            main.GpsDevice.SetUpdateFrequency(main.GpsSettings.PositionUpdateFrequency * 1000);
        }

        private void GpsDevice_GpsSignalUpdatedEvent(bool valid, GpsSignal signal, DVector3 projectedPos)
        {
            AddPoint(signal);
        }

        private void AddPoint(GpsSignal signal)
        {
            // Accepts only fixes with more than two satellites and a PDOP above 0 and no greater
            // than the configured maximum; rejected signals still refresh the text below.
            if (signal != null && signal.NumSatellites > 2 && signal.Pdop > 0 && signal.Pdop <= main.GpsSettings.MaxPdop)
            {
                var pos = new DVector2(signal.Lon, signal.Lat);
                DVector3 wtPos;
                // Converts longitude/latitude into map coordinates when a transform exists;
                // otherwise X is longitude and Y latitude.
                if (main.FromWgs84Transform != null)
                {
                    DVector2 p = main.FromWgs84Transform.Transform(pos);
                    wtPos = new DVector3(ref p, signal.Altitude);
                }
                else
                    wtPos = new DVector3(ref pos, signal.Altitude);
                positions.Add(wtPos);
                if (signal.Pdop > MaxPdop) MaxPdop = signal.Pdop;
                if (signal.Hdop > MaxHdop) MaxHdop = signal.Hdop;
                LastSignal = signal;
            }
            // Shows the running mean of all accepted points, or stays empty while there are none.
            textBox_info.Text = "";
            DVector3? dw = Aggregate();
            if (dw.HasValue)
                textBox_info.Text = "X: " + dw.Value.X + "\r\nY: " + dw.Value.Y + "\r\nPDOP: " + MaxPdop;
        }

        /// <summary>
        /// The mean of the accepted positions; null while none was accepted.
        /// </summary>
        private DVector3? Aggregate()
        {
            if (positions.Count == 0)
                return null;
            // Every point has equal weight, e.g. X values 10 and 14 average to 12.
            double x = 0, y = 0, z = 0;
            foreach (DVector3 p in positions)
            {
                x += p.X;
                y += p.Y;
                z += p.Z;
            }
            return new DVector3(x / positions.Count, y / positions.Count, z / positions.Count);
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            stopAggregation();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With ControlBox off, the Cancel button is the form's own way for the user to close it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PositionAggregationForm));
            button_cancel = new Button();
            textBox_info = new TextBox();
            progressBar1 = new ProgressBar();
            SuspendLayout();
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // textBox_info
            // 
            resources.ApplyResources(textBox_info, "textBox_info");
            textBox_info.Name = "textBox_info";
            // 
            // progressBar1
            // 
            resources.ApplyResources(progressBar1, "progressBar1");
            progressBar1.Name = "progressBar1";
            // 
            // PositionAggregationForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            ControlBox = false;
            Controls.Add(progressBar1);
            Controls.Add(textBox_info);
            Controls.Add(button_cancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PositionAggregationForm";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
