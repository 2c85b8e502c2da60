/*
 * Manages one or more histogram views, each a HistogramViewerControl keyed by its MapControl, on a
 * shared map-viewer base with a single "Histogram" layer. As controls are added, their band
 * statistics widen a running minimum and maximum that define the horizontal full extent. Mouse
 * movement over any map is converted to a map position and shown in every registered control's
 * position label. Extent navigation commands are taken from the owning histogram viewer form.
 */
namespace QUARONEX.LibViewer.HistogramViewer
{
    using QUARONEX.LibGo.Collections;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Vector;
    using QUARONEX.LibGo.WinForms.Helpers;
    using QUARONEX.LibViewer.Layer;
    using QUARONEX.LibViewer.MapCommands;
    using QUARONEX.LibViewer.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    public class HistogramViewerManager : GuiMapViewerManager
    {
        /// <summary>
        /// Keeps insertion order, which sets the order of the HistogramViewerControls snapshot.
        /// </summary>
        private readonly OrderedListDictionary<MapControl, HistogramViewerControl> histogramViewerControls =
            new OrderedListDictionary<MapControl, HistogramViewerControl>();

        private readonly IHistogramViewerForm histogramViewerForm;

        private double histExaggeration = 1;

        /// <summary>
        /// The base is given minimal settings built from an AppConfig named "HistogramViewer", plus
        /// a new object. TargetMin and TargetRange are fixed for the lifetime of the manager.
        /// </summary>
        public HistogramViewerManager(
            IHistogramViewerForm histogramViewerForm,
            double targetMin,
            double targetRange)
            : base(
                new MapViewerManagerSettings(
                    new AppConfig(
                        "HistogramViewer",
                        false,
                        false,
                        null,
                        null)),
                new object())
        {
            this.histogramViewerForm = histogramViewerForm;
            this.TargetMin = targetMin;
            this.TargetRange = targetRange;

            MapLayer layer = new MapLayer(this);
            layer.SetName("Histogram");
            this.InitializeRootLayers(layer, new MainGraphicsGroup(this), null);
        }

        /// <summary>
        /// Builds a new list on each access, so callers can iterate it while controls are added.
        /// </summary>
        public List<HistogramViewerControl> HistogramViewerControls
        {
            get
            {
                return this.histogramViewerControls.Values.ToList();
            }
        }

        public HistogramViewerControl GetHistogramViewerControl(MapControl mapControl)
        {
            return this.histogramViewerControls[mapControl];
        }

        /// <summary>
        /// StatsMin and StatsMax start at opposite extremes, so the first UpdateStatsMinMax call
        /// replaces both.
        /// </summary>
        public double StatsMin { get; private set; } = double.MaxValue;

        public double StatsMax { get; private set; } = double.MinValue;

        /// <summary>
        /// Stays at 256 until a positive range has been seen.
        /// </summary>
        public double StatsRange { get; private set; } = 256d;

        public override Form Form
        {
            get
            {
                return this.histogramViewerForm.Form;
            }
        }

        public double HistExaggeration
        {
            get
            {
                return this.histExaggeration;
            }

            // Every control rebuilds its histogram with the new exaggeration before its stretched
            // histogram is rebuilt.
            set
            {
                this.histExaggeration = value;
                this.HistogramViewerControls.ForEach(p => p.SetHistogram(ProcessInfo.NoDialog));
                this.HistogramViewerControls.ForEach(p => p.SetStretchedHistogram());
            }
        }

        public double TargetMin { get; }

        public double TargetRange { get; }

        /// <summary>
        /// Registers the map control with the base before recording the pairing and widening the
        /// shared stats.
        /// </summary>
        public void AddMapControl(HistogramViewerControl histogramViewerControl)
        {
            base.AddMapControl(histogramViewerControl.MapControl);
            this.histogramViewerControls.Add(histogramViewerControl.MapControl, histogramViewerControl);
            this.UpdateStatsMinMax(histogramViewerControl.BandStats.min, histogramViewerControl.BandStats.max);
        }

        /// <summary>
        /// Only widens the range. With 0..255 recorded, adding -10..100 gives min -10, max 255 and
        /// range 265. If min equals max, as with 5..5, the range is 0 and StatsRange keeps its
        /// previous value.
        /// </summary>
        public void UpdateStatsMinMax(double min, double max)
        {
            this.StatsMin = Math.Min(this.StatsMin, min);
            this.StatsMax = Math.Max(this.StatsMax, max);

            var statsRange = this.StatsMax - this.StatsMin;
            if (statsRange > 0)
            {
                this.StatsRange = statsRange;
            }
        }

        public override LastExtentCommand LastExtentCommand
        {
            get
            {
                return this.histogramViewerForm.LastExtentCommand;
            }
        }

        public override NextExtentCommand NextExtentCommand
        {
            get
            {
                return this.histogramViewerForm.NextExtentCommand;
            }
        }

        public override ZoomToFullExtentCommand ZoomToFullExtentCommand
        {
            get
            {
                return this.histogramViewerForm.ZoomToFullExtentCommand;
            }
        }

        /// <summary>
        /// The position is computed once per control from the source control's MapInfo, so every
        /// label shows the same value. This requires every MapControl in MapControls to have a
        /// registered histogram control.
        /// </summary>
        public override void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMapMouseMove(mapControl, e);
            this.MapControls.OfType<MapControl>().ForEach(
                p => this.GetHistogramViewerControl(p).SetPosLabel(
                    mapControl.MapInfo.PixelToMap(
                        e.X,
                        e.Y)));
        }

        public override bool IsSingleMapViewer
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Zooms horizontally to the recorded StatsMin..StatsMax span, with a fixed 0..1 vertical
        /// span. It falls back to the first map control when none is given, and does nothing when
        /// no controls are registered or the extent is empty.
        /// </summary>
        public override void ZoomToFullExtent(MapControl mapControl)
        {
            if (this.histogramViewerControls.Count == 0)
            {
                return;
            }

            if (mapControl == null)
            {
                mapControl = this.MapControls.OfType<MapControl>().FirstOrDefault();
            }

            if (mapControl == null)
            {
                return;
            }

            Extent extent = new Extent(this.StatsMin, 0, this.StatsMax, 1);
            if (extent.isEmpty)
            {
                return;
            }

            this.ZoomTo(extent, mapControl);
        }

        /// <summary>
        /// Only gives the control keyboard focus; no other active-control state is changed.
        /// </summary>
        public override void SetActiveControl(MapControl control)
        {
            control.Focus();
        }
    }
}
