/*
 * A user control that compares up to five selected map features side by side, each in its own
 * property grid, and marks every manually editable attribute shared by all their layers as same or
 * different across them. The public FillFeatures reads the current map selection, and
 * RefreshAttributes rebuilds from the features already shown. Both pass (layer, feature) pairs to
 * the private FillFeatures, which classifies the attributes, can add a geometry intersection row
 * and creates one CompareFeature grid per pair. Each grid watches its layer and asks the form to
 * remove it on reload, deletion or layer removal. Entering a grid highlights its geometry on the
 * map through ShapeElement.
 */
using System.ComponentModel;
using System.Data;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class CompareAttributesForm : UserControl
{
    /// <summary>
    /// Supplies the feature layers, the selection and editing events, map refresh and zoom.
    /// </summary>
    private readonly MapViewerManager main;
    /// <summary>
    /// Unscaled width in pixels, 0 until set. The setter writes this value unchanged to grids
    /// already shown, while new grids get it multiplied by the DPI scaling.
    /// </summary>
    private int controlWidth;
    /// <summary>
    /// Map highlight graphic whose geometry is the entered grid's feature geometry, or null when
    /// nothing is highlighted.
    /// </summary>
    public readonly ShapeElement ShapeElement;

    /// <summary>
    /// Grid the user last entered; reset to null by Clear and when that grid is removed.
    /// </summary>
    private CompareFeature? selectedCompareFeature;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ControlWidth
    {
        get { return controlWidth; }
        set
        {
            controlWidth = value;
            foreach (var c in flowLayoutPanel1.Controls)
                ((Control)c).Width = controlWidth;
        }
    }

    /// <summary>
    /// Cast throws unless flowLayoutPanel1 holds only CompareFeature controls; only the private
    /// FillFeatures adds controls to it.
    /// </summary>
    private IEnumerable<CompareFeature> compareFeatures
    {
        get { return flowLayoutPanel1.Controls.Cast<CompareFeature>(); }
    }

    /// <summary>
    /// Setting a different value raises CheckedChanged, which subscribes to or unsubscribes from
    /// selection changes and, when checked, refills at once.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool GetSelection
    {
        get { return checkBoxGetSelection.Checked; }
        set { checkBoxGetSelection.Checked = value; }
    }

    /// <summary>
    /// Changing the value raises CheckedChanged, which refills the grids from the current map
    /// selection.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool CheckIntersection
    {
        get { return checkBoxCompareGeometries.Checked; }
        set { checkBoxCompareGeometries.Checked = value; }
    }

    /// <summary>
    /// The editing subscription made here is removed again in OnDisposed.
    /// </summary>
    public CompareAttributesForm(MapViewerManager main)
    {
        InitializeComponent();
        this.main = main;

        // Starts with no geometry and draws with the viewer's highlight symbology.
        ShapeElement = new ShapeElement("CompareFeature", null!, this.main.ViewingSettings.HighlightSymbology);

        this.main.FeatureLayerEditingChangedEvent += Main_OnFeatureLayerEditingChangedEvent;
        Disposed += OnDisposed;
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    /// <summary>
    /// Rebuilds the shown grids so that each property's read-only state follows the layer's new
    /// editing state.
    /// </summary>
    private void Main_OnFeatureLayerEditingChangedEvent (MapViewerManager mapViewerManager,
        FeatureLayer[] layers)
    {
        RefreshAttributes();
    }

    /// <summary>
    /// Disposing each grid also detaches its layer listeners. The grids are copied to a list first,
    /// because disposing a WinForms control removes it from the collection being enumerated.
    /// </summary>
    private void Clear()
    {
        selectedCompareFeature = null;
        compareFeatures.ToList().ForEach(f => f.Dispose());
        flowLayoutPanel1.Controls.Clear();
        if (ShapeElement != null)
        {
            ShapeElement.geometry = null!;
            main.RefreshMaps(MapRefresh.Graphics);
        }
    }

    /// <summary>
    /// Takes every selected feature of every layer that has a selection. Clear has already run, so
    /// with more than five pairs, for example six, only the warning appears and the panel stays
    /// empty.
    /// </summary>
    public void FillFeatures()
    {
        Clear();

        var layerFeatures = main.FeatureLayers
            .Where(l => l.SelectedFeaturesCount > 0)
            .SelectMany(layer => layer.SelectedFeatures
                .Select(feature => (layer, feature)))
            .ToList();

        var maxFeatures = 5;

        if (layerFeatures.Count > maxFeatures)
        {
            // The box is keyed by the form's type name and can save the user's answer, which lets
            // "do not show again" suppress later warnings.
            var msgBox = WinFormsMessageBoxManager.CreateMessageBox(this.GetType().ToString());
            msgBox.AllowSaveResponse = true;
            msgBox.UseSavedResponse = true;
            msgBox.Text = string.Format(ResLibViewerStrings.MoreThanMaxCountFeaturesSelected, maxFeatures);
            msgBox.Icon = MessageBoxExIcon.Warning;
            msgBox.Caption = ResLibViewerStrings.Compare_Attributes;
            msgBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
            msgBox.ShowDialog();
        }
        else
        {
            FillFeatures(layerFeatures);
        }
    }

    private void RefreshAttributes()
    {
        // Keeps only features that are still valid and whose layer is still in the table of
        // contents. It is captured before Clear, because Clear disposes the grids this list is
        // read from.
        var layerFeatures = compareFeatures.Where(f => f.Feature.IsValid() && f.Layer.IsCurrentlyInToc).Select(f =>(f.Layer, f.Feature))
            .ToList();

        Clear();
        FillFeatures(layerFeatures);
    }

    /// <summary>
    /// An empty list leaves the panel empty. Attribute names are lowercased so that columns match
    /// across layers regardless of case.
    /// </summary>
    private void FillFeatures(List<(FeatureLayer layer, FeatureRow feature)> layerFeatures)
    {
        if(layerFeatures.Count > 0)
        {
            List<FeatureLayer> layers = layerFeatures.Select(f => f.layer).Distinct().ToList();

            // Starts from the first layer's manually editable columns in that layer's order and
            // then drops any name that is missing from an editable column of another layer.
            var commonAttributes = layers[0].Columns.Where(c => layers[0].FeatureTable.AllowManualEditing(c.Ordinal))
                .Select(c => c.ColumnName.ToLower()).ToList();
            foreach (FeatureLayer fl in layers.Skip(1))
            {
                UniqueList<string> layerAttributes = new UniqueList<string>();
                layerAttributes.AddRange(fl.Columns.Where(c => fl.FeatureTable.AllowManualEditing(c.Ordinal))
                        .Select(c => c.ColumnName.ToLower()));
                // Iterates over a copy because the loop removes entries from the list it is
                // filtering.
                foreach (var attr in commonAttributes.ToArray())
                {
                    if (! layerAttributes.Contains(attr))
                        commonAttributes.Remove(attr);
                }
            }

            UniqueList<string> notCompatibleAttributes = new UniqueList<string>();
            UniqueList<string> sameAttributes = new UniqueList<string>();
            // Each common attribute falls into exactly one list. For example, values "A", "A", "B"
            // make it different, and with a single feature every attribute counts as the same.
            foreach (var attribute in commonAttributes)
            {
                var isSame = compareWithFirst(layerFeatures, attribute);
                if (isSame)
                {
                    sameAttributes.Add(attribute);
                }
                else
                {
                    notCompatibleAttributes.Add(attribute);
                }
            }

            DGeometry? intersection = null;
            // The intersection is folded pairwise as ((g0 ∩ g1) ∩ g2) and so on. With one feature
            // it stays null, so the grid's intersection row reads none.
            if (checkBoxCompareGeometries.Checked && layerFeatures.Count > 1)
            {
                intersection = layerFeatures[0].feature.Geometry;
                foreach (var layerFeature in layerFeatures.Skip(1))
                {
                    intersection = GeometryOperator.ComputeIntersection(intersection,
                        layerFeature.feature.Geometry);
                }
            }
            foreach (var layerFeature in layerFeatures)
            {
                var compareFeature = new CompareFeature(this, layerFeature.layer, layerFeature.feature, ControlWidth, sameAttributes, notCompatibleAttributes,
                    checkBoxCompareGeometries.Checked, intersection);
                flowLayoutPanel1.Controls.Add(compareFeature);
                // Entering a grid makes it the selected one and moves the highlight to its
                // feature.
                compareFeature.Enter += PropertyGrid_OnEnter;
            }

            // Compares the string form of each value with the first feature's and stops at the
            // first mismatch.
            bool compareWithFirst(List<(FeatureLayer layer, FeatureRow feature)> layerFeatures, string attribute)
            {
                var result = true;
                var valueString = layerFeatures[0].feature[attribute].ToString();
                foreach (var layerFeature in layerFeatures.Skip(1))
                {
                    if (valueString != layerFeature.feature[attribute].ToString())
                    {
                        result = false;
                        break;
                    }
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Clears the highlight only when the grid being removed is the selected one and a geometry is
    /// shown. Dispose then detaches the grid's layer listeners.
    /// </summary>
    private void Remove(CompareFeature compareFeature)
    {
        if (compareFeature == selectedCompareFeature)
        {
            if(ShapeElement.geometry != null!) 
            {
                ShapeElement.geometry = null!;
                main.RefreshMaps(MapRefresh.Graphics);   
            }
            selectedCompareFeature = null;
        }
        compareFeature.Dispose();
        flowLayoutPanel1.Controls.Remove(compareFeature);
    }


    private void PropertyGrid_OnEnter(object? sender, EventArgs e)
    {
        // The sender is always a CompareFeature, because only those grids subscribe to this
        // handler.
        selectedCompareFeature = (CompareFeature)sender!;
        RefreshShapeElementGeometry();
    }

    private void toolStripButtonRefresh_Click(object? sender, EventArgs e)
    {
        RefreshAttributes();
    }

    /// <summary>
    /// Grows in 10-pixel steps while the width is below 400. Starting from 390 it stops at 400, but
    /// a width of 395 would go to 405.
    /// </summary>
    private void toolStripButtonWider_Click(object? sender, EventArgs e)
    {
        if (ControlWidth < 400)
            ControlWidth += 10;
    }

    /// <summary>
    /// Shrinks in 10-pixel steps while the width is above 60, so 70 becomes 60 and then stays
    /// there.
    /// </summary>
    private void toolStripButtonSmaller_Click(object? sender, EventArgs e)
    {
        if (ControlWidth > 60)
            ControlWidth -= 10;
    }

    /// <summary>
    /// Wired to buttonUpdate. It replaces the grids with the current map selection.
    /// </summary>
    private void toolStripButtonFill_Click(object? sender, EventArgs e)
    {
        FillFeatures();
    }

    private void checkBoxGetSelection_CheckedChanged(object? sender, EventArgs e)
    {
        // Checking the box subscribes and fills at once. Unchecking only unsubscribes and leaves
        // the current grids in place.
        if (checkBoxGetSelection.Checked)
        {
            main.FeatureSelectionChangedEvent += Main_FeatureSelectionChangedEvent;
            FillFeatures();
        }
        else
        {
            main.FeatureSelectionChangedEvent -= Main_FeatureSelectionChangedEvent;
        }
    }

    /// <summary>
    /// Shows the selected grid's geometry, or none, and redraws only the map graphics.
    /// </summary>
    public void RefreshShapeElementGeometry()
    {
        if (selectedCompareFeature != null)
            ShapeElement.geometry = selectedCompareFeature.Feature.Geometry;
        else
            ShapeElement.geometry = null!;
        main.RefreshMaps(MapRefresh.Graphics);
    }

    /// <summary>
    /// Property grid for one feature. The IProperties callbacks it implements are empty.
    /// </summary>
    private class CompareFeature : PropertyGrid, IProperties
    {
        public readonly FeatureRow Feature;
        public readonly FeatureLayer Layer;
        private readonly CompareAttributesForm compareAttributesForm;

        public CompareFeature(CompareAttributesForm compareAttributesForm, FeatureLayer layer, FeatureRow feature, int controlWidth, UniqueList<string> sameCols,
            UniqueList<string> diffCols, bool intersectGeometry, DGeometry? intersection)
        {
            this.Layer = layer;
            Feature = feature;
            this.compareAttributesForm = compareAttributesForm;
            PropertySort = PropertySort.Categorized;
            HelpVisible = false;
            ToolbarVisible = false;
            AutoSize = false;

            // The bag receives every column of the layer's table, including columns that are not
            // compared, and each is labeled by its comparison result.
            var bag = new PropBag();
            AddDirectBagProperties(bag, this, this.Layer, Feature,
                sameCols, diffCols, null);

            // Names the parts of the intersection: polygon, line, and for points whether any
            // intersection point lies on a start or end point of this feature's lines. Plain point
            // is shown only if neither applies. For example, two lines meeting at the end of the
            // first show end point in the first grid.
            if (intersectGeometry)
            {
                List<string> intersectGeometryType = new List<string> ();
                if (intersection?.GetPolygonComponents() != null)
                {
                    intersectGeometryType.Add(ResLibViewerStrings.Polygon);
                }
                if (intersection?.GetLineComponents() != null)
                {
                    intersectGeometryType.Add(ResLibViewerStrings.Line);
                }
                if (intersection?.GetPointComponents() is { } multiPoint)
                {
                    var addPoint = false;
                    if (feature.Geometry.ToPolyline(true, false)?.Lines.Any(p => GeometryOperator.Intersects(multiPoint,new DPoint(p.StartPoint,p.SpatRef),GeoOpCheckMode.Simple)) == true)
                    {
                        addPoint = true;
                        intersectGeometryType.Add(ResLibGoStrings.Start_Point);
                    }
                    if (feature.Geometry.ToPolyline(true, false)?.Lines.Any(p => GeometryOperator.Intersects(multiPoint,new DPoint(p.EndPoint,p.SpatRef),GeoOpCheckMode.Simple)) == true)
                    {
                        addPoint = true;
                        intersectGeometryType.Add(ResLibGoStrings.End_Point);
                    }

                    if (! addPoint)
                        intersectGeometryType.Add(ResLibViewerStrings.Point);
                }
                // Falls back to the none text when the intersection has no polygon, line or point
                // part, including when it is null.
                var geometryString = ResLibViewerStrings.None_f;
                if (intersectGeometryType.Count > 0)
                {
                    geometryString = string.Join(", ", intersectGeometryType);
                }
                bag.addProperty(this, "Intersection", ResLibGoStrings.Intersection, 
                    ResLibGoStrings.Geometry, "Geometry", typeof(string), geometryString, true, false);
                
            }
            SelectedObject = bag;
            // Allows 16 pixels per row, counting properties, category headers and 8 extra rows.
            // For example, 10 properties in 2 categories at scaling 1 give (8 + 2 + 10) × 16 =
            // 320.
            Height = (int)((8 +
                           (bag.PropSpecs.Values.Select(p => p.CategoryKey).Distinct().Count() +
                            bag.PropSpecs.Count)) *  16 * GuiHelpers.DpiScaling);
            Width = (int)(controlWidth * GuiHelpers.DpiScaling);
            // Both handlers are detached in Dispose through RemoveListener.
            this.Layer.Changed += Layer_Changed;
            this.Layer.LayerRemovingEvent += Layer_OnLayerRemovingEvent;
        }

        /// <summary>
        /// Works on a copy of the column array. If an order array of the same length is given, a
        /// copy of that array is used as sort keys, so the caller's array is left unchanged; the
        /// only call passes null and keeps table order. Columns are matched by lowercase name and
        /// shown read-only while the layer is not being edited.
        /// </summary>
        private static void AddDirectBagProperties(PropBag bag,
            IProperties properties, FeatureLayer featureLayer, FeatureRow row,
            UniqueList<string> sameCols, UniqueList<string> diffCols, int[]? attributeOrder = null)
        {
            var table = featureLayer.FeatureTable;
            var cols = new DataColumn[table.Columns.Count];
            table.Columns.CopyTo(cols, 0);
            if (attributeOrder != null && table.Columns.Count == attributeOrder.Length)
            {
                var sortedKeysCopy = new int[attributeOrder.Length];
                attributeOrder.CopyTo(sortedKeysCopy, 0);
                Array.Sort(sortedKeysCopy, cols);
            }

            foreach (var fieldDef in cols)
            {
                var compareResult = ResLibViewerStrings.NotComparable;
                if (sameCols.Contains(fieldDef.ColumnName.ToLower()))
                    compareResult = ResLibViewerStrings.Same;
                else if(diffCols.Contains(fieldDef.ColumnName.ToLower()))
                    compareResult = ResLibViewerStrings._different_;
                FeatureRowPropBagHelpers.AddDirectBagProperty(bag, properties, featureLayer, row, fieldDef,
                    ! featureLayer.Editing, compareResult);
            }
        }

        private void Layer_Changed(FeatureLayerChanges changes)
        {
            // A complete reload or the deletion of this feature removes the grid, while an edit of
            // the feature only repaints it.
            if (changes.IsCompleteReload || 
                (changes.DeletedFeatures != null && changes.DeletedFeatures.Contains(this.Feature)))
            {
                compareAttributesForm.Remove(this);
            }
            else if ((changes.ChangedFeatures != null &&
                      changes.ChangedFeatures.Contains(this.Feature)))
            {
                Update();
                Refresh();
            }
        }

        private void Layer_OnLayerRemovingEvent(object? sender, EventArgs e)
        {
            // Detaches the bag from the grid before the grid is removed and disposed.
            SelectedObject = null!;
            compareAttributesForm.Remove(this);
        }

        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
        }

        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }

        private void RemoveListener()
        {
            Layer.LayerRemovingEvent -= Layer_OnLayerRemovingEvent;
            Layer.Changed -= Layer_Changed;
        }

        /// <summary>
        /// Detaching the listeners here keeps the layer from calling into a grid that has already
        /// been removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveListener();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Subscribed only while GetSelection is checked, and it refills the grids from the new
    /// selection.
    /// </summary>
    private void Main_FeatureSelectionChangedEvent(MapViewerManager manager, BaseLayer[] featurelayers)
    {
        FillFeatures();
    }

    /// <summary>
    /// Unsubscribes from selection changes only while the checkbox is checked, which matches when
    /// the subscription exists.
    /// </summary>
    protected void OnDisposed(object? sender, EventArgs e)
    {
        if (checkBoxGetSelection.Checked)
        {
            main.FeatureSelectionChangedEvent -= Main_FeatureSelectionChangedEvent;
        }

        main.FeatureLayerEditingChangedEvent -= Main_OnFeatureLayerEditingChangedEvent;
    }

    private void buttonZoomPan_Click(object? sender, EventArgs e)
    {
        // Zooms only when a grid is selected and its feature has a geometry.
        if (selectedCompareFeature?.Feature.Geometry != null!)
            main.ZoomTo(selectedCompareFeature.Layer, selectedCompareFeature.Feature);
    }

    /// <summary>
    /// Toggling rebuilds from the current map selection, not from the features already shown.
    /// </summary>
    private void checkBoxCompareGeometries_CheckedChanged(object? sender, EventArgs e)
    {
        FillFeatures();
    }
}
