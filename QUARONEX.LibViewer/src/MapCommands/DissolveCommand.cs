/*
 * Merges the selected features of the edited polygon or polyline layer that share the same values
 * in user-chosen fields. OnClick offers the manually editable columns, then inside main.Run groups
 * the valid selected rows by a text key built from the chosen values and asks each group for its
 * dissolved results. The results are passed back through the dissolvedFeatures list, which is read
 * after Run returns. For each result built from more than one row, the other rows are deleted and
 * the first row takes the merged geometry. The surviving rows are then selected.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.MapTools;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace QUARONEX.LibViewer.MapCommands
{
	public class DissolveCommand : ButtonBaseCommand
	{
		public DissolveCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.Dissolve, ResLibViewerImages.polygon_merge, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}

		/// <summary>
		/// Narrows the base result. The command stays enabled only for an edited layer in edit mode
		/// that is polygon, single polygon or polyline, is not Z aware and is not a work layer.
		/// </summary>
		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);

			enabled &= (main.EditedFeatureLayer != null &&
						main.EditedFeatureLayer.Editing &&
						(main.EditedFeatureLayer.ShapeType == GeometryType.Polygon ||
						 main.EditedFeatureLayer.ShapeType == GeometryType.SinglePolygon ||
						 main.EditedFeatureLayer.ShapeType == GeometryType.SinglePolygon ||
						 main.EditedFeatureLayer.ShapeType == GeometryType.Polyline) &&
						!main.EditedFeatureLayer.ZAware &&
						!main.EditedFeatureLayer.IsWorkLayer);

		}

		public override void OnClick(object sender, EventArgs e)
		{
			// With no layer or an empty selection the user is warned and nothing is grouped or
			// changed.
			if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			List<DataColumn> columns = new List<DataColumn>();

			// Only columns the feature table allows to be edited manually are offered as dissolve
			// fields.
			foreach (DataColumn column in main.EditedFeatureLayer.FeatureTable.Columns)
			{
				if (main.EditedFeatureLayer.FeatureTable.AllowManualEditing(column.Ordinal))
					columns.Add(column);
			}

			MultiSelectFromTreeForm columnsForm = new MultiSelectFromTreeForm(ResLibViewerStrings.Dissolve_Fields, null, columns, null, "ColumnName");

			// Any result other than OK leaves the layer untouched. BeginUpdate is paired with the
			// EndUpdate in the finally block.
			if (columnsForm.ShowDialogEx(main.Form) == DialogResult.OK)
			{
				main.BeginUpdate();

				try
				{
					main.FinishFeatureEditSketch();

					Selection<FeatureRow> inputFeatures = main.EditedFeatureLayer.SelectedFeatures;

					List<DissolvedFeature> dissolvedFeatures = new List<DissolvedFeature>();

					// Grouping and dissolving run inside main.Run, which supplies processInfo for
					// progress and cancellation. The only output is dissolvedFeatures, which the
					// edit loop below reads.
					main.Run(Text, (processInfo) =>
					{
						Dictionary<string, DissolvedFeatureGroup> dissolvedFeaturesDictionary = new Dictionary<string, DissolvedFeatureGroup>();

						using (IProgressBar pb = processInfo.Pbc?.Create(processInfo.ProcessTitle))
						{
							foreach (FeatureRow f in inputFeatures)
							{
								if (f.IsValid())
								{
									processInfo.ThrowIfCancellationRequested();

									List<object> dissolveFieldValues = new List<object>();
									// The key joins each chosen field's text with a separator, so
									// the values 5 and null give 5|||null|||. Rows with equal keys
									// share a group. With no field chosen, every row gets the same
									// key and all valid rows form one group.
									string key = "";

									foreach (DataColumn column in columnsForm.SelectedObjects.Cast<DataColumn>())
									{
										key += f.IsNull(column) ? "null|||" : $"{f[column]}|||";
										// The raw values, with DBNull for nulls, are stored on the
										// group only when the group is first created.
										dissolveFieldValues.Add(f.IsNull(column) ? DBNull.Value : f[column]);
									}

									DissolvedFeatureGroup dissolvedFeature;

									if (!dissolvedFeaturesDictionary.TryGetValue(key, out dissolvedFeature))
									{
										dissolvedFeature = new DissolvedFeatureGroup(null) { dissolveFieldValues = dissolveFieldValues };
										dissolvedFeaturesDictionary.Add(key, dissolvedFeature);
									}

									dissolvedFeature.Add(f);
								}
							}

							bool keepParts = true;

							SpatialIndexOptions indexOptions = SpatialIndexOptions.Default;

							foreach (KeyValuePair<string, DissolvedFeatureGroup> kvp in dissolvedFeaturesDictionary)
							{
								processInfo.ThrowIfCancellationRequested();

								foreach (var dissolvedFeature in kvp.Value.GetDissolvedFeatures(processInfo, keepParts, null, indexOptions, main.EditedFeatureLayer.ShapeType, false, main.SpatialReference))
								{
									// Only results built from two or more input rows are kept;
									// rows in a single-row result are left as they are.
									if (dissolvedFeature.Features.Count > 1)
										dissolvedFeatures.Add(dissolvedFeature);
								}
							}
						}

						return default(Nothing);
					});

					List<FeatureRow> dissolvedFeatureRows = new List<FeatureRow>();

					foreach (DissolvedFeature dissolvedFeature in dissolvedFeatures)
					{
						// Every member except First is deleted and First receives the merged
						// geometry, so the first row's attributes survive. For a result of three
						// rows, two are deleted and one is updated.
						main.EditedFeatureLayer.DeleteFeatures(dissolvedFeature.Features
																	.Where(p => p != dissolvedFeature.First)
																	.ToArray());

						dissolvedFeature.First.Geometry = dissolvedFeature.Geometry;

						dissolvedFeatureRows.Add(dissolvedFeature.First);
					}

					// The surviving rows are passed for selection. The first argument is true only
					// when the setting is KeepAll.
					main.EditedFeatureLayer.SetFeatureSelection(main.FeatureEditingSettings.SelectionAfterExplodeDissolveRemoveInnerRings == Settings.SelectionAfterExplodeDissolveRemoveInnerRings.KeepAll,
																false,
																dissolvedFeatureRows);
				}
				catch (OperationCanceledException)
				{
					//ignore
				}
				catch (Exception ex)
				{
					// Other errors are only logged. This method does not undo edits made before
					// the exception.
					GlobalLog.LogError(ex);
				}
				finally
				{
					main.EndUpdate();
				}
			}
		}
	}
}
