/*
 * Finds line ends in the chosen polyline layers that stop short of another line (undershoot) or
 * run past one (overshoot), and writes each finding as a point to a new feature file that is then
 * added to the map. The user picks layers and an output path and enters a maximum snap distance.
 * The start handler checks these inputs, creates the output table, and calls CheckLine for the
 * start and for the end of every line of every polyline feature. CheckLine compares that end with
 * the lines of all selected features and appends at most one point row.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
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
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
	public partial class FindUnderOverShootsForm : Form
	{
		#region Private Fields

		private readonly MapViewerManager main = null;
		/// <summary>
		/// Null until layers are picked; the start handler refuses to run while it is null.
		/// </summary>
		private List<FeatureLayer> featLayers;

		private IContainer components = null;
		private Button button_start;
		private Label label1;
		private Button btnShowHelp;
		private Button button_SelectLayer1;
		private TextBox textBox_SelectedLayer1;
		private Button button_cancel;
		private TextBox textBoxLength;
		private Label label2;
		private Label label3;
		private Button button_browse;
		private TextBox textBox_file;
		private Label label4;

		#endregion

		#region Public Constructors

		public FindUnderOverShootsForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		#endregion

		#region Handling of GUI interaction

		private void button_start_Click(object sender, EventArgs e)
		{
			// All three inputs are checked before anything is created, so a length such as "abc"
			// only shows the warning and no file is written.
			if (featLayers == null || string.IsNullOrWhiteSpace(textBox_file.Text) || !double.TryParse(textBoxLength.Text, out double maxSnapDistance))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
				  MessageBoxExIcon.Warning);
				return;
			}

			// Drawing stays suspended for the whole run and is resumed in finally, also when an
			// exception is only logged.
			main.SuspendDrawing();
			try
			{
				// One point per finding: Checked holds the kind, Feature1 and Feature2 the layer
				// name and feature key of the checked feature and of its match, and Distance_m the
				// measured distance.
				var outTable = FeatureTableLoader.CreateLoader(textBox_file.Text).CreateNew(GeometryType.Point, false,
				  [
					DataTableHelpers.CreateColumn("Checked", typeof(string), null, true, 254),
					DataTableHelpers.CreateColumn("Feature1", typeof(string), null, true, 254),
					DataTableHelpers.CreateColumn("Feature2", typeof(string), null, true, 254),
					DataTableHelpers.CreateColumn("Distance_m", typeof(double), null, true)
				  ],
				  main.SpatialReference, main.SpatialReference);

				outTable.StartEditing();

				// Create list of all features in layer 
				List<(FeatureRow Feature, FeatureLayer Layer)> allFeatures = [];
				foreach (FeatureLayer layer in featLayers)
				{
					allFeatures.AddRange(layer.Select(f => (f, layer)));
				}
				foreach (FeatureLayer layer in featLayers)
				{
					foreach (FeatureRow f in layer)
					{
						// Features that are not polylines get no checks here, and CheckLine does
						// not use them as targets either.
						if (f.Geometry is DPolyline polyline)
						{
							foreach (DLine line in polyline.Lines)
							{
								// Needs to be computed in order to track the distance from the start of the line for each node & intersection
								SplitInfo splitInfo = new(line);
								// Own lines are checked for self-intersections
								splitInfo.ComputeSelfIntersections();
								// Each line is checked once at its start and once at its end. The
								// polyline's other lines are passed in so that joins within one
								// feature count as connected.
								CheckLine(true, line, polyline.Lines.Where(l => l != line), (f, layer), splitInfo, maxSnapDistance, allFeatures, main.CoordinatePrecision, outTable);
								CheckLine(false, line, polyline.Lines.Where(l => l != line), (f, layer), splitInfo, maxSnapDistance, allFeatures, main.CoordinatePrecision, outTable);
							}
						}
					}
				}

				outTable.StopEditing(ProcessInfo.NoDialog, true);

				FeatureLayer fLayer = FeatureLayer.CreateFromTable(outTable, main, outTable.TableName);
				main.AddLayers(fLayer);

				if (main.OtherSettings.CloseToolWindowsOnSuccess)
				{
					Close();
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				main.ResumeDrawing();
			}
		}

		/// <summary>
		/// Checks the start (atStart) or end of line. An end within PointsIdenticalTol of another line (of this
		/// feature or of any other selected feature) is connected and fine. Otherwise a crossing with another line
		/// (or with the line itself) at most maxSnapDistance from the end along the line is an overshoot, else
		/// another line within maxSnapDistance of the end is an undershoot; either adds a point at the end.
		/// </summary>
		private static void CheckLine(bool atStart, DLine line, IEnumerable<DLine> ownOtherLines, (FeatureRow Feature, FeatureLayer Layer) current,
			SplitInfo splitInfo, double maxSnapDistance, List<(FeatureRow Feature, FeatureLayer Layer)> allFeatures,
			CoordinatePrecision precision, FeatureTable outTable)
		{
			DVector2 end = atStart ? line.StartPoint : line.EndPoint;
			double tol = precision.PointsIdenticalTol;

			var others = new List<(DLine Line, (FeatureRow Feature, FeatureLayer Layer) Owner)>();
			// This list is rebuilt on every call, so each end is compared with every line of every
			// selected polyline feature.
			others.AddRange(ownOtherLines.Select(l => (l, current)));
			foreach (var other in allFeatures)
			{
				if (other.Feature != current.Feature && other.Feature.Geometry is DPolyline otherPolyline)
				{
					others.AddRange(otherPolyline.Lines.Select(l => (l, other)));
				}
			}
			if (others.Any(o => o.Line.getDistanceToPath(end) <= tol))
			{
				return;
			}

			// Distance along the line from the checked end to a crossing (segment idx, fraction s).
			double lineLength = line.Length;
			// Example: points (0,0),(3,0),(3,4) give length 7; a crossing at idx 1, s 0.5 lies 3 +
			// 0.5*4 = 5 along, so it is 5 from the start and 7 - 5 = 2 from the end.
			double fromEnd(SplitInfo.SecInfo sec)
			{
				double along = 0;
				for (int i = 0; i < sec.idx; i++)
				{
					along += (line.Points[i + 1] - line.Points[i]).Length();
				}
				along += sec.s * (line.Points[sec.idx + 1] - line.Points[sec.idx]).Length();
				return atStart ? along : lineLength - along;
			}

			double best = double.MaxValue;
			(FeatureRow Feature, FeatureLayer Layer)? bestOwner = null;
			foreach (SplitInfo.SecInfo sec in splitInfo.Intersections)
			{
				double d = fromEnd(sec);
				// The d > tol test skips a crossing that lies on the checked end itself.
				// Self-intersections are credited to the current feature.
				if (d > tol && d < best)
				{
					best = d;
					bestOwner = current;
				}
			}
			foreach (var other in others)
			{
				// A new SplitInfo is made for each other line, so the crossings read here belong
				// to that line's owner.
				var lineSplit = new SplitInfo(line);
				SplitInfo.ComputeIntersections(lineSplit, new SplitInfo(other.Line));
				foreach (SplitInfo.SecInfo sec in lineSplit.Intersections)
				{
					double d = fromEnd(sec);
					if (d > tol && d < best)
					{
						best = d;
						bestOwner = other.Owner;
					}
				}
			}
			string kind = "Overshoot";
			// No crossing lies within maxSnapDistance, so the end is tested again as an
			// undershoot, using its straight distance to the nearest other line.
			if (best > maxSnapDistance)
			{
				kind = "Undershoot";
				best = double.MaxValue;
				bestOwner = null;
				foreach (var other in others)
				{
					double d = other.Line.getDistanceToPath(end);
					if (d < best)
					{
						best = d;
						bestOwner = other.Owner;
					}
				}
				// Nothing is within reach, or there are no other lines at all, so this end is not
				// reported.
				if (best > maxSnapDistance)
				{
					return;
				}
			}

			var row = outTable.CreateAndAttachNewFeature();
			row.Geometry = new DPoint(end, outTable.DestSpatRef);
			row["Checked"] = kind;
			row["Feature1"] = current.Layer.Name + ": " + current.Feature.GetFeatureKey();
			row["Feature2"] = bestOwner.Value.Layer.Name + ": " + bestOwner.Value.Feature.GetFeatureKey();
			// For an overshoot this is the distance along the line to the crossing; for an
			// undershoot it is the straight distance to the nearest line.
			row["Distance_m"] = best;
		}

		private void button_SelectLayer1_Click(object sender, EventArgs e)
		{
			RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier([GeometryType.Polyline]));

			// The tree offers only polyline feature layers. At least one must be chosen, and the
			// current selection is preselected.
			SelectFromTreeForm applyFrm = new(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.MultipleLayersTypedToLayersTyped, 1, int.MaxValue, featLayers?.ToArray());
			if (applyFrm.ShowDialogEx() == DialogResult.OK)
			{
				// On OK the old selection is replaced and the names are listed, each followed by
				// "; ". Cancel keeps the old selection.
				textBox_SelectedLayer1.Text = string.Empty;
				featLayers = [];
				foreach (FeatureLayer l in applyFrm.SelectedObjects.Cast<FeatureLayer>())
				{
					featLayers.Add(l);
					textBox_SelectedLayer1.Text += l.Name + "; ";
				}
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			string fName = "UnderOverShoots";
			string filter = BrowseHelpers.BrowseSaveVector(main, "VectorChecksOutput", fName);
			// An empty result means the save dialog was cancelled, so the previous path stays.
			if (!string.IsNullOrEmpty(filter))
			{
				textBox_file.Text = filter;
			}
		}

		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The click handlers are wired here, so a renamed handler must also be
		/// renamed here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FindUnderOverShootsForm));
			button_start = new Button();
			label1 = new Label();
			btnShowHelp = new Button();
			button_SelectLayer1 = new Button();
			textBox_SelectedLayer1 = new TextBox();
			button_cancel = new Button();
			textBoxLength = new TextBox();
			label2 = new Label();
			label3 = new Label();
			button_browse = new Button();
			textBox_file = new TextBox();
			label4 = new Label();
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
			btnShowHelp.Cursor = Cursors.Hand;
			btnShowHelp.FlatAppearance.BorderSize = 0;
			btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			btnShowHelp.Image = ResLibViewerImages.help_unselected;
			btnShowHelp.Name = "btnShowHelp";
			btnShowHelp.TabStop = false;
			btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_SelectLayer1
			// 
			resources.ApplyResources(button_SelectLayer1, "button_SelectLayer1");
			button_SelectLayer1.Image = ResLibViewerImages.select_layer_small;
			button_SelectLayer1.Name = "button_SelectLayer1";
			button_SelectLayer1.UseVisualStyleBackColor = true;
			button_SelectLayer1.Click += button_SelectLayer1_Click;
			// 
			// textBox_SelectedLayer1
			// 
			resources.ApplyResources(textBox_SelectedLayer1, "textBox_SelectedLayer1");
			textBox_SelectedLayer1.BackColor = Color.FromArgb(235, 240, 245);
			textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
			textBox_SelectedLayer1.ReadOnly = true;
			// 
			// button_cancel
			// 
			resources.ApplyResources(button_cancel, "button_cancel");
			button_cancel.Name = "button_cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			// 
			// textBoxLength
			// 
			resources.ApplyResources(textBoxLength, "textBoxLength");
			textBoxLength.Name = "textBoxLength";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// button_browse
			// 
			resources.ApplyResources(button_browse, "button_browse");
			button_browse.Name = "button_browse";
			button_browse.UseVisualStyleBackColor = true;
			button_browse.Click += button_browse_Click;
			// 
			// textBox_file
			// 
			resources.ApplyResources(textBox_file, "textBox_file");
			textBox_file.Name = "textBox_file";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// FindUnderOverShootsForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(label4);
			Controls.Add(button_browse);
			Controls.Add(textBox_file);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(textBoxLength);
			Controls.Add(button_cancel);
			Controls.Add(textBox_SelectedLayer1);
			Controls.Add(button_SelectLayer1);
			Controls.Add(btnShowHelp);
			Controls.Add(button_start);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FindUnderOverShootsForm";
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
