/*
 * Builds and shows a diagram window that plots time series as point markers and lines, with
 * optional Savitzky-Golay smoothed copies and extra standalone point sets. Each series becomes a
 * group layer holding its smoothed line, its raw line and a collapsed group of markers. Each extra
 * point set becomes one collapsed group. Every group's extent is merged into one extent, which
 * sets the time axis start and, unless a fixed ratio is given, the cell size ratio. DensifyPoints
 * fills long gaps before smoothing so that no gap exceeds the configured limit.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers.TimeLine;

public static partial class TimeLineDiagramHelpers
{
    /// <summary>
    /// Window size is only applied when positive, so 0 keeps the form's own size. The whole build
    /// runs between BeginTreeUpdate and EndTreeUpdate, and the end call sits in a finally block so
    /// it runs even if a step throws.
    /// </summary>
    public static void ShowDiagram(string title, List<List<TimeAndValue>> timelineList, List<List<TimeAndValue>>? separatePoints, TimeLineSettings timeLineSettings, MapViewerManager main)
    {
        var diagramViewerManager = new DiagramViewerManager(title, main);
        if (timeLineSettings.WindowWidth > 0)
        {
            diagramViewerManager.Form.Width = timeLineSettings.WindowWidth;
        }
        if (timeLineSettings.WindowHeight > 0)
        {
            diagramViewerManager.Form.Height = timeLineSettings.WindowHeight;
        }
        diagramViewerManager.BeginTreeUpdate();
        try
        {
            var ext = Extent.Empty;
            for (int i = 0; i < timelineList.Count; i++)
            {
                // A series with no matching entry in LineSettings falls back to a black line named
                // by its index, for example Timeline 2.
                var setting = new TimeLineSetting() { Name = "Timeline " + i, Color = ColorHelpers.GetHex(new ARGB(System.Drawing.Color.Black)) };
                if (i < timeLineSettings.LineSettings.Count)
                {
                    setting = timeLineSettings.LineSettings[i];
                }
                var groupLayer = new GraphicsGroupLayer(diagramViewerManager, setting.Name);
                diagramViewerManager.AddLayers(new[] { groupLayer });
                var pointGroupLayer = new GraphicsGroupLayer(diagramViewerManager, setting.Name + " Points");
                List<DVector2> points = new List<DVector2>(timelineList[i].Count);
                double min = double.MaxValue;
                foreach (var item in timelineList[i])
                {
                    var it = item;
                    // X comes from the timestamp through CoordinateAxisXTimeLayer.GetPosition and
                    // Y is the raw value. Each marker's label is the time in yyyy-MM-dd HH:mm:ss,
                    // a bar, then the value.
                    var pos = new DVector2(CoordinateAxisXTimeLayer.GetPosition(it.Time), it.Value);
                    pointGroupLayer.SubNodes.Add(new PointLayer(diagramViewerManager, it.Time.ToString("yyyy-MM-dd HH:mm:ss") + " | " + it.Value.ToString(), new DPoint(pos), Symbology.GetDefaultPointSymbology("Point", System.Drawing.Color.Transparent, setting.GetColor(), SimplePointSymbolType.Circle, 9)));
                    points.Add(pos);
                    if (points.Count > 1)
                    {
                        var diffX = points[points.Count - 1].X - points[points.Count - 2].X;
                        if (diffX < min)
                        {
                            min = diffX;
                        }
                    }
                }
                // Each insert goes to position 0, so after all three inserts the group lists the
                // smoothed line first, then the raw line, then the point group.
                groupLayer.SubNodes.Insert(0, pointGroupLayer);
                var polyLine = new PolylineLayer(diagramViewerManager, setting.Name, new(new DLine(points.ToImmutableArray(), null)), Symbology.GetDefaultLineSymbology("Line", setting.GetColor()));
                groupLayer.SubNodes.Insert(0, polyLine);
                if (setting.Smoothing)
                {
                    // With smoothing on, the raw line is unchecked in the map control, which
                    // leaves the smoothed line as the visible curve.
                    diagramViewerManager.MapControl.LayerNodeStates.SetChecked(polyLine, false);
                    List<DVector2> pointsSource = points;
                    if (setting.SmoothingMaxDistance > 0)
                    {
                        // SmoothingMaxDistance is multiplied by 86400 before it is compared with
                        // gaps in X. A value of 0 or less skips densifying, and the raw points are
                        // smoothed as they are.
                        pointsSource = DensifyPoints(points, setting.SmoothingMaxDistance * 86400);
                    }
                    double[]? tmp = new QUARONEX.LibGo.Data.Numerics.SavitzkyGolayFilter(setting.SmoothingSidePoints, setting.SmoothingOrder).Process(pointsSource.Select(p => p.Y).ToArray());
                    var smoothed = new DVector2[tmp.Length];
                    // The loop indexes pointsSource by the filter's output length, so it relies on
                    // Process returning one value per input Y. Each smoothed Y keeps the X of its
                    // source point.
                    for (int n = 0; n < tmp.Length; n++)
                    {
                        smoothed[n] = new DVector2(pointsSource[n].X, tmp[n]);
                    }
                    var addData = new PolylineLayer(diagramViewerManager, setting.Name + " Smoothed", new(new DLine(smoothed.ToImmutableArray(), null)), Symbology.GetDefaultLineSymbology("Line", setting.GetColor(), 2));
                    groupLayer.SubNodes.Insert(0, addData);
                }
                diagramViewerManager.MapControl.SetExpanded(pointGroupLayer, false);
                var groupLayerEnv = groupLayer.GetMapExtent();
                ext.Union(ref groupLayerEnv);
            }

            // Separate point sets get no line and no smoothing. PointSettings may be null, and
            // then every set uses the black default named Points plus its index.
            if (separatePoints != null)
            {
                for (int i = 0; i < separatePoints.Count; i++)
                {
                    var setting = new PointSettings() { Name = "Points " + i, Color = ColorHelpers.GetHex(new ARGB(System.Drawing.Color.Black)) };
                    if (timeLineSettings.PointSettings != null && i < timeLineSettings.PointSettings.Count)
                    {
                        setting = timeLineSettings.PointSettings[i];
                    }
                    var groupLayer = new GraphicsGroupLayer(diagramViewerManager, setting.Name);
                    foreach (var item in separatePoints[i])
                    {
                        var it = item;
                        var pos = new DVector2(CoordinateAxisXTimeLayer.GetPosition(it.Time), it.Value);
                        groupLayer.SubNodes.Add(new PointLayer(diagramViewerManager, it.Time.ToString("yyyy-MM-dd HH:mm:ss") + " | " + it.Value.ToString(), new DPoint(pos), Symbology.GetDefaultPointSymbology("Point", System.Drawing.Color.Transparent, setting.GetColor(), SimplePointSymbolType.Circle, 9)));
                    }

                    diagramViewerManager.AddLayers(new[] { groupLayer });
                    diagramViewerManager.MapControl.SetExpanded(groupLayer, false);
                    var groupLayerEnv = groupLayer.GetMapExtent();
                    ext.Union(ref groupLayerEnv);
                }
            }

            // The axis starts at the date of the smallest X over all series and point sets.
            var xAxisPosition = new CoordinateAxisXTimeLayer(diagramViewerManager.MapControl)
            {
                StartDate = CoordinateAxisXTimeLayer.GetDateTime(ext.Min.X),
                YPositionOfXAxis = timeLineSettings.XAxisPosition
            };
            diagramViewerManager.AddLayers(new[] { xAxisPosition });
            // A positive AxisRatio is used as given. Otherwise the data's aspect is compared with
            // the control's: an extent 1000 wide and 10 high on an 800 by 400 control gives 1000 /
            // 10 / 800 * 400 = 50, which GetNicerNumber then adjusts. An empty extent uses 1.
            if (timeLineSettings.AxisRatio > 0)
            {
                diagramViewerManager.MapControl.CellSizeRatio = timeLineSettings.AxisRatio;
            }
            else
            {
                if (ext.isEmpty)
                {
                    diagramViewerManager.MapControl.CellSizeRatio = 1;
                }
                else
                {
                    var cellSizeRatio = MiscHelpers.GetNicerNumber((ext.Width / ext.Height) / diagramViewerManager.MapControl.MapControlWidth * diagramViewerManager.MapControl.MapControlHeight, 1);
                    diagramViewerManager.MapControl.CellSizeRatio = cellSizeRatio;
                }
            }
            // These calls come after every layer is added, so the reset extent queue and the
            // cleared undo history begin from the finished, fully zoomed diagram.
            diagramViewerManager.ZoomToFullExtent(diagramViewerManager.MapControl);
            diagramViewerManager.ResetExtentQueue();
            diagramViewerManager.UndoRedoManager.ClearUndoRedos();
            GuiHelpers.ShowOnTopOf(diagramViewerManager.Form, diagramViewerManager.ParentManager.Form);
        }
        finally
        {
            diagramViewerManager.EndTreeUpdate();
        }
    }

    /// <summary>
    /// The points with linearly interpolated points added into every gap along X longer than
    /// maxDistance, so that no two neighbours are further apart than that.
    /// </summary>
    private static List<DVector2> DensifyPoints(List<DVector2> points, double maxDistance)
    {
        var result = new List<DVector2>(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            if (i > 0)
            {
                DVector2 from = points[i - 1];
                DVector2 to = points[i];
                // steps is the number of equal pieces the gap is cut into. A gap from 0 to 25 with
                // maxDistance 10 gives ceil(2.5) = 3 and adds points at X 8.33 and 16.67. A gap no
                // longer than maxDistance, or one where X does not increase, gives steps of 1 or
                // less and adds nothing.
                int steps = (int)Math.Ceiling((to.X - from.X) / maxDistance);
                for (int n = 1; n < steps; n++)
                {
                    double amount = (double)n / steps;
                    result.Add(new DVector2(from.X + (to.X - from.X) * amount, from.Y + (to.Y - from.Y) * amount));
                }
            }
            // Each original point is appended after the fill-ins for the gap before it, so the
            // output stays in input order.
            result.Add(points[i]);
        }
        return result;
    }
}
