/*
 * Lets the user build contour lines from a single-band raster, clean them and add them to the map
 * as a new layer. A default raster is picked on open and can be replaced through a layer tree.
 * setRasterLayer and ExtentChanged share rasterLayer and initialExtent: they set the extent
 * control's spatial reference and default extent, and snap any edited extent to the raster's
 * cells. On start, the inputs are checked in turn. Then, inside main.Run, the contours are written
 * to the chosen file, reopened as a table and edited: short lines are dropped and the rest are
 * smoothed or cleaned, then reversed. The saved table becomes a feature layer added to the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Dialog that builds contour lines from a single-band raster, cleans them and adds the saved
	/// vector file to the map as a new layer.
	/// </summary>
	public class CreateIsolinesForm : Form
	{
		private readonly MapViewerManager main;
		/// <summary>
		/// Null until an acceptable layer is chosen. While null, ExtentChanged passes extents
		/// through unchanged and button_start_Click refuses to run.
		/// </summary>
		private RasterLayer rasterLayer;
		/// <summary>
		/// Set only by the extent constructor. When it is non-null, it replaces each chosen
		/// raster's own extent as the default, reprojected to that raster's spatial reference.
		/// </summary>
		private DEnvelope initialExtent;

		public CreateIsolinesForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			// The extent control is initialized before setRasterLayer, because setRasterLayer
			// assigns its spatial reference and default extent. If no raster is found, the null
			// layer just leaves the name box empty.
			extentControl1.Initialize(main, null, null, ExtentChanged);
			setRasterLayer(main.GetFirstDemOrFirstSingleBandRaster());

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		public CreateIsolinesForm(MapViewerManager main, Extent extent)
			: this(main)
		{
			// This runs after the chained constructor, so its first setRasterLayer call still saw
			// a null initialExtent and used the raster's own extent. The caller's extent replaces
			// it here and is reused whenever another layer is picked.
			this.initialExtent = new DEnvelope(extent, main.SpatialReference);
			extentControl1.SetSnappedExtentAndDefaultExtent(this.initialExtent.To(extentControl1.SpatialReference).Extent);
		}

		/// <summary>
		/// Extent callback handed to extentControl1.Initialize in the constructor.
		/// </summary>
		private Extent ExtentChanged(Extent extent)
		{
			if (rasterLayer == null)
			{
				return extent;
			}

			// Converting to a pixel index range and back snaps the extent outward or inward to the
			// raster's cell grid.
			return rasterLayer.RasterInfo.getExtent(rasterLayer.RasterInfo.getIndexExtent(extent));
		}

		/// <summary>
		/// Rejects rasters with a skew or RPC georeferencing. For an accepted layer, the spatial
		/// reference is set before the default extent, so that initialExtent is reprojected into
		/// the raster's reference. Failures inside the extent control are only logged, and the new
		/// layer stays selected.
		/// </summary>
		private void setRasterLayer(RasterLayer layer)
		{
			if (layer != null)
			{
				if (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc)
				{
					MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					// Returning before the assignment keeps the previously selected layer and its
					// extent settings.
					return;
				}
			}

			this.rasterLayer = layer;

			if (rasterLayer != null)
			{
				this.textBox_SelectedLayer.Text = rasterLayer.NameInTOC;

				try
				{
					this.extentControl1.SpatialReference = this.rasterLayer.SpatialReference;
					if (this.initialExtent == null)
					{
						this.extentControl1.DefaultExtent = this.rasterLayer.RasterInfo.Extent;
					}
					else
					{
						this.extentControl1.DefaultExtent = this.initialExtent.To(this.extentControl1.SpatialReference).Extent;
					}

					// Each layer change resets any extent the user entered back to the default.
					this.extentControl1.SetExtent(extentControl1.DefaultExtent);
				}
				catch (Exception ex)
				{
					GlobalLog.LogError(ex);
				}
			}
			else
			{
				this.textBox_SelectedLayer.Text = null;
			}
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// An empty result leaves the current path unchanged.
			string file = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Isolines", this.rasterLayer);

			if (!string.IsNullOrEmpty(file))
			{
				this.textBox_file.Text = file;
			}
		}

		/// <summary>
		/// The checks run in a fixed order: layer, path, overwrite, extent, numbers, intersection.
		/// Each failure shows a message and returns before any work starts. The old output is
		/// already deleted if a later check fails.
		/// </summary>
		private void button_start_Click(object sender, EventArgs e)
		{
			if (rasterLayer == null)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Select_DEM_first, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			if (String.IsNullOrEmpty(this.textBox_file.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			// test if we can overwrite
			try
			{
				// Deleting the old output before the long run shows early whether the file is
				// locked. A failure here aborts the run.
				FileHelpers.DeleteShapeFile(this.textBox_file.Text);
			}
			catch
			{
				MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, this.textBox_file.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
				return;
			}

			Extent extent;

			try
			{
				extent = (Extent)extentControl1.GetExtent();
			}
			catch
			{
				MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			double baseH = 0;
			double intervall = 50;
			try
			{
				// Double.Parse uses the current culture, so the decimal separator follows the
				// user's locale.
				baseH = Double.Parse(this.textBox1.Text);
				intervall = Double.Parse(this.textBox2.Text);
				if (intervall <= 0)
				{
					// Reuses the catch below, so an interval of zero or less gets the same message
					// as text that cannot be parsed.
					throw new Exception();
				}
			}
			catch
			{
				MessageBoxEx.Show(ResLibViewerStrings.Invalid_Base_or_Interval_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			// The extent is checked against the full-resolution raster, which is the same raster
			// read below.
			if (!Extent.Intersects(in extent, in rasterLayer.RasterLevels.FullRasterInfo.Extent))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Selected_Extent_does_not_intersect_the_DEM, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			// The lambda uses these locals, not the form's controls.
			DataRaster dem = rasterLayer.RasterLevels.GetFullRaster();
			string filename = this.textBox_file.Text;
			string runTitle = this.Text;
			bool smoothLines = this.checkBox_smoothing.Checked;

			try
			{
				FeatureTable table = main.Run(runTitle, processInfo =>
				{
					// Only the pixels of the chosen extent are contoured.
					IndexExtent indexExtent = dem.getRelevantPixelRange(extent);

					RasterAlgorithms.CreateContourLines(processInfo, dem, indexExtent, filename, intervall, baseH, null, smoothLines ? 3 : 1);
					// The lines written to filename are reopened as a table in the dem's spatial
					// reference, so they can be edited in place.
					FeatureTable isolines = FeatureTableLoader.CreateLoader(filename).OpenExisting(ProcessInfo.NoDialog, dem.SpatRef, null, null);

					try
					{
						// Pbc may be null, which makes pb null. Every use of pb below is therefore
						// null-conditional.
						using (IProgressBar pb = processInfo.Pbc?.Create(ResLibViewerStrings.Editing, ProgressStyle.Style0))
						{
							// Lines shorter than three of the finest cells are dropped. For
							// example, a 10-unit cell gives 30 units.
							double cleanSize = dem.MinCellSize * 3;
							isolines.StartEditing();
							List<FeatureRow> fieldsToRemove = new List<FeatureRow>();
							IGeometrySimplifier simpl = new DouglasPeuckerLineSimplifier(false);
							VertexCleaner cleaner = new VertexCleaner(isolines.CoordinatePrecision.PointsDuplicateTol);
							processInfo.NoProgressBars();
							// A double, so i / Rows.Count below is not integer division.
							double i = 0;

							foreach (FeatureRow row in isolines.ValidFeatures)
							{
								// Geometries that are not polylines are left unchanged and kept.
								DPolyline polyline = row.Geometry as DPolyline;

								if (polyline != null)
								{
									if (polyline.TotalLength < cleanSize)
									{
										fieldsToRemove.Add(row);
									}
									else
									{
										if (smoothLines)
										{
											// The tolerance is a tenth of a cell: 30 / (10 * 3) =
											// 1 for a 10-unit cell.
											polyline = polyline.CreateGeneralizedPolyline(cleanSize / (10 * 3), simpl);
											polyline = polyline?.CreateSmoothedVersion(7.0);
											// Both branches reverse the processed line before
											// storing it.
											polyline = polyline?.CreateReversedPolyline();
										}
										else
										{
											polyline = GeometryOperator.CleanGeometry(polyline, true, cleaner)?.GetLineComponents();
											polyline = polyline?.CreateReversedPolyline();
										}

										if (polyline != null)
										{
											row.Geometry = polyline;
										}
										else
										{
											// A step that returns null removes the feature instead
											// of keeping its original geometry.
											fieldsToRemove.Add(row);
										}
									}
								}

								// The post-increment reports the old count. With 200 rows, the
								// 51st row reports 50 / 200 = 0.25, and the last row reports 199 /
								// 200.
								pb?.SetProgress(i++ / isolines.Rows.Count);
								// Cancellation is checked once per row. The exception it throws
								// goes through the cleanup catch below and then reaches the
								// OperationCanceledException handler.
								processInfo.ThrowIfCancellationRequested();
							}

							// Rows are collected during the loop and deleted only after it, so
							// ValidFeatures is not changed while it is being enumerated.
							isolines.DeleteFeatures(fieldsToRemove.ToArray());
							isolines.StopEditing(ProcessInfo.NoDialog, true);

							return isolines;
						}
					}
					catch
					{
						// Any failure, including cancellation, ends editing with false and
						// disposes the table. The exception is then rethrown to the outer
						// handlers. A failure during this cleanup is only logged, so the original
						// exception still propagates.
						try
						{
							if (isolines.Editing)
							{
								isolines.StopEditing(ProcessInfo.NoDialog, false);
							}
							isolines.Dispose();
						}
						catch (Exception e2)
						{
							GlobalLog.LogWarning(e2, "Exception while cleanup.");
						}
						throw;
					}
				});

				// The returned table is wrapped in a new layer and added to the map. The dialog
				// closes only when the setting asks for it; otherwise it stays open for another
				// run.
				FeatureLayer layer = FeatureLayer.CreateFromTable(table, main, null);
				main.AddLayers(layer);

				if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
				{
					this.Close();
				}
			}
			catch (OperationCanceledException)
			{
				// A cancelled run may leave a partly written file, so the output is removed.
				FileHelpers.DeleteShapeFile(this.textBox_file.Text);
			}
			catch (Exception ex)
			{
				// Other failures are logged here. The output file is not deleted and the dialog
				// stays open.
				GlobalLog.LogError(ex);
			}
		}

		private void button_SelectLayer_Click(object sender, EventArgs e)
		{
			// The tree offers only layers accepted by SingleBandRasterClassifier.
			RootWrappedObjectNode node = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new SingleBandRasterClassifier(), null);

			SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, node, rasterLayer);

			if (form.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
			{
				// A selection that is not a RasterLayer becomes null through the as cast, and
				// setRasterLayer then clears the current layer.
				setRasterLayer(form.SelectedObject as RasterLayer);
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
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
		/// Texts, positions and sizes come from the form's resources through ApplyResources. The
		/// code sets only handlers, images and styling. As button_start_Click reads them, textBox1
		/// holds the base height and textBox2 the interval.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateIsolinesForm));
			this.button_start = new Button();
			this.label1 = new Label();
			this.btnShowHelp = new Button();
			this.button_browse = new Button();
			this.label2 = new Label();
			this.textBox_file = new TextBox();
			this.label3 = new Label();
			this.textBox1 = new TextBox();
			this.label4 = new Label();
			this.textBox2 = new TextBox();
			this.button_SelectLayer = new Button();
			this.textBox_SelectedLayer = new TextBox();
			this.checkBox_smoothing = new CheckBox();
			this.button_cancel = new Button();
			this.extentControl1 = new ExtentControl();
			this.SuspendLayout();
			// 
			// button_start
			// 
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new EventHandler(this.button_start_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new EventHandler(this.button_browse_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBox_file
			// 
			resources.ApplyResources(this.textBox_file, "textBox_file");
			this.textBox_file.Name = "textBox_file";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// textBox2
			// 
			resources.ApplyResources(this.textBox2, "textBox2");
			this.textBox2.Name = "textBox2";
			// 
			// button_SelectLayer
			// 
			resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
			this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
			this.button_SelectLayer.Name = "button_SelectLayer";
			this.button_SelectLayer.UseVisualStyleBackColor = true;
			this.button_SelectLayer.Click += new EventHandler(this.button_SelectLayer_Click);
			// 
			// textBox_SelectedLayer
			// 
			resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
			this.textBox_SelectedLayer.BackColor = Color.FromArgb(235, 240, 245);
			this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
			this.textBox_SelectedLayer.ReadOnly = true;
			// 
			// checkBox_smoothing
			// 
			resources.ApplyResources(this.checkBox_smoothing, "checkBox_smoothing");
			this.checkBox_smoothing.Name = "checkBox_smoothing";
			this.checkBox_smoothing.UseVisualStyleBackColor = true;
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
			// 
			// extentControl1
			// 
			this.extentControl1.BorderStyle = BorderStyle.FixedSingle;
			this.extentControl1.DefaultExtent = null;
			resources.ApplyResources(this.extentControl1, "extentControl1");
			this.extentControl1.Name = "extentControl1";
			this.extentControl1.SpatialReference = null;
			// 
			// CreateIsolinesForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.extentControl1);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.checkBox_smoothing);
			this.Controls.Add(this.button_SelectLayer);
			this.Controls.Add(this.textBox_SelectedLayer);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox_file);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateIsolinesForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private IContainer components = null;
		private Button button_start;
		private Label label1;
		private Button btnShowHelp;
		private Button button_browse;
		private Label label2;
		private TextBox textBox_file;
		private Label label3;
		private TextBox textBox1;
		private Label label4;
		private TextBox textBox2;
		private Button button_SelectLayer;
		private TextBox textBox_SelectedLayer;
		private CheckBox checkBox_smoothing;
		private Button button_cancel;
		private ExtentControl extentControl1;
	}
}
