/*
 * Changes the feature selection of one or more source feature layers to the features that stand in
 * a chosen spatial relation to the geometries of a location layer, which is either a feature layer
 * or a graphics element layer. The constructor and the two layer pickers fill the stored layers
 * through setSourceLayers and setOtherLayer, which also enable the outline options only for
 * polygon geometry. On Select, the handler checks the inputs and builds the list of location
 * geometries, applying outline, buffer and union in that order. For each source layer it then
 * builds a GeometryRelateGroups, tests every source item inside main.Run with a progress bar and
 * applies the result with SetFeatureSelection. SelectionChanging is raised before drawing is
 * suspended, and SelectionChanged follows in the finally block with the summed count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SelectByLocationForm : Form
    {
        /// <summary>
        /// Raised after all input checks pass and before any source layer's selection is touched.
        /// </summary>
        public delegate void SelectionChangingEventHandler(Object sender);
        /// <summary>
        /// selectionCount is the sum of the SetFeatureSelection results over every source layer
        /// that reached the execute phase.
        /// </summary>
        public delegate void SelectionChangedEventHandler(Object sender, int selectionCount);

        public event SelectionChangingEventHandler SelectionChanging;
        public event SelectionChangedEventHandler SelectionChanged;

        private readonly MapViewerManager main;
        /// <summary>
        /// Null or empty blocks the Select button with a warning.
        /// </summary>
        private FeatureLayer[] sourceLayers;
        /// <summary>
        /// Holds whatever the location picker returned, so it can be a FeatureLayer or a
        /// GraphicsElementLayer.
        /// </summary>
        private BaseLayer otherlayer;

        /// <summary>
        /// Passing source layers fixes them by hiding the source picker. With no arguments the
        /// params array is empty rather than null, so the picker stays visible and the layer text
        /// is empty.
        /// </summary>
        public SelectByLocationForm(MapViewerManager main, params FeatureLayer[] sourceLayers)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            this.setSourceLayers(sourceLayers);
            if (sourceLayers != null && sourceLayers.Length > 0)
            {
                this.buttonSelectSourceLayer.Visible = false;
            }
            this.comboBoxRelation.DisplayMember = "Name";
            this.comboBoxRelation.ValueMember = "Value";
            // ValueMember "Value" makes SelectedValue the GeometryRelation itself, which
            // button_Select_Click casts and comboBoxRelation_SelectedIndexChanged tests.
            this.comboBoxRelation.DataSource = QUARONEX.LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<GeometryRelation>().GetLocVals();
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        private void button_Select_Click(object sender, EventArgs e)
        {
            if (this.otherlayer == null || this.sourceLayers == null || this.sourceLayers.Length == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Select_layer_first, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            // A zero buffer means no buffering at all, because every later buffer step is guarded
            // by buffer != 0.
            double buffer = 0d;
            if (this.checkBox_Buffer.Checked)
            {
                if (!Double.TryParse(this.textBox_buffersize.Text, out buffer))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                // The entered size is treated as metres. For a geographic reference it becomes
                // degrees, so 1000 becomes about 0.00898. Otherwise it is divided by the linear
                // unit, so with 0.3048 per unit 1000 becomes about 3280.8. Without a spatial
                // reference the number is used as typed.
                if (this.main.SpatialReference != null)
                {
                    if (this.main.SpatialReference.IsGeographic())
                    {
                        buffer /= 111319.49079327358; // This is of course only an approximation, get over it ...
                    }
                    else
                    {
                        buffer /= this.main.SpatialReference.GetLinearUnits();
                    }
                }
            }

            GeometryRelation relation = (GeometryRelation)this.comboBoxRelation.SelectedValue;
            // Normalises the pattern, so "t*f **f ***" becomes "T*F**F***". The null-conditionals
            // keep a null Text from throwing.
            String de9imPattern = this.textBox_DE9IM.Text?.ToUpper()?.Replace(" ", String.Empty);
            // The pattern is only validated when the DE-9IM relation is chosen, yet it is passed
            // to AddRelateGroup for every relation.
            if (relation == GeometryRelation.RelateDE9IM && !GeometryHelpers.IsValidDe9ImPattern(de9imPattern, out String valueError))
            {
                MessageBoxEx.Show(valueError, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // A disabled outline box counts as unchecked even if it still shows a tick from an
            // earlier layer choice.
            Boolean useGeometryOutlinesForSource = this.checkBoxSourceOutlinesOnly.Enabled && this.checkBoxSourceOutlinesOnly.Checked;
            Boolean useGeometryOutlinesForLocation = this.checkBoxLocationOutlinesOnly.Enabled && this.checkBoxLocationOutlinesOnly.Checked;

            GeometryType locationGeoType = default;

            // The row is null for entries that do not come from a feature row, namely the graphics
            // layer geometry and the union result.
            List<(FeatureRow row, DGeometry geom)>
                otherRows = new List<(FeatureRow row, DGeometry geom)>();
            if (this.otherlayer is FeatureLayer other)
            {
                locationGeoType = other.ShapeType;
                IEnumerable<FeatureRow> otherFeats =
                    this.checkBox_selected.Checked ? other.SelectedFeatures : other;
                foreach (var row in otherFeats)
                {
                    if (row.Geometry != null)
                    {
                        var geometry = row.Geometry;
                        // Outlines are taken before buffering, so a buffered polygon outline
                        // becomes a band along the boundary. Any step that yields null drops the
                        // feature silently.
                        if (useGeometryOutlinesForLocation)
                        {
                            geometry = geometry.ToPolyline();
                        }
                        if (geometry != null)
                        {
                            if (buffer != 0d)
                            {
                                geometry = geometry.ComputeBuffered(buffer);
                            }
                            if (geometry != null)
                                otherRows.Add((row, geometry));
                        }
                    }
                }
            }
            else if (this.otherlayer is GraphicsElementLayer otherGel)
            {
                // A graphics layer contributes at most one geometry, computed against the active
                // or first map control's MapInfo.
                var hitTestGeom = otherGel.GetHitTestGeometry(this.main.GetActiveOrFirstMapControl()?.MapInfo);
                if (hitTestGeom != null)
                {
                    locationGeoType = hitTestGeom.GeoType;
                    if (useGeometryOutlinesForLocation)
                    {
                        hitTestGeom = hitTestGeom.ToPolyline();
                    }
                    if (hitTestGeom != null)
                    {
                        if (buffer != 0d)
                        {
                            hitTestGeom = hitTestGeom.ComputeBuffered(buffer);
                        }
                        if (hitTestGeom != null)
                            otherRows.Add((null, hitTestGeom));
                    }
                }
            }

            // GeometryType values below Polygon are not areas, so they have no outline to take.
            if (useGeometryOutlinesForLocation && locationGeoType < GeometryType.Polygon)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Can_not_use_outline_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // The warning depends on whether only selected location features were used.
            if(otherRows.Count == 0)
            {
                if (this.checkBox_selected.Checked)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Location_Layer_does_not_contain_valid_features_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }
                return;
            }

            int selectionCount = 0;
            List<String> messages = new List<string>();

            // Drawing is suspended from here, and the finally block both resumes it and raises
            // SelectionChanged. Listeners therefore get a paired call even on cancel or error.
            this.SelectionChanging?.Invoke(this);
            this.main.SuspendDrawing();
            try
            {
                if(this.checkBoxUnion.Checked)
                {
                    // All location geometries are merged into one entry with a null row. If the
                    // union returns null, the list is left empty.
                    var geomList = otherRows.Select(t => t.geom).ToList();
                    var unionGeom = this.main.Run(this.Text, processInfo =>
                    {
                        using (processInfo.Pbc?.Create(ResLibViewerStrings.Computing_Union_Geometries___, ProgressStyle.Marquee))
                        {
                            return GeometryOperator.ComputeUnaryUnion(processInfo, geomList);
                        }
                    });
                    otherRows.Clear();
                    if (unionGeom != null)
                        otherRows.Add((null, unionGeom));
                }

                // Re-describes the location geometries as they are now: outlines are polylines,
                // and a positive buffer yields polygons. The buffer check comes second, so it wins
                // when both apply.
                if (useGeometryOutlinesForLocation) // --> Location Layer
                {
                    locationGeoType = GeometryType.Polyline;
                }
                if (buffer > 0d)
                { // --> Location Layer
                    locationGeoType = GeometryType.MultiPolygon;
                }

                // Each source layer gets its own groups object, disposed at the end of that
                // iteration by the using declaration.
                foreach(FeatureLayer sourceLayer in sourceLayers)
                {
                    // PHASE I: Prepare

                    using var groups =
                        new GeometryRelateGroups<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>>();
                    var coordinateTolerance = this.main.CoordinatePrecision.PointsIdenticalTol;
                    var docGroup = ProcessGeometriesHelper.CreateGroupEx(otherRows,
                        t => new ItemWithGeometry<FeatureRow>(t.row, t.geom), false, true, true);
                    // Any is the default and matches the radio button checked in the designer.
                    var geometryRelateMode = GeometryRelateMode.Any;
                    if (this.radRelNone.Checked)
                        geometryRelateMode = GeometryRelateMode.None;
                    else if (this.radRelAll.Checked)
                        geometryRelateMode = GeometryRelateMode.All;

                    var geometryType = sourceLayer.ShapeType;
                    // An unsuitable layer is reported and skipped so the remaining layers still
                    // run.
                    if (useGeometryOutlinesForSource && geometryType < GeometryType.Polygon)
                    {
                        messages.Add(sourceLayer.Name + ": " + ResLibViewerStrings.Can_not_use_outline_);
                        continue;
                    }
                    if (useGeometryOutlinesForSource)
                    {
                        geometryType = GeometryType.Polyline;
                    }

                    IProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> mainGroup;
                    // When the source is the location layer itself with the same feature set, the
                    // same outline setting, no buffer and no union, both groups hold identical
                    // geometries, so docGroup is reused instead of being built twice.
                    if (sourceLayer == this.otherlayer &&
                        this.checkBoxSelectedSourceFeature.Checked == this.checkBox_selected.Checked &&
                        useGeometryOutlinesForSource == useGeometryOutlinesForLocation &&
                        buffer == 0d &&
                        !checkBoxUnion.Checked)
                    {
                        // This is an optimization, the group is equivalent
                        mainGroup = docGroup;
                    }
                    else
                    {
                        IReadOnlyCollection<FeatureRow> readOnlyCollection =
                            !this.checkBoxSelectedSourceFeature.Checked
                            ? sourceLayer
                            : sourceLayer.SelectedFeatures;

                        // A source outline is taken per feature, and a null geometry stays null.
                        var geometrySelector = useGeometryOutlinesForSource
                            ? new Func<FeatureRow, DGeometry>(f => // --> Source Layer
                                    f.Geometry?.ToPolyline())
                            : f => f.Geometry;
                        mainGroup = ProcessGeometriesHelper.CreateGroup(
                            readOnlyCollection, geometrySelector,
                            false, true, true);
                    }

                    groups.SetMainGroup(mainGroup, geometryType, coordinateTolerance);
                    // A false return means the relation cannot be evaluated for this pair of
                    // geometry types; the layer is reported and skipped.
                    if (!groups.AddRelateGroup(relation, de9imPattern, docGroup, locationGeoType))
                    {
                        messages.Add(sourceLayer.Name + ": " + ResLibViewerStrings.This_relation_not_applicable_for_the_chosen_geometry_types_);
                        continue;
                    }

                    // PHASE II: Execute
                    if (groups.OtherGroupCount > 0)
                    {
                        // checkBoxUnion_CheckedChanged disables this box when union is on, so self
                        // exclusion is then ignored.
                        bool excludeSelf = this.checkBoxExcludeSelf.Enabled && this.checkBoxExcludeSelf.Checked;
                        List<FeatureRow> selection = new List<FeatureRow>();
                        this.main.Run(this.Text, processInfo =>
                        {
                            using IProgressBar pbF = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Continuous);
                            groups.Prepare(processInfo);
                            var mainItems = groups.MainGroup.Items;
                            // Each item advances the bar by an equal share; 200 items give 0.005
                            // each. With no items the division yields infinity, but the loop then
                            // never uses it.
                            double pbFInc = 1d / mainItems.Length;
                            try
                            {
                                using var filterer = groups.CreateFilterer(0);
                                Func<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>, bool> skipFilterer = null;
                                if (excludeSelf)
                                {
                                    // Self exclusion only applies when both layers share one
                                    // FeatureTable. The skip function rejects pairs whose two
                                    // items are the same row object, so a feature never matches
                                    // itself.
                                    if (this.otherlayer is FeatureLayer otherLayer && sourceLayer.FeatureTable == otherLayer.FeatureTable)
                                    {
                                        skipFilterer = (a, b) => !ReferenceEquals(a.Item, b.Item);
                                    }
                                }
                                for (var n = 0; n < mainItems.Length; n++)
                                {
                                    var fRec = mainItems[n];
                                    // The index n must match the item's position in
                                    // MainGroup.Items, because the filterer addresses items by
                                    // index.
                                    if (filterer.IsRelated(n, skipFilterer, geometryRelateMode))
                                    {
                                        selection.Add(fRec.Item);
                                    }
                                    // Cancellation is checked once per item. The catch below
                                    // rethrows it, which abandons this layer and all later ones,
                                    // while earlier layers keep their new selection.
                                    processInfo.ThrowIfCancellationRequested();
                                    pbF?.IncrementProgress(pbFInc);
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // Any other failure only adds a message. The rows collected so far
                                // are still applied to the layer below.
                                messages.Add(sourceLayer.Name + ": " + ex.Message);
                            }
                            return default(Nothing);
                        });

                        // The Add and Remove radio states are passed as flags, and neither is set
                        // when the Select radio is chosen.
                        selectionCount = selectionCount + sourceLayer.SetFeatureSelection(
                            this.radioButtonAdd.Checked,
                            this.radioButtonRemove.Checked,
                            selection);
                    }
                }
                // Messages from all layers are gathered and shown once, after the last layer.
                if (messages.Count > 0)
                {
                    MessageBoxEx.Show(String.Join(Environment.NewLine, messages), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
            catch (Exception ex)
            {
                // Errors that escape the per-layer handling are only logged, with no message box
                // shown to the user.
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.main.ResumeDrawing();
                this.SelectionChanged?.Invoke(this, selectionCount);
            }
        }

        /// <summary>
        /// An empty array enables the outline box, since All is true on an empty set. A null array
        /// leaves the box's enabled state unchanged.
        /// </summary>
        private void setSourceLayers(FeatureLayer[] layers)
        {
            this.sourceLayers = layers;
            if (this.sourceLayers != null)
            {
                this.textBox1.Text = String.Join("; ", this.sourceLayers.Select(l => l.NameInTOC));
                this.checkBoxSourceOutlinesOnly.Enabled = this.sourceLayers.All(l => l.ShapeType >= GeometryType.Polygon);
            }
            else
            {
                this.textBox1.Text = null;
            }
        }

        private void buttonSelectSourceLayer_Click(Object sender, EventArgs e)
        {
            var layers = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.RootLayer, new PredicateLayerClassifier(l => l is FeatureLayer));
            // Multiple selection of at least one feature layer, with the current source layers
            // preselected.
            SelectFromTreeForm frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layers, SelectFromTreeMode.Multiple, 1, int.MaxValue, this.sourceLayers);

            if (frm.ShowDialogEx() == DialogResult.OK)
            {
                this.setSourceLayers(frm.SelectedObjects.OfType<FeatureLayer>().ToArray());
            }
        }

        /// <summary>
        /// The outline option is enabled only for polygon geometry. For a graphics layer this is
        /// judged from its current hit-test geometry, which button_Select_Click computes again.
        /// </summary>
        private void setOtherLayer(BaseLayer _layer)
        {
            this.otherlayer = _layer;
            if (_layer != null)
            {
                this.textBox_SelectedLayer.Text = _layer.NameInTOC;
                if(this.otherlayer is FeatureLayer f)
                {
                    this.checkBoxLocationOutlinesOnly.Enabled = f.ShapeType >= GeometryType.Polygon;
                }else if (this.otherlayer is GraphicsElementLayer g)
                {
                    var geom = g.GetHitTestGeometry(this.main.GetActiveOrFirstMapControl()?.MapInfo);
                    this.checkBoxLocationOutlinesOnly.Enabled = geom != null && geom.GeoType >= GeometryType.Polygon;
                }
            }
            else
            {
                this.textBox_SelectedLayer.Text = null;
            }
            // Restricting to selected location features only makes sense for feature layers.
            this.checkBox_selected.Enabled = this.otherlayer is FeatureLayer;
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The location picker accepts feature layers and graphics element layers, matching the
            // two cases handled on Select.
            var layers = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.RootLayer, new PredicateLayerClassifier(l => l is FeatureLayer || l is GraphicsElementLayer));
            SelectFromTreeForm frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layers, this.otherlayer);

            if (frm.ShowDialogEx() == DialogResult.OK)
            {
                this.setOtherLayer(frm.SelectedObject as BaseLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void checkBox_Buffer_CheckedChanged(object sender, EventArgs e)
        {
            this.textBox_buffersize.Enabled = this.checkBox_Buffer.Checked;
        }

        private void comboBoxRelation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The pattern field and its editor show only for the DE-9IM relation. Hiding them
            // keeps the text, which is still read on Select.
            var showDe9IM = this.comboBoxRelation.SelectedValue is GeometryRelation relation && relation == GeometryRelation.RelateDE9IM;
            this.textBox_DE9IM.Visible = showDe9IM;
            this.buttonAdjustDe9imPattern.Visible = showDe9IM;
        }

        private void checkBoxUnion_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxExcludeSelf.Enabled = !this.checkBoxUnion.Checked;
        }

        private void buttonAdjustDe9imPattern_Click(object sender, EventArgs e)
        {
            // The editor starts from the current text, and only OK writes its pattern back.
            using var dlg = new De9imEditorDialog(this.textBox_DE9IM.Text);
            if (dlg.ShowDialogEx(this) == DialogResult.OK)
            {
                this.textBox_DE9IM.Text = dlg.Pattern;
            }
        }
    }
}
