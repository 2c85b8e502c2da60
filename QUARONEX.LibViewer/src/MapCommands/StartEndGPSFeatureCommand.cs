/*
 * Records a polygon or polyline feature from GPS fixes, adding one vertex per click. Each click
 * opens a position dialog, and the returned position with its PDOP and HDOP is appended to three
 * parallel lists. The first click enters the started state and puts a sketch line and vertex
 * markers on the map. Every later click adds a vertex and then tries to finish, which succeeds
 * once the layer's minimum vertex count is reached. Finishing builds the geometry, fills any
 * matching quality, time and satellite columns, then clears the lists and removes the sketch. Each
 * vertex addition and each undo or redo first stores a snapshot of the whole state, so the lists
 * change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.GPS;

namespace QUARONEX.LibViewer.MapCommands
{
	public partial class StartEndGpsFeatureCommand : ButtonBaseCommand, ICanUndoRedo
	{
		/// <summary>
		/// Sketch graphics that sit in the map's graphic elements only between starting and
		/// finishing; updateShapeElement rebuilds their geometry from mapPoints.
		/// </summary>
		private readonly ShapeElement lineElement;
		private readonly ShapeElement pointsElement;
		public bool Started { get; private set; }
		
		/// <summary>
		/// mapPoints, pdops and hdops are parallel: index i in each belongs to the same vertex.
		/// AddPoint and PerformChange fill them, and FinishFeature clears all three together.
		/// </summary>
		private readonly List<DVector3> mapPoints = new List<DVector3>();
		private readonly List<double> pdops = new List<double>();
		private readonly List<double> hdops = new List<double>();
		
		public StartEndGpsFeatureCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions) :
			base(_main, ResLibViewerStrings.Start_GPS_Feature, ResLibViewerImages.StartGPSFeature,
			         arrangeable, _button, _menuItem, true, requiredExtensions)
		{
			Category = ResLibViewerStrings.Feature_Editing;
			
			lineElement = new ShapeElement("GPS EditSketch Line", null, main.FeatureEditingSettings.SketchLineSymbology);
			pointsElement = new ShapeElement("GPS EditSketch Vertices", null, main.FeatureEditingSettings.VertexSymbology);
		}
		
		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);
			// Enabled only when the edited layer is in an edit session, allows new features, has
			// polygon or polyline shape, and the GPS device is active.
			enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing &&
				main.EditedFeatureLayer.AllowCreateFeatures &&
				(main.EditedFeatureLayer.ShapeType == GeometryType.Polygon || main.EditedFeatureLayer.ShapeType == GeometryType.Polyline) &&
				main.GpsDevice.IsActive;
		}
			
		public override void OnClick(object sender, EventArgs e)
		{
			if (main.EditedFeatureLayer == null) return;
			
			try
			{
				if (main.GpsDevice.IsActive)
				{
					PositionAggregationForm f = new PositionAggregationForm(main);
					// If the dialog is cancelled or returns no position, nothing is added and the
					// started state stays as it was.
					if (f.ShowDialogEx(main.Form) == DialogResult.OK)
					{
						if (f.Position.HasValue)
						{
							// The finally makes sure EndUpdate runs even if adding the vertex or
							// finishing throws.
							main.BeginUpdate();
							try
							{
								// The vertex is added before the state check. For a polyline,
								// click one starts the sketch with 1 vertex, and click two adds
								// the second vertex and finishes.
								AddPoint(f.Position.Value, f.MaxPdop, f.MaxHdop);
								
								if (Started)
									FinishFeature(f.LastSignal);
								else
									StartFeature();
							}
							finally
							{
								main.EndUpdate();
							}
						}
					}
				}
				else
					MessageBoxEx.Show(ResLibViewerStrings.GPS_offline_, Button.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
			}
			catch (Exception ex)
			{
				// Errors are only logged, so a failed click leaves the lists in whatever state
				// they reached.
				GlobalLog.LogError(ex);
			}
		}
		
		/// <summary>
		/// Adds one vertex with the PDOP and HDOP it was recorded with; the state before is kept as
		/// an undo step.
		/// </summary>
		public void AddPoint(DVector3 position, double pdop, double hdop)
		{
			// The snapshot is taken before the lists change, so undoing it removes exactly this
			// vertex.
			main.UndoRedoManager.AddUndo(new GpsFeatureUndoRedoOperation(this));
			mapPoints.Add(position);
			pdops.Add(pdop);
			hdops.Add(hdop);
			updateShapeElement();
		}
		
		/// <summary>
		/// Chooses the button's text and icon from Started, then refreshes all command states. It
		/// must be called after every change to Started.
		/// </summary>
		private void SetCommandStatus()
		{
			if (Started)
			{
				Text = ResLibViewerStrings.Finish_GPS_Feature;
				Icon = ResLibViewerImages.StopGPSFeature;
			}
			else
			{
				Text = ResLibViewerStrings.Start_GPS_Feature;
				Icon = ResLibViewerImages.StartGPSFeature;
			}
			main.UpdateMapCommands();
		}
		
		/// <summary>
		/// Adds no vertex itself, because OnClick has already added the first one.
		/// </summary>
		private void StartFeature()
		{
			Started = true;
			SetCommandStatus();
			main.GraphicElements.Add(lineElement);
			main.GraphicElements.Add(pointsElement);
			updateShapeElement();
			
			main.UpdateMapCommands();
		}
		
		private void FinishFeature(GpsSignal lastSignal)
		{
			FeatureRow featureRow;
			
			// A polygon needs 3 vertices and a polyline needs 2. With too few, the method returns
			// with Started still true and the new vertex kept, so the next click continues the
			// same sketch.
			if (main.EditedFeatureLayer.ShapeType == GeometryType.Polygon)
			{
				if (mapPoints.Count < 3)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Not_enough_vertices_yet_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
					return;
				}
				
				featureRow = main.EditedFeatureLayer.CreateAndAttachNewFeature (true);
				// This closes the ring by repeating the first vertex, so A,B,C becomes A,B,C,A.
				// The extra point is cleared along with the list below.
				mapPoints.Add(mapPoints[0]);
				featureRow.Geometry = new DMultiPolygon(new DSinglePolygon(new DRing(mapPoints, main.SpatialReference, main.EditedFeatureLayer.ZAware)));
			}
			else
			{
				if (mapPoints.Count < 2)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Not_enough_vertices_yet_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
					return;
				}
				
				featureRow = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
				featureRow.Geometry = new DPolyline (new DLine (mapPoints, main.SpatialReference, main.EditedFeatureLayer.ZAware));
			}
			
			if (featureRow.Table.Columns.Contains ("PDOP"))
			{
				// Sorting ascending and taking the last item stores the largest value over all
				// vertices. For example, 1.2, 3.4 and 2.0 store 3.4, converted to the column's own
				// type.
				pdops.Sort();
				featureRow["PDOP"] = Convert.ChangeType(pdops[pdops.Count - 1], featureRow.Table.Columns["PDOP"].DataType, CultureInfo.InvariantCulture);
			}
			
			if (featureRow.Table.Columns.Contains ("HDOP"))
			{
				hdops.Sort();
				featureRow["HDOP"] = Convert.ChangeType(hdops[hdops.Count - 1], featureRow.Table.Columns["HDOP"].DataType, CultureInfo.InvariantCulture);
			}
			
			// The first existing column in the order GPSTime, GPS_Time, Date_Time gets the last
			// signal's time. It is written only for DateTime or string columns; any other type is
			// left unset.
			string dateTimeCol = null;
			if (featureRow.Table.Columns.Contains ("GPSTime"))
				dateTimeCol = "GPSTime";
			else if (featureRow.Table.Columns.Contains ("GPS_Time"))
				dateTimeCol = "GPS_Time";
			else if (featureRow.Table.Columns.Contains ("Date_Time"))
				dateTimeCol = "Date_Time";
			
			if (dateTimeCol != null)
			{
				if (featureRow.Table.Columns[dateTimeCol].DataType == typeof(DateTime))
					featureRow[dateTimeCol] = lastSignal.DateTime;
				
				if (featureRow.Table.Columns[dateTimeCol].DataType == typeof(string))
					featureRow[dateTimeCol] = lastSignal.Str_datetime;
			}
			
			if (featureRow.Table.Columns.Contains ("Satellites"))
				featureRow["Satellites"] = Convert.ChangeType(lastSignal.NumSatellites, featureRow.Table.Columns["Satellites"].DataType, CultureInfo.InvariantCulture);
			
			// Resetting the lists, the sketch and Started here makes the next click begin a new
			// feature.
			mapPoints.Clear();
			pdops.Clear();
			hdops.Clear();
			
			lineElement.geometry = pointsElement.geometry = null;
			main.GraphicElements.Remove(lineElement);
			main.GraphicElements.Remove(pointsElement);
			
			Started = false;
			SetCommandStatus();

			main.EditedFeatureLayer.SetFeatureSelection(false, false, featureRow);
			// The new feature is selected, and its attribute form opens if the settings ask for it
			// or Alt is held down.
			if (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed())
				main.EditedFeatureLayer.ShowAttributesForm(featureRow);
			
			updateShapeElement();
			
			main.UpdateMapCommands();
		}
		
		/// <summary>
		/// Vertex markers need at least one point and the line needs two. For example, one point
		/// shows a marker but no line. An empty list clears only the markers.
		/// </summary>
		protected void updateShapeElement()
		{
			if (mapPoints.Count > 0)
			{
				pointsElement.geometry = new DMultiPoint (mapPoints, main.SpatialReference, true);

				if (mapPoints.Count > 1)
					lineElement.geometry = new DPolyline(new DLine(mapPoints, main.SpatialReference, true));
				else
					lineElement.geometry = null;
			}
			else
				pointsElement.geometry = null;
			
			main.RefreshMaps(MapRefresh.Graphics);
		}
		
		#region ICanUndoRedo members
		
		/// <summary>
		/// Snapshot of the command's state: arrays copied from the three lists plus Started.
		/// Undoing or redoing it hands the snapshot back to the command's PerformChange.
		/// </summary>
		public class GpsFeatureUndoRedoOperation : IUndoRedoOperation
		{
			private readonly StartEndGpsFeatureCommand command;
			public readonly DVector3[] mapPoints;
			public readonly double[] pdops, hdops;
			public readonly bool started;
				
			public GpsFeatureUndoRedoOperation(StartEndGpsFeatureCommand command)
			{
				this.command = command;
				// ToArray copies the lists, so later Add or Clear calls on them leave the snapshot
				// unchanged.
				mapPoints = command.mapPoints.ToArray();
				pdops = command.pdops.ToArray();
				hdops = command.hdops.ToArray();
				started = command.Started;
			}
			
			public bool IsUndoCritical(out string message)
			{
				message = null;
				// Never asks for confirmation before undoing.
				return false;
			}

			public bool PerformChange()
			{
				return command.PerformChange(this);
			}
			
			public bool RemoveFor(ICanUndoRedo relatedObj)
			{
				// Drops this operation from the undo history when its own command is removed.
				return relatedObj == command;
			}

		}

		/// <summary>
		/// Before restoring, it pushes a snapshot of the current state, so the restore can itself
		/// be reversed. It then replaces Started and all three lists, redraws the sketch and
		/// updates the button. It returns false for any other operation type.
		/// </summary>
		public bool PerformChange(IUndoRedoOperation operation)
		{
			GpsFeatureUndoRedoOperation ftOp = operation as GpsFeatureUndoRedoOperation;
			if (ftOp != null)
			{
				main.UndoRedoManager.AddUndo(new GpsFeatureUndoRedoOperation(this));
				
				Started = ftOp.started;
				mapPoints.Clear();
				mapPoints.AddRange(ftOp.mapPoints);
				pdops.Clear();
				pdops.AddRange(ftOp.pdops);
				hdops.Clear();
				hdops.AddRange(ftOp.hdops);
				updateShapeElement();
				SetCommandStatus();
				
				return true;
			}
			return false;
		}

		#endregion
	}
}
