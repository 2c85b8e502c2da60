/*
 * Finds sharp angles in the chosen line and polygon layers and writes each one as a point to a new
 * vector file, which is then added to the map. button_SelectLayer1_Click fills featLayers and
 * button_browse_Click sets the output path. button_start_Click reads the angle limit and mode and
 * checks every inner vertex of each path through addPoints. In the same-layer and all-layers modes
 * it also matches paths pairwise where they cross. addPoint does the angle test and writes one row
 * per hit into the output table, which stays open for editing between StartEditing and
 * StopEditing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public partial class FindPointyAnglesForm : Form
    {
        /// <summary>
        /// Supplies the spatial reference and layer tree, and receives the result layer.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Stays null until a layer is picked; button_start_Click refuses to run while it is null.
        /// </summary>
        private List<FeatureLayer> featLayers;

        public FindPointyAnglesForm(MapViewerManager main)
        {
            InitializeComponent();
            // Called after InitializeComponent so the controls it adjusts already exist.
            this.FixDpiScalingIssues();
            this.main = main;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            double angle = 0;
            // The limit is parsed with the current culture; a missing layer, empty path or
            // unparsable angle stops here with a warning.
            if (featLayers == null || string.IsNullOrWhiteSpace(textBox_file.Text) || !double.TryParse(textBoxAngle.Text, out angle))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            try
            {
                // The output holds points, with the map's spatial reference as both source and
                // destination. Each row names one or two features, the kind of hit, the angle in
                // degrees and the shorter leg.
                var table = FeatureTableLoader.CreateLoader(textBox_file.Text)
                    .CreateNew(GeometryType.Point, false, new List<DataColumn>
                        {
                            DataTableHelpers.CreateColumn("Checked", typeof(string), null, true, 50),
                            DataTableHelpers.CreateColumn("Feature1", typeof(string), null, true, 254),
                            DataTableHelpers.CreateColumn("Feature2", typeof(string), null, true, 254),
                            DataTableHelpers.CreateColumn("Angle", typeof(double), null, true),
                            DataTableHelpers.CreateColumn("ShortSide", typeof(double), null, true),
                        },
                        main.SpatialReference, main.SpatialReference);

                // Rows can be attached only while the table is in edit mode.
                table.StartEditing();

                List<List<(DPath, FeatureRow, FeatureLayer)>> featureLists = null;

                // The consecutive mode leaves featureLists null, so only vertices inside each path
                // are checked and the crossing pass below is skipped.
                if (radioButton_SameLayer.Checked || radioButton_All.Checked)
                    featureLists = [];

                foreach (var fLayer in featLayers)
                {
                    // In all-layers mode every layer reuses the first list, so paths of different
                    // layers are paired. In same-layer mode each layer gets a fresh list, so only
                    // paths within one layer are paired.
                    var currentList = featureLists?.FirstOrDefault();
                    if (featureLists != null)
                    {
                        if (radioButton_SameLayer.Checked || currentList == null)
                        {
                            currentList = [];
                            featureLists.Add(currentList);
                        }
                    }

                    // With checkBox_selected ticked, only the layer's selected features are
                    // scanned.
                    IEnumerable<FeatureRow> features = !checkBox_selected.Checked ? fLayer : fLayer.SelectedFeatures;
                    foreach (var fRow in features)
                    {
                        if (fRow.Geometry is DMultiPolygon mp)
                        {
                            foreach (var p in mp.Polygons)
                            {
                                // When crossings are checked later, addPoints skips the closing
                                // vertex of a closed path.
                                addPoints(angle, p.ExRing, table, fLayer.Name, fRow.GetFeatureKey().ToString(), radioButton_SameLayer.Checked || radioButton_All.Checked);
                                currentList?.Add((p.ExRing, fRow, fLayer));

                                foreach (var r in p.InRings)
                                {
                                    addPoints(angle, r, table, fLayer.Name, fRow.GetFeatureKey().ToString(), radioButton_SameLayer.Checked || radioButton_All.Checked);
                                    currentList?.Add((r, fRow, fLayer));
                                }
                            }
                        }

                        if (fRow.Geometry is DPolyline pl)
                        {
                            foreach (var l in pl.Lines)
                            {
                                addPoints(angle, l, table, fLayer.Name, fRow.GetFeatureKey().ToString(), radioButton_SameLayer.Checked || radioButton_All.Checked);
                                currentList?.Add((l, fRow, fLayer));
                            }
                        }
                    }
                }

                if (featureLists != null)
                {
                    foreach (var list in featureLists)
                    {
                        for(var j = 0; j < list.Count; j++)
                        {
                            for(var i = j; i < list.Count; i++)
                            {
                                // Because i starts at j, each path is also matched against itself.
                                var p1 = new SplitInfo(list[j].Item1);
                                var p2 = new SplitInfo(list[i].Item1);
                                SplitInfo.ComputeIntersections(p1, p2, false);

                                // A hit at the start of segment idx (s == 0) is the same spot as
                                // the end of segment idx - 1 (s == 1). Both map to the key (idx -
                                // 1, 1) so the pair is counted once; for example, (3, 0) and (2,
                                // 1) both become (2, 1).
                                var secs1 = p1.Intersections.Where(s => s.discard == 0)
                                    .DistinctBy(s => s.s == 0
                                        ? new DVector2(s.idx - 1, 1)
                                        : new DVector2(s.idx, s.s));

                                var secs2copy = p2.Intersections.Where(s => s.discard == 0)
                                    .DistinctBy(s => s.s == 0
                                        ? new DVector2(s.idx - 1, 1)
                                        : new DVector2(s.idx, s.s))
                                    .ToList();

                                var added = new List<DVector2>();

                                foreach (var split1 in secs1)
                                {
                                    // Positions that already produced a point for this pair are
                                    // skipped, so a crossing is reported at most once per pair.
                                    if (added.Any(ss => ss.X == split1.pos.X && ss.Y == split1.pos.Y))
                                        continue;

                                    var bbb = false;
                                    foreach (var split2 in secs2copy.Where(s => s.pos.X == split1.pos.X && s.pos.Y == split1.pos.Y))
                                    {
                                        // k1 and k2 pick the neighbour before (0) or after (1) the
                                        // crossing on each path. The first combination under the
                                        // limit writes a row and ends the search for this
                                        // crossing.
                                        for (var k1 = 0; k1 < 2; k1++)
                                        {
                                            for (var k2 = 0; k2 < 2; k2++)
                                            {
                                                // There is no neighbour before the first point of a
                                                // path or after its last, so those directions are
                                                // skipped.
                                                if (k1 == 0 && split1.idx == 0 && split1.s == 0)
                                                    continue;

                                                if (k1 == 1 && split1.idx == p1.Path.PointCount - 2 && split1.s == 1)
                                                    continue;

                                                if (k2 == 0 && split2.idx == 0 && split2.s == 0)
                                                    continue;

                                                if (k2 == 1 && split2.idx == p2.Path.PointCount - 2 && split2.s == 1)
                                                    continue;

                                                // Neighbour index on path 1, traced for idx 4: with
                                                // s 0.5 it gives 4 backward and 5 forward. With s 0
                                                // the crossing sits on vertex 4, so backward is 3.
                                                // With s 1 it sits on vertex 5, so forward is 6.
                                                var p1idx = split1.idx;
                                                if (k1 == 0 && split1.s == 0)
                                                    p1idx -= 1;
                                                else
                                                if (k1 == 1)
                                                {
                                                    p1idx += 1;
                                                    if (split1.s == 1)
                                                        p1idx += 1;
                                                }

                                                

                                                var p2idx = split2.idx;
                                                if (k2 == 0 && split2.s == 0)
                                                    p2idx -= 1;
                                                else
                                                if (k2 == 1)
                                                {
                                                    p2idx += 1;
                                                    if (split2.s == 1)
                                                        p2idx += 1;
                                                }

                                                // The angle is measured at the crossing, between one
                                                // leg along each path.
                                                if (addPoint(angle,
                                                    p1.Path.Points[p1idx], split1.pos, p2.Path.Points[p2idx],
                                                    table, list[j].Item3.Name, list[j].Item2.GetFeatureKey().ToString(),  
                                                    list[i].Item3.Name, list[i].Item2.GetFeatureKey().ToString(), false))
                                                {
                                                    added.Add(split1.pos);
                                                    bbb = true;
                                                    break;
                                                }
                                            }

                                            if (bbb)
                                                break;
                                        }

                                        if (bbb)
                                            break;

                                    }
                                }
                            }
                        }
                    }
                }

                // Closes the edit session before the table is turned into a layer.
                table.StopEditing(ProcessInfo.NoDialog, true);

                var layer = FeatureLayer.CreateFromTable(table, main, table.TableName);
                main.AddLayers(layer);

                // The form stays open unless the user setting asks to close tool windows on
                // success.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception ecx)
            {
                // Any failure in reading, intersecting or writing is logged, and no layer is
                // added.
                GlobalLog.LogError(ecx);
            }
        }

        /// <summary>
        /// Adds a point at p1 when the angle there between the legs to p0 and p2 is below maxAngle (degrees); a leg
        /// of length zero gives no angle. Feature1/Feature2 name layer and key of the one or two paths, Checked tells
        /// a vertex of one path from a crossing of two, ShortSide is the shorter leg. Returns whether it was added.
        /// </summary>
        private static bool addPoint(double maxAngle, DVector2 p0, DVector2 p1, DVector2 p2, FeatureTable points,
            string layer1, string id1, string layer2, string id2, bool isVertex)
        {
            DVector2 a = p0 - p1, b = p2 - p1;
            double lenA = a.Length(), lenB = b.Length();
            if (lenA == 0 || lenB == 0)
                return false;
            // The clamp keeps the cosine inside [-1, 1], where rounding could otherwise make Acos
            // return NaN. For example, a = (1, 0) and b = (1, 1) give 1 / (1 × 1.414) ≈ 0.707,
            // which is 45°. That point is kept for a limit of 60 and dropped for 30.
            double angle = Math.Acos(Math.Clamp(DVector2.Dot(a, b) / (lenA * lenB), -1, 1)) * 180 / Math.PI;
            // Only angles strictly below the limit are written, so an angle equal to it is not
            // reported.
            if (angle >= maxAngle)
                return false;

            var row = points.CreateAndAttachNewFeature();
            row.Geometry = new DPoint(p1, points.DestSpatRef);
            row["Checked"] = isVertex ? "Vertex" : "Crossing";
            row["Feature1"] = layer1 + ": " + id1;
            // A vertex hit has no second feature, so Feature2 stays empty.
            row["Feature2"] = string.IsNullOrEmpty(layer2) ? "" : layer2 + ": " + id2;
            row["Angle"] = angle;
            row["ShortSide"] = Math.Min(lenA, lenB);
            return true;
        }

        private static void addPoints(double maxAngle, DPath path, FeatureTable points, string layer, string id, bool startEndCheckedLater)
        {
            // Runs over the inner points 1 to PointCount - 2, so the endpoints are not tested
            // here, and a two-point path gives no rows.
            for (var i = 1; i < path.PointCount - 1; i++)
                addPoint(maxAngle, path.Points[i-1], path.Points[i], path.Points[i+1], points, layer, id, "", "", true);

            // For a closed path the first and last points coincide, so the angle at the start is
            // measured between the second-to-last point and point 1.
            if (!startEndCheckedLater && path.Precision.PointsIdentical(path.Points[0], path.Points[path.PointCount - 1]))
                addPoint(maxAngle, path.Points[path.PointCount-2], path.Points[0], path.Points[1], points, layer, id, "", "", true);
        }

        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            // Only feature layers with polygon or line geometry are offered, because the start
            // routine reads only those two kinds.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
                new PredicateLayerClassifier(l => l is FeatureLayer f && (f.ShapeType == GeometryType.MultiPolygon || f.ShapeType == GeometryType.Polyline)));


            // The current choice is passed in so the dialog opens with those layers already
            // marked.
            var dialog = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.SingleNode, 1, int.MaxValue, featLayers?.ToArray());

            if (GuiHelpers.ShowDialogEx(dialog) == DialogResult.OK)
            {
                // Confirming replaces the earlier choice, and the text box lists each name
                // followed by "; ".
                textBox_SelectedLayer1.Text = string.Empty;
                featLayers = new List<FeatureLayer>();

                foreach (var a in dialog.SelectedObjects.Cast<FeatureLayer>())
                {
                    featLayers.Add(a);
                    textBox_SelectedLayer1.Text += a.Name + "; ";
                }    
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // An empty result, such as a cancelled dialog, keeps the old path.
            var file = BrowseHelpers.BrowseSaveVector(main, "VectorChecksOutput", "AcuteAngles");
            if (!string.IsNullOrEmpty(file))
                textBox_file.Text = file;
        }
    }
}
