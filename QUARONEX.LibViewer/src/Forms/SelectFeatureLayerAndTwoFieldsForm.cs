/*
 * A modal dialog that asks for one feature layer and two columns of its feature table. The
 * constructor only stores labels, types, preferred names and flags. Picking a layer through the
 * tree dialog goes through setLayer, which refills both combo boxes with fillFields. OK closes
 * only once a layer and both fields are chosen, unless allowEmpty is set. Callers read FieldName1,
 * FieldName2, FeatureLayer and SelectedFeatures after the dialog closes.
 */
using System;
using System.Data;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Asks for a feature layer and two of its fields (for example the X and Y columns of
	/// points). Each field list shows the columns of its type (null: all); a field whose name is
	/// given as preferred is preselected, else the first.
	/// </summary>
	public partial class SelectFeatureLayerAndTwoFieldsForm : Form
	{
		public SelectFeatureLayerAndTwoFieldsForm(MapViewerManager main, IWrappedNodeClassifier layerClassifier,
			string fieldLabel1, Type fieldType1, string fieldLabel2, Type fieldType2, bool showSelectedFeaturesOption,
			string title, string helpTopic, bool allowEmpty, bool selectedFeaturesChecked,
			string preferredFieldName1, string preferredFieldName2)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			if (!string.IsNullOrEmpty(title))
			{
				Text = title;
			}
			this.main = main;
			// A null classifier falls back to a FeatureLayerClassifier.
			this.layerClassifier = layerClassifier ?? new FeatureLayerClassifier();
			label_field1.Text = fieldLabel1;
			label_field2.Text = fieldLabel2;
			this.fieldType1 = fieldType1;
			this.fieldType2 = fieldType2;
			this.preferredFieldName1 = preferredFieldName1;
			this.preferredFieldName2 = preferredFieldName2;
			// Hiding the checkbox does not clear it, so SelectedFeatures still reports
			// selectedFeaturesChecked when the option is not shown.
			checkBox_SelectedFeatures.Visible = showSelectedFeaturesOption;
			checkBox_SelectedFeatures.Checked = selectedFeaturesChecked;
			this.allowEmpty = allowEmpty;

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}

		/// <summary>
		/// Returns null while nothing is selected, for example before a layer is chosen or when no
		/// column has the requested type.
		/// </summary>
		public string FieldName1 => comboBox_field1.SelectedItem as string;

		public string FieldName2 => comboBox_field2.SelectedItem as string;

		public FeatureLayer FeatureLayer { get; private set; }

		public bool SelectedFeatures => checkBox_SelectedFeatures.Checked;

		private readonly MapViewerManager main;
		private readonly IWrappedNodeClassifier layerClassifier;
		private readonly Type fieldType1;
		private readonly Type fieldType2;
		private readonly string preferredFieldName1;
		private readonly string preferredFieldName2;
		private readonly bool allowEmpty;

		/// <summary>
		/// FeatureLayer must be assigned before the two fillFields calls, because fillFields reads
		/// the property rather than the argument. A null layer empties both lists.
		/// </summary>
		private void setLayer(FeatureLayer layer)
		{
			FeatureLayer = layer;
			textBox_SelectedLayer.Text = layer?.NameInTOC ?? "";
			fillFields(comboBox_field1, fieldType1, preferredFieldName1);
			fillFields(comboBox_field2, fieldType2, preferredFieldName2);
		}

		/// <summary>
		/// Column types are matched by exact Type equality, so a typeof(double) filter leaves out
		/// int columns. For example, with columns X(double), Y(double) and Name(string), a double
		/// filter and preferred name "Y" give the items X and Y with Y selected. A preferred name
		/// of "Z" selects X instead.
		/// </summary>
		private void fillFields(ComboBox comboBox, Type fieldType, string preferredFieldName)
		{
			// Clearing first keeps entries from an earlier layer out of the list. When the layer
			// is null, the list stays empty and has no selection.
			comboBox.Items.Clear();
			if (FeatureLayer == null)
			{
				return;
			}
			foreach (DataColumn column in FeatureLayer.FeatureTable.Columns)
			{
				if (fieldType == null || column.DataType == fieldType)
				{
					comboBox.Items.Add(column.ColumnName);
				}
			}
			// The lookup compares strings exactly, so the preferred name must match the column
			// name's case.
			int preferred = preferredFieldName == null ? -1 : comboBox.Items.IndexOf(preferredFieldName);
			if (preferred >= 0)
			{
				comboBox.SelectedIndex = preferred;
			}
			else if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}
		}

		private void button_SelectLayer_Click(object sender, EventArgs e)
		{
			// The current layer is passed in so the tree opens with it already selected.
			var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, layerClassifier);
			var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, FeatureLayer);
			if (frm.ShowDialogEx() == DialogResult.OK)
			{
				// When the picked object is not a FeatureLayer, `as` yields null, which clears the
				// layer and both lists. Cancel leaves everything as it was.
				setLayer(frm.SelectedObject as FeatureLayer);
			}
		}

		/// <summary>
		/// Nothing here checks that the two fields differ, so both may name the same column.
		/// </summary>
		private void button_ok_Click(object sender, EventArgs e)
		{
			// With allowEmpty, OK closes even without a layer or fields.
			if (allowEmpty
				|| (FeatureLayer != null && comboBox_field1.SelectedIndex > -1 && comboBox_field2.SelectedIndex > -1))
			{
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// The dialog stays open so the input can be corrected.
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
