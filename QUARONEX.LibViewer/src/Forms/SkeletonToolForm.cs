/*
 * Collects skeleton options in a WinForms dialog, checks and converts them, then walks the polygon
 * features of the chosen layers and writes the generator results into tables of one output file.
 * The run handler first calls verifyInput, which fills a SkeletonParameter and the minWidth and
 * startWidthCheckFactor fields. It then creates the tables, opens edit sessions on them and passes
 * each single polygon to SkeletonGenerator. For each part it stores skeleton and ridgeline lines,
 * split polygons and width-check markers, as the check boxes and marker mode choose. Afterwards it
 * wraps the tables in feature layers under one group layer and lists the source IDs that failed;
 * on cancel it releases the tables and deletes the file.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Numerics.SkeletonTool;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog that reads skeleton parameters, runs the generator per single polygon and stores
    /// skeleton, ridgeline, split and width-check results as tables in one GeoPackage.
    /// </summary>
    public class SkeletonToolForm : Form
    {
        /// <summary>
        /// Viewer manager that supplies the spatial reference of every created table, the layer
        /// tree offered for input, and the group that receives the result layers.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Layers picked in the input dialog. This stays null until the first confirmed choice, and
        /// the run refuses to start while it is null. An empty list is not rejected; the run then
        /// only creates empty tables and adds them as layers.
        /// </summary>
        private List<FeatureLayer> featLayers;
        /// <summary>
        /// The notch defaults are degrees in 180..360, and notch 2 must not exceed notch 4.
        /// </summary>
        private const double defaultNotch2factor = 215;
        private const double defaultNotch4factor = 260;
        /// <summary>
        /// Entered in degrees; verifyInput turns it into its sine before the generator sees it.
        /// </summary>
        private const double defaultParallelFactor = 0.06;
        /// <summary>
        /// Default start factor of the width check; the constructor shows it as "2.0".
        /// </summary>
        private const double defaultWidthCheckFactor = 2;
        private const double defaultWidthLimitGeographic = 25;
        private const double defaultWidthLimit = 0.0003;
        /// <summary>
        /// Point count above which a single polygon needs confirmation while input splitting is
        /// off.
        /// </summary>
        private const int defaultLimitNodes = 3000;
        /// <summary>
        /// minWidth and startWidthCheckFactor are set by verifyInput and read after it succeeds.
        /// </summary>
        private double minWidth;
        private double startWidthCheckFactor;

        /// <summary>
        /// Fills the controls with defaults. Each value is written with ToString under the current
        /// culture, the same culture double.TryParse uses in verifyInput, so an untouched default
        /// parses back to the same number.
        /// </summary>
        public SkeletonToolForm(MapViewerManager main)
        {
            // Must run first, because every control field is null until it creates the controls.
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            // The items are added here, not in the designer. The DropDownList style set in
            // InitializeComponent prevents typed text, so the selection stays one of these three
            // entries.
            this.comboBoxMarkerMode.Items.Add("Circle at Minimum");
            this.comboBoxMarkerMode.Items.Add("Circle at Every Node");
            this.comboBoxMarkerMode.Items.Add("Polygon");
            // Index 2 is "Polygon". The run code tests markerIndex == 2 to pick line-based markers
            // and the extra lines table, so the item order must stay as added.
            this.comboBoxMarkerMode.SelectedIndex = 2;

            // A geographic reference starts with 0.0003 map units. Any other reference, or none,
            // starts with 25.
            if (this.main.SpatialReference != null && this.main.SpatialReference.IsGeographic())
            {
                this.textBoxWidthLimit.Text = defaultWidthLimit.ToString();
            }
            else
            {
                this.textBoxWidthLimit.Text = defaultWidthLimitGeographic.ToString("0.0");
            }
            this.textBoxWidthCheckFactor.Text = defaultWidthCheckFactor.ToString("0.0");
            this.textBoxNotch2.Text = defaultNotch2factor.ToString();
            this.textBoxNotch4.Text = defaultNotch4factor.ToString();
            this.textBoxParallel.Text = defaultParallelFactor.ToString();
            this.textBoxLimitNodes.Text = defaultLimitNodes.ToString();
            // Changing Checked from false to true raises the CheckedChanged handlers wired in
            // InitializeComponent for the notch and width check boxes, which enable their text
            // boxes and the combo box.
            this.checkBoxApplyNotch.Checked = true;
            this.checkBoxDoWidthCheck.Checked = true;
            this.checkBoxSplitInput.Checked = true;
        }

        /// <summary>
        /// Builds an axis-aligned square of side size whose lower-left corner is center + offset,
        /// as a closed five-point ring inside a one-polygon multipolygon. For center (100,100),
        /// offset (5,5) and size 10 the ring is (105,115), (115,115), (115,105), (105,105),
        /// (105,115).
        /// </summary>
        private static DMultiPolygon generateTestPolygon(DPoint center, DVector2 offset, double size)
        {
            var ringBuilder = System.Collections.Immutable.ImmutableArray.CreateBuilder<DVector2>(5);
            for (int i = 1; i < 5; ++i)
            {
                // For i = 1..4, (i & 2) * 0.5 gives the x steps 0, 1, 1, 0 and (4 - i) >> 1 gives
                // the y steps 1, 1, 0, 0. With size s the corners are (0,s), (s,s), (s,0), (0,0),
                // relative to center + offset.
                double x = center.X + offset.X + ((i & 2) * 0.5 * size);
                double y = center.Y + offset.Y + (((4 - i) >> 1) * size);
                var p = new DVector2(x, y);
                ringBuilder.Add(p);
            }
            // The first corner is repeated to close the ring. That makes exactly five items, which
            // MoveToImmutable requires because it throws unless Count equals the capacity of 5.
            ringBuilder.Add(ringBuilder[0]);
            return new DMultiPolygon(new DSinglePolygon(DRing.Create(ringBuilder.MoveToImmutable(), null)));
        }
        /// <summary>
        /// Builds six overlapping 10×10 squares stepped by 5 along the diagonal from the centroid.
        /// The offsets are 0, 5, 25, 20, 15, 10, with minWidth 20, 19, 20, 19, 18, 17.
        /// </summary>
        private static List<PolygonMarker> generateTestPolygons(DSinglePolygon singlePolygon)
        {
            // The squares are placed relative to the centroid, so each has its lower-left corner
            // on the diagonal through the centroid and extends toward positive x and y.
            var center = GeometryOperator.ComputeCentroid(singlePolygon);

            var result = new List<PolygonMarker>();
            for (int i = 0; i < 2; ++i)
            {
                // The marker is built field by field without new. C# allows this for a struct once
                // every field has been assigned before the value is used.
                PolygonMarker marker;
                marker.resultPolygon = generateTestPolygon(center, new DVector2(i * 5, i * 5), 10);
                marker.minWidth = 20 - i;
                result.Add(marker);
            }
            for (int i = 5; i >= 2; --i)
            {
                PolygonMarker marker;
                marker.resultPolygon = generateTestPolygon(center, new DVector2(i * 5, i * 5), 10);
                marker.minWidth = 15 + i;
                result.Add(marker);
            }
            return result;
        }

        #region Click_Events

        /// <summary>
        /// Handler of the run button. The order is: check and convert options, check the output
        /// path and input layers, create the tables, fill them under open edit sessions, then build
        /// the layers and report. Any return before the try leaves no file and no tables behind.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // verifyInput fills the parsed fields of this struct through ref before the remaining
            // options are copied in.
            SkeletonParameter skeleton = default;
            if (!verifyInput(ref skeleton))
            {
                return;
            }
            // verifyInput has just succeeded, so minWidth and startWidthCheckFactor hold the
            // values parsed for this run, not values from an earlier one.
            skeleton.UseNotchFilter = this.checkBoxApplyNotch.Checked;
            skeleton.MinWidth = minWidth;
            skeleton.StartWidthCheckFactor = startWidthCheckFactor;
            // Indices 0 and 1 are the circle modes and 2 is Polygon. The index is read once and
            // used both for creating the tables and in every per-part branch.
            var markerIndex = this.comboBoxMarkerMode.SelectedIndex;

            // These checks run after verifyInput, so parse and range errors are reported first.
            if (this.textBoxOutputFile.Text.Length == 0)
            {
                // An empty path is the only check made on the path here; anything else about the
                // path is left to the table creation inside the try below.
                MessageBoxEx.Show("Please specify an output file.");
                return;
            }
            if (this.featLayers == null)
            {
                MessageBoxEx.Show("Please specify an input layer.");
                return;
            }
            // The tables start out null, so the outer catch can dispose only the ones already
            // created when an error occurs.
            FeatureTable outputSkeletonFeatTable = default;
            FeatureTable outputRidgelineFeatTable = default;
            FeatureTable outputOutputMinMarkerFeatTable = default;
            FeatureTable outputOutputMinLineFeatTable = default;
            FeatureTable outputSplittedPolygons = default;
            string logFileName = null;
            // A log file is written only while the hidden "Log" label is visible, which Ctrl+click
            // on the output-file label toggles. It sits next to the output with a .txt extension.
            if (this.label_Log.Visible)
            {
                // The log file name swaps only the extension, so an output named skel.gpkg logs to
                // skel.txt in the same folder.
                logFileName = PathEx.ChangeExtension(this.textBoxOutputFile.Text, ".txt");
            }
            // logWriter is null when logging to file is off; using accepts that and disposes
            // nothing.
            using (FileLogWriter logWriter = logFileName != null ? new FileLogWriter(logFileName) : null)
            using (ProcessInfo.Create(out var log, "Create Skeleton", true, logWriter))
            {
                // The filtered log replaces the created one for everything below, including the
                // error logging in both catch blocks.
                log = log.FilteredLog(LogLevel.Information, LogLevel.Information, LogLevel.Trace);
                try
                {
                    // Every table goes into the same output file under its own table name.
                    var skeletonLoader = FeatureTableLoader.CreateLoader(this.textBoxOutputFile.Text, "Skeleton");
                    var ridgelineLoader = FeatureTableLoader.CreateLoader(this.textBoxOutputFile.Text, "Ridgelines");
                    // The skeleton and ridgeline tables are always created, whatever the check
                    // boxes say, and each carries a single SourceID text column.
                    outputSkeletonFeatTable = skeletonLoader.CreateNew(GeometryType.Polyline, false, new List<System.Data.DataColumn>()
                    {
                        DataTableHelpers.CreateColumn("SourceID", typeof(string), null, true)
                    }, main.SpatialReference, main.SpatialReference, out _, creationOptions: new FeatureTableCreationOptions(true, null, null));
                    outputRidgelineFeatTable = ridgelineLoader.CreateNew(GeometryType.Polyline, false, new List<System.Data.DataColumn>()
                    {
                        DataTableHelpers.CreateColumn("SourceID", typeof(string), null, true)
                    }, main.SpatialReference, main.SpatialReference, out _, creationOptions: new FeatureTableCreationOptions(true, null, null));
                    // The split table exists only while splitting is allowed; the per-part code
                    // writes to it under the same check box test.
                    if (this.checkBoxSplitInput.Checked)
                    {
                        outputSplittedPolygons = FeatureTableLoader.CreateLoader(this.textBoxOutputFile.Text, "SplittedPolygons").CreateNew(GeometryType.Polygon, false, new List<System.Data.DataColumn>()
                        {
                            DataTableHelpers.CreateColumn("SourceID", typeof(string), null, true)
                        }, main.SpatialReference, main.SpatialReference, out _, creationOptions: new FeatureTableCreationOptions(true, null, null));
                    }
                    // The marker table receives the marker's width and the source ID. Its Checked
                    // column is created, but nothing in this method writes to it.
                    if (this.checkBoxDoWidthCheck.Checked)
                    {
                        outputOutputMinMarkerFeatTable = FeatureTableLoader.CreateLoader(this.textBoxOutputFile.Text, "Min Violation Marker").CreateNew(GeometryType.Polygon, false, new List<System.Data.DataColumn>()
                        {
                            DataTableHelpers.CreateColumn("Checked", typeof(string), null, true),
                            DataTableHelpers.CreateColumn("MinWidth", typeof(double), null, true),
                            DataTableHelpers.CreateColumn("SourceID", typeof(string), null, true)
                        }, main.SpatialReference, main.SpatialReference, out _, creationOptions: new FeatureTableCreationOptions(true, null, null));
                    }
                    // The minimum-line table exists only for the Polygon marker mode. The marker
                    // table exists whenever the width check is on.
                    if (this.checkBoxDoWidthCheck.Checked && markerIndex == 2)
                    {
                        outputOutputMinLineFeatTable = FeatureTableLoader.CreateLoader(this.textBoxOutputFile.Text, "Min Violation Lines").CreateNew(GeometryType.Polyline, false, new List<System.Data.DataColumn>()
                        {
                            DataTableHelpers.CreateColumn("Checked", typeof(string), null, true),
                            DataTableHelpers.CreateColumn("MinWidth", typeof(double), null, true),
                            DataTableHelpers.CreateColumn("SourceID", typeof(string), null, true),
                            DataTableHelpers.CreateColumn("SHAPE_LEN", typeof(double), null, true)
                        }, main.SpatialReference, main.SpatialReference, out _, creationOptions: new FeatureTableCreationOptions(true, null, null));
                    }
                    // hasFailed and failedIds gather failures across all layers and features, and
                    // they only feed the final message.
                    var hasFailed = false;
                    var failedIds = "For the following source ID no result could be generated:\n";
                    // A using on a null expression is legal and disposes nothing, so the optional
                    // tables need no edit session. All edit sessions close before the layers are
                    // built from the tables below.
                    using (outputOutputMinMarkerFeatTable is null ? null : outputOutputMinMarkerFeatTable.Edit(true))
                    using (outputOutputMinLineFeatTable is null ? null : outputOutputMinLineFeatTable.Edit(true))
                    using (outputSplittedPolygons is null ? null : outputSplittedPolygons.Edit(true))
                    using (outputSkeletonFeatTable.Edit(true))
                    using (outputRidgelineFeatTable.Edit(true))
                    {
                        foreach (var layer in this.featLayers)
                        {
                            // With "Selected features only" checked, only each layer's current
                            // selection is processed.
                            foreach (var feat in (checkBoxSelectedFeatures.Checked ? layer.SelectedFeatures : (IEnumerable<FeatureRow>)layer))
                            {
                                // Only DMultiPolygon geometries are processed; features with any
                                // other geometry are skipped without notice.
                                if (feat.Geometry is DMultiPolygon inputPolygon)
                                {
                                    // The feature key is read once per feature and used for every
                                    // single polygon and part written for it.
                                    var sourceID = feat.GetFeatureKey().ToString();
                                    // Each single polygon of a multipolygon gets its own prompt,
                                    // generator call, error handling and marker list.
                                    foreach (DSinglePolygon singlePolygon in inputPolygon.Polygons)
                                    {
                                        // Cancellation is checked once per single polygon, so a
                                        // long generator call is not interrupted here.
                                        log.ThrowIfCancellationRequested();
                                        try
                                        {
                                            // The node limit prompts only when splitting is off.
                                            // Answering No skips just this single polygon, and the
                                            // question is asked again for each oversized one.
                                            if (!checkBoxSplitInput.Checked && singlePolygon.PointCount > skeleton.LimitNodes)
                                            {
                                                if (MessageBoxEx.Show("The number of Nodes exceeds the defined limit. Do you want to proceed?", "Confirm processing for large polygons", MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No)
                                                {
                                                    continue;
                                                }
                                            }
                                            // The split flag decides whether the generator may cut
                                            // the polygon into parts; the returned list is walked
                                            // part by part below.
                                            var skeletons = SkeletonGenerator.GenerateSkeletonsFromSplittedInputPolygon(log, singlePolygon, skeleton, checkBoxSplitInput.Checked);

                                            // Markers are gathered across all parts so they can be
                                            // merged before they are written. While the width
                                            // check is off this list stays empty, so the marker
                                            // table, which then does not exist, is not written
                                            // below.
                                            var minWidthPolygons = new List<PolygonMarker>();
                                            // Numbering for split parts. A null part continues
                                            // before the increment, so the numbers written stay
                                            // consecutive.
                                            var spittedIndex = 1;
                                            foreach (var subSkeleton in skeletons)
                                            {
                                                // A null part counts as a failure. The whole source
                                                // polygon is written to the marker table, if any, with a
                                                // message in SourceID, and the remaining parts are
                                                // still processed.
                                                if (subSkeleton is null)
                                                {
                                                    // The first failure adds no separator. A source ID
                                                    // appears once per failed part or width check, so it
                                                    // can repeat in the list.
                                                    if (hasFailed)
                                                    {
                                                        failedIds += ", ";
                                                    }
                                                    else
                                                    {
                                                        hasFailed = true;
                                                    }
                                                    failedIds += sourceID;
                                                    if (outputOutputMinMarkerFeatTable != null)
                                                    {
                                                        var catchThrowFeature = outputOutputMinMarkerFeatTable.CreateAndAttachNewFeature();
                                                        catchThrowFeature.Geometry = singlePolygon;
                                                        catchThrowFeature["SourceID"] = $"For the following source ID no skeleton could be generated: {sourceID}";
                                                    }
                                                    continue;
                                                }
                                                // Skeleton and ridgeline are written only when the
                                                // part has a result. The split polygon and the width
                                                // check still run for a part without one.
                                                if (subSkeleton.HasResult())
                                                {
                                                    // Each part with a result adds exactly one skeleton
                                                    // feature and one ridgeline feature, both tagged
                                                    // with the source feature's key.
                                                    DPolyline skeletonPolyline = subSkeleton.GenerateResultSkeleton();
                                                    var skeletonFeature = outputSkeletonFeatTable.CreateAndAttachNewFeature();
                                                    skeletonFeature["SourceID"] = sourceID;
                                                    skeletonFeature.Geometry = skeletonPolyline;

                                                    // and the ridgeline
                                                    DPolyline edgePolyline = subSkeleton.GenerateResultRidgeline(log);
                                                    var ridgelineFeature = outputRidgelineFeatTable.CreateAndAttachNewFeature();
                                                    ridgelineFeature.Geometry = edgePolyline;
                                                    ridgelineFeature["SourceID"] = sourceID;
                                                        
                                                }

                                                if (checkBoxSplitInput.Checked)
                                                {
                                                    var poly = outputSplittedPolygons.CreateAndAttachNewFeature();
                                                    poly.Geometry = subSkeleton.spittedInputPolygon;
                                                    // This SourceID is a running number per single
                                                    // polygon, not the feature key. It restarts at 1 for
                                                    // every polygon, so a polygon split into three parts
                                                    // yields 1, 2, 3.
                                                    poly["SourceID"] = spittedIndex++;
                                                }

                                                // The check takes the marker mode, the parsed
                                                // minimum width and start factor, and the part's
                                                // unbuffered extent. It signals failure by returning
                                                // false and hands back three lists through out:
                                                // markers from lines, the lines themselves, and
                                                // markers from polygons.
                                                if (this.checkBoxDoWidthCheck.Checked)
                                                {
                                                    // do min width checking if requested
                                                    if (!subSkeleton.GenerateMinLinesAndPolygons(log, markerIndex, minWidth, startWidthCheckFactor, subSkeleton.extentUnbuffered, out var polygonsFromLines, out var minLines, out var polygonsFromPolys))
                                                    {
                                                        if (hasFailed)
                                                        {
                                                            failedIds += ", ";
                                                        }
                                                        else
                                                        {
                                                            hasFailed = true;
                                                        }
                                                        failedIds += sourceID;
                                                        // This failure record holds the whole single
                                                        // polygon, not only the part, so several failed
                                                        // parts of one polygon produce several identical
                                                        // geometries.
                                                        var catchThrowFeature = outputOutputMinMarkerFeatTable.CreateAndAttachNewFeature();
                                                        catchThrowFeature.Geometry = singlePolygon;
                                                        catchThrowFeature["SourceID"] = $"For the following source ID no width check could be performed: {sourceID}";
                                                    }
                                                    else
                                                    {
                                                        // Polygon mode takes the markers derived from the
                                                        // minimum lines. The two circle modes take
                                                        // polygonsFromPolys.
                                                        if (markerIndex == 2)
                                                        {
                                                            minWidthPolygons.AddRange(polygonsFromLines);
                                                        }
                                                        else
                                                        {
                                                            minWidthPolygons.AddRange(polygonsFromPolys);
                                                        }
                                                        if (markerIndex == 2)
                                                        {
                                                            // Each minimum line becomes one line feature
                                                            // carrying its own width. The lines are not merged
                                                            // the way the markers are.
                                                            foreach (var minLine in minLines)
                                                            {
                                                                var minLineFeature = outputOutputMinLineFeatTable.CreateAndAttachNewFeature();
                                                                minLineFeature.Geometry = minLine.resultPolyline;
                                                                minLineFeature["MinWidth"] = minLine.minWidth;
                                                                minLineFeature["SourceID"] = sourceID;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // PolygonMarker.Merge is applied only when the input
                                            // was split into more than one part. Markers are
                                            // collected across all parts and written once per
                                            // single polygon.
                                            if (skeletons.Count > 1)
                                            {
                                                // Merging replaces the list, so only the merged
                                                // markers are written below.
                                                minWidthPolygons = PolygonMarker.Merge(minWidthPolygons);
                                            }
                                            // Each marker is written with the feature key as
                                            // SourceID, once per single polygon after all its
                                            // parts are done.
                                            foreach (var minWidthPolygon in minWidthPolygons)
                                            {
                                                var minPolyFeature = outputOutputMinMarkerFeatTable.CreateAndAttachNewFeature();
                                                minPolyFeature.Geometry = minWidthPolygon.resultPolygon;
                                                minPolyFeature["MinWidth"] = minWidthPolygon.minWidth;
                                                minPolyFeature["SourceID"] = sourceID;
                                            }
                                        }
                                        catch (OperationCanceledException)
                                        {
                                            // Cancellation must reach the outer catch, which
                                            // deletes the output file. Any other error is logged,
                                            // and processing moves on to the next single polygon.
                                            throw; //Pass Exception to user process dialog exception handler if the user has clicked on cancel
                                        }
                                        catch (Exception ex)
                                        {
                                            // The error is only logged; hasFailed and failedIds
                                            // stay unchanged, so this polygon is not named in the
                                            // final message.
                                            log.LogError(ex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The group layer is named after the output file without its extension.
                    var resultLayer = new GroupLayer(this.main, PathEx.GetFileNameWithoutExtension(this.textBoxOutputFile.Text));
                    // Layers are built only from the tables that exist for the current options,
                    // using the same conditions under which they were created.
                    if (this.checkBoxDoWidthCheck.Checked && markerIndex == 2)
                    {
                        FeatureLayer minLineLayer = FeatureLayer.CreateFromTable(outputOutputMinLineFeatTable, this.main, "Min Violation Lines");
                        resultLayer.SubNodes.Add(minLineLayer);
                    }
                    if (this.checkBoxDoWidthCheck.Checked)
                    {
                        FeatureLayer minMarkerLayer = FeatureLayer.CreateFromTable(outputOutputMinMarkerFeatTable, this.main, "Min Violation Marker");
                        resultLayer.SubNodes.Add(minMarkerLayer);
                    }
                    FeatureLayer ridgelineLayer = FeatureLayer.CreateFromTable(outputRidgelineFeatTable, this.main, "Ridgelines");
                    resultLayer.SubNodes.Add(ridgelineLayer);
                    FeatureLayer skeletonLayer = FeatureLayer.CreateFromTable(outputSkeletonFeatTable, this.main, "Skeleton");
                    resultLayer.SubNodes.Add(skeletonLayer);
                    if (this.checkBoxSplitInput.Checked)
                    {
                        FeatureLayer spittedLayer = FeatureLayer.CreateFromTable(outputSplittedPolygons, this.main, "Splitted Polygons");
                        resultLayer.SubNodes.Add(spittedLayer);
                    }
                    // The group is inserted at index 0 of the main layer group.
                    this.main.AddLayersToParent(this.main.LayerGroup, 0, true, resultLayer);

                    // The message appears after the layers are added; the failure list is appended
                    // only when a part or a width check failed.
                    string message = "SkeletonTool finished!";
                    if (hasFailed)
                    {
                        message += "\n" + failedIds;
                    }
                    MessageBoxEx.Show(message);
                }
                catch (Exception ex)
                {
                    // The tables are released before the output file may be deleted on cancel.
                    // After any exception no layer group is added and no finish message is shown.
                    // On errors other than cancel, the partly written file stays.
                    outputSkeletonFeatTable?.Dispose();
                    outputRidgelineFeatTable?.Dispose();
                    outputOutputMinMarkerFeatTable?.Dispose();
                    outputOutputMinLineFeatTable?.Dispose();
                    outputSplittedPolygons?.Dispose();
                    if (ex is OperationCanceledException)
                    {
                        FileHelpers.DeleteFile(this.textBoxOutputFile.Text);
                    }
                    else
                    {
                        // Other errors are only logged. The using blocks closed the edit sessions
                        // while the exception left them, before this catch ran.
                        log.LogError(ex);
                    }
                }
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            string fileName = BrowseHelpers.BrowseSaveVector("GeoPackage|*.gpkg", "gpkg", this.main, "VectorChecksOutput", "Skeleton");
            // An empty or null result, as from a cancelled dialog, leaves the current path
            // unchanged.
            if (!String.IsNullOrEmpty(fileName))
            {
                this.textBoxOutputFile.Text = fileName;
            }
        }

        /// <summary>
        /// Enables the two notch angle boxes only while the notch filter is on. verifyInput still
        /// parses their text when they are disabled, so it must stay a valid number.
        /// </summary>
        private void checkBoxApplyNotch_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.checkBoxApplyNotch.Checked)
            {
                this.textBoxNotch2.Enabled = false;
                this.textBoxNotch4.Enabled = false;
            }
            else
            {
                this.textBoxNotch2.Enabled = true;
                this.textBoxNotch4.Enabled = true;
            }
        }

        private void buttonInputLayer_Click(object sender, EventArgs e)
        {
            // The tree offers only layers of polygon geometry.
            var wrappedRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>()
            {
                GeometryType.Polygon,
            }), null);
            // One or more polygon layers must be chosen, and the current choice is preselected.
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrappedRoot, SelectFromTreeMode.SingleNode, 1, int.MaxValue, this.featLayers?.ToArray());
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                // A cancelled dialog keeps the previous choice. Selected nodes that are not
                // feature layers are dropped by OfType.
                this.featLayers = form.SelectedObjects.OfType<FeatureLayer>().ToList();
                // The box shows each layer's ToString joined by semicolons. It is read-only, so
                // the list can only change through this dialog.
                this.textBoxInputLayer.Text = String.Join("; ", this.featLayers);
            }
        }

        /// <summary>
        /// Ctrl+click shows or hides the "Log" label, which switches file logging for the next run.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {
            if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.IsControlPressed())
            {
                this.label_Log.Visible = !this.label_Log.Visible;
            }
        }

        /// <summary>
        /// Same pattern as the notch handler: the width limit, start factor and marker mode are
        /// disabled along with the check box. verifyInput still parses the first two.
        /// </summary>
        private void checkBoxDoWidthCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.checkBoxDoWidthCheck.Checked)
            {
                this.textBoxWidthLimit.Enabled = false;
                this.textBoxWidthCheckFactor.Enabled = false;
                this.comboBoxMarkerMode.Enabled = false;
            }
            else
            {
                this.textBoxWidthLimit.Enabled = true;
                this.textBoxWidthCheckFactor.Enabled = true;
                this.comboBoxMarkerMode.Enabled = true;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns false after showing a message for the first rule that fails. Returns true after
        /// converting the angles into the values the generator takes. It writes the two fields and
        /// the ref struct even when it fails, so callers must use them only after it returns true.
        /// </summary>
        private bool verifyInput(ref SkeletonParameter sktParams)
        {
            bool ok = true;
            // The single & is used instead of && so every TryParse runs and every out field is
            // written even after an earlier failure. The leading ok is always true here.
            if (ok & double.TryParse(this.textBoxWidthLimit.Text, out this.minWidth)
                & double.TryParse(this.textBoxWidthCheckFactor.Text, out this.startWidthCheckFactor)
                & double.TryParse(this.textBoxNotch2.Text, out sktParams.NotchFilter_2_Factor)
                & double.TryParse(this.textBoxNotch4.Text, out sktParams.NotchFilter_4_Factor)
                & double.TryParse(this.textBoxParallel.Text, out sktParams.ParallelFilter)
                & int.TryParse(textBoxLimitNodes.Text, out sktParams.LimitNodes))
            {
                if (this.checkBoxApplyNotch.Checked)
                {
                    // Both angles must lie in 180..360 inclusive; 180 and 360 themselves pass.
                    if (sktParams.NotchFilter_2_Factor < 180 || sktParams.NotchFilter_2_Factor > 360 || sktParams.NotchFilter_4_Factor < 180 || sktParams.NotchFilter_4_Factor > 360)
                    {
                        MessageBoxEx.Show("The filter angle for the Notch Filter must be between 180 and 360!");
                        return false;
                    }
                    // Equal angles pass; only a notch 2 angle above the notch 4 angle is rejected.
                    if (sktParams.NotchFilter_2_Factor > sktParams.NotchFilter_4_Factor)
                    {
                        MessageBoxEx.Show("The Notch Filter angle for 4 lines at reflex angles must be bigger than the angle for 2 lines!");
                        return false;
                    }
                    // The 0..1 range of the parallel filter is only enforced while the notch
                    // filter is checked.
                    if (sktParams.ParallelFilter < 0 || sktParams.ParallelFilter > 1)
                    {
                        MessageBoxEx.Show("The parallel filter angle must be between 0.0 and 1.0");
                        return false;
                    }
                }
                // Zero passes this check; only negative widths are rejected.
                if (this.minWidth < 0)
                {
                    MessageBoxEx.Show("minWidth must be greater than 0.0");
                    return false;
                }
                if (this.startWidthCheckFactor < 0)
                {
                    MessageBoxEx.Show("startWidthCheckFactor must be greater than 0.0");
                    return false;
                }
                // remove the offset of 180°
                sktParams.NotchFilter_2_Factor = Math.Cos((sktParams.NotchFilter_2_Factor - 180) * Math.PI / 180);
                // With the defaults, 215° becomes cos(35°) ≈ 0.819 and 260° becomes cos(80°) ≈
                // 0.174. Over 180..360 the result runs from 1 down to -1, so notch 2 ≤ notch 4 in
                // degrees becomes factor 2 ≥ factor 4. Both conversions run even while the notch
                // filter is off and its range checks were skipped.
                sktParams.NotchFilter_4_Factor = Math.Cos((sktParams.NotchFilter_4_Factor - 180) * Math.PI / 180);
                // A parallel value of 0.06 becomes sin(0.06°) ≈ 0.00105. This conversion runs even
                // when the notch filter is off and the range check was skipped.
                sktParams.ParallelFilter = Math.Sin(sktParams.ParallelFilter * Math.PI / 180);
                return true;
            }
            else
            {
                // Reached when any box is empty or holds text that does not parse as a number.
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_);
                return false;
            }
        }
        #endregion

        #region Designer

        private IContainer components = null;
        private Label label4;
        private Label label5;
        private Label label6;
        private CheckBox checkBoxApplyNotch;
        private Label label7;
        private Label label9;
        /// <summary>
        /// Its Click event runs button1_Click.
        /// </summary>
        private Button buttonRun;
        /// <summary>
        /// Holds the minimum width in map units; verifyInput parses it into minWidth.
        /// </summary>
        private TextBox textBoxWidthLimit;
        private TextBox textBoxNotch2;
        private TextBox textBoxNotch4;
        private TextBox textBoxParallel;
        /// <summary>
        /// Its items come from the constructor; the designer sets only style and layout.
        /// </summary>
        private ComboBox comboBoxMarkerMode;
        private TextBox textBoxOutputFile;
        private Label label1;
        private Button buttonBrowse;
        private Label label2;
        /// <summary>
        /// Parsed into startWidthCheckFactor; negative values are rejected.
        /// </summary>
        private TextBox textBoxWidthCheckFactor;
        private Button buttonInputLayer;
        private TextBox textBoxInputLayer;
        private Label label3;
        /// <summary>
        /// Unchecked by default, so a run covers all features of each layer.
        /// </summary>
        private CheckBox checkBoxSelectedFeatures;
        /// <summary>
        /// Hidden at start. Its visibility is the only switch for file logging in the run handler.
        /// </summary>
        private Label label_Log;
        private CheckBox checkBoxDoWidthCheck;
        private Label label8;
        private Label label10;
        /// <summary>
        /// Parsed as an int with no range rule, so 0 or a negative value makes every polygon with
        /// points prompt while splitting is off.
        /// </summary>
        private TextBox textBoxLimitNodes;
        /// <summary>
        /// Has no CheckedChanged handler. Its state is read directly during each run, and checking
        /// it also turns off the node-limit prompt.
        /// </summary>
        private CheckBox checkBoxSplitInput;

        /// <summary>
        /// Releases the designer container when one is set, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control and sets its position, size and tab order. It wires the run button
        /// to button1_Click, the output label to label1_Click, the browse and input buttons to
        /// their handlers, and the notch and width check boxes to their CheckedChanged handlers.
        /// The layout is suspended while the controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SkeletonToolForm));
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxApplyNotch = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.buttonRun = new System.Windows.Forms.Button();
            this.textBoxWidthLimit = new System.Windows.Forms.TextBox();
            this.textBoxNotch2 = new System.Windows.Forms.TextBox();
            this.textBoxNotch4 = new System.Windows.Forms.TextBox();
            this.textBoxParallel = new System.Windows.Forms.TextBox();
            this.comboBoxMarkerMode = new System.Windows.Forms.ComboBox();
            this.textBoxOutputFile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxWidthCheckFactor = new System.Windows.Forms.TextBox();
            this.buttonInputLayer = new System.Windows.Forms.Button();
            this.textBoxInputLayer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxSelectedFeatures = new System.Windows.Forms.CheckBox();
            this.label_Log = new System.Windows.Forms.Label();
            this.checkBoxDoWidthCheck = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxLimitNodes = new System.Windows.Forms.TextBox();
            this.checkBoxSplitInput = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(43, 89);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(111, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Width Detection Limit:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(43, 188);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(166, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Notch Filter (2-Lines) [180°..360°]:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(43, 211);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(166, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Notch Filter (4-Lines) [180°..360°]:";
            // 
            // checkBoxApplyNotch
            // 
            this.checkBoxApplyNotch.AutoSize = true;
            this.checkBoxApplyNotch.Location = new System.Drawing.Point(28, 166);
            this.checkBoxApplyNotch.Name = "checkBoxApplyNotch";
            this.checkBoxApplyNotch.Size = new System.Drawing.Size(109, 17);
            this.checkBoxApplyNotch.TabIndex = 6;
            this.checkBoxApplyNotch.Text = "Apply Notch Filter";
            this.checkBoxApplyNotch.UseVisualStyleBackColor = true;
            this.checkBoxApplyNotch.CheckedChanged += new System.EventHandler(this.checkBoxApplyNotch_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(28, 237);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(104, 13);
            this.label7.TabIndex = 7;
            this.label7.Text = "Parallel Filter [0°..1°]:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(43, 139);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(117, 13);
            this.label9.TabIndex = 9;
            this.label9.Text = "Width Violation Marker:";
            // 
            // buttonRun
            // 
            this.buttonRun.Location = new System.Drawing.Point(210, 366);
            this.buttonRun.Name = "buttonRun";
            this.buttonRun.Size = new System.Drawing.Size(136, 23);
            this.buttonRun.TabIndex = 10;
            this.buttonRun.Text = "Run Skeleton Generator";
            this.buttonRun.UseVisualStyleBackColor = true;
            this.buttonRun.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBoxWidthLimit
            // 
            this.textBoxWidthLimit.Location = new System.Drawing.Point(210, 85);
            this.textBoxWidthLimit.Name = "textBoxWidthLimit";
            this.textBoxWidthLimit.Size = new System.Drawing.Size(85, 20);
            this.textBoxWidthLimit.TabIndex = 15;
            // 
            // textBoxNotch2
            // 
            this.textBoxNotch2.Location = new System.Drawing.Point(210, 184);
            this.textBoxNotch2.Name = "textBoxNotch2";
            this.textBoxNotch2.Size = new System.Drawing.Size(85, 20);
            this.textBoxNotch2.TabIndex = 16;
            // 
            // textBoxNotch4
            // 
            this.textBoxNotch4.Location = new System.Drawing.Point(210, 208);
            this.textBoxNotch4.Name = "textBoxNotch4";
            this.textBoxNotch4.Size = new System.Drawing.Size(85, 20);
            this.textBoxNotch4.TabIndex = 17;
            // 
            // textBoxParallel
            // 
            this.textBoxParallel.Location = new System.Drawing.Point(210, 234);
            this.textBoxParallel.Name = "textBoxParallel";
            this.textBoxParallel.Size = new System.Drawing.Size(85, 20);
            this.textBoxParallel.TabIndex = 18;
            // 
            // comboBoxMarkerMode
            // 
            this.comboBoxMarkerMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMarkerMode.FormattingEnabled = true;
            this.comboBoxMarkerMode.Location = new System.Drawing.Point(210, 136);
            this.comboBoxMarkerMode.Name = "comboBoxMarkerMode";
            this.comboBoxMarkerMode.Size = new System.Drawing.Size(136, 21);
            this.comboBoxMarkerMode.TabIndex = 19;
            // 
            // textBoxOutputFile
            // 
            this.textBoxOutputFile.Location = new System.Drawing.Point(120, 338);
            this.textBoxOutputFile.Name = "textBoxOutputFile";
            this.textBoxOutputFile.Size = new System.Drawing.Size(175, 20);
            this.textBoxOutputFile.TabIndex = 20;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 341);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Output File:";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(315, 338);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(31, 20);
            this.buttonBrowse.TabIndex = 22;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(43, 113);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(142, 13);
            this.label2.TabIndex = 23;
            this.label2.Text = "Start Width Check at Factor:";
            // 
            // textBoxWidthCheckFactor
            // 
            this.textBoxWidthCheckFactor.Location = new System.Drawing.Point(210, 109);
            this.textBoxWidthCheckFactor.Name = "textBoxWidthCheckFactor";
            this.textBoxWidthCheckFactor.Size = new System.Drawing.Size(85, 20);
            this.textBoxWidthCheckFactor.TabIndex = 24;
            // 
            // buttonInputLayer
            // 
            this.buttonInputLayer.Image = ((System.Drawing.Image)(resources.GetObject("buttonInputLayer.Image")));
            this.buttonInputLayer.Location = new System.Drawing.Point(315, 14);
            this.buttonInputLayer.Name = "buttonInputLayer";
            this.buttonInputLayer.Size = new System.Drawing.Size(31, 23);
            this.buttonInputLayer.TabIndex = 25;
            this.buttonInputLayer.UseVisualStyleBackColor = true;
            this.buttonInputLayer.Click += new System.EventHandler(this.buttonInputLayer_Click);
            // 
            // textBoxInputLayer
            // 
            this.textBoxInputLayer.Location = new System.Drawing.Point(120, 16);
            this.textBoxInputLayer.Name = "textBoxInputLayer";
            this.textBoxInputLayer.ReadOnly = true;
            this.textBoxInputLayer.Size = new System.Drawing.Size(175, 20);
            this.textBoxInputLayer.TabIndex = 26;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(30, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 27;
            this.label3.Text = "Input Layer:";
            // 
            // checkBoxSelectedFeatures
            // 
            this.checkBoxSelectedFeatures.AutoSize = true;
            this.checkBoxSelectedFeatures.Location = new System.Drawing.Point(120, 42);
            this.checkBoxSelectedFeatures.Name = "checkBoxSelectedFeatures";
            this.checkBoxSelectedFeatures.Size = new System.Drawing.Size(131, 17);
            this.checkBoxSelectedFeatures.TabIndex = 28;
            this.checkBoxSelectedFeatures.Text = "Selected features only";
            this.checkBoxSelectedFeatures.UseVisualStyleBackColor = true;
            // 
            // label_Log
            // 
            this.label_Log.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_Log.AutoSize = true;
            this.label_Log.ForeColor = System.Drawing.Color.Red;
            this.label_Log.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Log.Location = new System.Drawing.Point(120, 372);
            this.label_Log.Name = "label_Log";
            this.label_Log.Size = new System.Drawing.Size(25, 13);
            this.label_Log.TabIndex = 357;
            this.label_Log.Text = "Log";
            this.label_Log.Visible = false;
            // 
            // checkBoxDoWidthCheck
            // 
            this.checkBoxDoWidthCheck.AutoSize = true;
            this.checkBoxDoWidthCheck.Location = new System.Drawing.Point(28, 67);
            this.checkBoxDoWidthCheck.Name = "checkBoxDoWidthCheck";
            this.checkBoxDoWidthCheck.Size = new System.Drawing.Size(117, 17);
            this.checkBoxDoWidthCheck.TabIndex = 358;
            this.checkBoxDoWidthCheck.Text = "Apply Width Check";
            this.checkBoxDoWidthCheck.UseVisualStyleBackColor = true;
            this.checkBoxDoWidthCheck.CheckedChanged += new System.EventHandler(this.checkBoxDoWidthCheck_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(301, 89);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(61, 13);
            this.label8.TabIndex = 359;
            this.label8.Text = "[Map Units]";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(28, 295);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(135, 13);
            this.label10.TabIndex = 360;
            this.label10.Text = "Limit of vertices to process:";
            // 
            // textBoxLimitNodes
            // 
            this.textBoxLimitNodes.Location = new System.Drawing.Point(210, 292);
            this.textBoxLimitNodes.Name = "textBoxLimitNodes";
            this.textBoxLimitNodes.Size = new System.Drawing.Size(85, 20);
            this.textBoxLimitNodes.TabIndex = 361;
            // 
            // checkBoxSplitInput
            // 
            this.checkBoxSplitInput.AutoSize = true;
            this.checkBoxSplitInput.Location = new System.Drawing.Point(28, 264);
            this.checkBoxSplitInput.Name = "checkBoxSplitInput";
            this.checkBoxSplitInput.Size = new System.Drawing.Size(118, 17);
            this.checkBoxSplitInput.TabIndex = 362;
            this.checkBoxSplitInput.Text = "Allow Input Splitting";
            this.checkBoxSplitInput.UseVisualStyleBackColor = true;
            // 
            // SkeletonToolForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 409);
            this.Controls.Add(this.checkBoxSplitInput);
            this.Controls.Add(this.textBoxLimitNodes);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBoxDoWidthCheck);
            this.Controls.Add(this.label_Log);
            this.Controls.Add(this.checkBoxSelectedFeatures);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxInputLayer);
            this.Controls.Add(this.buttonInputLayer);
            this.Controls.Add(this.textBoxWidthCheckFactor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxOutputFile);
            this.Controls.Add(this.comboBoxMarkerMode);
            this.Controls.Add(this.textBoxParallel);
            this.Controls.Add(this.textBoxNotch4);
            this.Controls.Add(this.textBoxNotch2);
            this.Controls.Add(this.textBoxWidthLimit);
            this.Controls.Add(this.buttonRun);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.checkBoxApplyNotch);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "SkeletonToolForm";
            this.Text = "Skeleton Tool";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
