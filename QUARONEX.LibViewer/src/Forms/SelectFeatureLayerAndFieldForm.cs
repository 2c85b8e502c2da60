/*
 * Lets the user pick a feature layer from a tree of the map's layers and then one of its columns,
 * optionally limited to one data type. Choosing a layer in the tree dialog calls setLayer, which
 * refills the field list and preselects its first entry. The OK handler checks the input unless
 * empty input is allowed. Callers read FeatureLayer, FieldName and SelectedFeatures after the
 * dialog closes with OK.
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
	public partial class SelectFeatureLayerAndFieldForm : Form
	{
		#region Constructors
		public SelectFeatureLayerAndFieldForm(MapViewerManager main,
			IWrappedNodeClassifier layerClassifier, Type fieldType, bool showSelectedFeaturesOption,
			string title = null, string helpTopic = null, bool allowEmpty = false)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			if (!string.IsNullOrEmpty(title))
			{
				Text = title;
			}
			this.main = main;
			this.layerClassifier = layerClassifier;
			if (this.layerClassifier == null)
			{
				this.layerClassifier = new FeatureLayerClassifier();
			}
			this.fieldType = fieldType;
			checkBox_SelectedFeatures.Visible = showSelectedFeaturesOption;
			this.allowEmpty = allowEmpty;

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}
		#endregion

		#region get/set
		public string FieldName
		{
			// Null when nothing is selected, e.g. before a layer is chosen or when no column
			// matches fieldType.
			get { return comboBox_field.SelectedItem as string; }
		}

		/// <summary>
		/// Stays null until a layer is picked, and is set only by setLayer.
		/// </summary>
		public FeatureLayer FeatureLayer { get; private set; }

		public bool SelectedFeatures { get { return checkBox_SelectedFeatures.Checked; } }
		#endregion

		#region Non-public Data Members
		private MapViewerManager main;
		private IWrappedNodeClassifier layerClassifier;
		private Type fieldType;
		private bool allowEmpty;
		#endregion

		#region Non-public Methods
		private void setLayer(FeatureLayer layer)
		{
			// The list is cleared first, so a layer without matching columns leaves it empty with
			// SelectedIndex -1, which the OK handler rejects.
			comboBox_field.Items.Clear();
			comboBox_field.SelectedIndex = -1;
			FeatureLayer = layer;
			textBox_SelectedLayer.Text = "";

			if (layer != null)
			{
				textBox_SelectedLayer.Text = layer.NameInTOC;
				foreach (DataColumn column in layer.FeatureTable.Columns)
				{
					// The type must match exactly; with fieldType typeof(int), a long column is
					// not listed.
					if (fieldType == null
						|| column.DataType == fieldType)
					{
						comboBox_field.Items.Add(column.ColumnName);
					}
				}
			}
			if (comboBox_field.Items.Count > 0)
			{
				comboBox_field.SelectedIndex = 0;
			}
		}
		#endregion

		#region UI - Controls
		private void button_SelectLayer_Click(object sender, EventArgs e)
		{
			var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, layerClassifier);
			var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, FeatureLayer);
			if (frm.ShowDialogEx() == DialogResult.OK)
			{
				// If the picked object is not a FeatureLayer, the cast yields null, which clears
				// the layer and the field list.
				setLayer(frm.SelectedObject as FeatureLayer);
			}
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			// With allowEmpty the dialog closes with OK even when no layer or field is set, so
			// callers must then handle a null FeatureLayer and FieldName.
			if (allowEmpty
				|| (FeatureLayer != null
					&& comboBox_field.SelectedIndex > -1))
			{
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		#endregion
	}
}
