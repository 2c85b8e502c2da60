/*
 * Creates copies of chosen vector layers whose vertex heights come from the DEM layers loaded in
 * the viewer, plus a user-given vertical offset. The user picks layers in a tree dialog, an output
 * folder and, optionally, a maximum segment length for densifying line geometries. SetGui enables
 * the densify controls only when a line layer is chosen. button_start_Click checks the input and
 * asks to go on when the DEM extents leave part of the features uncovered. It then writes one
 * shapefile or GeoPackage per layer, copying attributes column by column, and passes the output
 * paths to FileHelpers.DeleteShapeFile if the run is cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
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
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
namespace QUARONEX.LibViewer.Forms
{
	public class CreateZAwareVectorLayerWithDemHeightForm : Form
	{
		/// <summary>
		/// Viewer manager that supplies the layer tree, DEM layers, spatial reference, height
		/// lookups and settings.
		/// </summary>
		private readonly MapViewerManager main;

		/// <summary>
		/// Set only through SetInputLayer and null until the user picks layers; it can hold several
		/// layers, since the selector allows 1 to 1000.
		/// </summary>
		private FeatureLayer[] inputLayers;

		private System.ComponentModel.IContainer components;

		private Button button_start;

		private Button btnShowHelp;

		private CheckBox checkBox_selected;

		private Button button_SelectInputLayer;

		private TextBox textBox_InputLayer;

		private Label label2;

		private Button button_BbrowseOutput;

		private Label label4;

		private TextBox textBox_folder;

		private Button button_cancel;

		private CheckBox checkBoxDensify;

		private TextBox textBoxMaxDensifyLength;

		private Label labelM;

		private Label label1;

		private TextBox textBoxVerticalOffset;

		private Label label3;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateZAwareVectorLayerWithDemHeightForm"/> class.
		/// </summary>
		/// <param name="main">The main.</param>
		public CreateZAwareVectorLayerWithDemHeightForm(MapViewerManager main)
		{
			this.InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			// inputLayers is still null here, so the densify checkbox and its length controls
			// start disabled.
			this.SetGui();
			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, base.GetType());
		}

		/// <summary>
		/// Handles the Click event of the button_start control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void button_start_Click(object sender, EventArgs e)
		{
			if (this.inputLayers == null || this.inputLayers.Length == 0 || string.IsNullOrWhiteSpace(this.textBox_folder.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			double verticalOffset;
			if (!double.TryParse(this.textBoxVerticalOffset.Text, out verticalOffset))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			double maxDensifyLength = 0.0;
			if (this.checkBoxDensify.Checked)
			{
				// The length is parsed only when densifying is checked; otherwise it stays 0.0,
				// which turns densification off in the geometry step below.
				if (!double.TryParse(this.textBoxMaxDensifyLength.Text, out maxDensifyLength) || maxDensifyLength <= 0.0)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
					return;
				}
			}
			// Counts selected or all features to match what will be copied; the total also sets
			// the progress step.
			int featureCount = this.inputLayers.Sum((FeatureLayer p) => this.checkBox_selected.Checked ? p.SelectedFeaturesCount : p.FeatureCount);
			if (featureCount == 0)
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			// The DEM set is confirmed first so that HasDemLayersLoaded reflects the current
			// choice.
			this.main.ConfirmDemLayerSet();
			if (!this.main.HasDemLayersLoaded)
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_DEM_in_TOC_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			// Starts empty and grows by union, using only non-null selected geometries or, without
			// the selection option, whole layer extents.
			Extent vectorExtent = Extent.Empty;
			if (this.checkBox_selected.Checked)
			{
				this.inputLayers.SelectMany((FeatureLayer p) => p.SelectedFeatures).Where((FeatureRow p) => p.Geometry != null).ForEach(delegate (FeatureRow p)
                {
                    vectorExtent.Union(p.Geometry.Extent);
                });
			}
			else
			{
				this.inputLayers.ForEach(delegate (FeatureLayer p)
                {
                    vectorExtent.Union(p.GetMapExtent());
                });
			}
			// Each DEM extent is subtracted from the feature extent, and any remainder counts as
			// uncovered area; e.g. features spanning x 0..10 with one DEM over 0..6 leave the
			// 6..10 strip, so the user is asked.
			DMultiPolygon dMultiPolygon = new DMultiPolygon(vectorExtent, this.main.SpatialReference);
			foreach (DMultiPolygon difference in from p in this.main.DemLayers
			select new DMultiPolygon(p.GetMapExtent(), this.main.SpatialReference))
			{
				dMultiPolygon = DGeometry.GetPolygonComponents((dMultiPolygon != null) ? GeometryOperator.ComputeDifference(dMultiPolygon, difference) : null);
			}
			if (dMultiPolygon != null && MessageBoxEx.Show(ResLibViewerStrings.The_selected_DEMs_do_not_fully_cover_the_extent_ + Environment.NewLine + ResLibViewerStrings.Continue, this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No)
			{
				return;
			}
			List<string> outputFilenames = new List<string>();
			try
			{
				// The length is entered in metres and converted to map units: geographic systems
				// divide by 111319.49 metres per degree at the equator (10 m becomes about
				// 0.0000898°), while projected ones divide by the linear unit size (0.3048 turns
				// 10 into about 32.8).
				if (this.main.SpatialReference != null)
				{
					if (this.main.SpatialReference.IsGeographic())
					{
						maxDensifyLength /= 111319.49079327358;
					}
					else
					{
						maxDensifyLength /= this.main.SpatialReference.GetLinearUnits();
					}
				}
				// Collects distinct warnings from both table creation and row copying, so each
				// message appears once.
				UniqueList<string> warnOnTrunc = new UniqueList<string>();
				// Progress step per feature; e.g. 200 features advance the bar by 0.005 each.
				double progress = 1.0 / featureCount;
				// A separate progress bar is created only when more than one layer is processed.
				using (ProcessInfo.Create(out ProcessInfo pi, this.Text, true, null, null, Microsoft.Extensions.Logging.LogLevel.Trace, null))
				{
					using IProgressBar progressBar = (this.inputLayers.Length > 1) ? pi.Pbc?.Create(this.Text, ProgressStyle.Normal) : null;
					foreach (FeatureLayer inputLayer in this.inputLayers)
					{
						// The output name is the cleaned layer name plus "_Z" in the chosen
						// folder, with ".shp" when the input is a shapefile and ".gpkg" otherwise.
						string outFilename = FileHelpers.getFreeFilePath(this.textBox_folder.Text, FileHelpers.CleanFileName(inputLayer.Name, false) + "_Z", (inputLayer.FilePath != null && inputLayer.FilePath.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase)) ? ".shp" : ".gpkg", true);
						// The path is recorded before writing starts, so a cancellation can also
						// remove a partly written file.
						outputFilenames.Add(outFilename);
						using FeatureTable featureTable = FeatureTableHelpers.CreateEmptyFeatureTableCopy(inputLayer.FeatureTable, outFilename, inputLayer.ShapeType, true, this.main.SpatialReference, null, null, ref warnOnTrunc, out DataColumnMapping[] columns, false);
						featureTable.StartEditing();
						IEnumerable<FeatureRow> enumerable = (!this.checkBox_selected.Checked) ? inputLayer : inputLayer.SelectedFeatures;
						foreach (FeatureRow item in enumerable)
						{
							// Rows without geometry are not copied but still advance the progress
							// bar.
							if (item.Geometry != null)
							{
								FeatureRow featureRow = featureTable.CreateAndAttachNewFeature();
								((DataRow)(object)featureRow).BeginEdit();
								foreach (DataColumnMapping dataColumnMapping in columns)
								{
									// A string target column with a positive MaxLength receives
									// only its first MaxLength characters; e.g. a 14-character
									// value in a 10-character field keeps 10 characters and adds a
									// warning.
									if (dataColumnMapping.B.DataType == typeof(string) && !((DataRow)(object)item).IsNull(dataColumnMapping.A) && dataColumnMapping.B.MaxLength > 0 && ((DataRow)(object)item)[dataColumnMapping.A].ToString().Length > dataColumnMapping.B.MaxLength)
									{
										((DataRow)(object)featureRow)[dataColumnMapping.B] = ((DataRow)(object)item)[dataColumnMapping.A].ToString().Substring(0, dataColumnMapping.B.MaxLength);
										warnOnTrunc.Add(string.Format(ResLibGoStrings.Value_in_field__0__too_long__truncating_, dataColumnMapping.A.ColumnName));
									}
									else
									{
										((DataRow)(object)featureRow)[dataColumnMapping.B] = ((DataRow)(object)item)[dataColumnMapping.A];
									}
								}
								((DataRow)(object)featureRow).EndEdit();
								DGeometry dGeometry = item.Geometry;
								// Densifying applies only to line geometries and happens before
								// heights are sampled, so the added vertices also get DEM heights.
								if (maxDensifyLength > 0.0 && (dGeometry is DLine || dGeometry is DPolyline))
								{
									dGeometry = dGeometry.CreateDensified(maxDensifyLength);
								}
								featureRow.Geometry = VertexHeightsToDemCommand.CreateWithDemHeight(dGeometry, this.main, verticalOffset);
							}
							progressBar?.IncrementProgress(progress);
							// Cancellation is checked after each feature; the resulting exception
							// is handled below.
							pi.ThrowIfCancellationRequested();
						}
						// Commits the edited table without a dialog before the next layer begins.
						featureTable.StopEditing(ProcessInfo.NoDialog, true);
					}
				}
				if (warnOnTrunc.Count > 0)
				{
					MessageBoxEx.Show(string.Join(Environment.NewLine, warnOnTrunc), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Question);
				}
				if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Information) == MessageBoxExResult.Yes)
				{
					this.main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, outputFilenames.ToArray());
				}
				if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
				{
					base.Close();
				}
			}
			catch (OperationCanceledException)
			{
				// Every output path recorded so far is removed, including those of layers that
				// were already finished.
				outputFilenames.ForEach(FileHelpers.DeleteShapeFile);
			}
			catch (Exception exc)
			{
				// Other errors are only logged: written files stay in place and the form stays
				// open.
				GlobalLog.LogError(exc);
			}
		}

		/// <summary>
		/// Keeps a densified vertex when it lies within half of maxDist of an original vertex, or
		/// when its Z is below the terrain height (the default editing height is the fallback);
		/// e.g. with maxDist 4, a vertex 1.5 from an original vertex is kept whatever its height.
		/// </summary>
		private DLine RemoveVerticesAboveGround(DLine originalLine, DLine densifiedLine, double maxDist)
		{
			List<DVector3> list = new List<DVector3>();
			foreach (DVector3 allPoint3D in densifiedLine.AllPoints3D)
			{
				int? nearestVertex = originalLine.getNearestVertex(allPoint3D.getVec2(), maxDist, out DVector2 _, out double dist);
				if ((nearestVertex.HasValue && dist < maxDist / 2.0) || allPoint3D.Z < this.main.GetPointHeight(allPoint3D.getVec2(), this.main.FeatureEditingSettings.DefaultHeight))
				{
					list.Add(allPoint3D);
				}
			}
			return new DLine(list, originalLine.SpatRef, true);
		}

		private void button_SelectInput_Click(object sender, EventArgs e)
		{
			// Only layers of the listed geometry types are offered in the tree.
			RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>
			{
				GeometryType.MultiPoint,
				GeometryType.Polyline,
				GeometryType.MultiPolygon,
				GeometryType.Polygon
			}), null);
			// The current layers are preselected, and between 1 and 1000 may be chosen.
			SelectFromTreeForm selectFromTreeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.SelectSingle, 1, 1000, this.inputLayers);
			if (selectFromTreeForm.ShowDialogEx() == DialogResult.OK)
			{
				this.SetInputLayer(selectFromTreeForm.SelectedObjects.Cast<FeatureLayer>().ToArray());
			}
		}

		private void SetInputLayer(FeatureLayer[] layers)
		{
			this.inputLayers = layers;
			this.textBox_InputLayer.Text = null;
			// SetGui below recomputes this whenever layers are given.
			this.checkBoxDensify.Enabled = true;
			if (this.inputLayers != null)
			{
				this.textBox_InputLayer.Text = string.Join("; ", this.inputLayers.Select((FeatureLayer p) => p.Name));
				this.SetGui();
			}
		}

		private void SetGui()
		{
			// Densifying is offered only when at least one chosen layer holds polylines or lines,
			// and the length field and its label follow the checkbox.
			this.checkBoxDensify.Enabled = (this.inputLayers != null && this.inputLayers.Any((FeatureLayer p) => p.ShapeType == GeometryType.Polyline || p.ShapeType == GeometryType.Line));
			this.labelM.Enabled = (this.textBoxMaxDensifyLength.Enabled = (this.checkBoxDensify.Enabled && this.checkBoxDensify.Checked));
		}

		private void button_BbrowseOutput_Click(object sender, EventArgs e)
		{
			string text = main.BrowseFolder(GuiHelpers.VectorOutputRestoreKey, true, null);
			// An empty result, such as a cancelled browse, leaves the current folder unchanged.
			if (!string.IsNullOrWhiteSpace(text))
			{
				this.textBox_folder.Text = text;
			}
		}

		/// <summary>
		/// Handles the Click event of the button_cancel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void button_cancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void checkBoxDensify_CheckedChanged(object sender, EventArgs e)
		{
			this.SetGui();
		}

		/// <summary>
		/// Disposes designer components along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout code that wires the button and checkbox events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateZAwareVectorLayerWithDemHeightForm));
			this.button_start = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.checkBox_selected = new System.Windows.Forms.CheckBox();
			this.button_SelectInputLayer = new System.Windows.Forms.Button();
			this.textBox_InputLayer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button_BbrowseOutput = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox_folder = new System.Windows.Forms.TextBox();
			this.button_cancel = new System.Windows.Forms.Button();
			this.checkBoxDensify = new System.Windows.Forms.CheckBox();
			this.textBoxMaxDensifyLength = new System.Windows.Forms.TextBox();
			this.labelM = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxVerticalOffset = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			base.SuspendLayout();
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
			this.checkBox_selected.Name = "checkBox_selected";
			this.checkBox_selected.UseVisualStyleBackColor = true;
			this.button_SelectInputLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
			resources.ApplyResources(this.button_SelectInputLayer, "button_SelectInputLayer");
			this.button_SelectInputLayer.Name = "button_SelectInputLayer";
			this.button_SelectInputLayer.UseVisualStyleBackColor = true;
			this.button_SelectInputLayer.Click += new System.EventHandler(this.button_SelectInput_Click);
			this.textBox_InputLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			resources.ApplyResources(this.textBox_InputLayer, "textBox_InputLayer");
			this.textBox_InputLayer.Name = "textBox_InputLayer";
			this.textBox_InputLayer.ReadOnly = true;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.button_BbrowseOutput, "button_BbrowseOutput");
			this.button_BbrowseOutput.Name = "button_BbrowseOutput";
			this.button_BbrowseOutput.UseVisualStyleBackColor = true;
			this.button_BbrowseOutput.Click += new System.EventHandler(this.button_BbrowseOutput_Click);
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			resources.ApplyResources(this.textBox_folder, "textBox_folder");
			this.textBox_folder.Name = "textBox_folder";
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			resources.ApplyResources(this.checkBoxDensify, "checkBoxDensify");
			this.checkBoxDensify.Name = "checkBoxDensify";
			this.checkBoxDensify.UseVisualStyleBackColor = true;
			this.checkBoxDensify.CheckedChanged += new System.EventHandler(this.checkBoxDensify_CheckedChanged);
			resources.ApplyResources(this.textBoxMaxDensifyLength, "textBoxMaxDensifyLength");
			this.textBoxMaxDensifyLength.Name = "textBoxMaxDensifyLength";
			resources.ApplyResources(this.labelM, "labelM");
			this.labelM.Name = "labelM";
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.textBoxVerticalOffset, "textBoxVerticalOffset");
			this.textBoxVerticalOffset.Name = "textBoxVerticalOffset";
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.textBoxVerticalOffset);
			base.Controls.Add(this.labelM);
			base.Controls.Add(this.checkBoxDensify);
			base.Controls.Add(this.textBoxMaxDensifyLength);
			base.Controls.Add(this.button_cancel);
			base.Controls.Add(this.button_BbrowseOutput);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.textBox_folder);
			base.Controls.Add(this.button_SelectInputLayer);
			base.Controls.Add(this.textBox_InputLayer);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.checkBox_selected);
			base.Controls.Add(this.btnShowHelp);
			base.Controls.Add(this.button_start);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "CreateZAwareVectorLayerWithDemHeightForm";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
