/*
 * Renders one map image per timestamp of a time-line layer and writes the images as frames of a
 * GIF, MP4 or WMV file. Width, height, quality and DPI are kept in static fields, so a later
 * dialog starts with the values of the last run. On OK the dialog moves the layer (and optionally
 * the root layer's light date) to each timestamp, draws the map into an off-screen bitmap,
 * optionally stamps the timestamp text on it and hands the pixels to the recorder. Each frame's
 * start time and duration come either from equal steps or from the real gaps between timestamps,
 * scaled to the chosen total length. The last-frame field is derived by setLastFrame from the same
 * rule, and the map is always reset to resetToTimeStamp afterwards.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Video.VideoRecording;
using QUARONEX.LibGo.WinForms;
using System.IO;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    public partial class CreateTimeLineVideoForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static so the chosen size, quality and DPI carry over from one dialog instance to the
        /// next; the constructor reads them and btnOk_Click writes them back.
        /// </summary>
        static int width = 1280;
        static int height = 720;
        static int wmvQuality = 100;
        /// <summary>
        /// A negative value means no DPI was chosen yet, so the constructor falls back to the map's
        /// DPI on first use.
        /// </summary>
        static float dpi = -1;

        readonly int maxSize = 4096;
        readonly MapViewerManager main;
        readonly MapControl mapControl;
        readonly BaseLayer groupLayer;
        readonly DateTime[] timeStamps;
        readonly bool incremental;
        readonly DateTime resetToTimeStamp;
        readonly bool setLighting;

        /// <summary>
        /// The fields are assigned before InitializeComponent and before the controls are set,
        /// because setting the total time or the equal-steps box fires handlers that call
        /// setLastFrame, which reads timeStamps.
        /// </summary>
        public CreateTimeLineVideoForm(
            MapControl mapControl, 
            BaseLayer groupLayer,
            DateTime[] timeStamps, 
            bool incremental, decimal length,
            bool equalTimeSteps,
            DateTime resetToTimeStamp,
            bool setLighting
            )
            
        {
            this.main = mapControl.Main;
            this.mapControl = mapControl;
            this.groupLayer = groupLayer;
            this.timeStamps = timeStamps;
            this.incremental = incremental;
            this.resetToTimeStamp = resetToTimeStamp;
            this.setLighting = setLighting;
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            // The designer limits are restated here so that maxSize is the single bound; the
            // stored width and height must lie in 32..4096, or setting Value would throw.
            numWidth.Maximum = maxSize;
            numHeight.Maximum = maxSize;
            numWidth.Minimum = 32;
            numHeight.Minimum = 32;
            numWidth.Value = width;
            numHeight.Value = height;

            if (dpi < 0)
            {
                dpi = mapControl.MapInfo.DPI;
            }
            // The stored DPI must lie within the DPI control's range of 48..960, or this
            // assignment throws.
            this.numericUpDown_DPI.Value = (decimal)dpi;
            this.numericUpDown_TotalTime.Value = length;
            this.checkBox_equalTimeSteps.Checked = equalTimeSteps;
            this.numWmvQuality.Value = wmvQuality;

            // Called explicitly because the handlers above only fire when a value actually
            // changes.
            this.setLastFrame();

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The chosen extension later decides the recorder in btnOk_Click; an empty result
            // means the dialog was cancelled, and the current path is kept.
            string f = BrowseHelpers.BrowseSaveFile(
                "MP4 file (*.mp4)|*.mp4|WMV file (*.wmv)|*.wmv|Gif file (*.gif)|*.gif",
                "mp4",
                this.main,
                "Video",
                "Timeline",
                new BaseLayer[] { this.groupLayer }
                );
            if (!string.IsNullOrEmpty(f))
            {
                txtBoxFile.Text = f;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Only a non-empty absolute path is accepted; otherwise the user gets a message and
            // nothing is rendered.
            if (txtBoxFile.TextLength > 0 && Path.IsPathRooted(txtBoxFile.Text))
            {
                try
                {
                    width = (int)this.numWidth.Value;
                    height = (int)this.numHeight.Value;
                    double length = (double)this.numericUpDown_TotalTime.Value;
                    double lastFrame = (double)this.numericUpDown_lastFrame.Value;
                    wmvQuality = (int)this.numWmvQuality.Value;
                    // The map extent is widened to the frame's aspect ratio, e.g. 1280/720 ≈ 1.78,
                    // and its lower corner plus the per-pixel cell size fix the view for every
                    // frame, so all frames show the same area.
                    Extent ext = mapControl.MapInfo.Extent.getMaxExtent((double)width / height);
                    DVector2 pos = ext.Min;
                    DVector2 cellSize = new DVector2();
                    cellSize.X = ext.Width / width;
                    // The vertical cell size is derived from the horizontal one through the
                    // control's cell size ratio rather than from the extent height.
                    cellSize.Y = cellSize.X / mapControl.CellSizeRatio;

                    dpi = (float)this.numericUpDown_DPI.Value;

                    IVideoRecorder? vr = null;
                    RenderingTarget? bmp = null;
                    // Paired with ResumeDrawing and EndTreeUpdate in the finally block, so the
                    // viewer is released even when rendering fails or is cancelled.
                    main.BeginTreeUpdate();
                    main.SuspendDrawing();
                    try
                    {
                        using (ProcessInfo.Create(out ProcessInfo ctx,
                                ResLibViewerExtTimeLineStrings.Creating_TimeLine_Video___))
                        {

                            using (IProgressBar? pb = ctx.Pbc?.Create(ResLibViewerExtTimeLineStrings.Creating_TimeLine_Video___, ProgressStyle.Overall))
                            {
                                if (txtBoxFile.Text.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    vr = new GifWriter(txtBoxFile.Text, width, height, PixelFormat.Format32bppPArgb, 500, 0);
                                }
                                else if (txtBoxFile.Text.EndsWith(".mp4", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // MP4 gets an integer frame rate of frames per second of
                                    // video, never below 1: 120 stamps over 60 s give 2, while 10
                                    // stamps over 60 s round to 0 and become 1. WMV below gets the
                                    // unrounded rate, e.g. 10/60 ≈ 0.167.
                                    vr = new MFVideoRecorder(txtBoxFile.Text, width, height, VideoInputPixelFormat.Format32bppArgb, Math.Max(1, (int)Math.Round(timeStamps.Length / length)), true, wmvQuality);
                                }
                                else
                                {
                                    vr = WmvVideoRecorder.Create(txtBoxFile.Text, width, height, VideoInputPixelFormat.Format32bppArgb, timeStamps.Length / length, true, wmvQuality);
                                }

                                TimeSpan totalTimeSpan = timeStamps[timeStamps.Length - 1].Subtract(timeStamps[0]);
                                // Seconds of real time per second of video; e.g. stamps spanning
                                // 3600 s in a 60 s video give 60.
                                double totalTimeToAreaSimFrameFactor = totalTimeSpan.TotalSeconds / length;

                                long timeStamp = 0;
                                // With equal steps every frame lasts length/(n-1) seconds, e.g. 60
                                // s over 11 stamps gives 6000 ms; a single stamp uses the
                                // last-frame value instead.
                                int wmvSimFrameTimeMs = timeStamps.Length > 1 ? (int)(length / (timeStamps.Length - 1) * 1000) : (int)(lastFrame * 1000);
                                for (int k = 0;
                                    k < timeStamps.Length; k++)
                                {
                                    // Moves the layer to this stamp before drawing; incremental is
                                    // passed through unchanged.
                                    groupLayer.ApplyTimeLineStatus(mapControl, timeStamps[k], incremental);
                                    if (setLighting)
                                    {
                                        if (this.main.RootLayer is MapLayer mapLayer)
                                        {
                                            mapLayer.LightDirectionDate = timeStamps[k];
                                        }
                                    }

                                    // The previous frame's bitmap is released only now, so after
                                    // the loop bmp still holds the last frame for the WMV tail.
                                    bmp?.Dispose();
                                    bmp = null;
                                    DrawMapSettings settings = DrawMapSettings.CreateDefault(mapControl, true, null);
                                    DrawMapInfo info = new DrawMapInfo(width, height, pos, cellSize, main.SpatialReference, dpi);
                                    bmp = DrawMapHelpers.DrawMapToBitmap(settings, info, false, true);

                                    if (this.checkBox_showTimestampLabel.Checked)
                                    {
                                        // A copy of the highlight symbology is changed, so the
                                        // viewer's own setting stays as it is.
                                        Symbology highlightSym = main.ViewingSettings.HighlightSymbology.CreateCopy();
                                        LabelingSettings l = LabelingSettings.Create(highlightSym.Labeling);

                                        Renderer rr = bmp.StartRendering(settings.CacheInstance, RendererFlag.Default);
                                        float x = 0;
                                        float y = 0;
                                        // The labeling's own alignment picks the edge or corner of
                                        // the frame for the anchor point, and the copy gets the
                                        // opposite alignment; e.g. BottomRight puts the anchor at
                                        // (width-1, height-1) with TopLeft. Any other alignment
                                        // keeps the anchor at (0, 0) with BottomRight.
                                        l.Alignment = ContentAlignment.BottomRight;
                                        if (highlightSym.Labeling.Alignment == ContentAlignment.BottomRight)
                                        {
                                            x = width - 1;
                                            y = height - 1;
                                            l.Alignment = ContentAlignment.TopLeft;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.BottomCenter)
                                        {
                                            x = width / 2f;
                                            y = height - 1;
                                            l.Alignment = ContentAlignment.TopCenter;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.BottomLeft)
                                        {
                                            x = 0;
                                            y = height - 1;
                                            l.Alignment = ContentAlignment.TopRight;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.MiddleRight)
                                        {
                                            x = width - 1;
                                            y = height / 2f;
                                            l.Alignment = ContentAlignment.MiddleLeft;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.MiddleCenter)
                                        {
                                            x = width / 2f;
                                            y = height / 2f;
                                            l.Alignment = ContentAlignment.MiddleCenter;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.MiddleLeft)
                                        {
                                            x = 0;
                                            y = height / 2f;
                                            l.Alignment = ContentAlignment.MiddleRight;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.TopRight)
                                        {
                                            x = width - 1;
                                            y = 0;
                                            l.Alignment = ContentAlignment.BottomLeft;
                                        }
                                        else if (highlightSym.Labeling.Alignment == ContentAlignment.TopCenter)
                                        {
                                            x = width / 2f;
                                            y = 0;
                                            l.Alignment = ContentAlignment.BottomCenter;
                                        }

                                        highlightSym.Labeling = l.GetLabeling();
                                        // FFF drops trailing zeros of the fraction, so whole
                                        // seconds print without a fraction.
                                        rr.DrawLabel(timeStamps[k].ToString(this.checkBox_ShowDateOnly.Checked ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFF"), 
                                            x, y, info, highlightSym);

                                        rr.Dispose();
                                    }

                                    // Equal steps put frame k at k times the fixed step, e.g. the
                                    // fourth frame (k=3) at 18000 ms with 6000 ms steps.
                                    if (this.checkBox_equalTimeSteps.Checked)
                                    {
                                        timeStamp = k * wmvSimFrameTimeMs;
                                    }
                                    else
                                    {
                                        // Real spacing scales the stamp's offset from the first
                                        // stamp by the factor, e.g. 1800 s into the series at
                                        // factor 60 gives 30000 ms; the duration is the gap to the
                                        // next stamp scaled the same way.
                                        timeStamp = (long)(
                                            timeStamps[k].Subtract(
                                                timeStamps[0]).TotalSeconds / totalTimeToAreaSimFrameFactor * 1000);
                                        if (k < timeStamps.Length - 1)
                                        {
                                            wmvSimFrameTimeMs = (int)(
                                                timeStamps[k + 1].Subtract(
                                                    timeStamps[k]).TotalSeconds / totalTimeToAreaSimFrameFactor * 1000);
                                        }
                                        else
                                        {
                                            // The last frame has no next stamp, so its duration
                                            // comes from the last-frame field in seconds.
                                            wmvSimFrameTimeMs = (int)(lastFrame * 1000);
                                        }
                                    }

                                    unsafe
                                    {
                                        // The bitmap is locked read-only only for the call, and
                                        // the recorder gets the raw pixel pointer and stride; the
                                        // lock is released when the using block ends.
                                        using (IDrawableBitmapData data = bmp.Bitmap.GetData(ImageLockMode.ReadOnly))
                                        {
                                            vr.AppendNewFrame(
                                                timeStamp,
                                                wmvSimFrameTimeMs, new IntPtr(data.DataPointer), data.Stride);
                                        }
                                    }


                                    // Progress is k/n before the increment, so it shows the share
                                    // of frames already written.
                                    pb?.SetProgress(((double)k) / timeStamps.Length);

                                    // Cancellation is checked after the frame is written, so the
                                    // current frame is still in the file.
                                    if (ctx.Canceled)
                                    {
                                        break;
                                    }
                                }
                                // Only WMV gets the last image again: once starting lastFrame
                                // later and lasting lastFrame, and once 100 ms after that for 100
                                // ms.
                                if (bmp != null && vr is WmvVideoRecorder)
                                {
                                    unsafe
                                    {
                                        using (IDrawableBitmapData data = bmp.Bitmap.GetData(ImageLockMode.ReadOnly))
                                        {

                                            vr.AppendNewFrame(
                                                    timeStamp + (int)(lastFrame * 1000),
                                                    (int)(lastFrame * 1000), new IntPtr(data.DataPointer), data.Stride);
                                            vr.AppendNewFrame(
                                                    timeStamp + (int)(lastFrame * 1000) + 100,
                                                    100, new IntPtr(data.DataPointer), data.Stride);
                                        }
                                    }
                                }
                            }
                        }

                        // Reached only when no exception was thrown; on an error the dialog stays
                        // open after logging.
                        this.Close();
                    }
                    catch (Exception exc)
                    {
                        GlobalLog.LogError(exc, ResLibViewerStrings.Error_Video_Creation);
                    }
                    finally
                    {
                        // Runs on success, error and cancel: the recorder is closed and the map is
                        // put back to resetToTimeStamp, and the light date too if it was changed.
                        bmp?.Dispose();

                        vr?.Close();
                        groupLayer.ApplyTimeLineStatus(mapControl, resetToTimeStamp, incremental);
                        if (setLighting)
                        {
                            if (this.main.RootLayer is MapLayer rootLayer)
                            {
                                rootLayer.LightDirectionDate = resetToTimeStamp;
                            }
                        }
                        main.ResumeDrawing();
                        main.EndTreeUpdate();
                    }
                }
                catch (Exception exc)
                {
                    // Catches failures before the rendering block, such as reading the controls or
                    // building the extent.
                    GlobalLog.LogError(exc);
                }
            }
            else
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text);
            }
        }

        private void btn1x_Click(object sender, EventArgs e)
        {
            // Each preset is capped at maxSize; all presets here are below 4096 and stay
            // unchanged.
            this.numWidth.Value = Math.Min(maxSize, 640);
            this.numHeight.Value = Math.Min(maxSize, 480);
        }

        private void btn2x_Click(object sender, EventArgs e)
        {
            this.numWidth.Value = Math.Min(maxSize, 800);
            this.numHeight.Value = Math.Min(maxSize, 600);
        }

        private void btn4x_Click(object sender, EventArgs e)
        {
            this.numWidth.Value = Math.Min(maxSize, 1280);
            this.numHeight.Value = Math.Min(maxSize, 720);
        }

        private void btnMax_Click(object sender, EventArgs e)
        {
            this.numWidth.Value = Math.Min(maxSize, 1920);
            this.numHeight.Value = Math.Min(maxSize, 1080);
        }

        private void btn2560_Click(object sender, EventArgs e)
        {
            this.numWidth.Value = Math.Min(maxSize, 2560);
            this.numHeight.Value = Math.Min(maxSize, 1440);
        }

        private void btn3840_Click(object sender, EventArgs e)
        {
            this.numWidth.Value = Math.Min(maxSize, 3840);
            this.numHeight.Value = Math.Min(maxSize, 2160);
        }
        private void numericUpDown_TotalTime_ValueChanged(object sender, EventArgs e)
        {
            this.setLastFrame();
        }

        /// <summary>
        /// Sets the last-frame control to the duration that a frame between the last two stamps
        /// would get under the current mode, rounded to 0.1 s.
        /// </summary>
        private void setLastFrame()
        {
            if (this.checkBox_equalTimeSteps.Checked)
            {
                // With a single stamp there is no step, and the current value is kept.
                if (this.timeStamps.Length > 1)
                {
                    // Equal steps: e.g. 60 s over 11 stamps gives 6.0 s.
                    this.numericUpDown_lastFrame.Value = (decimal)Math.Round(
                        (double)this.numericUpDown_TotalTime.Value / (this.timeStamps.Length - 1), 1);
                }
            }
            else
            {
                // Real spacing: a last gap of 600 s in a 3600 s series shown in 60 s gives 600 /
                // 60 = 10.0 s. With one stamp the value is kept.
                if (this.timeStamps.Length > 1)
                {
                    TimeSpan lastTimeLag = timeStamps[timeStamps.Length - 1].Subtract(
                        timeStamps[timeStamps.Length - 2]);
                    TimeSpan totalTimespan = timeStamps[timeStamps.Length - 1].Subtract(
                        timeStamps[0]);
                    double totalTimeToAreaSimFrameFactor = totalTimespan.TotalSeconds / (double)this.numericUpDown_TotalTime.Value;

                    this.numericUpDown_lastFrame.Value = (decimal)Math.Round(
                        lastTimeLag.TotalSeconds / totalTimeToAreaSimFrameFactor, 1);
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The cancel path sets DialogResult explicitly before closing.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void checkBox_equalTimeSteps_CheckedChanged(object sender, EventArgs e)
        {
            this.setLastFrame();
        }

        private void txtBoxFile_TextChanged(object sender, EventArgs e)
        {
            // The quality panel is disabled for GIF output, since quality is only passed to the
            // MP4 and WMV recorders.
            this.panel_wmv.Enabled = this.txtBoxFile.Text == null || !this.txtBoxFile.Text.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase);
        }

        private void checkBox_showTimestampLabel_CheckedChanged(object sender, EventArgs e)
        {
            // The date-only option only matters when a timestamp label is drawn, so it is enabled
            // only then.
            this.checkBox_ShowDateOnly.Enabled = this.checkBox_showTimestampLabel.Checked;
        }
    }
}
