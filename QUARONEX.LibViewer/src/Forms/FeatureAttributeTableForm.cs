using System.Data;
using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Shows a layer's features as a table (all of them or only the selected ones). Clicking a row
	/// header selects its feature on the map (Ctrl adds to the selection); the current row's
	/// shape is shown through <see cref="ShapeElement"/>. Cells are editable while the layer is
	/// being edited.
	/// </summary>
	public partial class FeatureAttributeTableForm : UserControl
	{
		private readonly FeatureLayer layer;
		private DataView featureView;

		public readonly ShapeElement ShapeElement;

		public FeatureAttributeTableForm(FeatureLayer layer)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.layer = layer;
			Text = layer.NameInTOC;
			ShapeElement = new ShapeElement("FeatureAttributeTable", null, layer.Main.ViewingSettings.HighlightSymbology);
			layer.Changed += processFeatureLayerChanges;
			Disposed += OnDisposed;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void OnDisposed(object sender, EventArgs e)
		{
			layer.Changed -= processFeatureLayerChanges;
			dataGridView1.DataSource = null;
		}

		/// <summary>Shows only the selected features.</summary>
		public void ShowSelected()
		{
			checkBox_selectedOnly.Checked = true;
		}

		private void processFeatureLayerChanges(FeatureLayerChanges changes)
		{
			if (changes.HasAnyOf(
				FeatureLayerChangeFlags.EditingStarted | FeatureLayerChangeFlags.EditingStopped |
				FeatureLayerChangeFlags.ColumnDefinitionChanged | FeatureLayerChangeFlags.FilterChanged |
				FeatureLayerChangeFlags.CompleteReload))
			{
				RefreshAttributeWindow(AttributeWindowRefresh.ReloadFeatures);
			}
			else if (changes.HasFlag(FeatureLayerChangeFlags.SelectionChanged))
			{
				RefreshAttributeWindow(AttributeWindowRefresh.RefreshSelection);
			}
			else if (changes.HasAnyOf(FeatureLayerChangeFlags.AttributeChanged | FeatureLayerChangeFlags.FeatureRowDeleted |
				FeatureLayerChangeFlags.FeatureRowCreated | FeatureLayerChangeFlags.FeatureRowReCreated))
			{
				RefreshAttributeWindow(AttributeWindowRefresh.RefreshContent);
			}
		}

		/// <summary>
		/// ReloadFeatures rebuilds the columns and rows, RefreshSelection re-marks the selected
		/// features (and, when only those are shown, the visible rows), RefreshContent redraws the
		/// cells.
		/// </summary>
		public void RefreshAttributeWindow(AttributeWindowRefresh refresh)
		{
			try
			{
				if (refresh == AttributeWindowRefresh.ReloadFeatures)
				{
					Text = layer.NameInTOC;
					dataGridView1.DataSource = null;
					dataGridView1.Columns.Clear();
					dataGridView1.AutoGenerateColumns = false;
					featureView = new DataView(layer.FeatureTable);
					int[] attOrder = layer.AttributeOrder;
					int[] colWidths = layer.AttributeColumnWidths;
					FeatureRowDataGridViewHelpers.CreateDataGridViewColumns(dataGridView1, layer, ref attOrder, ref colWidths, layer.Editing && layer.AllowAttributeTableEditing, null);
					dataGridView1.ReadOnly = !(layer.Editing && layer.AllowAttributeTableEditing);
					dataGridView1.DataSource = featureView;
					refreshSelection();
				}
				else if (refresh == AttributeWindowRefresh.RefreshSelection)
				{
					refreshSelection();
				}
				else if (refresh == AttributeWindowRefresh.RefreshContent)
				{
					dataGridView1.Invalidate();
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void refreshSelection()
		{
			if (featureView == null)
				return;
			bool selectedOnly = checkBox_selectedOnly.Checked;
			// Rows can only be hidden while the grid's binding is suspended.
			var currencyManager = (CurrencyManager)BindingContext[featureView];
			currencyManager.SuspendBinding();
			try
			{
				foreach (DataGridViewRow row in dataGridView1.Rows)
				{
					bool selected = getFeature(row.Index) is FeatureRow feature && layer.SelectedFeatures.Contains(feature);
					row.Visible = !selectedOnly || selected;
					row.Selected = selected;
				}
			}
			finally
			{
				currencyManager.ResumeBinding();
			}
			label_count.Text = $"{layer.SelectedFeatures.Count} / {featureView.Count}";
			RefreshShapeElementGeometry();
		}

		private FeatureRow getFeature(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= dataGridView1.Rows.Count)
				return null;
			return (dataGridView1.Rows[rowIndex].DataBoundItem as DataRowView)?.Row as FeatureRow;
		}

		/// <summary>Shows the shape of the current row's feature on the map.</summary>
		public void RefreshShapeElementGeometry()
		{
			FeatureRow feature = dataGridView1.CurrentRow != null ? getFeature(dataGridView1.CurrentRow.Index) : null;
			ShapeElement.geometry = feature != null && feature.IsValid() ? feature.Geometry : null;
			layer.Main.RefreshMaps(MapRefresh.Graphics);
		}

		/// <summary>
		/// The panel losing focus (deactivated false) or the window losing activation (true)
		/// commits a pending cell edit to the feature.
		/// </summary>
		public void Form_FeatureAttributeTable_Deactivate(bool deactivated)
		{
			if (dataGridView1.IsCurrentCellInEditMode)
				dataGridView1.EndEdit();
		}

		/// <summary>
		/// F5 reloads the table; Escape drops a pending cell edit; Ctrl+A selects every shown
		/// feature on the map.
		/// </summary>
		public void FeatureAttributeTableForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
				RefreshAttributeWindow(AttributeWindowRefresh.ReloadFeatures);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape && dataGridView1.IsCurrentCellInEditMode)
			{
				dataGridView1.CancelEdit();
				dataGridView1.EndEdit();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.A && e.Control && !dataGridView1.IsCurrentCellInEditMode)
			{
				var features = new List<FeatureRow>();
				foreach (DataGridViewRow row in dataGridView1.Rows)
				{
					if (row.Visible && getFeature(row.Index) is FeatureRow feature)
						features.Add(feature);
				}
				layer.SetFeatureSelection(false, false, features);
				e.Handled = true;
			}
		}

		private void checkBox_selectedOnly_CheckedChanged(object sender, EventArgs e)
		{
			refreshSelection();
		}

		private void dataGridView1_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (getFeature(e.RowIndex) is FeatureRow feature)
			{
				// Ctrl toggles the feature in the selection; a plain click selects only it.
				bool add = (ModifierKeys & Keys.Control) == Keys.Control;
				layer.SetFeatureSelection(add, add, feature);
			}
		}

		private void dataGridView1_CurrentCellChanged(object sender, EventArgs e)
		{
			RefreshShapeElementGeometry();
		}

		private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			FeatureRowDataGridViewHelpers.PerformCellFormatting(sender, e);
		}

		private void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			// The widths are kept by ordinal on the layer, so a reopened table keeps them.
			if (featureView == null || !layer.FeatureTable.Columns.Contains(e.Column.DataPropertyName))
				return;
			int count = layer.FeatureTable.Columns.Count;
			if (layer.AttributeColumnWidths == null || layer.AttributeColumnWidths.Length != count)
				layer.AttributeColumnWidths = new int[count];
			layer.AttributeColumnWidths[layer.FeatureTable.Columns[e.Column.DataPropertyName].Ordinal] = e.Column.Width;
		}

		/// <summary>
		/// A value the column cannot take is logged instead of the grid's error dialog.
		/// </summary>
		private void toolStripMenuItem_selectByAttribute_Click(object sender, EventArgs e)
		{
			layer.ShowSelectByAttributeForm();
		}

		private void toolStripMenuItem_addField_Click(object sender, EventArgs e)
		{
			using var form = new AddFieldForm(layer);
			form.ShowDialogEx(layer.Main.Form);
		}

		private void toolStripMenuItem_fieldCalculator_Click(object sender, EventArgs e)
		{
			using var form = new FieldCalculatorForm(layer);
			form.ShowDialogEx(layer.Main.Form);
		}

		private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			if (e.Exception != null)
				GlobalLog.LogError(e.Exception);
		}
	}
}
