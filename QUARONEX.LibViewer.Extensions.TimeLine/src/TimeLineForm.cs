/*
 * A panel that steps a map through the timestamps gathered from a chosen group layer. Stepping
 * happens by hand (previous/next buttons, track bar) or by a one-shot timer that schedules itself
 * again after each step. SetGroupLayer builds the sorted timestamp list from the layer's data,
 * from generated custom steps, or from both. SetTimeStamp is the one place that applies the
 * current index to the layer, the map lighting, the track bar and the label. reset undoes the
 * timeline state and puts back the lighting saved when the panel first took it over. Nothing is
 * shown until SetMapControl and SetGroupLayer have both supplied values.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Video;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using Microsoft.Extensions.Logging;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    public class TimeLineForm : UserControl
    {
        private readonly MapViewerManager main;
        /// <summary>
        /// Fires once per Start because AutoReset is off, so StartTimer can set a new interval for
        /// every step. With no SynchronizingObject set, Elapsed runs on a thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer timer;
        /// <summary>
        /// Null until SetGroupLayer first runs; after that it is sorted ascending.
        /// </summary>
        private List<DateTime> timeStamps;
        /// <summary>
        /// Can end up equal to Count, for example when Loop is unchecked during a run that has
        /// reached the last step. GetCurrentTimeStamp, SetTimeStamp and StartTimer bounds-check it
        /// for that reason.
        /// </summary>
        private int timeStampIndex;
        private ShowTimeValuesTool showTimeValuesTool;
        private ShowTimeDiagramTool showTimeDiagramTool;
        /// <summary>
        /// Set while the Loop property writes the check box, so checkBoxLoop_CheckedChanged does
        /// not start playback on a programmatic change.
        /// </summary>
        private bool loading;
        /// <summary>
        /// True once SetTimeStamp has taken over the map lighting. reset restores the lighting only
        /// while this is set, then clears it.
        /// </summary>
        private bool timeLineLightingSet;
        /// <summary>
        /// The lighting date in effect before the takeover, kept only if the map already took its
        /// light direction from a date. Null tells reset to switch date-based lighting off again.
        /// </summary>
        private DateTime? storedDateTimeLighting;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_prev;
        private System.Windows.Forms.Button button_next;
        private System.Windows.Forms.Label label_TimeStamp;
        private System.Windows.Forms.Button button_Play;
        private System.Windows.Forms.Button button_Stop;
        private System.Windows.Forms.NumericUpDown numericUpDown_TotalTime;
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Panel panel_controls;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_save;
        private System.Windows.Forms.CheckBox checkBox_incremental;
        private ToolStripEx toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton_Values;
        private System.Windows.Forms.ToolStripButton toolStripButton_Diagram;
        private System.Windows.Forms.CheckBox checkBox_equalTimeSteps;
        private System.Windows.Forms.CheckBox checkBoxLoop;
        private System.Windows.Forms.CheckBox checkBoxConvertToLocal;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.CheckBox checkBoxSetLighting;
        private System.Windows.Forms.CheckBox checkBoxAddCustomTimeSteps;
        private System.Windows.Forms.Button buttonSetCustomTimeSteps;

        public BaseLayer GroupLayer { get; private set; }
        public IMapControl MapControl { get; private set; }

        public TimeLineForm(MapViewerManager main)
        {
            InitializeComponent();

            // this fix must proceed prior to using base.AutoScrollMinSize!
            GuiHelpers.FixDpiScalingIssues(this);
            // The scaled minimum size is needed only when the DPI scale differs from 1.
            if (GuiHelpers.DpiScaling != 1)
            {
                base.AutoScrollMinSize = GuiHelpers.GetDpiScaledSize(base.AutoScrollMinSize);
            }

            this.main = main;

            this.timer = new System.Timers.Timer();
            this.timer.AutoReset = false;
            this.timer.Elapsed += this.timer_Tick;

            this.showTimeValuesTool = new ShowTimeValuesTool(this.main, toolStripButton_Values, null);
            this.showTimeDiagramTool = new ShowTimeDiagramTool(this.main, toolStripButton_Diagram, null);

            this.button_save.Visible = this.main.AppConfig.IsExtensionEnabled("AddData");

            // Playback redraws the map at every step. DisposeTools turns the wait cursor back on
            // for the same controls.
            foreach (var mapControl in this.main.MapControls.OfType<MapControl>())
            {
                mapControl.UseWaitCursorWhenDrawing = false;
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UtcToLocal
        {
            get { return this.checkBoxConvertToLocal.Checked; }
            set { this.checkBoxConvertToLocal.Checked = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Incremental
        {
            get { return this.checkBox_incremental.Checked; }
            set { this.checkBox_incremental.Checked = value; }
        }

        /// <summary>
        /// Writing through this setter, rather than straight to the check box, keeps the change
        /// from starting the timer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Loop
        {
            get { return this.checkBoxLoop.Checked; }
            set

            {
                this.loading = true;
                try
                {
                    this.checkBoxLoop.Checked = value;
                }
                finally
                {
                    this.loading = false;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EqualTimeSteps
        {
            get { return this.checkBox_equalTimeSteps.Checked; }
            set { this.checkBox_equalTimeSteps.Checked = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SetLighting
        {
            get { return this.checkBoxSetLighting.Checked; }
            set { this.checkBoxSetLighting.Checked = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AddCustomTimeSteps
        {
            get { return this.checkBoxAddCustomTimeSteps.Checked; }
            set { this.checkBoxAddCustomTimeSteps.Checked = value; }
        }

        /// <summary>
        /// Replaced as a whole by buttonSetCustomTimeSteps_Click. SetGroupLayer reads it only when
        /// the custom-steps box is checked and the range and interval are valid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CustomTimeStepSettings CustomTimeStepSettings { get; set; } = new();

        /// <summary>
        /// Returns null before any layer is set, or when the index has run past the end.
        /// </summary>
        public DateTime? GetCurrentTimeStamp()
        {
            if (this.timeStamps == null || this.timeStampIndex >= this.timeStamps.Count)
            {
                return null;
            }

            return this.timeStamps[this.timeStampIndex];
        }

        /// <summary>
        /// Finds the step by exact DateTime equality (ticks only, Kind ignored). An unknown
        /// timestamp, or the step already shown, changes nothing and triggers no redraw. A running
        /// timer is not stopped.
        /// </summary>
        public void SetCurrentTimeStampIndex(DateTime? timestamp)
        {
            if (timestamp != null && this.timeStamps != null)
            {
                var index = this.timeStamps.IndexOf(timestamp.Value);
                if (index != -1 && index != this.timeStampIndex)
                {
                    this.timeStampIndex = index;
                    this.SetTimeStamp();
                }
            }
        }

        /// <summary>
        /// Needs at least two stamps and wraps from the first to the last. Example: with 5 stamps,
        /// index 0 becomes 4.
        /// </summary>
        private void button_prev_Click(object sender, EventArgs e)
        {
            if (this.timeStamps != null && this.timeStamps.Count > 1)
            {
                this.timeStampIndex--;
                if (this.timeStampIndex < 0)
                {
                    this.timeStampIndex = this.timeStamps.Count - 1;
                }

                this.SetTimeStamp();
            }
        }

        /// <summary>
        /// Wraps from the last stamp back to 0.
        /// </summary>
        private void button_next_Click(object sender, EventArgs e)
        {
            if (this.timeStamps != null && this.timeStamps.Count > 1)
            {
                this.timeStampIndex++;
                if (this.timeStampIndex > this.timeStamps.Count - 1)
                {
                    this.timeStampIndex = 0;
                }

                this.SetTimeStamp();
            }
        }

        /// <summary>
        /// Does nothing unless a map control, a group layer and an in-range index are all present.
        /// Tree updates and drawing are suspended around the work and resumed in finally, and
        /// errors are logged rather than thrown.
        /// </summary>
        private void SetTimeStamp()
        {
            if (this.MapControl != null && this.timeStampIndex > -1 && this.timeStamps != null && this.timeStampIndex < this.timeStamps.Count && this.GroupLayer != null)
            {
                this.main.BeginTreeUpdate(); // this is required, because layer timeline settings are not propagated
                this.main.SuspendDrawing();
                try
                {
                    // The track bar throws if Value exceeds Maximum, so SetGroupLayer sets Maximum
                    // to Count-1 before it calls this method.
                    this.trackBar1.Value = this.timeStampIndex;
                    var value = this.timeStamps[this.timeStampIndex];
                    this.GroupLayer.ApplyTimeLineStatus(this.MapControl, value, this.checkBox_incremental.Checked);
                    // On the first step only, the existing date lighting is remembered. Every step
                    // then moves the light date to the shown stamp and reports the edit through
                    // PropValueEdited.
                    if (this.checkBoxSetLighting.Checked && this.main.RootLayer is MapLayer mapLayer)
                    {
                        if (!this.timeLineLightingSet)
                        {
                            this.timeLineLightingSet = true;
                            if (mapLayer.LightDirectionFromDateTime)
                            {
                                this.storedDateTimeLighting = mapLayer.LightDirectionDate;
                            }
                        }
                        mapLayer.LightDirectionFromDateTime = true;
                        mapLayer.LightDirectionDate = value;
                        mapLayer.PropValueEdited(null);
                    }
                    // "F" is the culture's full date/time pattern after ToLocalTime, which treats
                    // an Unspecified value as UTC. The other branch prints the raw value with up
                    // to three fraction digits and no trailing zeros.
                    if (this.checkBoxConvertToLocal.Checked)
                    {
                        this.label_TimeStamp.Text = value.ToLocalTime().ToString("F");
                    }
                    else
                    {
                        this.label_TimeStamp.Text = value.ToString("yyyy-MM-dd HH:mm:ss.FFF");
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
                finally
                {
                    this.main.ResumeDrawing();
                    this.main.EndTreeUpdate();
                }
            }
        }

        /// <summary>
        /// Checking the box acts like Play, restarting from the first stamp if the last one is
        /// showing. Unchecking does nothing here; timer_TickInternal then stops at the final step.
        /// </summary>
        private void checkBoxLoop_CheckedChanged(object sender, EventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            if (this.checkBoxLoop.Checked)
            {
                if (this.timeStamps != null && this.timeStampIndex >= this.timeStamps.Count - 1)
                {
                    this.timeStampIndex = 0;
                }
                this.SetTimeStamp();
                this.StartTimer();
            }
        }

        /// <summary>
        /// Starts again from 0 when the last stamp, or a position past it, is showing. Otherwise
        /// playback resumes from the current step.
        /// </summary>
        private void button_Play_Click(object sender, EventArgs e)
        {
            if (this.timeStamps != null && this.timeStampIndex >= this.timeStamps.Count - 1)
            {
                this.timeStampIndex = 0;
            }
            this.SetTimeStamp();
            this.StartTimer();
        }

        /// <summary>
        /// Needs at least two stamps. The delay set here covers only the move from the current step
        /// to the next one.
        /// </summary>
        private void StartTimer()
        {
            if (this.timeStamps != null && this.timeStamps.Count > 1)
            {
                // Reached after a looping tick has moved the index past the end, so playback wraps
                // to the first stamp and shows it.
                if (this.timeStampIndex >= this.timeStamps.Count)
                {
                    this.timeStampIndex = 0;
                    this.SetTimeStamp();
                }
                // Equal steps split the total time evenly: a total of 10 s over 6 stamps gives
                // 10/5*1000 = 2000 ms. The last step has no following gap, so it uses the same
                // even split.
                if (this.checkBox_equalTimeSteps.Checked || this.timeStampIndex + 1 >= this.timeStamps.Count)
                {
                    // Math.Max keeps the interval at 1 ms or more, because the timer rejects an
                    // interval of zero or less.
                    this.timer.Interval = Math.Max(1, (int)((double)this.numericUpDown_TotalTime.Value / (this.timeStamps.Count - 1) * 1000));
                }
                else
                {
                    // Proportional steps map the real time span onto the total time. Example:
                    // stamps at 0 h, 1 h and 4 h span 14400 s, and with a total of 10 s each
                    // playback second covers 1440 s. The first gap of 3600 s then lasts 2.5 s, or
                    // 2500 ms.
                    var totalTimeSpan = this.timeStamps[this.timeStamps.Count - 1].Subtract(this.timeStamps[0]);
                    var scalingFactor = totalTimeSpan.TotalSeconds / (double)this.numericUpDown_TotalTime.Value;
                    this.timer.Interval = Math.Max(1, (int)((this.timeStamps[this.timeStampIndex + 1].Subtract(this.timeStamps[this.timeStampIndex]).TotalSeconds / scalingFactor) * 1000));
                }
                this.timer.Start();
            }
        }

        /// <summary>
        /// BeginInvoke moves the step onto the UI thread without blocking the timer thread. The
        /// IsDisposed check avoids invoking on a control that is already gone.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            if (!this.IsDisposed)
            {
                this.BeginInvoke(new ThreadStart(this.timer_TickInternal));
            }
        }

        /// <summary>
        /// The next tick is scheduled before the frame is drawn, so drawing time falls inside the
        /// interval instead of adding to it. Playback continues while not yet on the last stamp, or
        /// while Loop is on. Example: with 4 stamps, a tick from index 2 moves to 3, 3 &lt; 3 is
        /// false, so the last stamp is shown and playback stops.
        /// </summary>
        private void timer_TickInternal()
        {
            this.timeStampIndex++;
            if (this.timeStamps != null)
            {
                if (this.timeStampIndex < this.timeStamps.Count - 1 || this.checkBoxLoop.Checked)
                {
                    this.StartTimer(); // restart
                }
            }
            this.SetTimeStamp();
        }

        /// <summary>
        /// A running timer keeps going from the position the user dragged to.
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            this.timeStampIndex = this.trackBar1.Value;
            this.SetTimeStamp();
        }

        /// <summary>
        /// Only pauses. The index is kept, so Play resumes from here unless the last stamp is
        /// showing.
        /// </summary>
        private void button_Stop_Click(object sender, EventArgs e)
        {
            this.timer.Stop();
        }

        /// <summary>
        /// Stops playback, clears the layer's timeline status on the current map control, and
        /// undoes the lighting takeover. Errors are logged and the update brackets are always
        /// closed.
        /// </summary>
        private void reset()
        {
            this.timer.Stop();

            this.main.BeginTreeUpdate(); // this is required, because layer timeline settings are not propagated
            this.main.BeginUpdate();
            try
            {
                if (this.GroupLayer != null)
                {
                    this.GroupLayer.ResetTimeLineStatus(this.MapControl);
                }

                if (this.timeLineLightingSet && this.main.RootLayer is MapLayer mapLayer)
                {
                    this.timeLineLightingSet = false;
                    // With a stored date, only the date is put back, because date-based lighting
                    // was already on before the takeover.
                    if (this.storedDateTimeLighting != null)
                    {
                        mapLayer.LightDirectionDate = this.storedDateTimeLighting.Value;
                    }
                    else
                    {
                        mapLayer.LightDirectionFromDateTime = false;
                    }
                    mapLayer.PropValueEdited(null);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.main.EndUpdate();
                this.main.EndTreeUpdate();
            }
        }

        /// <summary>
        /// Public teardown that Dispose does not call. It restores layer state and lighting,
        /// disposes both tools and turns the wait cursor back on.
        /// </summary>
        public void DisposeTools()
        {
            this.reset();
            this.showTimeDiagramTool.Dispose();
            this.showTimeValuesTool.Dispose();

            foreach (var mapControl in this.main.MapControls.OfType<MapControl>())
            {
                mapControl.UseWaitCursorWhenDrawing = true;
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only layers flagged IsTimeLineParent are offered. A cancelled dialog changes
            // nothing, and a selection that is not a BaseLayer becomes null, which SetGroupLayer
            // replaces with the root layer.
            var roots = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.HiddenRootLayer, new LibViewer.Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is BaseLayer layer && layer.IsTimeLineParent));
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, roots, this.GroupLayer);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                this.SetGroupLayer(form.SelectedObject as BaseLayer);
            }
        }

        /// <summary>
        /// reset runs before the switch so that timeline status is cleared on the control it was
        /// applied to.
        /// </summary>
        public void SetMapControl(IMapControl mapControl)
        {
            this.main.BeginUpdate();
            try
            {
                this.reset();
                this.MapControl = mapControl;

                // Video export casts MapControl to the concrete class, so the button is enabled
                // only when that cast will succeed.
                this.button_save.Enabled = this.MapControl is MapControl;
                this.SetTimeStamp();
            }
            finally
            {
                this.main.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds everything for a layer: reset, collect the timestamps, clamp the index, resize
        /// the track bar, show the current step, then hand the list to both tools.
        /// </summary>
        public void SetGroupLayer(BaseLayer layer)
        {
            this.main.BeginTreeUpdate(); // this is required, because layer timeline settings are not propagated
            this.main.SuspendDrawing();
            try
            {
                this.reset();
                if (layer == null)
                {
                    layer = this.main.RootLayer;
                }
                this.GroupLayer = layer;
                this.timeStamps = new List<DateTime>();
                if (this.GroupLayer != null)
                {
                    this.textBox_SelectedLayer.Text = this.GroupLayer.NameInTOC;
                    this.label_TimeStamp.Text = string.Empty;
                    var uniqueList = new UniqueList<DateTime>();
                    // Custom steps count only when the box is checked, the end lies after the
                    // start and the interval is positive.
                    bool hasCustomTimeSteps = this.checkBoxAddCustomTimeSteps.Checked && this.CustomTimeStepSettings.EndDateUtc > this.CustomTimeStepSettings.StartDateUtc && this.CustomTimeStepSettings.Interval > 0;
                    // The layer's own times are skipped only when the custom steps are both valid
                    // and marked exclusive.
                    if (!hasCustomTimeSteps || !this.CustomTimeStepSettings.ExclusiveCustomTimeSteps)
                    {
                        try
                        {
                            // On cancellation, whatever was collected up to that point is kept.
                            this.GroupLayer.CollectTimeLineTimes(uniqueList);
                        }
                        catch (OperationCanceledException)
                        {
                            // ignore
                        }
                    }
                    if (hasCustomTimeSteps)
                    {
                        // Each step is computed from the start, factor intervals on, rather than
                        // added to the previous step. The end is inclusive: a step landing exactly
                        // on EndDateUtc is added.
                        var current = this.CustomTimeStepSettings.StartDateUtc;
                        var factor = 0;
                        while (current <= this.CustomTimeStepSettings.EndDateUtc)
                        {
                            uniqueList.Add(current);
                            factor++;
                            current = this.CustomTimeStepSettings.StartDateUtc.AddInterval(factor * this.CustomTimeStepSettings.Interval, this.CustomTimeStepSettings.IntervalUnit);
                        }
                    }
                    // Sorting merges the custom steps in among the layer's times.
                    this.timeStamps = new List<DateTime>(uniqueList);
                    this.timeStamps.Sort();
                }
                else
                {
                    this.textBox_SelectedLayer.Text = string.Empty;
                }

                if (this.timeStamps.Count > 0)
                {
                    // The previous index is kept across a refresh and only clamped to the new last
                    // step.
                    if (this.timeStampIndex >= this.timeStamps.Count)
                    {
                        this.timeStampIndex = this.timeStamps.Count - 1;
                    }
                    this.trackBar1.Maximum = this.timeStamps.Count - 1;
                    this.SetTimeStamp();
                    // The default total is one second per step, clamped to 1..100. Example: 250
                    // stamps give 100, and 1 stamp gives 1.
                    this.numericUpDown_TotalTime.Value = Math.Max(1, Math.Min(100, this.timeStamps.Count - 1));
                }
                else
                {
                    // With no stamps, SetTimeStamp finds the index out of range and draws nothing,
                    // leaving the label blank.
                    this.trackBar1.Maximum = 0;
                    this.SetTimeStamp();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.main.ResumeDrawing();
                this.main.EndTreeUpdate();

                // Done in finally so both tools always receive the current list, even after a
                // failure.
                this.showTimeValuesTool.Initialize(this.timeStamps, this.GroupLayer);
                this.showTimeDiagramTool.Initialize(this.timeStamps, this.GroupLayer);
            }
        }

        private void button_save_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.GroupLayer == null || this.timeStamps == null || this.timeStamps.Count < 1)
                {
                    return;
                }

                // Playback is stopped so the timer does not move the map while the video dialog
                // runs.
                this.timer.Stop();

                var form = new CreateTimeLineVideoForm((MapControl)this.MapControl, this.GroupLayer, this.timeStamps.ToArray(), this.checkBox_incremental.Checked, this.numericUpDown_TotalTime.Value, this.checkBox_equalTimeSteps.Checked, this.timeStamps[this.timeStampIndex], this.checkBoxSetLighting.Checked);
                form.ShowDialogEx(this);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void checkBoxConvertToLocal_CheckedChanged(object sender, EventArgs e)
        {
            this.SetTimeStamp();
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            // Runs the collection again, for example after the layer's data has changed.
            this.SetGroupLayer(this.GroupLayer);
        }

        private void checkBoxSet3DLighting_CheckedChanged(object sender, EventArgs e)
        {
            // Turning the option on applies the lighting at once. Turning it off leaves the last
            // lighting in place until reset runs.
            if (this.checkBoxSetLighting.Checked)
            {
                this.SetTimeStamp();
            }
        }

        private void checkBoxAddCustomTimeSteps_CheckedChanged(object sender, EventArgs e)
        {
            // The generated steps depend on this box, so the list is rebuilt.
            this.SetGroupLayer(this.GroupLayer);
        }

        private void buttonSetCustomTimeSteps_Click(object sender, EventArgs e)
        {
            // The dialog edits a copy, so cancelling leaves the current settings untouched. Only
            // on confirmation are they replaced and the list rebuilt.
            var settings = new CustomTimeStepSettings()
            {
                StartDateUtc = this.CustomTimeStepSettings.StartDateUtc,
                EndDateUtc = this.CustomTimeStepSettings.EndDateUtc,
                Interval = this.CustomTimeStepSettings.Interval,
                IntervalUnit = this.CustomTimeStepSettings.IntervalUnit,
                ExclusiveCustomTimeSteps = this.CustomTimeStepSettings.ExclusiveCustomTimeSteps
            };
            if (GuiHelpers.GetProperties(ResLibViewerExtTimeLineStrings.TimeLine, false, true, settings, BaseLayer.LocalizedLayerProperties))
            {
                this.CustomTimeStepSettings = settings;
                this.SetGroupLayer(this.GroupLayer);
            }
        }

        private void checkBox_incremental_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the current stamp again in the new mode.
            this.SetTimeStamp();
        }

        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; tool and lighting cleanup is left to
            // DisposeTools.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The total-time field allows 1 to 1000 with a default of 10, and
        /// playback buttons and check boxes are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeLineForm));
            this.label_TimeStamp = new System.Windows.Forms.Label();
            this.numericUpDown_TotalTime = new System.Windows.Forms.NumericUpDown();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.panel_controls = new System.Windows.Forms.Panel();
            this.button_Stop = new System.Windows.Forms.Button();
            this.checkBoxLoop = new System.Windows.Forms.CheckBox();
            this.button_prev = new System.Windows.Forms.Button();
            this.button_next = new System.Windows.Forms.Button();
            this.button_Play = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox_incremental = new System.Windows.Forms.CheckBox();
            this.toolStrip1 = new ToolStripEx();
            this.toolStripButton_Diagram = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Values = new System.Windows.Forms.ToolStripButton();
            this.checkBox_equalTimeSteps = new System.Windows.Forms.CheckBox();
            this.button_save = new System.Windows.Forms.Button();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBoxConvertToLocal = new System.Windows.Forms.CheckBox();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.checkBoxSetLighting = new System.Windows.Forms.CheckBox();
            this.checkBoxAddCustomTimeSteps = new System.Windows.Forms.CheckBox();
            this.buttonSetCustomTimeSteps = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TotalTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.panel_controls.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // label_TimeStamp
            //
            resources.ApplyResources(this.label_TimeStamp, "label_TimeStamp");
            this.label_TimeStamp.Name = "label_TimeStamp";
            //
            // numericUpDown_TotalTime
            //
            resources.ApplyResources(this.numericUpDown_TotalTime, "numericUpDown_TotalTime");
            this.numericUpDown_TotalTime.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDown_TotalTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_TotalTime.Name = "numericUpDown_TotalTime";
            this.numericUpDown_TotalTime.Value = new decimal(new int[] { 10, 0, 0, 0 });
            //
            // trackBar1
            //
            resources.ApplyResources(this.trackBar1, "trackBar1");
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // panel_controls
            //
            this.panel_controls.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_controls.Controls.Add(this.button_Stop);
            this.panel_controls.Controls.Add(this.checkBoxLoop);
            this.panel_controls.Controls.Add(this.button_prev);
            this.panel_controls.Controls.Add(this.label1);
            this.panel_controls.Controls.Add(this.button_next);
            this.panel_controls.Controls.Add(this.button_Play);
            this.panel_controls.Controls.Add(this.numericUpDown_TotalTime);
            resources.ApplyResources(this.panel_controls, "panel_controls");
            this.panel_controls.Name = "panel_controls";
            //
            // button_Stop
            //
            resources.ApplyResources(this.button_Stop, "button_Stop");
            this.button_Stop.Image = ResLibViewerExtTimeLineImages.control_pause;
            this.button_Stop.Name = "button_Stop";
            this.button_Stop.UseVisualStyleBackColor = true;
            this.button_Stop.Click += new System.EventHandler(this.button_Stop_Click);
            //
            // checkBoxLoop
            //
            resources.ApplyResources(this.checkBoxLoop, "checkBoxLoop");
            this.checkBoxLoop.Image = ResLibViewerExtTimeLineImages.infinity;
            this.checkBoxLoop.Name = "checkBoxLoop";
            this.checkBoxLoop.UseVisualStyleBackColor = true;
            this.checkBoxLoop.CheckedChanged += new System.EventHandler(this.checkBoxLoop_CheckedChanged);
            //
            // button_prev
            //
            resources.ApplyResources(this.button_prev, "button_prev");
            this.button_prev.Image = ResLibViewerExtTimeLineImages.control_rewind;
            this.button_prev.Name = "button_prev";
            this.button_prev.TabStop = false;
            this.button_prev.UseVisualStyleBackColor = true;
            this.button_prev.Click += new System.EventHandler(this.button_prev_Click);
            //
            // button_next
            //
            resources.ApplyResources(this.button_next, "button_next");
            this.button_next.Image = ResLibViewerExtTimeLineImages.control_fastforward;
            this.button_next.Name = "button_next";
            this.button_next.TabStop = false;
            this.button_next.UseVisualStyleBackColor = true;
            this.button_next.Click += new System.EventHandler(this.button_next_Click);
            //
            // button_Play
            //
            resources.ApplyResources(this.button_Play, "button_Play");
            this.button_Play.Image = ResLibViewerExtTimeLineImages.control_play;
            this.button_Play.Name = "button_Play";
            this.button_Play.UseVisualStyleBackColor = true;
            this.button_Play.Click += new System.EventHandler(this.button_Play_Click);
            //
            // textBox_SelectedLayer
            //
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // checkBox_incremental
            //
            resources.ApplyResources(this.checkBox_incremental, "checkBox_incremental");
            this.checkBox_incremental.Name = "checkBox_incremental";
            this.checkBox_incremental.UseVisualStyleBackColor = true;
            this.checkBox_incremental.CheckedChanged += new System.EventHandler(this.checkBox_incremental_CheckedChanged);
            //
            // toolStrip1
            //
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripButton_Diagram,
                this.toolStripButton_Values});
            this.toolStrip1.Name = "toolStrip1";
            //
            // toolStripButton_Diagram
            //
            this.toolStripButton_Diagram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Diagram.Image = ResLibViewerExtTimeLineImages.ClickPoints;
            resources.ApplyResources(this.toolStripButton_Diagram, "toolStripButton_Diagram");
            this.toolStripButton_Diagram.Name = "toolStripButton_Diagram";
            //
            // toolStripButton_Values
            //
            this.toolStripButton_Values.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Values.Image = ResLibViewerExtTimeLineImages.ClickDetails;
            resources.ApplyResources(this.toolStripButton_Values, "toolStripButton_Values");
            this.toolStripButton_Values.Name = "toolStripButton_Values";
            //
            // checkBox_equalTimeSteps
            //
            resources.ApplyResources(this.checkBox_equalTimeSteps, "checkBox_equalTimeSteps");
            this.checkBox_equalTimeSteps.Name = "checkBox_equalTimeSteps";
            this.checkBox_equalTimeSteps.UseVisualStyleBackColor = true;
            //
            // button_save
            //
            resources.ApplyResources(this.button_save, "button_save");
            this.button_save.Image = ResLibViewerExtTimeLineImages.cmd_CreateMovie;
            this.button_save.Name = "button_save";
            this.button_save.TabStop = false;
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_save_Click);
            //
            // button_SelectLayer
            //
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Image = ResLibViewerExtTimeLineImages.select_layer_small;
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            //
            // btnShowHelp
            //
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Image = ResLibViewerExtTimeLineImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            //
            // checkBoxConvertToLocal
            //
            resources.ApplyResources(this.checkBoxConvertToLocal, "checkBoxConvertToLocal");
            this.checkBoxConvertToLocal.Name = "checkBoxConvertToLocal";
            this.checkBoxConvertToLocal.UseVisualStyleBackColor = true;
            this.checkBoxConvertToLocal.CheckedChanged += new System.EventHandler(this.checkBoxConvertToLocal_CheckedChanged);
            //
            // buttonRefresh
            //
            resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
            this.buttonRefresh.Image = ResLibViewerExtTimeLineImages.refresh;
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            //
            // checkBoxSetLighting
            //
            resources.ApplyResources(this.checkBoxSetLighting, "checkBoxSetLighting");
            this.checkBoxSetLighting.Name = "checkBoxSetLighting";
            this.checkBoxSetLighting.UseVisualStyleBackColor = true;
            this.checkBoxSetLighting.CheckedChanged += new System.EventHandler(this.checkBoxSet3DLighting_CheckedChanged);
            //
            // checkBoxAddCustomTimeSteps
            //
            resources.ApplyResources(this.checkBoxAddCustomTimeSteps, "checkBoxAddCustomTimeSteps");
            this.checkBoxAddCustomTimeSteps.Name = "checkBoxAddCustomTimeSteps";
            this.checkBoxAddCustomTimeSteps.UseVisualStyleBackColor = true;
            this.checkBoxAddCustomTimeSteps.CheckedChanged += new System.EventHandler(this.checkBoxAddCustomTimeSteps_CheckedChanged);
            //
            // buttonSetCustomTimeSteps
            //
            resources.ApplyResources(this.buttonSetCustomTimeSteps, "buttonSetCustomTimeSteps");
            this.buttonSetCustomTimeSteps.Image = ResLibViewerExtTimeLineImages.settings;
            this.buttonSetCustomTimeSteps.Name = "buttonSetCustomTimeSteps";
            this.buttonSetCustomTimeSteps.UseVisualStyleBackColor = true;
            this.buttonSetCustomTimeSteps.Click += new System.EventHandler(this.buttonSetCustomTimeSteps_Click);
            //
            // TimeLineForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonSetCustomTimeSteps);
            this.Controls.Add(this.checkBoxAddCustomTimeSteps);
            this.Controls.Add(this.checkBoxSetLighting);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.checkBoxConvertToLocal);
            this.Controls.Add(this.button_save);
            this.Controls.Add(this.checkBox_equalTimeSteps);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.checkBox_incremental);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel_controls);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.trackBar1);
            this.Controls.Add(this.label_TimeStamp);
            this.Name = "TimeLineForm";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TotalTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.panel_controls.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
