/*
 * Edits the map viewer's single working-unit setting and applies it as per-layer working-unit
 * filters. The constructor loads the first existing setting; picking a table or field rebuilds the
 * layer grid through SetWuField and UpdateLayers; OK then writes a new settings collection and
 * pushes filters and edit permissions onto every feature layer. The fields wuSetting,
 * wuTableLoader and wuField are shared state: any change of table or column discards wuSetting, so
 * OK builds a fresh one instead of reusing stale geometries.
 */
namespace QUARONEX.LibViewer.Forms {
	using System;
	using System.Windows.Forms;
	using QUARONEX.LibGo.Data.Feature;
	using QUARONEX.LibGo.Helpers;
	using QUARONEX.LibGo.WinForms;
	using QUARONEX.LibGo.WinForms.TreeViewAdv;
	using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
	using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
	using QUARONEX.LibGo.Xml;
	using QUARONEX.LibViewer.Layer;
	using System.Collections.Generic;
	using System.Linq;
	using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
	using QUARONEX.LibViewer.Helpers;
	using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

	public partial class WorkingUnitSettingsForm: Form {
		private readonly MapViewerManager main;
		private FeatureLayer lockingTableLayer;
		private FeatureTableLoader wuTableLoader;
		/// <summary>
		/// When false, UpdateLayers offers no extent filter on any layer.
		/// </summary>
		private bool wuLayerHasGeometry;

		private string wuField;

		/// <summary>
		/// Null whenever the chosen table or column no longer matches the loaded setting; OK then
		/// rebuilds it.
		/// </summary>
		private WorkingUnitSetting wuSetting;
		/// <summary>
		/// Set while the combo box's DataSource is replaced, so SelectedIndexChanged does not call
		/// SetWuField for each intermediate selection.
		/// </summary>
		private bool ignoreFieldChange = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkingUnitSettingsForm"/> class.
		/// </summary>
		/// <param name="main">The main.</param>
		public WorkingUnitSettingsForm(MapViewerManager main) {
			InitializeComponent();

			this.FixDpiScalingIssues();

			this.main = main;

			// Only the first setting is edited; OK replaces the whole collection with this one.
			this.wuSetting = main.WorkingUnitSettings?.FirstOrDefault();
			if (wuSetting != null) {
				// "R" gives a round-trip string, so parsing it back on OK yields the identical
				// double and the buffer comparison there does not force a reload.
				textBox_Buffer.Text = wuSetting.GeometryBuffer.ToString("R");

				if (wuSetting.WuTableLoader != null) {
					this.wuTableLoader = wuSetting.WuTableLoader;
					textBox_WorkingUnitTableLoader.Text = this.wuTableLoader.Name;
					this.radioButtonUseTableConnection.Checked = true;
				} else {
					this.radioButtonUseCurrentWorkingUnits.Checked = true;
				}

				// True when no geometries are loaded yet (an empty dictionary) or when at least
				// one working unit has a geometry; false only if every loaded entry is null.
				wuLayerHasGeometry = wuSetting.WorkingUnitGeometries.Count == 0 || wuSetting.WorkingUnitGeometries.Values.Any(g => g != null);
				comboBoxWuField.Text = wuSetting.ColumnName;
				SetWuField(wuSetting.ColumnName);
			}
		}

		private void button_SelectLayer_Click(object sender, EventArgs e) {
			var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PredicateLayerClassifier(l => l is FeatureLayer g && !g.IsTempFeatureTable), null);
			// Preselects the feature layer whose table key matches the current loader, or nothing
			// if no loader is set.
			var dialog = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, wuTableLoader == null ? null : main.FeatureLayers.FirstOrDefault(l => l.FeatureTable.CreationInfo?.Key == wuTableLoader.Key));
			if (dialog.ShowDialogEx(this) == DialogResult.OK) {
				if (dialog.SelectedObject is FeatureLayer layer) {
                    if (wuSetting != null) {
                        // A different table invalidates the loaded setting; selecting the same
                        // table keeps it.
                        if (wuSetting.WuTableLoader?.Key != layer.FeatureTable.CreationInfo.Key) {
	                        wuSetting = null;
                        }
                    }

					wuTableLoader = layer.FeatureTable.CreationInfo.GetWithAdjustedWorkingUnitFilter(null);
					textBox_WorkingUnitTableLoader.Text = this.wuTableLoader.Name;
					wuLayerHasGeometry = layer.ShapeType != LibGo.Vector.GeometryType.None;
					textBox_Buffer.Enabled = wuLayerHasGeometry;
					string previousSelectedItem = comboBoxWuField.Text;
					ignoreFieldChange = true;
					// The field list becomes the selected layer's column names; DropDownList then
					// restricts input to those names.
					comboBoxWuField.DataSource = layer.Columns.Select(c => c.ColumnName).ToList();
					comboBoxWuField.DropDownStyle = ComboBoxStyle.DropDownList;
					comboBoxWuField.Enabled = true;
					// Keeps the previous field when the new table also has it, otherwise falls
					// back to the first column.
					if (comboBoxWuField.Items.Contains(previousSelectedItem)) {
						comboBoxWuField.Text = previousSelectedItem;
					} else {
						comboBoxWuField.SelectedIndex = 0;
					}
					ignoreFieldChange = false;
					// Clearing wuField makes SetWuField treat the value as a change, so the column
					// check against wuSetting runs again.
					wuField = null;
					SetWuField(comboBoxWuField.Text);
				}
			}
		}

		private void button_OK_Click(object sender, EventArgs e) {
			// Every early return below still passes through the finally block, so drawing always
			// resumes.
			main.SuspendDrawing();

			try {
				// Non-numeric text throws here; the catch logs it and the form stays open. Zero
				// passes the check below.
				var geometryBuffer = double.Parse(textBox_Buffer.Text);
				if (geometryBuffer < 0d) {
					MessageBoxEx.Show("Buffer has to be positive.");
					return;
				}
				if (string.IsNullOrWhiteSpace(wuField)) {
					MessageBoxEx.Show("Working Unit Field has to be set.");
					return;
				}

				bool lockPerTable = false;
				// Locking per table requires a 'tablename' column on the locking layer; without a
				// locking layer the check box is ignored.
				if (lockingTableLayer != null && checkBoxLockPerTable.Checked) {
					if (lockingTableLayer.FeatureTable.Columns.Contains("tablename")) {
						lockPerTable = true;
					} else {
						MessageBoxEx.Show("Locking table has no 'tablename' field", checkBoxLockPerTable.Text, icon: MessageBoxExIcon.Error);
						return;
					}
				}

				if (radioButtonUseTableConnection.Checked) {
					if (wuTableLoader == null) {
						MessageBoxEx.Show("Working Unit Table has to be set.", Text, icon: MessageBoxExIcon.Error);
						return;
					} else {
						// An existing table-based setting is reused, with its loaded geometries.
						// It survives only while the table key, the column and the buffer still match.
						if (wuSetting?.WuTableLoader == null || wuSetting.GeometryBuffer != geometryBuffer) {
							wuSetting = new WorkingUnitSetting(wuTableLoader, wuField, main.SpatialReference, geometryBuffer);
						}
					}
				}

				// An existing setting without a loader is kept only when no table loader is chosen
				// either; otherwise geometries are loaded through a temporary table-based setting
				// and handed to a setting that has no loader.
				if (radioButtonUseCurrentWorkingUnits.Checked) {
					if (wuSetting == null && wuTableLoader == null) {
						MessageBoxEx.Show("Working Unit Table has to be set.", Text, icon: MessageBoxExIcon.Error);
						return;
					} else {
						if (wuSetting == null || wuSetting.WuTableLoader != null || wuSetting.WuTableLoader?.Key != wuTableLoader?.Key) {
							var setting = new WorkingUnitSetting(wuTableLoader, wuField, main.SpatialReference, geometryBuffer);
							wuSetting = new WorkingUnitSetting(wuField, main.SpatialReference, setting.WorkingUnitGeometries, geometryBuffer);
						}
					}
				}

				var settings = new WorkingUnitSettings();
				settings.AddSetting(wuSetting);
				main.WorkingUnitSettings = settings;

				main.OnProjectChanged();

				// UpdateLayers always assigns a List<WorkingUnitLayer> as DataSource, which this
				// cast relies on.
				var workingLayers = (List<WorkingUnitLayer>)dataGridView_Layers.DataSource;
				var workingLayerList = new List<FeatureLayer>();
				foreach (var val in workingLayers) {
					// A row gets a filter if any filter box is ticked or locking is per table. For
					// Exclude only, attFilter is true and the exclude flag is true.
					if (val.AttributeFilterInclude || val.AttributeFilterExclude || val.ExtentFilter || lockPerTable) {
						var attFilter = val.AttributeFilterInclude || val.AttributeFilterExclude;
						var extentFilter = val.ExtentFilter;
						val.FeatureLayer.ChangeWorkingUnitFilter(new WorkingUnitFilter(wuField, null, attFilter, val.AttributeFilterExclude, extentFilter, null, false, lockPerTable));
						workingLayerList.Add(val.FeatureLayer);
					}
					// Edit permission is applied to every grid row, filtered or not.
					val.FeatureLayer.AllowEditSession = val.AllowEditing;
				}
				if (lockingTableLayer != null) {
					workingLayerList.Add(lockingTableLayer);
					// The locking layer carries no attribute or extent filter, is marked as
					// locking table and is never editable.
					lockingTableLayer.ChangeWorkingUnitFilter(new WorkingUnitFilter(wuField, null, false, false, false, null, true, lockPerTable));
					lockingTableLayer.AllowEditSession = false;
				}
				// Non-temporary layers not handled above, including those not shown in the grid,
				// lose any working-unit filter.
				foreach (var val in main.FeatureLayers) {
					if (!workingLayerList.Contains(val)&&!val.IsTempFeatureTable) {
						val.ChangeWorkingUnitFilter(null);
					}
				}

				// With no layer using the setting, the user may drop the settings entirely;
				// otherwise they stay as assigned above.
				if (workingLayerList.Count == 0) {
					if (MessageBoxEx.Show(ResLibViewerStrings.Question_Remove_WU_Settings, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes) {
						main.WorkingUnitSettings = null;
						main.OnProjectChanged();
					}
				}
				Close();
			} catch (Exception ex) {
				GlobalLog.LogError(ex);
			} finally {
				main.ResumeDrawing();
			}
		}

		private void button_Cancel_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button_SelectLocking_Click(object sender, EventArgs e) {
			// Candidate locking layers are filtered by this field name, so nothing can be listed
			// without one.
			if (string.IsNullOrWhiteSpace(comboBoxWuField.Text)) {
				return;
			}
			// Only non-temporary layers without geometry that contain the working-unit field are
			// offered.
			var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PredicateLayerClassifier(l =>
				l is FeatureLayer g && g.ShapeType == LibGo.Vector.GeometryType.None && !g.IsTempFeatureTable && g.FeatureTable.Columns.Contains(comboBoxWuField.Text)), null);
			var dialog = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, lockingTableLayer);
			if (dialog.ShowDialogEx() == DialogResult.OK) {
				setLockingTableLayer(dialog.SelectedObject as FeatureLayer);
			}
		}

		private void setLockingTableLayer(FeatureLayer layer) {
			lockingTableLayer = layer;
			if (layer != null) {
				textBox_LockingTable.Text = layer.NameInTOC;
			} else {
				textBox_LockingTable.Text = null;
			}
		}

		private void comboBoxWuField_SelectedIndexChanged(object sender, EventArgs e) {
			if (ignoreFieldChange) return;

			SetWuField(comboBoxWuField.Text);
		}

		/// <summary>
		/// Always rebuilds the grid, even when the field is unchanged; a changed column discards
		/// wuSetting.
		/// </summary>
		private void SetWuField(string newWuField) {
			if (newWuField != wuField) {
				wuField = newWuField;
				if (wuSetting != null && wuSetting.ColumnName != wuField) {
					wuSetting = null;
				}
			}
			UpdateLayers();
		}

		/// <summary>
		/// Produces an empty grid while no field is chosen. Row check states are read from each
		/// layer's current working-unit filter.
		/// </summary>
		private void UpdateLayers() {
			List<WorkingUnitLayer> layerList = new List<WorkingUnitLayer>();
			if (wuField != null) {
				foreach (var layer in main.FeatureLayers) {
					if (!layer.IsTempFeatureTable) {
						// Attribute filtering needs the field on the layer and where-clause
						// support; extent filtering needs geometry on both sides and geometry
						// filter support.
						bool canFilterWhere = layer.FeatureTable.CreationInfo.SupportsFilterWhereClause && layer.FeatureTable.Columns.Contains(wuField);
						bool canFilterExtent = wuLayerHasGeometry && layer.FeatureTable.CreationInfo.SupportsFilterGeometry && layer.ShapeType != LibGo.Vector.GeometryType.None;
						if (canFilterWhere || canFilterExtent) {
							layerList.Add(new WorkingUnitLayer(
								layer,
								canFilterWhere,
								canFilterExtent,
								layer.FeatureTable.CreationInfo.WorkingUnitFilter != null && layer.FeatureTable.CreationInfo.WorkingUnitFilter.UseWorkingUnitAttributeFilter && !layer.FeatureTable.CreationInfo.WorkingUnitFilter.ExcludeWorkingUnit,
								layer.FeatureTable.CreationInfo.WorkingUnitFilter != null && layer.FeatureTable.CreationInfo.WorkingUnitFilter.UseWorkingUnitAttributeFilter && layer.FeatureTable.CreationInfo.WorkingUnitFilter.ExcludeWorkingUnit,
								layer.FeatureTable.CreationInfo.WorkingUnitFilter != null && layer.FeatureTable.CreationInfo.WorkingUnitFilter.UseWorkingUnitGeometryFilter,
								layer.AllowEditSession
							));
						}
						// An existing locking table is restored from its filter; if several layers
						// qualify, the last one in the loop wins.
						if (layer.FeatureTable.CreationInfo.WorkingUnitFilter != null && layer.FeatureTable.CreationInfo.WorkingUnitFilter.UseAsLockingTable && layer.FeatureTable.Columns.Contains(wuField)) {
							setLockingTableLayer(layer);
							checkBoxLockPerTable.Checked = layer.FeatureTable.CreationInfo.WorkingUnitFilter.LockPerTable;
						}
					}
				}
			}
			dataGridView_Layers.DataSource = layerList;
		}

		private void dataGridView_Layers_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
			// Skips the header row (index -1) and the name column; the AllowEditing column is
			// never hidden.
			if (e.RowIndex >= 0 && e.ColumnIndex > 0) {
				WorkingUnitLayer layer = (WorkingUnitLayer)dataGridView_Layers.Rows[e.RowIndex].DataBoundItem;
				if ((e.ColumnIndex == 1 || e.ColumnIndex == 2) && !layer.CanAttributeFilter || e.ColumnIndex == 3 && !layer.CanExtentFilter) {
					// The XOR toggles ContentForeground out of the paint parts, so background and
					// borders are drawn but not the check box.
					e.Paint(e.CellBounds, e.PaintParts ^ DataGridViewPaintParts.ContentForeground);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// The grid edits only programmatically, so clicks toggle the bound object directly and the
		/// row is repainted to show it.
		/// </summary>
		private void dataGridView_Layers_CellContentClick(object sender, DataGridViewCellEventArgs e) {
			if (e.RowIndex >= 0) {
				WorkingUnitLayer layer = (WorkingUnitLayer)dataGridView_Layers.Rows[e.RowIndex].DataBoundItem;
				if (e.ColumnIndex == 1) { // AttributeFilterInclude
					layer.AttributeFilterInclude = !layer.AttributeFilterInclude;
				} else if (e.ColumnIndex == 2) { // AttributeFilterExclude
					layer.AttributeFilterExclude = !layer.AttributeFilterExclude;
				} else if (e.ColumnIndex == 3) { // ExtentFilter
					layer.ExtentFilter = !layer.ExtentFilter;
				} else if (e.ColumnIndex == 4) { // AllowEditing
					layer.AllowEditing = !layer.AllowEditing;
				}
				dataGridView_Layers.InvalidateRow(e.RowIndex);
			}
		}

		private void radioButtonUseTableConnection_CheckedChanged(object sender, EventArgs e) {
			if (radioButtonUseTableConnection.Checked) {
				labelWuLayer.Text = ResLibViewerStrings.Working_Unit_Table_;
			} else {
				labelWuLayer.Text = ResLibViewerStrings.Working_Layer_;
			}
		}

		/// <summary>
		/// Space or X flips every selected check box cell. All old values are read before any is
		/// written.
		/// </summary>
		private void dataGridView_Layers_KeyUp(object sender, KeyEventArgs e) {
			var gridView = (DataGridView)sender;
			const int VK_SPACE = 32; // All WinAPI user input constants are still relevant in managed code
			if (e.KeyCode == (Keys)VK_SPACE || e.KeyCode == Keys.X) {
				try {
					var modifiedCheckBoxStates = gridView.SelectedCells.OfType<DataGridViewCheckBoxCell>().Select(cbc => Tuple.Create(cbc, (bool)cbc.Value)).ToList();
					foreach (var newStateAndPreviousState in modifiedCheckBoxStates) {
						newStateAndPreviousState.Item1.Value = !newStateAndPreviousState.Item2;
					}
					gridView.Invalidate(true);
				} finally {
					e.Handled = true;
				}
			}
		}

		private void dataGridView_Layers_KeyDown(object sender, KeyEventArgs e) {
			// Marking every key as handled also stops the grid's own key navigation.
			e.Handled = true; // Space keys should not cause potentially bad behaviour where the whole row is highlighted
		}

	}
}
