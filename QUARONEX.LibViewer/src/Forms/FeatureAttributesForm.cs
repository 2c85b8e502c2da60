/*
 * Shows one row of a feature layer in a property grid and lets the user move through rows, clear
 * them, copy values into them from a clicked map feature, or apply predefined values to them.
 * Layer change notifications go through processFeatureLayerChanges and refreshAttributeForms.
 * These either pick a new row through FillFeature or only refresh the grid through RefreshForm.
 * FillFeature rebuilds the PropBag for Feature and sets which toolbar buttons show, based on the
 * layer's editing state and the enabled extensions. SwitchFeature walks the layer's FeatureView in
 * order and wraps around at either end. The nested point tool and the layer subscription are
 * released when the control is disposed.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Control of an attribute form of a feature layer
    /// </summary>
    public class FeatureAttributesForm : UserControl, IProperties, IFeatureAttributesForm
    {
        /// <summary>
        /// Determines the current feature
        /// </summary>
        public FeatureRow Feature { get; private set; }

        /// <summary>
        /// Creates instance of FeatureAttributesForm
        /// </summary>
        /// <param name="_featureLayer"></param>
        public FeatureAttributesForm(FeatureLayer _featureLayer)
        {
            // DPI fixing runs right after the designer layout is built, and the scroll minimum is
            // rescaled only when scaling is not 1.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            if (GuiHelpers.DpiScaling != 1) AutoScrollMinSize = GuiHelpers.GetDpiScaledSize(AutoScrollMinSize);

            layer = _featureLayer;
            main = layer.Main;
            // The helper tool is bound to toolStripButton_select and has no menu item, so that
            // button activates the tool and needs no Click handler of its own.
            pointTool = new SelectFeatureFromLayerHelperTool(layer.Main, toolStripButton_select, null, layer);
            pointTool.PointChanged += pointTool_PointChanged;
            // Height grows 16 pixels per column on top of a 90-pixel base and is capped at 500.
            // For example, at scaling 1, 10 columns give 250 and 30 columns give 570, which is
            // clamped to 500.
            Height = Math.Min((int)GuiHelpers.DpiScaling * (90 + layer.FeatureTable.Columns.Count * 16), 500);
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());

            // Both handlers added here are removed in OnDisposed, so the layer stops calling into
            // the control once it is gone.
            layer.Changed += processFeatureLayerChanges;
            Disposed += OnDisposed;
        }

        /// <summary>
        /// Replaced on every FillFeature and holds the property specs the grid displays.
        /// </summary>
        private PropBag bag;
        private readonly FeatureLayer layer;
        private readonly MapViewerManager main;
        private readonly SelectFeatureFromLayerHelperTool pointTool;

        /// <summary>
        /// Maps change flags to a single refresh level by precedence: any structural change means a
        /// full reload, otherwise a selection change, otherwise an attribute change. For example,
        /// SelectionChanged together with AttributeChanged yields RefreshSelection only.
        /// </summary>
        private void processFeatureLayerChanges(FeatureLayerChanges changes)
        {
            AttributeWindowRefresh refresh = AttributeWindowRefresh.Nothing;

            if (changes.HasAnyOf(
                FeatureLayerChangeFlags.EditingStarted | FeatureLayerChangeFlags.EditingStopped |
                FeatureLayerChangeFlags.ColumnDefinitionChanged | FeatureLayerChangeFlags.ColumnHelperChanged |
                FeatureLayerChangeFlags.FeatureRowDeleted | FeatureLayerChangeFlags.FeatureRowCreated |
                FeatureLayerChangeFlags.FeatureRowReCreated | FeatureLayerChangeFlags.FilterChanged |
                FeatureLayerChangeFlags.FilteredEntriesChanged | FeatureLayerChangeFlags.CompleteReload))
            {
                refresh = AttributeWindowRefresh.ReloadFeatures;
            }
            else
            {
                if (changes.HasFlag(FeatureLayerChangeFlags.SelectionChanged))
                {
                    refresh = AttributeWindowRefresh.RefreshSelection;
                }
                else if (changes.HasFlag(FeatureLayerChangeFlags.AttributeChanged))
                {
                    refresh = AttributeWindowRefresh.RefreshContent;
                }
            }

            if (refresh != AttributeWindowRefresh.Nothing)
            {
                refreshAttributeForms(refresh);
            }
        }

        /// <summary>
        /// Refresh the attribute forms after fill the rows with data.
        /// </summary>
        protected void refreshAttributeForms(AttributeWindowRefresh refresh)
        {
            try
            {
                // When the form follows the selection, an empty selection clears the form. A
                // Feature outside the selection is replaced by the first selected row, and
                // otherwise the form is only refreshed.
                if (main.FeatureEditingSettings.SwitchFeatureAttributesToSelection )
                {
                    if (layer.SelectedFeatures.Count == 0)
                    {
                        FillFeature(null);
                    }
                    else if (Feature == null || !layer.SelectedFeatures.Contains(Feature) )
                    {
                        FillFeature(layer.SelectedFeatures.GetFirst());
                    }
                    else
                    {
                        RefreshForm(refresh);
                    }
                }
                else if (refresh != AttributeWindowRefresh.RefreshSelection)
                {
                    // When the form does not follow the selection, selection-only changes are
                    // ignored because the displayed row stays the same.
                    RefreshForm(refresh);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown because this runs inside the layer's
                // change notification.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Fills the attribute form with the attribute data of an selected feature.
        /// </summary>
        public void FillFeature(FeatureRow feature)
        {
            // A null feature is allowed and produces an empty bag, with the layer name alone as
            // the title.
            Feature = feature;

            // Both editing buttons require the layer to be in edit mode and to permit attribute
            // table editing.
            toolStripButton_ApplyAndNext.Enabled = layer.Editing && layer.AllowAttributeTableEditing;

            toolStripButton_clear.Enabled = layer.Editing && layer.AllowAttributeTableEditing;

            toolStripButton_SwitchFeatureCondition.Available = main.AppConfig.IsExtensionEnabled("AddData");

            // Each separator's visibility is tied to the extension flag of the button it precedes,
            // so a hidden button leaves no stray separator.
            toolStripSeparator_ApplyAndNext.Visible = toolStripButton_ApplyAndNext.Visible = main.AppConfig.IsExtensionEnabled("PredefinedAttributes");

            toolStripSeparator_clear_copy.Visible =toolStripButton_clear.Visible= main.AppConfig.IsExtensionEnabled("BasicFeatureEditTools");
            
            Text = layer.Name + ((Feature != null) ? ": " + Feature : "");

            bag = new PropBag();
            if (Feature != null)
            {
                // Properties are read-only unless the layer is editing and allows attribute table
                // editing. This control is passed as the IProperties callback, and the layer's
                // attribute order controls the row sequence.
                FeatureRowPropBagHelpers.AddDirectBagProperties(bag, this, layer, Feature, !layer.Editing || !layer.AllowAttributeTableEditing, layer.AttributeOrder);
            }

            // Assigning the fresh bag and then refreshing makes the grid drop the previous row's
            // specs.
            propertyGrid1.SelectedObject = bag;
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// The tolerance is the snap distance in pixels times the map's smallest cell size. For
        /// example, 5 pixels times 0.5 map units gives 2.5 units. Only the first row in layer order
        /// that is hit is copied from, because of the break below.
        /// </summary>
        private void pointTool_PointChanged(object sender, DVector2 point, MapControl mapControl)
        {
            try
            {
                foreach (FeatureRow row in layer)
                {
                    if (row.Geometry != null && row.Geometry.HitTest(point, mapControl.Main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize))
                    {
                        main.HighLight(new ShapeElement("Highlight", row.Geometry, main.ViewingSettings.HighlightSymbology));
                        // EndUpdate sits in finally so the update counter stays balanced even if
                        // copying throws.
                        main.BeginUpdate();
                        try
                        {
                            // Maps each column onto itself, keeping only manually editable columns
                            // whose helper does not block copying. A column without a helper is
                            // kept, since the null-conditional yields null, which is not true.
                            var ColumnMapping = layer.FeatureTable.Columns.Cast<DataColumn>()
                            .Where(c => layer.FeatureTable.AllowManualEditing(c.Ordinal) && layer.FeatureTable.GetColumnHelper(c)?.PreventValueCopying != true)
                            .ToDictionary(
                                c => c.ColumnName,
                                c => c.ColumnName
                                );
                            FeatureTableHelpers.CopyAttributes(row, Feature, ColumnMapping);
                        }
                        finally
                        {
                            main.EndUpdate();
                        }
                        propertyGrid1.Refresh();
                        break;
                    }
                }

                // The tool is one-shot: after any click, whether or not it hit a feature, the tool
                // active before it is restored, or the tool is simply deactivated.
                if (pointTool.PreviousTool != null)
                {
                    pointTool.PreviousTool.Activate();
                }
                else
                {
                    pointTool.Deactivate();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Dispose all objects
        /// </summary>
        protected void OnDisposed(object sender, EventArgs e)
        {
            // Undoes the subscriptions made in the constructor before disposing the helper tool.
            layer.Changed -= processFeatureLayerChanges;
            pointTool.PointChanged -= pointTool_PointChanged;
            pointTool.Dispose();
        }

        private void toolStripButton_highlight_Click(object sender, EventArgs e)
        {
            // Only a feature with geometry can be shown. The active or first linked map is
            // recentred on the centre of the feature's extent via CenterAt, and the highlight is
            // drawn even when no map control is found.
            if (Feature?.Geometry != null)
            {
                MapControl mapControl = main.GetActiveOrFirstLinkedMapControl();
                if (mapControl != null)
                {
                    Extent mapExtent = mapControl.MapInfo.Extent;
                    Extent featureExtent = Feature.Geometry.Extent;
                    DVector2 center = featureExtent.Center;
                    ExtentExtensions.CenterAt(ref mapExtent, ref center);
                    mapControl.SetMapExtent(mapExtent);
                }
                main.HighLight(new ShapeElement("Highlight", Feature.Geometry, main.ViewingSettings.HighlightSymbology));
            }
        }

        /// <summary>
        /// Map point tool used for a single click that picks the feature whose attributes are
        /// copied into the current row.
        /// </summary>
        private class SelectFeatureFromLayerHelperTool : PointTool
        {
            /// <summary>
            /// Set in ActivateInternal so the click handler can hand control back to that tool.
            /// </summary>
            public BaseTool PreviousTool;
            private readonly FeatureLayer featureLayer;

            public SelectFeatureFromLayerHelperTool(MapViewerManager _main, ToolStripItem _button,
                ToolStripMenuItem _menuItem, FeatureLayer _featureLayer) : base(_main, _button, _menuItem)
            {
                featureLayer = _featureLayer;
                // Refreshes the map commands so the new tool's button state is evaluated at once.
                main.UpdateMapCommands();
            }

            public override bool AllowKeyShortCut => false;

            /// <summary>
            /// The tool shows only with the BasicFeatureEditTools extension and is enabled only
            /// while its layer is editing and allows attribute table editing.
            /// </summary>
            public override void GetStatus(out bool licensed, out bool available,  out bool visible, out bool enabled)
            {
                //Check if licensing tests fail
                visible = licensed = available = main.AppConfig.IsExtensionEnabled("BasicFeatureEditTools");
             
                //Determines if this command should be active or disabled
                enabled = (featureLayer != null && featureLayer.Editing && featureLayer.AllowAttributeTableEditing);
            }

            protected override void ActivateInternal()
            {
                // Captured before base activation, which is when the active tool changes to this
                // one.
                PreviousTool = main.ActiveTool;
                base.ActivateInternal();
            
            }

            public override Cursor MapCursor => Cursors.Cross;
        }
        #region interface iProperties

        /// <summary>
        /// Called after a property value has been edited.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec name)
        {
        }

        /// <summary>
        /// Before editing the Attribute.
        /// </summary>
        public void PropValueEditing(PropBag.APropSpec name)
        {
        }


        #endregion

        /// <summary>
        /// Candidate rows come from the layer's where clause if one is set. Otherwise, if more than
        /// one row is selected, or the selection lacks Feature, the candidates are the selected
        /// rows and the selection is left unchanged. Otherwise every row in the view qualifies. For
        /// example, with rows A, B and C selected and Feature B, Next moves to C and keeps all
        /// three selected.
        /// </summary>
        private void SwitchFeature(bool previous)
        {
            // updating to new row
            Selection<FeatureRow> additionalConditionalFeatures = null;
            bool setSingleSelection = true;
            if (!string.IsNullOrWhiteSpace(layer.SwitchFeatureCondition))
            {
                additionalConditionalFeatures = new Selection<FeatureRow>();
                additionalConditionalFeatures.SetSelection(false, false, layer.FeatureTable.GetFeatures(layer.SwitchFeatureCondition));
            }
            else if (layer.SelectedFeatures.Count > 1 ||
                    (layer.SelectedFeatures.Count > 0 && !layer.SelectedFeatures.Contains(Feature)))
            {
                additionalConditionalFeatures = layer.SelectedFeatures;
                setSingleSelection = false;
            }

            DataRow newRow = null;
            var dataView = layer.FeatureView;
            if (previous)
            {
                // Keeps the last qualifying row seen before Feature. If Feature is not in the
                // view, this ends on the last qualifying row overall.
                for (int i = 0; i < dataView.Count; i++)
                {
                    var row = dataView[i].Row;
                    if (row != null)
                    {
                        if (row == Feature) break;
                        if (additionalConditionalFeatures == null || additionalConditionalFeatures.Contains((FeatureRow)row))
                            newRow = row;
                    }
                }

                // Wraps around: with qualifying rows A, B and C and Feature A, nothing precedes
                // it, so C is chosen.
                if (newRow == null)
                {
                    for (int i = dataView.Count - 1; i > -1; i--)
                    {
                        var row = dataView[i].Row;
                        if (row != null)
                        {
                            if (additionalConditionalFeatures == null || additionalConditionalFeatures.Contains((FeatureRow)row))
                            {
                                newRow = row;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                bool switchNext = false;
                // The switchNext test comes before the Feature comparison, so Feature itself is
                // never picked and the first qualifying row after it is.
                for (int i = 0; i < dataView.Count; i++)
                {
                    var row = dataView[i].Row;
                    if (row != null)
                    {
                        if (switchNext) //get new row if old row is switched
                        {
                            if (additionalConditionalFeatures == null || additionalConditionalFeatures.Contains((FeatureRow)row))
                            {
                                newRow = row;
                                break;
                            }
                        }
                        if (row == Feature)
                            switchNext = true;
                    }
                }

                // Wraps to the first qualifying row when Feature is last or absent. For example,
                // with A, B and C and Feature C, the result is A. If Feature is the only
                // candidate, the result is Feature itself.
                if (newRow == null || !switchNext)  //if old row is last take first valid row
                {
                    for (int i = 0; i < dataView.Count; i++)
                    {
                        var row = dataView[i].Row;
                        if (row != null)
                        {
                            if (additionalConditionalFeatures == null || additionalConditionalFeatures.Contains((FeatureRow)row))
                            {
                                newRow = row;
                                break;
                            }
                        }
                    }
                }
            }

            // The type test also rejects null, so nothing changes when no candidate exists.
            // Otherwise other layers lose their selection, single selection is set unless the user
            // is moving within a multi-selection, and the map zooms to the row.
            if (newRow is FeatureRow)
            {
                FeatureRow row = (FeatureRow)newRow;
                foreach (var otherFl in main.FeatureLayers)
                {
                    if (otherFl != layer) otherFl.ClearFeatureSelection();
                }
                if (setSingleSelection)
                {
                    layer.SetFeatureSelection(false, false, row);
                }

                FillFeature(row);

                main.ZoomTo(layer, row);
            }
        }

        private void toolStripButton_Prev_Click(object sender, EventArgs e)
        {
            SwitchFeature(true);
        }

        private void toolStripButton_Next_Click(object sender, EventArgs e)
        {
            SwitchFeature(false);
        }

        private void toolStripButton_clear_Click(object sender, EventArgs e)
        {
            // Each manually editable column is set to DBNull if it accepts nulls and to its
            // DefaultValue otherwise. The edits are wrapped in Begin/EndUpdate.
            main.BeginUpdate();
            try
            {
                foreach (DataColumn column in layer.FeatureTable.Columns)
                {
                    if (layer.AllowManualEditing(column.Ordinal))
                    {
                        if (column.AllowDBNull)
                        {
                            Feature[column] = DBNull.Value;
                        }
                        else
                        {
                            Feature[column] = column.DefaultValue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.EndUpdate();
            }
        }

        public void RefreshForm(AttributeWindowRefresh attributeWindowRefresh)
        {
            // A bitwise test, so any value whose bits include RefreshContent rebuilds the bag.
            // Other values only make the grid re-read its current values.
            if ((attributeWindowRefresh & AttributeWindowRefresh.RefreshContent) == AttributeWindowRefresh.RefreshContent)
            {
                FillFeature(Feature);
            }
            else
            {
                propertyGrid1.Refresh();
            }
        }

        private void toolStripButton_ApplyAndNext_Click(object sender, EventArgs e)
        {
            // Drawing stays suspended while the values are applied and the form moves to the next
            // row, and finally resumes it even when either step throws.
            main.SuspendDrawing();
            try
            {
                // The values are applied before the switch because SwitchFeature replaces Feature.
                layer.ApplyPredefinedAttributes(Feature);
                SwitchFeature(false);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }

        public void FeatureAttributesForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Pressing Enter returns focus to the main window.
                main.Form.Focus();
            }
        }

        private void toolStripButton_SwitchFeatureCondition_Click(object sender, EventArgs e)
        {
            // The dialog opens with the current condition. Only OK stores the new clause, which
            // SwitchFeature reads on the next navigation, and a blank clause means no restriction.
            var form = new GetWhereClauseForm(layer, layer.SwitchFeatureCondition, ResLibViewerStrings.Switch_Feature_Condition, GetType().FullName);

            if (form.ShowDialogEx(this) == DialogResult.OK)
            {
                layer.SwitchFeatureCondition = form.WhereClause;
            }
        }

        #region Component Designer generated code

        private IContainer components;
        private PropertyGrid propertyGrid1;
        private ToolStripEx toolStrip1;
        private ToolStripButton toolStripButton_highlight;
        private ToolStripSeparator toolStripSeparator_clear_copy;
        private ToolStripButton toolStripButton_select;
        private Panel panel1;
        private Button btnShowHelp;
        private ToolStripButton toolStripButton_Prev;
        private ToolStripButton toolStripButton_Next;
        private ToolStripSeparator toolStripSeparator_info;
        private ToolStripButton toolStripButton_clear;
        private ToolStripSeparator toolStripSeparator_ApplyAndNext;
        private ToolStripButton toolStripButton_ApplyAndNext;
        private ToolStripSeparator toolStripSeparator_SwitchCond;
        private ToolStripButton toolStripButton_SwitchFeatureCondition;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container before the base control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar in display order and docks the panel and grid using resource-driven
        /// layout. toolStripButton_select has no Click handler here because the point tool drives
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FeatureAttributesForm));
            propertyGrid1 = new PropertyGrid();
            toolStrip1 = new ToolStripEx();
            toolStripButton_Prev = new ToolStripButton();
            toolStripButton_Next = new ToolStripButton();
            toolStripSeparator_ApplyAndNext = new ToolStripSeparator();
            toolStripButton_ApplyAndNext = new ToolStripButton();
            toolStripSeparator_info = new ToolStripSeparator();
            toolStripButton_highlight = new ToolStripButton();
            toolStripSeparator_clear_copy = new ToolStripSeparator();
            toolStripButton_clear = new ToolStripButton();
            toolStripButton_select = new ToolStripButton();
            toolStripSeparator_SwitchCond = new ToolStripSeparator();
            toolStripButton_SwitchFeatureCondition = new ToolStripButton();
            panel1 = new Panel();
            btnShowHelp = new Button();
            toolStrip1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(propertyGrid1, "propertyGrid1");
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.PropertySort = PropertySort.NoSort;
            propertyGrid1.ToolbarVisible = false;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.ImageScalingSize = new Size(24, 24);
            toolStrip1.Items.AddRange(new ToolStripItem[] {
                toolStripButton_Prev,
                toolStripButton_Next,
                toolStripSeparator_ApplyAndNext,
                toolStripButton_ApplyAndNext,
                toolStripSeparator_info,
                toolStripButton_highlight,
                toolStripSeparator_clear_copy,
                toolStripButton_clear,
                toolStripButton_select,
                toolStripSeparator_SwitchCond,
                toolStripButton_SwitchFeatureCondition});
            toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton_Prev
            // 
            toolStripButton_Prev.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Prev.Image = ResLibViewerImages.Back;
            resources.ApplyResources(toolStripButton_Prev, "toolStripButton_Prev");
            toolStripButton_Prev.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Prev.Name = "toolStripButton_Prev";
            toolStripButton_Prev.Click += toolStripButton_Prev_Click;
            // 
            // toolStripButton_Next
            // 
            toolStripButton_Next.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Next.Image = ResLibViewerImages.Forward;
            resources.ApplyResources(toolStripButton_Next, "toolStripButton_Next");
            toolStripButton_Next.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Next.Name = "toolStripButton_Next";
            toolStripButton_Next.Click += toolStripButton_Next_Click;
            // 
            // toolStripSeparator_ApplyAndNext
            // 
            toolStripSeparator_ApplyAndNext.Name = "toolStripSeparator_ApplyAndNext";
            resources.ApplyResources(toolStripSeparator_ApplyAndNext, "toolStripSeparator_ApplyAndNext");
            // 
            // toolStripButton_ApplyAndNext
            // 
            toolStripButton_ApplyAndNext.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ApplyAndNext.Image = ResLibViewerImages.ApplyPredefinedAttributeAndGoToNext;
            resources.ApplyResources(toolStripButton_ApplyAndNext, "toolStripButton_ApplyAndNext");
            toolStripButton_ApplyAndNext.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ApplyAndNext.Name = "toolStripButton_ApplyAndNext";
            toolStripButton_ApplyAndNext.Click += toolStripButton_ApplyAndNext_Click;
            // 
            // toolStripSeparator_info
            // 
            toolStripSeparator_info.Name = "toolStripSeparator_info";
            resources.ApplyResources(toolStripSeparator_info, "toolStripSeparator_info");
            // 
            // toolStripButton_highlight
            // 
            toolStripButton_highlight.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_highlight.Image = ResLibViewerImages.Info;
            resources.ApplyResources(toolStripButton_highlight, "toolStripButton_highlight");
            toolStripButton_highlight.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_highlight.Name = "toolStripButton_highlight";
            toolStripButton_highlight.Click += toolStripButton_highlight_Click;
            // 
            // toolStripSeparator_clear_copy
            // 
            toolStripSeparator_clear_copy.Name = "toolStripSeparator_clear_copy";
            resources.ApplyResources(toolStripSeparator_clear_copy, "toolStripSeparator_clear_copy");
            // 
            // toolStripButton_clear
            // 
            toolStripButton_clear.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_clear.Image = ResLibViewerImages.ClearAttributes;
            resources.ApplyResources(toolStripButton_clear, "toolStripButton_clear");
            toolStripButton_clear.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_clear.Name = "toolStripButton_clear";
            toolStripButton_clear.Click += toolStripButton_clear_Click;
            // 
            // toolStripButton_select
            // 
            toolStripButton_select.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_select.Image = ResLibViewerImages.CopyAttributesFromSelected;
            resources.ApplyResources(toolStripButton_select, "toolStripButton_select");
            toolStripButton_select.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_select.Name = "toolStripButton_select";
            // 
            // toolStripSeparator_SwitchCond
            // 
            toolStripSeparator_SwitchCond.Name = "toolStripSeparator_SwitchCond";
            resources.ApplyResources(toolStripSeparator_SwitchCond, "toolStripSeparator_SwitchCond");
            // 
            // toolStripButton_SwitchFeatureCondition
            // 
            toolStripButton_SwitchFeatureCondition.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_SwitchFeatureCondition.Image = ResLibViewerImages.expression_filter;
            resources.ApplyResources(toolStripButton_SwitchFeatureCondition, "toolStripButton_SwitchFeatureCondition");
            toolStripButton_SwitchFeatureCondition.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_SwitchFeatureCondition.Name = "toolStripButton_SwitchFeatureCondition";
            toolStripButton_SwitchFeatureCondition.Click += toolStripButton_SwitchFeatureCondition_Click;
            // 
            // panel1
            // 
            panel1.Controls.Add(btnShowHelp);
            panel1.Controls.Add(toolStrip1);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // FeatureAttributesForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(panel1);
            Controls.Add(propertyGrid1);
            Name = "FeatureAttributesForm";
            KeyDown += FeatureAttributesForm_KeyDown;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
