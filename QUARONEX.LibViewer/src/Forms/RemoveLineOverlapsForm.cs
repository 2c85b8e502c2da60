/*
 * Lets the user pick editable polyline layers and an optional extent, then trims overlapping parts
 * out of their line features. The layer picker fills featLayers, and the start handler reads it
 * together with the extent control to gather candidate rows. It opens edit sessions where needed
 * and passes the rows to RemoveOverlaps inside a BeginUpdate/EndUpdate pair on the map manager.
 * RemoveOverlaps rewrites or deletes features in place and shrinks the list it is given as it
 * deletes, and the start handler uses that shrinkage plus the returned set to count changes. An
 * optional pass then breaks multipart results into single-part features.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class RemoveLineOverlapsForm : Form
    {
        /// <summary>
        /// Map manager that supplies the layer tree, the spatial references, update batching and
        /// the close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Layers chosen in the picker; setFeatureLayer clears and refills it on each OK, and the
        /// start handler refuses to run while it is empty.
        /// </summary>
        private readonly List<FeatureLayer> featLayers=new List<FeatureLayer>();
        public RemoveLineOverlapsForm(MapViewerManager main)
        {
            InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            // Must run after main is assigned, since it reads main's spatial reference.
            extentControl1.Initialize(this.main, this.main.SpatialReference);

            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());

        }
        private void button_start_Click(object sender, EventArgs e)
        {
            if (featLayers.Count == 0)
            {
                MessageBoxEx.Show(
                    ResLibViewerStrings.Check_your_input_,
                    Text,
                    icon: MessageBoxExIcon.Exclamation);
                return;
            }
            Extent? extent;
            // Any exception from GetExtent is treated as an invalid entry and aborts the run; a
            // null result instead means no spatial filter is applied below.
            try
            {
                extent = extentControl1.GetExtent();
            }
            catch
            {
                MessageBoxEx.Show(
                    ResLibViewerStrings.Invalid_Extent_entered,
                    Text,
                    icon: MessageBoxExIcon.Exclamation);
                return;
            }
            try
            {
                List<FeatureRow> fr = new List<FeatureRow>();
                bool editStarted = false;
                foreach (FeatureLayer fl in featLayers)
                {
                    // With an extent, only polyline rows whose geometry hit-tests it are taken;
                    // without one every row is added, and RemoveOverlaps later skips any geometry
                    // that is not a polyline.
                    if (extent != null)
                    {
                        foreach (FeatureRow row in fl)
                        {
                            if (row.Geometry is DPolyline && (row.Geometry.HitTest(extent.Value)))
                            {
                                fr.Add(row);
                            }
                        }
                    }
                    else
                    {
                        fr.AddRange(fl);
                    }
                    // Edit sessions are opened for every selected layer before the empty check
                    // below, and they are not closed when no features are found.
                    if (!fl.Editing)
                    {
                        editStarted = true;
                        fl.StartEditing( true);
                    }
                }
                // The notice is shown once, however many layers started editing.
                if (editStarted)
                {
                    MessageBoxEx.Show(
                        ResLibViewerStrings.Starting_Edit_Session_,
                        Text,
                        icon: MessageBoxExIcon.Information);
                }
                if (fr.Count == 0)
                {
                    MessageBoxEx.Show(
                        ResLibViewerStrings.No_features_found,
                        Text,
                        icon: MessageBoxExIcon.Information);
                    return;
                }


                main.BeginUpdate();
                try
                {
                    // RemoveOverlaps removes deleted rows from fr, so count minus fr.Count is the
                    // number deleted, and the size of the returned set is added to that; e.g. 10
                    // rows, 2 deleted and a returned set of 4 entries gives 10 - 8 + 4 = 6.
                    int count = fr.Count;
                    UniqueList<FeatureRow> unchangedFeatures = RemoveOverlaps(fr);
                    count -= fr.Count;
                    count += unchangedFeatures.Count;

                    // Only valid features from the returned set are split; a polyline with three
                    // parts keeps part 0 on the original row and gets two new rows with copied
                    // attributes, adding 2 to count.
                    if (checkBoxPreventMultipart.Checked)
                    {
                        foreach (FeatureRow feat in unchangedFeatures.Where(f=>f.IsValid()))
                        {
                            if (feat.Geometry is DPolyline line && line.Lines.Length > 1)
                            {
                                feat.Geometry = new DPolyline(line.Lines[0]);
                                for (int i = 1; i < line.Lines.Length; i++)
                                {
                                    FeatureRow newFeat = feat.FeatureTable.CreateAndAttachNewFeature();
                                    newFeat.Geometry = new DPolyline(line.Lines[i]);
                                    FeatureTableHelpers.CopyAttributes(feat, newFeat);
                                    count++;
                                }
                            }
                        }
                    }

                    MessageBoxEx.Show(
                        string.Format(ResLibViewerStrings.Number_of_adjusted_geometries___0_, count),
                        Text,
                        icon: MessageBoxExIcon.Information);
                    // Without this setting the form stays open for another run.
                    if(main.OtherSettings.CloseToolWindowsOnSuccess)
                    {
                        Close();
                    }
                }
                finally
                {
                    main.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than shown; EndUpdate has already run through the
                // finally block.
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// For each polyline feature, splits every part against the parts of all features after it
        /// in the list, keeps the pieces SplitPath returns as its result, and writes them back as
        /// the new geometry. Each pair is examined once, from the earlier feature's side, so a
        /// later feature is never split against an earlier one. Features left with no pieces are
        /// deleted from their table and removed from inputFeatures. The returned set holds features
        /// for which SplitPath gave a second output, plus the deleted ones.
        /// </summary>
        private UniqueList<FeatureRow> RemoveOverlaps(List<FeatureRow> inputFeatures)
        {
            UniqueList<FeatureRow> unchangedFeatures = new UniqueList<FeatureRow>();
            using (ProcessInfo.Create(out var pi, ResLibViewerStrings.Removing_Overlaps))
            {
                // Pbc may be null, and then no progress scope is created; a using block on null is
                // allowed.
                using (pi.Pbc?.Create(Text, ProgressStyle.Continues))
                {

                    for (int i = 0; i < inputFeatures.Count; i++)
                    {
                        if (inputFeatures[i].Geometry is DPolyline outLine)
                        {
                            List<DLine> outLines = new List<DLine>(outLine.GeometryCount);
                            foreach (DLine line in outLine.Lines)
                            {
                                SplitInfo si = new SplitInfo(line);
                                // Intersections with all later features accumulate into si, so
                                // SplitPath below sees them together.
                                for (int j = i + 1; j < inputFeatures.Count; j++)
                                {
                                    if (inputFeatures[j].Geometry is DPolyline inLine)
                                    {
                                        foreach (DLine line2 in inLine.Lines)
                                        {
                                            SplitInfo.ComputeIntersections(si, new SplitInfo(line2), false);
                                        }
                                    }
                                }

                                // A non-null b only flags the feature for the returned set; only
                                // the parts of a are kept.
                                DPolyline a = si.SplitPath(false, out DPolyline b);
                                if (b != null)
                                {
                                    unchangedFeatures.Add(inputFeatures[i]);
                                }
                                if (a != null)
                                {
                                    outLines.AddRange(a.Lines);
                                }
                            }
                            // Removing at i and then decrementing i keeps the loop from skipping
                            // the element that shifts into position i.
                            if (outLines.Count == 0)
                            {
                                unchangedFeatures.Add(inputFeatures[i]);
                                inputFeatures[i].FeatureTable.DeleteFeatures(new FeatureRow[] { inputFeatures[i] });
                                inputFeatures.RemoveAt(i);
                                i--;
                            }
                            else
                            {
                                // Kept pieces from all of the feature's original parts are
                                // combined into one polyline.
                                inputFeatures[i].Geometry = new DPolyline(outLines.ToImmutableArray());
                            }
                        }
                    }
                }
            }
            return unchangedFeatures;
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The picker offers only feature layers that can start an edit session and hold
            // polylines.
            RootWrappedObjectNode wr = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PredicateLayerClassifier(l => l is FeatureLayer fl && fl.IsEditSessionPossible && fl.ShapeType == GeometryType.Polyline));

            SelectFromTreeForm stf = new SelectFromTreeForm(
                ResLibViewerStrings.Select_Layer,
                wr,
                SelectFromTreeMode.Multi,
                1,
                100,
                featLayers.ToArray());
            if (GuiHelpers.ShowDialogEx(stf) == DialogResult.OK)
            {
                setFeatureLayer(stf.SelectedObjects);
            }

        }

        /// <summary>
        /// Replaces the selection rather than adding to it; the text box lists each layer name
        /// followed by "; ".
        /// </summary>
        private void setFeatureLayer(object[] layers)
        {
            featLayers.Clear();
            textBox_SelectedLayer.Text = "";
            foreach (FeatureLayer fl in layers.Cast<FeatureLayer>())
            {
                // Warns when a layer's spatial reference differs from the data layer reference and
                // a transform is possible; the box can save a "do not show again" response, and
                // the layer is added either way.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(main.DataLayerSpatialReference, fl.SpatialReference))
                {
                    var wfmb = WinFormsMessageBoxManager.CreateMessageBox(
                        ResLibViewerStrings.TopologyInDifferentSpatRefWarning);
                    wfmb.AllowSaveResponse = true;
                    wfmb.UseSavedResponse = true;
                    wfmb.Text = ResLibViewerStrings.TopologyInDifferentSpatRefWarning;
                    wfmb.Icon = MessageBoxExIcon.Asterisk;
                    wfmb.Caption = Text;
                    wfmb.SaveResponseText=ResLibViewerStrings.Do_not_show_again_;
                    wfmb.ShowDialog();
                }

                textBox_SelectedLayer.Text += fl.NameInTOC + "; ";
                featLayers.Add(fl);
            }
            Refresh();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Sets Cancel before closing so a caller using ShowDialog receives the cancel result.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

    }
}
