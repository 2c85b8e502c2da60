/*
 * Runs a geometry check over every row of the feature layers the user picks, then adds the reports
 * it writes back to the map as new layers. A layer choice goes from button_SelectLayer_Click
 * through setFeatureLayer into featLayer, which also enables the loop and difference options when
 * a polygon layer is present. button_start_Click checks the inputs, deletes any existing output
 * shapefiles, builds one geometry group per non-empty layer and runs
 * GeometryCleaner.CleanGeometriesGroups under main.Run. It then writes problems and differences to
 * files, using the key column and accessor from CreateGetKeyFunc, loads those files as layers and
 * reports counts of changed and empty geometries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;


using Microsoft.Extensions.Logging;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Summary description for CheckGeometriesForm.
	/// </summary>
	public class CheckGeometriesForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Supplies the coordinate precision, spatial reference, progress runner, map layers and
		/// settings that the check depends on.
		/// </summary>
		private readonly MapViewerManager main;
		/// <summary>
		/// Stays null until the first selection; after that setFeatureLayer always assigns an
		/// array, which may be empty.
		/// </summary>
		private FeatureLayer[] featLayer;

		#region Designer Components

		private System.Windows.Forms.Button button_start;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_SelectLayer;
		private System.Windows.Forms.TextBox textBox_SelectedLayer;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.CheckBox checkBoxMissingVertices;
		private System.Windows.Forms.Button button_BrowseOutput;
		private System.Windows.Forms.TextBox textBox_Output;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox checkBoxComputeDifferences;
		private System.Windows.Forms.Button buttonBrowseDifferences;
		private System.Windows.Forms.TextBox textBoxDifferences;
		private System.Windows.Forms.CheckBox checkBoxFindLoops;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Implementation

		/// <summary>
		/// Chooses a key column and key accessor shared by all given layers. If every layer has a
		/// one-column primary key of one common type, the column uses that type and keys are
		/// returned unchanged. Otherwise keys are converted to invariant-culture strings in a
		/// string column. Example: one layer keyed by int and another by string gives a string
		/// column, and key 7 becomes "7".
		/// </summary>
		public static Func<FeatureRow, object> CreateGetKeyFunc(FeatureLayer[] featLayer, out DataColumn keyColumn)
		{
			const string keyColumnName = "ID";
			Type? keyType		= null;
			bool sameKeyColumn	= true;
			foreach (FeatureLayer layer in featLayer)
			{
				DataColumn[] primaryKey = layer.FeatureTable.PrimaryKey;
				// A composite key or a table with no key (length other than one) forces the string
				// fallback.
				if (primaryKey.Length == 1)
				{
					Type dataType = primaryKey[0].DataType;
					if (keyType == null)
						keyType = dataType;
					else if (keyType != dataType)
					{
						sameKeyColumn = false;
						break;
					}
				}
				else
				{
					sameKeyColumn = false;
					break;
				}
			}

			if (sameKeyColumn)
			{
				// String keys get length 50; other types pass -1.
				keyColumn = DataTableHelpers.CreateColumn(keyColumnName, keyType!, null, true,
					keyType == typeof(string) ? 50 : -1);
				return row => row.GetFeatureKey()!;
			}
			else
			{
				keyColumn = DataTableHelpers.CreateColumn(keyColumnName, typeof(string), null, true, 50);
				return row => Convert.ToString(row.GetFeatureKey(), CultureInfo.InvariantCulture)!;
			}
		}

		public CheckGeometriesForm(MapViewerManager main)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;

			// Wires the help button to the topic for this form's type.
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		/// <summary>
		/// Clears the layer text and disables the loop and difference options before reading the
		/// new selection. An empty selection therefore leaves them disabled.
		/// </summary>
		private void setFeatureLayer(object[] layer)
		{
			List<FeatureLayer> layers = new List<FeatureLayer>(layer.Length);

			textBox_SelectedLayer.Text			= string.Empty;
			textBoxDifferences.Enabled		=
				buttonBrowseDifferences.Enabled		=
				checkBoxComputeDifferences.Enabled	= false;
			checkBoxFindLoops.Enabled			= false;

			if (layer != null && layer.Length > 0)
			{
				bool anyPolygonalLayer = false;

				foreach (FeatureLayer fLayer in layer.Cast<FeatureLayer>())
				{
					// The read-only text box lists layers by their table-of-contents name, each
					// followed by "; ".
					textBox_SelectedLayer.Text			+= fLayer.NameInTOC + "; ";
					layers.Add(fLayer);

					// A polygon layer anywhere in the selection is enough to enable the
					// polygon-only options.
					anyPolygonalLayer |= fLayer.ShapeType == GeometryType.Polygon;
				}

				checkBoxFindLoops.Enabled			= anyPolygonalLayer;
				checkBoxComputeDifferences.Enabled	= anyPolygonalLayer;
				// The path box and browse button follow the checkbox's current state, so a path
				// entered earlier stays usable when the box is still checked.
				textBoxDifferences.Enabled			= buttonBrowseDifferences.Enabled =
					checkBoxComputeDifferences.Enabled && checkBoxComputeDifferences.Checked;
			}

			featLayer = layers.ToArray();
			Refresh();
		}

		/// <summary>
		/// Validates the inputs, then checks, writes and reports. Each failed validation shows a
		/// message and returns before any geometry work starts.
		/// </summary>
		private void button_start_Click(object sender, System.EventArgs e)
		{
			// ReSharper disable once ConvertToConstant.Local
			bool useStrictSnapPriority = false;
			// Base checks run for every selection; missing-vertex and snapping checks are added
			// below only for polygon or line layers.
			const GeoOpCheckMode geoOpCheckModeDefault = GeoOpCheckMode.IsSelfIntersecting |
				GeoOpCheckMode.IntersectionMatrix | GeoOpCheckMode.ConsecutiveVertexFilter;

			GeoOpCheckMode geoOpCheckMode	= geoOpCheckModeDefault;

			if (featLayer == null)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
					MessageBoxExIcon.Warning);
				return;
			}

			if (string.IsNullOrEmpty(textBox_Output.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text,
					MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			try
			{
				// Removes any existing shapefile at the output path. If it can't be removed,
				// nothing is processed and the message says the file can't be overwritten.
				FileHelpers.DeleteShapeFile(textBox_Output.Text);
			}
			catch
			{
				MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_Output.Text), Text,
					MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
				return;
			}

			if (checkBoxComputeDifferences.Enabled && checkBoxComputeDifferences.Checked)
			{
				// The differences path must be set and must differ from the problems path,
				// otherwise both reports would target the same file.
				if (string.IsNullOrEmpty(textBoxDifferences.Text) || textBoxDifferences.Text == textBox_Output.Text)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
						MessageBoxExIcon.Warning);
					return;
				}

				try
				{
					FileHelpers.DeleteShapeFile(textBoxDifferences.Text);
				}
				catch
				{
					MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBoxDifferences.Text), Text,
						MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
					return;
				}
			}

			List<FeatureTable> tables = new List<FeatureTable>();
			bool anyPolygonalLayer = false, anyPolylineLayer = false;
			foreach (FeatureLayer fLayer in featLayer)
			{
				// Two layers that share one FeatureTable would feed the same rows twice, so that
				// selection is rejected.
				if (tables.Contains(fLayer.FeatureTable))
				{
					MessageBoxEx.Show(ResLibViewerStrings.Duplicate_Layer_selected_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				tables.Add(fLayer.FeatureTable);
				anyPolygonalLayer	|= fLayer.ShapeType == GeometryType.Polygon;
				anyPolylineLayer	|= fLayer.ShapeType == GeometryType.Line;
			}

			using ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>> groups = new ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>>();
			try
			{
				// Point-only selections, or an unchecked box, keep the default mode.
				if ((anyPolygonalLayer || anyPolylineLayer) && checkBoxMissingVertices.Checked)
				{
					geoOpCheckMode |= GeoOpCheckMode.MissingVertices | GeoOpCheckMode.NullGeometryLocation |
						GeoOpCheckMode.SnapVertexToGeometry | GeoOpCheckMode.CollapseGeometryAfterSnapping;

					if (useStrictSnapPriority)
						geoOpCheckMode |= GeoOpCheckMode.IgnoreSnapPriorityForIdenticalTol;
				}

				const bool crackGeometries			= true;
				const bool collectProblems			= true;
				const bool reportNullGeometriesAsProblems = collectProblems;
				// Loops are sought only when problems are collected and a polygon layer exists.
				bool computeLoops					= collectProblems && anyPolygonalLayer && checkBoxFindLoops.Checked;
				bool computeDifferences				= anyPolygonalLayer && checkBoxComputeDifferences.Checked;

				string progressBarTitle				= ResLibViewerStrings.Check_Geometries;
				CoordinatePrecision precision		= main.CoordinatePrecision;

				// Each layer is enumerated as a collection of its rows. Empty layers add no group,
				// so groups can hold fewer groups than featLayer has layers.
				foreach (IReadOnlyCollection<FeatureRow> rows in featLayer)
				{
					if (rows.Count > 0)
					{
						// Each entry pairs a row with its current geometry, which the cleaner may
						// replace.
						groups.Add(rows.CreateGroupEx(f => new CheckGeometryEntry<FeatureRow>(f, f.Geometry),
							false, crackGeometries));
					}
				}

				try
				{
					// Runs with a progress bar titled like the dialog. Cancelling here returns
					// without writing any report files.
					int result = main.Run(progressBarTitle, processInfo =>
						GeometryCleaner.CleanGeometriesGroups(processInfo, progressBarTitle,
							groups, geoOpCheckMode, in SpatialIndexOptions.Default, precision.PointsIdenticalTol,
							vertexCleaner: null,
							useStrictSnapPriority ? groups.Count : 0,
							collectProblems, reportNullGeometriesAsProblems,
							computeLoops, computeDifferences), true);
				}
				catch (OperationCanceledException)
				{
					return;
				}

				if (collectProblems)
				{
					// The problems file is written and loaded only when at least one entry
					// recorded problems; otherwise no layer is added.
					if (groups.Any(g => g.Items.Any(entry => entry.Problems != null)))
					{
						DataColumn? keyColumn;
						Func<FeatureRow, object?> getKeyFunc = CreateGetKeyFunc(featLayer, out keyColumn);
						
						// Features are tagged with their source table name and key. The written
						// file is loaded as a layer named after the output file name.
						FeatureLayer fLayer2 = FeatureLayer.CreateFromTable(
							GeometryCleaner.WriteProblemsToFile(groups, f => f.FeatureTable.TableName, getKeyFunc, keyColumn, 
								textBox_Output.Text, main.SpatialReference),
							main, Path.GetFileNameWithoutExtension(textBox_Output.Text));

						main.AddLayers(fLayer2);
					}
				}

				if (computeDifferences)
				{
					// As with problems, the differences file is produced only when some entry has
					// a difference geometry.
					if (groups.Any(g => g.Items.Any(entry => entry.Difference != null)))
					{
						DataColumn? keyColumn;
						Func<FeatureRow, object?> getKeyFunc = CreateGetKeyFunc(featLayer, out keyColumn);
						
						FeatureLayer fLayer3 = FeatureLayer.CreateFromTable(
							GeometryCleaner.WriteDifferencesToFile(groups, f => f.FeatureTable.TableName, getKeyFunc, keyColumn,
								textBoxDifferences.Text, main.SpatialReference),
							main, Path.GetFileNameWithoutExtension(textBoxDifferences.Text));

						main.AddLayers(fLayer3);
					}
				}
			}
			catch (OperationCanceledException)
			{
				return;
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
				return;
			}

			try
			{
				// Counts entries whose geometry object was replaced during cleaning, compared by
				// reference, so a replacement equal in value still counts as invalid.
				int numErr = groups.Sum(g => g.Items.Count(entry => !ReferenceEquals(entry.OldGeometry, entry.Geometry)));
				MessageBoxEx.Show(string.Format(ResLibViewerStrings.Number_of_invalid_geometries___0_, numErr) +
					Environment.NewLine + string.Format(ResLibViewerStrings.Number_of_empty_geometries___0_,
						groups.Sum(g => g.Items.Count(entry => entry.OldGeometry == null))),
					Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);

				// Closing after success depends on a user setting; otherwise the dialog stays open
				// for another run.
				if (main.OtherSettings.CloseToolWindowsOnSuccess)
					Close();
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		/// <summary>
		/// Offers only feature layers of polygon, line, point or multipoint type. At least one
		/// layer must be chosen, with no upper limit, and the current selection starts out marked.
		/// </summary>
		private void button_SelectLayer_Click(object sender, EventArgs e)
		{
			RootWrappedObjectNode layers = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
				new Helpers.WrappedLayerClassifiers.TypedFeatureLayerClassifier(new List<GeometryType>
				{
					GeometryType.Polygon, GeometryType.Line, GeometryType.Point, GeometryType.MultiPoint
				}));
			using SelectFromTreeForm form =
				new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layers, SelectFromTreeMode.Multi, 1, int.MaxValue,
					featLayer);

			// A cancelled dialog leaves the previous selection untouched.
			if (form.ShowDialogEx() == DialogResult.OK)
				setFeatureLayer(form.SelectedObjects!);
		}

		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult before closing lets a modal caller see the cancel.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void buttonBrowseDifferences_Click(object sender, EventArgs e)
		{
			// Both browse handlers share the "VectorChecksOutput" key but suggest different
			// default file names.
			string? path = BrowseHelpers.BrowseSaveVector(main, "VectorChecksOutput", "GeometryDifferences");
			if (!string.IsNullOrEmpty(path))
				textBoxDifferences.Text = path;
		}

		private void checkBoxComputeDifferences_CheckedChanged(object sender, EventArgs e)
		{
			// Only the path controls change here; the checkbox's own enabled state is set in
			// setFeatureLayer.
			textBoxDifferences.Enabled		=
				buttonBrowseDifferences.Enabled		= checkBoxComputeDifferences.Checked;
		}

		private void button_BrowseOutput_Click(object sender, System.EventArgs e)
		{
			string? path = BrowseHelpers.BrowseSaveVector(main, "VectorChecksOutput", "GeometryProblems");
			if (!string.IsNullOrEmpty(path))
				textBox_Output.Text = path;
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckGeometriesForm));
			this.button_start				= new System.Windows.Forms.Button();
			this.label1						= new System.Windows.Forms.Label();
			this.btnShowHelp				= new System.Windows.Forms.Button();
			this.button_SelectLayer			= new System.Windows.Forms.Button();
			this.textBox_SelectedLayer		= new System.Windows.Forms.TextBox();
			this.button_cancel				= new System.Windows.Forms.Button();
			this.checkBoxMissingVertices		= new System.Windows.Forms.CheckBox();
			this.button_BrowseOutput			= new System.Windows.Forms.Button();
			this.textBox_Output				= new System.Windows.Forms.TextBox();
			this.label4						= new System.Windows.Forms.Label();
			this.checkBoxComputeDifferences			= new System.Windows.Forms.CheckBox();
			this.buttonBrowseDifferences			= new System.Windows.Forms.Button();
			this.textBoxDifferences				= new System.Windows.Forms.TextBox();
			this.checkBoxFindLoops			= new System.Windows.Forms.CheckBox();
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
			this.btnShowHelp.Image = ((System.Drawing.Image)(ResLibViewerImages.help_unselected));
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_SelectLayer
			// 
			resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
			this.button_SelectLayer.Image = ((System.Drawing.Image)(ResLibViewerImages.select_layer_small));
			this.button_SelectLayer.Name = "button_SelectLayer";
			this.button_SelectLayer.UseVisualStyleBackColor = true;
			this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
			// 
			// textBox_SelectedLayer
			// 
			resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
			this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
			this.textBox_SelectedLayer.ReadOnly = true;
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// checkBoxMissingVertices
			// 
			resources.ApplyResources(this.checkBoxMissingVertices, "checkBoxMissingVertices");
			this.checkBoxMissingVertices.Checked = true;
			this.checkBoxMissingVertices.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMissingVertices.Name = "checkBoxMissingVertices";
			this.checkBoxMissingVertices.UseVisualStyleBackColor = true;
			// 
			// button_BrowseOutput
			// 
			resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
			this.button_BrowseOutput.Name = "button_BrowseOutput";
			this.button_BrowseOutput.UseVisualStyleBackColor = true;
			this.button_BrowseOutput.Click += new System.EventHandler(this.button_BrowseOutput_Click);
			// 
			// textBox_Output
			// 
			resources.ApplyResources(this.textBox_Output, "textBox_Output");
			this.textBox_Output.Name = "textBox_Output";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// checkBoxComputeDifferences
			// 
			resources.ApplyResources(this.checkBoxComputeDifferences, "checkBoxComputeDifferences");
			this.checkBoxComputeDifferences.Name = "checkBoxComputeDifferences";
			this.checkBoxComputeDifferences.UseVisualStyleBackColor = true;
			this.checkBoxComputeDifferences.CheckedChanged += new System.EventHandler(this.checkBoxComputeDifferences_CheckedChanged);
			// 
			// buttonBrowseDifferences
			// 
			resources.ApplyResources(this.buttonBrowseDifferences, "buttonBrowseDifferences");
			this.buttonBrowseDifferences.Name = "buttonBrowseDifferences";
			this.buttonBrowseDifferences.UseVisualStyleBackColor = true;
			this.buttonBrowseDifferences.Click += new System.EventHandler(this.buttonBrowseDifferences_Click);
			// 
			// textBoxDifferences
			// 
			resources.ApplyResources(this.textBoxDifferences, "textBoxDifferences");
			this.textBoxDifferences.Name = "textBoxDifferences";
			// 
			// checkBoxFindLoops
			// 
			resources.ApplyResources(this.checkBoxFindLoops, "checkBoxFindLoops");
			this.checkBoxFindLoops.Name = "checkBoxFindLoops";
			this.checkBoxFindLoops.UseVisualStyleBackColor = true;
			// 
			// CheckGeometriesForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxComputeDifferences);
			this.Controls.Add(this.buttonBrowseDifferences);
			this.Controls.Add(this.textBoxDifferences);
			this.Controls.Add(this.checkBoxFindLoops);
			this.Controls.Add(this.button_BrowseOutput);
			this.Controls.Add(this.textBox_Output);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.checkBoxMissingVertices);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.textBox_SelectedLayer);
			this.Controls.Add(this.button_SelectLayer);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CheckGeometriesForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}
}
