/*
 * Shows GPS satellites as a polar sky plot and a per-satellite signal bar chart, redrawn from the
 * manager's GPS device events. The constructor draws an empty signal, then subscribes to the
 * signal and status events. A valid signal update redraws both bitmaps, and a disabled status
 * closes the form. Closing removes both handlers. Each redraw builds a fresh bitmap and swaps it
 * into its picture box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GPS;

namespace QUARONEX.LibViewer.Forms
{
    public class GpsSkyPlotForm : Form
    {
        /// <summary>
        /// Holds the device whose events drive the redraws; OnFormClosing uses it to remove the
        /// same handlers that the constructor added.
        /// </summary>
        private readonly MapViewerManager main;

        private IContainer components;
        private PictureBox pictureBox_Signal;
        private PictureBox pictureBox_SkyPlot;
        private Label label1;
        private Button btnShowHelp;
        private Button button_close;

        public GpsSkyPlotForm(MapViewerManager main)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;

            // Lets the fixed 414 px bitmaps fit picture boxes that were resized for DPI.
            if (LibGo.Drawing.Vector.Symbology.DpiScaling != 1)
            {
                pictureBox_SkyPlot.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox_Signal.SizeMode = PictureBoxSizeMode.Zoom;
            }

            // Draws the empty grid before the first update arrives.
            Draw(new GpsSignal());
            main.GpsDevice.GpsSignalUpdatedEvent += GpsDevice_GpsSignalUpdatedEvent;
            main.GpsDevice.GpsStatusUpdatedEvent += GpsDevice_GpsStatusUpdatedEvent;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Only a disabled status matters here: Close runs OnFormClosing, which unsubscribes both
        /// handlers, while an enabled status changes nothing.
        /// </summary>
        private void GpsDevice_GpsStatusUpdatedEvent(bool enabled)
        {
            if (!enabled)
            {
                Close();
            }
        }

        /// <summary>
        /// Invalid updates are dropped, so the plot keeps showing the last valid signal.
        /// </summary>
        private void GpsDevice_GpsSignalUpdatedEvent(bool valid, GpsSignal signal, LibGo.Vector.DVector3 projectedPos)
        {
            if (valid)
            {
                Draw(signal);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Unsubscribes so device events stop reaching this closed form.
            main.GpsDevice.GpsSignalUpdatedEvent -= GpsDevice_GpsSignalUpdatedEvent;
            main.GpsDevice.GpsStatusUpdatedEvent -= GpsDevice_GpsStatusUpdatedEvent;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The sky plot and the bar chart are drawn on separate bitmaps and share only the
        /// satellite list.
        /// </summary>
        private void Draw(GpsSignal gpsSignal)
        {
            DrawSky(gpsSignal);
            DrawSignalStrength(gpsSignal);
        }

        private void DrawSky(GpsSignal gpsSignal)
        {
            // With border 10 the plot circle is 394 px across, centred on pixel 207.
            Bitmap newImg = new(414, 414);
            // Fixes the bitmap at 96 DPI so point-sized fonts take the same pixel size on any
            // screen.
            newImg.SetResolution(96, 96);
            Graphics g = Graphics.FromImage(newImg);

            g.Clear(BackColor);

            int border = 10;
            int diameter = newImg.Width - 2 * border;

            g.FillEllipse(Brushes.White, border, border, diameter - 1, diameter - 1);

            g.DrawEllipse(Pens.LightGray, border, border, diameter - 1, diameter - 1);
            // The rings sit at 2/3 and 1/3 of the rim radius, which marks 30° and 60° elevation.
            g.DrawEllipse(Pens.LightGray, diameter / 6 + border, diameter / 6 + border, 2 * diameter / 3 + 1, 2 * diameter / 3 + 1);
            g.DrawEllipse(Pens.LightGray, diameter / 3 + border, diameter / 3 + border, diameter / 3, diameter / 3);

            // The vertical and horizontal lines cross at the centre, x = y = 197 + 10 = 207, and
            // run from rim to rim.
            g.DrawLine(Pens.LightGray, diameter / 2 + border, border, diameter / 2 + border, diameter + border);
            g.DrawLine(Pens.LightGray, border, diameter / 2 + border, diameter + border, diameter / 2 + border);

            foreach (GpsSatellite sat in gpsSignal.Satellites)
            {
                // Azimuth is in degrees. Sine for x and minus cosine for y put 0° at the top and
                // turn clockwise.
                double yaw1 = sat.Azimuth / 180f * Math.PI;
                // Elevation takes no clamp. A negative value gives a radius past 196.5 px, and at
                // −10° the radius is about 218 px, which puts the icon beyond the 207 px
                // half-width of the bitmap.
                double pitch1 = sat.Elevation;

                // Maps elevation to a radius: 90° lands at the centre and 0° on the rim. With
                // diameter 394 the rim radius is 196.5 px, so 45° gives about 98 px.
                pitch1 = (90 - pitch1) / 90 * (diameter / 2 - 0.5f);

                // For azimuth 90° and elevation 45°: sin = 1 and cos = 0, and the radius rounds to
                // 98, so the satellite lands at (305, 207), right of centre.
                int pixelX = newImg.Width / 2 + (int)Math.Round(Math.Sin(yaw1) * pitch1);
                int pixelY = newImg.Height / 2 - (int)Math.Round(Math.Cos(yaw1) * pitch1);

                // Offsetting by half the icon size centres it on the point; the PRN text then
                // starts 1 px down and right of that centre.
                g.DrawImageUnscaledPixels(ResLibViewerImages.Satellite, pixelX - ResLibViewerImages.Satellite.Width / 2,
                                       pixelY - ResLibViewerImages.Satellite.Height / 2);

                g.DrawString(sat.PRN, new Font("Arial", 9f, FontStyle.Italic), new SolidBrush(Color.Black),
                             pixelX + 1, pixelY + 1);
            }

            // The Graphics is released before the bitmap is handed to the picture box.
            g.Dispose();

            // Swaps in the new bitmap before disposing the old one, so the picture box never holds
            // a disposed image.
            Image oldImg = pictureBox_SkyPlot.Image;
            pictureBox_SkyPlot.Image = newImg;
            oldImg?.Dispose();
        }

        private void DrawSignalStrength(GpsSignal gpsSignal)
        {
            Bitmap newImg = new(414, 90);
            newImg.SetResolution(96, 96);
            Graphics g = Graphics.FromImage(newImg);

            g.Clear(Color.White);

            int border = 4;
            int span = 15;

            g.DrawRectangle(Pens.Black, 0, 0, newImg.Width - 1, newImg.Height - 1);

            // Gaps between bars are also border wide, so n bars share 410 − 4n px. For 8
            // satellites that gives (414 − 8 − 28) / 8 = 47 px per bar. With none, the loop below
            // never runs.
            int barWidth = 1;
            if (gpsSignal.Satellites.Count > 0)
                barWidth = (newImg.Width - 2 * border - border * (gpsSignal.Satellites.Count - 1)) / gpsSignal.Satellites.Count;
            // Bars scale to the larger of 50 and the strongest Snr, so a set of weak signals is
            // not stretched to full height.
            int snrLimit = 50; // avoid zero division!
            foreach (GpsSatellite sat in gpsSignal.Satellites)
            {
                if (sat.Snr > snrLimit)
                    snrLimit = sat.Snr;
            }

            // Reserves the bottom 15 px for the PRN labels under the bars.
            int base_y = newImg.Height - span;

            // The grey baseline sits at y = 75; bars grow up from it and labels hang below it.
            g.DrawLine(Pens.Gray, 0, base_y, newImg.Width, base_y);

            StringFormat sf = new() { Alignment = StringAlignment.Center };

            for (int period = 0; period < gpsSignal.Satellites.Count; period++)
            {
                GpsSatellite sat = gpsSignal.Satellites[period];

                // Each bar starts one border plus one gap after the previous, so bars begin at 4,
                // 55, 106 and so on when the width is 47.
                int x = period * (barWidth + border) + border;
                // A bar at snrLimit is 90 - 30 - 4 = 56 px tall, which leaves room above it for
                // the value label.
                int h = (int)((newImg.Height - 2d * span - border) / snrLimit * sat.Snr);

                // An Snr of 25 with a limit of 50 gives a 28 px bar. An Snr of 0 gives zero
                // height, and only the outline line is drawn.
                g.FillRectangle(new SolidBrush(Color.FromArgb(255, 230, 230, 40)), x, base_y - h, barWidth, h);
                g.DrawRectangle(Pens.Black, x, base_y - h, barWidth, h);

                // The StringFormat is shared: LineAlignment is set before each label, Near hanging
                // the PRN below the baseline and Far seating the value on the bar top.
                sf.LineAlignment = StringAlignment.Near;
                g.DrawString(sat.PRN, new Font("Arial", 9f, FontStyle.Italic), new SolidBrush(Color.Black), x + barWidth / 2,
                             newImg.Height - span, sf);

                sf.LineAlignment = StringAlignment.Far;
                g.DrawString(sat.Snr.ToString(), new Font("Arial", 9f), new SolidBrush(Color.Black), x + barWidth / 2, base_y - h,
                             sf);
            }

            g.Dispose();

            Image oldImg = pictureBox_Signal.Image;
            pictureBox_Signal.Image = newImg;
            oldImg?.Dispose();
        }

        /// <summary>
        /// Closing here goes through the same OnFormClosing path that unsubscribes from the device.
        /// </summary>
        private void button_close_Click(object sender, EventArgs e)
        {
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
        /// Sizes, positions and texts come from the form's resources through ApplyResources. Code
        /// sets only the help button's flat look and the close button's Click handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GpsSkyPlotForm));
            pictureBox_Signal = new PictureBox();
            pictureBox_SkyPlot = new PictureBox();
            label1 = new Label();
            btnShowHelp = new Button();
            button_close = new Button();
            ((ISupportInitialize)pictureBox_Signal).BeginInit();
            ((ISupportInitialize)pictureBox_SkyPlot).BeginInit();
            SuspendLayout();
            // 
            // pictureBox_Signal
            // 
            resources.ApplyResources(pictureBox_Signal, "pictureBox_Signal");
            pictureBox_Signal.Name = "pictureBox_Signal";
            pictureBox_Signal.TabStop = false;
            // 
            // pictureBox_SkyPlot
            // 
            resources.ApplyResources(pictureBox_SkyPlot, "pictureBox_SkyPlot");
            pictureBox_SkyPlot.Name = "pictureBox_SkyPlot";
            pictureBox_SkyPlot.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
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
            // button_close
            // 
            resources.ApplyResources(button_close, "button_close");
            button_close.Name = "button_close";
            button_close.UseVisualStyleBackColor = true;
            button_close.Click += button_close_Click;
            // 
            // GpsSkyPlotForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(button_close);
            Controls.Add(btnShowHelp);
            Controls.Add(label1);
            Controls.Add(pictureBox_Signal);
            Controls.Add(pictureBox_SkyPlot);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "GpsSkyPlotForm";
            ((ISupportInitialize)pictureBox_Signal).EndInit();
            ((ISupportInitialize)pictureBox_SkyPlot).EndInit();
            ResumeLayout(false);
        }
    }
}
