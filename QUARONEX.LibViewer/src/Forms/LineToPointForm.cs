/*
 * Turns the features of a user-chosen layer into a new point shapefile and adds it to the map. The
 * layer is picked through a tree dialog and stored in featLayer by setFeatureLayer, and the output
 * path comes from the browse button. The start handler then checks this shared state and reads the
 * radio buttons to choose which points each feature yields: every vertex, one centroid, or segment
 * start and/or end points. Each point becomes its own row carrying the source feature's mapped
 * attributes, and the finished table is wrapped as a layer and added to main.
 */
namespace QUARONEX.LibViewer.Forms
{
	using QUARONEX.LibGo.Collections;
	using QUARONEX.LibGo.CoordinateSystems;
	using QUARONEX.LibGo.Data;
	using QUARONEX.LibGo.Data.Feature;
	using QUARONEX.LibGo.Helpers;
	using QUARONEX.LibGo.Vector;
	using QUARONEX.LibGo.WinForms;
	using QUARONEX.LibGo.WinForms.Helpers;
	using QUARONEX.LibGo.WinForms.TreeViewAdv;
	using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
	using QUARONEX.LibViewer.Helpers;
	using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
	using QUARONEX.LibViewer.Layer;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;


	public partial class LineToPointForm : Form
	{
		private readonly MapViewerManager main;
        /// <summary>
        /// Null until a layer is chosen; button_start_Click refuses to run while it is null.
        /// </summary>
        private FeatureLayer featLayer;
        
        public LineToPointForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
		}

		private void setFeatureLayer(FeatureLayer layer)
		{
			this.featLayer = layer;
			if (layer != null)
			{
				this.textBox_SelectedLayer.Text = layer.NameInTOC;
			}
			else
			{
				this.textBox_SelectedLayer.Text = null;
			}
		}


		private void button_browse_Click(object sender, EventArgs e)
		{
			string savePath = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Points", this.featLayer);
			if (!string.IsNullOrEmpty(savePath))
			{
				this.textBox_file.Text = savePath;
			}
		}


		private void button_start_Click(object sender, EventArgs e)
		{
			// Asking for selected features only when nothing is selected gets the same message as
			// having no layer.
			if (this.featLayer == null || (this.checkBox_selected.Checked && this.featLayer.SelectedFeaturesCount == 0))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Select_features_first, this.Text);
				return;
			}

			// This test comes after the null check because it reads featLayer.FeatureCount.
			if (this.featLayer.FeatureCount == 0 || string.IsNullOrEmpty(this.textBox_file.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text);
				return;
			}

			bool generateAllPoints = radioButtonAllPoints.Checked;
			bool generateCentroids = radioButtonCentroid.Checked;

			// The start-and-end option sets both flags, so a polyline with 3 segments yields 3
			// start points followed by 3 end points, 6 in all.
			bool generateStartPoints = radioButtonStartPoint.Checked || radioButtonStartAndEndPoint.Checked;
			bool generateEndPoints = radioButtonEndPoint.Checked || radioButtonStartAndEndPoint.Checked;

			bool sourceIsZAware = featLayer.ZAware;

			// Centroid output is created without Z (see the zAware argument below), so the user is
			// told. A saved "do not show again" response can suppress this notice.
			if (generateCentroids && sourceIsZAware)
			{
				WinFormsMessageBox sia = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
				sia.AllowSaveResponse = true;
				sia.UseSavedResponse = true;
				sia.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
				sia.Icon = MessageBoxExIcon.Information;
				sia.Caption = this.Text;
				sia.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
				sia.ShowDialog();
			}

			try
			{
				// Any existing shapefile at the target path is removed first. If that fails, the
				// run stops before drawing is suspended or any table is created.
				FileHelpers.DeleteShapeFile(textBox_file.Text);
			}
			catch
			{
				MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
				return;
			}

			var exceptionMsg = "";
			this.Cursor = Cursors.WaitCursor;

			// Paired with ResumeDrawing in the finally block, so the map redraws even when an
			// exception is thrown.
			main.SuspendDrawing();
			try
			{
				using (ProcessInfo.Create(out ProcessInfo pi, this.Text, true))
				using (pi.Pbc?.Create(this.Text))
				{
					UniqueList<string> problems = new UniqueList<string>();
					var featLayerTable = this.featLayer.FeatureTable;

					// The output keeps Z only for a Z-aware source and non-centroid modes. The
					// mappings are reused by CopyAttributes for every new row.
					var newTable = featLayerTable.CreateEmptyFeatureTableCopy(this.textBox_file.Text,
						GeometryType.Point,
						!generateCentroids && sourceIsZAware,
						main.SpatialReference, null, null, ref problems, out DataColumnMapping[] mappings, true);

					newTable.StartEditing();

					IEnumerable<FeatureRow> rowsToUse;
					if (this.checkBox_selected.Checked)
					{
						rowsToUse = featLayer.SelectedFeatures;
					}
					else
					{
						rowsToUse = featLayer;
					}

					foreach (FeatureRow featLayerFeature in rowsToUse)
					{
						// Features with no geometry add no rows, but the cancel check below still
						// runs for them.
						if (featLayerFeature.Geometry != null)
						{
							IEnumerable<DPoint> points;
							if (generateAllPoints)
							{
								if (sourceIsZAware)
								{
									points = featLayerFeature.Geometry.AllPoints3D.Select(p => new DPoint(p.X, p.Y, p.Z, featLayerFeature.Geometry.SpatRef));
								}
								else
								{
									points = featLayerFeature.Geometry.AllPoints.Select(p => new DPoint(p.X, p.Y, featLayerFeature.Geometry.SpatRef));
								}
							}
							else if (generateCentroids)
							{
								points = new[] { GeometryOperator.ComputeCentroid(featLayerFeature.Geometry) };
							}
							else
							{
								var thePoints = new List<DPoint>();
								if (generateStartPoints)
								{
									// Each segment from ToPolyline contributes its start point.
									// The Z value is passed along with sourceIsZAware, which
									// decides whether it is kept.
									thePoints.AddRange(featLayerFeature.Geometry.ToPolyline(false, true).Lines.Select(l => new DPoint(l.StartPoint3D.X, l.StartPoint3D.Y, l.StartPoint3D.Z, featLayerFeature.Geometry.SpatRef, sourceIsZAware)));
								}
								if (generateEndPoints)
								{
									thePoints.AddRange(featLayerFeature.Geometry.ToPolyline(false, true).Lines.Select(l => new DPoint(l.EndPoint3D.X, l.EndPoint3D.Y, l.EndPoint3D.Z, featLayerFeature.Geometry.SpatRef, sourceIsZAware)));
								}
								points = thePoints;

							}

							// One row per point, so a feature that yields several points has its
							// attributes repeated on each row.
							foreach (var point in points)
							{
								var newRow = newTable.CreateAndAttachNewFeature();
								FeatureTableHelpers.CopyAttributes(featLayerFeature, newRow, mappings, problems);
								newRow.Geometry = point;
							}
						}

						// Cancellation is checked once per feature. Edits are discarded with
						// false, the table is disposed, and the partly written file is deleted.
						if (pi.Canceled)
						{
							newTable.StopEditing(ProcessInfo.NoDialog, false);
							newTable.Dispose();
							FileHelpers.DeleteShapeFile(this.textBox_file.Text);
							return;
						}
					}

					// Passing true commits the edits, unlike the discard on cancel.
					newTable.StopEditing(ProcessInfo.NoDialog, true);

					if (problems.Count > 0)
					{
						MessageBoxEx.Show(string.Join(Environment.NewLine, problems), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
					}

					var newLayer = FeatureLayer.CreateFromTable(newTable, main, newTable.TableName);
					main.AddLayers(newLayer);

					if (main.OtherSettings.CloseToolWindowsOnSuccess)
					{
						this.Close();
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
				// The message is only stored here and shown after the finally block has restored
				// drawing and the cursor.
				exceptionMsg = ex.Message;
			}
			finally
			{
				main.ResumeDrawing();
				this.Cursor = Cursors.Default;
			}

			if (!string.IsNullOrWhiteSpace(exceptionMsg))
			{
				MessageBoxEx.Show(exceptionMsg, ResLibViewerStrings.An_error_occured_, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			}
		}

		private void button_SelectLayer_Click(object sender, EventArgs e)
		{
			// The tree holds only the layers that PolylineFeatureLayerClassifier accepts, and the
			// current layer is passed to the dialog.
			RootWrappedObjectNode tnr = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PolylineFeatureLayerClassifier());
			var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, tnr, this.featLayer);

			if (frm.ShowDialogEx() == DialogResult.OK)
			{
				// The as-cast gives null for any object that is not a FeatureLayer, which clears
				// the choice and empties the textbox.
				this.setFeatureLayer(frm.SelectedObject as FeatureLayer);
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

    }
}
