/*
 * Lets the user pick two vector layers of the same dimension and an output path, then writes a new
 * feature table that combines their geometries and attributes. The start handler builds the output
 * column list from both layers' schemas and creates the table. Inside main.Run it splits each
 * first-layer feature into its intersections with second-layer features, which carry attributes
 * from both layers, and its remaining uncovered part. With the "all" geometry option it also
 * writes the parts of second-layer features that no first-layer feature covers. A cancelled run
 * deletes the output shapefile, other exceptions are logged, and on success the table is added to
 * the map as a new layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	///   Dialog that combines two vector layers into a new vector output.
	/// </summary>
	public class CombineVectorLayersForm : Form
	{
		/// <summary>
		/// Supplies the layer tree, the output spatial reference, the Run method that executes the
		/// combine, and the close-on-success setting.
		/// </summary>
		private readonly MapViewerManager main;
		/// <summary>
		/// First input layer; its features always go to output and set the output shape type. Null
		/// until chosen.
		/// </summary>
		private FeatureLayer featLayer1;
		/// <summary>
		/// Second input layer; must have the same dimension as the first when the combine starts.
		/// Null until chosen.
		/// </summary>
		private FeatureLayer featLayer2;
		private System.ComponentModel.IContainer components;
		private Button button_start;
		private Label label1;
		private Button btnShowHelp;
		private Button button_SelectLayer1;
		private TextBox textBox_SelectedLayer1;
		private Label label4;
		private TextBox textBox_Output;
		private Button button_BrowseOutput;
		private TextBox textBox_SelectedLayer2;
		private Button button_SelectLayer2;
		private Label label2;
		private RadioButton radioButton_geoAll;
		private Button button_cancel;
		private CheckBox checkBoxPreventMultipart;
		private CheckBox checkBox_selected;
		private CheckBox checkBox_selected2;
		private RadioButton radioButton_geo1;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private RadioButton radioButton_fields1;
		private RadioButton radioButton_fieldsAll;
		private CheckBox checkBoxAddFidOfLayer2;

		#region Constructor

		/// <summary>
		///   Initializes a new instance of the <see cref="CombineVectorLayersForm" /> class.
		/// </summary>
		public CombineVectorLayersForm(MapViewerManager main)
		{
			this.InitializeComponent();
			// Applied after InitializeComponent because it adjusts the controls that call creates.
			this.FixDpiScalingIssues();
			this.main = main;
			QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}

		#endregion

		/// <summary>
		/// Stores the chosen layer and shows its table-of-contents name. A null layer, such as a
		/// picker result that is not a FeatureLayer, clears the text box. A z-aware layer triggers
		/// a warning that the user can suppress through the saved-response option.
		/// </summary>
		private void setFeatureLayer1(FeatureLayer layer)
		{
			this.featLayer1 = layer;
			if (this.featLayer1 != null)
			{
				this.textBox_SelectedLayer1.Text = layer.NameInTOC;
				if (this.featLayer1.ZAware)
				{
					QUARONEX.LibGo.WinForms.Helpers.WinFormsMessageBox m = QUARONEX.LibGo.WinForms.Helpers.WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
					m.AllowSaveResponse = true;
					m.UseSavedResponse = true;
					m.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
					m.Icon = MessageBoxExIcon.Warning;
					m.Caption = this.Text;
					m.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
					m.ShowDialog();
				}
			}
			else
				this.textBox_SelectedLayer1.Text = null;
			this.Refresh();
		}

		/// <summary>
		/// Same as setFeatureLayer1, but for the second layer and its text box.
		/// </summary>
		private void setFeatureLayer2(FeatureLayer layer)
		{
			this.featLayer2 = layer;
			if (this.featLayer2 != null)
			{
				this.textBox_SelectedLayer2.Text = layer.NameInTOC;
				if (this.featLayer2.ZAware)
				{
					QUARONEX.LibGo.WinForms.Helpers.WinFormsMessageBox m = QUARONEX.LibGo.WinForms.Helpers.WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
					m.AllowSaveResponse = true;
					m.UseSavedResponse = true;
					m.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
					m.Icon = MessageBoxExIcon.Warning;
					m.Caption = this.Text;
					m.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
					m.ShowDialog();
				}
			}
			else
				this.textBox_SelectedLayer2.Text = null;
			this.Refresh();
		}

		/// <summary>
		/// Validates the input, builds the column mappings, creates the output table, runs the
		/// geometry combine, then adds the result as a layer. OperationCanceledException deletes
		/// the output shapefile; any other exception is logged and nothing is added.
		/// </summary>
		private void button_start_Click(object sender, EventArgs e)
		{
			if ((this.featLayer1 == null) || (this.featLayer2 == null) || String.IsNullOrEmpty(this.textBox_Output.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
				return;
			}
			// Only layers of equal dimension combine, so a polyline layer paired with a polygon
			// layer is rejected here. This repeats the layer 2 picker's filter because layer 1 can
			// be changed after layer 2 is chosen.
			if (this.featLayer1.ShapeType.ToDimension() != this.featLayer2.ShapeType.ToDimension())
			{
				MessageBoxEx.Show(ResLibViewerStrings.This_operation_is_not_applicable_fo_the_chosen_geometry_types_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
				return;
			}
			// Collects problem texts reported by InsertFeature; UniqueList keeps each text once,
			// and they are shown together after the run.
			UniqueList<String> problems = new UniqueList<String>();
			try
			{
				// Both mappings go from output column name to source column name, compared without
				// regard to case.
				Dictionary<String, String> firstLayerColumnMapping = new Dictionary<String, String>(StringComparer.InvariantCultureIgnoreCase);
				Dictionary<String, String> secondLayerColumnMapping = new Dictionary<String, String>(StringComparer.InvariantCultureIgnoreCase);
				List<DataColumn> columns = new List<DataColumn>();
				List<DataColumn> optionalColumns = new List<DataColumn>();
				// Every column of layer 1 is offered for copying. The list of names already taken
				// is passed each time, and a null result means the column is skipped.
				foreach (DataColumn col in this.featLayer1.FeatureTable.Columns)
				{
					DataColumn newCol = FeatureTableHelpers.CreateColumnCopy(col, columns.Select(c => c.ColumnName).ToList(),
						false, false, optionalColumns, this.featLayer1.FeatureTable, this.featLayer2.FeatureTable);
					if (newCol != null)
					{
						columns.Add(newCol);
						firstLayerColumnMapping.Add(newCol.ColumnName, col.ColumnName);
					}
				}
				foreach (DataColumn col in this.featLayer2.FeatureTable.Columns)
				{
					// Layer 2 columns are copied either all of them, or only its primary key
					// column when "fields of layer 1" mode is chosen and the add-FID box is
					// checked.
					if (this.radioButton_fieldsAll.Checked || this.checkBoxAddFidOfLayer2.Checked && this.featLayer2.FeatureTable.IsPrimaryKey(col.Ordinal))
					{
						DataColumn newCol = FeatureTableHelpers.CreateColumnCopy(col, columns.Select(c => c.ColumnName).ToList(),
							false, false, optionalColumns, this.featLayer1.FeatureTable, this.featLayer2.FeatureTable);
						if (newCol != null)
						{
							columns.Add(newCol);
							secondLayerColumnMapping.Add(newCol.ColumnName, col.ColumnName);
						}
					}
				}
				// Optional columns collected by CreateColumnCopy are placed after all the copied
				// columns.
				columns.AddRange(optionalColumns);
				// The output takes layer 1's shape type and the viewer's spatial reference.
				// CreateNew also returns a name mapping, which the following lines apply to both
				// column mappings.
				FeatureTable featureClass = FeatureTableLoader.CreateLoader(this.textBox_Output.Text).CreateNew(this.featLayer1.ShapeType, false,
					columns, this.main.SpatialReference, null, out Dictionary<String, String> columnNamesMappingAdjusted);
				try
				{
					Dictionary<String, String> firstLayerColumnMappingAdjusted = firstLayerColumnMapping.GetAdjustedColumnMappings(columnNamesMappingAdjusted);
					Dictionary<String, String> secondLayerColumnMappingAdjusted;
					if (this.radioButton_fieldsAll.Checked)
						secondLayerColumnMappingAdjusted = secondLayerColumnMapping.GetAdjustedColumnMappings(columnNamesMappingAdjusted);
					else
					{
						// In "fields of layer 1" mode, layer 2 attributes still fill output
						// columns whose layer 1 source name also exists in layer 2, except FID.
						// For example, a shared NAME column is filled from layer 2 for
						// intersection pieces.
						if (this.checkBoxAddFidOfLayer2.Checked)
							secondLayerColumnMappingAdjusted = secondLayerColumnMapping.GetAdjustedColumnMappings(columnNamesMappingAdjusted);
						else
							secondLayerColumnMappingAdjusted = new Dictionary<String, String>();
						foreach (KeyValuePair<String, String> pair in firstLayerColumnMappingAdjusted)
						{
							if ((!pair.Value.Equals("FID", StringComparison.OrdinalIgnoreCase))
							  && (this.featLayer2.FeatureTable.Columns.Contains(pair.Value)))
								secondLayerColumnMappingAdjusted.Add(pair.Key, pair.Value);
						}
					}
					// Editing must be started before the InsertFeature calls inside Run, and it is
					// stopped after Run returns.
					featureClass.StartEditing();
					// Features with null geometry are dropped up front. The "selected" boxes limit
					// each layer to its selection.
					List<FeatureRow> features1 = (!this.checkBox_selected.Checked) ? this.featLayer1.Where(f => f.Geometry != null).ToList() :
						this.featLayer1.SelectedFeatures.Where(f => f.Geometry != null).ToList();
					List<FeatureRow> features2 = (!this.checkBox_selected2.Checked) ? this.featLayer2.Where(f => f.Geometry != null).ToList() :
						this.featLayer2.SelectedFeatures.Where(f => f.Geometry != null).ToList();
					// The option values are read into locals here, so the lambda uses the values
					// present when processing starts.
					bool geoAll = this.radioButton_geoAll.Checked;
					bool preventMultipart = this.checkBoxPreventMultipart.Checked;
					this.main.Run<Nothing>(this.Text, processInfo =>
					{
						using (IProgressBar pb = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Default))
						{
							SpatialIndexOptions spatialIndexOptions = SpatialIndexOptions.Default;
							using (ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>> allGroups = new ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>>())
							{
								// group2 holds the first layer's features and group1 the second
								// layer's. The flag passed for the second group is the inverse of
								// geoAll.
								ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> group2 = allGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(features1, false));
								ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> group1 = allGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(features2, !geoAll));
								GeoOpCheckMode check = GeometryOperator.GetOutputGeoCheckMode(GeoOpCheckMode.OutputValidate);
								allGroups.FinishAndValidate(processInfo, null, GeoOpCheckMode.OutputValidate, ref spatialIndexOptions, featureClass.CoordinatePrecision.PointsIdenticalTol);
								processInfo.ThrowIfCancellationRequested();
								// Each first-layer feature counts as two steps, and each
								// second-layer feature as one step when geoAll is set, so the
								// increments add up to 1. Example: 3 and 4 features with geoAll
								// gives 10 steps, a stepProg of 0.1, 0.6 from the first loop and
								// 0.4 from the second.
								int totalSteps = group2.ItemCount * 2;
								if (geoAll)
								{
									totalSteps += group1.ItemCount;
									// The first-layer group needs a spatial index only when the
									// second loop queries it.
									group2.CreateSpatialIndex(group1.ItemCount, ref spatialIndexOptions);
								}
								double stepProg = 1.0 / totalSteps;
								// Queries second-layer features whose geometry intersects a given
								// first-layer geometry.
								using (ProcessGeometriesGroupFilterer<ItemWithGeometry<FeatureRow>> secondLayerFilterer = group1.CreateFilterer())
								{
									// Reused for each feature; it holds the second-layer
									// geometries whose intersection produced output.
									var overlaps = new List<DGeometry>();
									foreach (ItemWithGeometry<FeatureRow> feature in group2.Items)
									{
										if (feature.Geometry != null)
										{
											overlaps.Clear();
											foreach (ItemWithGeometry<FeatureRow> intersected in secondLayerFilterer.GetPreparedIntersecting(feature.Geometry, ref spatialIndexOptions))
											{
												// GetComponents keeps only the parts that match the
												// output shape type. A null result means nothing is
												// inserted and the candidate is not subtracted
												// later.
												DGeometry intersection = DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeIntersection(feature.Geometry, intersected.Geometry, check));
												if (intersection != null)
												{
													// Intersection pieces get attributes from both
													// source rows through their adjusted mappings.
													featureClass.InsertFeature(intersection, preventMultipart, problems,
														Tuple.Create(feature.Item, firstLayerColumnMappingAdjusted), Tuple.Create(intersected.Item, secondLayerColumnMappingAdjusted));
													overlaps.Add(intersected.Geometry);
												}
											}
											// The union of the overlapping geometries is
											// subtracted, so the area already written as
											// intersections is not written twice. A feature with
											// no overlaps is copied whole.
											if (overlaps.Count > 0)
											{
												DGeometry overlapsUnion = GeometryOperator.ComputeUnaryUnion(ProcessInfo.NoDialog, overlaps, check);
												DGeometry difference = DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(feature.Geometry, overlapsUnion, check));
												if (difference != null)
													featureClass.InsertFeature(difference, preventMultipart, problems,
														Tuple.Create(feature.Item, firstLayerColumnMappingAdjusted));
											}
											else
												featureClass.InsertFeature(feature.Geometry, preventMultipart, problems,
													Tuple.Create(feature.Item, firstLayerColumnMappingAdjusted));
										}
										// The progress bar may be null when no progress container
										// is available; the two steps are still counted for a
										// feature skipped here.
										if (pb != null)
											pb.IncrementProgress(2 * stepProg);
										processInfo.ThrowIfCancellationRequested();
									}
									// Second pass: each second-layer feature contributes only its
									// part that no first-layer feature covers, because the first
									// pass already wrote the shared parts.
									if (geoAll)
									{
										using (ProcessGeometriesGroupFilterer<ItemWithGeometry<FeatureRow>> firstLayerFilterer = group2.CreateFilterer())
										{
											foreach (ItemWithGeometry<FeatureRow> feature in group1.Items)
											{
												if (feature.Geometry != null)
												{
													overlaps.Clear();
													// Unlike the first pass, every intersecting
													// candidate is subtracted, without computing the
													// intersection.
													foreach (ItemWithGeometry<FeatureRow> intersected in firstLayerFilterer.GetPreparedIntersecting(feature.Geometry, ref spatialIndexOptions))
														overlaps.Add(intersected.Geometry);
													if (overlaps.Count > 0)
													{
														DGeometry overlapsUnion = GeometryOperator.ComputeUnaryUnion(ProcessInfo.NoDialog, overlaps, check);
														DGeometry difference = DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(feature.Geometry, overlapsUnion, check));
														if (difference != null)
															featureClass.InsertFeature(difference, preventMultipart, problems,
																Tuple.Create(feature.Item, secondLayerColumnMappingAdjusted));
													}
													else
														featureClass.InsertFeature(feature.Geometry, preventMultipart, problems,
															Tuple.Create(feature.Item, secondLayerColumnMappingAdjusted));
												}
												if (pb != null)
													pb.IncrementProgress(stepProg);
												processInfo.ThrowIfCancellationRequested();
											}
										}
									}
								}
							}
						}
						// Run needs a return value; Nothing carries no result.
						return default;
					});
					// Reached only when Run returns without throwing; this stops editing on the
					// table filled by the combine.
					featureClass.StopEditing(ProcessInfo.NoDialog, true);
				}
				catch
				{
					// The table is disposed before the exception is rethrown to the outer
					// handlers.
					featureClass.Dispose();
					throw;
				}
				if (problems.Count != 0)
					MessageBoxEx.Show(String.Join(Environment.NewLine, problems), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Question);
				// The new layer is named after the output file name without its extension.
				FeatureLayer resultLayer = FeatureLayer.CreateFromTable(featureClass, this.main,
					System.IO.Path.GetFileNameWithoutExtension(this.textBox_Output.Text));
				this.main.AddLayers(resultLayer);
				// The dialog stays open unless the close-on-success setting is on.
				if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
					this.Close();
			}
			catch (OperationCanceledException) { FileHelpers.DeleteShapeFile(this.textBox_Output.Text); }
			catch (Exception ex) { GlobalLog.LogError(ex); }
		}

		private void button_SelectLayer1_Click(object sender, EventArgs e)
		{
			// The layer 1 picker lists only feature layers of type Polyline, MultiPoint or
			// Polygon. The current layer is passed to the picker as the initial choice.
			RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new PredicateLayerClassifier(
				l => (l is FeatureLayer c) && ((c.ShapeType == GeometryType.Polyline) || (c.ShapeType == GeometryType.MultiPoint) ||
				 (c.ShapeType == GeometryType.Polygon))));
			SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.featLayer1);
			if (form.ShowDialogEx() == DialogResult.OK)
				this.setFeatureLayer1(form.SelectedObject as FeatureLayer);
		}

		private void button_BrowseOutput_Click(object sender, EventArgs e)
		{
			// The file name is proposed as "Combined", and both chosen layers are passed in. An
			// empty result leaves the current path unchanged.
			string fName = BrowseHelpers.BrowseSaveVector(this.main,
				QUARONEX.LibGo.WinForms.GuiHelpers.VectorOutputRestoreKey, "Combined", this.featLayer1, this.featLayer2);
			if (!String.IsNullOrEmpty(fName))
				this.textBox_Output.Text = fName;
		}

		private void button_SelectLayer2_Click(object sender, EventArgs e)
		{
			PredicateLayerClassifier classifier;
			// Once layer 1 is chosen, the layer 2 picker lists only layers of the same dimension.
			// Otherwise it uses the same type filter as layer 1.
			if (this.featLayer1 != null)
				classifier = new PredicateLayerClassifier(l => (l is FeatureLayer c) && (c.ShapeType.ToDimension() == this.featLayer1.ShapeType.ToDimension()));
			else
				classifier = new PredicateLayerClassifier(l => (l is FeatureLayer c) && ((c.ShapeType == GeometryType.Polyline) || (c.ShapeType == GeometryType.MultiPoint) ||
				(c.ShapeType == GeometryType.Polygon)));
			RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, classifier);
			SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.featLayer2);
			if (form.ShowDialogEx()== DialogResult.OK)
				this.setFeatureLayer2(form.SelectedObject as FeatureLayer);
		}

		private void radioButton_fields1_CheckedChanged(object sender, EventArgs e)
		{
			// Adding layer 2's FID only makes sense when not all of its fields are copied, so the
			// box is enabled only in "fields of layer 1" mode.
			this.checkBoxAddFidOfLayer2.Enabled = this.radioButton_fields1.Checked;
		}

		#region GUI Management Methods

		private void button_cancel_Click(object sender, EventArgs e)
		{
			// Sets the result to Cancel before closing, so a caller using ShowDialog sees the
			// cancellation.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		///   Required method for Designer support - do not modify
		///   the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CombineVectorLayersForm));
			this.button_start = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_SelectLayer1 = new System.Windows.Forms.Button();
			this.textBox_SelectedLayer1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox_Output = new System.Windows.Forms.TextBox();
			this.button_BrowseOutput = new System.Windows.Forms.Button();
			this.textBox_SelectedLayer2 = new System.Windows.Forms.TextBox();
			this.button_SelectLayer2 = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.radioButton_geoAll = new System.Windows.Forms.RadioButton();
			this.button_cancel = new System.Windows.Forms.Button();
			this.checkBoxPreventMultipart = new System.Windows.Forms.CheckBox();
			this.checkBox_selected = new System.Windows.Forms.CheckBox();
			this.checkBox_selected2 = new System.Windows.Forms.CheckBox();
			this.radioButton_geo1 = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxAddFidOfLayer2 = new System.Windows.Forms.CheckBox();
			this.radioButton_fields1 = new System.Windows.Forms.RadioButton();
			this.radioButton_fieldsAll = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_start
			// 
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_SelectLayer1
			// 
			resources.ApplyResources(this.button_SelectLayer1, "button_SelectLayer1");
			this.button_SelectLayer1.Image = ResLibViewerImages.select_layer_small;
			this.button_SelectLayer1.Name = "button_SelectLayer1";
			this.button_SelectLayer1.UseVisualStyleBackColor = true;
			this.button_SelectLayer1.Click += new System.EventHandler(this.button_SelectLayer1_Click);
			// 
			// textBox_SelectedLayer1
			// 
			resources.ApplyResources(this.textBox_SelectedLayer1, "textBox_SelectedLayer1");
			this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			this.textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
			this.textBox_SelectedLayer1.ReadOnly = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// textBox_Output
			// 
			resources.ApplyResources(this.textBox_Output, "textBox_Output");
			this.textBox_Output.Name = "textBox_Output";
			// 
			// button_BrowseOutput
			// 
			resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
			this.button_BrowseOutput.Name = "button_BrowseOutput";
			this.button_BrowseOutput.UseVisualStyleBackColor = true;
			this.button_BrowseOutput.Click += new System.EventHandler(this.button_BrowseOutput_Click);
			// 
			// textBox_SelectedLayer2
			// 
			resources.ApplyResources(this.textBox_SelectedLayer2, "textBox_SelectedLayer2");
			this.textBox_SelectedLayer2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			this.textBox_SelectedLayer2.Name = "textBox_SelectedLayer2";
			this.textBox_SelectedLayer2.ReadOnly = true;
			// 
			// button_SelectLayer2
			// 
			resources.ApplyResources(this.button_SelectLayer2, "button_SelectLayer2");
			this.button_SelectLayer2.Image = ResLibViewerImages.select_layer_small;
			this.button_SelectLayer2.Name = "button_SelectLayer2";
			this.button_SelectLayer2.UseVisualStyleBackColor = true;
			this.button_SelectLayer2.Click += new System.EventHandler(this.button_SelectLayer2_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// radioButton_geoAll
			// 
			resources.ApplyResources(this.radioButton_geoAll, "radioButton_geoAll");
			this.radioButton_geoAll.Name = "radioButton_geoAll";
			this.radioButton_geoAll.UseVisualStyleBackColor = true;
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// checkBoxPreventMultipart
			// 
			resources.ApplyResources(this.checkBoxPreventMultipart, "checkBoxPreventMultipart");
			this.checkBoxPreventMultipart.Name = "checkBoxPreventMultipart";
			this.checkBoxPreventMultipart.UseVisualStyleBackColor = true;
			// 
			// checkBox_selected
			// 
			resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
			this.checkBox_selected.Name = "checkBox_selected";
			this.checkBox_selected.UseVisualStyleBackColor = true;
			// 
			// checkBox_selected2
			// 
			resources.ApplyResources(this.checkBox_selected2, "checkBox_selected2");
			this.checkBox_selected2.Name = "checkBox_selected2";
			this.checkBox_selected2.UseVisualStyleBackColor = true;
			// 
			// radioButton_geo1
			// 
			this.radioButton_geo1.Checked = true;
			resources.ApplyResources(this.radioButton_geo1, "radioButton_geo1");
			this.radioButton_geo1.Name = "radioButton_geo1";
			this.radioButton_geo1.TabStop = true;
			this.radioButton_geo1.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButton_geo1);
			this.groupBox1.Controls.Add(this.radioButton_geoAll);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.checkBoxAddFidOfLayer2);
			this.groupBox2.Controls.Add(this.radioButton_fields1);
			this.groupBox2.Controls.Add(this.radioButton_fieldsAll);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// checkBoxAddFidOfLayer2
			// 
			resources.ApplyResources(this.checkBoxAddFidOfLayer2, "checkBoxAddFidOfLayer2");
			this.checkBoxAddFidOfLayer2.Name = "checkBoxAddFidOfLayer2";
			this.checkBoxAddFidOfLayer2.UseVisualStyleBackColor = true;
			// 
			// radioButton_fields1
			// 
			resources.ApplyResources(this.radioButton_fields1, "radioButton_fields1");
			this.radioButton_fields1.Name = "radioButton_fields1";
			this.radioButton_fields1.UseVisualStyleBackColor = true;
			this.radioButton_fields1.CheckedChanged += new System.EventHandler(this.radioButton_fields1_CheckedChanged);
			// 
			// radioButton_fieldsAll
			// 
			this.radioButton_fieldsAll.Checked = true;
			resources.ApplyResources(this.radioButton_fieldsAll, "radioButton_fieldsAll");
			this.radioButton_fieldsAll.Name = "radioButton_fieldsAll";
			this.radioButton_fieldsAll.TabStop = true;
			this.radioButton_fieldsAll.UseVisualStyleBackColor = true;
			// 
			// CombineVectorLayersForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkBox_selected2);
			this.Controls.Add(this.checkBox_selected);
			this.Controls.Add(this.checkBoxPreventMultipart);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.textBox_SelectedLayer2);
			this.Controls.Add(this.button_SelectLayer2);
			this.Controls.Add(this.button_BrowseOutput);
			this.Controls.Add(this.textBox_Output);
			this.Controls.Add(this.textBox_SelectedLayer1);
			this.Controls.Add(this.button_SelectLayer1);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CombineVectorLayersForm";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
