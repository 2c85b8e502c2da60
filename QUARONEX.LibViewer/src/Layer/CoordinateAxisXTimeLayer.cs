/*
 * Draws a coordinate axis whose x values are times: a map x coordinate is the number of seconds
 * since the UTC instant ZeroTime, and static helpers convert between that number and DateTime or
 * TimeSpan. On each foreground draw, a calendar step is chosen, either from on-screen spacing or
 * from StepSizeTime. The first label is floored to a step boundary, and the code then walks
 * forward one step at a time, placing rotated date labels and vertical ticks before drawing y
 * ticks and axis lines. GetStepSize turns a step value into a calendar increment plus a date
 * format, and AddStep applies that increment both when measuring spacing and when stepping.
 * Property visibility swaps the numeric x settings for time-based ones, and XML or KML import
 * fills an existing layer or builds a new one.
 */
using System;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class CoordinateAxisXTimeLayer : CoordinateAxisLayer
    {
        public CoordinateAxisXTimeLayer(MapControl mapControl, Symbology symbology = null, DPoint fullExtentIncludePoint = null) :
            base(mapControl, symbology, fullExtentIncludePoint)
        {
        }

        /// <summary>
        /// Picks the finest step whose on-screen spacing still exceeds labelSize. The loop walks
        /// the enum from coarse to fine until one step fits within labelSize pixels or the enum
        /// runs out, then backs off
        /// by one, so it relies on the enum values being consecutive and ordered from coarsest to
        /// finest. If HundredYears is already too narrow, ThousandYears is returned without being
        /// tested itself.
        /// </summary>
        private static TimeAxisStepSize GetTimeStepSize(DrawMapInfo mapInfo, float labelSize)
        {
            // The loop increments before its first test, so the first step measured is the one
            // after ThousandYears. Example with steps ordered as in GetStepSize: at 3600 map units
            // per pixel and labelSize 12, Day spans 86400/3600 = 24 px (> 12, keep going),
            // ThreeHours spans 10800/3600 = 3 px (stop), and stepping back yields Day.
            TimeAxisStepSize result = TimeAxisStepSize.ThousandYears;

            TimeStep timeStepTmp;
            do
            {
                result = result + 1;
                // Spacing is always measured from ZeroTime, so Month means January 2000 (31 days)
                // and Year means 2000 (366 days). A value past the last defined member falls into
                // GetStepSize's one-second branch, and the IsDefined test then ends the loop.
                GetStepSize(result, out timeStepTmp);
            } while (Enum.IsDefined(typeof(TimeAxisStepSize), result) &&
                (GetPosition(AddStep(ZeroTime, timeStepTmp)) - GetPosition(ZeroTime)) /
                mapInfo.CellSize.X > labelSize);

            result = result - 1;
            return result;
        }


        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (nodeStates.IsChecked(this))
                {
                    // Extent x values are seconds, and 1.0e7 converts them to 100-ns ticks,
                    // truncating any fraction of a tick.
                    DateTime minDate = ZeroTime + new TimeSpan((long)(mapInfo.FullExtent.Min.X * 1.0e7));
                    DateTime maxDate = ZeroTime + new TimeSpan((long)(mapInfo.FullExtent.Max.X * 1.0e7));

                    if (AutomaticStepSizeX)
                    {
                        // The label size passed is the height of "0", not a width, because labels
                        // are drawn rotated by 90 or 270 degrees, so text height is what runs
                        // along the x axis.
                        StepSizeTime = GetTimeStepSize(mapInfo, renderer.MeasureString("0", mapInfo, symbology).Height);
                    }

                    GetStepSize(StepSizeTime, out var timeStep);

                    // GetLabelStart floors to a step boundary, which can fall left of the visible
                    // range. For example, a minimum of 2003-05-17 with TenYears floors to
                    // 2000-01-01, so one step is added to reach 2010-01-01.
                    var currentDate = GetLabelStart(minDate, StepSizeTime);

                    if (GetPosition(currentDate) < mapInfo.FullExtent.Min.X)
                    {
                        currentDate = AddStep(currentDate, timeStep);
                    }

                    // Each label at a given step uses the same format string, so the first label's
                    // size stands for all of them when Prepare lays out the axes.
                    var labelSize = renderer.MeasureString(currentDate.ToString(timeStep.LabelFormat), mapInfo, symbology);

                    // currentDate2 advances through the loop, while currentDate stays fixed for
                    // the spacing test below.
                    var currentDate2 = currentDate;

                    if (AutomaticStepSizeY)
                    {
                        StepSizeY = GetStepSizeY(mapInfo, renderer, mapInfo.CellSize.Y, mapInfo.FullExtent.Min.Y, mapInfo.FullExtent.Max.Y);
                    }

                    double currentY = GetStartY(mapInfo.FullExtent.Min.Y, StepSizeY);

                    // With a grid shown, ticks have zero length and labels sit on the grid lines
                    // without an offset.
                    int tickLength = ShowGrid ? 0 : 5;

                    Prepare(
                        mapInfo, renderer, GetPosition(currentDate), currentY, labelSize.Width,
                        tickLength,
                        out var xAxisPosition, out var yAxisPosition, out var xAxisLabelSize, out var yAxisLabelSize);

                    if (symbology.ShowLabel)
                    {
                        var align = ShowGrid ? ContentAlignment.TopLeft : ContentAlignment.MiddleRight;
                        try
                        {
                            // The x value where the y axis crosses comes either from StartDate or,
                            // in automatic mode, from the position Prepare computed.
                            var yAxisTime = StartDate;

                            if (AutomaticPositionOfYAxis)
                            {
                                yAxisTime = GetDateTime(yAxisPosition);
                            }

                            // This tests the step actually in use, which may have been set by
                            // hand. If its pixel spacing does not exceed the label height, no x
                            // labels or ticks are drawn at all.
                            if ((GetPosition(AddStep(currentDate, timeStep)) - GetPosition(currentDate)) /
                                mapInfo.CellSize.X > labelSize.Height)
                            {
                                int maxLoop = 0;

                                // At most 1000 labels are drawn per call, and the walk stops at
                                // the end of the full extent.
                                while (maxLoop++ < 1000 && currentDate2 < maxDate)
                                {
                                    // Without a grid, the date exactly at the y-axis crossing gets
                                    // neither a label nor a tick.
                                    if (currentDate2 != yAxisTime || ShowGrid)
                                    {
                                        var x = GetPosition(currentDate2);
                                        if (ShowXAxisLabelPosition != XAxisLabel.Off)
                                        {
                                            var xp = (float)mapInfo.MapToDPixelX(x);
                                            // An enum value of 0 offsets the label by +tickLength
                                            // and rotates it 90 degrees; any other value that is
                                            // not Off offsets by -tickLength and rotates 270
                                            // degrees.
                                            var yp = (float)mapInfo.MapToDPixelY(xAxisPosition) +
                                                     (ShowXAxisLabelPosition == 0 ? tickLength : -tickLength);

                                            // Without a grid, labels are drawn only to the right
                                            // of the y axis, but the tick below is still drawn.
                                            if (x > yAxisPosition || ShowGrid)
                                            {
                                                renderer.DrawLabel(currentDate2.ToString(timeStep.LabelFormat), xp, yp,
                                                    mapInfo, symbology,
                                                    ShowXAxisLabelPosition == 0 ? 90.0f : 270.0f, align);
                                            }
                                        }

                                        renderer.DrawVerticalTick(new DPoint(x, xAxisPosition, mapInfo.SpatRef),
                                                 mapInfo, symbology, tickLength);
                                    }

                                    currentDate2 = AddStep(currentDate2, timeStep);
                                }
                            }
                        }
                        catch
                        {
                        }

                        // The y ticks are drawn even when the x-label loop above threw, because
                        // that exception is caught locally. They are drawn only while labels are
                        // shown.
                        DrawYTicksAndLabels(mapInfo, renderer, currentY, xAxisPosition, yAxisPosition, tickLength,
                            yAxisLabelSize);
                    }

                    if (!ShowGrid)
                    {
                        DrawAxis(mapInfo, renderer, xAxisPosition, yAxisPosition);
                    }
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        /// <summary>
        /// Components are added from years down to seconds. AddMonths clamps the day to the month's
        /// end, so 2000-01-31 plus one month gives 2000-02-29. Monthly walks that start at a
        /// GetLabelStart boundary stay on day 1.
        /// </summary>
        private static DateTime AddStep(DateTime xTime, TimeStep timeStep)
        {
            xTime = xTime.AddYears(timeStep.Years);
            xTime = xTime.AddMonths(timeStep.Months);
            xTime = xTime.AddDays(timeStep.Days);
            xTime = xTime.AddHours(timeStep.Hours);
            xTime = xTime.AddMinutes(timeStep.Minutes);
            xTime = xTime.AddSeconds(timeStep.Seconds);

            return xTime;
        }

        /// <summary>
        /// Floors start to the enclosing step boundary using integer division; for example, year
        /// 1987 with TenYears gives 1980, and hour 14 with ThreeHours gives 12. The result is
        /// always marked UTC, whatever start's Kind is.
        /// </summary>
        public static DateTime GetLabelStart(DateTime start, TimeAxisStepSize stepSize)
        {
            if (stepSize == TimeAxisStepSize.ThousandYears)
                return new DateTime(start.Year / 1000 * 1000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.HundredYears)
                return new DateTime(start.Year / 100 * 100, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.TenYears)
                return new DateTime(start.Year / 10 * 10, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.Year)
                return new DateTime(start.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.Month)
                return new DateTime(start.Year, start.Month, 1, 0, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.Day)
                return new DateTime(start.Year, start.Month, start.Day, 0, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.ThreeHours)
            {
                var hour = start.Hour / 3 * 3;
                return new DateTime(start.Year, start.Month, start.Day, hour, 0, 0, DateTimeKind.Utc);
            }

            if (stepSize == TimeAxisStepSize.Hour)
                return new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.TenMinutes)
            {
                var minute = start.Minute / 10 * 10;
                return new DateTime(start.Year, start.Month, start.Day, start.Hour, minute, 0, DateTimeKind.Utc);
            }

            if (stepSize == TimeAxisStepSize.Minute)
                return new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0, DateTimeKind.Utc);

            if (stepSize == TimeAxisStepSize.TenSeconds)
            {
                var second = start.Second / 10 * 10;
                return new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, second, DateTimeKind.Utc);
            }

            // Any other step truncates to whole seconds, which drops milliseconds.
            return new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second, DateTimeKind.Utc);
        }

        /// <summary>
        /// A calendar increment in which GetStepSize sets exactly one component and leaves the rest
        /// at zero. LabelFormat is the DateTime format used for labels at that step.
        /// </summary>
        private class TimeStep
        {
            public int Years { get; set; }
            public int Months { get; set; }
            public int Days { get; set; }
            public int Hours { get; set; }
            public int Minutes { get; set; }
            public int Seconds { get; set; }
            public string LabelFormat { get; set; }
        }

        /// <summary>
        /// Coarser steps use formats that show fewer fields. Any value not matched above, including
        /// one past the enum's end, yields a one-second step.
        /// </summary>
        private static void GetStepSize(TimeAxisStepSize stepSize, out TimeStep timeStep)
        {
            timeStep = new TimeStep();

            if (stepSize == TimeAxisStepSize.ThousandYears)
            {
                timeStep.LabelFormat = "yyyy";
                timeStep.Years = 1000;
            }
            else if (stepSize == TimeAxisStepSize.HundredYears)
            {
                timeStep.LabelFormat = "yyyy";
                timeStep.Years = 100;
            }
            else if (stepSize == TimeAxisStepSize.TenYears)
            {
                timeStep.LabelFormat = "yyyy";
                timeStep.Years = 10;
            }
            else if (stepSize == TimeAxisStepSize.Year)
            {
                timeStep.LabelFormat = "yyyy-MM-dd";
                timeStep.Years = 1;
            }
            else if (stepSize == TimeAxisStepSize.Month)
            {
                timeStep.LabelFormat = "yyyy-MM-dd";
                timeStep.Months = 1;
            }
            else if (stepSize == TimeAxisStepSize.Day)
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm";
                timeStep.Days = 1;
            }
            else if (stepSize == TimeAxisStepSize.ThreeHours)
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm";
                timeStep.Hours = 3;
            }
            else if (stepSize == TimeAxisStepSize.Hour)
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm";
                timeStep.Hours = 1;
            }
            else if (stepSize == TimeAxisStepSize.TenMinutes)
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm:ss";
                timeStep.Minutes = 10;
            }
            else if (stepSize == TimeAxisStepSize.Minute)
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm:ss";
                timeStep.Minutes = 1;
            }
            else if (stepSize == TimeAxisStepSize.TenSeconds)
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm:ss";
                timeStep.Seconds = 10;
            }
            else
            {
                timeStep.LabelFormat = "yyyy-MM-dd HH:mm:ss";
                timeStep.Seconds = 1;
            }
        }

        /// <summary>
        /// Example: 2000-01-02 00:00 maps to 86400, and dates before ZeroTime give negative
        /// positions. DateTime subtraction ignores Kind.
        /// </summary>
        public static double GetPosition(DateTime dateTime)
        {
            var timeSpan = (dateTime - ZeroTime);
            return timeSpan.TotalSeconds;
        }

        public static DateTime GetDateTime(double pos)
        {
            var ts = GetTimeSpan(pos);
            return ZeroTime + ts;
        }

        /// <summary>
        /// Inverse of GetLength: seconds become ticks at 1.0e7 per second, truncated toward zero to
        /// whole ticks.
        /// </summary>
        public static TimeSpan GetTimeSpan(double len)
        {
            return new TimeSpan((long)(len * 1.0e7));
        }
        public static double GetLength(TimeSpan timeSpan)
        {
            return timeSpan.Ticks / 1.0e7;
        }

        /// <summary>
        /// Map x = 0 corresponds to this instant, and every position conversion in this class is
        /// relative to it.
        /// </summary>
        public static DateTime ZeroTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Used as set only when AutomaticStepSizeX is off; otherwise each draw overwrites it with
        /// the computed step.
        /// </summary>
        [PropGridAttribute, System.ComponentModel.Category("Symbology")]

        public TimeAxisStepSize StepSizeTime
        { get; set; }


        /// <summary>
        /// A DateTime view of XPositionOfYAxis, which is hidden in the property grid and edited
        /// through this property instead.
        /// </summary>
        [PropGridAttribute, System.ComponentModel.Category("Origin")]
        public DateTime StartDate
        {
            get => GetDateTime(XPositionOfYAxis);
            set => XPositionOfYAxis = GetPosition(value);
        }


        public override QUARONEX.LibGo.Vector.Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            var extent = base.GetMapExtent(nodeStates);

            // Height is read before Min.Y changes, so Y from 0 to 90 becomes -30 to 90, reaching a
            // third of the height below the data.
            if (!extent.isEmpty)
            {
                if (AutomaticPositionOfXAxis)
                {
                    extent.Min.Y -= extent.Height / 3.0;
                }
            }

            return extent;
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();

            // The numeric x-axis settings are hidden because StepSizeTime and StartDate replace
            // them.
            propBag[nameof(Text)].Browsable = false;

            propBag[nameof(XAxisName)].Browsable = false;

            propBag[nameof(StepSizeX)].Browsable = false;
            propBag[nameof(XPositionOfYAxis)].Browsable = false;

            // The manual step is offered only when the step is not automatic and labels are shown.
            // StartDate is offered only for a manual y-axis position without a grid.
            propBag[nameof(StepSizeTime)].Browsable = !AutomaticStepSizeX && symbology.ShowLabel;
            propBag[nameof(StartDate)].Browsable = !AutomaticPositionOfYAxis && ShowGrid == false;
        }

        protected override PropBag createPropBag()
        {
            var group = base.createPropBag();

             // Each time property is placed right after the automatic toggle that governs whether
             // it is used.
             group.MovePropertyAfter(nameof(StepSizeTime), nameof(AutomaticStepSizeX));

            group.MovePropertyAfter(nameof(StartDate), nameof(AutomaticPositionOfYAxis));
            return group;
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, System.Xml.XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            bool newCreated = false;
            // An existing layer of this type is reused. Properties are imported into it, but null
            // is returned, so only a newly created layer is handed back.
            var layer = importSettings.Main.GetFirstLayer<CoordinateAxisXTimeLayer>(null);
            if (layer == null)
            {
                layer = new CoordinateAxisXTimeLayer(importSettings.Main.GetActiveOrFirstMapControl());
                newCreated = true;
            }
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            if (!newCreated)
                return null;
            return layer;
        }

        // ReSharper disable once UnusedMember.Global
        public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            // Falls back to a default Symbology when the node carries none it can read.
            if (!kmlImport.TryGetSymbology(node, out var symbology, errorLogger))
            {
                symbology = new Symbology();
            }

            var layer = new CoordinateAxisXTimeLayer(kmlImport.MapViewerManager.GetActiveOrFirstMapControl(), symbology);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            // Description is changed only when the optional "description" value is present.
            string note = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref note, errorLogger))
            {
                layer.Description = note;
            }

            return layer;
        }
    }
}
