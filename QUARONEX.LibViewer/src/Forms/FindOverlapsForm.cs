/*
 * Finds where features of the chosen polygon or polyline layers overlap, writes each overlapping
 * piece as a feature of a new output file and adds that file to the map as a layer. The layer
 * picker hands its choice to setFeatureLayer, which fills featLayers only when all chosen layers
 * share one geometry type; button_start_Click then reads featLayers, the output path and the
 * optional extent. It gathers rows into groups, tests every pair inside a group and writes the
 * intersections while the output table is in editing mode. Cancelling or an exception stops
 * editing without saving and deletes the output again.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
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
	public class FindOverlapsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Filled only by setFeatureLayer and read by button_start_Click; after a successful
		/// selection every layer in it has the same ShapeType, which the output table relies on.
		/// </summary>
		private readonly List<FeatureLayer> featLayers = new List<FeatureLayer>();

		private readonly MapViewerManager main;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button button_start;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_SelectLayer;
		private System.Windows.Forms.TextBox textBox_SelectedLayer;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox_Output;
		private System.Windows.Forms.Button button_BrowseOutput;
		private System.Windows.Forms.Button button_cancel;

		private CheckBox checkBoxLayerIndividually;
		private ExtentControl extentControl1;

		public FindOverlapsForm(MapViewerManager main)
		{
			this.InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			this.main = main;

			// The extent control needs the manager before GetExtent can be used in
			// button_start_Click.
			this.extentControl1.Initialize(this.main);

			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}

		private void setFeatureLayer(object[] layers)
		{
			// Cleared before validation, so a rejected selection leaves featLayers empty and the
			// start button will refuse to run.
			this.featLayers.Clear();
			this.textBox_SelectedLayer.Text = "";

			GeometryType geoType = 0;
			foreach (FeatureLayer fl in layers.Cast<FeatureLayer>())
			{
				// A differing spatial reference only produces a warning; the layer is still
				// accepted.
				if (!SpatRefHelpers.IsEqualOrCannotTransform(this.main.DataLayerSpatialReference, fl.SpatialReference))
				{
					var msg = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.TopologyInDifferentSpatRefWarning);
					msg.AllowSaveResponse = true;
					msg.UseSavedResponse = true;
					msg.Text = ResLibViewerStrings.TopologyInDifferentSpatRefWarning;
					msg.Icon = MessageBoxExIcon.Error;
					msg.Caption = this.Text;
					msg.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
					msg.ShowDialog();
				}

				// The first layer's ShapeType becomes the reference that every later layer must
				// match.
				if (geoType == 0)
				{
					geoType = fl.ShapeType;
				}

				if (geoType != fl.ShapeType)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Different_geometry_types_selected_, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
			}

			foreach (FeatureLayer fl in layers.Cast<FeatureLayer>())
			{
				this.textBox_SelectedLayer.Text += fl.NameInTOC + "; ";
				this.featLayers.Add(fl);
			}

			// Grouping per layer only changes anything when there is more than one layer.
			this.checkBoxLayerIndividually.Enabled = this.featLayers.Count > 1;
			this.Refresh();
		}

		private void button_start_Click(object sender, EventArgs e)
		{
			if (this.featLayers.Count == 0)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
				return;
			}

			if (string.IsNullOrEmpty(this.textBox_Output.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
				return;
			}

			try
			{
				// Any existing output is removed up front; if that fails, nothing is processed.
				FileHelpers.DeleteShapeFile(this.textBox_Output.Text);
			}
			catch
			{
				MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, this.textBox_Output.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			Extent? ext;
			try
			{
				// A null extent means no spatial limit; an unparsable entry throws and aborts
				// here.
				ext = this.extentControl1.GetExtent();
			}
			catch
			{
				MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
				return;
			}

			// Holds the output table only while it is in editing mode, so the catch block knows
			// whether edits must be discarded; it is reset to null after every StopEditing.
			FeatureTable? editingTable = null;
			try
			{
				int overlapCount = 0;
				FeatureTable destOutputFeatureTable;
				using (ProcessInfo.Create(out ProcessInfo pi, this.Text))
				{
					using (IProgressBar pb = pi.Pbc?.Create(this.Text))
					{
						// Keyed by table, so layers sharing one table are labelled with the first
						// layer's name, cut to 100 characters to leave room for " FID:" and the
						// key in the 254-character Feature1/Feature2 columns.
						Dictionary<FeatureTable, string> sourceFeatureTableNames = new Dictionary<FeatureTable, string>();
						// outer List has an item for every group of layers checked together, inner List contains the actual geometries
						List<List<FeatureRow>> rowGroups = new List<List<FeatureRow>>();

						OrderedUniqueLinkedList<FeatureRow> rows = new OrderedUniqueLinkedList<FeatureRow>();
						foreach (FeatureLayer fl in this.featLayers)
						{
							if (!sourceFeatureTableNames.ContainsKey(fl.FeatureTable))
							{
								string nm = fl.Name;
								if (nm.Length > 100)
								{
									nm = nm.Substring(0, 100);
								}

								sourceFeatureTableNames.Add(fl.FeatureTable, nm);
							}
							
							// With an extent, rows without geometry or outside it are dropped
							// here; without one, every row of the layer is added.
							if (ext.HasValue)
							{
								foreach (FeatureRow fr in fl)
								{
									if (fr.Geometry != null && fr.Geometry.HitTest(ext.Value))
									{
										rows.Add(fr);
									}
								}
							}
							else
							{
								rows.AddRange(fl);
							}
							
							// Checked, each layer forms its own group and features are compared
							// only within their layer; unchecked, one group spans all layers.
							// Layers with 3 and 2 rows give 3 + 1 = 4 pairs individually, but 10
							// pairs combined.
							if (this.checkBoxLayerIndividually.Checked)
							{
								rowGroups.Add(rows.ToList());
								rows = new OrderedUniqueLinkedList<FeatureRow>();
							}
						}

						if (!this.checkBoxLayerIndividually.Checked)
						{
							rowGroups.Add(rows.ToList());
						}

						List<DataColumn> columns = new List<DataColumn>();
						columns.Add(DataTableHelpers.CreateColumn("Checked", typeof(string), null, true, 50));
						columns.Add(DataTableHelpers.CreateColumn("Feature1", typeof(string), null, true, 254));
						columns.Add(DataTableHelpers.CreateColumn("Feature2", typeof(string), null, true, 254));

						// All layers share this type, so the first layer decides whether the last
						// column holds an area or a length.
						if (this.featLayers[0].ShapeType == GeometryType.MultiPolygon)
						{
							columns.Add(DataTableHelpers.CreateColumn(SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Shapefile, SpecialColumn.Polygon_Area), typeof(double), null, true));
						}
						else
						{
							columns.Add(DataTableHelpers.CreateColumn(SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Shapefile, SpecialColumn.Polyline_Length), typeof(double), null, true));
						}

						// The output uses the map's data-layer spatial reference.
						destOutputFeatureTable = FeatureTableLoader.CreateLoader(this.textBox_Output.Text).CreateNew(this.featLayers[0].ShapeType, false, columns, this.main.DataLayerSpatialReference, this.main.DataLayerSpatialReference);
						destOutputFeatureTable.StartEditing();
						editingTable = destOutputFeatureTable;
						double currentCount = 0;
						double totalCount = rowGroups.Sum(grp => MiscHelpers.GetCombinationCount(grp.Count));

						// Each unordered pair is tested once because j starts after i.
						foreach (List<FeatureRow> group in rowGroups)
						{
							for (int i = 0; i < group.Count; i++)
							{
								FeatureRow featureRow = group[i];
								if (featureRow.Geometry != null)
								{
									// Only matters when an extent is set; rows reaching here were
									// already filtered by it during collection.
									if (!ext.HasValue || featureRow.Geometry.HitTest(ext.Value))
									{
										for (int j = i + 1; j < group.Count; j++)
										{
											FeatureRow fr2 = group[j];
											if (GeometryOperator.Overlaps(featureRow.Geometry, fr2.Geometry))
											{
												// The branch follows the first row's geometry;
												// polygon intersections are split into single
												// polygons, each written as its own feature.
												if (featureRow.Geometry is DMultiPolygon)
												{
													DMultiPolygon intersection = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(featureRow.Geometry, fr2.Geometry, false));
													if (intersection != null)
													{
														foreach (DSinglePolygon polygon in intersection.Polygons)
														{
															// Pieces are tested against the extent again, so
															// only the parts touching it are written, not every
															// part of an overlap that touches it somewhere.
															if (!ext.HasValue || polygon.HitTest(ext.Value))
															{
																FeatureRow polygonRow = destOutputFeatureTable.CreateAndAttachNewFeature();
																polygonRow.Geometry = new DMultiPolygon(polygon);
																polygonRow["Feature1"] = sourceFeatureTableNames[featureRow.FeatureTable] + " FID:" + featureRow.GetFeatureKey();
																polygonRow["Feature2"] = sourceFeatureTableNames[fr2.FeatureTable] + " FID:" + fr2.GetFeatureKey();
																overlapCount++;
															}
														}
													}
												}
												else
												{
													// For line layers only the shared stretches are
													// kept, each single line becoming one output
													// feature.
													DPolyline overlappingLines = LineOverlap.GetOverlappingLines(featureRow.Geometry as DPolyline, fr2.Geometry as DPolyline);
													if (overlappingLines != null)
													{
														foreach (DLine line in overlappingLines.Lines)
														{
															if (!ext.HasValue || line.HitTest(ext.Value))
															{
																FeatureRow lineRow = destOutputFeatureTable.CreateAndAttachNewFeature();
																lineRow.Geometry = new DPolyline(line);
																lineRow["Feature1"] = sourceFeatureTableNames[featureRow.FeatureTable] + " FID:" + featureRow.GetFeatureKey();
																lineRow["Feature2"] = sourceFeatureTableNames[fr2.FeatureTable] + " FID:" + fr2.GetFeatureKey();
																overlapCount++;
															}
														}
													}
												}
											}
										}
									}
								}

								if (pb != null)
								{
									// Adds the number of pairs row i starts; in a group of 4 that
									// is 3, 2, 1 and 0, six pairs in all.
									currentCount += (group.Count - 1 - i);
									pb.SetProgress(currentCount / totalCount);
								}
								
								// Cancellation is checked once per outer row, not per pair; the
								// edits are discarded, the file deleted, and leaving the using
								// blocks disposes the progress bar and process info.
								if (pi.Canceled)
								{
									destOutputFeatureTable.StopEditing(ProcessInfo.NoDialog, false);
									destOutputFeatureTable.Dispose();
									editingTable = null;
									FileHelpers.DeleteShapeFile(this.textBox_Output.Text);
									return;
								}
							}
						}

						// Edits are saved only after all groups have been processed.
						destOutputFeatureTable.StopEditing(ProcessInfo.NoDialog, true);
						editingTable = null;
					}
				}

				// With no overlaps the empty file is removed and no layer is added; the form may
				// still close below.
				if (overlapCount == 0)
				{
					destOutputFeatureTable.Dispose();
					MessageBoxEx.Show(ResLibViewerStrings.No_overlaps_found_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
					FileHelpers.DeleteShapeFile(this.textBox_Output.Text);
				}
				else
				{
					// The new layer is named after the output file name without its extension.
					FeatureLayer resultLayer = FeatureLayer.CreateFromTable(destOutputFeatureTable, this.main, Path.GetFileNameWithoutExtension(this.textBox_Output.Text));
					this.main.AddLayers(resultLayer);
				}

				if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
				{
					this.Close();
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and shown. The form stays open.
				GlobalLog.LogError(ex);
				// Only a table still in editing mode needs rollback; cleanup errors are logged so
				// they do not hide the original exception.
				if (editingTable != null)
				{
					try
					{
						editingTable.StopEditing(ProcessInfo.NoDialog, false);
						editingTable.Dispose();
						FileHelpers.DeleteShapeFile(this.textBox_Output.Text);
					}
					catch (Exception cleanupEx)
					{
						GlobalLog.LogError(cleanupEx);
					}
				}
			}
		}

		private void button_SelectLayer_Click(object sender, EventArgs e)
		{
			// The picker offers only feature layers of polygon or polyline type and starts with
			// the current selection preselected.
			RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
				this.main.LayerGroup,
				new PredicateLayerClassifier(l => l is FeatureLayer fl && (fl.ShapeType == GeometryType.MultiPolygon || fl.ShapeType == GeometryType.Polyline)));

			SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.SelectLeaves, 1, 100, this.featLayers.ToArray());
			if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
			{
				this.setFeatureLayer(f.SelectedObjects);
			}
		}

		private void button_BrowseOutput_Click(object sender, EventArgs e)
		{
			string shpPath = BrowseHelpers.BrowseSaveVector(this.main, "VectorChecksOutput", "Overlaps");
			// An empty result leaves the previous output path unchanged.
			if (!string.IsNullOrEmpty(shpPath))
			{
				this.textBox_Output.Text = shpPath;
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			// Setting the result before Close lets a caller that opened the form modally see it
			// was cancelled.
			this.DialogResult = DialogResult.Cancel;

			this.Close();
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindOverlapsForm));
            button_start = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            btnShowHelp = new System.Windows.Forms.Button();
            button_SelectLayer = new System.Windows.Forms.Button();
            textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            textBox_Output = new System.Windows.Forms.TextBox();
            button_BrowseOutput = new System.Windows.Forms.Button();
            button_cancel = new System.Windows.Forms.Button();
            checkBoxLayerIndividually = new System.Windows.Forms.CheckBox();
            extentControl1 = new ExtentControl();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += button_start_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
            button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            button_SelectLayer.Name = "button_SelectLayer";
            button_SelectLayer.UseVisualStyleBackColor = true;
            button_SelectLayer.Click += button_SelectLayer_Click;
            // 
            // textBox_SelectedLayer
            // 
            resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
            textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            textBox_SelectedLayer.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textBox_Output
            // 
            resources.ApplyResources(textBox_Output, "textBox_Output");
            textBox_Output.Name = "textBox_Output";
            // 
            // button_BrowseOutput
            // 
            resources.ApplyResources(button_BrowseOutput, "button_BrowseOutput");
            button_BrowseOutput.Name = "button_BrowseOutput";
            button_BrowseOutput.UseVisualStyleBackColor = true;
            button_BrowseOutput.Click += button_BrowseOutput_Click;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // checkBoxLayerIndividually
            // 
            resources.ApplyResources(checkBoxLayerIndividually, "checkBoxLayerIndividually");
            checkBoxLayerIndividually.Name = "checkBoxLayerIndividually";
            checkBoxLayerIndividually.UseVisualStyleBackColor = true;
            // 
            // extentControl1
            // 
            extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(extentControl1, "extentControl1");
            extentControl1.Name = "extentControl1";
            // 
            // FindOverlapsForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(extentControl1);
            Controls.Add(checkBoxLayerIndividually);
            Controls.Add(button_cancel);
            Controls.Add(button_BrowseOutput);
            Controls.Add(textBox_Output);
            Controls.Add(label4);
            Controls.Add(textBox_SelectedLayer);
            Controls.Add(button_SelectLayer);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FindOverlapsForm";
            ResumeLayout(false);
            PerformLayout();
		}

		#endregion
	}
}
