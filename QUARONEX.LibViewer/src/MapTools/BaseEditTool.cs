/*
 * Base for map tools that edit one geometry sketch and move selected objects. The sketch lives in
 * editedGeometryElement.geometry; every edit replaces it with a new geometry built through a
 * builder, then refreshes the fill, vertex markers and measurement label. The mouse handlers
 * choose among three modes. A vertex drag runs while dragPoint is set, a move of selected objects
 * runs while movingObjects is set, and otherwise the extent tool of the base class handles the
 * mouse. Right-clicks set lastMouseUpPos and open context menus whose handlers act later at that
 * position. While coordinatesForm is open, all mouse input is ignored and the sketch graphics are
 * taken off the map.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.MapTools
{
	public abstract class BaseEditTool : BaseExtentTool
	{
		/// <summary>
		/// Holds the offset of an object move, measured from the point where the move was grabbed;
		/// OnMouseMove writes Offset and OnMouseUp reads it.
		/// </summary>
		public class OffsetInfo
		{
			private DVector2 fromPoint;
			public DVector2 Offset { get; set; }

			public OffsetInfo( DVector2 fromPoint )
			{
				this.fromPoint = fromPoint;
			}

			/// <summary>
			/// Starts a new measurement from fromPoint and sets the offset back to zero.
			/// </summary>
			public void SetFromPoint( DVector2 fromPoint )
			{
				this.fromPoint = fromPoint;
				this.Offset = new DVector2( 0, 0 );
			}
		}

		public static bool GetHeightFromDemForMoved = false;

		/// <summary>
		/// Shifts X and Y by Offset and replaces Z with the height at the shifted position, falling
		/// back to DefaultHeight. For example, (10, 20, 5) with offset (1, 2) becomes (11, 22, h),
		/// where h is the height looked up at (11, 22). It leaves the spatial reference unchanged
		/// and holds nothing to dispose.
		/// </summary>
		public sealed class OffsetWithHeightsToDEMTransform : ICoordTransform3D
		{
			readonly MapViewerManager mapViewerManager;
			public readonly DVector2 Offset;

			public bool SetSpatRef => false;
			public ISpatRef? TargetSpatRef => null;

			public OffsetWithHeightsToDEMTransform( MapViewerManager mapViewerManager, DVector2 offset )
			{
				this.mapViewerManager = mapViewerManager;
				this.Offset = offset;
			}

			public void Dispose()
			{
			}

			public DVector3 Transform3D( DVector3 vec )
			{
				vec.X += Offset.X;
				vec.Y += Offset.Y;
				// The old Z is discarded, not offset, so a moved object gets its heights from the
				// place it lands on.
				vec.Z = mapViewerManager.GetPointHeight( vec.getVec2(), mapViewerManager.FeatureEditingSettings.DefaultHeight );
				return vec;
			}

			/// <summary>
			/// Cannot fail, because Transform3D has no failure path; it always returns true.
			/// </summary>
			public bool TryTransform3D( DVector3 inVec, out DVector3 outVec )
			{
				outVec = Transform3D( inVec );
				return true;
			}
		}

		/// <summary>
		/// These three options go to SnapPosition in this class's handlers. The base class gets
		/// Never for each, so its own extent handling does not snap.
		/// </summary>
		readonly SnappingOption allowVertexSnap;

		readonly SnappingOption allowEdgeSnap;

		readonly SnappingOption allowHelpLineSnap;

		/// <summary>
		/// Passed to GetDragPoint so that the sides of an envelope, and not only its corners, can
		/// be grabbed.
		/// </summary>
		readonly bool fullEdgeMove;

		/// <summary>
		/// Draws the snap markers; the markers are reset when a drag or a move ends and when the
		/// edit is reset.
		/// </summary>
		readonly SnapElementsHelper snapElementsHelper;
		
		/// <summary>
		/// The sketch that every edit reads and replaces. The elements below show its fill,
		/// vertices, end points, insert vertex, moved-objects preview and measurement label.
		/// </summary>
		protected readonly ShapeElement editedGeometryElement;
		protected readonly ShapeElement resultingFillElement;
		protected readonly ShapeElement vertexElement;
		protected readonly ShapeElement vertexElements;
		protected readonly ShapeElement endPointsElement;
		protected readonly ShapeElement movedObjectsElement;
		protected readonly MultiLabelElement labelElement;

		/// <summary>
		/// Vertex under drag. FindDragPointOfEditedObject sets it on a left press, and a left
		/// release clears it.
		/// </summary>
		protected VertexId? dragPoint;
		OffsetInfo? offsetTransform;
		/// <summary>
		/// Becomes true only on the first mouse move of an object move, so a press and release
		/// without moving calls no MoveSelectedObjects.
		/// </summary>
		bool offsetTransformValid;

		/// <summary>
		/// Set by every vertex edit and cleared by ResetEditedObjects.
		/// </summary>
		protected bool editedObjectChanged;
		
		/// <summary>
		/// Non-null only while selected objects are being moved; it keeps their original geometry
		/// so each preview is derived from the start position.
		/// </summary>
		protected DGeometryCollection? movingObjects;
		/// <summary>
		/// movedSnaps holds the snap lines of the moved objects and snapPositions holds those of
		/// everything else; they are aligned against each other during a move.
		/// </summary>
		protected SnapPositions2D? movedSnaps;
		protected SnapPositions2D? snapPositions;

		/// <summary>
		/// Grab point of a move. The offset is always measured from here, so the grabbed spot
		/// follows the mouse.
		/// </summary>
		DVector2? movedSnapVertex;

		protected DVector2 lastMouseMovePos;
		/// <summary>
		/// Stored on a right release so that menu handlers, which run later from a menu click, act
		/// at the clicked position and not at the current mouse position.
		/// </summary>
		protected DVector2 lastMouseUpPos;
		
		/// <summary>
		/// While set, all three mouse handlers return at once; clicks inside that window must not
		/// edit the map.
		/// </summary>
		protected CoordinatesForm? coordinatesForm;

		Cursor? mapCursor;

		/// <summary>
		/// Loads the cursor from the embedded resource on first use and returns the same instance
		/// afterwards.
		/// </summary>
		public override Cursor MapCursor
		{
			[return: MaybeNull]
			get
			{
				if ( mapCursor == null ) {
					mapCursor = new Cursor( new MemoryStream( ResLibViewerCursors.EditCursor ) );
				}
				return mapCursor;
			}
		}

		/// <summary>
		/// Global only when the base allows it and the multi cursor is shown.
		/// </summary>
		protected override bool AsGlobalElement => base.AsGlobalElement && main.ShowMultiCursor;

		protected FeatureEditingSettings settings => main.FeatureEditingSettings;
		
		/// <summary>
		/// Builds one ShapeElement per sketch part from the feature-editing symbologies. The label
		/// symbology comes from CreateCopy of the combined sketch symbology, with its labeling
		/// alignment set to MiddleCenter. The three snapping options are kept for this class's own
		/// handlers, while the base receives Never for each.
		/// </summary>
		protected BaseEditTool( MapViewerManager _main,
		                        string name,
		                        Image? icon,
		                        bool arrangeable,
		                        ToolStripItem? _button,
		                        ToolStripMenuItem? _menuItem,
		                        SnappingOption allowVertexSnap,
		                        SnappingOption allowEdgeSnap,
		                        SnappingOption allowHelpLineSnap,
		                        bool fullEdgeMove = false,
		                        params string[] requiredExtensions )
			: base( _main,
			        name,
			        icon,
			        arrangeable,
			        _button,
			        _menuItem,
			        true,
			        -1,
			        SnappingOption.Never,
			        SnappingOption.Never,
			        SnappingOption.Never,
			        _main.ViewingSettings.DragRectangleSymbology,
			        false,
			        false,
			        requiredExtensions )
		{
			this.fullEdgeMove = fullEdgeMove;

			FeatureEditingSettings settings = main.FeatureEditingSettings;
			editedGeometryElement = new ShapeElement( "EditSketch", null, settings.SketchLineSymbology );
			resultingFillElement = new ShapeElement( "EditSketch Polygon", null, settings.SketchFillSymbology );
			vertexElement = new ShapeElement( "Vertex Element", null, settings.InsertVertexSymbology );
			vertexElements = new ShapeElement( "Vertices", null, settings.VertexSymbology );
			endPointsElement = new ShapeElement( "StartEndVertices", null, settings.VertexSnapSymbology );
			movedObjectsElement = new ShapeElement( "Moved Objects", null, settings.CombinedSketchSymbology );

			Symbology labelSymbology = settings.CombinedSketchSymbology.CreateCopy();
			LabelingSettings ls = LabelingSettings.Create( labelSymbology.Labeling );
			ls.Alignment = ContentAlignment.MiddleCenter;
			labelSymbology.Labeling = ls.GetLabeling();
			labelElement = new MultiLabelElement( "Measurement Label", string.Empty, null, labelSymbology );

			this.allowVertexSnap = allowVertexSnap;
			this.allowEdgeSnap = allowEdgeSnap;
			this.allowHelpLineSnap = allowHelpLineSnap;
			snapElementsHelper = new SnapElementsHelper( main );
		}

		protected abstract void ChangeEditedObject();

		protected abstract bool IsEditingObject { get; }

		protected abstract bool EditedObjectIsZAware { get; }
		
		/// <summary>
		/// Closing raises FormClosed, which CoordinatesFormOnClosed handles by applying the result
		/// and putting the graphics back.
		/// </summary>
		protected void DiscardCoordinatesForm()
		{
			coordinatesForm?.Close();
		}
		

		protected abstract bool ShowContextMenu( MapControl mapControl, MouseEventArgs e );
		
		/// <summary>
		/// Returning false makes a left press on the selection fall through to the extent tool
		/// instead of starting a move.
		/// </summary>
		protected virtual bool MoveOfSelectedObjectsAllowed()
		{
			return true;
		}

		/// <summary>
		/// The tolerance converts the pixel snap distance to map units. For example, 8 pixels at a
		/// cell size of 0.5 gives 4 map units. Layer states come from all maps when the multi
		/// cursor is shown and from this map otherwise. Null geometries are skipped, and the first
		/// hit returns true.
		/// </summary>
		protected bool HitTestSelectedObjects( DVector2 point, MapControl mapControl )
		{
			DrawMapInfo mapInfo = mapControl.MapInfo;
			double maxSnapDist = main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
			ILayerCheckStateProvider cp = main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
			foreach ( DGeometry? geometry in GetSelectedObjectsHitTestGeometries( mapControl, cp ) ) {
				if ( geometry != null && geometry.HitTest( point, maxSnapDist ) ) {
					return true;
				}
			}
			return false;
		}

		protected abstract IEnumerable<DGeometry?> GetSelectedObjectsHitTestGeometries( MapControl mapControl, ILayerCheckStateProvider layerNodeStates );

		protected abstract void StopObjectEditing( bool discardChanges );

		protected abstract void MoveSelectedObjects( MapControl mapControl, ILayerCheckStateProvider layerNodeStates, DVector2 offset );

		/// <summary>
		/// The default returns empty sets, so the help-line alignment in OnMouseMove finds nothing
		/// to snap to unless a subclass fills them.
		/// </summary>
		protected virtual void GetMovedObjectsSnapping( MapControl mapControl, out SnapPositions2D? movedSnaps, out SnapPositions2D? snapPositions )
		{
			movedSnaps = new SnapPositions2D();
			snapPositions = new SnapPositions2D();
		}

		protected abstract void SplitEditedLine( List<DLine> lines );

		/// <summary>
		/// Clears the sketch, its fill, the snap markers, the vertex markers and the changed flag,
		/// then redraws.
		/// </summary>
		protected virtual void ResetEditedObjects()
		{
			editedGeometryElement.geometry = null;
			resultingFillElement.geometry = null;
			snapElementsHelper.ResetSnap();

			editedObjectChanged = false;
			RemoveVertexElements();

			main.RefreshMaps( MapRefresh.Graphics );
		}

		/// <summary>
		/// An open edit is stopped with discardChanges false before the graphics are removed and
		/// the sketch is cleared.
		/// </summary>
		protected override void DeactivateInternal()
		{
			if ( IsEditingObject ) {
				StopObjectEditing( false );
			}
			
			base.DeactivateInternal();
			RemoveGraphicsElements();
			ResetEditedObjects();
		}

		/// <summary>
		/// The order of adding sets the drawing stack: the moved-objects preview is added first and
		/// the label last.
		/// </summary>
		protected virtual void AddGraphicsElements()
		{
			main.GraphicElements.Add( movedObjectsElement );
			main.GraphicElements.Add( resultingFillElement );
			main.GraphicElements.Add( editedGeometryElement );
			snapElementsHelper.AddElements();
			main.GraphicElements.Add( vertexElements );
			main.GraphicElements.Add( endPointsElement );
			main.GraphicElements.Add( vertexElement );
			main.GraphicElements.Add( labelElement );
		}

		protected virtual void RemoveGraphicsElements()
		{
			main.GraphicElements.Remove( movedObjectsElement );
			main.GraphicElements.Remove( editedGeometryElement );
			main.GraphicElements.Remove( resultingFillElement );
			snapElementsHelper.RemoveElements();
			main.GraphicElements.Remove( vertexElement );
			main.GraphicElements.Remove( vertexElements );
			main.GraphicElements.Remove( endPointsElement );
			main.GraphicElements.Remove( labelElement );
		}

		/// <summary>
		/// The form receives the current sketch. The sketch graphics come off the map while it is
		/// open, and drawing stays suspended between showing the form and removing them.
		/// </summary>
		public void OnShowCoordinates( object? sender, EventArgs args )
		{
			coordinatesForm = new CoordinatesForm( main, editedGeometryElement.geometry, true, null );
			coordinatesForm.FormClosed += CoordinatesFormOnClosed;
			main.SuspendDrawing();
			try {
				GuiHelpers.ShowAtCenterOf( coordinatesForm, main.Form );
				RemoveGraphicsElements();
			}
			finally {
				main.ResumeDrawing();
			}
		}

		/// <summary>
		/// Unsubscribes first so the handler runs once per form. A non-null ResultGeometry becomes
		/// the sketch and is reported to the subclass. The finally block always puts the graphics
		/// back, disposes the form and clears coordinatesForm, which re-enables mouse input.
		/// </summary>
		void CoordinatesFormOnClosed( object? sender, FormClosedEventArgs eventArgs )
		{
			if ( coordinatesForm != null ) {
				coordinatesForm.FormClosed -= CoordinatesFormOnClosed;
				main.SuspendDrawing();
				try {
					if ( coordinatesForm.ResultGeometry != null ) {
						main.BeginUpdate();
						try {
							editedGeometryElement.geometry = coordinatesForm.ResultGeometry;
							updatePolyElement();
							ChangeEditedObject();
						}
						finally {
							main.EndUpdate();
						}
					}
				}
				finally {
					AddGraphicsElements();
					main.ResumeDrawing();
					coordinatesForm.Dispose();
					coordinatesForm = null;
				}
			}
		}

		/// <summary>
		/// Only a multipolygon, reduced to the polygon components of GetValid, or an envelope gets
		/// a fill. Other types, a null sketch, or an exception while building the fill leave the
		/// fill empty.
		/// </summary>
		protected void updatePolyElement()
		{
			if ( editedGeometryElement.geometry != null ) {
				try {
					if ( editedGeometryElement.geometry is DMultiPolygon ) {
						resultingFillElement.geometry = DGeometry.GetPolygonComponents( editedGeometryElement.geometry.GetValid() );
					} else if ( editedGeometryElement.geometry is DEnvelope ) {
						resultingFillElement.geometry = editedGeometryElement.geometry;
					}
				} catch {
					resultingFillElement.geometry = null;
				}
			} else {
				resultingFillElement.geometry = null;
			}
		}

		/// <summary>
		/// The position is lastMouseUpPos, snapped when a snap is in reach. The height comes from
		/// GetPointHeight for Z-aware objects and is 0 otherwise. The new point is appended at
		/// index Points.Length, so it goes to the end. In OnMouseUp it is offered only from the
		/// menu built for a DMultiPoint sketch.
		/// </summary>
		protected void OnAddMultiPoint ( object? sender, EventArgs args )
		{
			main.BeginUpdate();
			try {
				DMultiPoint? mp = editedGeometryElement.geometry as DMultiPoint;
				DVector2 mp_pos = lastMouseUpPos;
				MapControl? mapControl = main.GetActiveOrFirstLinkedMapControl();
				if ( mapControl != null ) {
					if ( SnapPosition( mapControl, mp_pos, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, allowHelpLineSnap, true, null, out DVector2 snapPos, null ) ) {
						mp_pos = snapPos;
					}
				}
				double height = 0;
				if ( EditedObjectIsZAware ) {
					height = this.GetPointHeight( mp_pos );
				}
				editedGeometryElement.geometry = mp!.AddPointToMultiPoint( new DVector3( mp_pos, height ), mp.Points.Length );
				updatePolyElement();
				ChangeEditedObject();
				main.RefreshMaps( MapRefresh.Graphics );
			}
			finally {
				main.EndUpdate();
			}
		}
		public virtual bool SetHeightsToDem => main.FeatureEditingSettings.SetHeightsToDem;
		/// <summary>
		/// Uses the DEM height when SetHeightsToDem is on, falling back to DefaultHeight where the
		/// DEM gives none; otherwise uses DefaultHeight directly.
		/// </summary>
		public double GetPointHeight ( DVector2 pos )
		{
			if ( SetHeightsToDem ) {
				return main.GetPointHeight( pos, main.FeatureEditingSettings.DefaultHeight );
			}
			return main.FeatureEditingSettings.DefaultHeight;
		}

		/// <summary>
		/// DeleteVertex throws before the assignment when no vertex is in reach or too few points
		/// would remain. The sketch then stays as it was, and the message is shown to the user.
		/// </summary>
		protected void OnDeletePoint ( object? sender, EventArgs args )
		{
			main.BeginUpdate();
			try {
				DVector2 mouseUpPos = lastMouseUpPos;
				MapControl? mapControl = main.GetActiveOrFirstLinkedMapControl();
				editedGeometryElement.geometry = DeleteVertex( editedGeometryElement.geometry, mouseUpPos, settings.SnapDistPixel * mapControl!.MapInfo.MinCellSize );
				updatePolyElement();
				RemoveSnapGeometry();
				AddVertexElements();
				editedObjectChanged = true;
				main.RefreshMaps( MapRefresh.Graphics );
			}
			catch ( Exception ex ) {
				MessageBoxEx.Show( ex.Message, ResLibViewerStrings.Editing, MessageBoxExButtons.OK, MessageBoxExIcon.ERROR );
			}
			finally {
				main.EndUpdate();
			}
		}

		/// <summary>
		/// Finds the vertex nearest lastMouseUpPos, asks the user for its coordinate and writes it
		/// through a builder. The vertex number shown in the prompt is its index within its line or
		/// ring. Nothing changes and nothing is redrawn when no vertex is in reach.
		/// </summary>
		protected void OnEditCoordinate( object? sender, EventArgs args )
		{
			main.BeginUpdate();
			try {
				DVector2 mouseUpPos = lastMouseUpPos;
				MapControl? mapControl = main.GetActiveOrFirstLinkedMapControl();
				bool hit = false;

				if ( editedGeometryElement.geometry is DPolyline p ) {
					VertexId? vid = p.getNearestVertex( mouseUpPos, settings.SnapDistPixel * mapControl!.MapInfo.MinCellSize, out DVector2 vertexPos, out double _ );
					if ( vid.HasValue ) {
						DVector3 vec = p.getVertex3( vid.Value );
						vec = GuiHelpers.GetUserCoordinateWithInfo( ResLibGoStrings.Enter_Coordinate, vid.Value.vertexId.ToString(), vec, p.IsZAware );

						DPolylineBuilder pb = p.CreatePolylineBuilder();
						pb.Lines[vid.Value.exteriorId].SetPositionSafe( vid.Value.vertexId, vec );
						editedGeometryElement.geometry = pb.BuildPolyline();
						hit = true;
					}
				}
				else if ( editedGeometryElement.geometry is DMultiPolygon mpg ) {
					VertexId? vid = mpg.getNearestVertex( mouseUpPos, settings.SnapDistPixel * mapControl!.MapInfo.MinCellSize, out DVector2 vertexPos, out double _ );
					if ( vid.HasValue ) {
						DVector3 vec = mpg.getVertex3( vid.Value );
						vec = GuiHelpers.GetUserCoordinateWithInfo( ResLibGoStrings.Enter_Coordinate, vid.Value.vertexId.ToString(), vec, mpg.IsZAware );

						DMultiPolygonBuilder mb = mpg.CreateMultiPolygonBuilder();
						DRingBuilder ringBuilder;
						// A negative interiorId means the vertex lies on the exterior ring.
						if ( vid.Value.interiorId < 0 ) {
							ringBuilder = mb.Polygons[vid.Value.exteriorId].ExRing;
						} else {
							ringBuilder = mb.Polygons[vid.Value.exteriorId].InRings[vid.Value.interiorId];
						}
						ringBuilder.SetPositionSafe( vid.Value.vertexId, vec );
						editedGeometryElement.geometry = mb.BuildMultiPolygon();
						hit = true;
					}
				}
				else if ( editedGeometryElement.geometry is DMultiPoint mp ) {
					int? vid = mp.getNearestVertex( mouseUpPos, settings.SnapDistPixel * mapControl!.MapInfo.MinCellSize, out DVector2 vertexPos, out double _ );
					if ( vid.HasValue ) {
						DVector3 vec = mp.getV3( vid.Value );
						vec = GuiHelpers.GetUserCoordinateWithInfo( ResLibGoStrings.Enter_Coordinate, vid.Value.ToString(), vec, mp.IsZAware );

						DMultiPointBuilder mb = mp.CreateMultiPointBuilder();
						mb.SetPositionSafe( vid.Value, vec );

						editedGeometryElement.geometry = mb.BuildMultiPoint();
						hit = true;
					}
				}
				if ( hit ) {
					updatePolyElement();
					RemoveSnapGeometry();
					AddVertexElements();
					editedObjectChanged = true;
					main.RefreshMaps( MapRefresh.Graphics );
				}
			}
			finally {
				main.EndUpdate();
			}
		}

		/// <summary>
		/// Every part line whose nearest vertex lies strictly inside it is split in two, and both
		/// halves share that vertex. For example, a line with points 0 to 4 split at vertex 2 gives
		/// [0, 1, 2] and [2, 3, 4]. Lines where that vertex is an end point, or where none is in
		/// reach, are kept whole. The subclass applies the result through SplitEditedLine.
		/// </summary>
		protected void OnSplitLine( object? sender, EventArgs args )
		{
			DVector2 mouseUpPos = lastMouseUpPos;
			MapControl? mapControl = main.GetActiveOrFirstLinkedMapControl();
			if ( editedGeometryElement.geometry is DPolyline p ) {
				List<DLine> lines = new List<DLine>( p.Lines.Length );
				foreach ( DLine dLine in p.Lines ) {
					int? vid = dLine.getNearestVertex( mouseUpPos, settings.SnapDistPixel * mapControl!.MapInfo.MinCellSize, out DVector2 _, out double _ );
					if ( vid.HasValue && vid.Value != 0 && vid.Value != dLine.PointCount - 1 ) {
						// Take(vid + 1) keeps the split vertex in the first half, and Skip(vid)
						// starts the second half with it.
						lines.Add( new DLine( dLine.AllPoints3D.Take( vid.Value + 1 ).ToList(), dLine.SpatRef, dLine.IsZAware ) );
						lines.Add( new DLine( dLine.AllPoints3D.Skip( vid.Value ).ToList(), dLine.SpatRef, dLine.IsZAware ) );
					}
					else {
						lines.Add( dLine );
					}
				}
				SplitEditedLine( lines );
			}
		}
		

		/// <summary>
		/// A left press on a vertex of the edited object starts dragging that vertex; one on the selected objects, when
		/// no object is edited, starts moving them from the pressed point (snapped to a vertex in reach). Either leaves
		/// the extent tool inactive, so OnMouseUp ends the drag or the move; any other press starts its click or box.
		/// </summary>
		public override void OnMouseDown( MapControl mapControl, MouseEventArgs e )
		{
			// Mouse input stays off while the coordinates form is open.
			if ( coordinatesForm != null ) {
				return;
			}
			if ( e.Button == MouseButtons.Left ) {
				DVector2 pos = mapControl.MapInfo.PixelToMap( e.X, e.Y );
				if ( IsEditingObject ) {
					if ( FindDragPointOfEditedObject( pos, mapControl ) ) {
						return;
					}
				}
				else if ( MoveOfSelectedObjectsAllowed() && HitTestSelectedObjects( pos, mapControl ) ) {
					ILayerCheckStateProvider cp = main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
					// Dropping null geometries through OfType keeps the preview collection valid.
					// The collection is built in the map's spatial reference.
					movingObjects = new DGeometryCollection( GetSelectedObjectsHitTestGeometries( mapControl, cp ).OfType<DGeometry>().ToImmutableArray(), main.SpatialReference, false );
					GetMovedObjectsSnapping( mapControl, out movedSnaps, out snapPositions );
					// Only vertex snapping applies to the grab point, so a move grabbed near a
					// vertex carries that exact vertex.
					SnapPosition( mapControl, pos, allowVertexSnap, SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, true, null, out DVector2 grabbed );
					movedSnapVertex = grabbed;
					offsetTransform = new OffsetInfo( grabbed );
					// Stays false until the first mouse move, so a click on the selection without
					// dragging moves nothing.
					offsetTransformValid = false;
					movedObjectsElement.geometry = movingObjects;
					main.RefreshMaps( MapRefresh.Graphics );
					// Returning before the base call keeps the extent tool inactive, so OnMouseUp
					// takes the move branch.
					return;
				}
			}
			base.OnMouseDown( mapControl, e );
		}

		/// <summary>
		/// A dragged vertex follows the snapped mouse (Z-aware objects take the height at the new position). Moved
		/// objects follow the mouse from their grabbed point, which snaps where the mouse snaps, or else their line
		/// snaps snap to the fixed ones. Without either the extent tool follows the mouse.
		/// </summary>
		public override void OnMouseMove( MapControl mapControl, MouseEventArgs e )
		{
			if ( coordinatesForm != null ) {
				return;
			}
			DVector2 pos = mapControl.MapInfo.PixelToMap( e.X, e.Y );
			// Recorded even when no drag or move is running.
			lastMouseMovePos = pos;
			if ( dragPoint.HasValue && editedGeometryElement.geometry != null ) {
				SnapPosition( mapControl, pos, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, allowHelpLineSnap, true, snapElementsHelper, out pos );
				// Height is looked up only for Z-aware objects; otherwise 0 is passed and
				// MoveVertex leaves Z alone.
				editedGeometryElement.geometry = MoveVertex( editedGeometryElement.geometry, dragPoint.Value, pos, EditedObjectIsZAware, EditedObjectIsZAware ? GetPointHeight( pos ) : 0 );
				updatePolyElement();
				AddVertexElements();
				editedObjectChanged = true;
				main.RefreshMaps( MapRefresh.Graphics );
			}
			else if ( movingObjects != null && movedSnapVertex.HasValue ) {
				// Offset from the grab point. For example, a grab at (100, 50) and the mouse at
				// (103, 52) give (3, 2); if the mouse snaps to (104, 52), the offset becomes (4,
				// 2).
				DVector2 offset = pos - movedSnapVertex.Value;
				if ( SnapPosition( mapControl, pos, allowVertexSnap, allowEdgeSnap, SnappingOption.Never, SnappingOption.Never, true, snapElementsHelper, out DVector2 snapPos ) ) {
					offset = snapPos - movedSnapVertex.Value;
				}
				else if ( IsSnappingEnabled( allowHelpLineSnap ) && movedSnaps != null && snapPositions != null ) {
					// With no point snap, the snap lines of the moved objects, shifted by the
					// offset, are matched against the fixed lines, and the offset may be adjusted
					// to align them.
					snapPositions.TryToSnap( movedSnaps.XSnaps, movedSnaps.YSnaps, offset, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out offset, out _, out _ );
				}
				offsetTransform!.Offset = offset;
				offsetTransformValid = true;
				// The preview is always transformed from the untouched originals, so offsets never
				// add up across moves.
				movedObjectsElement.geometry = movingObjects.CreateTransformed( new OffsetTransform( offset ) );
				main.RefreshMaps( MapRefresh.Graphics );
			}
			else {
				base.OnMouseMove( mapControl, e );
			}
		}

		/// <summary>
		/// When the extent tool is not running, the release ends an object move, performs an edit
		/// action on the sketch, or opens the subclass menu; otherwise the base handles it.
		/// </summary>
		public override void OnMouseUp( MapControl mapControl, MouseEventArgs e )
		{
			if ( coordinatesForm != null ) {
				// child window of CoordinatesForm catched mouse events
				return;
			}
			if ( !active ) {
				if ( movingObjects != null ) {
					if ( e.Button == MouseButtons.Left ) {
						// Objects are moved only when at least one mouse move set a valid offset.
						if ( offsetTransformValid ) {
							MoveSelectedObjects( mapControl, main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, offsetTransform!.Offset );
						}
						// Clears the move state and also the sketch and its fill.
						movingObjects = null;
						snapPositions = null;
						movedSnaps = null;
						movedObjectsElement.geometry = null;
						editedGeometryElement.geometry = null;
						resultingFillElement.geometry = null;
						offsetTransform = null;
						offsetTransformValid = false;
						snapElementsHelper.ResetSnap();
					}
				}
				else if ( IsEditingObject ) {
					bool showContextMenu = false;
					bool vertexInserted = false;
					MapRefresh mapRefresh = MapRefresh.Graphics;
					if ( dragPoint.HasValue ) {
						// Other buttons are ignored during a drag, so only a left release ends it.
						if ( e.Button == MouseButtons.Left ) {
							// left mouse button ends drag.
							dragPoint = null;
							snapElementsHelper.ResetSnap();
						}
					}
					else {
						// On a right release, a single point only gets the coordinates menu. A
						// vertex in reach is deleted at once with Ctrl held, and otherwise a menu
						// opens. A segment in reach gets a new vertex. When nothing is in reach,
						// the coordinates menu opens.
						if ( e.Button == MouseButtons.Right ) { // if 'right mouse button'
							DVector2 curMousePos = mapControl.MapInfo.PixelToMap( e.X, e.Y );
							lastMouseUpPos = curMousePos;
							try {
								if ( editedGeometryElement.geometry is DPoint ) {
									showContextMenu = true;
								}
								else {
									if ( editedGeometryElement.geometry is DPolyline polyline ) {
										VertexId? snapV = polyline.getNearestVertex( curMousePos, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out DVector2 vertexPos, out double _ );
										if ( snapV.HasValue ) {
											if ( CurrentKeyState.IsControlPressed() ) {
												OnDeletePoint( null, EventArgs.Empty );
											}
											else {
												ContextMenuStrip activePopup = new LargeIconContextMenuStrip();
												activePopup.Items.Add( ResLibViewerStrings.Delete_Point, ResLibViewerImages.point_delete, OnDeletePoint );
												activePopup.Items.Add( ResLibViewerStrings.Edit_Coordinate, ResLibViewerImages.XY, OnEditCoordinate );
												// Split is offered only for an inner vertex,
												// matching the split rule in OnSplitLine.
												if ( snapV.Value.vertexId != 0 && snapV.Value.vertexId != polyline.Lines[snapV.Value.exteriorId].PointCount - 1 ) {
													activePopup.Items.Add( ResLibViewerStrings.Split_Line, ResLibViewerImages.Cut, OnSplitLine );
												}
												activePopup.Show( mapControl, e.X, e.Y );
												GuiHelpers.DisposeContextMenuWhenClosed( activePopup );
											}
										}
										else {
											SegmentId? segmentId = polyline.getNearestSegment( curMousePos, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out DVector2 nearestPos, out double _, out double _ );
											if ( segmentId.HasValue ) {
												if ( SnapPosition( mapControl, curMousePos, allowVertexSnap, allowEdgeSnap, SnappingOption.Never, SnappingOption.Never, false, snapElementsHelper, out DVector2 snapPos, null ) ) {
													nearestPos = snapPos;
												}

												double height = 0;
												if ( EditedObjectIsZAware ) {
													height = this.GetPointHeight( nearestPos );
												}
												// Index segmentId + 1 places the vertex right after
												// the start of the segment. For example, a click on
												// segment 2, between vertices 2 and 3, inserts the
												// new vertex as vertex 3. The interiorId of -1 is
												// used because polylines have no inner rings.
												editedGeometryElement.geometry = polyline.AddPoint( new DVector3( nearestPos, height ), new VertexId( segmentId.Value.exteriorId, -1, segmentId.Value.segmentId + 1 ) );
												vertexInserted = true;
											}
											else {
												showContextMenu = true;
											}
										}
									}
									else if ( editedGeometryElement.geometry is DMultiPolygon mpg ) {
										VertexId? snapV = mpg.getNearestVertex( curMousePos, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out DVector2 vertexPos, out double _ );
										if ( snapV.HasValue ) {
											if ( CurrentKeyState.IsControlPressed() ) {
												OnDeletePoint( null, EventArgs.Empty );
											}
											else {
												// Same flow as for polylines, but without Split,
												// because rings are not split here.
												LargeIconContextMenuStrip activePopup = new LargeIconContextMenuStrip
																						{
																							Items =
																							{
																								{ ResLibViewerStrings.Delete_Point, ResLibViewerImages.point_delete, OnDeletePoint },
																								{
																									ResLibViewerStrings.Edit_Coordinate,
																									ResLibViewerImages.XY,
																									OnEditCoordinate
																								}
																							}
																						};
												activePopup.Show( mapControl, e.X, e.Y );
												GuiHelpers.DisposeContextMenuWhenClosed( activePopup );
											}
										}
										else {
											SegmentId? segmentId = mpg.getNearestSegment( curMousePos, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out DVector2 nearestPos, out double _, out double _ );
											if ( segmentId.HasValue ) {
												if ( SnapPosition( mapControl, curMousePos, allowVertexSnap, allowEdgeSnap, SnappingOption.Never, SnappingOption.Never, false, snapElementsHelper, out DVector2 snapPos, null ) ) {
													nearestPos = snapPos;
												}

												double height = 0;
												if ( EditedObjectIsZAware ) {
													height = this.GetPointHeight( nearestPos );
												}
												// The interiorId from the segment keeps the vertex
												// on the same ring, whether exterior or inner.
												editedGeometryElement.geometry = mpg.AddPoint( new DVector3( nearestPos, height ), new VertexId( segmentId.Value.exteriorId, segmentId.Value.interiorId, segmentId.Value.segmentId + 1 ) );
												vertexInserted = true;
											}
											else {
												showContextMenu = true;
											}
										}
									}
									else if ( editedGeometryElement.geometry is DMultiPoint mp ) {
										// The menu always ends with Show Coordinates. It offers
										// Add Point when no vertex is in reach, and Delete and
										// Edit otherwise. With Ctrl held near a vertex, the point
										// is deleted at once and the menu still opens, holding
										// only Show Coordinates.
										ContextMenuStrip activePopup = new LargeIconContextMenuStrip();
										if ( !mp.getNearestVertex( curMousePos, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out DVector2 nearestPos, out double _ ).HasValue ) {
											activePopup.Items.Add( ResLibViewerStrings.Add_Point, ResLibViewerImages.point_create, OnAddMultiPoint );
										}
										else if ( CurrentKeyState.IsControlPressed() ) {
											OnDeletePoint( null, EventArgs.Empty );
										}
										else {
											activePopup.Items.Add( ResLibViewerStrings.Delete_Point, ResLibViewerImages.point_delete, OnDeletePoint );
											activePopup.Items.Add( ResLibViewerStrings.Edit_Coordinate, ResLibViewerImages.XY, OnEditCoordinate );
										}
										activePopup.Items.Add( ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY, OnShowCoordinates );

										activePopup.Show( mapControl, e.X, e.Y );
										GuiHelpers.DisposeContextMenuWhenClosed( activePopup );
									}
								}
							}
							catch ( Exception exc ) {
								// Failures are written to the log only; the user sees no message.
								GlobalLog.LogError( exc, "Could not edit geometry!" );
							}
						}
					}

					if ( vertexInserted ) {
						updatePolyElement();
						RemoveSnapGeometry();
						AddVertexElements();
						editedObjectChanged = true;

						mapRefresh |= MapRefresh.Graphics;

						main.RefreshMaps( mapRefresh );
					}
					else if ( showContextMenu ) {
						LargeIconContextMenuStrip activePopup = new LargeIconContextMenuStrip
																{
																	Items =
																	{
																		{ ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY, OnShowCoordinates }
																	}
																};

						activePopup.Show( mapControl, e.X, e.Y );
						GuiHelpers.DisposeContextMenuWhenClosed( activePopup );
					} 
				}
				else {
					// When nothing is being edited, a right release goes to the subclass menu; its
					// return value is not used.
					if ( e.Button == MouseButtons.Right ) { // if 'right mouse button'
						ShowContextMenu( mapControl, e );
					}
				}
			}
			else {
				base.OnMouseUp( mapControl, e );
			}
		}
		
		/// <summary>
		/// A null sketch matches no type in GetDragPoint, which then returns null, so no drag
		/// starts.
		/// </summary>
		protected bool FindDragPointOfEditedObject( DVector2 point, MapControl mapControl )
		{
			dragPoint = GetDragPoint( editedGeometryElement.geometry, point, settings.SnapDistPixel * mapControl.MapInfo.MinCellSize, fullEdgeMove );
			return dragPoint.HasValue;
		}

		/// <summary>
		/// Also ends any pending object move, so the vertex markers never mix with a move preview.
		/// </summary>
		protected void AddVertexElements()
		{
			movingObjects = null;
			snapPositions = null;
			movedSnaps = null;
			offsetTransform = null;
			offsetTransformValid = false;

			RemoveVertexElements();
			// The label is passed only when ShowMeasurement is on; otherwise the label stays
			// cleared.
			SetVertexElementGeometry( editedGeometryElement.geometry, vertexElements, endPointsElement,
			                          main.FeatureEditingSettings.ShowMeasurement ? labelElement : null,
			                          main.FeatureEditingSettings.LengthUnit, main.FeatureEditingSettings.AreaUnit );
		}

		/// <summary>
		/// Returns a new geometry with one vertex moved to mousePos, taking vid in the form
		/// GetDragPoint yields. Z changes only when setHeights is true and the geometry is Z-aware.
		/// A null sketch or an unhandled type comes back unchanged.
		/// </summary>
		public static DGeometry? MoveVertex( DGeometry geometry, VertexId vid, DVector2 mousePos, bool setHeights, double height )
		{
			if ( geometry is DPoint p ) {
				DPointBuilder pb = p.CreatePointBuilder();
				pb.X = mousePos.X;
				pb.Y = mousePos.Y;
				if ( setHeights && pb.IsZAware ) {
					pb.Z = height;
				}
				geometry = pb.BuildPoint();
			}
			else if ( geometry is DEnvelope env ) {
				if ( vid.exteriorId == -1 ) {
					// move envelope corner
					DVector2[] corners = env.Extent.getCorners();
					List<DVector2> pts = new List<DVector2>() { mousePos };
					// The corner kept fixed is the one two places further in getCorners, wrapping
					// past 3. For example, vertexId 3 pairs with corner 1. The new envelope spans
					// the mouse position and that corner.
					int i = vid.vertexId + 2;
					if ( i > 3 ) {
						i -= 4;
					}
					pts.Add( corners[i] );
					geometry = new DEnvelope( new Extent( pts ), env.SpatRef );
				}
				else {
					// move envelope side
					Extent extent = env.Extent;
					// With a side drag, exteriorId names the side and only that one coordinate of
					// the extent changes.
					if ( vid.exteriorId == 0 ) {    // left
						extent.Min.X = mousePos.X;
					}
					if ( vid.exteriorId == 1 ) {    // down
						extent.Min.Y = mousePos.Y;
					}
					if ( vid.exteriorId == 2 ) {    // right
						extent.Max.X = mousePos.X;
					}
					if ( vid.exteriorId == 3 ) {    // up
						extent.Max.Y = mousePos.Y;
					}
					geometry = new DEnvelope( new Extent( extent.getCorners() ), env.SpatRef );
				}
			}
			else if ( geometry is DPolyline pl ) {
				DPolylineBuilder plb = pl.CreatePolylineBuilder();
				plb.Lines[vid.exteriorId].SetPosition( vid.vertexId, mousePos );
				if ( setHeights && plb.Lines[vid.exteriorId].IsZAware ) {
					plb.Lines[vid.exteriorId].SetHeight( vid.vertexId, height );
				}
				geometry = plb.BuildPolyline();
			}
			else if ( geometry is DMultiPolygon mpg ) {
				DMultiPolygonBuilder mb = mpg.CreateMultiPolygonBuilder();
				DRingBuilder ringBuilder;
				if ( vid.interiorId == -1 ) {
					ringBuilder = mb.Polygons[vid.exteriorId].ExRing;
				}
				else {
					ringBuilder = mb.Polygons[vid.exteriorId].InRings[vid.interiorId];
				}
				int vertexId = vid.vertexId;
				// A ring stores its first point again as its last. A drag on the last point is
				// therefore moved to vertex 0, and both copies are written so the ring stays
				// closed. For example, in a ring of 5 stored points, vertexId 4 becomes 0, and
				// points 0 and 4 both get the new position.
				if ( vertexId == ringBuilder.PointCount - 1 ) {
					vertexId = 0;
				}

				ringBuilder.SetPosition( vertexId, mousePos );
				if ( setHeights && ringBuilder.IsZAware ) {
					ringBuilder.SetHeight( vertexId, height );
				}
				if ( vertexId == 0 ) {
					ringBuilder.SetPosition( ringBuilder.PointCount - 1, mousePos );
					if ( setHeights && ringBuilder.IsZAware ) {
						ringBuilder.SetHeight( ringBuilder.PointCount - 1, height );
					}
				}

				geometry = mb.BuildMultiPolygon();
			}
			else if ( geometry is DMultiPoint mp ) {
				DMultiPointBuilder mb = mp.CreateMultiPointBuilder();
				mb.SetPosition( vid.vertexId, mousePos );
				if ( setHeights && mb.IsZAware ) {
					mb.SetHeight( vid.vertexId, height );
				}

				geometry = mb.BuildMultiPoint();
			}
			return geometry;
		}

		/// <summary>
		/// The vertex of geometry nearest pos within maxDist, in the form MoveVertex takes, or null.
		/// An envelope is dragged by its corners (exteriorId -1, vertexId the corner of
		/// Extent.getCorners); with fullEdgeMove a side within reach is dragged when no corner is.
		/// </summary>
		public static VertexId? GetDragPoint( DGeometry geometry, DVector2 pos, double maxDist, bool fullEdgeMove )
		{
			if ( geometry is DPoint p ) {
				// A single point has one vertex, addressed as (0, 0, 0).
				return ( p.Vec2 - pos ).Length() <= maxDist ? new VertexId( 0, 0, 0 ) : null;
			}
			if ( geometry is DEnvelope env ) {
				Extent extent = env.Extent;
				DVector2[] corners = extent.getCorners();
				int nearest = -1;
				// Starting at maxDist admits only corners within reach, and the test <= lets a
				// later corner at equal distance win.
				double nearestDist = maxDist;
				for ( int i = 0; i < corners.Length; i++ ) {
					double dist = ( corners[i] - pos ).Length();
					if ( dist <= nearestDist ) {
						nearest = i;
						nearestDist = dist;
					}
				}
				if ( nearest >= 0 ) {
					return new VertexId( -1, 0, nearest );
				}
				if ( fullEdgeMove ) {
					// A side is grabbed only where the mouse lies within maxDist across that side
					// and within the side's span widened by maxDist. Sides are tried left, down,
					// right, up, and the first match wins.
					bool inY = pos.Y >= extent.Min.Y - maxDist && pos.Y <= extent.Max.Y + maxDist;
					bool inX = pos.X >= extent.Min.X - maxDist && pos.X <= extent.Max.X + maxDist;
					if ( inY && Math.Abs( pos.X - extent.Min.X ) <= maxDist ) {
						return new VertexId( 0, 0, 0 );
					}
					if ( inX && Math.Abs( pos.Y - extent.Min.Y ) <= maxDist ) {
						return new VertexId( 1, 0, 0 );
					}
					if ( inY && Math.Abs( pos.X - extent.Max.X ) <= maxDist ) {
						return new VertexId( 2, 0, 0 );
					}
					if ( inX && Math.Abs( pos.Y - extent.Max.Y ) <= maxDist ) {
						return new VertexId( 3, 0, 0 );
					}
				}
				return null;
			}
			if ( geometry is DPolyline polyline ) {
				return polyline.getNearestVertex( pos, maxDist, out DVector2 _, out double _ );
			}
			if ( geometry is DMultiPolygon mpg ) {
				return mpg.getNearestVertex( pos, maxDist, out DVector2 _, out double _ );
			}
			if ( geometry is DMultiPoint mp ) {
				int? vid = mp.getNearestVertex( pos, maxDist, out DVector2 _, out double _ );
				// A multipoint index becomes the vertexId of a VertexId with exterior and interior
				// 0, the form MoveVertex and DeleteVertex read.
				return vid.HasValue ? new VertexId( 0, 0, vid.Value ) : null;
			}
			return null;
		}

		/// <summary>
		/// GetDragPoint without side drags, together with the geometry the vertex belongs to, which
		/// MoveVertex then takes.
		/// </summary>
		public static (VertexId id, DGeometry pos)? GetDragPointEx( DGeometry geometry, DVector2 pos, double maxDist )
		{
			VertexId? id = GetDragPoint( geometry, pos, maxDist, false );
			return id.HasValue ? ( id.Value, geometry ) : null;
		}

		/// <summary>
		/// Finds the vertex nearest mouseUpPos within maxSnapDist. When there is none, or the
		/// geometry type is not handled, it throws with the Can_not_remove_point message.
		/// </summary>
		public static DGeometry DeleteVertex( DGeometry geometry, DVector2 mouseUpPos, double maxSnapDist )
		{
			VertexId? snapV = null;
			if ( geometry is DPolyline polyline ) {
				snapV = polyline.getNearestVertex( mouseUpPos, maxSnapDist, out DVector2 _, out double _ );
			}
			else if ( geometry is DMultiPolygon mpg ) {
				snapV = mpg.getNearestVertex( mouseUpPos, maxSnapDist, out DVector2 _, out double _ );
			}
			else if ( geometry is DMultiPoint mp ) {
				int? vid = mp.getNearestVertex( mouseUpPos, maxSnapDist, out DVector2 _, out double _ );
				if ( vid.HasValue ) {
					snapV = new VertexId( 0, 0, vid.Value );
				}
			}
			if ( !snapV.HasValue ) {
				throw new Exception( ResLibViewerStrings.Can_not_remove_point );
			}
			return DeleteVertex( geometry, snapV.Value );
		}
		
		/// <summary>
		/// Removal is refused, with the same exception, when it would leave a line with fewer than
		/// 2 points or a ring with fewer than 5 stored points. A closed ring of 4 stored points is
		/// a triangle, so a triangle keeps its vertices. It is also refused when it would leave an
		/// empty multipoint. Other geometry types always throw.
		/// </summary>
		public static DGeometry DeleteVertex( DGeometry geometry, VertexId vertexId )
		{
			if ( geometry is DPolyline polyline ) {
				DLine line = polyline.Lines[vertexId.exteriorId];
				if ( line.Points.Length >= 3 ) {
					return polyline.RemovePoint( new VertexId( vertexId.exteriorId, -1, vertexId.vertexId ) );
				}
			}
			else if ( geometry is DMultiPolygon mpg ) {
				// The first test applies the ring minimum to the exterior ring when interiorId is
				// -1; the second applies it to the inner ring when interiorId is above -1.
				if ( ( vertexId.interiorId != -1 || mpg.Polygons[vertexId.exteriorId].ExRing.Points.Length >= 5 )
				  && ( vertexId.interiorId <= -1 || mpg.Polygons[vertexId.exteriorId].InRings[vertexId.interiorId].Points.Length >= 5 ) ) {
					return mpg.RemovePoint( new VertexId( vertexId.exteriorId, vertexId.interiorId, vertexId.vertexId ) );
				}
			}
			else if ( geometry is DMultiPoint mp ) {
				if ( mp.Points.Length >= 2 ) {
					return mp.RemovePointFromMultiPoint( vertexId.vertexId );
				}
			}
			throw new Exception( ResLibViewerStrings.Can_not_remove_point );
		}

		/// <summary>
		/// Fills the vertex markers, end-point markers and measurement label from the geometry.
		/// Points and multipoints show themselves with no end markers and no label. An envelope
		/// shows 8 handles, lines and paths show their length, and multipolygons show their area.
		/// For unhandled types, all three are left as they were.
		/// </summary>
		public static void SetVertexElementGeometry( DGeometry geometry,
		                                             ShapeElement vertexElement,
		                                             ShapeElement endPointElement,
		                                             MultiLabelElement? labelElement,
		                                             MetricLengthUnit lengthUnit,
		                                             MetricAreaUnit areaUnit )
		{
			if ( geometry is DPoint ) {
				vertexElement.geometry = geometry;
				if ( endPointElement != null ) {
					endPointElement.geometry = null;
				}
			}
			else if ( geometry is DEnvelope env ) {
				DVector2[] corners = env.Extent.getCorners();
				IntelligentArrayList<DVector2> points = new IntelligentArrayList<DVector2>( 8 );
				// Each corner is followed by a mid-side handle. Even-indexed corners keep their X
				// with the centre Y, and odd-indexed corners keep their Y with the centre X. For
				// example, with extent (0, 0) to (10, 4), a corner at X 0 in an even slot adds (0,
				// 2).
				for ( int i = 0; i < 4; i++ ) {
					points.Add( corners[i] );
					if ( i % 2 == 0 ) {
						points.Add( new DVector2( corners[i].X, env.Extent.Center.Y ) );
					}
					else {
						points.Add( new DVector2( env.Extent.Center.X, corners[i].Y ) );
					}
				}
				vertexElement.geometry = new DMultiPoint( points.MoveOrCopyToImmutable(), env.SpatRef );

				if ( labelElement != null ) {
					// The label reads as the length from Min to LowerRight, then " x ", then the
					// length from Min to UpperLeft.
					labelElement.Text = SpatRefHelpers.GetMetricLengthString( new DLine( ImmutableArray.Create( env.Extent.Min, env.Extent.LowerRight ), env.SpatRef ), lengthUnit ) + " x " + SpatRefHelpers.GetMetricLengthString( new DLine( ImmutableArray.Create( env.Extent.Min, env.Extent.UpperLeft ), env.SpatRef ), lengthUnit );
					labelElement.points = new DMultiPoint( env.LabelPoints.ToArray().ToImmutableArray(), env.SpatRef );
				}
				if ( endPointElement != null ) {
					endPointElement.geometry = null;
				}
			}
			else if ( geometry is DPath path ) {
				List<DVector2> vertices = new List<DVector2>();
				vertices.AddRange( path.Points );
				vertexElement.geometry = new DMultiPoint( vertices.ToImmutableArray(), path.SpatRef );

				if ( labelElement != null ) {
					labelElement.Text = SpatRefHelpers.GetMetricLengthString( path, lengthUnit, false );
					labelElement.points = new DMultiPoint( path.LabelPoints.ToArray().ToImmutableArray(), path.SpatRef );
				}
				if ( endPointElement != null ) {
					endPointElement.geometry = new DPoint( path.EndPoint, path.SpatRef );
				}
			}
			else if ( geometry is DPolyline pl ) {
				List<DVector2> vertices = new List<DVector2>();
				foreach ( DLine singleLine in pl.Lines ) {
					vertices.AddRange( singleLine.Points );
				}
				vertexElement.geometry = new DMultiPoint( vertices.ToImmutableArray(), geometry.SpatRef );

				if ( labelElement != null ) {
					labelElement.Text = SpatRefHelpers.GetMetricLengthString( geometry, lengthUnit, false );
					labelElement.points = new DMultiPoint( geometry.LabelPoints.ToArray().ToImmutableArray(), geometry.SpatRef );
				}
				// One end marker is placed per part line, at its EndPoint.
				if ( endPointElement != null ) {
					List<DVector2> points = new List<DVector2>();
					foreach ( DLine line in pl.Lines ) {
						points.Add( line.EndPoint );
					}
					endPointElement.geometry = new DMultiPoint( points.ToImmutableArray(), pl.SpatRef );
				}
			}
			else if ( geometry is DMultiPolygon mpg ) {
				// Vertices of exterior and inner rings go into one marker set, and each ring adds
				// its EndPoint to the end markers.
				List<DVector2> vertices = new List<DVector2>();    // outer and inner vertices
				List<DVector2> endPoints = new List<DVector2>();
				foreach ( DSinglePolygon singlePoly in mpg.Polygons ) {
					vertices.AddRange( singlePoly.ExRing.Points );
					endPoints.Add( singlePoly.ExRing.EndPoint );
					foreach ( DRing inRing in singlePoly.InRings ) {
						vertices.AddRange( inRing.Points );
						endPoints.Add( inRing.EndPoint );
					}
				}
				vertexElement.geometry = new DMultiPoint( vertices.ToImmutableArray(), geometry.SpatRef );

				if ( labelElement != null ) {
					labelElement.Text = SpatRefHelpers.GetMetricAreaString( geometry, areaUnit );
					labelElement.points = new DMultiPoint( geometry.LabelPoints.ToArray().ToImmutableArray(), geometry.SpatRef );
				}
				if ( endPointElement != null ) {
					endPointElement.geometry = new DMultiPoint( ImmutableArray.Create( endPoints.ToArray() ), mpg.SpatRef );
				}
			}
			else if ( geometry is DMultiPoint ) {
				vertexElement.geometry = geometry;
				if ( endPointElement != null ) {
					endPointElement.geometry = null;
				}
			}
		}
		
		/// <summary>
		/// Clears only the point snap marker; the other snap markers stay.
		/// </summary>
		protected void RemoveSnapGeometry()
		{
			snapElementsHelper.ResetPointSnap();
		}
		
		/// <summary>
		/// Hides the markers and the label; the label text is kept and overwritten by the next
		/// SetVertexElementGeometry.
		/// </summary>
		protected void RemoveVertexElements()
		{
			vertexElements.geometry = null;
			endPointsElement.geometry = null;
			vertexElement.geometry = null;
			labelElement.points = null;
		}
	}
}
