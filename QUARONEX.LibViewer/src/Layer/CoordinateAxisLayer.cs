/*
 * Draws a coordinate axis overlay, or a grid when ShowGrid is set, on top of a map view. On each
 * foreground draw it picks tick step sizes (measured from label widths for X, from the value range
 * for Y, or taken from the user), finds where the two axes sit, then draws X ticks and labels, Y
 * ticks and labels, the axis names, and finally the two axis lines unless in grid mode. StepSizeX
 * and StepSizeY are written during drawing and read again in later steps and in Prepare. The
 * scaling properties read and change the extent and cell-size ratio of the map control given at
 * construction. XML import reuses an existing axis layer when there is one, while KML import
 * always builds a new one.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class CoordinateAxisLayer : GraphicsElementLayer
    {
        /// <summary>
        /// Where the X tick labels go relative to the X axis; Off hides them but still draws the
        /// ticks.
        /// </summary>
        public enum XAxisLabel { Bottom, Top, Off }

        /// <summary>
        /// Source of the cell-size ratio, the control size and the current extent used by
        /// AxisRatio, XMin, YMin and YMax.
        /// </summary>
        protected readonly MapControl mapControl;

        [PropGrid]
        [Category("Symbology")]
        public bool ShowYAxisLabel { get; set; } = true;

        [PropGrid]
        [Category("Symbology")]
        public bool AutomaticStepSizeX { get; set; } = true;

        [PropGrid]
        [Category("Symbology")]
        public bool AutomaticStepSizeY { get; set; } = true;

        /// <summary>
        /// Divisors applied in turn by GetStepSizeX, so candidate steps run 5·10^(n-1), 10^(n-1),
        /// 5·10^(n-2), and so on, keeping only 1s and 5s as leading digits.
        /// </summary>
        private static readonly double[] stepfactors = new double[] { 2, 5 };

        public CoordinateAxisLayer(MapControl mapControl, Symbology? symbology = null,
            DPoint? fullExtentIncludePoint = null)
            : base(mapControl.Main, ResLibViewerStrings.Coordinate_Axis, fullExtentIncludePoint, false)
        {
            this.mapControl = mapControl;
            this.symbology = symbology;

            // Without a symbology a default dim gray line symbology is used, because drawing and
            // the property-visibility rules read it.
            if (this.symbology == null)
            {
                this.symbology = Symbology.GetDefaultLineSymbology("Black", Color.DimGray);
            }
            // Forced on even for a passed-in symbology, so a new axis layer starts with its labels
            // and label-related properties visible.
            this.symbology.ShowLabel = true;

            UpdateLayerIcon();
        }

        public override void UpdateLayerIcon()
        {
            // Clone gives this layer its own bitmap for AddOverlayIcon and the icon drawer, so the
            // shared resource image is left untouched.
            Bitmap bmp = (Bitmap)ResLibViewerImages.Grid.Clone();
            AddOverlayIcon(bmp);
            NodeIcon = new ImageIconDrawer(bmp, Symbology.GetDefaultIconSize());
        }

        /// <summary>
        /// Starts one decade above the X range and keeps shrinking the step while the next
        /// candidate still spans more than 1.5 times the widest label of the current step. Example:
        /// range 1000, cell size 1, labels 40 px wide: 10^4 gives 5000, 1000, 500, then 100, and
        /// stops because 50 is not above 60. After 100 passes it returns the current candidate.
        /// </summary>
        protected virtual double GetStepSizeX(DrawMapInfo mapInfo, Renderer renderer, double cellsize,
            double min, double max)
        {
            double delta = max - min;
            // Example: range 1000 gives Log10 3, plus 1 is 4, so 10^4. The first candidate, 5000,
            // is then wider than the whole range.
            double tmpstepsize = Math.Pow(10, (int)Math.Ceiling(Math.Log10(delta) + 1));
            float maxwidth;
            int stepindex = 0;
            int step = 0;
            do
            {
                step++;
                tmpstepsize /= stepfactors[stepindex];
                // The label width is measured again for each candidate, since finer steps can
                // produce longer labels such as more decimals.
                maxwidth = GetMaxXLabelWidth(mapInfo, renderer, tmpstepsize, min, max);
                stepindex++;
                if (stepindex >= stepfactors.Length)
                {
                    stepindex = 0;
                }
            } while (step < 100 && tmpstepsize / stepfactors[stepindex] > cellsize * maxwidth * 1.5);

            return tmpstepsize;
        }

        protected virtual double GetStepSizeY(DrawMapInfo mapInfo, Renderer renderer, double cellsize,
            double min, double max)
        {
            // A power of ten below the range; the -0.4 moves the switch point to about 10^2.4.
            // Range 200 gives floor(1.9) = 1, so step 10. Range 300 gives floor(2.08) = 2, so step
            // 100.
            return Math.Pow(10, (int)Math.Floor(Math.Log10(max - min) - 0.4));
        }

        /// <summary>
        /// Walks every tick from GetStart up to, but not including, max, formats each with
        /// GetString and measures it with the layer symbology. It returns 0 when no tick falls
        /// inside the range.
        /// </summary>
        protected float GetMaxLabelWidth(DrawMapInfo mapInfo, Renderer renderer, double stepsize,
            double min, double max)
        {
            float maxwidth = 0;
            for (double pos = GetStart(min, stepsize); pos < max; pos += stepsize)
            {
                float width = renderer.MeasureString(GetString(pos, stepsize), mapInfo,
                    symbology).Width;
                if (width > maxwidth)
                {
                    maxwidth = width;
                }
            }
            return maxwidth;
        }

        protected virtual float GetMaxXLabelWidth(DrawMapInfo mapInfo, Renderer renderer, double stepsize,
            double min, double max)
        {
            return GetMaxLabelWidth(mapInfo, renderer, stepsize, min, max);
        }

        protected virtual float GetMaxYLabelWidth(DrawMapInfo mapInfo, Renderer renderer, double stepsize,
            double min, double max)
        {
            return GetMaxLabelWidth(mapInfo, renderer, stepsize, min, max);
        }

        protected double GetStart(double min, double stepsize)
        {
            // Smallest multiple of stepsize that is not below min. For example min -37 with step
            // 10 gives ceil(-3.7) = -3, so -30.
            return Math.Ceiling(min / stepsize) * stepsize;
        }

        protected virtual double GetStartX(double min, double stepsize)
        {
            return GetStart(min, stepsize);
        }

        protected virtual double GetStartY(double min, double stepsize)
        {
            return GetStart(min, stepsize);
        }

        protected string GetString(double val, double stepsize)
        {
            // Truncated decimal exponent of the step. Only negative values (steps of 0.1 or
            // smaller) trigger rounding, to one decimal more than the step. Step 0.05 gives -1, so
            // 2 decimals, which prints an accumulated 0.15000000000000002 as 0.15.
            int digits = (int)Math.Log10(stepsize);
            val = digits < 0 && digits > -16 ? Math.Round(val, -digits + 1) : val;
            // Also catches negative zero, since -0.0 == 0 is true.
            if (val == 0)
            {
                return "0";
            }
            // "R" gives a string that parses back to the same double.
            return val.ToString("R");
        }

        protected virtual string GetStringX(double val, double stepsize)
        {
            return GetString(val, stepsize);
        }

        protected virtual string GetStringY(double val, double stepsize)
        {
            return GetString(val, stepsize);
        }

        /// <summary>
        /// Runs only while the layer is checked. Exceptions from any step go to OnDrawException,
        /// and the X-label block has its own catch so the Y part still runs when it fails.
        /// </summary>
        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            Renderer renderer)
        {
            try
            {
                if (nodeStates.IsChecked(this))
                {
                    if (AutomaticStepSizeX)
                    {
                        // Recomputed on every draw so the spacing follows zooming. The StepSizeX
                        // setter ignores non-positive or NaN results and keeps the previous value.
                        StepSizeX = GetStepSizeX(mapInfo, renderer, mapInfo.CellSize.X, mapInfo.FullExtent.Min.X,
                            mapInfo.FullExtent.Max.X);
                    }
                    double startx = GetStartX(mapInfo.FullExtent.Min.X, StepSizeX);

                    if (AutomaticStepSizeY)
                    {
                        // AxisRatio is the map control's cell-size ratio; at 1 the Y step copies
                        // the X step so both axes use the same spacing.
                        if (AxisRatio == 1)
                        {
                            StepSizeY = StepSizeX;
                        }
                        else
                        {
                            StepSizeY = GetStepSizeY(mapInfo, renderer, mapInfo.CellSize.Y,
                            mapInfo.FullExtent.Min.Y, mapInfo.FullExtent.Max.Y);
                        }
                    }

                    double starty = GetStartY(mapInfo.FullExtent.Min.Y, StepSizeY);

                    // Tick length in pixels. It is zero in grid mode, which also removes the label
                    // offset from the axis.
                    int ticksize = ShowGrid ? 0 : 5;

                    double tmpyPositionOfXAxis, tmpxPositionOfYAxis;
                    SizeF xaxisLabelSize, yaxisLabelSize;
                    // Passing 0 for the label height makes Prepare measure "0" instead when the X
                    // axis name has no height.
                    Prepare(mapInfo, renderer, startx, starty, 0, ticksize,
                        out tmpyPositionOfXAxis, out tmpxPositionOfYAxis, out xaxisLabelSize, out yaxisLabelSize);

                    if (symbology.ShowLabel)
                    {
                        try
                        {
                            // StepSizeX / CellSize.X is the step in pixels. With 5 pixels or fewer
                            // between ticks, X labels and ticks are skipped.
                            if (StepSizeX / mapInfo.CellSize.X > 5)
                            {
                                for (double pos = startx; pos < mapInfo.FullExtent.Max.X; pos += StepSizeX)
                                {
                                    // A tick lying exactly on the Y axis is skipped unless in grid
                                    // mode.
                                    if (pos != tmpxPositionOfYAxis || ShowGrid)
                                    {
                                        // With labels Off the tick is always drawn. Otherwise it
                                        // is drawn only when the label fits below.
                                        bool xpos = ShowXAxisLabelPosition == XAxisLabel.Off ? true : false;
                                        if (ShowXAxisLabelPosition != XAxisLabel.Off)
                                        {
                                            float x = (float)mapInfo.MapToDPixelX(pos);
                                            // Moves the label anchor below or above the axis by
                                            // the tick length, matching the Bottom or Top
                                            // position.
                                            float y = (float)mapInfo.MapToDPixelY(tmpyPositionOfXAxis) +
                                                (ShowXAxisLabelPosition == XAxisLabel.Bottom ? ticksize : -ticksize);
                                            string label = GetStringX(pos, StepSizeX);
                                            SizeF labelSize = renderer.MeasureString(label,
                                                mapInfo, symbology);
                                            // The label must end left of the space kept for the X
                                            // axis name at the right edge. The test uses half its
                                            // width when centred and its full width in grid mode.
                                            if (x + labelSize.Width / (ShowGrid ? 1 : 2) <
                                                mapInfo.Width - xaxisLabelSize.Width)
                                            {
                                                xpos = true;
                                                // Labels left of or on the Y axis are not drawn
                                                // outside grid mode, but their tick still is.
                                                if (pos > tmpxPositionOfYAxis || ShowGrid)
                                                {
                                                    // In grid mode labels sit on the bottom edge of the
                                                    // view, right-aligned to their grid line.
                                                    renderer.DrawLabel(label, x, ShowGrid ? mapInfo.Height : y, mapInfo,
                                                                symbology, ShowGrid ? ContentAlignment.TopRight :
                                                                ShowXAxisLabelPosition == XAxisLabel.Bottom ?
                                                                ContentAlignment.BottomCenter : ContentAlignment.TopCenter, 1);
                                                }
                                            }
                                        }
                                        if (xpos || ShowGrid)
                                        {
                                            renderer.DrawVerticalTick(new DPoint(pos, tmpyPositionOfXAxis, mapInfo.SpatRef), mapInfo,
                                                symbology, ticksize, 1f);
                                        }
                                    }
                                }

                                // The X axis name goes at the right end of the axis, or in grid
                                // mode at the bottom-right corner.
                                if (ShowXAxisLabelPosition != XAxisLabel.Off && !string.IsNullOrWhiteSpace(XAxisName))
                                {
                                    renderer.DrawLabel(XAxisName,
                                        mapInfo.Width - (ShowGrid ? 0 : xaxisLabelSize.Width / 2),
                                        ShowGrid ? mapInfo.Height : (float)mapInfo.MapToDPixelY(tmpyPositionOfXAxis) +
                                        (ShowXAxisLabelPosition == XAxisLabel.Bottom ? ticksize : -ticksize), mapInfo,
                                        symbology, ShowGrid ? ContentAlignment.TopLeft :
                                        ShowXAxisLabelPosition == XAxisLabel.Bottom ?
                                        ContentAlignment.BottomCenter : ContentAlignment.TopCenter);
                                }
                            }
                        }
                        catch { }

                        // Drawn after, and independently of, the X block, so an X failure does not
                        // hide the Y axis.
                        DrawYTicksAndLabels(mapInfo, renderer, starty, tmpyPositionOfXAxis, tmpxPositionOfYAxis, ticksize,
                            yaxisLabelSize);
                    }

                    // Axis lines are drawn only outside grid mode.
                    if (!ShowGrid)
                    {
                        DrawAxis(mapInfo, renderer, tmpyPositionOfXAxis, tmpxPositionOfYAxis);
                    }
                }
            }
            catch (Exception exception)
            {
                OnDrawException(exception);
            }
        }

        /// <summary>
        /// Measures both axis names and sets the axis positions. In grid mode the axes sit on the
        /// first tick positions. Otherwise they come from the fixed properties or, when automatic,
        /// are moved in from the bottom-left by label size, 5 px and the tick length, converted to
        /// map units. Example: label height 12, tick 5, cell size 2 puts the X axis at Min.Y +
        /// (12+5+5)*2 = Min.Y + 44.
        /// </summary>
        protected void Prepare(DrawMapInfo mapInfo, Renderer renderer, double startx, double starty,
            float xLabelSize, int ticksize,
            out double tmpyPositionOfXAxis, out double tmpxPositionOfYAxis,
            out SizeF xaxisLabelSize, out SizeF yaxisLabelSize)
        {
            xaxisLabelSize = renderer.MeasureString(XAxisName,
                mapInfo, symbology);
            yaxisLabelSize = renderer.MeasureString(YAxisName,
                mapInfo, symbology);

            // When no label height is given and the X axis name measures zero tall, the height of
            // "0" is used as the tick-label height.
            if (xLabelSize == 0 && xaxisLabelSize.Height == 0)
            {
                xLabelSize = renderer.MeasureString("0", mapInfo, symbology).Height;
            }

            if (ShowGrid)
            {
                tmpyPositionOfXAxis = starty;
                tmpxPositionOfYAxis = startx;
                return;
            }

            tmpyPositionOfXAxis = YPositionOfXAxis;
            tmpxPositionOfYAxis = XPositionOfYAxis;

            if (AutomaticPositionOfXAxis)
            {
                tmpyPositionOfXAxis = mapInfo.FullExtent.Min.Y +
                    (Math.Max(xLabelSize, xaxisLabelSize.Height) + 5 + ticksize) * mapInfo.CellSize.Y;
            }
            if (AutomaticPositionOfYAxis)
            {
                // Holds the widest Y tick label, measured with the current stepSizeY, so the Y
                // axis moves far enough right for its labels.
                float labelMaxHeight = GetMaxYLabelWidth(mapInfo, renderer, stepSizeY,
                    mapInfo.FullExtent.Min.Y, mapInfo.FullExtent.Max.Y);
                tmpxPositionOfYAxis = mapInfo.FullExtent.Min.X +
                    (Math.Max(labelMaxHeight, yaxisLabelSize.Width) + 5 + ticksize) * mapInfo.CellSize.X;
            }

            // Converting to pixels and back puts each axis at the map coordinate of its pixel
            // position.
            tmpyPositionOfXAxis = mapInfo.PixelToMapY(mapInfo.MapToPixelY(tmpyPositionOfXAxis));
            tmpxPositionOfYAxis = mapInfo.PixelToMapX(mapInfo.MapToPixelX(tmpxPositionOfYAxis));
        }

        /// <summary>
        /// Draws the X axis across the full extent width and the Y axis across its full height.
        /// </summary>
        protected void DrawAxis(DrawMapInfo mapInfo, Renderer renderer, double tmpyPositionOfXAxis,
            double tmpxPositionOfYAxis)
        {
            if (!ShowGrid)
            {
                renderer.DrawGeometry(
                        new DLine(ImmutableArray.Create(new DVector2(mapInfo.FullExtent.Min.X,
                            tmpyPositionOfXAxis),
                            new DVector2(mapInfo.FullExtent.Max.X,
                                tmpyPositionOfXAxis)), mapInfo.SpatRef),
                            mapInfo, symbology);

                renderer.DrawGeometry(
                    new DLine(ImmutableArray.Create(new DVector2(tmpxPositionOfYAxis, mapInfo.FullExtent.Min.Y),
                        new DVector2(tmpxPositionOfYAxis, mapInfo.FullExtent.Max.Y)), mapInfo.SpatRef),
                    mapInfo, symbology);
            }
        }

        /// <summary>
        /// Same pattern as the X labels: only when a Y step is more than 5 pixels, skipping the
        /// tick on the X axis outside grid mode. Labels sit left of the axis by the tick length, or
        /// at the left edge in grid mode. Any exception is swallowed here.
        /// </summary>
        protected void DrawYTicksAndLabels(DrawMapInfo mapInfo, Renderer renderer, double starty,
            double tmpyPositionOfXAxis, double tmpxPositionOfYAxis, int ticksize, SizeF yaxisLabelSize)
        {
            try
            {
                if (StepSizeY / mapInfo.CellSize.Y > 5)
                {
                    for (double pos = starty; pos < mapInfo.FullExtent.Max.Y; pos += StepSizeY)
                    {
                        if (pos != tmpyPositionOfXAxis || ShowGrid)
                        {
                            bool ypos = !ShowYAxisLabel;
                            if (ShowYAxisLabel)
                            {
                                float x = (float)mapInfo.MapToDPixelX(tmpxPositionOfYAxis) - ticksize;
                                float y = (float)mapInfo.MapToDPixelY(pos);

                                string label = GetStringY(pos, StepSizeY);
                                // Pixel y grows downward, so labels within 1.5 (grid: 2) name
                                // heights of the top are dropped, keeping that band free for the Y
                                // axis name.
                                if (y > yaxisLabelSize.Height * (ShowGrid ? 2 : 1.5))
                                {
                                    ypos = true;
                                    renderer.DrawLabel(label, ShowGrid ? 0 : x, y, mapInfo, symbology,
                                        ShowGrid ? ContentAlignment.TopRight : ContentAlignment.MiddleLeft);
                                }
                            }
                            if (ypos || ShowGrid)
                            {
                                renderer.DrawHorizontalTick(new DPoint(tmpxPositionOfYAxis, pos, mapInfo.SpatRef), mapInfo,
                                    symbology, ticksize, 1f);
                            }
                        }
                    }

                    // The Y axis name is drawn half a line below the top, beside the axis, or at
                    // the top-left corner in grid mode.
                    if (ShowYAxisLabel && !string.IsNullOrWhiteSpace(YAxisName))
                    {
                        renderer.DrawLabel(YAxisName, ShowGrid ? 0 : (float)mapInfo.MapToDPixelX(tmpxPositionOfYAxis) - ticksize,
                            ShowGrid ? 0 : yaxisLabelSize.Height * 0.5f, mapInfo, symbology,
                            ShowGrid ? ContentAlignment.BottomRight : ContentAlignment.MiddleLeft);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Joins this layer's geometry with every other graphics element layer's extent. This layer
        /// itself is left out, since calling its own GetMapExtent would recurse without end.
        /// </summary>
        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            Extent extent = Geometry?.Extent ?? Extent.Empty;
            Main.AllLayers.OfType<GraphicsElementLayer>().
                Where(l => l != this).
                ForEach(l => extent.Include(l.GetMapExtent(nodeStates)));
            // Fixed axis positions are added to the extent so a manually placed axis is not
            // outside it.
            if (!extent.isEmpty)
            {
                if (!AutomaticPositionOfXAxis)
                {
                    extent.Include(new DVector2(extent.Min.X, YPositionOfXAxis));
                }
                if (!AutomaticPositionOfYAxis)
                {
                    extent.Include(new DVector2(XPositionOfYAxis, extent.Min.Y));
                }
            }
            return extent;
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.LineSymbology;

        public override bool IsNodeLabelEditAllowed => false;

        /// <summary>
        /// Hides text, selection and description. Shows label options only while labels are on,
        /// manual step sizes only when not automatic, and axis-position options only outside grid
        /// mode.
        /// </summary>
        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();

            propBag[nameof(Text)].Browsable = false;
            propBag[nameof(Selectable)].Browsable = false;
            propBag[nameof(Description)].Browsable = false;

            propBag[nameof(ShowXAxisLabelPosition)].Browsable = symbology.ShowLabel;
            propBag[nameof(ShowYAxisLabel)].Browsable = symbology.ShowLabel;
            propBag[nameof(AutomaticStepSizeX)].Browsable = symbology.ShowLabel;
            propBag[nameof(AutomaticStepSizeY)].Browsable = symbology.ShowLabel;

            propBag[nameof(StepSizeX)].Browsable = !AutomaticStepSizeX && symbology.ShowLabel;
            propBag[nameof(StepSizeY)].Browsable = !AutomaticStepSizeY && symbology.ShowLabel;

            propBag[nameof(AutomaticPositionOfXAxis)].Browsable = !ShowGrid;
            propBag[nameof(AutomaticPositionOfYAxis)].Browsable = !ShowGrid;
            propBag[nameof(YPositionOfXAxis)].Browsable = !AutomaticPositionOfXAxis && !ShowGrid;
            propBag[nameof(XPositionOfYAxis)].Browsable = !AutomaticPositionOfYAxis && !ShowGrid;
        }

        /// <summary>
        /// Boolean view of ShowXAxisLabelPosition: true maps to Bottom, false to Off, and Top reads
        /// back as false.
        /// </summary>
        [PropGrid, NotExportable]
        [Browsable(false)]
        public bool ShowXAxisLabel
        {
            get => ShowXAxisLabelPosition == XAxisLabel.Bottom;
            set => ShowXAxisLabelPosition = value ? XAxisLabel.Bottom : XAxisLabel.Off;
        }

        [PropGrid]
        [Category("Symbology")]
        public XAxisLabel ShowXAxisLabelPosition { get; set; }

        double stepSizeX;
        [PropGrid]
        [Category("Symbology")]
        public double StepSizeX
        {
            get => stepSizeX;
            // Zero, negative and NaN values are ignored, keeping the previous step.
            set { if (value > 0) stepSizeX = value; }
        }
        double stepSizeY;
        [PropGrid]
        [Category("Symbology")]
        public double StepSizeY
        {
            get => stepSizeY;
            // Same rule as StepSizeX.
            set { if (value > 0) stepSizeY = value; }
        }

        [PropGrid]
        [Category("Symbology")]
        public string? XAxisName { get; set; }

        [PropGrid]
        [Category("Symbology")]
        public string? YAxisName { get; set; }

        [PropGrid]
        [Category("Symbology")]
        public bool ShowGrid { get; set; }

        [PropGrid]
        [Category("Origin")]
        public bool AutomaticPositionOfXAxis { get; set; }

        [PropGrid]
        [Category("Origin")]
        public double YPositionOfXAxis { get; set; }

        [PropGrid]
        [Category("Origin")]
        public bool AutomaticPositionOfYAxis { get; set; }

        [PropGrid]
        [Category("Origin")]
        public double XPositionOfYAxis { get; set; }

        [PropGrid]
        [Category("Scaling")]
        public double AxisRatio
        {
            // Reads and writes the map control's cell-size ratio directly; the layer holds no
            // copy.
            get => mapControl.CellSizeRatio;
            set
            {
                mapControl.CellSizeRatio = value;
            }
        }

        [PropGrid]
        [Category("Scaling")]
        public double XMin
        {
            // Rounded to one decimal more than the cell size's magnitude: cell 0.01 gives 1 + 2 =
            // 3 decimals, and a cell of 1 or larger gives 1.
            get => Math.Round(mapControl.MapInfo.Extent.Min.X,
                1 + Math.Max(0, (int)Math.Log10(mapControl.MapInfo.CellSize.X) * -1));
            set
            {
                // Keeps the Y range and sets a new left edge, with width = height × AxisRatio ×
                // control aspect. Example: Y 0..100, ratio 1, control 800×400 gives xmax = xmin +
                // 200.
                double ratio = (double)mapControl.MapControlWidth / mapControl.MapControlHeight;
                double ymin = YMin;
                double ymax = YMax;
                double xmin = value;
                double xmax = xmin + (ymax - ymin) * AxisRatio * ratio;
                Main.SetMapExtent(new Extent(xmin, ymin, xmax, ymax), null);
            }
        }

        [PropGrid]
        [Category("Scaling")]
        public double YMin
        {
            get => Math.Round(mapControl.MapInfo.Extent.Min.Y,
                1 + Math.Max(0, (int)Math.Log10(mapControl.MapInfo.CellSize.Y) * -1));
            set
            {
                double ratio = (double)mapControl.MapControlWidth / mapControl.MapControlHeight;
                double ymin = value;
                double ymax = YMax;
                // A minimum above the current maximum keeps the current view height by moving the
                // maximum up.
                if (ymin > ymax)
                {
                    ymax = ymin + mapControl.MapInfo.Extent.Height;
                }
                double xmin = XMin;
                double xmax = xmin + (ymax - ymin) * AxisRatio * ratio;
                Main.SetMapExtent(new Extent(xmin, ymin, xmax, ymax), null);
            }
        }

        [PropGrid]
        [Category("Scaling")]
        public double YMax
        {
            get => Math.Round(mapControl.MapInfo.Extent.Max.Y,
                1 + Math.Max(0, (int)Math.Log10(mapControl.MapInfo.CellSize.Y) * -1));
            set
            {
                double ratio = (double)mapControl.MapControlWidth / mapControl.MapControlHeight;
                double ymin = YMin;
                double ymax = value;
                // A maximum below the current minimum keeps the current view height by moving the
                // minimum down.
                if (ymin > ymax)
                {
                    ymin = ymax - mapControl.MapInfo.Extent.Height;
                }
                double xmin = XMin;
                double xmax = xmin + (ymax - ymin) * AxisRatio * ratio;
                Main.SetMapExtent(new Extent(xmin, ymin, xmax, ymax), null);
            }
        }

        public override bool AllowKmlExport => false;

        protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

        public override bool AllowGpkgShapeExport => false;

        /// <summary>
        /// Applies the XML properties to the first existing axis layer, or to a new one on the
        /// active or first map control. It returns the layer only when it was newly created, and
        /// null otherwise.
        /// </summary>
        public static BaseLayer? ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode? xmlNode,
            ImportErrorLogger errorLogger)
        {
            bool newlayer = false;
            CoordinateAxisLayer? cal = importSettings.Main.GetFirstLayer<CoordinateAxisLayer>();
            if (cal == null)
            {
                cal = new CoordinateAxisLayer(importSettings.Main.GetActiveOrFirstMapControl());
                newlayer = true;
            }
            cal.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return newlayer ? cal : null;
        }

        public static BaseGraphicsLayer? ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node,
            ImportErrorLogger errorLogger)
        {
            // A node without readable symbology falls back to a new default Symbology.
            if (!kmlImport.TryGetSymbology(node, out var symbology, errorLogger))
            {
                symbology = new Symbology();
            }

            CoordinateAxisLayer cal = new(kmlImport.MapViewerManager.GetActiveOrFirstMapControl(),
                symbology, null);
            cal.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

            string? description = null;
            // The description is optional; it is set only when the node has one.
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description,
                errorLogger))
            {
                cal.Description = description;
            }

            return cal;
        }
    }
}
