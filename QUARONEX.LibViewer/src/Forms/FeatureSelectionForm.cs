using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Lists features by layer on the left and shows the attributes of the chosen one on the right.
	/// Fill takes the features selected on the map; with GetSelection the list follows the map
	/// selection, with SetSelection choosing a feature in the list selects it on the map.
	/// </summary>
	public partial class FeatureSelectionForm : UserControl
	{
		private readonly MapViewerManager main;
		private FeatureAttributesForm attributesForm;
		private FeatureRow selectedFeature;

		public readonly ShapeElement ShapeElement;

		/// <summary>While true, setting GetSelection does not refill the list.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Initializing { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool GetSelection
		{
			get { return checkBox_GetSelection.Checked; }
			set { checkBox_GetSelection.Checked = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SetSelection
		{
			get { return checkBox_SetSelection.Checked; }
			set { checkBox_SetSelection.Checked = value; }
		}

		public SplitContainer SplitContainer => splitContainer1;

		public FeatureSelectionForm(MapViewerManager main, bool isSingle)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			ShapeElement = new ShapeElement("FeatureSelection", null, main.ViewingSettings.HighlightSymbology);
			// Only the single selection panel can follow the map selection.
			checkBox_GetSelection.Visible = isSingle;
			Disposed += OnDisposed;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void OnDisposed(object sender, EventArgs e)
		{
			main.FeatureSelectionChangedEvent -= Main_FeatureSelectionChangedEvent;
		}

		/// <summary>
		/// Lists the features selected on the map, grouped by layer.
		/// </summary>
		public void Fill()
		{
			treeView1.BeginUpdate();
			try
			{
				treeView1.Nodes.Clear();
				foreach (FeatureLayer layer in main.FeatureLayers.Where(l => l.SelectedFeaturesCount > 0))
				{
					TreeNode layerNode = treeView1.Nodes.Add(layer.NameInTOC);
					layerNode.Tag = layer;
					foreach (FeatureRow feature in layer.SelectedFeatures)
					{
						layerNode.Nodes.Add(new TreeNode(feature.ToString()) { Tag = feature });
					}
				}
				treeView1.ExpandAll();
			}
			finally
			{
				treeView1.EndUpdate();
			}
			showFeature(null, null);
		}

		public void RefreshShapeElementGeometry()
		{
			ShapeElement.geometry = selectedFeature != null && selectedFeature.IsValid() ? selectedFeature.Geometry : null;
			main.RefreshMaps(MapRefresh.Graphics);
		}

		private void showFeature(FeatureLayer layer, FeatureRow feature)
		{
			selectedFeature = feature;
			// The attribute panel belongs to one layer, so another layer gets a new one.
			if (attributesForm != null && (layer == null || attributesForm.Tag != layer))
			{
				splitContainer1.Panel2.Controls.Remove(attributesForm);
				attributesForm.Dispose();
				attributesForm = null;
			}
			if (layer != null)
			{
				if (attributesForm == null)
				{
					attributesForm = new FeatureAttributesForm(layer) { Tag = layer, Dock = DockStyle.Fill };
					splitContainer1.Panel2.Controls.Add(attributesForm);
				}
				attributesForm.FillFeature(feature);
			}
			RefreshShapeElementGeometry();
		}

		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node?.Tag is FeatureRow feature && e.Node.Parent?.Tag is FeatureLayer layer)
			{
				showFeature(layer, feature);
				// Selecting on the map would refill a list that follows the map selection, so that
				// list keeps its entries.
				if (SetSelection && !GetSelection)
					layer.SetFeatureSelection(false, false, feature);
			}
			else
			{
				showFeature(null, null);
			}
		}

		private void checkBox_GetSelection_CheckedChanged(object sender, EventArgs e)
		{
			main.FeatureSelectionChangedEvent -= Main_FeatureSelectionChangedEvent;
			if (checkBox_GetSelection.Checked)
			{
				main.FeatureSelectionChangedEvent += Main_FeatureSelectionChangedEvent;
				if (!Initializing)
					Fill();
			}
		}

		private void Main_FeatureSelectionChangedEvent(MapViewerManager manager, BaseLayer[] featureLayers)
		{
			Fill();
		}

		private void button_Fill_Click(object sender, EventArgs e)
		{
			Fill();
		}
	}
}
