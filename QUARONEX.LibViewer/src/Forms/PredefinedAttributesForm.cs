/*
 * Lets the user create or edit a named set of predefined attribute values for a feature layer in a
 * property grid backed by a PropBag. The constructor builds the bag from the layer's feature table
 * and the passed set, where null means a new set. The toolbar handlers clear the values, copy them
 * from the first selected feature, or pick which fields are shown. On OK, a new set gets a
 * suggested name that the user confirms, then it is stored on the layer and selected. Each handler
 * refreshes the grid after changing the bag so it shows the new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;

using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;

using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class PredefinedAttributesForm : Form
{
    public const string HelpTopicAddPredefinedAttributes = "AddPredefinedAttributes";
    public const string HelpTopicEditPredefinedAttributes = "EditPredefinedAttributes";

    public PredefinedAttributesForm(FeatureLayer _featureLayer, PredefinedFeatureAttributes predefinedFeatureAttributes, string helpTopic)
    {
        InitializeComponent();

        GuiHelpers.FixDpiScalingIssues(this);

        this.layer = _featureLayer;
        this.main = layer.Main;

        // The bag is editable unless the passed set is read-only; for a null set, null?.IsReadonly
        // is null, which is != true, so a new set is editable.
        this.propBag = PredefinedFeatureAttributes.CreatePropBag(layer.FeatureTable, predefinedFeatureAttributes, predefinedFeatureAttributes?.IsReadonly != true);

        if (predefinedFeatureAttributes == null)
        {
            isNew = true;
        }
        else
        {
            editedPredefinedAttributesName = predefinedFeatureAttributes.Name;

            // A read-only set disables all three toolbar buttons; for a new set they keep their
            // designer state.
            toolStripButton_clear.Enabled = toolStripButton_CopyFromSelected.Enabled = toolStripButton_FieldSelection.Enabled = !predefinedFeatureAttributes.IsReadonly;
        }

        propertyGrid1.SelectedObject = this.propBag;
        propertyGrid1.Refresh();

        // Height is 90 plus 16 per property, capped at 500; for example, 10 properties at scale 1
        // give 90 + 160 = 250. The scaling factor is cast to int before the multiply, so a
        // fraction such as 1.5 becomes 1.
        Height = Math.Min((int)GuiHelpers.DpiScaling * (90 + (propBag.PropSpecs.Count * 16)), 500);

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
    }

    private readonly bool isNew;
    private readonly string editedPredefinedAttributesName;

    private readonly PropBag propBag;
    private readonly FeatureLayer layer;
    private readonly MapViewerManager main;

    private void button_ok_Click(object sender, EventArgs e)
    {
        // If the layer is not currently in the TOC, the dialog shows an error and closes as Cancel
        // without saving anything.
        if (!layer.IsCurrentlyInToc)
        {
            MessageBoxEx.Show(ResLibViewerStrings.An_error_occured_, Text, 0, MessageBoxExIcon.Error);
            DialogResult = DialogResult.Cancel;
            Close();
            return;
        }

        try
        {
            // An edited set keeps its existing name, so only a new set goes through the naming
            // steps below.
            var newName = editedPredefinedAttributesName;

            if (isNew)
            {
                // The suggested name is the first browsable spec with a non-empty value. If that
                // spec has a LookUpListAttribute entry whose value matches case-insensitively, its
                // display name is used instead; for example, a value of "3" with an entry 3 →
                // "Road" suggests "Road". Every branch breaks, so only that first spec is
                // considered.
                foreach (var apropSpec in propBag.PropSpecs)
                {
                    if (apropSpec.Browsable)
                    {
                        if (!string.IsNullOrEmpty(apropSpec.Value?.ToString()))
                        {
                            newName = apropSpec.Value.ToString();

                            var lookUpProvider = (from attr in apropSpec.Attributes.OfType<LookUpListAttribute>() select attr).FirstOrDefault();

                            if (lookUpProvider == null)
                            {
                                break;
                            }

                            var newNameAsDisplayName = lookUpProvider.lookUpEntries?.FirstOrDefault(p => string.Equals(p.Value?.ToString(), newName, StringComparison.InvariantCultureIgnoreCase))?.DisplayName;

                            if (string.IsNullOrEmpty(newNameAsDisplayName))
                            {
                                break;
                            }

                            newName = newNameAsDisplayName;

                            break;
                        }
                    }
                }

                // An empty answer, or a name the layer already has, returns early and leaves the
                // form open so the user can retry.
                newName = GuiHelpers.GetUserString(ResLibViewerStrings.Name, newName, false, false, CharacterCasing.Normal);

                if (string.IsNullOrEmpty(newName))
                {
                    return;
                }

                if (layer.PredefinedAttributes.ContainsKey(newName))
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__already_exists_, newName), Text, 0, MessageBoxExIcon.Error);
                    return;
                }
            }

            var predefinedFeatureAttributes = PredefinedFeatureAttributes.CreateFromPropBag(layer.FeatureTable, newName, false, propBag);

            layer.SetPredefinedAttribute(predefinedFeatureAttributes);
            layer.SetSelectedPredefinedAttributes(predefinedFeatureAttributes.Name);
            main.SetEditedFeatureLayer(main.EditedFeatureLayer);

            DialogResult = DialogResult.OK;
            Close();
        }
        catch (Exception ex)
        {
            // Any failure is logged and the form stays open; the refresh shows the bag's current
            // values.
            LibGo.Helpers.GlobalLog.LogError(ex);
            propertyGrid1.Refresh();
        }
    }

    private void toolStripButton_clear_Click(object sender, EventArgs e)
    {
        // This clears every spec, including the ones hidden by field selection.
        foreach (var apropSpec in propBag.PropSpecs.Values)
        {
            apropSpec.Value = null;
        }

        propertyGrid1.Refresh();
    }

    private void toolStripButton_CopyFromSelected_Click(object sender, EventArgs e)
    {
        // Only the first selected feature is copied; with no selection nothing changes.
        if (layer.SelectedFeatures.Count > 0)
        {
            var selectedFeature = layer.SelectedFeatures.GetFirst();

            foreach (var apropSpec in propBag.PropSpecs.Values)
            {
                if (apropSpec.Browsable)
                {
                    // Only browsable specs whose name matches a column in the feature's table are
                    // set. Null cells clear the value, and other cells become invariant-culture
                    // strings, so 1.5 is stored as "1.5" in any locale.
                    var column = selectedFeature.Table.Columns[apropSpec.Name];

                    if (column != null)
                    {
                        if (selectedFeature.IsNull(column))
                        {
                            apropSpec.Value = null;
                        }
                        else
                        {
                            apropSpec.Value = Convert.ToString(selectedFeature[column], System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
            }

            propertyGrid1.Refresh();
        }
    }

    private void toolStripButton_FieldSelection_Click(object sender, EventArgs e)
    {
        // Every spec name is offered, with the visible ones pre-checked.
        List<string> allItems = [];
        List<string> selectedItems = [];

        foreach (var apropSpec in propBag.PropSpecs.Values)
        {
            allItems.Add(apropSpec.Name);
            if (apropSpec.Browsable)
            {
                selectedItems.Add(apropSpec.Name);
            }
        }

        var form = new MultiSelectFromTreeForm(ResLibViewerStrings.Select_Fields, null, allItems, selectedItems, null, null, null);

        if (form.ShowDialogEx() == DialogResult.OK)
        {
            foreach (var apropSpec in propBag.PropSpecs.Values)
            {
                // On OK, visibility follows the chosen names, and specs that become hidden lose
                // their values.
                apropSpec.Browsable = form.SelectedObjects.Contains(apropSpec.Name);

                if (!apropSpec.Browsable)
                {
                    apropSpec.Value = null;
                }
            }

            propertyGrid1.Refresh();
        }
    }
}
