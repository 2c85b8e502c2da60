/*
 * Shows a dialog for copying the selected features of other layers into a target layer, and for
 * choosing which source column feeds each target column. The constructor lists every feature layer
 * that has a selection as a checked item. It collects the column names of the checked layers and
 * adds one property-grid entry per editable target column, with those names as its drop-down.
 * Checking or unchecking a layer rebuilds that list and repairs the mappings. Mappings can be
 * saved to or loaded from JSON .fma files. The results are exposed through the public properties,
 * which are filled only when OK is pressed; before that the reference-typed ones stay null.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibViewer.Forms
{
    public class CopyFeaturesForm : Form
    {
        #region Fields (6)

        /// <summary>
        /// Column names captured once in the constructor; the ItemCheck handler builds its own
        /// local list, so SetColumnMapping always checks loaded values against this
        /// construction-time set.
        /// </summary>
        private readonly UniqueList<string> sourceFields;
        private IContainer components;
        private Label label1;
        private Label label2;
        private Button button_cancel;
        private Button btnShowHelp;
        private Button button_Open;
        private Button button_Save;
        private ToolTip toolTip1;
        private PropertyGrid propertyGrid1;
        private Button button_OK;
        private CheckedListBox checkedListBox1;
        private RadioButton radioButton_InsertEverything;
        private RadioButton radioButton_InsertIntoGaps;
        private RadioButton radioButton_InsertAndClipOther;
        private Panel panel_PolygonInsertOptions;
        private CheckBox checkBoxExplodeMultiparts;

        /// <summary>
        /// Holds one string property per editable target column, keyed by column name; each value
        /// is a source column name or the _Empty_ placeholder.
        /// </summary>
        private readonly PropBag propBag = new PropBag();

        #endregion Fields

        #region Constructors (1)

        public CopyFeaturesForm(MapViewerManager main, FeatureLayer targetLayer)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.Text = ResLibViewerStrings.Copy_to + " " + targetLayer.Name;

            //fill info on what we are copying and add as source layers
            foreach (FeatureLayer layer in main.FeatureLayers)
            {
                // Layers without a selection are left out, and every listed layer starts checked.
                if (layer.SelectedFeatures.Count > 0)
                {
                    checkedListBox1.Items.Add(new SourceLayer(layer), true);
                }
            }

            // Passing -1 for both indices matches no item, so the current check states are used
            // unchanged.
            sourceFields = GetSourceFields(-1, -1);
            var sourceFields2 = sourceFields.ToList();
            sourceFields2.Insert(0, ResLibViewerStrings._Empty_);

            foreach (DataColumn column in targetLayer.FeatureTable.Columns)
            {
                if (targetLayer.FeatureTable.AllowManualEditing(column.Ordinal))
                {
                    var value = ResLibViewerStrings._Empty_;
                    foreach (string field in sourceFields)
                    {
                        // Matching ignores case, so a target column "NAME" preselects a source
                        // column "Name", and the stored value keeps the source spelling.
                        if (field.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            value = field;
                            break;
                        }
                    }

                    propBag.addProperty(null, column.ColumnName, null, ResLibViewerStrings.Attribute, typeof(string),
                        value, false, false, null);
                    propBag[column.ColumnName].setListConverter(sourceFields2);
                }
            }

            propertyGrid1.SelectedObject = propBag;

            // The insert-mode radio buttons apply only to polygon targets; multipart exploding
            // applies to polygon and line targets.
            panel_PolygonInsertOptions.Enabled = (targetLayer.ShapeType == GeometryType.Polygon);
            checkBoxExplodeMultiparts.Enabled = (targetLayer.ShapeType == GeometryType.Polygon ||
                                                 targetLayer.ShapeType == GeometryType.Line);

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        #endregion Constructors

        #region Properties (4)

        /// <summary>
        /// Maps target column names to source column names; target columns left on the placeholder
        /// are absent.
        /// </summary>
        public Dictionary<string, string> ColumnMapping { get; private set; }

        public OrderedUniqueLinkedList<FeatureRow> Features { get; private set; }

        public List<FeatureLayer> SourceLayers { get; private set; }

        /// <summary>
        /// null means insert everything, which is also the result when the options panel is
        /// disabled; true means insert into gaps; false means the third radio button was chosen.
        /// </summary>
        public bool? InsertIntoGaps { get; private set; }

        public bool PreventMultiparts { get; private set; }

        #endregion Properties

        #region Methods (9)

        // Private Methods (9) 

        private UniqueList<string> GetSourceFields(int includeIx, int excludeIx)
        {
            // The placeholder is seeded first, so it is always the first choice in the drop-down.
            UniqueList<string> sourceFields = new UniqueList<string> { ResLibViewerStrings._Empty_ };
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                // ItemCheck fires before the check state changes, so includeIx forces in the item
                // being checked and excludeIx drops the item being unchecked. For example, with
                // items 0 and 1 checked, unchecking item 1 passes excludeIx 1 and only item 0's
                // columns remain.
                if (checkedListBox1.GetItemChecked(i) || i == includeIx)
                {
                    if (i != excludeIx)
                    {
                        var sourceLayer = ((SourceLayer) checkedListBox1.Items[i]);
                        foreach (DataColumn col in sourceLayer.Layer.FeatureTable.Columns)
                        {
                            // Names repeated across layers are compared ignoring case; the first
                            // spelling found is kept.
                            if (!sourceFields.Any(c => string.Equals(c, col.ColumnName, StringComparison.InvariantCultureIgnoreCase)))
                                sourceFields.Add(col.ColumnName);
                        }
                    }
                }
            }
            return sourceFields;
        }

        private Dictionary<string, string> GetColumnMapping()
        {
            var columnMapping = new Dictionary<string, string>();
            foreach (var propName in propBag.PropSpecs.Keys)
            {
                var value = propBag[propName].Value as string;
                // Skipping empty and placeholder values keeps unmapped columns out of the result,
                // so callers only see real assignments.
                if (!string.IsNullOrEmpty(value) && value != ResLibViewerStrings._Empty_)
                {
                    columnMapping.Add(propName, value);
                }
            }
            return columnMapping;
        }

        private void SetColumnMapping(Dictionary<string, string> columnMapping, bool reset)
        {
            foreach (var propName in propBag.PropSpecs.Keys)
            {
                // A loaded value is applied only if it names a known source column, compared
                // ignoring case. Otherwise, reset clears the entry to the placeholder; without
                // reset the current value stays, which merges the file into the existing mapping.
                if (columnMapping.TryGetValue(propName, out var mappedValue) &&
                    sourceFields.Any(c => c.Equals(mappedValue, StringComparison.OrdinalIgnoreCase)))
                {
                    propBag[propName].Value = mappedValue;
                }
                else if (reset)
                {
                    propBag[propName].Value = ResLibViewerStrings._Empty_;
                }
            }
            propertyGrid1.Refresh();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            ColumnMapping = GetColumnMapping();
            Features = new OrderedUniqueLinkedList<FeatureRow>();
            SourceLayers = new List<FeatureLayer>();
            
            // Features and layers are taken only from checked items, in list order.
            foreach (SourceLayer item in checkedListBox1.CheckedItems)
            {
                Features.AddRange(item.Layer.SelectedFeatures);
                SourceLayers.Add(item.Layer);
            }

            if (!panel_PolygonInsertOptions.Enabled || radioButton_InsertEverything.Checked)
            {
                InsertIntoGaps = null;
            }
            else if (radioButton_InsertIntoGaps.Checked)
            {
                InsertIntoGaps = true;
            }
            else
            {
                InsertIntoGaps = false;
            }

            PreventMultiparts = checkBoxExplodeMultiparts.Checked;
            
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void CopyFeaturesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so Enter confirms from any control; KeyData includes modifiers, so
            // Shift+Enter does not match.
            if (e.KeyData == Keys.Enter)
            {
                button_OK_Click(sender, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// InsertEverything starts checked, so InsertIntoGaps is null unless the user picks another
        /// option.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CopyFeaturesForm));
            propertyGrid1 = new PropertyGrid();
            button_OK = new Button();
            checkedListBox1 = new CheckedListBox();
            label1 = new Label();
            label2 = new Label();
            button_cancel = new Button();
            radioButton_InsertEverything = new RadioButton();
            radioButton_InsertIntoGaps = new RadioButton();
            radioButton_InsertAndClipOther = new RadioButton();
            panel_PolygonInsertOptions = new Panel();
            checkBoxExplodeMultiparts = new CheckBox();
            btnShowHelp = new Button();
            button_Open = new Button();
            button_Save = new Button();
            toolTip1 = new ToolTip(components);
            panel_PolygonInsertOptions.SuspendLayout();
            SuspendLayout();
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(propertyGrid1, "propertyGrid1");
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.PropertySort = PropertySort.Alphabetical;
            propertyGrid1.ToolbarVisible = false;
            // 
            // button_OK
            // 
            resources.ApplyResources(button_OK, "button_OK");
            button_OK.Name = "button_OK";
            button_OK.UseVisualStyleBackColor = true;
            button_OK.Click += button_OK_Click;
            // 
            // checkedListBox1
            // 
            resources.ApplyResources(checkedListBox1, "checkedListBox1");
            checkedListBox1.CheckOnClick = true;
            checkedListBox1.FormattingEnabled = true;
            checkedListBox1.Name = "checkedListBox1";
            checkedListBox1.ItemCheck += checkedListBox1_ItemCheck;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // radioButton_InsertEverything
            // 
            radioButton_InsertEverything.Checked = true;
            resources.ApplyResources(radioButton_InsertEverything, "radioButton_InsertEverything");
            radioButton_InsertEverything.Name = "radioButton_InsertEverything";
            radioButton_InsertEverything.TabStop = true;
            radioButton_InsertEverything.UseVisualStyleBackColor = true;
            // 
            // radioButton_InsertIntoGaps
            // 
            resources.ApplyResources(radioButton_InsertIntoGaps, "radioButton_InsertIntoGaps");
            radioButton_InsertIntoGaps.Name = "radioButton_InsertIntoGaps";
            radioButton_InsertIntoGaps.UseVisualStyleBackColor = true;
            // 
            // radioButton_InsertAndClipOther
            // 
            resources.ApplyResources(radioButton_InsertAndClipOther, "radioButton_InsertAndClipOther");
            radioButton_InsertAndClipOther.Name = "radioButton_InsertAndClipOther";
            radioButton_InsertAndClipOther.UseVisualStyleBackColor = true;
            // 
            // panel_PolygonInsertOptions
            // 
            resources.ApplyResources(panel_PolygonInsertOptions, "panel_PolygonInsertOptions");
            panel_PolygonInsertOptions.Controls.Add(radioButton_InsertAndClipOther);
            panel_PolygonInsertOptions.Controls.Add(radioButton_InsertIntoGaps);
            panel_PolygonInsertOptions.Controls.Add(radioButton_InsertEverything);
            panel_PolygonInsertOptions.Name = "panel_PolygonInsertOptions";
            // 
            // checkBoxExplodeMultiparts
            // 
            resources.ApplyResources(checkBoxExplodeMultiparts, "checkBoxExplodeMultiparts");
            checkBoxExplodeMultiparts.Name = "checkBoxExplodeMultiparts";
            checkBoxExplodeMultiparts.UseVisualStyleBackColor = true;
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
            // button_Open
            // 
            resources.ApplyResources(button_Open, "button_Open");
            button_Open.Image = ResLibViewerImages.Folder;
            button_Open.Name = "button_Open";
            toolTip1.SetToolTip(button_Open, resources.GetString("button_Open.ToolTip"));
            button_Open.UseVisualStyleBackColor = true;
            button_Open.Click += button_Open_Click;
            // 
            // button_Save
            // 
            resources.ApplyResources(button_Save, "button_Save");
            button_Save.Image = ResLibViewerImages.Save;
            button_Save.Name = "button_Save";
            toolTip1.SetToolTip(button_Save, resources.GetString("button_Save.ToolTip"));
            button_Save.UseVisualStyleBackColor = true;
            button_Save.Click += button_Save_Click;
            // 
            // CopyFeaturesForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(button_Open);
            Controls.Add(button_Save);
            Controls.Add(checkBoxExplodeMultiparts);
            Controls.Add(btnShowHelp);
            Controls.Add(panel_PolygonInsertOptions);
            Controls.Add(button_cancel);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(checkedListBox1);
            Controls.Add(button_OK);
            Controls.Add(propertyGrid1);
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CopyFeaturesForm";
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Hide;
            KeyDown += CopyFeaturesForm_KeyDown;
            panel_PolygonInsertOptions.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            var filename = GuiHelpers.BrowseSaveFile("FieldMapping|*.fma", ".fma", null, "FieldMappings", null);
            if (!string.IsNullOrEmpty(filename))
            {
                var mapping = GetColumnMapping();
                // Written as an indented JSON object of target column to source column, which is
                // the shape button_Open_Click reads back.
                File.WriteAllText(filename, JsonConvert.SerializeObject(mapping, Formatting.Indented));
            }
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            // The Alt state is read before the file dialog opens. Holding it skips the reset, so
            // unmatched columns keep their current mapping.
            bool ctrlPressed = CurrentKeyState.IsAltPressed();
            string filename = GuiHelpers.BrowseFile("FieldMapping|*.fma", 0, null, "FieldMappings");
            if (!string.IsNullOrEmpty(filename))
            {
                var text = File.ReadAllText(filename);
                var temp = JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
                // Copied into a case-insensitive dictionary so the keys match target column names
                // whatever their case. Two keys that differ only in case make Add throw.
                Dictionary<string, string> fieldMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var pair in temp)
                {
                    fieldMapping.Add(pair.Key, pair.Value);
                }
                SetColumnMapping(fieldMapping, !ctrlPressed);
            }
        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            var sourceFields = GetSourceFields((e.NewValue == CheckState.Checked ? e.Index : -1),
                    (e.NewValue == CheckState.Unchecked ? e.Index : -1));
            //update prop bag
            foreach (PropBag.APropSpec prop in propBag.PropSpecs.Values)
            {
                prop.setListConverter(sourceFields);
                var v = (string) prop.Value;
                var val = v;
                // A value is kept only if it is still offered and is not the placeholder.
                // Otherwise it falls back to a source column with the target's own name, or to the
                // placeholder. For example, "Owner" mapped to "Owner" drops to the placeholder
                // when the only layer with that column is unchecked, and is restored when that
                // layer is checked again.
                if (!sourceFields.Contains(v) || v == ResLibViewerStrings._Empty_)
                {
                    if (sourceFields.Contains(prop.Name))
                        val = prop.Name;
                    else
                        val = ResLibViewerStrings._Empty_;
                }

                prop.Value = val;
            }

            propertyGrid1.Refresh();
        }

        #endregion Methods

        /// <summary>
        /// Wraps a layer so the checked list box shows descriptive text while button_OK_Click and
        /// GetSourceFields can still reach the layer.
        /// </summary>
        private class SourceLayer
        {
            #region Fields (1)

            public readonly FeatureLayer Layer;

            #endregion Fields

            #region Constructors (1)

            public SourceLayer(FeatureLayer layer)
            {
                Layer = layer;
            }

            #endregion Constructors

            #region Methods (1)

            // Public Methods (1) 

            public override string ToString()
            {
                // The count is read on each call, so the text reflects the layer's selection at
                // the time it is drawn.
                return string.Format(ResLibViewerStrings.Copy__0__Features_from__1_, Layer.SelectedFeatures.Count, Layer.Name);
            }

            #endregion Methods
        }
    }
}
