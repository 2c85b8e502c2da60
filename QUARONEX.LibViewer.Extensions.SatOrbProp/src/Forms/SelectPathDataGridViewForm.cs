/*
 * Lets the user choose time-contiguous runs of a target layer's paths, optionally clipped to a
 * polygon, and export them as one schedule-request XML per satellite. The constructor cuts each
 * path into runs and gives them to a selection helper tied to the grid. Clicks or dragged extents
 * on the map select matching runs. Each selection change redraws a highlight element that the form
 * adds to the map. OK groups the selected runs by satellite and asks for header properties and a
 * save path for each satellite. Closing the form removes the highlight, deactivates the map tool
 * and detaches from the helper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Forms
{
    public partial class SelectPathDataGridViewForm : Form
    {
        /// <summary>
        /// Highlight shape for the selected runs; it is added to main.GraphicElements in the
        /// constructor and removed in OnFormClosed.
        /// </summary>
        private readonly ShapeElement selectPathsElement;
        private readonly ExtentTool selectTool;
        private readonly MapViewerManager main;
        private readonly SopTargetLayer sopTargetLayer;
        private readonly DataGridViewSelectionHelper<WrappedSopPath> selectionHelper;
        /// <summary>
        /// Passed to the helper in SetItems; the SelectionChanged handler and button_OK_Click read
        /// its contents.
        /// </summary>
        private Selection<WrappedSopPath> selection ;
        private readonly SortedBindingList<WrappedSopPath> wrappedPaths;


        /// <summary>
        /// A null clippingPolygon keeps every point of every path.
        /// </summary>
        public SelectPathDataGridViewForm(SopTargetLayer sopTargetLayer, DMultiPolygon clippingPolygon)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            
            main = sopTargetLayer.Main;

            this.sopTargetLayer = sopTargetLayer;

            selectTool = new ExtentTool(main, toolStripButton_Select, null);
            selectTool.PointClicked += SelectTool_PointClicked;
            selectTool.ExtentChanged += SelectTool_OnExtentChanged;

            wrappedPaths = new SortedBindingList<WrappedSopPath>();

            foreach (SopLayerPath gl in sopTargetLayer.GetPaths().Values.SelectMany(p => p))
            {
                // Dropping points outside the polygon leaves time gaps, which the loop below
                // treats as breaks between runs.
                List<SopLayerPoint> points = gl.Points.Where(p => clippingPolygon is null || clippingPolygon.IsInsideSimple(p.MapPosition.Vec2)).ToList();
                
                if (points.Count > 1)
                {
                    List<SopLayerPoint> current = [points[0]];
                    for (int i = 1; i < points.Count; i++)
                    {
                        // Neighbouring points stay in the same run while their time difference is
                        // under 1.1 time steps. With a 60 s step, a 60 s difference gives 1.0 and
                        // the run continues. A 120 s difference gives 2.0 and starts a new run.
                        if (((points[i].RoundedTime - points[i - 1].RoundedTime).TotalSeconds / sopTargetLayer.TimeStepSeconds ) < 1.1)
                        {
                            current.Add(points[i]);
                        }
                        else
                        {
                            // A run with only one point is discarded, both here and after the
                            // loop.
                            if (current.Count > 1)
                            {
                                wrappedPaths.Add(new WrappedSopPath(current.ToArray()));
                            }

                            current = [points[i]];
                        }
                    }

                    // Flushes the last run, which no later gap would close.
                    if (current.Count > 1)
                    {
                        wrappedPaths.Add(new WrappedSopPath(current.ToArray()));
                    }
                }
            }

            selectionHelper = new DataGridViewSelectionHelper<WrappedSopPath>(dataGridView1);
            selectionHelper.SelectionChanged += selectionHelper_SelectionChanged;
            // The selection must exist before SetItems receives it.
            selection = [];
            selectionHelper.SetItems(wrappedPaths, selection);

            // Starts the grid with no row highlighted.
            dataGridView1.ClearSelection();

            selectPathsElement = new ShapeElement("selectPathsElement", null, main.ViewingSettings.HighlightSymbology);
            main.GraphicElements.Add(selectPathsElement);
        }

        private void SelectTool_OnExtentChanged(object sender, Extent extent)
        {
            IEnumerable<WrappedSopPath> newSel = wrappedPaths.Where(p => p.GetGeometry().HitTest(extent));
            // Ctrl sets add. removeIfSelected is Ctrl XOR Shift, so Ctrl alone or Shift alone sets
            // it and Ctrl+Shift clears it. Without modifiers both flags are false.
            bool add = CurrentKeyState.IsControlPressed();
            bool removeifSelected = add ^ CurrentKeyState.IsShiftPressed();
            AdjustSelection(add, removeifSelected, newSel, true);
        }

        private void SelectTool_PointClicked(object sender, MapControl mapControl, DVector2 position)
        {
            // The hit tolerance is SnapDistPixel screen pixels in map units. With a cell size of 2
            // and a snap distance of 5 px, paths within 10 units of the click match.
            IEnumerable<WrappedSopPath> newSel = wrappedPaths.Where(p => p.GetGeometry().HitTest(position, mapControl.MapInfo.MinCellSize * main.FeatureEditingSettings.SnapDistPixel));
            bool add = CurrentKeyState.IsControlPressed();
            bool removeifSelected = add ^ CurrentKeyState.IsShiftPressed();
            AdjustSelection(add, removeifSelected, newSel, true);
        }

        private void AdjustSelection(bool add, bool removeIfSelected, IEnumerable<WrappedSopPath> newSel, bool scrollToFirstSelected = false)
        {
            selectionHelper.SetSelectedRows(add, removeIfSelected, newSel, scrollToFirstSelected);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            main.GraphicElements.Remove(selectPathsElement);

            // The selection layers are refreshed only if something is still selected; graphics are
            // always refreshed because the highlight was just removed.
            main.RefreshMaps(MapRefresh.Graphics | (selection?.Count > 0 ? MapRefresh.Selection : MapRefresh.Nothing));      // Force redraw of selection layers
            selectTool.Deactivate();

            selectionHelper.SelectionChanged -= selectionHelper_SelectionChanged;
            selectionHelper.Dispose();
        }

        private void button_OK_Click(object sender, System.EventArgs e)
        {
            // With nothing selected, a message is shown and the form stays open.
            if (selection.Count > 0)
            {
                Dictionary<string, string> dlrSats = new()
                {
                    { "SPACEEYE-T1", "ST1" },
                };

                Dictionary<string, List<WrappedSopPath>> satToPath = selection.GroupBy(p => p.Satellite).ToDictionary(p => p.Key, p => p.ToList());

                System.DateTime sept1Start;
                System.DateTime sept1End;

                // In DaysAhead mode, the window starts at midnight of today's local date, labelled
                // as UTC, and spans NumberOfDaysAhead + 1 days. For example, 2 days ahead gives a
                // 3-day window.
                if (sopTargetLayer.TimeRange == SopTargetLayer.SopTimeRange.DaysAhead)
                {
                    sept1Start = new(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 0, 0, 0, System.DateTimeKind.Utc);
                    sept1End = sept1Start.AddDays(sopTargetLayer.NumberOfDaysAhead + 1);
                }
                else
                {
                    sept1Start = sopTargetLayer.StartDateUtc;
                    sept1End = sopTargetLayer.EndDateUtc;
                }

                foreach (KeyValuePair<string, List<WrappedSopPath>> kv in satToPath)
                {
                    // Taken across all satellite groups in satToPath, as the earliest start of any
                    // group's first run. It feeds RequestReference as year followed by ISO week
                    // number without padding, so week 7 appends "7".
                    System.DateTime earliestContact = satToPath.Values.OrderBy(p => p.First().StartTime).First().First().StartTime;
                    string satName = kv.Key;
                    if (dlrSats.TryGetValue(satName, out string? dlrName))
                    {
                        satName = dlrName;
                    }

                    DLRHeader headerinfo = new()
                    {
                        Originator = "QUARONEX",
                        Recipient = "NSG",
                        ScheduleValidFrom = sept1Start,
                        ScheduleValidTo = sept1End,
                        RequestReference = satName + "_" + earliestContact.Year.ToString() + System.Globalization.ISOWeek.GetWeekOfYear(earliestContact).ToString(),
                        SatelliteName = satName,
                        GenerationTime = System.DateTime.UtcNow
                    };

                    // Cancelling the header dialog abandons the whole export. Files already saved
                    // for earlier satellites remain, and the form stays open.
                    if (!GuiHelpers.GetProperties("Header", false, false, headerinfo))
                    {
                        return;
                    }

                    // Requests are sorted by start time. RequestId is the whole number of seconds
                    // from 2000-01-01 to the run's start, cast to int.
                    List<DLRScheduleRequest> requests = kv.Value.OrderBy(p => p.StartTime).Select(p => new DLRScheduleRequest()
                    {
                        Action = "ADD",
                        StartTime = p.StartTime,
                        EndTime = p.EndTime,
                        RequestId = (int)(p.StartTime - new System.DateTime(2000, 1, 1)).TotalSeconds,
                        Bands = "S,X",
                        Uplink = "YES"
                    }).ToList();

                    DLRScheduleRequests satRequests = new()
                    {
                        Header = headerinfo,
                        Body = new DLRBody()
                        {
                            ScheduleRequests = requests
                        }
                    };

                    // The suggested file name is the satellite name, "_RQST_" and the header's
                    // generation time. Cancelling this dialog only skips this satellite.
                    string? fi = GuiHelpers.BrowseSaveFile("XML (*.xml)|*.xml", "xml", null, "AOSLOSXMLs", satName + "_RQST_" + headerinfo.GenerationTime.ToString("yyyyMMdd'T'HHmmss"));

                    if (fi is not null)
                    {
                        DLRScheduleRequestsSerializer.Serialize(satRequests, fi);
                    }
                }

                // Reached after every satellite has been offered a save, including any that were
                // skipped.
                Close();
            }
            else
            {
                MessageBoxEx.Show(ResLibGoStrings.No_object_selected_, Text);
            }
        }

        private void selectionHelper_SelectionChanged(object sender, System.EventArgs e)
        {
            if (selection.Count > 0)
            {
                // All selected runs are drawn as one geometry collection.
                selectPathsElement.geometry = DGeometryCollection.Create([.. selection.Select(p => p.GetGeometry())]);
            }
            else
            {
                selectPathsElement.geometry = null;
            }
            main.RefreshMaps(MapRefresh.Graphics);
        }

        private void button_cancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The selection is cleared through the helper rather than the grid itself.
        /// </summary>
        private void toolStripButtonClearSelection_Click(object sender, System.EventArgs e)
        {
            selectionHelper.ClearSelectedRows();
        }
        
    }
}
